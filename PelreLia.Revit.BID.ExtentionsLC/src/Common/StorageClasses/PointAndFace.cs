/*
 * Pairs a point with a face as two public fields, set together by the second constructor or left
 * null by the first.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    public class PointAndFace
    {
        public XYZ Point;
        public Face Face;
        public PointAndFace()
        {
        }
        public PointAndFace(XYZ point, Face face)
        {
            this.Point = point;
            this.Face = face;
        }
    }
}
