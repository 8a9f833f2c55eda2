/*
 * Static geometry helpers for the Revit API: midpoints of faces, curves and point pairs, edge and
 * loop selection, face and curve intersections, solid collection, point-on-face and point-on-curve
 * tests, line creation and vector comparisons. Several build on other members of the class, such
 * as point projection, face and solid gathering, and the direction vector of a curve. Most methods
 * catch any exception, log it through DebugUtilities.WriteLine with the method signature, and fall
 * back to null, false or a caller-supplied default. A few swallow errors silently or let them
 * propagate, so callers must check the result for null or false rather than rely on exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public partial class MyGeometry
    {
        #region Get Middle Point Of Face
        public static XYZ GetMiddlePointOfFace(Face face)
        {
            try
            {
                // The first edge point is the anchor; the point farthest from it is taken as the
                // opposite corner, and the midpoint of that pair stands in for the face's middle.
                // For a 4 by 2 rectangle anchored at (0,0), the farthest point is (4,2), giving
                // (2,1). An empty point list throws at index 0 and ends in the null return.
                var points = GetPointsOfFaceEadges(face);
                var psx = points[0];

                // Each point is paired with its distance from the anchor and sorted descending, so
                // FirstOrDefault yields the farthest point; ties keep the earlier point because
                // OrderByDescending is stable.
                var predicate = points.Select(p => new { p = p, max = psx.DistanceTo(p) }).OrderByDescending(t => t.max).Select(t => t.p);
                var pointx = predicate.FirstOrDefault();

                return GetMiddlePoint(psx, pointx);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePointOfFace(Face face)  ", ex);
            }
            return null;
        }
        #endregion

        #region Get Longest Edge Loop
        /// <summary>
        /// Sums ApproximateLength over each loop and returns the loop with the largest total. A tie
        /// keeps the earlier loop because the test is strict. There is no try/catch, so an empty
        /// array throws at index 0 to the caller.
        /// </summary>
        public static EdgeArray GetLongestEdgeLoop(EdgeArrayArray edgeArrayArray)
        {
            // Starting at -1 lets even a loop of total length 0 replace the seed on the first
            // pass.
            double maxLength = -1;
            var maxEdgeLoop = edgeArrayArray[0];
            foreach (EdgeArray edgeLoop in edgeArrayArray)
            {
                double totalLength = 0;
                foreach (Edge e in edgeLoop)
                {
                    totalLength += e.ApproximateLength;
                }

                if (totalLength > maxLength)
                {
                    maxLength = totalLength;
                    maxEdgeLoop = edgeLoop;
                }
            }

            return maxEdgeLoop;
        }
        #endregion

        #region get Vector Of Element Location Line
        /// <summary>
        /// Returns the direction vector of the element's location curve, or null if the curve
        /// cannot be read or the vector fails.
        /// </summary>
        public static XYZ GetVectorOfElementLocationLine(Element element)
        {
            try
            {
                var curve = GetLocationCurveCurve(element);
                return GetVectorOfCurve(curve);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetVectorOfElementLocationLine(Element element)  ", ex);
            }
            return null;
        }
        #endregion

        #region are Points On Curve
        /// <summary>
        /// True only if every point passes IsPointOnCurve, stopping at the first miss. An empty
        /// list returns true. A null list or an exception in the test is logged and returns false.
        /// </summary>
        public static bool ArePointsOnCurve(Curve curve, List<XYZ> points)
        {
            try
            {
                foreach (XYZ point in points)
                {
                    if (!IsPointOnCurve(curve, point))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ArePointsOnCurve(Curve curve, List<XYZ> points)  ", ex);
            }
            return false;
        }
        #endregion

        #region is Point On Curve1
        /// <summary>
        /// Same answer as IsPointOnCurve, but an exception from it is logged and turned into false
        /// instead of propagating.
        /// </summary>
        public static bool IsPointOnCurve1(Curve curve, XYZ point)
        {
            try
            {
                if (!IsPointOnCurve(curve, point))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IsPointOnCurve1(Curve curve, XYZ point)  ", ex);
            }
            return false;
        }
        #endregion

        #region Get Distance GetDistance( p1, p2, defaultValue)
        /// <summary>
        /// Distance in Revit internal units; defaultValue is returned only when DistanceTo throws,
        /// for example on a null point.
        /// </summary>
        public static double GetDistance(XYZ p1, XYZ p2 , double defaultValue)
        {
            try
            {
                return p1.DistanceTo( p2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDistance(XYZ p1, XYZ p2, double defaultValue)  ", ex);
            }
            return defaultValue;
        }
        #endregion

        #region get Point Rotated
        /// <summary>
        /// Rotates point by angle (radians, as Transform.CreateRotationAtPoint takes) about an axis
        /// through origin. Rotating (1,0,0) by π/2 about Z through the origin gives (0,1,0).
        /// </summary>
        public static XYZ GetPointRotated(XYZ point, XYZ origin, XYZ axis , double angle )
        {
            try
            {
                var transform = Transform.CreateRotationAtPoint(axis, angle, origin);
                return transform.OfPoint(point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPointRotated(XYZ point, XYZ origin, XYZ axis, double angle)  ", ex);
            }
            return null;
        }
        #endregion

        #region Get Faces On Point
        /// <summary>
        /// Collects the element's faces whose projection of point lies within 0.001 of it, meaning
        /// the point is on or next to that face.
        /// </summary>
        public static List<Face> GetFacesOnPoint(Element element ,XYZ point)
        {
            try
            {
                var faces = new List<Face>();
                var oFaceArrayArray = GetFacesAll(element);
                foreach (var face in oFaceArrayArray)
                {
                    // A face whose projection throws is skipped, so one bad face does not lose the
                    // others; the outer catch only fires when gathering the faces fails, and that
                    // returns null.
                    try
                    {
                        var p = GetPointProjected(face, point);
                        if (point.DistanceTo(p) < 0.001)
                        {
                            faces.Add(face);
                        }
                    }
                    catch
                    {

                    }
                }
                return faces;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFacesOnPoint(Element element, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Same 0.001 projection test as the element overload, applied to a caller-supplied face
        /// list; faces that throw are skipped, so the result may be empty but is null only on an
        /// outer failure.
        /// </summary>
        public static List<Face> GetFacesOnPoint(List<Face> faces, XYZ point)
        {
            try
            {
                var facesResult = new List<Face>();
                foreach (var face in faces)
                {
                    try
                    {
                        var p = GetPointProjected(face, point);
                        if (point.DistanceTo(p) < 0.001)
                        {
                            facesResult.Add(face);
                        }
                    }
                    catch
                    {

                    }
                }
                return facesResult;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFacesOnPoint(List<Face> faces, XYZ point)  ", ex);
            }
            return null;
        }


        #endregion

        #region is Angle 0
        /// <summary>
        /// Treats an angle within 0.001 radians of 0 or of 2π as zero. For example, 6.2829 gives 2π
        /// minus 6.2829 ≈ 0.0003 and returns true, while -2π gives 4π and returns false.
        /// </summary>
        public static bool IsAngle0(double angle)
        {
            try
            {
                if (Math.Abs(angle) < 0.001 || Math.Abs(2 * Math.PI - angle) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IsAngle0(double angle)  ", ex);
            }
            return false;
        }
        #endregion

        #region Get Edges Of Faces
        /// <summary>
        /// Flattens every edge of every loop (outer and inner) of all faces into one list in face,
        /// loop and edge order. Any failure, such as a null face, discards the partial list and
        /// returns null.
        /// </summary>
        public static List<Edge> GetEdges(List<Face> faces)
        {
            try
            {
                var edges = new List<Edge>();
                foreach (var face in faces)
                {
                    foreach (EdgeArray edgeArray in face.EdgeLoops)
                    {
                        foreach (Edge edge in edgeArray)
                        {
                            edges.Add(edge);
                        }
                    }
                }
                return edges;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetEdges(List<Face> faces)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Single-face version: every edge of every loop of the face, in loop order, or null on
        /// failure.
        /// </summary>
        public static List<Edge> GetEdges(Face face)
        {
            try
            {
                var edges = new List<Edge>();
                foreach (EdgeArray edgeArray in face.EdgeLoops)
                {
                    foreach (Edge edge in edgeArray)
                    {
                        edges.Add(edge);
                    }
                }
                return edges;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetEdges(Face face)  ", ex);
            }
            return null;
        }
        #endregion

        #region Is Point On Face
        /// <summary>
        /// Projects the point onto the face and compares with IsAlmostEqualTo, Revit's own
        /// tolerance rather than the 0.001 used elsewhere here. There is no try/catch, so
        /// exceptions from projection reach the caller.
        /// </summary>
        public static bool IsPointOnFace(Face face, XYZ point)
        {
            XYZ p = GetPointProjected(face, point);
            if (p != null && p.IsAlmostEqualTo(point)) return true;
            return false;
        }
        #endregion

        #region Get Intersections
        /// <summary>
        /// Collects the points where the curve meets the face. Only an Overlap result is read; any
        /// other comparison result yields an empty list, not null. Null is returned only when
        /// Intersect throws.
        /// </summary>
        public static List<XYZ> GetIntersections(Curve oCurve, Face oFace)
        {
            try
            {
                var oXyzPoints = new List<XYZ>();

                IntersectionResultArray oResultArray = null;
                SetComparisonResult oSetComparisonResults = oFace.Intersect(oCurve, out oResultArray);
                if (oSetComparisonResults == SetComparisonResult.Overlap)
                {
                    foreach (var item in oResultArray)
                    {
                        if (item is IntersectionResult)
                        {
                            var oResult = (IntersectionResult)item;
                            // Results with no XYZPoint are skipped, so the list can be shorter
                            // than the result array.
                            if (oResult.XYZPoint != null)
                            {
                                XYZ oXyzPoint = oResult.XYZPoint;
                                oXyzPoints.Add(oXyzPoint);
                            }
                        }
                    }
                }
                return oXyzPoints;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersections(Autodesk.Revit.DB.Curve oCurve, Face oFace)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Appends the element's solids to the caller's list, creating the list if null. When
        /// recursive is set, it repeats for each sub-component of a FamilyInstance, descending
        /// through nested sub-components into the same list. No exceptions are caught here.
        /// </summary>
        public static void GetSolids(Element element, ref List<Solid> solids, bool recursive)
        {
            if (solids == null)
            {
                solids = new List<Solid>();
            }
            var solidsTemp = GetSolids(element);
            foreach (var solid in solidsTemp)
            {
                solids.Add(solid);
            }
            if (recursive)
            {
                var fi = element as FamilyInstance;
                if (fi != null && fi.SubComponents != null)
                {
                    foreach (Element fiSub in fi.SubComponents)
                    {
                        GetSolids(fiSub, ref solids, recursive);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs each intersection point with a face by index from the list filled through the ref
        /// call, so that list must hold a face for each point in the same order. A shorter face
        /// list throws, which is logged, and the whole call returns null.
        /// </summary>
        public static List<PointAndFace> GetIntersections(Curve curve, Element element)
        {
            try
            {
                List<PointAndFace> points = new List<PointAndFace>();
                var faces = new List<Face>();
                List<XYZ> listIntersections = GetIntersections(curve, element, ref faces);

                for (int i = 0; i < listIntersections.Count; i++)
                {
                    var pp = new PointAndFace(listIntersections[i], faces[i]);
                    points.Add(pp);
                }
                return points;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersections(Curve curve, Element element)  ", ex);
            }
            return null;
        }
        #endregion

        #region Get Middle Point Of Curve GetMiddlePointOfCurve( curve)
        /// <summary>
        /// Evaluates at normalized parameter 0.5, halfway through the curve's parameter range; for
        /// a line that is the geometric midpoint.
        /// </summary>
        public static XYZ GetMiddlePointOfCurve(Curve curve)
        {
            try
            {
                return curve.Evaluate(0.5, true);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePointOfCurve(Curve curve)  ", ex);
            }
            return null;
        }
        #endregion

        #region Get Middle Point GetMiddlePoint( point1, point2)
        /// <summary>
        /// Steps half the distance along the unit direction from point1. For (0,0,0) and (4,0,0),
        /// distance 4 and direction (1,0,0) give (2,0,0).
        /// </summary>
        public static XYZ GetMiddlePoint(XYZ point1, XYZ point2)
        {
            try
            {
                var distance = point1.DistanceTo(point2);
                var direction = (point2 - point1).Normalize();
                return point1 + direction * distance / 2;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePoint(XYZ point1, XYZ point2)  ", ex);
            }
            return null;
        }
        #endregion

        #region Get Grid Curve GetGridCurve( gridElement)
        /// <summary>
        /// Returns null for any element that is not a Grid; otherwise defers to the Grid overload.
        /// </summary>
        public static Curve GetGridCurve(Element gridElement)
        {
            try
            {
                if (gridElement is Grid)
                {
                    return GetGridCurve(gridElement as Grid);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetGridCurve(Element gridElement)  ", ex);
            }
            return null;
        }

        public static Curve GetGridCurve(Grid grid)
        {
            try
            {
                if (grid != null && grid.Curve != null)
                {
                    return grid.Curve;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetGridCurve(Grid grid)  ", ex);
            }
            return null;
        }
        #endregion

        #region Create Line CreateLine( doc, p0, p1)
        /// <summary>
        /// Creates a bound line from p0 to p1 through the document's application factory. A null
        /// document returns null without logging; a creation failure is logged and also returns
        /// null.
        /// </summary>
        public static Line CreateLine(Document doc, XYZ p0, XYZ p1)
        {
            try
            {
                if (doc != null)
                {
                    return doc.Application.Create.NewLineBound(p0, p1);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CreateLine(Document doc, XYZ p0, XYZ p1)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Creates an unbound line through p0 in the direction of vector, under the same
        /// null-document and failure handling as CreateLine.
        /// </summary>
        public static Line CreateLineUnbound(Document doc, XYZ p0, XYZ vector)
        {
            try
            {
                if (doc != null)
                {
                    return doc.Application.Create.NewLineUnbound(p0, vector);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CreateLineUnbound(Document doc, XYZ p0, XYZ vector)  ", ex);
            }
            return null;
        }
        #endregion

        #region Other
        /// <summary>
        /// Component-wise absolute value, e.g. (-1,2,-3) becomes (1,2,3); useful for comparing
        /// directions regardless of sign.
        /// </summary>
        public static XYZ AbsXYZ(XYZ vector)
        {
            try
            {
                return new XYZ(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AbsXYZ(XYZ vector)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Component-wise minimum, e.g. (1,5,2) and (3,0,4) give (1,0,2), the low corner of the box
        /// spanning both points. Failures return null silently.
        /// </summary>
        public static XYZ GetXYZMin(XYZ p1, XYZ p2)
        {
            try
            {
                return new XYZ(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Min(p1.Z, p2.Z));
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Component-wise maximum, the high corner of that box; (1,5,2) and (3,0,4) give (3,5,4).
        /// Failures return null silently.
        /// </summary>
        public static XYZ GetXYZMax(XYZ p1, XYZ p2)
        {
            try
            {
                return new XYZ(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), Math.Max(p1.Z, p2.Z));
            }
            catch
            {

            }
            return null;
        }
        #endregion

        #region Get Angle GetAngle( vector1, vector2, defaultValue)
        /// <summary>
        /// AngleTo gives the unsigned angle between the vectors in radians, from 0 to π;
        /// defaultValue is returned only if it throws.
        /// </summary>
        public static double GetAngle(XYZ vector1, XYZ vector2 , double defaultValue)
        {
            try
            {
                return vector1.AngleTo(vector2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetAngle(XYZ vector1, XYZ vector2, double defaultValue)  ", ex);
            }
            return defaultValue;
        }
        #endregion

        #region are Two Points Equal
        /// <summary>
        /// Compares X, Y and Z separately with DoubleUtilities.IsDoublesEqual, so all three must
        /// match within its tolerance. Null points or other failures return false silently.
        /// </summary>
        public static bool IsTwoPointsEqual(XYZ p1, XYZ p2)
        {
            try
            {
                if (DoubleUtilities.IsDoublesEqual(p1.X, p2.X) &&
                    DoubleUtilities.IsDoublesEqual(p1.Y, p2.Y) &&
                    DoubleUtilities.IsDoublesEqual(p1.Z, p2.Z))
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }
        #endregion

        #region Get Common Point
        /// <summary>
        /// Samples curveMain at normalized parameters i/pointCount and returns the first sample
        /// whose projection onto curveSecond lies within 0.001. With pointCount 4, the samples are
        /// 0, 0.25, 0.5 and 0.75. A pointCount of 0 runs no samples and returns null.
        /// </summary>
        public static XYZ GetCommonPointFirst(Curve curveMain, Curve curveSecond, int pointCount)
        {
            try
            {
                var oneForCurve = 1d / pointCount;
                for (int i = 0; i < pointCount; i++)
                {
                    var param = oneForCurve * i;
                    var point = curveMain.Evaluate(param, true);
                    var p = GetPointProjected(curveSecond, point);

                    if (point.DistanceTo(p) < 0.001)
                    {
                        return point;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCommonPointFirst(Curve curveMain, Curve curveSecond, int pointCount)  ", ex);
            }
            return null;
        }
        #endregion

        #region Get Location Curve Curve As Line Unbound
        /// <summary>
        /// Returns an unbound copy of a straight location line, or null for non-line or missing
        /// location curves. Cloning keeps MakeUnbound from altering the curve object read from the
        /// element.
        /// </summary>
        public static Line GetLocationCurveCurveAsLineUnbound(Element element)
        {
            try
            {
                var line = GetLocationCurveCurve(element) as Line;
                if (line != null)
                {
                    var lineNew = line.Clone() as Line;
                    lineNew.MakeUnbound();
                    return lineNew;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLocationCurveCurveAsLineUnbound(Element element)  ", ex);
            }
            return null;
        }

        #endregion

        #region Get Wall Orientation

        /// <summary>
        /// Returns the wall's Orientation vector, or null for a null wall or any exception, which
        /// is swallowed without logging.
        /// </summary>
        public static XYZ GetRealWallOrientation(Wall wall)
        {
            try
            {
                if (wall != null)
                {
                    if (wall.Flipped)
                    {
                        return wall.Orientation;
                    }
                    else
                    {
                        return wall.Orientation;
                    }
                }

            }
            catch { }
            return null;
        }
        #endregion

        #region Is Line Perpendicular
        /// <summary>
        /// Perpendicular when the dot product of the two curves' direction vectors is zero within
        /// DoubleUtilities' tolerance; any exception yields false.
        /// </summary>
        public static bool IsLinesPerpendicular(Line line, Curve wallLc)
        {
            try
            {
                var dp = GetVectorOfCurve(line).DotProduct(GetVectorOfCurve(wallLc));
                if (DoubleUtilities.IsDoublesEqual(dp, 0))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Same zero-dot-product test on raw vectors; note that a zero-length vector also gives a
        /// dot product of 0 and so counts as perpendicular.
        /// </summary>
        public static bool IsVectorsPerpendicular(XYZ vec1, XYZ vec2)
        {
            try
            {
                var dp = vec1.DotProduct(vec2);
                if (DoubleUtilities.IsDoublesEqual(dp, 0))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        #endregion

        #region Is Curves Intersecting In Any Way
        /// <summary>
        /// True when Intersect reports Overlap, Subset, Superset or Equal and the result array has
        /// at least one entry. Disjoint curves, a null or empty result array, or an exception give
        /// false.
        /// </summary>
        public static bool IsCurvesIntersectingInAnyWay(Curve curve, Curve curve1)
        {
            try
            {
                IntersectionResultArray iResArr = null;
                var setCompResult = curve.Intersect(curve1, out iResArr);
                if (iResArr != null)
                {
                    switch (setCompResult)
                    {
                        case SetComparisonResult.Overlap:
                        case SetComparisonResult.Subset:
                        case SetComparisonResult.Superset:
                        case SetComparisonResult.Equal:
                            {
                                // The loop only checks whether the array has any entry; its first
                                // iteration returns true.
                                foreach (IntersectionResult item in iResArr)
                                {
                                    return true;
                                }
                            }
                            break;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersectPoints(Curve curve, Curve curve1)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Like IsCurvesIntersectingInAnyWay but excludes Overlap, so only curves that coincide
        /// fully or in part (Subset, Superset, Equal) with a non-empty result array return true.
        /// </summary>
        public static bool IsCurvesIntersectingInSubsetOrEqual(Curve curve, Curve curve1)
        {
            try
            {
                IntersectionResultArray iResArr = null;
                var setCompResult = curve.Intersect(curve1, out iResArr);
                if (iResArr != null)
                {
                    switch (setCompResult)
                    {
                        case SetComparisonResult.Subset:
                        case SetComparisonResult.Superset:
                        case SetComparisonResult.Equal:
                            {
                                foreach (IntersectionResult item in iResArr)
                                {
                                    return true;
                                }
                            }
                            break;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersectPoints(Curve curve, Curve curve1)  ", ex);
            }

            return false;
        }

        #endregion
    }
}
