using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public partial class MyGeometry
    {
        /// <summary>
        /// The ends of a curve, by the index the host gives them (0 is the start).
        /// </summary>
        public enum CurveSide
        {
            Begin = 0,
            End = 1
        }

        public static XYZ GetEndPoint(Autodesk.Revit.DB.Curve curve, CurveSide side)
        {
            return GetEndPoint(curve, (int)side);
        }
    }
}
