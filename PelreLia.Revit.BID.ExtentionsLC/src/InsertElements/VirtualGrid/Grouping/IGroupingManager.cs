namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Grouping
{
    /// <summary>
    /// Marks the classes that look up the members of grid groups.
    /// </summary>
    public interface IGroupingManager
    {
    }
}
