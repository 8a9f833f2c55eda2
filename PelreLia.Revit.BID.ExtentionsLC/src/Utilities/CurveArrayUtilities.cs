/*
 * Static helpers that measure a CurveArray profile: the lowest and highest Z over all its curves,
 * a bounding Outline, and whether the curves form a rectangle.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Curve = Autodesk.Revit.DB.Curve;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class CurveArrayUtilities
    {
        /// <summary>
        /// Non-cyclic curves are sampled at their two ends (normalized parameters 0 and 1). Cyclic
        /// curves are tessellated and every point is checked. An empty array returns
        /// double.MaxValue.
        /// </summary>
        public static double FindSmallestZ(CurveArray cArrWall)
        {
            var smallestZ = double.MaxValue;
            foreach (Curve item in cArrWall)
            {
                if (!item.IsCyclic)
                {
                    if (item.Evaluate(0, true).Z < smallestZ)
                        smallestZ = item.Evaluate(0, true).Z;

                    if (item.Evaluate(1, true).Z < smallestZ)
                        smallestZ = item.Evaluate(1, true).Z;
                }
                else
                {
                    var cycCurvePoints = item.Tessellate();

                    foreach (var pt in cycCurvePoints)
                    {
                        if (pt.Z < smallestZ)
                        {
                            smallestZ = pt.Z;
                        }
                    }
                }
            }
            return smallestZ;
        }

        /// <summary>
        /// Mirror of FindSmallestZ, with the same sampling. An empty array returns double.MinValue.
        /// </summary>
        public static double FindBiggestZ(CurveArray cArrWall)
        {
            var biggestZ = double.MinValue;
            foreach (Curve item in cArrWall)
            {
                if (!item.IsCyclic)
                {
                    if (item.Evaluate(0, true).Z > biggestZ)
                        biggestZ = item.Evaluate(0, true).Z;

                    if (item.Evaluate(1, true).Z > biggestZ)
                        biggestZ = item.Evaluate(1, true).Z;
                }
                else
                {
                    var cycCurvePoints = item.Tessellate();

                    foreach (var pt in cycCurvePoints)
                    {
                        if (pt.Z > biggestZ)
                        {
                            biggestZ = pt.Z;
                        }
                    }
                }
            }
            return biggestZ;
        }


        /// <summary>
        /// The first curve's end points seed the outline, then the tessellated points of every
        /// curve widen it. An empty array returns null.
        /// </summary>
        public static Outline GeOutline(CurveArray newProfile)
        {
            Outline newOutline = null;
            foreach (Curve leOffsetCurve in newProfile)
            {
                if (newOutline == null)
                {
                    newOutline = new Outline(MyGeometry.GetEndPoint(leOffsetCurve, 0), MyGeometry.GetEndPoint(leOffsetCurve, 1));
                }

                foreach (XYZ pnt in leOffsetCurve.Tessellate())
                {
                    newOutline.AddPoint(pnt);
                }
            }
            return newOutline;
        }

        /// <summary>
        /// Any exception raised while building the loop or getting its plane is swallowed and
        /// reported as false.
        /// </summary>
        public static bool IsRectangular(CurveArray curveArray)
        {
            try
            {
                var curveLoop = new CurveLoop();
                foreach (Curve curve in curveArray)
                {
                    curveLoop.Append(curve);
                }

                return curveLoop.IsRectangular(curveLoop.GetPlane());
            }
            catch
            {
            }

            return false;
        }
    }
}
