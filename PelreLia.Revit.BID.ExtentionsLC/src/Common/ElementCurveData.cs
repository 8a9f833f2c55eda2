/*
 * Holds a Revit curve with a point and an integer index, plus an equality comparer that matches
 * these records by index alone.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class CurveData
    {
        public int Index;
        public XYZ Point;
        public Curve Curve = null;

        public CurveData()
        {
        }

        public CurveData(int Index, XYZ Point, Curve Curve)
        {
            this.Index = Index;
            this.Point = Point;
            this.Curve = Curve;
        }
    }

    public class CurveDataIndexComparer : IEqualityComparer<CurveData>
    {
        public bool Equals(CurveData x, CurveData y)
        {
            // Point and Curve are ignored, so Distinct or a HashSet keeps just one record per
            // index.
            return x.Index.Equals(y.Index);
        }

        public int GetHashCode(CurveData obj)
        {
            return obj.Index.GetHashCode();
        }
    }
}
