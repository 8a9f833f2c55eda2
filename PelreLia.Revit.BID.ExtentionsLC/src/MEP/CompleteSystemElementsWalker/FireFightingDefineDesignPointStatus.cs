namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// The value written to an element's design point parameter: 1 when it is the design point.
    /// </summary>
    public enum FireFightingDefineDesignPointStatus
    {
        NotDefined = 0,
        Defined = 1
    }
}
