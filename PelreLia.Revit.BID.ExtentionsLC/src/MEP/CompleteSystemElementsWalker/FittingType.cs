namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// The role of a fitting in a sprinkler system: on the distribution pipes, where ranges start,
    /// on a range, or a sprinkler.
    /// </summary>
    public enum FittingType
    {
        Distribution = 0,
        Range = 1,
        OnRange = 2,
        Sprinkler = 3
    }
}
