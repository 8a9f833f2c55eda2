namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// How ranges join the distribution pipe: not known, from one side (Sided), or from both
    /// sides at one point (Centerd).
    /// </summary>
    public enum RangeConnectionType
    {
        Unknown = 0,
        Sided = 1,
        Centerd = 2
    }
}
