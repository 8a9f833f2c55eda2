/*
 * Holds a point's three coordinates in public fields and converts between them and Revit's XYZ.
 */
using Autodesk.Revit.DB;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public class PelreLiaCutPoint
    {
        public double X;
        public double Y;
        public double Z;

        /// <summary>
        /// Leaves all three coordinates at zero.
        /// </summary>
        public PelreLiaCutPoint()
        {
        }
        public PelreLiaCutPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public PelreLiaCutPoint(XYZ xyz)
        {
            X = xyz.X;
            Y = xyz.Y;
            Z = xyz.Z;
        }

        /// <summary>
        /// Builds a new XYZ from the current field values on each call.
        /// </summary>
        public XYZ GetXYZ()
        {
            return new XYZ(X, Y, Z);
        }
    }
}
