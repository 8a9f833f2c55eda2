/*
 * Stores two corner points and tests a curve against the box they span by passing those corners
 * and the curve's two end points to IntersectUtil.IsLineIntersectingBox.
 */
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Intersections
{
    public class XYZBox
    {
        private XYZ _p1;
        public XYZ P1
        {
            get { return _p1; }
            set { _p1 = value; }
        }
        private XYZ _p2;
        public XYZ P2
        {
            get { return _p2; }
            set { _p2 = value; }
        }

        public XYZBox(XYZ p1, XYZ p2)
        {
            this._p1 = p1;
            this._p2 = p2;
        }

        public bool IsIntersecting(Curve curve)
        {
            try
            {
                XYZ res = null;
                // Only the end points at indices 0 and 1 are used, so a curved curve is tested as
                // the straight segment between them; the point written to res is discarded.
                return (IntersectUtil.IsLineIntersectingBox(P1, P2, MyGeometry.GetEndPoint(curve, 0), MyGeometry.GetEndPoint(curve, 1), ref res));
            }
            catch
            { }
            // Any exception from the end point lookup or the test counts as no intersection.
            return false;
        }
    }
}
