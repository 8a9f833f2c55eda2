using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Profile
{
    /// <summary>
    /// The elevation profile of a wall, without and with its openings.
    /// </summary>
    public class WallProfile
    {
        public CurveArray Profile { get; set; }
        public CurveArray ProfileWithOpenings { get; set; }
    }
}
