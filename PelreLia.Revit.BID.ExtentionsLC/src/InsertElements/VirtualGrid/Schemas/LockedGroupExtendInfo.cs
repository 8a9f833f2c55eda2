namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas
{
    /// <summary>
    /// Extra data kept with the members of a locked group; a new group starts with none.
    /// </summary>
    public class LockedGroupExtendInfo
    {
    }
}
