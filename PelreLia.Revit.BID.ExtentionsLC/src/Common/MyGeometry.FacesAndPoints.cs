/*
 * Geometry helpers for Revit elements. They collect faces and edge lines from an element's
 * geometry, move a point through a transform, project points onto curves and planes, and pick the
 * nearest or lowest point from a list. They also find which side of a point lies inside a room or
 * space, and draw arcs and triangulated solids as model lines. Most methods catch exceptions, log
 * them through DebugUtilities and return null or false, so callers must check for null results.
 * The drawing and location-setting methods change the document, so Revit requires an open
 * transaction around them.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{   
    public partial class MyGeometry
    {
        /// <summary>
        /// Collects every face of every solid found inside the element's geometry instances, such
        /// as family instances. Solids at the top level of the geometry are not read. Faces come
        /// from SymbolGeometry, so they are in the symbol's own coordinate system rather than model
        /// coordinates. Returns an empty list, never null, when the element has no geometry.
        /// </summary>
        public static List<Face> GetFacesInstanceAll(Element oElement)
        {
            List<Face> lFaces = new List<Face>();
            Options options = oElement.Document.Application.Create.NewGeometryOptions();
            // References are computed so the returned faces carry references that other Revit
            // calls can use, for example for dimensions or hosting.
            options.ComputeReferences = true;
            options.DetailLevel = DetailLevels.Fine;
            GeometryElement mGeometryElement = oElement.get_Geometry(options);
            if (mGeometryElement != null && mGeometryElement.Objects != null)
            {
                GeometryObjectArrayIterator mGeometryObjectArrayIterator = mGeometryElement.Objects.ForwardIterator();
                while (mGeometryObjectArrayIterator.MoveNext())
                {
                    if (mGeometryObjectArrayIterator.Current is GeometryInstance)
                    {
                        GeometryInstance mGeometryInstance = (GeometryInstance)mGeometryObjectArrayIterator.Current;

                        GeometryElement mGeometryElementt = mGeometryInstance.SymbolGeometry;

                        if (mGeometryElementt != null)
                        {
                            GeometryObjectArray mGeometryObjectArray = mGeometryElementt.Objects;

                            GeometryObjectArrayIterator mGeometryObjectArrayIterator2 = mGeometryObjectArray.ForwardIterator();

                            while (mGeometryObjectArrayIterator2.MoveNext())
                            {
                                if (mGeometryObjectArrayIterator2.Current is Solid)
                                {
                                    Solid mSolid = (Solid)mGeometryObjectArrayIterator2.Current;
                                    if (mSolid.Faces != null)
                                    {
                                        FaceArrayIterator mFaceArrayIterator = mSolid.Faces.ForwardIterator();

                                        while (mFaceArrayIterator.MoveNext())
                                        {
                                            // The face array only yields faces; the type test just
                                            // guards the cast.
                                            if (mFaceArrayIterator.Current is Face)
                                            {
                                                Face Face = (Face)mFaceArrayIterator.Current;

                                                lFaces.Add(Face);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }


                }

            }

            return lFaces;

        }

        /// <summary>
        /// Applies a transform to a point by hand: each basis vector is scaled by the matching
        /// coordinate, and the transform origin is added. For example, point (1,2,3) with identity
        /// basis vectors and origin (10,0,0) gives (11,2,3). Points taken from symbol geometry can
        /// be mapped into model coordinates this way.
        /// </summary>
        public static XYZ GetBasis(XYZ point, Transform transform)
        {

            double x = point.X;
            double y = point.Y;
            double z = point.Z;

            double x1 = 0.0;
            double y2 = 0.0;
            double z1 = 0.0;


            XYZ bX = transform.get_Basis(0);                  // the x vector of the current transformation
            XYZ bY = transform.get_Basis(1);                  // the y vector of the current transformation
            XYZ bZ = transform.get_Basis(2);                  // the z vector of the current transformation
            XYZ bOrigin = transform.Origin;                   // the Origin of the current transformation


            // Row by row this is the 3x3 basis matrix times the point, plus the translation; each
            // output axis reads the same axis component of all three basis vectors.
            x1 = x * bX.X + y * bY.X + z * bZ.X + bOrigin.X;
            y2 = x * bX.Y + y * bY.Y + z * bZ.Y + bOrigin.Y;
            z1 = x * bX.Z + y * bY.Z + z * bZ.Z + bOrigin.Z;

            return new XYZ(x1, y2, z1);


        }

        public static Face GetFaceNearest2Point(Element Wall, ref XYZ oInsertionPoint, XYZ roomPoint, XYZ vector)
        {

            try
            {
                Face oFace = null;

                Wall.Document.Application.Create.NewLineUnbound(new XYZ(oInsertionPoint.X, oInsertionPoint.Y, oInsertionPoint.Z), vector);

                List<Face> oFaces = null;
                List<XYZ> Faces_Intersections = null;

                double short_distance = Double.MaxValue;
                for (int i = 0; i <= Faces_Intersections.Count - 1; i++)
                {
                    double distanceTo = roomPoint.DistanceTo(Faces_Intersections[i]);
                    if (distanceTo < short_distance)
                    {
                        short_distance = distanceTo;
                        oInsertionPoint = Faces_Intersections[i];
                        oFace = oFaces[i];
                    }
                }

                return oFace;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Turns every edge of the element's solids into a bound straight line. It reads solids at
        /// the top level and solids inside geometry instances. Instance geometry comes from
        /// GetInstanceGeometry, so those edges are already in model coordinates. commandData is
        /// used only to make the geometry options and the lines.
        /// </summary>
        public static List<Line> GetEadgesLinesAll(ExternalCommandData commandData, Element element)
        {
            List<Line> output = new List<Line>();


            Autodesk.Revit.DB.Options options = commandData.Application.Application.Create.NewGeometryOptions();
            options.ComputeReferences = true;
            options.DetailLevel = DetailLevels.Fine;
            GeometryElement gelem = element.get_Geometry(options);

            if (gelem != null && gelem.Objects != null)
            {

                GeometryObjectArrayIterator geometryObjectArrayIterator = gelem.Objects.ForwardIterator();


                while (geometryObjectArrayIterator.MoveNext())
                {
                    // Solid and GeometryInstance are tested separately on the same object; an
                    // object can only match one of them.
                    if (geometryObjectArrayIterator.Current is Solid)
                    {
                        Solid mSolid = (Solid)geometryObjectArrayIterator.Current;

                        if (mSolid.Edges != null)
                        {
                            EdgeArrayIterator mEdgeArrayIterator = mSolid.Edges.ForwardIterator();

                            while (mEdgeArrayIterator.MoveNext())
                            {
                                if (mEdgeArrayIterator.Current is Edge)
                                {
                                    Edge mEadge = mEdgeArrayIterator.Current as Edge;

                                    // Only the first two tessellation points are used, so a curved
                                    // edge becomes a short straight line from its start to its
                                    // first tessellation point, not a line along the whole edge.
                                    IList<Autodesk.Revit.DB.XYZ> tessellatedPoints = mEadge.Tessellate();
                                    Line oLine = commandData.Application.Application.Create.NewLine(tessellatedPoints.ElementAt(0), tessellatedPoints.ElementAt(1), true);
                                    output.Add(oLine);
                                }
                            }
                        }
                    }




                    if (geometryObjectArrayIterator.Current is GeometryInstance)
                    {
                        GeometryInstance mGeometryInstance = geometryObjectArrayIterator.Current as GeometryInstance;
                        GeometryElement geometryElement = mGeometryInstance.GetInstanceGeometry();

                        if (geometryElement != null)
                        {
                            GeometryObjectArray mGeometryObjectArray = geometryElement.Objects;

                            GeometryObjectArrayIterator mGeometryObjectArrayIterator = mGeometryObjectArray.ForwardIterator();

                            while (mGeometryObjectArrayIterator.MoveNext())
                            {
                                if (mGeometryObjectArrayIterator.Current is Solid)
                                {
                                    Solid mSolid = mGeometryObjectArrayIterator.Current as Solid;




                                    if (mSolid.Edges != null)
                                    {
                                        EdgeArrayIterator mEdgeArrayIterator = mSolid.Edges.ForwardIterator();

                                        while (mEdgeArrayIterator.MoveNext())
                                        {
                                            if (mEdgeArrayIterator.Current is Edge)
                                            {
                                                Edge mEadge = mEdgeArrayIterator.Current as Edge;

                                                IList<Autodesk.Revit.DB.XYZ> tessellatedPoints = mEadge.Tessellate();
                                                Line oLine = commandData.Application.Application.Create.NewLine(tessellatedPoints.ElementAt(0), tessellatedPoints.ElementAt(1), true);
                                                output.Add(oLine);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Returns the point on the line closest to the given point, or null when Project gives no
        /// result.
        /// </summary>
        public static XYZ GetPointOnLine(Line line, XYZ point)
        {
            XYZ pointOnLine = null;
            IntersectionResult intersectionResult = line.Project(point);

            if (intersectionResult != null && intersectionResult.XYZPoint != null)
            {
                pointOnLine = intersectionResult.XYZPoint;
            }

            return pointOnLine;
        }

        /// <summary>
        /// Copies p with its Z replaced. If p is null, reading p.X throws, and the catch returns p,
        /// which is null.
        /// </summary>
        public static XYZ GetXYZWithZ(XYZ p, double z)
        {
            try
            {
                return new XYZ(p.X, p.Y, z);
            }
            catch
            {
            }
            return p;
        }

        /// <summary>
        /// Finds which way along vector lies inside the given room or space. It first tests point +
        /// vector; if the spatial element found there has the same UniqueId, vector is returned.
        /// Otherwise it tests point - vector and returns the reversed vector on a match. The step
        /// length equals the vector's length. For example, point (0,0,0) and vector (1,0,0) test
        /// (1,0,0) first, then (-1,0,0). Returns null when neither side is in the element or when
        /// an exception occurs.
        /// </summary>
        public static XYZ GetVector2SpaceElement(SpatialElement spatialElement, XYZ point, XYZ vector)
        {
            try
            {
                XYZ p = point + (vector * 1);
                SpatialElement testSpace = FilteredElementCollectorUtilities.GetSpatialElementAtPoint(spatialElement.Document, p, false);
                // Elements are compared by UniqueId, not by reference, because the lookup returns
                // a separate object.
                if (testSpace != null && testSpace.UniqueId == spatialElement.UniqueId)
                {
                    return vector;
                }
                else
                {
                    XYZ p2 = point + (vector * -1);
                    SpatialElement testSpace2 = FilteredElementCollectorUtilities.GetSpatialElementAtPoint(spatialElement.Document, p2, false);
                    if (testSpace2 != null && testSpace2.UniqueId == spatialElement.UniqueId)
                    {
                        return vector * -1;
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetVector2SpaceElement(SpatialElement spatialElement, XYZ point, XYZ vector)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Replaces the curve of an element driven by a location curve, such as a wall or a
        /// line-based family. Returns false when the element has a point location or no location,
        /// when either argument is null, or when Revit rejects the curve and throws.
        /// </summary>
        public static bool SetLocationCurveCurve(Element element, Curve curve)
        {
            try
            {
                if (element != null && curve != null && element.Location != null && element.Location is LocationCurve)
                {
                    LocationCurve lp = element.Location as LocationCurve;
                    lp.Curve = curve;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetLocationCurveCurve(Element element, Curve curve)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Builds one closed circular loop from two half arcs, 0 to π and π to 2π, around point in
        /// the plane spanned by BasisX and BasisY. A single Arc cannot span a full 360 degrees, and
        /// a CurveLoop needs its curves to join end to start, so the circle is split in two. The
        /// loop is returned as the only item of a list; null is returned if creation fails, for
        /// example with a zero radius.
        /// </summary>
        public static List<CurveLoop> GetCircle(Autodesk.Revit.ApplicationServices.Application application, XYZ point, double radius, XYZ BasisX, XYZ BasisY)
        {
            try
            {
                CurveLoop loop = new CurveLoop();
                XYZ cp = point;
                Arc arc1 = application.Create.NewArc(cp, radius, 0, Math.PI, BasisX, BasisY);
                Arc arc2 = application.Create.NewArc(cp, radius, Math.PI, 2 * Math.PI, BasisX, BasisY);
                loop.Append(arc1);
                loop.Append(arc2);
                List<CurveLoop> loops = new List<CurveLoop>();
                loops.Add(loop);
                return loops;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCircle(Application application, XYZ point, double radius, XYZ BasisX, XYZ BasisY)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Draws the arc as a model curve on a new sketch plane through the arc's start point,
        /// normal to the arc. The sketch plane has to contain the arc, or NewModelCurve throws.
        /// When normalLength is above 0.1, a line from the arc center along its normal is also
        /// drawn as a visual marker. Returns null on any failure.
        /// </summary>
        public static ModelCurve DrawArc(Document oDocument, Arc arc, double normalLength = 0.0)
        {
            try
            {
                Autodesk.Revit.Creation.Document doc = oDocument.Create;
                Autodesk.Revit.Creation.Application app = oDocument.Application.Create;
                Autodesk.Revit.DB.Plane plane = app.NewPlane(arc.Normal, GetEndPoint(arc, 0));
                SketchPlane skplane = doc.NewSketchPlane(plane);


                if (normalLength > 0.1)
                {
                    DrawLine(oDocument, arc.Center, arc.Center + arc.Normal * normalLength);
                }


                return doc.NewModelCurve(arc, skplane);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DrawArc(Document oDocument, Arc arc, double normalLength = 0.0)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Draws the triangulated mesh of every face of the solid as model lines and merges them
        /// into one list. If any face throws, the whole result becomes null, but lines already
        /// created for earlier faces stay in the document.
        /// </summary>
        public static List<ModelLine> DrawSolidTriangulated(Document oDocument, Solid solid)
        {
            try
            {
                List<ModelLine> oModelLines_FacesTriangulated = new List<ModelLine>();
                foreach (Face face in solid.Faces)
                {
                    List<ModelLine> oModelLines_FaceTriangulated = DrawFaceEadgesTriangulated(oDocument, face);
                    foreach (ModelLine oModelLine in oModelLines_FaceTriangulated)
                    {
                        oModelLines_FacesTriangulated.Add(oModelLine);
                    }
                }
                return oModelLines_FacesTriangulated;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DrawSolid(Document oDocument, Solid solid)  ", ex);
            }
            return null;
        }

        public static List<ModelLine> DrawFaceEadgesTriangulated(Document oDocument, Face face)
        {
            Mesh mesh = face.Triangulate();
            return DrawMesh(oDocument, mesh);
        }

        /// <summary>
        /// Joins the mesh vertices in list order with model lines and then closes the chain from
        /// the last vertex back to the first. The lines follow vertex order, not the mesh's
        /// triangles. Each segment has its own try, so a failed line, such as a zero-length one
        /// between coincident vertices, is skipped and the others are still drawn.
        /// </summary>
        private static List<ModelLine> DrawMesh(Document oDocument, Autodesk.Revit.DB.Mesh m)
        {
            List<ModelLine> oModelLines = new List<ModelLine>();

            IList<XYZ> Vertices = m.Vertices;
            for (int j = 0; j < Vertices.Count - 2; j++)
            {
                try
                {
                    ModelLine oLg = DrawLine(oDocument, Vertices[j], Vertices[j + 1]);
                    oModelLines.Add(oLg);
                }
                catch
                {
                }
            }
            try
            {
                ModelLine oLg = DrawLine(oDocument, Vertices[Vertices.Count - 1], Vertices[0]);
                oModelLines.Add(oLg);
            }
            catch
            {
            }
            return oModelLines;
        }

        /// <summary>
        /// Like GetPointOnLine, but for any curve, and with exceptions logged. Returns null when
        /// the projection fails.
        /// </summary>
        public static XYZ GetPointProjected(Curve curve, XYZ point)
        {
            try
            {
                IntersectionResult intersectionResult = curve.Project(point);

                if (intersectionResult != null && intersectionResult.XYZPoint != null)
                {
                    return intersectionResult.XYZPoint;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPointProjected(Curve curve, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Projects the two opposite corners of the element's model bounding box onto the curve.
        /// Passing null asks for the model box, not a view-specific one. The list always has two
        /// slots, Min first, and either one can be null when its projection fails. Returns null if
        /// the element has no bounding box, because reading bb.Min then throws.
        /// </summary>
        public static List<XYZ> GetBoundingBoxPointsOnCurve(Element element, Curve curve)
        {
            try
            {
                List<XYZ> littleList = new List<XYZ>();
                BoundingBoxXYZ bb = element.get_BoundingBox(null);
                littleList.Add(GetPointProjected(curve, bb.Min));
                littleList.Add(GetPointProjected(curve, bb.Max));
                return littleList;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetBoundingBoxPointsOnCurve(Element element, Curve curve)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Null is returned when the element has no usable location curve or the middle point
        /// cannot be found.
        /// </summary>
        public static XYZ GetMiddlePointOfElementLocationCurve(Element el)
        {
            try
            {
                Autodesk.Revit.DB.Curve locationCurve = MyGeometry.GetLocationCurveCurve(el);
                return MyGeometry.GetMiddlePointOfCurve(locationCurve);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePointOfElementLocationCurve(Element el)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Both overloads reduce the plane to its normal and origin. The Line overload uses the
        /// line's two end points as the points that define the line.
        /// </summary>
        public static XYZ LinePlaneIntersection(Autodesk.Revit.DB.Plane p, XYZ la, XYZ lb)
        {
            return MyGeometry.LinePlaneIntersection(p.Normal, p.Origin, la, lb);
        }

        public static XYZ LinePlaneIntersection(Autodesk.Revit.DB.Plane p, Autodesk.Revit.DB.Line line)
        {
            return MyGeometry.LinePlaneIntersection(p.Normal, p.Origin, MyGeometry.GetEndPoint(line, 0), MyGeometry.GetEndPoint(line, 1));
        }

        public static XYZ PointProjectionOnPlane(Autodesk.Revit.DB.Plane p, XYZ tp)
        {
            return MyGeometry.PointProjectionOnPlane(p.Normal, p.Origin, tp);
        }

        /// <summary>
        /// Returns the curve's tessellation points in order from start to end, or null if
        /// tessellation throws.
        /// </summary>
        public static List<XYZ> GetPointsTessellated(Curve curve)
        {
            try
            {
                return curve.Tessellate().ToList();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPointsTessellated(Curve curve)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the element has no location curve, instead of throwing.
        /// </summary>
        public static List<XYZ> GetPointsTessellatedOfLocationLine(Element element)
        {
            try
            {

                Curve locationCurve = MyGeometry.GetLocationCurveCurve(element);

                if (locationCurve == null)
                {
                    return null;
                }

                return locationCurve.Tessellate().ToList();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPointsTessellatedOfLocationLine(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Creates a new XYZ with the same coordinates, so the result is never the same instance as
        /// the input.
        /// </summary>
        public static XYZ XYZDuplicate(XYZ xyz)
        {
            return new XYZ(xyz.X, xyz.Y, xyz.Z);
        }

        /// <summary>
        /// Returns the point with the smallest Z. OrderBy is stable, so on a tie the earliest point
        /// in the list wins. For example, Z values 3, 1, 1 return the second point. An empty list
        /// gives null through FirstOrDefault, and a null list throws and is caught, which also
        /// gives null.
        /// </summary>
        public static XYZ GetLowestPoint(List<XYZ> points)
        {

            try
            {
                var distance = from p in points
                               orderby p.Z ascending
                               select p;

                return distance.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLowestPoint(List<XYZ> points)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the point closest to point by straight-line distance. Ties keep list order, and
        /// an empty or null list gives null. A null entry in the list makes DistanceTo throw, so
        /// the whole call returns null.
        /// </summary>
        public static XYZ GetNearestPoint(XYZ point, List<XYZ> points)
        {
            try
            {
                var distance = from p in points
                               let distanceBetween = p.DistanceTo(point)
                               orderby distanceBetween ascending
                               select p;

                return distance.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetNearestPoint(XYZ point, List<XYZ> points)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Same selection as the XYZ overload, but it returns the whole PointAndElement pair so the
        /// caller gets the element that owns the nearest point. An entry with a null Point makes
        /// the query throw, and the result is then null.
        /// </summary>
        public static PointAndElement GetNearestPoint(XYZ point, List<PointAndElement> pointAndElements)
        {
            try
            {
                var distance = from pElement in pointAndElements
                               let distanceBetween = pElement.Point.DistanceTo(point)
                               orderby distanceBetween ascending
                               select pElement;

                return distance.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetNearestPoint(XYZ point, List<PointAndElement> pointAndElements)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the cross product of vector0 and vector1, or null if the call throws. The result
        /// is perpendicular to both vectors, and its length is the product of their lengths times
        /// the sine of the angle between them.
        /// </summary>
        public static XYZ GetCrossProduct(XYZ vector0, XYZ vector1)
        {
            try
            {
                return vector0.CrossProduct(vector1);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCrossProduct(XYZ vector0, XYZ vector1)  ", ex);
            }
            return null;
        }
    }
}
