/*
 * Finds the section shape, sizes and two location points of a family instance of a given category
 * from its solid faces. GetInsertElementData picks a path by face count and face type: a generic
 * round path, a path for two cylindrical faces, or a rectangular path, which asks GetEadgeVector
 * for an axis direction and GetWidthHeigt to decide width and height by edge orientation. Each
 * path gathers straight or curved edges as PointsPairs, ranks their lengths, and cuts two planes
 * across the chosen axis. It then sorts edge points onto those planes through PlaneData, whose
 * middle points become the location. CorrectThickness can then subtract insulation read from
 * ConstantsIfc and round sizes to display units, and ContainsMepCurve reuses the result to look
 * for a curve at the midpoint. Failures are logged and become null or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;


namespace PelreLia.Revit.BID.ExtentionsLC.IFC
{
    /// <summary>
    /// All members are static; the only shared state is ConstantsIfc.ParameterSet, which
    /// CorrectThickness initializes on first use.
    /// </summary>
    public class IfcGeometry
    {
        /// <summary>
        /// Returns null when the element is not a FamilyInstance, its category differs from
        /// category, the chosen path finds nothing, or any exception occurs. recalculateThickness
        /// defaults to false, so callers such as ContainsMepCurve get raw geometric sizes.
        /// </summary>
        public static InsertElementData GetInsertElementData(Element element, BuiltInCategory category, bool recalculateThickness = false)
        {
            try
            {
                FamilyInstance fi = element as FamilyInstance;
                // The category is compared by integer id against the BuiltInCategory value cast to
                // int.
                if (fi != null && fi.Category.Id.IntegerValue == (int)category)
                {
                    InsertElementData result = null;

                    #region Shape_Round

                    List<Face> faces = MyGeometry.GetFacesAll(element);

                    // With four faces, exactly two cylindrical faces send it to the Revit round
                    // path and four planar faces to the rectangular path; the planar test runs
                    // second and overwrites result when it matches, and with neither, result stays
                    // null.
                    if (faces.Count == 4)
                    {
                        var selFacesForRevitSite = faces
                                .Select(item => new { item, cyl = item as CylindricalFace })
                                .Where(a => a.cyl != null)
                                .Select(a => a.item);
                        if (selFacesForRevitSite.Count() == 2)
                        {
                            result = GetShape_Round_Revit(fi, faces);
                        }

                        var selFacesPlanar = faces
                            .Select(item => new { item, pf = item as PlanarFace })
                            .Where(a => a.pf != null)
                            .Select(a => a.item);
                        if (selFacesPlanar.Count() == 4)
                        {
                            result = GetShape_Rectangular(element, faces);
                        }
                    }
                    else if (faces.Count == 6)
                    {
                        result = GetShape_Rectangular(element, faces);
                    }
                    else
                    {
                        // Any other face count goes to the generic round path, which itself
                        // rejects shapes without exactly two distinct straight-edge lengths.
                        result = GetShape_Round(element, faces);
                    }

                    #endregion

                    #region Round

                    // Applied to whatever the chosen path produced, before returning.
                    if (recalculateThickness)
                    {
                        CorrectThickness(ref result, element.Document);
                    }

                    return result;

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside CorrectThickness, ends in null.
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Changes result in place. Each thickness is read with GetValueDouble1 using a default of
        /// -1 and doubled, one layer per side, so a missing parameter gives -2 and nothing is
        /// subtracted.
        /// </summary>
        private static void CorrectThickness(ref InsertElementData result, Document doc)
        {
            double thichness = 0;

            // Lazy initialization from the document the first time a thickness is needed.
            if (ConstantsIfc.ParameterSet == null)
            {
                ConstantsIfc.InitDefault(doc);
            }


            if (result.Category == BuiltInCategory.OST_PipeCurves)
            {
                thichness = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.PipeInsulationThickness_ParameterName, -1) * 2;
            }
            else if (result.Category == BuiltInCategory.OST_DuctCurves)
            {
                // Ducts read a separate parameter per shape; any other shape leaves thichness at
                // 0.
                switch (result.Shape)
                {
                    case Shape.Rectangular:
                        thichness = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessRectangular_ParameterName, -1) * 2;
                        break;
                    case Shape.Round:
                        thichness = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessRound_ParameterName, -1) * 2;
                        break;
                    case Shape.Oval:
                        thichness = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessOval_ParameterName, -1) * 2;
                        break;
                }

            }

            // Zero, as for categories other than pipes and ducts, subtracts nothing. A size is
            // reduced only if it stays above 0.001, so the Dimention1 that the round paths never
            // set is left alone. Example: Dimention0 0.5 and a parameter of 0.02 give thichness
            // 0.04 and Dimention0 0.46.
            if (thichness >= 0)
            {
                double val1 = result.Dimention0 - thichness;
                if (val1 > 0.001)
                {
                    result.Dimention0 = val1;
                }

                double val2 = result.Dimention1 - thichness;
                if (val2 > 0.001)
                {
                    result.Dimention1 = val2;
                }
            }

            // Rounding runs even when no thickness was found or subtracted.
            result.Dimention0 = RoundDimention(doc, result.Category, result.Dimention0);
            result.Dimention1 = RoundDimention(doc, result.Category, result.Dimention1);
        }

        /// <summary>
        /// Uses every face. Edges whose tessellation has exactly two points, the straight ones,
        /// become PointsPairs; curved edges are skipped. Returns null unless the straight edges
        /// show exactly two distinct lengths.
        /// </summary>
        private static InsertElementData GetShape_Round(Element element, List<Face> faces)
        {
            try
            {
                InsertElementData result = new InsertElementData();
                PlaneData pd = new PlaneData();
                List<PointsPair> pairList = new List<PointsPair>();

                foreach (Face face in faces)
                {
                    foreach (EdgeArray eArray in face.EdgeLoops)
                    {
                        foreach (Edge eAngel in eArray)
                        {
                            List<XYZ> points = eAngel.Tessellate().ToList();
                            if (points.Count == 2)
                            {
                                pairList.Add(new PointsPair(points[0], points[1]));
                            }
                        }
                    }
                }

                // Distinct lengths in descending order, so distances[0] is the longest; lengths
                // come from GetDistance(3) and are matched with ==, so edges group only on equal
                // values.
                var distances = pairList.Select(item => new { item, dist = item.GetDistance(3) })
                    .OrderByDescending(a => a.dist)
                    .Select(a => a.dist).Distinct().ToList();
                if (distances.Count != 2)
                {
                    return null;
                }

                PointsPair startPair = null;


                var itemList = pairList.Select(item => new { item, dist = item.GetDistance(3) })
                    .Where(a => a.dist == distances[0])
                    .Select(a => a.item).ToList();
                // The first edge of the longest length is taken as the axis and start pair.
                startPair = itemList[0];
                var vector = (startPair.Point1 - startPair.Point0).Normalize();

                // When the longest length is under twice the other one (1.0 and 0.8: 0.2 < 0.8),
                // the longest edge may not be the axis. Edges are then grouped by whether they run
                // collinear with the current vector, the bigger group wins, and if its first edge
                // does not have the longest length, it becomes the axis. With 10 and 0.5 (9.5 is
                // not under 0.5) the longest edge is kept.
                if (distances[0] - distances[1] < distances[1])
                {
                    var largestGroup = pairList.Select(pp => new { pp, vec = pp.GetVector() })
                        .Select(a => new
                        {
                            a,
                            b = MyGeometry.IsCollinearVectors(a.vec, vector, 0.001)
                        }).GroupBy(a => a.b, a => a.a.pp)
                        .Select(g => new { g, first = g.FirstOrDefault() })
                        .Select(a => new { a, firstDist = a.first.GetDistance(3) })
                        .Select(a => new { a, count = a.a.g.Count() })
                        .OrderByDescending(a => a.count)
                        .Select(a => new { firstDist = a.a.firstDist, key = a.a.a.g.Key, count = a.count, first = a.a.a.first })
                        .FirstOrDefault();

                    if (largestGroup != null && largestGroup.firstDist != distances[0])
                    {
                        startPair = largestGroup.first;
                        vector = (startPair.Point1 - startPair.Point0).Normalize();
                    }
                }

                // The planes pass through both ends of the axis edge with opposite normals, so
                // they cut the shape at its two ends.
                Plane startPlane = new Plane(vector, startPair.Point0);
                Plane endPlane = new Plane(vector.Negate(), startPair.Point1);


                // An edge goes onto a plane only when both its points lie within 0.001 of it;
                // edges crossing from one plane to the other are ignored.
                foreach (PointsPair pp in pairList)
                {

                    XYZ projectionFirst = MyGeometry.PointProjectionOnPlane(startPlane, pp.Point0);
                    XYZ projectionSecond = MyGeometry.PointProjectionOnPlane(startPlane, pp.Point1);

                    XYZ projectionFirst1 = MyGeometry.PointProjectionOnPlane(endPlane, pp.Point0);
                    XYZ projectionSecond1 = MyGeometry.PointProjectionOnPlane(endPlane, pp.Point1);


                    if ((pp.Point0.DistanceTo(projectionFirst) < 0.001) && (pp.Point1.DistanceTo(projectionSecond) < 0.001))
                    {
                        pd.AddItem(0, startPlane, pp.Point0);
                        pd.AddItem(0, startPlane, pp.Point1);
                    }
                    else if ((pp.Point0.DistanceTo(projectionFirst1) < 0.001) && (pp.Point1.DistanceTo(projectionSecond1) < 0.001))
                    {
                        pd.AddItem(1, endPlane, pp.Point0);
                        pd.AddItem(1, endPlane, pp.Point1);
                    }
                }

                // The two middle points from PlaneData become the location points; Dimention0 is
                // the largest distance from the first point on plane 0 to any point on that plane.
                var list = pd.GetMidlePoints();
                XYZ start = pd.Items[0].Points[0];
                var end = pd.Items[0].Points.Select(p => new { item = p, dist = start.DistanceTo(p) })
                    .OrderByDescending(a => a.dist).Select(item => item.item).First();

                result.LocationPoints = new PointsPair(list[0], list[1]);

                result.Dimention0 = start.DistanceTo(end);
                result.Shape = Shape.Round;
                // The category is copied from the element, not from the category argument.
                result.Category = (BuiltInCategory)element.Category.Id.IntegerValue;
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return null;
            }
        }

        /// <summary>
        /// Round variant for four faces, two of them cylindrical. The axis is the first of the
        /// longest straight edges on the cylindrical faces. The cap edges come from the two planar
        /// faces, where each curved edge becomes the pair of its first and last tessellation
        /// points. Without exactly two planar faces the new result is returned with no location,
        /// size or shape assigned.
        /// </summary>
        private static InsertElementData GetShape_Round_Revit(FamilyInstance element, List<Face> faces)
        {
            try
            {
                InsertElementData result = new InsertElementData();
                PlaneData pd = new PlaneData();

                #region FindStart

                PointsPair startPair = null;

                var selFacesForRevitSite = faces
                    .Select(item => new { item, cyl = item as CylindricalFace })
                    .Where(a => a.cyl != null)
                    .Select(a => a.item);
                // GetInsertElementData calls this only after the same count of two, so startPair
                // is set before the planar block uses it.
                if (selFacesForRevitSite.Count() == 2)
                {
                    List<PointsPair> pairList = new List<PointsPair>();

                    foreach (Face face in selFacesForRevitSite)
                    {
                        foreach (EdgeArray eArray in face.EdgeLoops)
                        {
                            foreach (Edge eAngel in eArray)
                            {
                                List<XYZ> points = eAngel.Tessellate().ToList();
                                if (points.Count == 2)
                                {
                                    pairList.Add(new PointsPair(points[0], points[1]));
                                }
                            }
                        }
                    }

                    var distances = pairList.Select(item => new { item, dist = item.GetDistance(3) })
                        .OrderByDescending(a => a.dist)
                        .Select(a => a.dist).Distinct().ToList();

                    var itemList = pairList.Select(item => new { item, dist = item.GetDistance(3) })
                        .Where(a => a.dist == distances[0])
                        .Select(a => a.item).ToList();
                    startPair = itemList[0];
                }

                var selFacesPlanar = faces
                    .Select(item => new { item, pf = item as PlanarFace })
                    .Where(a => a.pf != null)
                    .Select(a => a.item);
                if (selFacesPlanar.Count() == 2)
                {
                    List<PointsPair> pairList = new List<PointsPair>();

                    foreach (Face face in selFacesPlanar)
                    {
                        foreach (EdgeArray eArray in face.EdgeLoops)
                        {
                            foreach (Edge eAngel in eArray)
                            {
                                List<XYZ> points = eAngel.Tessellate().ToList();
                                // Unlike the other paths, only curved edges (more than two points)
                                // are kept here.
                                if (points.Count > 2)
                                {
                                    pairList.Add(new PointsPair(points[0], points[points.Count - 1]));
                                }
                            }
                        }
                    }

                    var vector = (startPair.Point1 - startPair.Point0).Normalize();

                    Plane startPlane = new Plane(vector, startPair.Point0);
                    Plane endPlane = new Plane(vector.Negate(), startPair.Point1);

                    foreach (PointsPair pp in pairList)
                    {
                        XYZ projectionFirst = MyGeometry.PointProjectionOnPlane(startPlane, pp.Point0);
                        XYZ projectionSecond = MyGeometry.PointProjectionOnPlane(startPlane, pp.Point1);

                        XYZ projectionFirst1 = MyGeometry.PointProjectionOnPlane(endPlane, pp.Point0);
                        XYZ projectionSecond1 = MyGeometry.PointProjectionOnPlane(endPlane, pp.Point1);


                        if ((pp.Point0.DistanceTo(projectionFirst) < 0.001) && (pp.Point1.DistanceTo(projectionSecond) < 0.001))
                        {
                            pd.AddItem(0, startPlane, pp.Point0);
                            pd.AddItem(0, startPlane, pp.Point1);
                        }
                        else if ((pp.Point0.DistanceTo(projectionFirst1) < 0.001) && (pp.Point1.DistanceTo(projectionSecond1) < 0.001))
                        {
                            pd.AddItem(1, endPlane, pp.Point0);
                            pd.AddItem(1, endPlane, pp.Point1);
                        }
                    }

                    var list = pd.GetMidlePoints();
                    // The size is the farthest point on plane 0 from its first point, taken as the
                    // diameter.
                    XYZ start = pd.Items[0].Points[0];
                    var end = pd.Items[0].Points.Select(p => new { item = p, dist = start.DistanceTo(p) })
                        .OrderByDescending(a => a.dist).Select(item => item.item).First();

                    result.LocationPoints = new PointsPair(list[0], list[1]);

                    result.Dimention0 = start.DistanceTo(end);
                    result.Shape = Shape.Round;
                    result.Category = (BuiltInCategory)element.Category.Id.IntegerValue;
                }

                #endregion

                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return null;
            }
        }

        /// <summary>
        /// Box path. Returns null unless the straight edges show two or three distinct lengths: one
        /// is taken as the axis and the rest as the section.
        /// </summary>
        private static InsertElementData GetShape_Rectangular(Element element, List<Face> faces)
        {
            try
            {
                // May be null; then the longest edge sets the axis.
                XYZ faceVector = GetEadgeVector(element, faces);

                PlaneData pd = new PlaneData();

                InsertElementData result = new InsertElementData();
                List<PointsPair> pairList = new List<PointsPair>();

                foreach (Face face in faces)
                {
                    foreach (EdgeArray eArray in face.EdgeLoops)
                    {
                        foreach (Edge eAngel in eArray)
                        {
                            List<XYZ> points = eAngel.Tessellate().ToList();
                            if (points.Count == 2)
                            {
                                pairList.Add(new PointsPair(points[0], points[1]));
                            }
                        }
                    }
                }

                var distances = pairList.Select(item => new { item, dist = item.GetDistance(3) })
                    .OrderByDescending(a => a.dist)
                    .Select(a => a.dist).Distinct().ToList();

                double width = 0.0;
                double heigt = 0.0;
                PointsPair start = null;


                if ((distances.Count == 3) || (distances.Count == 2))
                {
                    var itemList = pairList.Select(item => new { item, dist = item.GetDistance(3) })
                    .Where(a => a.dist == distances[0])
                    .Select(a => a.item).ToList();
                    start = itemList[0];


                    var vector = (start.Point1 - start.Point0).Normalize();

                    // With an axis from GetEadgeVector, the first edge collinear with it becomes
                    // the start, and the first distinct length within 0.001 of its length is
                    // removed, so only section lengths remain. The break right after Remove keeps
                    // the foreach from moving on over a changed list, which would throw.
                    if (faceVector != null)
                    {
                        vector = faceVector;

                        var collinearEdges = pairList.Select(pp => new { pp, vec = pp.GetVector() })
                            .Select(a => new
                            {
                                a,
                                dist = a.pp.GetDistance(3)
                            }).Where(a => MyGeometry.IsCollinearVectors(vector, a.a.vec, 0.001)).Select(a => new { dist = a.dist, pairPointResult = a.a.pp }).ToList();

                        start = collinearEdges[0].pairPointResult;
                        vector = (start.Point1 - start.Point0).Normalize();

                        var dist = collinearEdges[0].dist;
                        foreach (var d in distances)
                        {
                            if (Math.Abs(d - dist) < 0.001)
                            {
                                distances.Remove(d);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without that axis, the longest length is dropped. Example: a 10 × 0.4 ×
                        // 0.2 box gives [10, 0.4, 0.2] and then [0.4, 0.2]; a 10 × 0.3 × 0.3 box
                        // gives [10, 0.3] and then [0.3].
                        distances.RemoveAt(0);
                    }

                    Plane startPlane = new Plane(vector, start.Point0);
                    Plane endPlane = new Plane(vector.Negate(), start.Point1);



                    // Width is first read from edges of the first remaining length. Only those edges
                    // feed the cap planes, so the middle points come from section edges.
                    var listItems = pairList.Select(item => new { item, dist = item.GetDistance(3) })
                        .Where(a => a.dist == distances[0])
                        .Select(a => a.item).ToList();
                    // GetDistance(-1) is used for the size itself, while GetDistance(3) only
                    // serves for matching lengths.
                    width = listItems[0].GetDistance(-1);

                    foreach (PointsPair pp in listItems)
                    {
                        XYZ projectionFirst = MyGeometry.PointProjectionOnPlane(startPlane, pp.Point0);
                        XYZ projectionSecond = MyGeometry.PointProjectionOnPlane(startPlane, pp.Point1);

                        XYZ projectionFirst1 = MyGeometry.PointProjectionOnPlane(endPlane, pp.Point0);
                        XYZ projectionSecond1 = MyGeometry.PointProjectionOnPlane(endPlane, pp.Point1);


                        if ((pp.Point0.DistanceTo(projectionFirst) < 0.001) && (pp.Point1.DistanceTo(projectionSecond) < 0.001))
                        {
                            pd.AddItem(0, startPlane, pp.Point0);
                            pd.AddItem(0, startPlane, pp.Point1);
                        }
                        else if ((pp.Point0.DistanceTo(projectionFirst1) < 0.001) && (pp.Point1.DistanceTo(projectionSecond1) < 0.001))
                        {
                            pd.AddItem(1, endPlane, pp.Point0);
                            pd.AddItem(1, endPlane, pp.Point1);
                        }
                    }

                    // The two middle points of the end planes become the location points below.
                    var list = pd.GetMidlePoints();

                    // Two remaining lengths mean a rectangle: a horizontal edge then gives the width
                    // and the other edge (vertical, or sloped in a sloped duct) the height. A riser's
                    // edges are both horizontal, so there the first length stays the width and the
                    // second the height. One remaining length means a square, and height copies width.
                    if (distances.Count == 2)
                    {
                        var itemList1 = pairList.Select(item => new { item, dist = item.GetDistance(3) })
                            .Where(a => a.dist == distances[1])
                            .Select(a => a.item).ToList();
                        heigt = itemList1[0].GetDistance(-1);
                        // Both argument orders are tried and the second call wins where they
                        // overlap. Example: if the width edge is vertical and the height edge
                        // horizontal, the first call sets width from the height edge and height
                        // from the width edge, and the second call only sets height again to the
                        // width edge, so the two sizes end up swapped.
                        GetWidthHeigt(element.Document, ref width, ref heigt, itemList1[0], listItems[0]);
                        GetWidthHeigt(element.Document, ref width, ref heigt, listItems[0], itemList1[0]);
                    }
                    else
                    {
                        // heigt is still 0 here, so a square copies width into height; a width at
                        // or below 0.001 leaves both unchanged.
                        if (width > 0.001)
                        {
                            heigt = width;
                        }
                        else
                        {
                            if (heigt > 0.001)
                            {
                                width = heigt;
                            }
                        }
                    }


                    result.LocationPoints = new PointsPair(list[0], list[1]);
                    result.Dimention0 = width;
                    result.Dimention1 = heigt;

                    result.Shape = Shape.Rectangular;
                    result.Category = (BuiltInCategory)element.Category.Id.IntegerValue;
                    return result;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Gives the axis direction for the rectangular path, or null. With six faces, each planar
        /// face casts a line of unit length from its middle along its normal. It is kept when any
        /// element found by GetElementsByBoundingBoxXYZ(true) is hit within 0.001 of that middle,
        /// and the normal is returned only if all kept faces share it. With four faces the result
        /// is the cross product of a perpendicular face normal and the first face normal: the
        /// direction both walls run along.
        /// </summary>
        private static XYZ GetEadgeVector(Element element, List<Face> faces)
        {
            try
            {
                if (faces.Count == 6)
                {
                    var listElement = element.GetElementsByBoundingBoxXYZ(true);
                    List<PlanarFace> parallelFaceList = new List<PlanarFace>(0);
                    foreach (Face face in faces)
                    {
                        var pf = face as PlanarFace;
                        if (pf != null)
                        {
                            var vec = pf.Normal;
                            var mp = face.GetMiddlePointOfFace();

                            Line line = element.Document.Application.Create.NewLineBound(mp, mp + vec);
                            foreach (Element e in listElement)
                            {
                                var resultIntersection = MyGeometry.FindIntersectionsMethod(line, e);
                                var distances = resultIntersection.Select(p => new { item = p, dist = mp.DistanceTo(p) })
                                    .Where(a => a.dist < 0.001).Select(a => a.item);
                                // A face is added once for each element it touches; repeats do not
                                // change the collinearity test below.
                                if (distances.Count() > 0)
                                {
                                    parallelFaceList.Add(pf);
                                }
                            }
                        }
                    }

                    if (parallelFaceList.Count > 0)
                    {
                        var norm = parallelFaceList[0].Normal;
                        foreach (PlanarFace pf in parallelFaceList)
                        {
                            if (!MyGeometry.IsCollinearVectors(norm, pf.Normal, 0.001))
                            {
                                return null;
                            }
                        }
                        return norm;
                    }
                }
                else if (faces.Count == 4)
                {
                    // Tried only when faces[0] is planar; First throws when no face lies within
                    // 0.001 radians of a right angle to it, and the catch returns null.
                    var face = faces[0] as PlanarFace;
                    if (face != null)
                    {
                        var faceVector = face.Normal;
                        var resultFaces = faces.Select(item => new { item, pff = item as PlanarFace })
                            .Select(a => new { a, norm = (a.pff != null) ? a.pff.Normal : null }).Select(a =>
                                new
                                {
                                    a,
                                    angle = (a.a.pff != null) ? faceVector.AngleTo(a.a.pff.Normal) : 0,
                                }).Where(a => (a.a.norm != null) && (Math.Abs((Math.PI / 2) - a.angle) < 0.001)).Select(a => new
                                {
                                    norm = a.a.norm,
                                    face = a.a.a.item,
                                }).First();



                        return resultFaces.norm.CrossProduct(faceVector);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Converts a size from internal units to the document display system, rounds it and
        /// converts back. Metric rounds to whole millimetres, except for ducts, whose value goes
        /// through DoubleUtilities.RoundOff with 10. Imperial rounds to whole inches. Any other
        /// DisplayUnitSystem returns 0. Example: a metric pipe size of 0.3293 ft is 100.37 mm,
        /// rounded to 100 mm.
        /// </summary>
        private static double RoundDimention(Document document, BuiltInCategory category, double value)
        {
            double result = 0;
            switch (document.DisplayUnitSystem)
            {
                case DisplayUnit.METRIC:
                    {
                        double val = MyUnit.CovertFromAPI(DisplayUnitType.DUT_MILLIMETERS, value);
                        double valR = Math.Round(val, 0);
                        if (category == BuiltInCategory.OST_DuctCurves)
                        {
                            valR = DoubleUtilities.RoundOff(val, 10);
                        }
                        result = MyUnit.CovertToAPI(valR, DisplayUnitType.DUT_MILLIMETERS);
                        break;
                    }
                case DisplayUnit.IMPERIAL:
                    {
                        double val = MyUnit.CovertFromAPI(DisplayUnitType.DUT_DECIMAL_INCHES, value);
                        double valR = Math.Round(val, 0);
                        result = MyUnit.CovertToAPI(valR, DisplayUnitType.DUT_DECIMAL_INCHES);
                        break;
                    }
            }


            return result;
        }

        /// <summary>
        /// A vertical segment sets the height; a horizontal one sets the width, and the other section
        /// edge then sets the height. A sloped segment changes neither value.
        /// </summary>
        private static void GetWidthHeigt(Document document, ref double width, ref double heigt, PointsPair edge, PointsPair other)
        {
            // IsLineVertical returns a TriState and only True counts, so False or an undetermined
            // result falls through to the horizontal check.
            var line = edge.ToLine(document);

            if (line.IsLineVertical() == TriState.True)
            {
                heigt = edge.GetDistance(-1);
            }
            else if (line.IsHorizontal())
            {
                width = edge.GetDistance(-1);
                heigt = other.GetDistance(-1);
            }
        }

        /// <summary>
        /// Uses the midpoint between the two location points of the instance and collects elements
        /// containing that point. Returns true when one of them is an MEPCurve of category bic
        /// whose location-curve midpoint lies within 0.001 of it. A null element, no shape data, no
        /// match or an exception gives false.
        /// </summary>
        public static bool ContainsMepCurve(FamilyInstance element, BuiltInCategory bic)
        {
            try
            {
                if (element == null)
                {
                    return false;
                }

                // Only the location points are needed, so no thickness correction is asked for.
                var insertElementData = GetInsertElementData(element, bic);

                if (insertElementData != null)
                {
                    XYZ middlePoint = MyGeometry.GetMiddlePoint(insertElementData.LocationPoints.Point0, insertElementData.LocationPoints.Point1);
                    FilteredElementCollector fec = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPointContains(element.Document, middlePoint);
                    foreach (Element el in fec)
                    {
                        // Both the type and the category must match; other MEP curves at the point
                        // are skipped.
                        if ((el is MEPCurve) && (el.Category.Id.IntegerValue == (int)bic))
                        {
                            Curve curve = el.GetLocationCurveCurve();
                            XYZ cmp = curve.GetMiddlePointOfCurve();
                            var d = middlePoint.DistanceTo(cmp);
                            if (d < 0.001)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return false;
            }

            return false;
        }
    }
}
