using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Polygons
{
    /// <summary>
    /// A polygon in plan (X and Y; Z is carried along from the first point).
    /// </summary>
    public class PolygonXYZ
    {
        public XYZ[] Points;

        /// <summary>
        /// The document the polygon was taken from; may be null.
        /// </summary>
        public Document _document;

        public PolygonXYZ(XYZ[] points)
        {
            Points = points;
        }

        /// <summary>
        /// The convex hull of the points in plan (monotone chain), counterclockwise.
        /// </summary>
        public static List<XYZ> MakeConvexHull(List<XYZ> points)
        {
            List<XYZ> sorted = points.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            if (sorted.Count < 3)
                return sorted;
            List<XYZ> hull = new List<XYZ>();
            // Lower hull, then upper hull; each drops points that make a clockwise turn.
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (XYZ p in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }
            return hull;
        }

        private static double Cross(XYZ o, XYZ a, XYZ b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }

        /// <summary>
        /// True when the points run clockwise in plan (negative signed area).
        /// </summary>
        public bool PolygonIsOrientedClockwise()
        {
            double area = 0;
            for (int i = 0; i < Points.Length; i++)
            {
                XYZ a = Points[i];
                XYZ b = Points[(i + 1) % Points.Length];
                area += a.X * b.Y - b.X * a.Y;
            }
            return area < 0;
        }

        /// <summary>
        /// The four corners of the smallest-area rectangle holding the (convex) polygon: one side
        /// of the best rectangle lies along a polygon edge, so each edge direction is tried.
        /// </summary>
        public XYZ[] FindSmallestBoundingRectangle()
        {
            double z = Points.Length > 0 ? Points[0].Z : 0;
            double bestArea = double.MaxValue;
            XYZ[] best = null;
            for (int i = 0; i < Points.Length; i++)
            {
                XYZ a = Points[i];
                XYZ b = Points[(i + 1) % Points.Length];
                double length = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
                if (length < 1e-9)
                    continue;
                // Unit vectors along the edge (u) and across it (v).
                double ux = (b.X - a.X) / length, uy = (b.Y - a.Y) / length;
                double vx = -uy, vy = ux;
                double minU = double.MaxValue, maxU = double.MinValue, minV = double.MaxValue, maxV = double.MinValue;
                foreach (XYZ p in Points)
                {
                    double pu = p.X * ux + p.Y * uy;
                    double pv = p.X * vx + p.Y * vy;
                    minU = Math.Min(minU, pu); maxU = Math.Max(maxU, pu);
                    minV = Math.Min(minV, pv); maxV = Math.Max(maxV, pv);
                }
                double area = (maxU - minU) * (maxV - minV);
                if (area < bestArea)
                {
                    bestArea = area;
                    best = new XYZ[]
                    {
                        new XYZ(minU * ux + minV * vx, minU * uy + minV * vy, z),
                        new XYZ(maxU * ux + minV * vx, maxU * uy + minV * vy, z),
                        new XYZ(maxU * ux + maxV * vx, maxU * uy + maxV * vy, z),
                        new XYZ(minU * ux + maxV * vx, minU * uy + maxV * vy, z)
                    };
                }
            }
            return best ?? Points;
        }
    }
}
