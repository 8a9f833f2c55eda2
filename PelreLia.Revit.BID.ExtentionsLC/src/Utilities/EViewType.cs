namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// The views a legend component can show its family in, with the integer values the host
    /// stores in the component's view parameter (LEGEND_COMPONENT_VIEW).
    /// </summary>
    public enum EViewType
    {
        CeilingPlan = -7,
        FloorPlan = -8,
        ElevationFront = -9,
        ElevationBack = -10,
        ElevationLeft = -11,
        ElevationRight = -12,
        Section = -13
    }
}
