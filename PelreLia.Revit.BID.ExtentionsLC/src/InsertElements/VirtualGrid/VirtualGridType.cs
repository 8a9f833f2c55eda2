namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// What a virtual grid places: supply or return air terminals, or sprinklers.
    /// </summary>
    public enum VirtualGridType
    {
        Return = 0,
        Supply = 1,
        Sprinkler = 2
    }
}
