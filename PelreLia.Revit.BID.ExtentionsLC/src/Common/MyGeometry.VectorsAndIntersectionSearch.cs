/*
 * Geometry helpers for a Revit add-in: intersections of a curve with another curve or with an
 * element's solid faces, XY-only vectors and distances, tolerance-based vector tests, fixed
 * orientation of line and arc directions, and beam offsets from justification parameters. Most
 * methods catch exceptions, log them through DebugUtilities and return null, false or 0.0, so
 * callers must check results rather than expect exceptions. The FindIntersectionsMethod overloads
 * fill in missing arguments and delegate, several of them ending in the overload that takes
 * Options and a PointAndElement list. GetLocationCurveCurveRecalculated moves both ends of a
 * framing curve through RecalculateBeamPoint, which takes its axes from
 * GetVectorsOfElementCrossSection. GetLocationPointForGravityCenter computes one solid centroid
 * per element and writes a log line for each element it skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using Application = Autodesk.Revit.ApplicationServices.Application;
using View = Autodesk.Revit.DB.View;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// Класс представляет собой класс с геометрическими функциями
    /// </summary>
    public partial class MyGeometry
    {
        /// <summary>
        /// Метод вычисляет все точки пересечения с использованием стандартных методов
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="curve1"></param>
        /// <returns></returns>
        public static List<XYZ> GetIntersectPointsReal(Curve curve, Curve curve1)
        {
            try
            {
                List<XYZ> result = new List<XYZ>();
                IntersectionResultArray intResArray;
                // Curve.Intersect reports how the curves relate; only Overlap is read as having
                // intersection points, so every other comparison result leaves the list empty.
                var setCompRes = curve.Intersect(curve1, out intResArray);
                if (intResArray != null && setCompRes == SetComparisonResult.Overlap)
                {
                    foreach (IntersectionResult intRes in intResArray)
                        if (intRes.XYZPoint != null)
                            result.Add(intRes.XYZPoint);
                }
                // An empty list means no usable points, while null below is reached only when an
                // exception was thrown, so callers can tell the two apart.
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersectPoints(Curve curve, Curve curve1)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Метод возвращает true если первая точка ближе к плоскости
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static bool IsPointCloserToPlaneThen(Plane plane, XYZ p0, XYZ p1)
        {
            try
            {
                // Any null argument skips the comparison and falls through to false.
                if (plane != null && p0 != null && p1 != null)
                {
                    // Each point's distance to the plane is measured as the distance to the point
                    // that PointProjectionOnPlane returns for it.
                    var pr0 = PointProjectionOnPlane(plane, p0);
                    var pr1 = PointProjectionOnPlane(plane, p1);
                    var dist0 = p0.DistanceTo(pr0);
                    var dist1 = p1.DistanceTo(pr1);
                    // A tie within DoubleUtilities tolerance counts as closer, so two points at
                    // the same distance from the plane give true.
                    if (dist0 < dist1 || DoubleUtilities.IsDoublesEqual(dist0, dist1))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" bool IsPointCloserToPlaneThen(Plane plane, XYZ p0, XYZ p1)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Метод возвращает горизонтальный вектор между точками
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static XYZ Get2DVector(XYZ p0, XYZ p1)
        {
            try
            {
                if (p0 != null && p1 != null)
                {
                    // Both points are copied with Z set to 0 before GetVector, so any height
                    // difference drops out; for (0,0,5) and (3,4,10) GetVector receives (0,0,0)
                    // and (3,4,0).
                    return GetVector(GetXYZWithZ(p0, 0), GetXYZWithZ(p1, 0));
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  XYZ Get2DVector(XYZ p0, XYZ p1)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Метод возвращает вектор по координатам X и Y
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static XYZ Get2DVector(Curve curve)
        {
            try
            {
                if (curve != null)
                {
                    // Only the two end points are used, so for an arc this is the chord direction,
                    // not a tangent.
                    return Get2DVector(GetEndPoint(curve, 0), GetEndPoint(curve, 1));
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  XYZ Get2DVector(XYZ p0, XYZ p1)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Метод возвращает дистанцию между двумя точками
        /// Вычисления ведутся без учета Z
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static double Get2DDistance(XYZ p0, XYZ p1)
        {
            try
            {
                // Example: (0,0,5) and (3,4,-2) are compared as (0,0,0) and (3,4,0), giving 5.
                if (p0 != null && p1 != null)
                    return GetXYZWithZ(p0, 0).DistanceTo(GetXYZWithZ(p1, 0));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  double Get2DDistance(XYZ p0, XYZ p1)  ", ex);
            }
            // Null input gives 0.0, the same value as two points with equal X and Y.
            return 0.0;
        }

        /// <summary>
        /// Метод возвращает кривые из сплайны из кривых
        /// </summary>
        /// <param name="application"></param>
        /// <param name="curveList"></param>
        /// <returns></returns>
        public static List<Curve> GetContinuosLinesFromCurveList(Application application, List<Curve> curveList)
        {
            // Curves are first tessellated into straight lines so that ProceedLinesData works only
            // with Line segments.
            List<Line> lineList = GetLinesTessellated(application, curveList);
            ProceedLinesData data = new ProceedLinesData(application, lineList);
            var result = data.GetLinesContinuos();
            // Only the first group returned by GetLinesContinuos is handed back; any further
            // groups are dropped, and this method has no try/catch of its own.
            return result[0];
        }

        /// <summary>
        /// Метод проверяет равны ли два вектора
        /// </summary>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <returns></returns>
        public static bool IsVectorsEqual(XYZ vector1, XYZ vector2)
        {
            try
            {
                // Each component is compared with an absolute tolerance of 0.001: (1,0,0) and
                // (1.0005,0,0) are equal, (1,0,0) and (1.002,0,0) are not. A null vector throws
                // inside the try and gives false.
                if (Math.Abs(vector1.X - vector2.X) < 0.001
                && Math.Abs(vector1.Y - vector2.Y) < 0.001
                && Math.Abs(vector1.Z - vector2.Z) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IsVectorsEqual(XYZ vector1, XYZ vector2)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Метод проверяет являются ли вектора коллинеарными
        /// </summary>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static bool IsCollinearVectors(XYZ vector1, XYZ vector2, double tolerance = 0.001)
        {
            try
            {
                // AngleTo returns the angle in radians between 0 and π, and tolerance is compared
                // against it in radians.
                double ang = vector1.AngleTo(vector2);
                if (Math.Abs(ang) < tolerance)
                {
                    return true;
                }
                // Opposite directions also count as collinear: (1,0,0) and (-1,0.0005,0) give an
                // angle of about π - 0.0005, which is within the default tolerance.
                if (Math.Abs(Math.PI - ang) < tolerance)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  IsCollinearVectors(XYZ vector1, XYZ vector2, double tolerance = 0.001)  ", ex);
            }
            return false;
        }

        #region Функции линий и поверхностей


        /// <summary>
        /// Метод возвращает верхнюю левую точку габаритного контейнера элемента
        /// </summary>
        /// <param name="element"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static XYZ GetBoundingBoxUpperLeftPoint(Element element, View view)
        {
            try
            {
                // The box is taken for the given view; if no box is returned, reading Min throws
                // and the method returns null.
                BoundingBoxXYZ bb = element.get_BoundingBox(view);
                // The point takes the smallest X, the largest Y and the lowest Z of the box.
                return new XYZ(bb.Min.X, bb.Max.Y, bb.Min.Z);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetBoundingBoxUpperLeftPoint(Element element, View  view)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Метод возвращает точки пересечения кривой или линии с элемеентом конструкции
        /// </summary>
        /// <param name="oCurve"></param>
        /// <param name="oElement"></param>
        /// <param name="_commandData"></param>
        /// <returns></returns>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ExternalCommandData _commandData)
        {
            // The face list exists only to fill the ref parameter; the faces collected into it are
            // not returned to the caller.
            List<Face> oFaces = new List<Face>();

            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, _commandData);
        }

        /// <summary>
        /// Метод возвращает точки пересечения кривой или линии с элемеентом конструкции
        /// </summary>
        /// <param name="oCurve"></param>
        /// <param name="oElement"></param>
        /// <returns></returns>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement)
        {
            List<Face> oFaces = new List<Face>();

            // The Application comes from the element's own document, so no command data is needed.
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, oElement.Document.Application);
        }

        /// <summary>
        /// Метод возвращает точки пересечения кривой или линии с элемеентом конструкции
        /// </summary>
        /// <param name="oCurve"></param>
        /// <param name="oElement"></param>
        /// <param name="oFaces"></param>
        /// <param name="_commandData"></param>
        /// <returns></returns>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces, ExternalCommandData _commandData)
        {
            // The Application is taken from the UIApplication held by the command data.
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, _commandData.Application.Application);
        }

        /// <summary>
        /// Метод возвращает точки пересечения кривой или линии с элемеентом конструкции
        /// </summary>
        /// <param name="oCurve"></param>
        /// <param name="oElement"></param>
        /// <param name="oFaces"></param>
        /// <returns></returns>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces)
        {
            Application application = oElement.Document.Application;
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, application);
        }

        /// <summary>
        /// Метод возвращает точки пересечения кривой или линии с элемеентом конструкции
        /// </summary>
        /// <param name="oCurve"></param>
        /// <param name="oElement"></param>
        /// <param name="oFaces"></param>
        /// <param name="opt"></param>
        /// <returns></returns>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces, ExternalCommandData _commandData, Autodesk.Revit.DB.Options opt)
        {
            // A null list is passed so the core overload creates its own; the per-hit records are
            // not returned to the caller.
            List<PointAndElement> pointAndElementList = null;
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref pointAndElementList);
        }

        /// <summary>
        /// Метод возвращает точки пересечения кривой или линии с элемеентом конструкции
        /// </summary>
        /// <param name="oCurve"></param>
        /// <param name="oElement"></param>
        /// <param name="pointAndElementList"></param>
        /// <returns></returns>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<PointAndElement> pointAndElementList)
        {
            List<Face> oFaces = null;
            // Default geometry Options are used here, so the faces searched are those Revit
            // returns with default settings.
            Options opt = new Options();
            return FindIntersectionsMethod(oCurve, oElement, ref oFaces, opt, ref pointAndElementList);
        }

        /// <summary>
        /// Метод возвращает точки пересечения кривой или линии с элемеентом конструкции
        /// </summary>
        /// <param name="oCurve"></param>
        /// <param name="oElement"></param>
        /// <param name="oFaces"></param>
        /// <param name="opt"></param>
        /// <param name="pointAndElementList"></param>
        /// <returns></returns>
        public static List<XYZ> FindIntersectionsMethod(Curve oCurve, Element oElement, ref List<Face> oFaces, Autodesk.Revit.DB.Options opt, ref List<PointAndElement> pointAndElementList)
        {
            // Null lists are replaced so that callers may pass null; pointAndElementList is
            // appended to and keeps whatever the caller already put in it.
            pointAndElementList = pointAndElementList ?? new List<PointAndElement>();
            oFaces = oFaces ?? new List<Face>();
            List<XYZ> intersections = new List<XYZ>();
            IntersectionResult oIntersectionResult;
            IntersectionResultArray oIntersectionResults;
            SetComparisonResult oSetComparisonResult;
            // The face list is always replaced by a new one, so after the call it holds only the
            // faces hit during this call, unlike pointAndElementList.
            oFaces = new List<Face>();
            // Top-level geometry objects are read: a Solid is searched directly, and a
            // GeometryInstance is expanded one level below.
            GeometryElement gElement = oElement.get_Geometry(opt);

            if (gElement != null && gElement.Objects != null)
            {
                var enumerator = gElement.Objects.ForwardIterator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is Solid)
                    {
                        Solid gInstSolid = (Solid)enumerator.Current;
                        if (gInstSolid.Faces != null)
                        {
                            var faceIterator = gInstSolid.Faces.ForwardIterator();
                            while (faceIterator.MoveNext())
                            {
                                if (faceIterator.Current is Face)
                                {
                                    Face oFace = (Face)faceIterator.Current;
                                    oIntersectionResults = null;
                                    // Only an Overlap result carries points; any other result
                                    // skips the face.
                                    oSetComparisonResult = oFace.Intersect(oCurve, out oIntersectionResults);
                                    if (oSetComparisonResult == SetComparisonResult.Overlap)
                                    {
                                        var intersectionIterator = oIntersectionResults.GetEnumerator();
                                        while (intersectionIterator.MoveNext())
                                        {
                                            if (intersectionIterator.Current is IntersectionResult)
                                            {
                                                oIntersectionResult = (IntersectionResult)intersectionIterator.Current;
                                                if (oIntersectionResult.XYZPoint != null)
                                                {
                                                    XYZ intersectionPoint = oIntersectionResult.XYZPoint;
                                                    // The three collections grow together, so the n-th
                                                    // point, the n-th face and the n-th PointAndElement
                                                    // record describe the same hit; a face crossed twice
                                                    // is added twice.
                                                    intersections.Add(intersectionPoint);
                                                    oFaces.Add(oFace);
                                                    pointAndElementList.Add(new PointAndElement(intersectionPoint, oElement, oFace));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    ///Эта секция будет работать с инстансом
                    if (enumerator.Current is GeometryInstance)
                    {
                        GeometryInstance gInstance = (GeometryInstance)enumerator.Current;
                        // GetInstanceGeometry returns the symbol geometry already placed by the
                        // instance transform, so its points share the coordinate space of the
                        // curve.
                        GeometryElement gElemntInstance = gInstance.GetInstanceGeometry();
                        if (gElemntInstance != null)
                        {
                            GeometryObjectArray gInstObj = gElemntInstance.Objects;

                            var instanceObjectIterator = gInstObj.ForwardIterator();
                            // Only Solids directly inside the instance geometry are searched;
                            // objects of any other kind at this level are not followed.
                            while (instanceObjectIterator.MoveNext())
                            {
                                if (instanceObjectIterator.Current is Solid)
                                {
                                    Solid gInstSolid = (Solid)instanceObjectIterator.Current;
                                    if (gInstSolid.Faces != null)
                                    {
                                        var faceIterator = gInstSolid.Faces.ForwardIterator();
                                        while (faceIterator.MoveNext())
                                        {
                                            if (faceIterator.Current is Face)
                                            {
                                                Face oFace = (Face)faceIterator.Current;
                                                oIntersectionResults = null;
                                                oSetComparisonResult = oFace.Intersect(oCurve, out oIntersectionResults);
                                                if (oSetComparisonResult == SetComparisonResult.Overlap)
                                                {
                                                    var intersectionIterator = oIntersectionResults.GetEnumerator();
                                                    while (intersectionIterator.MoveNext())
                                                    {
                                                        if (intersectionIterator.Current is IntersectionResult)
                                                        {
                                                            oIntersectionResult = (IntersectionResult)intersectionIterator.Current;
                                                            if (oIntersectionResult.XYZPoint != null)
                                                            {
                                                                XYZ intersectionPoint = oIntersectionResult.XYZPoint;
                                                                intersections.Add(intersectionPoint);
                                                                oFaces.Add(oFace);
                                                                pointAndElementList.Add(new PointAndElement(intersectionPoint, oElement, oFace));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // Points are not deduplicated, so the same location can appear once for each face that
            // reports it.
            return intersections;
        }

        #endregion

        #region внутренние функции

        /// <summary>
        /// Метод возвращает вектор без учета разщверстки по Z
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static XYZ GetVectorOfCurveByXY(Curve curve)
        {
            try
            {
                // Only Line and Arc are handled; any other curve type returns null.
                if (curve is Line || curve is Arc)
                {
                    XYZ pt0 = GetEndPoint(curve, 0);
                    XYZ pt1 = GetEndPoint(curve, 1);
                    // The vector keeps its Z component; only the choice of direction is made from
                    // X and Y.
                    XYZ vec = (pt1 - pt0).Normalize();
                    // When the ends share X within 0.001 the vector is turned to point toward
                    // increasing Y, otherwise toward increasing X.
                    if (Math.Abs(pt0.X - pt1.X) < 0.001)
                    {
                        if (pt0.Y > pt1.Y) return (pt0 - pt1).Normalize();
                        else return vec;
                    }
                    else
                    {
                        // Example: ends (5,0,0) and (1,2,0) differ in X and pt0 has the larger X,
                        // so the result is (4,-2,0) normalized, pointing back toward pt0.
                        if (pt0.X > pt1.X) return (pt0 - pt1).Normalize();
                        else return vec;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Метод возвращает вектор кривой, направленный в положительную сторону
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static XYZ GetVectorOfCurveByToPositiveDirection(Curve curve)
        {
            try
            {
                if (curve is Line || curve is Arc)
                {
                    XYZ pt0 = GetEndPoint(curve, 0);
                    XYZ pt1 = GetEndPoint(curve, 1);
                    XYZ vec = (pt1 - pt0).Normalize();
                    // The order of precedence is Z, then X, then Y: a curve with different end
                    // heights always points upward, e.g. (0,0,3) to (0,0,1) gives the vector from
                    // (0,0,1) to (0,0,3). Equality here uses the DoubleUtilities tolerance, not
                    // the fixed 0.001 used in GetVectorOfCurveByXY.
                    if (!DoubleUtilities.IsDoublesEqual(pt0.Z, pt1.Z))
                    {
                        if (pt0.Z > pt1.Z) return GetVector(pt1, pt0);
                        else return vec;
                    }
                    else
                    {
                        if (DoubleUtilities.IsDoublesEqual(pt0.X, pt1.X)) return pt0.Y > pt1.Y ? GetVector(pt1, pt0) : vec;
                        // When X is equal at both ends only the Y order decides the direction, so
                        // the sign test below is used only when X differs.
                        if (vec.X < 0) return GetVector(pt1, pt0);
                        else return vec;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Получить вектора поперечного сечения конструктива вдоль которого установлен элемент
        /// </summary>
        /// <param name="element"></param>
        /// <param name="vectorX"></param>
        /// <param name="vectorY"></param>
        public static void GetVectorsOfElementCrossSection(Element element, out XYZ vectorX, out XYZ vectorY)
        {
            // Both outputs start as null, so a vertical axis or a thrown exception leaves both
            // null; RecalculateBeamPoint relies on that to leave the point unmoved.
            XYZ vector = null;
            vectorY = null;
            vectorX = vector;
            try
            {
                XYZ vectorZ = GetVectorOfElementLocationLine(element);
                // A vertical axis is parallel to BasisZ, so the cross product below would have
                // zero length and no cross-section axes can be formed.
                if (IsVertical(vectorZ)) return;

                // XDir lies horizontal and perpendicular to the axis. YDir is perpendicular to
                // both XDir and the axis. Both are normalized to unit length.
                vectorX = vectorZ.CrossProduct(XYZ.BasisZ).Normalize();
                // For a horizontal axis (1,0,0) XDir is (0,-1,0) and this gives (0,0,1); for any
                // horizontal axis this vector points straight up, and for a sloped axis it tilts
                // with the beam.
                vectorY = vectorX.CrossProduct(vectorZ).Normalize();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetVectorsOfElementCrossSection(Element element, out XYZ vectorX, out XYZ vectorY)  ", ex);
            }
        }

        /// <summary>
        /// Метод получает положение кривой c учетом положения балки
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Curve GetLocationCurveCurveRecalculated(Element element)
        {
            try
            {

                // Elements without a category return null before the location curve is read.
                if (element.Category == null)
                {
                    return null;
                }


                Curve LocationCurve = GetLocationCurveCurve(element);

                // Only structural framing is moved; every other category gets its location curve
                // back unchanged.
                if (element.Category.Id.IntegerValue == GlobalConstantsCategories.StructuralFraming)
                {
                    // Each end is shifted by the same offset from the justification parameters, so
                    // the line keeps its direction and moves parallel to itself.
                    XYZ point0 = RecalculateBeamPoint(element, GetEndPoint(LocationCurve, 0));
                    XYZ point1 = RecalculateBeamPoint(element, GetEndPoint(LocationCurve, 1));
                    // The result is always a straight bound line between the shifted ends, so an
                    // arc beam is replaced by its chord.
                    return element.Document.Application.Create.NewLineBound(point0, point1);
                }
                else return LocationCurve;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLocationCurveCurveRecalculated(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Возвращает пересчитанные точки по щаблону
        /// </summary>
        /// <param name="element"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static XYZ RecalculateBeamPoint(Element element, XYZ point)
        {
            try
            {
                XYZ XDir = null;
                XYZ ZDir = null;
                // ZDir here receives the second cross-section axis, which is perpendicular to both
                // XDir and the beam axis.
                GetVectorsOfElementCrossSection(element, out XDir, out ZDir);

                // Vertical beams, or a failure while building the axes, leave the point unmoved.
                if (XDir == null || ZDir == null)
                {
                    return point;
                }

                double zWidth = MyElement.GetBeamH(element);
                double xWidth = MyElement.GetBeamB(element);
                // A section width or height below 0.001 is treated as unknown, and the point is
                // returned unmoved.
                if (zWidth < 0.001 || xWidth < 0.001)
                {
                    return point;
                }


                double coeff_crossXY = 0;
                double coeff_cross_z = 0;
                // The rotation angle of the section is negated before use, so the rotation below
                // turns the offset in the opposite sense of the parameter value.
                double angle = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE) * (-1);
                // The offset parameter is used only in the branch where the YZ justification value
                // is 3.
                double elevation = ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.Z_OFFSET_VALUE);

                // Both justification values default to 0 when the parameter cannot be read, which
                // selects the -1 height coefficient and the 0 width coefficient below.
                int cylindricityValue = ElementInfoCS.GetParameterValueAsInteger(element, BuiltInParameter.YZ_JUSTIFICATION, 0);
                int elementJust = ElementInfoCS.GetParameterValueAsInteger(element, BuiltInParameter.XY_JUSTIFICATION, 0);

                // In this branch the offset along ZDir is the offset parameter minus the full
                // height, instead of a fraction of the height.
                if (cylindricityValue == 3)
                {
                    // The width coefficient is 0 for XY value 0, +0.5 for value 2 and -0.5 for any
                    // other value, in this branch and in the three below.
                    if (elementJust == 0) coeff_crossXY = 0;
                    else if (elementJust == 2) coeff_crossXY = 0.5;
                    else coeff_crossXY = -0.5;

                    // The pair (width offset, height offset) is rotated by angle: x = a·cos +
                    // b·sin, y = b·cos − a·sin. With angle 0, a width of 0.4 at coefficient 0.5,
                    // height 1 and offset 0.2, x = 0.2 and y = −0.8.
                    double x3 = (xWidth * coeff_crossXY) * Math.Cos(angle) + (-zWidth + elevation) * Math.Sin(angle);
                    double y3 = (-zWidth + elevation) * Math.Cos(angle) - (xWidth * coeff_crossXY) * Math.Sin(angle);

                    // The shift is applied along the two cross-section axes, so it stays
                    // perpendicular to the beam axis.
                    XYZ point1 = point + XDir * x3;
                    return point1 + ZDir * y3;
                }

                // Height coefficients: value 1 gives −0.5, value 0 gives −1, and every other value
                // except 3 gives 0, i.e. no shift along ZDir before rotation.
                if (cylindricityValue == 1)
                {
                    coeff_cross_z = -0.5;
                    if (elementJust == 0) coeff_crossXY = 0;
                    else if (elementJust == 2) coeff_crossXY = 0.5;
                    else coeff_crossXY = -0.5;
                }
                else if (cylindricityValue == 0)
                {
                    coeff_cross_z = -1;
                    if (elementJust == 0) coeff_crossXY = 0;
                    else if (elementJust == 2) coeff_crossXY = 0.5;
                    else coeff_crossXY = -0.5;

                }
                else
                {
                    coeff_cross_z = 0;
                    if (elementJust == 0) coeff_crossXY = 0;
                    else if (elementJust == 2) coeff_crossXY = 0.5;
                    else coeff_crossXY = -0.5;
                }


                // Same rotation as the branch above. Example: angle 0, width 0.5 with XY value 2
                // gives a = 0.25; height 1 with YZ value 0 gives b = −1; so x = 0.25 and y = −1.
                double x22 = (xWidth * coeff_crossXY) * Math.Cos(angle) + (zWidth * coeff_cross_z) * Math.Sin(angle);
                double y22 = (zWidth * coeff_cross_z) * Math.Cos(angle) - (xWidth * coeff_crossXY) * Math.Sin(angle);

                // For a horizontal beam ZDir points up, so the example moves the point 0.25 along
                // XDir and 1 unit down.
                XYZ point2 = point + XDir * x22;
                return point2 + ZDir * y22;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RecalculateBeamPoint(Element element, XYZ point)  ", ex);
            }
            // An exception gives null, not the input point; GetLocationCurveCurveRecalculated then
            // fails to build its line and also returns null.
            return null;
        }

        /// <summary>
        /// Метод возвращает точки для построения для расчета центра тяжести
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="logMessage"></param>
        /// <returns></returns>
        public static Dictionary<Element, XYZ> GetLocationPointForGravityCenter(List<Element> elements, ref string logMessage)
        {
            try
            {
                Dictionary<Element, XYZ> elementAndPoint = new Dictionary<Element, XYZ>();
                foreach (Element element in elements)
                {
                    // An element may yield several solids, some of them empty; these are filtered
                    // before a centroid is computed.
                    var oldSolids = GetSolids(element);

                    List<Solid> newSolids = new List<Solid>();

                    if (oldSolids != null)
                    foreach (Solid solid in oldSolids)
                    {
                        try
                        {
                            // A solid is kept only if it has positive surface area, positive
                            // volume and at least one edge; any exception while reading a solid
                            // silently drops it.
                            if (solid != null && solid.SurfaceArea > 0.0 && solid.Volume > 0.0 && solid.Edges != null && solid.Edges.Size > 0)
                            {
                                newSolids.Add(solid);
                            }
                        }
                        catch
                        { }
                    }

                    // A centroid is computed only when exactly one solid remains; zero or several
                    // remaining solids fall through to the log messages below.
                    if (newSolids != null && newSolids.Count == 1)
                    {
                        try
                        {
                            XYZ gravityCenter = newSolids[0].ComputeCentroid();
                            if (gravityCenter != null)
                            {
                                // An element that appears twice in the input keeps the centroid
                                // from its first occurrence.
                                if (!elementAndPoint.ContainsKey(element)) elementAndPoint.Add(element, gravityCenter);
                            }
                            else
                            {
                                // Each log entry is appended as " - " plus the localized text and
                                // ";\n", built from the element id and name.
                                logMessage += " - " + string.Format(Ac.Mui.Localization.GetString("messageGravityCenterNotCalculated"), element.Id.IntegerValue.ToString(), element.Name) + ";\n";
                            }
                            continue;
                        }
                        catch (Exception ex)
                        {
                            logMessage += " - " + string.Format(Ac.Mui.Localization.GetString("messageErrorWhileCalculatingGravityCenter"), element.Id.IntegerValue.ToString(), element.Name, ex.Message) + ";\n";
                            continue;
                        }
                    }

                    // A null solids result gets its own message; every other element that reaches
                    // here, including one whose solids were all filtered out, gets the solid-count
                    // message.
                    if (oldSolids == null)
                    {
                        logMessage += " - " + string.Format(Ac.Mui.Localization.GetString("messageElementWithoutSolids"), element.Id.IntegerValue.ToString(), element.Name) + ";\n";
                    }
                    else
                    {
                        logMessage += " - " + string.Format(Ac.Mui.Localization.GetString("messageElementSolidCountToBig"), element.Id.IntegerValue.ToString(), element.Name) + ";\n";
                    }
                }

                return elementAndPoint;
            }
            catch (Exception ex)
            {
                // A failure outside the per-element handling shows an error box and returns null,
                // discarding the centroids already collected.
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        

        /// <summary>
        /// Метод возвращает конечную точку сегмента
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static XYZ GetEndPoint(Autodesk.Revit.DB.Curve curve, int index)
        {
            XYZ endPoint = null;
            try
            {
                // Index 0 is the start and 1 the end; any exception, such as a null curve or an
                // index other than 0 or 1, is swallowed.
                endPoint = curve.get_EndPoint(index);
            }
            catch { }
            // Null signals that no end point could be read, and callers such as the Get2DVector
            // overloads pass this on as their own failure.
            return endPoint;
        }

        #endregion


    }
}
