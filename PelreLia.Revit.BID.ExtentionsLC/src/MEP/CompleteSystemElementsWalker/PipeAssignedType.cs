namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// The role of a pipe in a sprinkler system: not yet known, distribution, range, or the pipe
    /// to a sprinkler.
    /// </summary>
    public enum PipeAssignedType
    {
        Unknown = 0,
        Distribution = 1,
        Range = 2,
        Sprinkler = 3
    }
}
