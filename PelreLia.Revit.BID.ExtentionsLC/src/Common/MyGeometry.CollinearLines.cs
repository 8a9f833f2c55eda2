/*
 * Geometry helpers built on the Revit API. They extrude curve loops into solids and flatten,
 * transform and project lines and points. They test whether lines run parallel and share
 * endpoints, merge collinear lines into single bounded lines, classify a turn left or right about
 * +Z, and find which facing of a family instance points into its room or space. Most methods catch
 * any exception, log it through DebugUtilities.WriteLine and return null, false or a given
 * default, so callers must check the result. Point coincidence and angle tests use a 0.001
 * tolerance, and ConsolidateLines uses 0.0001.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{


    public partial class MyGeometry
    {
        /// <summary>
        /// Turns the curves into curve loops with GetCurveLoopList, then extrudes them along +Z by
        /// extrusionDist. Returns null if either step throws.
        /// </summary>
        public static Solid CreateSolidByExtrusionGeometry(Application application, List<Curve> curvesList, double extrusionDist)
        {
            try
            {
                List<CurveLoop> curveLoopList = GetCurveLoopList(application, curvesList);
                return GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, XYZ.BasisZ, extrusionDist);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CreateSolidByExtrusionGeometry  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns all faces, that intersects by curve with axis Z, in element.
        /// Output: Faces and points where the curve Intersects by faces.
        /// </summary>
        public static void GetFacesData(Curve curve, Element element, ref List<XYZ> points, ref List<Face> faces)
        {

            Application application = element.Document.Application;
            // The incoming points list is discarded and replaced by the list
            // FindIntersectionsMethod returns. faces is passed on by reference, so that method
            // fills it.
            points = FindIntersectionsMethod(curve, element, ref faces, application);

        }

        public static void GetFacesDataBottom(Curve curve, Element element, ref List<XYZ> points, ref List<Face> faces)
        {
            List<XYZ> points1 = null;
            List<Face> faces1 = null;
            GetFacesData(curve, element, ref points1, ref faces1);
            foreach (var xyz in points1)
            {
            }


        }

        /// <summary>
        /// Keeps X and Y of both endpoints and sets Z to 0. There is no try/catch here, so an
        /// exception from NewLineBound, such as when a vertical line collapses to a single point,
        /// reaches the caller.
        /// </summary>
        public static Line GetHorizontalLineZ0(Application application, Line line)
        {
            XYZ p1 = GetEndPoint(line, 0);
            XYZ p2 = GetEndPoint(line, 1);

            XYZ newStartPoint = new XYZ(p1.X, p1.Y, 0);
            XYZ newEndPoint = new XYZ(p2.X, p2.Y, 0);

            return application.Create.NewLineBound(newStartPoint, newEndPoint);



        }




        /// <summary>
        /// Gets distance between two given XYZ points. If point2 is not in the direction of vector from point1, a negative value is returned.
        /// </summary>
        public static double GetDistanceByVector(XYZ point1, XYZ point2, XYZ vector, double defaultValue)
        {
            // The sign comes from the angle between the given vector and the direction
            // point1→point2. AngleTo gives 0..π, and anything above 0.1 rad gives a negative
            // distance, including perpendicular directions. Example: point1 (0,0,0), point2
            // (3,0,0), vector (1,0,0) gives angle 0 and returns 3; vector (-1,0,0) gives π and
            // returns -3. defaultValue is returned only when an exception is caught.
            try
            {

                XYZ v2 = (point2 - point1).Normalize();
                double distance = point1.DistanceTo(point2);
                double a = vector.AngleTo(v2);
                if (a > 0.1)
                {
                    return distance*-1;
                }
                else
                {
                    return distance;
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDistanceByVector(XYZ  point1,XYZ point2,XYZ vector, double defaultValue)  ", ex);
            }
            return defaultValue;
        }



        /// <summary>
        /// Merges two lines into one only when all three tests pass. They must share an endpoint
        /// within 0.001, be parallel or opposite within 0.001 rad, and have all four endpoints on
        /// the merged line. Otherwise it returns null.
        /// </summary>
        public static Line GetLineConsolidated(Application application, Line line1, Line line2)
        {

            try
            {
                var commonPoint = GetCommonPoint(line1, line2);
                if (commonPoint == null)
                {
                    return null;
                }
                var vector1 = GetVectorOfCurve(line1);
                var vector2 = GetVectorOfCurve(line2);
                var anAngle = vector1.AngleTo(vector2);
                // Accepts an angle near 0 (same direction) or near π (opposite direction), so the
                // order of each line's endpoints does not matter.
                if (anAngle > 0.001 && Math.Abs(Math.PI - anAngle) > 0.001)
                {
                    return null;
                }

                var p1Line1 = GetEndPoint(line1, 0);
                var p2Line1 = GetEndPoint(line1, 1);
                var p1Line2 = GetEndPoint(line2, 0);
                var p2Line2 = GetEndPoint(line2, 1);
                List<XYZ> list = new List<XYZ>
                                     {p1Line1, p2Line1, p1Line2, p2Line2};

                // After sorting by distance to the shared point, the last entry is the far end of
                // the longer line. The merged line runs from the point farthest from that end to
                // that end. Example: (0,0)-(2,0) and (2,0)-(5,0) share (2,0), giving (0,0)-(5,0).
                var alist = list.Select(p => new { point = p, distance = p.DistanceTo(commonPoint) }).OrderBy(p => p.distance)
                    .Select(p => new { p.point, p.distance }).ToList();

                var newP2 = alist[alist.Count - 1].point;
                // newP1 is whichever of the four endpoints lies farthest from newP2, so the merged
                // line spans the full extent of both inputs.
                var newP1 = GetMostDistantPoint(list, newP2);

                var newLine = application.Create.NewLineBound(newP1, newP2);
                // Projects every original endpoint onto the merged line. If any lies more than
                // 0.001 off it, the merge is rejected.
                foreach (var p in list)
                {
                    var point = GetPointProjected(newLine, p);
                    double distance = point.DistanceTo(p);
                    if (distance > 0.001)
                    {
                        return null;
                    }
                }

                return newLine;



            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLineConsolidated(Autodesk.Revit.ApplicationServices.Application application, Line line1, Line line2)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Checks the four endpoint pairings in a fixed order and returns the first match within
        /// 0.001. The returned point is always line1's endpoint, not line2's. When the lines
        /// coincide at both ends, line1's start is returned. Returns null if no pair matches.
        /// </summary>
        static XYZ GetCommonPoint(Line line1, Line line2)
        {
            try
            {
                var p1Line1 = GetEndPoint(line1, 0);
                var p2Line1 = GetEndPoint(line1, 1);
                var p1Line2 = GetEndPoint(line2, 0);
                var p2Line2 = GetEndPoint(line2, 1);

                if (p1Line1.DistanceTo(p1Line2) < 0.001)
                {
                    return p1Line1;
                }
                if (p1Line1.DistanceTo(p2Line2) < 0.001)
                {
                    return p1Line1;
                }

                if (p2Line1.DistanceTo(p1Line2) < 0.001)
                {
                    return p2Line1;
                }

                if (p2Line1.DistanceTo(p2Line2) < 0.001)
                {
                    return p2Line1;
                }
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }



        public static bool IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)
        {
            try
            {
                // Cleared first, so a failure before the collinearity test leaves the caller with
                // null.
                commonPoint = null;
                Curve c1 = GetLocationCurveCurve(element1);
                Curve c2 = GetLocationCurveCurve(element2);
                return IsCollinearCurves(c1, c2, ref commonPoint);
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)  ", ex);
            }
            return false;
        }

        public static bool IsCollinearCurves(Curve curve1, Curve curve2)
        {
            XYZ a = null;
            return IsCollinearCurves(curve1, curve2, ref a);
        }
        /// <summary>
        /// Tests only whether the direction vectors are parallel or opposite within 0.001 rad. Two
        /// parallel lines that are offset from each other also return true. commonPoint is assigned
        /// only when both curves are Line; otherwise the caller's value is left as it was.
        /// </summary>
        public static bool IsCollinearCurves(Curve curve1, Curve curve2, ref XYZ commonPoint)
        {
            try
            {
                XYZ v1 = GetVectorOfCurve(curve1);
                XYZ v2 = GetVectorOfCurve(curve2);
                // Exceptions from the common-point search are swallowed here, so the angle test
                // below still runs.
                try
                {
                    Line line1 = curve1 as Line;
                    Line line2 = curve2 as Line;
                    if (line1 != null && line2 != null)
                    {
                        commonPoint = GetCommonPoint(line1, line2);
                    }
                }
                catch
                {
                }

                double a = v1.AngleTo(v2);
                // AngleTo returns a value in 0..π, so the test matches angles near 0 or near π.
                if (Math.Abs(a) < 0.001 || Math.Abs(Math.PI - a) < 0.001)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)  ", ex);
            }
            return false;
        }


        public static bool IsCollinearLocationCurveCurves(Element element1, Element element2)
        {
            XYZ commonPoint = null;
            return IsCollinearLocationCurveCurves(element1, element2, ref commonPoint);
        }

        /// <summary>
        /// Compares the distances from commonPoint to both endpoints. On a tie, endpoint 0 is kept.
        /// </summary>
        public static XYZ GetMostDistantPoint(Curve c1, XYZ commonPoint)
        {
            try
            {
                XYZ pFound = GetEndPoint(c1, 0);
                double d0 = commonPoint.DistanceTo(GetEndPoint(c1, 0));
                double d1 = commonPoint.DistanceTo(GetEndPoint(c1, 1));
                if (d1 > d0)
                {
                    pFound = GetEndPoint(c1, 1);
                }

                return pFound;
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;

        }
        /// <summary>
        /// The mirror of GetMostDistantPoint: returns the closer endpoint, keeping endpoint 0 on a
        /// tie.
        /// </summary>
        public static XYZ GetNearestPoint(Curve c1, XYZ commonPoint)
        {
            try
            {
                XYZ pFound = GetEndPoint(c1, 0);
                double d0 = commonPoint.DistanceTo(GetEndPoint(c1, 0));
                double d1 = commonPoint.DistanceTo(GetEndPoint(c1, 1));
                if (d0 > d1)
                {
                    pFound = GetEndPoint(c1, 1);
                }
                return pFound;
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;

        }

        /// <summary>
        /// True when both endpoints of curve1 project onto curve2 within 0.001. Points between the
        /// endpoints are not checked.
        /// </summary>
        public static bool IsOnCurve(Curve curve1, Curve curve2)
        {
            try
            {
                var p1 = GetPointProjected(curve2, GetEndPoint(curve1, 0));
                if (GetEndPoint(curve1, 0).DistanceTo(p1) > 0.001)
                {
                    return false;
                }
                var p2 = GetPointProjected(curve2, GetEndPoint(curve1, 1));
                if (GetEndPoint(curve1, 1).DistanceTo(p2) > 0.001)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        public static XYZ GetCommonPoint(Element element1, Element element2)
        {
            try
            {
                // The `as` casts turn a location curve that is not a Line into null before it is
                // passed to the line overload.
                Line c1 = GetLocationCurveCurve(element1) as Line;
                Line c2 = GetLocationCurveCurve(element2) as Line;
                return GetCommonPoint(c1, c2);

            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" GetCommonPoint(Element element1, Element element2)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The point counts as on the curve when its projection onto the curve is less than 0.001
        /// away.
        /// </summary>
        public static bool IsOnCurve(Curve curve, XYZ point)
        {

            try
            {
                var p1 = GetPointProjected(curve, point);
                if (p1.DistanceTo(point) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" IsOnCurve(Curve curve, XYZ point)  ", ex);
            }
            return false;
        }
        /// <summary>
        /// Sorts by descending distance and takes the first point. OrderByDescending is stable, so
        /// ties keep list order. An empty list yields null through FirstOrDefault.
        /// </summary>
        public static XYZ GetMostDistantPoint(List<XYZ> points, XYZ point)
        {
            try
            {
                var p =
                    points.Select(my => new { point = my, distance = my.DistanceTo(point) })
                        .OrderByDescending(p1 => p1.distance).Select(p2 => p2.point).FirstOrDefault();
                return p;
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Repeatedly takes the first unprocessed line and extends it into an infinite line. It
        /// gathers every unprocessed line whose two endpoints both lie within 0.0001 of that
        /// infinite line, marks them processed and emits one bounded line between their two extreme
        /// endpoints. The seed line always matches itself, so each pass marks at least one item and
        /// the loop ends.
        /// </summary>
        public static List<Line> ConsolidateLines(Application application, List<Line> lines)
        {
            try
            {
                List<Line> resultL = new List<Line>();
                ProceedLinesData lineData = new ProceedLinesData(application, lines);
                while (true)
                {
                    // The list is materialized here, so setting Proceeded inside the pass does not
                    // change which items the query below sees.
                    var line = lineData.Data.Where(p => !p.Proceeded).ToList();
                    if (line.Count == 0)
                    {
                        return resultL;
                    }
                    Line line1 = line[0].Line.Clone() as Line;
                    line1.MakeUnbound();


                    // The query is deferred and runs again for both First() and the foreach. Its
                    // filter depends only on geometry, so both runs see the same items.
                    var d = from item in line
                            let p0 = item.Line.GetEndPoint(0)
                            let p1 = item.Line.GetEndPoint(1)
                            let isOnLine0 = line1.Distance(p0) < 0.0001
                            let isOnLine1 = line1.Distance(p1) < 0.0001
                            where isOnLine0 && isOnLine1
                            select new { p0, p1, item };
                    List<XYZ> projectedPoints = new List<XYZ>();
                    var mainVector = d.First().p0;
                    foreach (var v in d)
                    {
                        projectedPoints.Add(v.p0);
                        projectedPoints.Add(v.p1);
                        v.item.Proceeded = true;
                    }
                    // Gaps between collinear segments are bridged. Example: (0,0)-(1,0) and
                    // (3,0)-(4,0) give points [(0,0),(1,0),(3,0),(4,0)]. The farthest point from
                    // the seed start (0,0) is (4,0), and the farthest from (4,0) is (0,0), so the
                    // result is (4,0)-(0,0).
                    var lPoint1 = GetMostDistantPoint(projectedPoints, mainVector);
                    var lPoint2 = GetMostDistantPoint(projectedPoints, lPoint1);
                    var newline = application.Create.NewLineBound(lPoint1, lPoint2);
                    resultL.Add(newline);
                }
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;

        }

        public static VectorDirection GetVectorDirection(XYZ mainVector, XYZ sideVector)
        {
            var zVector = new XYZ(0, 0, 1);
            var result = VectorDirection.Undefined;
            // AngleOnPlaneTo about +Z returns a counterclockwise angle in 0..2π. Example: main
            // (1,0,0) with side (0,1,0) gives π/2, which is Left; side (0,-1,0) gives 3π/2, which
            // is Right.
            var anAngle = mainVector.AngleOnPlaneTo(sideVector, zVector);
            // Sides that are parallel or opposite, within 0.001 rad, have no left or right and
            // return Undefined.
            if (Math.Abs(anAngle) < 0.001 || Math.Abs(anAngle - Math.PI) < 0.001)
            {
                return VectorDirection.Undefined;
            }


            if (anAngle > Math.PI)
            {
                return VectorDirection.Right;
            }
            if (anAngle < Math.PI)
            {
                return VectorDirection.Left;
            }
            return result;
        }


        public static Line GetLineTransformed(Document document, Transform transform, Line line)
        {
            try
            {
                XYZ a1 = GetEndPoint(line, 0);
                XYZ a2 = GetEndPoint(line, 1);
                // Each endpoint is transformed separately and a new bound line is built between
                // them. The input line is not changed.
                XYZ b1 = transform.OfPoint(a1);
                XYZ b2 = transform.OfPoint(a2);
                return document.Application.Create.NewLineBound(b1, b2);


            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" GetLineTransformed(Document document, Transform transform, Line line)  ", ex);
            }
            return null;
        }
        public static XYZ GetPointTransformed(Transform transform, XYZ point)
        {
            try
            {
                return transform.OfPoint(point);
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" GetLineTransformed(Document document, Transform transform, Line line)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Projects the point onto each curve and keeps the closest projection. The comparison is
        /// strict, so on a tie the earlier curve in the list wins. If the list is null or empty, it
        /// returns before foundPoint is touched, so foundPoint keeps its incoming value.
        /// </summary>
        public static Curve GetNearestCurve(List<Curve> curves, XYZ point, ref XYZ foundPoint)
        {

            try
            {
                if (curves == null)
                {
                    return null;
                }

                if (curves.Count == 0)
                {
                    return null;
                }

                double distancesAll = double.MaxValue;
                Curve curveFound = null;
                // Reset only after the list checks pass. It stays null if every distance is NaN or
                // the list yields no smaller distance.
                foundPoint = null;
                foreach (var curve in curves)
                {
                    var p = GetPointProjected(curve, point);
                    double distance = point.DistanceTo(p);
                    if (distance < distancesAll)
                    {
                        curveFound = curve;
                        foundPoint = p;
                        distancesAll = distance;
                    }
                }
                return curveFound;

            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;


        }

        /// <summary>
        /// Finds the instance's room or space, with roomFirst choosing which kind is tried first.
        /// It then probes a point offset by 2 internal units along FacingOrientation and, failing
        /// that, along the opposite direction. It returns whichever direction lands in the same
        /// spatial element, compared by UniqueId. Returns null when the instance has no location
        /// point or neither probe matches.
        /// </summary>
        public static XYZ GetVector2SpaceElement(FamilyInstance fi, bool roomFirst)
        {
            try
            {
                var point = GetLocationPointPoint(fi);
                if (point != null)
                {
                    ElementInfoCS roomDataFi = new ElementInfoCS(fi, true);
                    var space = ElementInfoCS.GetSpatialElement(roomDataFi, roomFirst);

                    //Vector
                    var vector = fi.FacingOrientation;
                    var newPoint = point + vector * 2;

                    var spaceElements = ElementInfoCS.GetSpatialElementsAtPoint(fi.Document, newPoint, 2);
                    foreach (var sp in spaceElements)
                    {
                        if (sp.UniqueId == space.UniqueId)
                        {
                            return vector;
                        }
                    }
                    // other vector
                    vector = fi.FacingOrientation * -1;
                    newPoint = point + vector * 2;
                    var spaceElements1 = ElementInfoCS.GetSpatialElementsAtPoint(fi.Document, newPoint, 2);
                    foreach (var sp in spaceElements1)
                    {
                        if (sp.UniqueId == space.UniqueId)
                        {
                            return vector;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

    }
}
