/*
 * Provides static Revit geometry helpers of three kinds: drawing model lines, curves and arrows
 * into a document as visible markers; plain vector math on XYZ points (angles, projections,
 * line–plane and line–line intersections, lengthening and moving lines); and reading an element's
 * solid faces and intersecting curves with them. Every drawing path ends in DrawLine(Document,
 * XYZ, XYZ), DrawLine2XYZZero or DrawCurve, each of which creates a fresh sketch plane and a model
 * curve, so callers need an open transaction on the document. GetFacesAndTheirTransforms produces
 * face–transform pairs of the shape GetIntersections takes, and GetIntersections maps the curve
 * into the face's coordinates and each hit back out. The methods keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;



namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public partial class MyGeometry {
        /// <summary>
        /// Builds a vector from the endpoint-0 point to the endpoint-1 point of each curve and
        /// returns XYZ.AngleTo between them, in radians from 0 to π; for an arc only that chord
        /// counts. Reversing one curve turns an angle a into π − a, e.g. a line along +X against
        /// one along −X gives π, not 0.
        /// </summary>
        public static double CurveAngle(Curve oCurve1, Curve oCurve2)
        {
            //significant is only vectration...
            XYZ v1 = GetEndPoint(oCurve1, 1) - GetEndPoint(oCurve1, 0);
            XYZ v2 = GetEndPoint(oCurve2, 1) - GetEndPoint(oCurve2, 0);

            return v1.AngleTo( v2 );
        }

        /// <summary>
        /// Draws a segment centred on point, running from point + vector·linearOffset to point −
        /// vector·linearOffset, so its length is 2·linearOffset·|vector|; e.g. point (0,0,0),
        /// vector (1,0,0) and offset 2 give (2,0,0) to (−2,0,0).
        /// </summary>
        public static ModelLine DrawLine(Document oDocument, XYZ point, XYZ vector, double linearOffset)
        {
            XYZ vec1 = point + (vector * linearOffset);
            XYZ vec2 = point - (vector * linearOffset);
            return DrawLine(oDocument, vec1, vec2);
        }

        /// <summary>
        /// Draws the straight segment between the curve's two GetEndPoint points, both raised by
        /// offset in Z, so an arc is drawn as its chord.
        /// </summary>
        public static ModelLine DrawLine( Document oDocument, Curve line, double offset  )
        {
            return DrawLine(oDocument, GetEndPoint(line, 0) + new XYZ(0, 0, offset), GetEndPoint(line, 1) + new XYZ(0, 0, offset));
        }
        /// <summary>
        /// Draws a bound model line between the two points on a newly created sketch plane that
        /// contains the line.
        /// </summary>
        public static ModelLine DrawLine(Document oDocument, XYZ XYZ1, XYZ XYZ2)
        {
            Autodesk.Revit.Creation.Document oDocCreation = oDocument.Create;
            Autodesk.Revit.Creation.Application oAppCreation = oDocument.Application.Create;
            //new
            XYZ pLine = (XYZ2 - XYZ1).Normalize();
            XYZ qVecOrtho = null;

            // The plane normal must be perpendicular to the line, so it is the cross product with
            // a helper axis: Z, unless the line is within about 26° of vertical (|Z| ≥ 0.9), where
            // X is used so the product cannot shrink toward zero. Example: direction (1,0,0) ×
            // (0,0,1) = (0,−1,0), so a line along X lies in a vertical plane through XYZ1.
            if (Math.Abs(pLine.Z) < 0.9)
            {
                qVecOrtho = new XYZ(0, 0, 1);
            }
            else
            {
                qVecOrtho = new XYZ(1, 0, 0);
            }
            XYZ n = pLine.CrossProduct(qVecOrtho).Normalize();

            Plane oSketchPlaneExt0 = oAppCreation.NewPlane(n, XYZ1);
            SketchPlane oSketchPlane = oDocCreation.NewSketchPlane(oSketchPlaneExt0);
            Line oLine = oAppCreation.NewLine(XYZ1, XYZ2, true);

            // The as-cast yields null if the created curve is not a ModelLine.
            return oDocCreation.NewModelCurve(oLine, oSketchPlane) as ModelLine;
        }

        /// <summary>
        /// Same construction as DrawLine(Document, XYZ, XYZ) with the second point fixed at the
        /// origin, drawing from XYZ1 to XYZ.Zero.
        /// </summary>
        public static ModelLine DrawLine2XYZZero(Document oDocument, XYZ XYZ1 )
        {
            Autodesk.Revit.Creation.Document oDocCreation = oDocument.Create;
            Autodesk.Revit.Creation.Application oAppCreation = oDocument.Application.Create;
            //new
            XYZ pLine = (XYZ.Zero - XYZ1).Normalize();
            XYZ qVecOrtho = null;

            if (Math.Abs(pLine.Z) < 0.9)
            {
                qVecOrtho = new XYZ(0, 0, 1);
            }
            else
            {
                qVecOrtho = new XYZ(1, 0, 0);
            }
            XYZ n = pLine.CrossProduct(qVecOrtho).Normalize();

            // The plane passes through XYZ1 and contains the direction toward the origin, so the
            // origin lies in it as well.
            Plane oSketchPlaneExt0 = oAppCreation.NewPlane(n, XYZ1);
            SketchPlane oSketchPlane = oDocCreation.NewSketchPlane(oSketchPlaneExt0);
            Line oLine = oAppCreation.NewLine(XYZ1, XYZ.Zero, true);

            return oDocCreation.NewModelCurve(oLine, oSketchPlane) as ModelLine;
        }

        /// <summary>
        /// The sketch plane is taken from three points on the curve, or from the chord between the
        /// curve's ends as in DrawLine when those points are collinear, and the curve itself is
        /// passed to NewModelCurve.
        /// </summary>
        public static ModelCurve DrawCurve(Document oDocument, Curve curve)
        {
            Autodesk.Revit.Creation.Document oDocCreation = oDocument.Create;
            Autodesk.Revit.Creation.Application oAppCreation = oDocument.Application.Create;
            //new
            XYZ pLine = (GetEndPoint(curve, 1) - GetEndPoint(curve, 0)).Normalize();
            XYZ qVecOrtho = null;

            if (Math.Abs(pLine.Z) < 0.9)
            {
                qVecOrtho = new XYZ(0, 0, 1);
            }
            else
            {
                qVecOrtho = new XYZ(1, 0, 0);
            }
            XYZ n = pLine.CrossProduct(qVecOrtho).Normalize();
            // Samples the curve at normalized parameters 0, 1/3 and 2/3 and crosses the two chords
            // from the first sample. Its length is |a|·|b|·sin of their angle, so the 1e-9 cutoff
            // is absolute: a Line gives exactly zero and keeps the chord-based n, while an arc
            // gets its own plane normal.
            XYZ c0 = curve.Evaluate(0, true);
            XYZ curveNormal = (curve.Evaluate(1.0 / 3.0, true) - c0).CrossProduct(curve.Evaluate(2.0 / 3.0, true) - c0);
            if (curveNormal.GetLength() > 1e-9)
            {
                n = curveNormal.Normalize();
            }

            Plane oSketchPlaneExt0 = oAppCreation.NewPlane(n, GetEndPoint(curve, 0));
            SketchPlane oSketchPlane = oDocCreation.NewSketchPlane(oSketchPlaneExt0);

            return oDocCreation.NewModelCurve(curve, oSketchPlane);
        }


        /// <summary>
        /// Draws an arrow whose base is start raised by offset and whose tip is that base plus
        /// vector. The shaft is drawn only when vector is longer than 0.001; otherwise d stays zero
        /// and only the four head strokes are drawn, forming a small horizontal cross at the point.
        /// </summary>
        public static void DrawVector(Document oDocument, XYZ start, XYZ vector, double offset)
        {
            XYZ point = start + new XYZ(0, 0,offset);
            XYZ p2 = point + vector;
            XYZ d = XYZ.Zero;
            if (vector.GetLength() > 0.001)
            {
                d = vector.Normalize();
                DrawLine(oDocument, point, p2);
            }
            // Each head stroke runs from the tip to a point shifted ±0.1 in X and Y and pulled
            // back 0.2 along the direction; e.g. for vector (5,0,0), d = (1,0,0) and this first
            // stroke ends at tip + (−0.1, 0.1, 0). Every stroke goes through DrawLine and gets its
            // own sketch plane.
            DrawLine(oDocument, p2, p2 + new XYZ(0.10, 0.10, 0) - (d * 0.2));
            DrawLine(oDocument, p2, p2 + new XYZ(-0.10, -0.10, 0) - (d * 0.2));
            DrawLine(oDocument, p2, p2 + new XYZ(0.10, -0.10, 0) - (d * 0.2));
            DrawLine(oDocument, p2, p2 + new XYZ(-0.10, 0.10, 0) - (d * 0.2));
        }


        /// <summary>
        /// Draws each curve of the profile as the straight chord between its end points, so arcs
        /// lose their shape; DrawCurveArrayAsCurves keeps it.
        /// </summary>
        public static void DrawCurveArray(Document oDocument, CurveArray profile)
        {
            foreach (Curve curve in profile)
                DrawLine(oDocument, curve, 0);
        }


        /// <summary>
        /// Draws each profile curve with its true shape through DrawCurve, one sketch plane per
        /// curve.
        /// </summary>
        public static void DrawCurveArrayAsCurves(Document oDocument, CurveArray profile)
        {
            foreach (Curve curve in profile)
                DrawCurve(oDocument, curve);
        }

        /// <summary>
        /// Arrow from the curve's endpoint-0 point to its endpoint-1 point, lifted by offset.
        /// </summary>
        public static void DrawLineAsVector(Document oDocument, Curve line, double offset)
        {
            DrawLineAsVector(oDocument, MyGeometry.GetEndPoint(line, 0), MyGeometry.GetEndPoint(line, 1), offset);
        }

        public static void DrawLineAsVector(Document oDocument, XYZ XYZ1, XYZ XYZ2, double offset)
        {
            // The lift is applied to the start here and DrawVector gets 0, so it is not added
            // twice; since the vector is XYZ2 − XYZ1, the tip lands at XYZ2 + (0,0,offset).
            DrawVector(oDocument, XYZ1 + new XYZ(0, 0, offset), XYZ2 - XYZ1, 0);
        }

        /// <summary>
        /// Returns the average of the two GetEndPoint points, e.g. (0,0,0) and (4,2,0) give
        /// (2,1,0). A null line yields the origin rather than null, so a caller cannot tell a
        /// missing line from one centred at the origin.
        /// </summary>
        public static XYZ _GetLineMiddle(Line line)
        {
            XYZ XYZ = new XYZ(0,0,0);
            if ( line != null)
            {
                XYZ = (GetEndPoint(line,0) + GetEndPoint(line,1))/2;
            }
            return XYZ;
        }
        /// <summary>
        /// Same averaging for two points; if either point is null the origin is returned.
        /// </summary>
        public static XYZ _GetLineMiddle(XYZ startPoint, XYZ endPoint)
        {
            XYZ XYZ = new XYZ(0, 0, 0);
            if (startPoint != null && endPoint != null)
            {
                XYZ = (startPoint + endPoint) / 2;
            }
            return XYZ;
        }
        
        /// <summary>
        /// Returns a new bound line with the same X and Y at both ends and Z set to elevetion on
        /// both; the passed line is not changed, since only the local parameter is reassigned.
        /// </summary>
        public static Line MoveLineToSameLevel(Line line, double elevetion, Autodesk.Revit.Creation.Application appCreation)
        {
            XYZ XYZ1 = new XYZ(GetEndPoint(line, 0).X, GetEndPoint(line, 0).Y, elevetion);
            XYZ XYZ2 =  new XYZ(GetEndPoint(line, 1).X, GetEndPoint(line, 1).Y, elevetion);
            line = appCreation.NewLineBound( XYZ1, XYZ2);
            return line;
        }
        /// <summary>
        /// Projects a point np to a plane (given by a normal and a point in the plane)
        /// </summary>
        /// <param name="n">Normal vector to the plane</param>
        /// <param name="p">A point on the plane</param>
        /// <param name="tp">Point in need of projection (off plane)</param>
        /// <returns></returns>
        public static XYZ PointProjectionOnPlane(XYZ n, XYZ p, XYZ tp)
        {
            // Forms a second point one normal away from tp, so the line tp→pn runs along the
            // normal and meets the plane at the perpendicular foot of tp. n need not be unit
            // length, but LinePlaneIntersection returns null when n·n is below 0.001, e.g. for a
            // zero normal.
            XYZ pn = new XYZ(tp.X + n.X, tp.Y + n.Y, tp.Z + n.Z);
            return LinePlaneIntersection(n, p, tp, pn);
        }

        /// <summary>
        /// Determine the intersection of a line and a plane
        /// </summary>
        /// <param name="n">Normal vector to the plane</param>
        /// <param name="p">A point on the plane</param>
        /// <param name="la">Start point of line</param>
        /// <param name="lb">End point of line</param>
        /// <returns></returns>
        public static XYZ LinePlaneIntersection(XYZ n, XYZ p, XYZ la, XYZ lb)
        {
            // The plane is n·x + d = 0 with d = −p·n, so k1 = n·(p − la), k2 = n·(lb − la), and u
            // = k1/k2 is the fraction of la→lb where the plane is met. Example: n (0,0,1), p
            // (0,0,5), la at the origin and lb (0,0,2) give k1 = 5, k2 = 2, u = 2.5 and the point
            // (0,0,5).
            double d = -p.DotProduct(n);
            double k1 = -d - la.DotProduct(n);

            XYZ l = new XYZ(lb.X - la.X, lb.Y - la.Y, lb.Z - la.Z);
            double k2 = l.DotProduct(n);

            // The line is taken as infinite, so u may fall outside 0..1 and the point may lie
            // beyond la or lb. The 0.001 cutoff applies to k2 itself, which grows with |n| and
            // with the length of la→lb, so the same tilt can pass for a long segment and return
            // null for a very short one.
            if (Math.Abs(k2) < 0.001)
            {
                return null;
            }

            // find denum and num. In case of k2 = 0 then line and plane are parallel
            double u = k1 / k2;

            return new XYZ(la.X + (lb.X - la.X) * u, 
                           la.Y + (lb.Y - la.Y) * u, 
                           la.Z + (lb.Z - la.Z) * u);
        }

        /// <summary>
        /// Moves pStart away from pEnd by lengthenStart and pEnd away from pStart by lengthenEnd;
        /// negative values shorten. Both new points are computed from the original pair before
        /// either ref is overwritten. Example: (0,0,0)–(10,0,0) with 1 and 2 becomes
        /// (−1,0,0)–(12,0,0).
        /// </summary>
        public static void LengthenLine(UIApplication oApplication,ref XYZ pStart, ref XYZ pEnd, double lengthenStart, double lengthenEnd)
        {
            XYZ newStart = pStart + ((pStart - pEnd).Normalize() * lengthenStart);
            XYZ newEnd = pEnd + ((pEnd - pStart).Normalize() * lengthenEnd);
            pStart = newStart;
            pEnd = newEnd;
        }

        /// <summary>
        /// Same as the overload above, without the application argument.
        /// </summary>
        public static void LengthenLine( ref XYZ pStart, ref XYZ pEnd, double lengthenStart, double lengthenEnd)
        {
            XYZ newStart = pStart + ((pStart - pEnd).Normalize() * lengthenStart);
            XYZ newEnd = pEnd + ((pEnd - pStart).Normalize() * lengthenEnd);
            pStart = newStart;
            pEnd = newEnd;
        }



        /// <summary>
        /// Translates both end points by dv and builds a new bound line; sourceline itself is
        /// unchanged.
        /// </summary>
        public static Line MoveLine(Autodesk.Revit.Creation.Application objCreationApplication, Line sourceline, XYZ dv)
        {
            XYZ XYZ1 = GetEndPoint(sourceline, 0) + dv;
            XYZ XYZ2 = GetEndPoint(sourceline, 1) + dv;
            return objCreationApplication.NewLineBound(XYZ1, XYZ2);
        }

        /// <summary>
        /// Returns an unbound line through the endpoint-0 point with the unit direction toward the
        /// endpoint-1 point.
        /// </summary>
        public static Line MakeLineUnbound(ref Application oApplication,Line line)
        {
            XYZ p = GetEndPoint(line, 0);
            XYZ q = GetEndPoint(line, 1);

            XYZ dir =  (q - p).Normalize() ;
            return oApplication.Create.NewLineUnbound(p, dir);

        }

        public static XYZ GetPointProjectedPerpendicular(Line line, XYZ point)
        {
            // Projects point onto line with GetPointProjected, and an unbound line returns that
            // projection directly. For a bound line the projection is repeated on an unbounded
            // clone, which leaves the caller's line bound, and p is returned only if both
            // projections lie equally far from point within 0.001: distances 3.0 and 3.0 return p,
            // 3.5 and 3.0 return null. Any exception is logged and also yields null.
            try
            {
                XYZ p = GetPointProjected(line, point);
                if (line.IsBound == false)
                {
                    return p;
                }
                Line lineUnbounded = line.Clone() as Line;
                lineUnbounded.MakeUnbound();
                XYZ p2 = GetPointProjected(lineUnbounded, point);

                double distance1 = point.DistanceTo(p);
                double distanceX = point.DistanceTo(p2);

                if (Math.Abs(distance1 - distanceX) < 0.001)
                {
                    return p;
                }
            }
            catch (Exception ex)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
                
            }
            return null;
        }

        /// <summary>
        /// Returns the point from face.Project, or null when Revit gives no result or no point.
        /// </summary>
        public static XYZ GetPointProjected(Face face, XYZ point)
        {
            IntersectionResult intersection = face.Project(point);

            if (intersection != null && intersection.XYZPoint != null)
            {
                return intersection.XYZPoint;
            }

            return null;
        }

        /// <summary>
        /// Same as the face version, projecting onto the line with Line.Project.
        /// </summary>
        public static XYZ GetPointProjectedWith90Deg(Line line, XYZ point)
        {
            IntersectionResult intersection = line.Project(point);

            if (intersection != null && intersection.XYZPoint != null)
            {
                return intersection.XYZPoint;
            }

            return null;
        }


        /// <summary>
        /// Finds where oCurve meets oFace. With a transform, the curve is mapped into the face's
        /// own coordinates by transform.Inverse and each hit is mapped back with transform.OfPoint,
        /// so results come out in the caller's frame. Returns an empty list when the face and curve
        /// do not overlap, and null if anything throws.
        /// </summary>
        public static List<XYZ> GetIntersections(Document doc, Transform transform, Curve oCurve, Face oFace)
        {
            try
            {
                List<XYZ> oPoints = new List<XYZ>();
                if (transform != null)
                {
                    // A bound curve is rebuilt as a straight line between its mapped ends, so an
                    // arc is intersected as its chord; an unbound curve is cast to Line and
                    // rebuilt from its point at raw parameter 0 and its mapped direction.
                    if (oCurve.IsBound)
                    {
                        oCurve = CreateLine(doc,
                                 transform.Inverse.OfPoint(GetEndPoint(oCurve, 0)),
                                 transform.Inverse.OfPoint(GetEndPoint(oCurve, 1)));
                    }
                    else
                    {
                        oCurve = CreateLineUnbound(doc,
                                                   transform.Inverse.OfPoint(oCurve.Evaluate(0, false)),
                                                   transform.Inverse.OfVector(((Line)oCurve).Direction));
                    }
                }
                IntersectionResultArray resultArray = null;
                SetComparisonResult intersect = oFace.Intersect(oCurve, out resultArray);

                // Only Overlap is read; Disjoint or any other result leaves the list empty.
                if (intersect == SetComparisonResult.Overlap)
                {
                    // The above tells us the type of intersection but not the coordinates 
                    // of the intersection.  The following code retrieves the coordinates 
                    // of every intersection.

                    foreach (Object intersectionObject in resultArray)
                    {
                        if (intersectionObject is IntersectionResult)
                        {
                            IntersectionResult intersectionResult = (IntersectionResult)intersectionObject;
                            if (intersectionResult.XYZPoint != null)
                            {
                                XYZ point = intersectionResult.XYZPoint;
                                if (transform != null)
                                {
                                    oPoints.Add(transform.OfPoint(point));
                                }
                                else
                                {
                                    oPoints.Add(point);
                                }
                            }
                        }
                    }

                }
                return oPoints;

            }
            catch (Exception ex)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" GetIntersections(Autodesk.Revit.DB.Curve oCurve, Face oFace)  ", ex);
            }
            return null;

        }

        /// <summary>
        /// Faces of top-level solids are paired with a null transform, and so are faces from
        /// instance geometry, which is already in model coordinates; top-level solids and instances
        /// are read, but no deeper level.
        /// </summary>
        public static List<Tuple<Face, Transform>> GetFacesAndTheirTransforms(Element oElement)
        {
            List<Tuple<Face, Transform>> oFacesAndTransforms = new List<Tuple<Face, Transform>>();
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            // Face.Reference is filled only when ComputeReferences is set; Fine asks Revit for its
            // most detailed geometry.
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geo =  oElement.get_Geometry(opt);

            // Null geometry gives an empty list.
            if (geo != null && geo.Objects != null)
            {
                
                GeometryObjectArrayIterator oIterator = geo.Objects.ForwardIterator();
                while (oIterator.MoveNext())
                {
                    if (oIterator.Current is Solid)
                    {
                        Solid s = (Solid)oIterator.Current;
                        if (s.Faces != null)
                        {
                            FaceArrayIterator oIterator2 = s.Faces.ForwardIterator();
                            while (oIterator2.MoveNext())
                            {
                                if (oIterator2.Current is Face)
                                {
                                    Face oFace = (Face)oIterator2.Current;
                                    oFacesAndTransforms.Add(new Tuple<Face, Transform>(oFace, null));
                                }
                            }
                        }

                    }
                    // Solids and instances are tested separately; other objects, such as curves,
                    // are skipped.
                    if (oIterator.Current is GeometryInstance)
                    {
                        GeometryInstance gInstance = (GeometryInstance)oIterator.Current;
                        GeometryElement gEle = gInstance.GetInstanceGeometry();
                        if (gEle != null)
                        {
                            GeometryObjectArray solids = gEle.Objects;
                            GeometryObjectArrayIterator oIterator3 = solids.ForwardIterator();
                            while (oIterator3.MoveNext())
                            {
                                if (oIterator3.Current is Solid)
                                {
                                    Solid s = (Solid)oIterator3.Current;
                                    if (s.Faces != null)
                                    {
                                        FaceArrayIterator oIterator4 = s.Faces.ForwardIterator();
                                        while (oIterator4.MoveNext())
                                        {
                                            if (oIterator4.Current is Face)
                                            {
                                                Face oFace = (Face)oIterator4.Current;
                                                oFacesAndTransforms.Add(new Tuple<Face, Transform>(oFace, null));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

           return oFacesAndTransforms;
        }

        /// <summary>
        /// Walks the same geometry as GetFacesAndTheirTransforms, faces of top-level solids and of
        /// solids one level inside each GeometryInstance in the order met, and returns the faces
        /// alone.
        /// </summary>
        public static List<Face> GetFacesAll(Element oElement)
        {
            List<Face> oFaces = new List<Face>();
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;
            GeometryElement geo = oElement.get_Geometry(opt);

            if (geo != null && geo.Objects != null)
            {
                GeometryObjectArrayIterator oIterator = geo.Objects.ForwardIterator();
                while (oIterator.MoveNext())
                {
                    if (oIterator.Current is Solid)
                    {
                        Solid s = (Solid)oIterator.Current;
                        if (s.Faces != null)
                        {
                            FaceArrayIterator oIterator2 = s.Faces.ForwardIterator();
                            while (oIterator2.MoveNext())
                            {
                                if (oIterator2.Current is Face)
                                {
                                    Face oFace = (Face)oIterator2.Current;
                                    oFaces.Add(oFace);
                                }
                            }
                        }

                    }
                    if (oIterator.Current is GeometryInstance)
                    {
                        GeometryInstance gInstance = (GeometryInstance)oIterator.Current;
                        GeometryElement gEle = gInstance.GetInstanceGeometry();
                        if (gEle != null)
                        {
                            GeometryObjectArray solids = gEle.Objects;
                            GeometryObjectArrayIterator oIterator3 = solids.ForwardIterator();
                            while (oIterator3.MoveNext())
                            {
                                if (oIterator3.Current is Solid)
                                {
                                    Solid s = (Solid)oIterator3.Current;
                                    if (s.Faces != null)
                                    {
                                        FaceArrayIterator oIterator4 = s.Faces.ForwardIterator();
                                        while (oIterator4.MoveNext())
                                        {
                                            if (oIterator4.Current is Face)
                                            {
                                                Face oFace = (Face)oIterator4.Current;
                                                oFaces.Add(oFace);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

            return oFaces;
        }

        /// <summary>
        /// Intersects the infinite lines through each line's two GetEndPoint points, so the result
        /// may lie outside either segment.
        /// </summary>
        public static XYZ LineLineIntersection(Line l1, Line l2)
        {
            return LineLineIntersection(GetEndPoint(l1, 0), GetEndPoint(l1, 1), GetEndPoint(l2, 0), GetEndPoint(l2, 1));
        }

        public static XYZ LineLineIntersection(XYZ x1, XYZ x2, XYZ x3, XYZ x4)
        {
            XYZ x21 = (x2 - x1);
            XYZ x43 = (x4 - x3);
            XYZ x13 = (x3 - x1);

            // The triple product x13·(x21×x43) is zero when the four points are coplanar; rounded
            // to two decimals, anything above 0.03 counts as skew and returns null. It grows with
            // the segment lengths, so the tolerance is not in distance units.
            double x13dotx2143 = x13.DotProduct(x21.CrossProduct(x43));
            if ( Math.Round(Math.Abs(x13dotx2143),2) > 0.03)
            {
                return null;
            }
            //x13.dot( x21.cross(x43) ) == 0 for intersection!
            double numer = (x13.CrossProduct(x43).DotProduct(x21.CrossProduct(x43)));
            double denom = Math.Pow(x21.CrossProduct(x43).GetLength(), 2);

            // Parallel or degenerate lines make x21×x43 vanish, so a denom near zero returns null.
            if (Math.Abs(denom) < 0.001)
            {
                return null;
            }
            double s_intersect1 = numer / denom;
            return x1 + x21 * s_intersect1;
        }


        /// <summary>
        /// Uses Revit's Intersect and returns the first result carrying a point, or null; the
        /// returned SetComparisonResult is ignored and only the results array is read.
        /// </summary>
        public static XYZ GetLinesIntersectionPoint(Line oLine1, Line oLine2)
        {
            IntersectionResultArray results = null;
            XYZ sharedXYZ = null;
            oLine1.Intersect(oLine2, out results);
            if (results != null)
            {
                foreach (IntersectionResult xyz in results)
                {
                    if (xyz.XYZPoint != null)
                    {
                        sharedXYZ = xyz.XYZPoint;
                        break;
                    }
                }
            }
            return sharedXYZ;
        }

        /// <summary>
        /// Same as GetLinesIntersectionPoint for any two curves; where they meet more than once,
        /// only the first result in the array is returned.
        /// </summary>
        public static XYZ GetCurvesIntersectionPoint(Curve oLine1, Curve oLine2)
        {
            IntersectionResultArray results = null;
            XYZ sharedXYZ = null;
            oLine1.Intersect(oLine2, out results);
            if (results != null)
            {
                foreach (IntersectionResult xyz in results)
                {
                    if (xyz.XYZPoint != null)
                    {
                        sharedXYZ = xyz.XYZPoint;
                        break;
                    }
                }
            }
            return sharedXYZ;
        }

        /// <summary>
        /// Returns only Revit's classification of the two curves, such as Disjoint or Overlap, and
        /// discards the intersection points.
        /// </summary>
        public static SetComparisonResult GetCurvesIntersectionSetComparisonResult(Curve oLine1, Curve oLine2)
        {
            IntersectionResultArray results = null;
            return oLine1.Intersect(oLine2, out results);
        }
    }

}
