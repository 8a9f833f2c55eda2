/*
 * Static Revit geometry helpers for the shared MyGeometry class. They pick the left end of a
 * curtain wall, draw area boundary lines, compute a rectangular duct's equivalent diameter, test
 * whether a point projects inside a bounded line, and read family instance orientations and
 * instance transforms. The intersection finders share one pattern: build fine-detail geometry
 * options, walk the element's solids, either directly or inside GeometryInstance objects, and
 * intersect each face with a curve. On an Overlap result, each point goes into the returned list
 * and its face into the ref face list at the same position. No state is kept between calls; some
 * helpers catch exceptions and return null or 0, while others let Revit exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public partial class MyGeometry
    {
        #region Curtain Wall

        /// <summary>
        /// Chooses which end of the wall's location curve counts as left, from the wall's
        /// Orientation and Flipped flag. It writes that end point to leftPoint and returns its
        /// index, 0 or 1. On any exception it returns 0 and leaves leftPoint as the caller passed
        /// it.
        /// </summary>
        public static int GetLeftPointOfLocationLineOfCurtainWallByItsOrientation(
            Wall wall,
            ref XYZ leftPoint)
        {
            try
            {
                // locationCurve stays null for a wall whose Location is not a LocationCurve, and
                // it is still passed to GetEndPoint below; any exception raised on that path lands
                // in the catch that returns 0.
                Curve locationCurve = null;
                if (wall.Location is LocationCurve)
                {
                    locationCurve = (wall.Location as LocationCurve).Curve;
                }

                // This is the midpoint of the two end points, so for an arc it is the chord
                // midpoint, not a point on the arc.
                XYZ locationUpPoint = (GetEndPoint(locationCurve, 0) +
                    GetEndPoint(locationCurve, 1)) / 2;

                // Start-to-midpoint is half the chord, so after Normalize it is simply the unit
                // direction from end 0 toward end 1; its length plays no part in the test.
                XYZ vectorToCenter = locationUpPoint - GetEndPoint(locationCurve, 0);
                // Z cross Orientation gives the horizontal direction the wall is expected to run
                // in. For example, Orientation (0,-1,0) gives (1,0,0), so the test below compares
                // the curve direction with (-1,0,0).
                XYZ vectorExpectedWallZ = XYZ.BasisZ.CrossProduct(wall.Orientation);
                vectorToCenter = vectorToCenter.Normalize();

                // For an unflipped wall, end 0 is left when the curve runs along the negated
                // expected direction. Example: a wall from (10,0,0) to (0,0,0) with Orientation
                // (0,-1,0) has direction (-1,0,0), which matches, so the method returns 0 and
                // leftPoint becomes (10,0,0).
                if (!wall.Flipped)
                {
                    // IsAlmostEqualTo uses Revit's tolerance, so any direction not close to the
                    // negated vector, including perpendicular ones, falls to the else branch.
                    if (vectorToCenter.IsAlmostEqualTo(-vectorExpectedWallZ))
                    {
                        leftPoint = GetEndPoint(locationCurve, 0);
                        return 0;
                    }
                    else
                    {
                        leftPoint = GetEndPoint(locationCurve, 1);
                        return 1;
                    }
                }
                else
                {
                    // A flipped wall runs the same test with the ends swapped: the example wall
                    // above, flipped, returns 1 and (0,0,0).
                    if (vectorToCenter.IsAlmostEqualTo(-vectorExpectedWallZ))
                    {
                        leftPoint = GetEndPoint(locationCurve, 1);
                        return 1;
                    }
                    else
                    {
                        leftPoint = GetEndPoint(locationCurve, 0);
                        return 0;
                    }
                }
            }
            catch
            {
                // Index 0 is also the failure value; leftPoint is not assigned on this path.
                return 0;
            }
        }

        #endregion

        /// <summary>
        /// Creates an area boundary line for oCurve in the given area plan view, on a sketch plane
        /// through the curve's first end point. It returns the new ModelCurve, or null after
        /// logging when any creation step throws.
        /// </summary>
        public static ModelCurve DrawAreaBoundaryCurve
        (Document doc, Curve oCurve, ViewPlan oAreaView)
        {
            try
            {
                Autodesk.Revit.Creation.Document docCreator = doc.Create;
                Autodesk.Revit.Creation.Application creator = doc.Application.Create;

                // The X and Y axes make this a horizontal plane whose origin is the curve's end 0,
                // so the sketch plane sits at that point's elevation.
                Plane geomPlane = creator.NewPlane(
                    new XYZ(1,0,0), new XYZ(0,1,0),
                    GetEndPoint(oCurve, 0));

                SketchPlane skplane = docCreator.NewSketchPlane(geomPlane);

                // This modifies the document, so the caller must have a transaction open;
                // otherwise the call throws and the method falls through to the logged null
                // return.
                return docCreator.NewAreaBoundaryLine(skplane, oCurve, oAreaView);
            }
            catch (System.Exception ex)
            {
                // The exception is only logged; the caller sees nothing but the null return.
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the location curves of both elements with GetLocationCurveCurve and passes them to
        /// the curve-based overload. Any exception on the way is logged and turned into null.
        /// </summary>
        public static XYZ GetCurvesIntersectionPoint(Element element1, Element element2)
        {
            try
            {
                Curve locationCurve1 = GetLocationCurveCurve(element1);
                Curve locationCurve2 = GetLocationCurveCurve(element2);
                return GetCurvesIntersectionPoint(locationCurve1, locationCurve2);
            }
            catch (System.Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        #region Pipes Calculation
        #region Ductwork Calculation

        /// <summary>
        /// Equivalent Diameter
        /// </summary>
        public static double GetEquivalentDiameterRec(double w, double h)
        {
            // Rectangular duct equivalent diameter: 1.3 * (w*h)^0.625 / (w+h)^0.25, in the same
            // unit as w and h. Example: w = h = 1 gives 1.3 * 1 / 2^0.25 ≈ 1.3 / 1.189 ≈ 1.093.
            double diameter = 0;
            try
            {
                diameter = 1.3 * (System.Math.Pow(w * h, 5.0 / 8) /
                System.Math.Pow((w + h), 1.0 / 4));
            }
            catch
            {
                // If the calculation throws, the larger side is returned as a fallback diameter.
                return w > h ? w : h;
            }
            return diameter;
        }

        #endregion
        #endregion


        #region Curves or Lines
        /// <summary>
        /// Check wether the point is in limit range of bound line or not
        /// </summary>
        public static bool IsPointInBoundLimits(Application application, XYZ point, Line boundLine)
        {
            // An unbound line has no end points to limit against, so it is always reported as out
            // of range.
            if (!boundLine.IsBound)
            {
                return false;
            }
            // Unit direction from end 0 to end 1, used to build an unbound line that coincides
            // with the bounded one.
            XYZ x1 = (GetEndPoint(boundLine, 1) - GetEndPoint(boundLine, 0)).Normalize();

            // The unbound line has the same start and direction but no limits, so a projection
            // onto it is the plain perpendicular foot, wherever it falls along the line.
            Line unboundLine = application.Create.NewLineUnbound(GetEndPoint(boundLine, 0), x1);

            // If either projection is null, the method ends with false.
            XYZ onBoundLine = GetPointProjected(boundLine, point);

            if (onBoundLine != null)
            {
                XYZ onUnBoundLine = GetPointProjected(unboundLine, point);

                if (onUnBoundLine != null)
                {
                    // dist1 measures from the point to its projection on the bounded line, dist2
                    // to the projection on the unbounded line. When the perpendicular foot lies
                    // within the segment, both projections are the same point and the distances
                    // match.
                    double dist1 = onBoundLine.DistanceTo(point), dist2 = onUnBoundLine.DistanceTo(point);

                    // The 1e-06 slack lets equal distances pass despite rounding. Example: line
                    // (0,0,0)-(10,0,0) and point (12,3,0). dist2 is 3. If the bounded projection
                    // returns end (10,0,0), dist1 is √13 ≈ 3.606 and 3 - 3.606 + 1e-06 < 0, so the
                    // result is false.
                    if (dist2 - dist1 + 1e-06 > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Faces and Intersections
        /// <summary>
        /// Collects every point where oCurve crosses a face of the element's fine-detail geometry.
        /// Each point is added to the returned list and its face to oFaces, so point and face stay
        /// paired by position. Faces are appended to an oFaces list that already exists; a fresh
        /// list is made only when oFaces is null.
        /// </summary>
        public static List<XYZ> GetIntersections(Curve oCurve, Element oElement, ref List<Face> oFaces)
        {
            List<XYZ> PtList = new List<XYZ>();

            // Because a non-null list is not cleared, entries from earlier calls stay ahead of the
            // new ones. The point list and face list then line up only from the old face count
            // onward.
            if (oFaces == null)
            {
                oFaces = new List<Face>();
            }

            // ComputeReferences asks Revit to attach references to the returned geometry; fine
            // detail gives the most complete solids.
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geo = oElement.get_Geometry(opt);

            if (geo != null)
            {
                if (geo.Objects != null)
                {
                    // The first loop walks top-level geometry objects. Solids are handled directly
                    // and GeometryInstance objects are opened below; other object types such as
                    // curves are skipped.
                    GeometryObjectArrayIterator geoIterate = geo.Objects.ForwardIterator();

                    while (geoIterate.MoveNext())
                    {
                        if (geoIterate.Current is Solid)
                        {
                            Solid sol = (Solid)geoIterate.Current;
                            if (sol.Faces != null)
                            {
                                FaceArrayIterator faceIterate = sol.Faces.ForwardIterator();

                                while (faceIterate.MoveNext())
                                {
                                    if (faceIterate.Current is Face)
                                    {
                                        Face face = (Face)faceIterate.Current;

                                        IntersectionResultArray result = null;
                                        // Intersect reports how the curve and face relate. Only
                                        // Overlap, meaning real crossing points, is used; every
                                        // other result adds nothing.
                                        SetComparisonResult res = face.Intersect(oCurve, out result);

                                        if (res == SetComparisonResult.Overlap) // Degenerated cases are ignored.
                                        {
                                            // A curve that crosses one face several times adds one
                                            // entry per point, so the same face appears that many
                                            // times in oFaces.
                                            System.Collections.IEnumerator it = result.GetEnumerator();
                                            while (it.MoveNext())
                                            {
                                                if (it.Current is IntersectionResult)
                                                {
                                                    IntersectionResult iResult = (IntersectionResult)it.Current;

                                                    if (iResult.XYZPoint != null)
                                                    {
                                                        XYZ r = iResult.XYZPoint;
                                                        PtList.Add(r);
                                                        oFaces.Add(face);
                                                    }
                                                }
                                            }
                                        }
                                    } //face
                                }//while face
                            }
                        }

                        // GetInstanceGeometry returns the instance's solids already placed in
                        // model coordinates, so these points are in the same space as those from
                        // top-level solids.
                        if (geoIterate.Current is GeometryInstance)
                        {
                            GeometryInstance GeoInstance = geoIterate.Current as GeometryInstance;

                            GeometryElement GeoElement = GeoInstance.GetInstanceGeometry();

                            if (GeoElement != null)
                            {
                                GeometryObjectArray GeoObjArray = GeoElement.Objects;
                                GeometryObjectArrayIterator GeoObjArrIterate = GeoObjArray.ForwardIterator();

                                while (GeoObjArrIterate.MoveNext())
                                {
                                    if (GeoObjArrIterate.Current is Solid)
                                    {
                                        Solid sol = (Solid)GeoObjArrIterate.Current;
                                        if (sol.Faces != null)
                                        {
                                            FaceArrayIterator faceIterate = sol.Faces.ForwardIterator();

                                            while (faceIterate.MoveNext())
                                            {
                                                if (faceIterate.Current is Face)
                                                {
                                                    Face face = (Face)faceIterate.Current;

                                                    IntersectionResultArray result = null;
                                                    // Unlike the top-level branch, an exception from
                                                    // Intersect here is swallowed and only that face is
                                                    // skipped. A failure on a top-level face still
                                                    // propagates to the caller.
                                                    try
                                                    {
                                                        SetComparisonResult res = face.Intersect(oCurve, out result);

                                                        if (res == SetComparisonResult.Overlap) // Degenerated cases are ignored.
                                                        {
                                                            System.Collections.IEnumerator it = result.GetEnumerator();
                                                            while (it.MoveNext())
                                                            {
                                                                if (it.Current is IntersectionResult)
                                                                {
                                                                    IntersectionResult iResult = (IntersectionResult)it.Current;

                                                                    if (iResult.XYZPoint != null)
                                                                    {
                                                                        XYZ r = iResult.XYZPoint;
                                                                        PtList.Add(r);
                                                                        oFaces.Add(face);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch { }
                                                } //face
                                            }//while face
                                        }
                                    }
                                }
                            }
                        }
                    }//while solid
                }
            }
            // An element with no geometry, or no crossings, yields an empty list rather than null.
            return PtList;
        }

        // Some elements can only provide 
        // either solids (it has faces) or instances (solids in GeometryInstance level)
        // not both
        public static ElementGeometryType GetElementGeometryType(Element oElement)
        {
            // Scans the same two levels as GetIntersections and reports Solid or Instance only
            // when faces occur at exactly one level. Faces at both levels, or at neither, leave
            // the result Undefined.
            ElementGeometryType oType = ElementGeometryType.Undefined;

            bool ifSolid = false;
            bool ifInstance = false;

            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geo = oElement.get_Geometry(opt);

            if (geo != null)
            {
                if (geo.Objects != null)
                {
                    GeometryObjectArrayIterator geoIterate = geo.Objects.ForwardIterator();

                    while (geoIterate.MoveNext())
                    {
                        if (geoIterate.Current is Solid)
                        {
                            Solid sol = (Solid)geoIterate.Current;
                            if (sol.Faces != null)
                            {
                                FaceArrayIterator faceIterate = sol.Faces.ForwardIterator();

                                while (faceIterate.MoveNext())
                                {
                                    if (faceIterate.Current is Face)
                                    {
                                        Face face = (Face)faceIterate.Current;
                                        // Any single face on a top-level solid is enough to mark
                                        // the element as having direct solid geometry; solids with
                                        // no faces do not count.
                                        ifSolid = true;
                                    } //face
                                }//while face
                            }
                        }

                        if (geoIterate.Current is GeometryInstance)
                        {
                            GeometryInstance GeoInstance = (GeometryInstance)geoIterate.Current;

                            GeometryElement GeoElement = GeoInstance.GetInstanceGeometry();

                            if (GeoElement != null)
                            {
                                GeometryObjectArray GeoObjArray = GeoElement.Objects;
                                GeometryObjectArrayIterator GeoObjArrIterate = GeoObjArray.ForwardIterator();

                                while (GeoObjArrIterate.MoveNext())
                                {
                                    if (GeoObjArrIterate.Current is Solid)
                                    {
                                        Solid sol = (Solid)GeoObjArrIterate.Current;
                                        if (sol.Faces != null)
                                        {
                                            FaceArrayIterator faceIterate = sol.Faces.ForwardIterator();

                                            while (faceIterate.MoveNext())
                                            {
                                                if (faceIterate.Current is Face)
                                                {
                                                    Face face = (Face)faceIterate.Current;
                                                    // Likewise, one face on a solid inside any
                                                    // GeometryInstance marks the instance level.
                                                    ifInstance = true;
                                                } //face
                                            }//while face
                                        }
                                    }
                                }
                            }
                        }
                    }//while solid
                }
            }

            // Truth table: instance only gives Instance, solid only gives Solid, and both or
            // neither keep Undefined.
            if (ifInstance && !ifSolid)
            {
                oType = ElementGeometryType.Instance;
            }
            if (!ifInstance && ifSolid)
            {
                oType = ElementGeometryType.Solid;
            }
            return oType;
        }
        #endregion

        #region Points and Vectors

        /// <summary>
        /// Returns the midpoint of a line's two end points, or null for a null line or when reading
        /// the end points throws.
        /// </summary>
        public static XYZ GetPointLineMiddle(Line line)
        {
            try
            {
                if (line == null)
                    return null;

                return (GetEndPoint(line, 0) + GetEndPoint(line, 1)) / 2;
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Casts to FamilyInstance to read FacingOrientation. A non-family-instance or null element
        /// makes the cast or the property read throw; that is logged and null is returned.
        /// </summary>
        public static XYZ GetFacingOrientation(Element element)
        {
            try
            {
                return ((FamilyInstance)element).FacingOrientation;
            }
            catch (System.Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" XYZ GetFacingOrientation(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Same pattern as GetFacingOrientation but reads HandOrientation; any element that is not
        /// a FamilyInstance yields null after logging.
        /// </summary>
        public static XYZ GetHandOrientation(Element element)
        {
            try
            {
                return ((FamilyInstance)element).HandOrientation;
            }
            catch (System.Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" XYZ GetHandOrientation(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Intersects oCurve with the closed shell faces that
        /// SpatialElementUtilitiesExt.GetClosedShellFaces provides for a room or space. It returns
        /// crossing points with their faces paired by position in oFaces.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod4SpatialElement(Curve oCurve, SpatialElement oElement, ref List<Face> oFaces)
        {
            try
            {
                // oFaces is replaced, not appended to, and this happens before anything can throw.
                // On the null return path the caller still gets an empty face list.
                oFaces = new List<Face>();
                List<XYZ> PtList = new List<XYZ>();
                // If getting the shell faces throws, the outer catch logs and returns null instead
                // of an empty list.
                List<Face> SolidFaces = PelreLia.Revit.BID.ExtentionsLC.Utilities.SpatialElementUtilitiesExt.GetClosedShellFaces(oElement);
                foreach (Face face in SolidFaces)
                {
                    // A face whose intersection throws is skipped silently, and the remaining
                    // faces are still tested.
                    try
                    {
                        IntersectionResultArray result = null;
                        SetComparisonResult res = face.Intersect(oCurve, out result);

                        if (res == SetComparisonResult.Overlap) // Degenerated cases are ignored.
                        {
                            System.Collections.IEnumerator it = result.GetEnumerator();
                            while (it.MoveNext())
                            {
                                // Each result entry is also guarded, so one unreadable entry does
                                // not drop the other points from the same face.
                                try
                                {
                                    if (it.Current is IntersectionResult)
                                    {
                                        IntersectionResult iResult = (IntersectionResult)it.Current;

                                        if (iResult.XYZPoint != null)
                                        {
                                            XYZ r = iResult.XYZPoint;
                                            PtList.Add(r);
                                            oFaces.Add(face);
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch { }
                }
                return PtList;
            }
            catch (System.Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Same two-level face walk as GetIntersections, with two differences: oFaces always starts
        /// as a new list, so point i lies on face i. The geometry options come from the supplied
        /// application.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(
            Curve oCurve, Element oElement, ref List<Face> oFaces, Application application)
        {
            List<XYZ> PtList = new List<XYZ>();

            // Whatever list the caller passed in is discarded; it is never filled or cleared.
            oFaces = new List<Face>();

            // Building options from the passed application, not the element's document, lets
            // callers without the element's document in hand supply one.
            Options opt = application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geo = oElement.get_Geometry(opt);

            if (geo != null)
            {
                if (geo.Objects != null)
                {
                    GeometryObjectArrayIterator geoIterate = geo.Objects.ForwardIterator();

                    while (geoIterate.MoveNext())
                    {
                        if (geoIterate.Current is Solid)
                        {
                            Solid sol = (Solid)geoIterate.Current;
                            if (sol.Faces != null)
                            {
                                FaceArrayIterator faceIterate = sol.Faces.ForwardIterator();

                                while (faceIterate.MoveNext())
                                {
                                    if (faceIterate.Current is Face)
                                    {
                                        Face face = (Face)faceIterate.Current;

                                        IntersectionResultArray result = null;
                                        SetComparisonResult res = face.Intersect(oCurve, out result);

                                        if (res == SetComparisonResult.Overlap) // Degenerated cases are ignored.
                                        {
                                            System.Collections.IEnumerator it = result.GetEnumerator();
                                            while (it.MoveNext())
                                            {
                                                if (it.Current is IntersectionResult)
                                                {
                                                    IntersectionResult iResult = (IntersectionResult)it.Current;

                                                    if (iResult.XYZPoint != null)
                                                    {
                                                        XYZ r = iResult.XYZPoint;
                                                        PtList.Add(r);
                                                        oFaces.Add(face);
                                                    }
                                                }
                                            }
                                        }
                                    } //face
                                }//while face
                            }
                        }

                        // The instance branch reads GetInstanceGeometry, so points are in model
                        // coordinates. No try surrounds Intersect at either level, so any Revit
                        // exception here ends the call and reaches the caller.
                        if (geoIterate.Current is GeometryInstance)
                        {
                            GeometryInstance GeoInstance = (GeometryInstance)geoIterate.Current;

                            GeometryElement GeoElement = GeoInstance.GetInstanceGeometry();

                            if (GeoElement != null)
                            {
                                GeometryObjectArray GeoObjArray = GeoElement.Objects;
                                GeometryObjectArrayIterator GeoObjArrIterate = GeoObjArray.ForwardIterator();

                                while (GeoObjArrIterate.MoveNext())
                                {
                                    if (GeoObjArrIterate.Current is Solid)
                                    {
                                        Solid sol = (Solid)GeoObjArrIterate.Current;
                                        if (sol.Faces != null)
                                        {
                                            FaceArrayIterator faceIterate = sol.Faces.ForwardIterator();

                                            while (faceIterate.MoveNext())
                                            {
                                                if (faceIterate.Current is Face)
                                                {
                                                    Face face = (Face)faceIterate.Current;

                                                    IntersectionResultArray result = null;
                                                    SetComparisonResult res = face.Intersect(oCurve, out result);

                                                    if (res == SetComparisonResult.Overlap) // Degenerated cases are ignored.
                                                    {
                                                        System.Collections.IEnumerator it = result.GetEnumerator();
                                                        while (it.MoveNext())
                                                        {
                                                            if (it.Current is IntersectionResult)
                                                            {
                                                                IntersectionResult iResult = (IntersectionResult)it.Current;

                                                                if (iResult.XYZPoint != null)
                                                                {
                                                                    XYZ r = iResult.XYZPoint;
                                                                    PtList.Add(r);
                                                                    oFaces.Add(face);
                                                                }
                                                            }
                                                        }
                                                    }
                                                } //face
                                            }//while face
                                        }
                                    }
                                }
                            }

                        }

                    }//while solid

                }
            }
            return PtList;
        }

        /// <summary>
        /// Intersects oCurve with the faces of one given solid. It returns the crossing points and,
        /// in a new oFaces list, the face of each point at the same index.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethod(
            Curve oCurve, Solid oSolid, ref List<Face> oFaces, Application application)
        {
            List<XYZ> PtList = new List<XYZ>();

            oFaces = new List<Face>();

            Options opt = application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;

            {
                {
                    {
                        // Faces are used as they come from oSolid, so oCurve must be in the
                        // solid's coordinate system for the points to mean anything.
                        if (oSolid.Faces != null)
                        {
                            FaceArrayIterator faceIterate = oSolid.Faces.ForwardIterator();

                            while (faceIterate.MoveNext())
                            {
                                if (faceIterate.Current is Face)
                                {
                                    Face face = (Face)faceIterate.Current;

                                    IntersectionResultArray result = null;
                                    SetComparisonResult res = face.Intersect(oCurve, out result);

                                    // Only Overlap results contribute points; a curve that misses,
                                    // or only touches the face in a non-Overlap way, adds nothing.
                                    if (res == SetComparisonResult.Overlap) // Degenerated cases are ignored.
                                    {
                                        System.Collections.IEnumerator it = result.GetEnumerator();
                                        while (it.MoveNext())
                                        {
                                            if (it.Current is IntersectionResult)
                                            {
                                                IntersectionResult iResult = (IntersectionResult)it.Current;

                                                if (iResult.XYZPoint != null)
                                                {
                                                    XYZ r = iResult.XYZPoint;
                                                    PtList.Add(r);
                                                    oFaces.Add(face);
                                                }
                                            }
                                        }
                                    }
                                } //face
                            }//while face
                        }

                    }


                }
            }
            return PtList;
        }
        #endregion

        /// <summary>
        /// Returns a new bound line with the same end points as the element's location line, or
        /// null when the element has no location, its location is not a curve, the curve is not a
        /// Line, or creation throws.
        /// </summary>
        public static Line GetLocationCurveLine(Application oApplication, Element oBeam)
        {
            try
            {
                if (oBeam.Location == null)
                    return null;

                Location oLocation = oBeam.Location;

                if (!(oLocation is LocationCurve))
                    return null;

                LocationCurve oLocationCurve = oLocation as LocationCurve;

                if (!(oLocationCurve.Curve is Line))
                    return null;

                Line oLine = oLocationCurve.Curve as Line;

                XYZ p1 = GetEndPoint(oLine, 0);
                XYZ p2 = GetEndPoint(oLine, 1);

                // Vertical offset added to both end points; at 0 the copy lies exactly on the
                // original. Setting it to 1 would raise both ends by one internal unit.
                double ZPrime = 0;

                // A new Line is created, so callers get a line object of their own rather than the
                // element's location curve.
                return oApplication.Create.NewLineBound(
                    new XYZ(p1.X, p1.Y, p1.Z + ZPrime),
                    new XYZ(p2.X, p2.Y, p2.Z + ZPrime)
                    );
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Intersects two lines and returns the first intersection point found, or null. The raw
        /// comparison result is passed back through the ref parameter either way.
        /// </summary>
        public static XYZ GetLinesIntersectionPoint(
            Line oLine1, Line oLine2,
            ref SetComparisonResult oSetComparisonResult)
        {
            IntersectionResultArray results = null;
            XYZ result = null;

            // The ref result is set before the null check, so callers can still tell Disjoint,
            // Overlap and other outcomes apart when no point is returned.
            oSetComparisonResult = oLine1.Intersect(oLine2, out results);

            if (results != null)
            {
                // Only the first result entry that carries a point is used; any further points are
                // ignored.
                foreach (IntersectionResult r in results)
                {
                    if (r.XYZPoint != null)
                    {
                        result = r.XYZPoint;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the transform of the first top-level GeometryInstance that has one, or null when
        /// there is none. Top-level solids are skipped.
        /// </summary>
        public static Transform GetInstanceTransform(Element oElement)
        {
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geo = oElement.get_Geometry(opt);

            if (geo != null)
            {
                if (geo.Objects != null)
                {
                    GeometryObjectArrayIterator geoIterate = geo.Objects.ForwardIterator();

                    while (geoIterate.MoveNext())
                    {
                        if (geoIterate.Current is GeometryInstance)
                        {
                            GeometryInstance GeoInstance = (GeometryInstance)geoIterate.Current;
                            // A GeometryInstance with a null Transform is passed over and the
                            // search moves on to the next object.
                            if (GeoInstance.Transform != null)
                            {
                                return GeoInstance.Transform;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the origin of the first top-level GeometryInstance's transform, or null when the
        /// element has no geometry or no instance.
        /// </summary>
        public static XYZ GetInstanceTransformOrigin(Element oElement)
        {
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geo = oElement.get_Geometry(opt);

            if (geo != null)
            {
                if (geo.Objects != null)
                {
                    GeometryObjectArrayIterator geoIterate = geo.Objects.ForwardIterator();

                    while (geoIterate.MoveNext())
                    {
                        if (geoIterate.Current is GeometryInstance)
                        {
                            GeometryInstance GeoInstance = geoIterate.Current as GeometryInstance;
                            // The first GeometryInstance found ends the search, so later instances
                            // are never looked at.
                            return GeoInstance.Transform.Origin;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Intersects oCurve with the solids inside each GeometryInstance, read as symbol geometry
        /// rather than placed geometry. Top-level solids are not searched. Faces are appended to
        /// oFaces, or to a new list when oFaces is null, paired by position with the points.
        /// </summary>
        public static List<XYZ> GetIntersectionsGeometryInstanceLocal(Curve oCurve, Element oElement, ref List<Face> oFaces)
        {
            List<XYZ> PtList = new List<XYZ>();

            // GeoInstanceIndex counts solids across all instances from 0, and FaceIndex counts
            // faces within the current solid from 0, starting again for each solid.
            int GeoInstanceIndex = -1;
            int FaceIndex = -1;

            if (oFaces == null)
            {
                oFaces = new List<Face>();
            }

            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geo = oElement.get_Geometry(opt);

            if (geo != null)
            {
                if (geo.Objects != null)
                {
                    GeometryObjectArrayIterator geoIterate = geo.Objects.ForwardIterator();

                    while (geoIterate.MoveNext())
                    {
                        if (geoIterate.Current is GeometryInstance)
                        {
                            GeometryInstance GeoInstance = geoIterate.Current as GeometryInstance;

                            // SymbolGeometry is expressed in the family symbol's own coordinates,
                            // not placed in the model. oCurve must use those coordinates, and the
                            // points returned are local; GetInstanceTransform gives the transform
                            // for mapping them into the model.
                            GeometryElement GeoElement = GeoInstance.SymbolGeometry;

                            if (GeoElement != null)
                            {
                                GeometryObjectArray GeoObjArray = GeoElement.Objects;
                                GeometryObjectArrayIterator GeoObjArrIterate = GeoObjArray.ForwardIterator();

                                while (GeoObjArrIterate.MoveNext())
                                {
                                    if (GeoObjArrIterate.Current is Solid)
                                    {
                                        Solid sol = GeoObjArrIterate.Current as Solid;
                                        GeoInstanceIndex++;
                                        // Reset so the first face of each new solid gets index 0.
                                        FaceIndex = -1;
                                        if (sol.Faces != null)
                                        {
                                            FaceArrayIterator faceIterate = sol.Faces.ForwardIterator();

                                            while (faceIterate.MoveNext())
                                            {
                                                if (faceIterate.Current is Face)
                                                {
                                                    Face face = faceIterate.Current as Face;
                                                    FaceIndex++;
                                                    IntersectionResultArray result = null;
                                                    try
                                                    {
                                                        // An exception from Intersect on one face is
                                                        // swallowed and only that face is skipped.
                                                        SetComparisonResult res = face.Intersect(oCurve, out result);

                                                        if (res == SetComparisonResult.Overlap) // Degenerated cases are ignored.
                                                        {
                                                            System.Collections.IEnumerator it = result.GetEnumerator();
                                                            while (it.MoveNext())
                                                            {
                                                                if (it.Current is IntersectionResult)
                                                                {
                                                                    IntersectionResult iResult = it.Current as IntersectionResult;

                                                                    if (iResult.XYZPoint != null)
                                                                    {
                                                                        XYZ r = iResult.XYZPoint;
                                                                        PtList.Add(r);
                                                                        oFaces.Add(face);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch { }
                                                } //face
                                            }//while face
                                        }
                                    }
                                }
                            }
                        }
                    }//while solid
                }
            }
            // An element with no instance geometry, or no crossings, gives an empty list.
            return PtList;
        }
    }
}
