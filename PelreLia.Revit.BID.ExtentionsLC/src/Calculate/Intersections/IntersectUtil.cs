using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Intersections
{
    public static class IntersectUtil
    {
        /// <summary>
        /// Whether the segment from lineP1 to lineP2 meets the axis-aligned box with the opposite
        /// corners boxP1 and boxP2; hit receives the first point of the segment inside the box.
        /// </summary>
        public static bool IsLineIntersectingBox(XYZ boxP1, XYZ boxP2, XYZ lineP1, XYZ lineP2, ref XYZ hit)
        {
            double[] min = { Math.Min(boxP1.X, boxP2.X), Math.Min(boxP1.Y, boxP2.Y), Math.Min(boxP1.Z, boxP2.Z) };
            double[] max = { Math.Max(boxP1.X, boxP2.X), Math.Max(boxP1.Y, boxP2.Y), Math.Max(boxP1.Z, boxP2.Z) };
            double[] start = { lineP1.X, lineP1.Y, lineP1.Z };
            double[] delta = { lineP2.X - lineP1.X, lineP2.Y - lineP1.Y, lineP2.Z - lineP1.Z };

            // Clips the segment parameter range [0, 1] against the three slabs of the box.
            double tEnter = 0.0;
            double tExit = 1.0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(delta[i]) < 1e-12)
                {
                    if (start[i] < min[i] || start[i] > max[i])
                        return false;
                    continue;
                }
                double t1 = (min[i] - start[i]) / delta[i];
                double t2 = (max[i] - start[i]) / delta[i];
                if (t1 > t2)
                {
                    double t = t1;
                    t1 = t2;
                    t2 = t;
                }
                tEnter = Math.Max(tEnter, t1);
                tExit = Math.Min(tExit, t2);
                if (tEnter > tExit)
                    return false;
            }
            hit = new XYZ(start[0] + delta[0] * tEnter, start[1] + delta[1] * tEnter, start[2] + delta[2] * tEnter);
            return true;
        }
    }
}
