/*
 * Geometry helpers for Revit elements: they read bounding boxes and location points or curves,
 * measure directions and angles, test lines and vectors for orientation, draw model lines for
 * inspection, and turn family instances to line up with another element's straight location line.
 * The two rotation methods chain the other helpers: location curve, then a line flattened to its
 * start height, its direction, the instance's facing-by-hand cross product, an angle measured
 * around that product, and finally ElementTransformUtilities.RotateElement. Many methods catch
 * exceptions, often log them through DebugUtilities, and return null, 0, false or
 * TriState.UseDefault instead of throwing. Most distance and angle checks use a 0.001 tolerance.
 */
#region Namespaces
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Microsoft.VisualBasic;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public partial class MyGeometry
    {        
        /// <summary>
        /// Returns the average of Min and Max, which is in the same coordinates as those two
        /// corners; a null box yields null.
        /// </summary>
        public static XYZ GetBoundingBoxMidPoint(BoundingBoxXYZ oBoundingBoxXYZ)
        {
            try
            {
                if (oBoundingBoxXYZ != null)
                {
                    return (oBoundingBoxXYZ.Min + oBoundingBoxXYZ.Max) / 2;
                }
                return null;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetBoundingBoxMidPoint(BoundingBoxXYZ oBoundingBoxXYZ)  ", e);
            }
            return null;
        }
        /// <summary>
        /// Uses the element's model bounding box (no view), so an element without one passes null
        /// on and gets null back; a null element throws inside the try and also ends in null.
        /// </summary>
        public static XYZ GetBoundingBoxMidPoint(Element element)
        {
            try
            {
                var bb = element.get_BoundingBox(null);
                return MyGeometry.GetBoundingBoxMidPoint(bb);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("  GetBoundingBoxMidPoint(Element element)  ", e);
            }
            return null;
        }
        /// <summary>
        /// Thin wrapper over get_BoundingBox(null); any exception is logged and null is returned.
        /// </summary>
        public static BoundingBoxXYZ GetBoundingBox(Element element)
        {
            try
            {
                return element.get_BoundingBox(null);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetBoundingBox( Element  element)  ", e);
            }
            return null;
        }
        /// <summary>
        /// Returns the curve only when the element exists, has a location and that location is a
        /// LocationCurve with a curve; every other case gives null.
        /// </summary>
        public static Curve GetLocationCurveCurve(Element element)
        {
            if (element != null)
            {
                if (element.Location != null)
                {
                    if (element.Location is LocationCurve)
                    {
                        var locationCurve = (element.Location as LocationCurve);
                        if (locationCurve.Curve != null)
                        {
                            return locationCurve.Curve;
                        }
                        
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Unlike GetLocationCurveCurve, this returns the LocationCurve object itself, or null when
        /// the location is missing or point-based.
        /// </summary>
        public static LocationCurve GetLocationCurve(Element element)
        {
            if (element.Location!= null)
            {
                if (element.Location is LocationCurve)
                {
                    return (element.Location as LocationCurve);
                }
            }
            return null;
        }
         /// <summary>
         /// Starts from the element's own location point and, when a linked-document entry is found
         /// for the element, maps that point through the transform of the entry's instance.
         /// </summary>
         public static XYZ GetLocationPointPoint(Element element, List<LinkedDocumentInformation> linkedDocumentInformation)
        {
            XYZ orgLocationPoint = GetLocationPointPoint(element);
            try
            {
                if (linkedDocumentInformation != null)
                {
                    // The lookup runs only when a list is supplied; with a null list the
                    // untransformed point is returned.
                    var linkedIfno = DocumentManager.GetLinkedDocument(linkedDocumentInformation, element);
                    if (linkedIfno != null)
                    {
                        Transform t = linkedIfno.instance.GetTransform();
                        // If the element has no location point, the value here is null; any
                        // exception from the transform is logged and the untransformed value is
                        // returned.
                        orgLocationPoint = t.OfPoint(orgLocationPoint);
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return orgLocationPoint;
        }
        /// <summary>
        /// Returns the point of a LocationPoint, or null for curve-based or unlocated elements;
        /// exceptions, such as from a null element, are swallowed and also give null.
        /// </summary>
        public static XYZ GetLocationPointPoint(Element element)
        {
            try
            {
                if (element.Location != null)
                {
                    if (element.Location is LocationPoint)
                    {
                        var orgLocationPoint = element.Location as LocationPoint;
                        return orgLocationPoint.Point;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }
        /// <summary>
        /// Same checks as GetLocationPointPoint but returns the LocationPoint object, which still
        /// carries its rotation.
        /// </summary>
        public static LocationPoint GetLocationPoint(Element element)
        {
            try
            {
                if (element.Location != null)
                {
                    if (element.Location is LocationPoint)
                    {
                        return element.Location as LocationPoint;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }
        /// <summary>
        /// Only straight location curves are measured; arcs, point-based elements and unlocated
        /// elements all give 0.
        /// </summary>
        public static double GetAngleWithHorizontalPlain(Element element)
        {
            Line line = GetLocationCurveCurve(element) as Line;
            if (line != null)
            {
                return GetAngleWithHorizontalPlain(line);
            }
            return 0;
        }
        /// <summary>
        /// Returns, in radians, the angle between the line's upward-pointing direction and that
        /// direction's projection onto the XY plane, so the result lies between 0 and pi/2.
        /// </summary>
        public static double GetAngleWithHorizontalPlain(Line line)
        {
            try
            {
                if (line != null)
                {
                    XYZ point1 = MyGeometry.GetEndPoint(line, 0);
                    XYZ point2 = MyGeometry.GetEndPoint(line, 1);
                    // Endpoints at the same height within 0.001 count as horizontal.
                    if (Math.Abs(point1.Z - point2.Z) < 0.001)
                    {
                        return 0;
                    }
                    else
                    {
                        XYZ vector;
                        XYZ p1;
                        XYZ p2;
                        // The endpoints are ordered so the direction always points upward, from
                        // the lower point to the higher one.
                        if (point1.Z < point2.Z)
                        {
                            vector = (point2 - point1).Normalize();
                            p1 = new XYZ(point1.X, point1.Y, 0);
                            p2 = new XYZ(point2.X, point2.Y, 0);
                        }
                        else
                        {
                            vector = (point1 - point2).Normalize();
                            p1 = new XYZ(point2.X, point2.Y, 0);
                            p2 = new XYZ(point1.X, point1.Y, 0);
                        }
                        // If both endpoints share the same plan position, the line is vertical and
                        // pi/2 is returned without building a zero-length projection.
                        if (Math.Abs(p2.DistanceTo(p1)) < 0.001)
                        {
                            return Math.PI / 2;
                        }
                        else
                        {
                            // Example: from (0,0,0) to (1,0,1) the direction is (0.707,0,0.707),
                            // the projection is (1,0,0) and AngleTo gives pi/4.
                            XYZ directionTransportationLine = (p2 - p1).Normalize();
                            return vector.AngleTo(directionTransportationLine);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetAngleWithHorizontalPlain(Autodesk.Revit.DB.Element element) ", e);
            }
            return 0;
        }
        /// <summary>
        /// Collects the tessellated points of every edge of every loop of the face, keeping a point
        /// only if no kept point lies within 0.009 of it in plan; Z is ignored, so points stacked
        /// vertically collapse to the first one found.
        /// </summary>
        public static List<XYZ> GetPointsOfFaceEadges(Face face)
        {
            List<XYZ> pointsList = new List<XYZ>();

            foreach (EdgeArray loop in face.EdgeLoops)
            {
                foreach (Edge edge in loop)
                {
                    IList<XYZ> tessellatedPoints = edge.Tessellate();
                    foreach (XYZ p in tessellatedPoints)
                    {     var points = pointsList
                                   .Select(c => new
                                   {
                                       distance = new XYZ(c.X, c.Y, 0).DistanceTo(new XYZ(p.X, p.Y, 0)),
                                       pointValue = c
                                   })
                                   .Where(c => c.distance < 0.009)
                                   .Select(c => new { distance = c.distance, pointValue = c.pointValue });
                        // Each new point is compared against all kept points, so the cost grows
                        // with the square of the point count.
                        var items = points.Count();
                        if (items == 0)
                        {
                            pointsList.Add(p);
                        }
                    }
                }
            }

            return pointsList;
        }
        /// <summary>
        /// Draws one model line per pair of consecutive tessellation points on each edge, and
        /// returns all created lines in drawing order.
        /// </summary>
        public static List<ModelLine> DrawFaceEadges(Document oDocument, Face face, bool drawOriginNormal = false, double originNormalDistance = 1)
        {
            List<ModelLine> oReturnLineList = new List<ModelLine>();
            foreach (EdgeArray loop in face.EdgeLoops)
            {  
                foreach (Edge edge in loop)
                {
                    var points = edge.Tessellate().ToList();

                    // An edge that tessellates to n points yields n-1 lines.
                    for (int i=0; i<points.Count-1; i++)
                    {
                        var line = DrawLine(oDocument, points[i], points[i+1]);
                        oReturnLineList.Add(line);
                    }
                }
            }
            // The optional normal line is drawn only for planar faces, from the face origin along
            // the normal for originNormalDistance units; other faces add nothing.
            if (drawOriginNormal)
            {
                PlanarFace planarFace = face as PlanarFace;
                if (planarFace != null)
                {
                    var point = planarFace.Origin;
                    var endPoint = point + (planarFace.Normal * originNormalDistance);
                    var line = DrawLine(oDocument, point, endPoint);
                    oReturnLineList.Add(line);
                }
            }
            return oReturnLineList;
        }
        /// <summary>
        /// For lines and arcs returns the unit vector from the point at index 0 to the point at
        /// index 1; for an arc this is the chord direction, not a tangent. Other curve types give
        /// null.
        /// </summary>
        public static XYZ GetVectorOfCurve(Curve curve)
        {
            try
            {
                if (curve is Line || curve is Arc)
                {
                    var startPoint = GetEndPoint(curve, 0);
                    var endPoint = GetEndPoint(curve, 1);
                    return (endPoint-startPoint).Normalize();
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", e);
            }
            return null;
        }
        /// <summary>
        /// Returns the angle in radians from AngleTo, or null when that call throws, for example
        /// when either vector is null.
        /// </summary>
        public static double? GetAngleNullable(XYZ vector1, XYZ vector2)
        {
            try
            {
                return vector1.AngleTo(vector2);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetAngle(XYZ vector1, XYZ vector2)  ", e);
            }
            return null;
        }
        /// <summary>
        /// Numbers the lines by list index and searches them for the first line whose start, or
        /// failing that whose end, touches no endpoint of any other line within 0.001.
        /// </summary>
        public static List<Line> GetContinuosContourLines(Autodesk.Revit.ApplicationServices.Application app, List<Line> lineList)
        {
            try
            {
                Dictionary<int, Line> contourLinesDictionary = new Dictionary<int, Line>();
                for (int i = 0; i < lineList.Count; i++)
                {
                    contourLinesDictionary.Add(i, lineList[i]);
                }
                // A null list has already thrown at lineList.Count above, and the catch returns
                // null.
                if (lineList == null) { return null; }
                Dictionary<int, Line> newLinesDdictionary = new Dictionary<int, Line>();
                int foundedLineKey = -1;
                foreach (var kvp in contourLinesDictionary)
                {
                    bool otherStartPointEncountred = false;
                    bool otherEndPointEncountred = false;
                    Line contourLine = kvp.Value;
                    var p0 = MyGeometry.GetEndPoint(contourLine, 0);
                    var p1 = MyGeometry.GetEndPoint(contourLine, 1);
                    foreach (var kvp2 in contourLinesDictionary)
                    {
                        if (kvp.Key != kvp2.Key)
                        {
                            Line otherLine = kvp2.Value;
                            var op0 = MyGeometry.GetEndPoint(otherLine, 0);
                            var op1 = MyGeometry.GetEndPoint(otherLine, 1);
                            double oDistanceP0T0 = op0.DistanceTo(p0);
                            double oDistanceP1T0 = op1.DistanceTo(p0);
                            // Both endpoints of the other line are tested, so a neighbour connects
                            // whichever way it is oriented.
                            if (!(oDistanceP0T0 > 0.001) || !(oDistanceP1T0 > 0.001))
                            {
                                otherStartPointEncountred = true;
                            }

                            double oDistanceP0T1 = op0.DistanceTo(p1);
                            double oDistanceP1T1 = op1.DistanceTo(p1);
                            if (!(oDistanceP0T1 > 0.001) || !(oDistanceP1T1 > 0.001))
                            {
                                otherEndPointEncountred = true;
                            }
                        }
                    }
                    // A line with a free start gets a new bound line in its own direction; a line
                    // with only a free end gets one reversed, so the free end comes first. The
                    // search stops at the first such line.
                    if (otherStartPointEncountred == false)
                    {
                        foundedLineKey = kvp.Key;
                        var newContourLine = app.Create.NewLine(p0, p1, true);
                        newLinesDdictionary.Add(foundedLineKey, newContourLine);
                        break;
                    }
                    else if (otherEndPointEncountred == false)
                    {
                        foundedLineKey = kvp.Key;
                        var newContourLine = app.Create.NewLine(p1, p0, true);
                        newLinesDdictionary.Add(foundedLineKey, newContourLine);
                        break;
                    }
                }
                if (lineList == null) { return null; }
                // The dictionary was filled from the list, so the list passed in is what is
                // returned.
                if (contourLinesDictionary.Count != lineList.Count) { return null; }
                return lineList;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns TriState.UseDefault when the test point lies within 0.001 of the unbound look
        /// line, otherwise says on which side of that line the point lies relative to the plane
        /// normal.
        /// </summary>
        public static TriState isOnTheLeft(Autodesk.Revit.ApplicationServices.Application app, XYZ fromPoint, XYZ lookDirection, XYZ planeNormal, XYZ testPoint)
        {
            XYZ newPlaneNormal = planeNormal.Normalize();
            XYZ newlookDirection = lookDirection.Normalize();
            XYZ pointVector = (testPoint - fromPoint).Normalize();

            Line checkLine = app.Create.NewLineUnbound(fromPoint, newlookDirection);
            double distance = checkLine.Distance(testPoint);
            if (distance < 0.001)
            {
                return TriState.UseDefault;
            }
            
            // Measures the angle from the point direction to the plane normal counter-clockwise
            // about -lookDirection. Example: from the origin looking along X with normal Z, the
            // point (0,1,0) gives 3pi/2 and so True, while (0,-1,0) gives pi/2 and so False.
            double angle = pointVector.AngleOnPlaneTo(newPlaneNormal, -newlookDirection);
            if (angle < Math.PI)
            {
                return TriState.False;
            }
            return TriState.True;
        }
        /// <summary>
        /// Compares only the heights of the two endpoints within 0.001, so any curve whose ends
        /// share a height counts as horizontal, including a closed-looking arc.
        /// </summary>
        public static bool IsHorizontal(Curve curve)
        {
            var start = MyGeometry.GetEndPoint(curve, 0);
            var end = MyGeometry.GetEndPoint(curve, 1);
            if (Math.Abs(start.Z - end.Z) < 0.001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// A vector is vertical when its angle to the Z axis is within 0.001 of 0 or of pi, so both
        /// up and down count.
        /// </summary>
        public static bool IsVertical(XYZ vector)
        {
            double result = XYZ.BasisZ.AngleTo(vector);
            if (Math.Abs(result) < 0.001 || Math.Abs(Math.PI - result) < 0.001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Spaces are tested before rooms; any other spatial element, or an exception, gives false.
        /// </summary>
        public static bool IsPointInSpatialElement(SpatialElement spatialElement, XYZ xyz)
        {
            try
            {
                var space = spatialElement as Autodesk.Revit.DB.Mechanical.Space;
                if (space != null)
                {
                    return space.IsPointInSpace(xyz);
                }

                var room = spatialElement as Autodesk.Revit.DB.Architecture.Room;
                if (room != null)
                {
                    return room.IsPointInRoom(xyz);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return false;
        }
        /// <summary>
        /// Draws three model lines from the instance's location point: facing orientation at length
        /// 2, hand orientation at length 10 and, optionally, their cross product at length 20, so
        /// the different lengths tell the lines apart.
        /// </summary>
        public static void DrawFamilyInstanceVectors(FamilyInstance familyInstance, bool drawCrossProduct)
        {
            try
            {
                Document oDocument = familyInstance.Document;
                var origin = MyGeometry.GetLocationPointPoint(familyInstance);
                //faceing orientation
                var faceingOrientation = familyInstance.FacingOrientation;
                var orgPoint = origin + (faceingOrientation * 2);
                DrawLine(oDocument, origin, orgPoint);

                //handOrientation
                var handOrientation = familyInstance.HandOrientation;
                var handOrientationPoint = origin + (handOrientation * 10);
                DrawLine(oDocument, origin, handOrientationPoint);

                if (drawCrossProduct)
                {
                    XYZ crossProduct = familyInstance.FacingOrientation.CrossProduct(familyInstance.HandOrientation);
                    var pointCrossProduct = origin + (crossProduct * 20);
                    DrawLine(oDocument, origin, pointCrossProduct);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" DrawFamilyInstanceVectors(Autodesk.Revit.DB.Document oDocument, FamilyInstance fi, bool drawCrossProduct)  ", e);
            }
        }
        /// <summary>
        /// Facing crossed with hand gives the axis the rotation methods use as the rotation normal;
        /// on exception null is returned.
        /// </summary>
        public static XYZ GetFamilyInstanceCrossProduct(Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            try
            {

                return familyInstance.FacingOrientation.CrossProduct(familyInstance.HandOrientation);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetFamilyInstanceCrossProduct(FamilyInstance familyInstance)  ", e);
            }
            return null;
        }
        /// <summary>
        /// Keeps the start point and drops the end point to the start's height, giving a line with
        /// the same plan direction; for a vertical line both points coincide and the line cannot be
        /// created, so the caller's catch ends the work.
        /// </summary>
        public static Line GetHorizontalLineFromStartPoint(ExternalCommandData commandData, Line line)
        {
            var p0 = MyGeometry.GetEndPoint(line, 0);
            var p1 = MyGeometry.GetEndPoint(line, 1);
            var v0 = new XYZ(p0.X, p0.Y, p0.Z);
            var v1 = new XYZ(p1.X, p1.Y, p0.Z);
            return commandData.Application.Application.Create.NewLineBound(v0, v1);
        }
        /// <summary>
        /// Turns the instance about an axis through its location point so its facing orientation
        /// follows the plan direction of the related element's straight location line.
        /// </summary>
        public static void RotateFamilyInstanceAlongLocationLine(ExternalCommandData commandData, Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {
                Line line = GetLocationCurveCurve(relatedElement) as Line;
                if (line != null)
                {
                    var point = MyGeometry.GetLocationPointPoint(familyInstance);
                    Line v = GetHorizontalLineFromStartPoint(commandData, line);
                    XYZ vector = GetVectorOfCurve(v);
                    XYZ vector2 = GetFamilyInstanceCrossProduct(familyInstance);
                    // The angle runs from the line direction to the facing orientation about the
                    // cross product; rotating about the reversed axis turns by the same angle in
                    // the opposite sense, back onto the line direction.
                    double angle = vector.AngleOnPlaneTo(familyInstance.FacingOrientation, vector2);
                    try
                    {
                        // Angles under 0.001 radians are skipped, and a failed rotation is
                        // swallowed.
                        if (Math.Abs(angle) > 0.001)
                        {
                            Line rotateAxisRevitFomat = commandData.Application.Application.Create.NewLineUnbound(point, vector2 * -1);
                            ElementTransformUtilities.RotateElement(commandData.Application.ActiveUIDocument.Document, familyInstance.Id, rotateAxisRevitFomat, angle, true);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }
        /// <summary>
        /// Like RotateFamilyInstanceAlongLocationLine, but the target is measured against the Z
        /// axis of a connector when one can be found, with the facing orientation as fallback.
        /// </summary>
        public static void RotateFamilyInstanceAlongConnectors(ExternalCommandData commandData, Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {
                Line line = GetLocationCurveCurve(relatedElement) as Line;
                if (line != null)
                {
                    var point = MyGeometry.GetLocationPointPoint(familyInstance);
                    Line v = GetHorizontalLineFromStartPoint(commandData, line);
                    XYZ vector = GetVectorOfCurve(v);
                    XYZ vector2 = GetFamilyInstanceCrossProduct(familyInstance);
                    double angle = 0;
                    bool canRotateAlongConnection = false;
                    try
                    {
                        var connectors = MEP.Utilities.MEPSystemUtilities.GetConnectorsCollinear(familyInstance);
                        // The connector groups are ordered by size and the largest is taken; its
                        // first connector supplies the reference direction.
                        var orderedconnectors = connectors.Select(c => new { list = c, count = c.Count }).OrderByDescending(c => c.count).Select(c => c.list);
                        var firstOrDefault = orderedconnectors.FirstOrDefault();
                        if (firstOrDefault != null && firstOrDefault.Count > 0)
                        {
                            canRotateAlongConnection = true;
                            angle = vector.AngleOnPlaneTo(firstOrDefault[0].CoordinateSystem.BasisZ, vector2);
                        }
                    }
                    catch
                    {
                    }
                    // Without a usable connector, or when looking one up throws, the facing
                    // orientation is used instead.
                    if (canRotateAlongConnection == false)
                    {
                        angle = vector.AngleOnPlaneTo(familyInstance.FacingOrientation, vector2);
                    }

                    try
                    {
                        if (Math.Abs(angle) > 0.001)
                        {
                            Line rotateAxisRevitFomat = commandData.Application.Application.Create.NewLineUnbound(point, vector2 * -1);
                            ElementTransformUtilities.RotateElement(commandData.Application.ActiveUIDocument.Document, familyInstance.Id, rotateAxisRevitFomat, angle, true);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("  RotateFamilyInstanceAlongConnectors  ", e);
            }
        }
        /// <summary>
        /// Rotates the plan part of the vector about Z by angle radians, then restores the original
        /// Z and normalizes. Example: (1,0,0) by pi/2 gives (0,1,0); (1,0,1) by 0 gives about
        /// (0.707,0,0.707).
        /// </summary>
        public static XYZ RotateVectorAroundZ(XYZ vector, double angle)
        {
            // The XY part is normalized before rotating, so the plan length and the Z value are
            // not kept in their original ratio.
            XYZ newVector = new XYZ(vector.X, vector.Y, 0);
            newVector = newVector.Normalize();

            XYZ vector1 = new XYZ(newVector.X * Math.Cos(angle) - newVector.Y * Math.Sin(angle), newVector.Y * Math.Cos(angle) + newVector.X * Math.Sin(angle), newVector.Y);

            XYZ rotetedVector = new XYZ(vector1.X, vector1.Y, vector.Z);

            return rotetedVector.Normalize();
        }
        /// <summary>
        /// A line is vertical when its endpoints agree in both X and Y within 0.001; an exception
        /// gives TriState.UseDefault.
        /// </summary>
        public static TriState IsLineVertical(Line line)
        {
            try
            {
                var point1 = MyGeometry.GetEndPoint(line, 0);
                var point2 = MyGeometry.GetEndPoint(line, 1);
                if (Math.Abs(point1.X - point2.X) < 0.001 && Math.Abs(point1.Y - point2.Y) < 0.001)
                {
                    return TriState.True;
                }
                return TriState.False;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" IsLineVertical(Autodesk.Revit.DB.Line line)  ", e);
            }
            return TriState.UseDefault;
        }
        /// <summary>
        /// Two lines are equal when line1's endpoints lie on line2 and each endpoint of line2
        /// matches one of their projections, all within 0.001; direction is ignored, so
        /// (0,0,0)-(1,0,0) equals (1,0,0)-(0,0,0).
        /// </summary>
        public static bool AreLinesEqual(Line line1, Line line2)
        {
            try
            {
                var p1 = MyGeometry.GetEndPoint(line1, 0);
                var p2 = MyGeometry.GetEndPoint(line1, 1);
                var o1 = MyGeometry.GetPointProjected(line2, p1);
                var o2 = MyGeometry.GetPointProjected(line2, p2);

                if (p1.DistanceTo(o1) < 0.001 && p2.DistanceTo(o2) < 0.001)
                {
                    if (MyGeometry.GetEndPoint(line2, 0).DistanceTo(o1) < 0.001 || MyGeometry.GetEndPoint(line2, 0).DistanceTo(o2) < 0.001)
                    {
                        if (MyGeometry.GetEndPoint(line2, 1).DistanceTo(o1) < 0.001 || MyGeometry.GetEndPoint(line2, 1).DistanceTo(o2) < 0.001)
                        {
                            return true;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" AreLinesEqual(Line line1, Line line2)  ", e);
            }
            return false;
        }
        /// <summary>
        /// Builds an unbound line through the first point along the vector from the first to the
        /// second point and checks that every point, the first two included, lies on it; fewer than
        /// two points or any exception gives false.
        /// </summary>
        public static bool ArePointsOnOneLine(Document document, XYZ[] points)
        {
            try
            {
                if (points.Length < 2) { return false; }
                var vector = MyGeometry.GetVector(points[0], points[1]);
                Line line = document.Application.Create.NewLineUnbound(points[0], vector);
                foreach (var point in points)
                {
                    if(!MyGeometry.IsPointOnCurve(line, point)){ return false; }
                }
                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" ArePointsOnOneLine(Document document, XYZ[] points)  ", e);
            }
            return false;
        }

    }
}
