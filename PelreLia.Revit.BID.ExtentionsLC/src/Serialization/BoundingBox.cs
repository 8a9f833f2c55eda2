/*
 * Holds a box as two points of this namespace's XYZ type, built from six coordinates or from two
 * Revit points; the empty constructor leaves both fields null.
 */
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Serialization
{
    public class BoundingBox
    {
        public XYZ Min;

        public XYZ Max;

        public BoundingBox() { }

        /// <summary>
        /// MaxXY and MaxXZ are the Y and Z of Max.
        /// </summary>
        public BoundingBox(double MinX, double MinY, double MinZ, double MaxX, double MaxXY, double MaxXZ)
        {
            Min = new XYZ(MinX, MinY, MinZ);

            Max = new XYZ(MaxX, MaxXY, MaxXZ);
        }

        public BoundingBox(Autodesk.Revit.DB.XYZ min, Autodesk.Revit.DB.XYZ max)
        {
            Min = new XYZ(min);
            Max = new XYZ(max);
        }
    }
}
