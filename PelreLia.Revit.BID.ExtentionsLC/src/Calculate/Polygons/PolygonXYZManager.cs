/*
 * Turns the boundary of a Revit spatial element into points, then into the smallest rectangle
 * around them. GetSpaceRectangle calls GetBoundryPoints, which gathers the endpoints of every
 * boundary segment plus three points on each arc and drops near-duplicates via XYZComparer.
 * GetRectange then builds the convex hull, reverses it when it runs clockwise and asks PolygonXYZ
 * for the minimum bounding rectangle. GetBoundryCurveArray is a separate path that returns the
 * boundary curves themselves.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Polygons
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PelreLia.Revit.BID.ExtentionsLC.Common;
    using Autodesk.Revit.DB;

    public class PolygonXYZManager
    {
        public List<XYZ> GetSpaceRectangle(SpatialElement spatialElement)
        {
            List<XYZ> roomPoints = PolygonXYZManager.GetBoundryPoints(spatialElement);
            List<XYZ> roomPointsNoDuplicates = new List<XYZ>();
            foreach (var point in roomPoints)
            {
                if (!roomPointsNoDuplicates.Any(x => XYZComparer.EqualsXYZ(x, point)))
                {
                    roomPointsNoDuplicates.Add(point);
                }
            }

            // Passes the element's own Document so PolygonXYZ receives it through _document.
            return this.GetRectange(roomPointsNoDuplicates, spatialElement.Document);
        }

        public static List<XYZ> GetBoundryPoints(SpatialElement spatialElement)
        {
            List<XYZ> roomPoints = new List<XYZ>();

            SpatialElementBoundaryOptions sebo = new SpatialElementBoundaryOptions();
            // Default options; GetBoundarySegments returns one list per boundary loop, so points
            // from inner loops are gathered too, and the hull later drops any that lie inside.
            var segList = spatialElement.GetBoundarySegments(sebo);

            foreach (IList<BoundarySegment> seglist in segList)
            {
                foreach (BoundarySegment seg in seglist)
                {
                    if (seg != null && seg.Curve != null)
                    {
                        // In a closed loop each segment starts where the previous one ends, so
                        // every corner is added twice here and the filter below keeps one.
                        roomPoints.Add(MyGeometry.GetEndPoint(seg.Curve, 0));
                        roomPoints.Add(MyGeometry.GetEndPoint(seg.Curve, 1));
                        // An arc's two endpoints alone would miss its bulge. Points at
                        // normalized parameters 0.25, 0.5 and 0.75 are added so that the hull reaches the curve.
                        if (seg.Curve.IsCyclic && seg.Curve is Arc)
                        {
                            Arc arc = seg.Curve as Arc;

                            if (arc != null)
                            {
                                XYZ arcPoint = arc.Evaluate(0.5, true);
                                roomPoints.Add(arcPoint);
                                // Further points on the arc itself, so none lies off the boundary.
                                arcPoint = arc.Evaluate(0.25, true);
                                roomPoints.Add(arcPoint);
                                arcPoint = arc.Evaluate(0.75, true);
                                roomPoints.Add(arcPoint);
                            }
                        }
                    }
                }
            }

            // Keeps the first point of any group within tolerance; e.g. (1, 0, 0) then (1.00005,
            // 0, 0) differ by 0.00005 in X, below 0.0001, so only the first stays.
            List<XYZ> roomPointsNoDuplicates = new List<XYZ>();
            foreach (var point in roomPoints)
            {
                if (!roomPointsNoDuplicates.Any(x => XYZComparer.EqualsXYZ(x, point)))
                {
                    roomPointsNoDuplicates.Add(point);
                }
            }

            return roomPointsNoDuplicates;
        }

        /// <summary>
        /// Appends curves from every loop into one flat CurveArray, with no marker where one loop
        /// ends and the next begins.
        /// </summary>
        public static CurveArray GetBoundryCurveArray(SpatialElement spatialElement)
        {
            CurveArray curvesArray = new CurveArray();
            SpatialElementBoundaryOptions sebo = new SpatialElementBoundaryOptions();
            var segList = spatialElement.GetBoundarySegments(sebo);
            foreach (IList<BoundarySegment> seglist in segList)
            {
                foreach (BoundarySegment seg in seglist)
                {
                    if (seg != null && seg.Curve != null)
                    {
                        curvesArray.Append(seg.Curve);
                    }
                }
            }

            return curvesArray;
        }

        /// <summary>
        /// Order matters: hull first, then the orientation check, then the rectangle search; doc is
        /// optional and is only stored on the polygon.
        /// </summary>
        public List<XYZ> GetRectange(List<XYZ> points, Document doc = null)
        {
            points = PolygonXYZ.MakeConvexHull(points);
            PolygonXYZ pr = new PolygonXYZ(points.ToArray());
            pr._document = doc;
            if (pr.PolygonIsOrientedClockwise())
            {
                Array.Reverse(pr.Points);
            }

            XYZ[] points2 = pr.FindSmallestBoundingRectangle();
            return points2.ToList();
        }

        public static class XYZComparer
        {
            /// <summary>
            /// Each coordinate is compared on its own, so the relation is not transitive: with
            /// points 0.00006 apart in a chain, the first and third count as different.
            /// </summary>
            public static bool EqualsXYZ(XYZ a, XYZ b)
            {
                if (IsDoublesEqual(a.X, b.X) && IsDoublesEqual(a.Y, b.Y) && IsDoublesEqual(a.Z, b.Z))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Strict less-than, so a difference of exactly 0.0001 counts as unequal.
            /// </summary>
            private static bool IsDoublesEqual(double a, double b)
            {
                if (Math.Abs(a - b) < 0.0001)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
