/*
 * Turns Revit room boundaries into DataTables and, for each boundary segment, works out gross and
 * net wall area, height, material and direction. The bool-returning GetRoomsWalls runs the main
 * pass. It first collects doors, windows, generic models, ceilings and, when configured, curtain
 * walls, and samples unhosted openings into a NotHosted table. It then walks the boundary segments
 * of the selected rooms into paired display and calculation rows, and runs SetWallData,
 * CalculateArea, CalculateHeigth, the copy to display rows and ConsolidateWallLengthsByVector, in
 * that order. Rows in every table are joined through zaltezaId, an integer counter passed by ref
 * that grows by one for each boundary, floor or ceiling row created. Net area is gross area minus
 * openings taken from HostedObjects, NotHosted and the room-related door, window and generic model
 * rows. A FoundHosted table lets the room pass skip elements already subtracted for a row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

using Ac.Mui;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// All members are static and the class holds no state apart from the sampling step below.
    /// Everything a calculation needs travels in the DataTables and DataSets handed between
    /// methods, together with the zaltezaId counter passed by ref.
    /// </summary>
    public class RoomWalls
    {
        /// <summary>
        /// Spacing, in Revit internal length units (feet), between the sample points
        /// CalculateNotHosted takes along an element's bounding box. It is also how far each sample
        /// is pushed along the facing direction before the room lookup. With the value 3 and a box
        /// 7 tall, a vertical edge is sampled 3 and 6 above its base; the next step, at 9, passes
        /// the top and stops.
        /// </summary>
        private static double NOT_HOSTED_HOLES_CALCULATION_STEP = 3;

        /// <summary>
        /// Flattens every boundary loop of the spatial element into one list, keeping the order in
        /// which the API returns loops and segments, and uses default boundary options. Any
        /// exception is logged and gives null. An element without boundary loops gives an empty
        /// list rather than null, unlike the Room overload at the end of the class.
        /// </summary>
        public static List<Autodesk.Revit.DB.BoundarySegment> GetBoundarySegments(SpatialElement oRoom)
        {
            List<Autodesk.Revit.DB.BoundarySegment> oBoundarySegments;

            try
            {
                oBoundarySegments = new List<Autodesk.Revit.DB.BoundarySegment>();

                SpatialElementBoundaryOptions oSpatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
                // Each inner list is one boundary loop; only the segments are kept, so the loop
                // boundaries are lost in the flat result.
                IList<IList<Autodesk.Revit.DB.BoundarySegment>> oIList = oRoom.GetBoundarySegments(oSpatialElementBoundaryOptions);

                foreach (IList<Autodesk.Revit.DB.BoundarySegment> oIList1 in oIList)
                {
                    foreach (Autodesk.Revit.DB.BoundarySegment oBoundarySegment in oIList1)
                    {
                        oBoundarySegments.Add(oBoundarySegment);
                    }
                }
                return oBoundarySegments;
            }
            catch (Exception er)
            {
                // The exception only goes to the debug log; execution falls through to the null
                // return, so null is the only sign of failure the caller gets.
                Utilities.DebugUtilities.WriteLine(" aaaa  ", er);
            }

            return null;
        }

        /// <summary>
        /// Same traversal as GetBoundarySegments, but each loop is copied into its own
        /// BoundarySegmentArray inside a BoundarySegmentArrayArray, so the loop structure is kept.
        /// Both GetBoundaryCurves overloads read this result. When it is null, their foreach throws
        /// and their catch turns that into a null return.
        /// </summary>
        public static Autodesk.Revit.DB.BoundarySegmentArrayArray GetBoundarySegmentArrayArray(SpatialElement oRoom)
        {
            Autodesk.Revit.DB.BoundarySegmentArrayArray oResult;

            try
            {

                oResult = new Autodesk.Revit.DB.BoundarySegmentArrayArray();

                SpatialElementBoundaryOptions oSpatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
                IList<IList<Autodesk.Revit.DB.BoundarySegment>> oIList = oRoom.GetBoundarySegments(oSpatialElementBoundaryOptions);
                foreach (IList<Autodesk.Revit.DB.BoundarySegment> oIList1 in oIList)
                {
                    Autodesk.Revit.DB.BoundarySegmentArray oBoundarySegmentArray = new Autodesk.Revit.DB.BoundarySegmentArray();
                    foreach (Autodesk.Revit.DB.BoundarySegment oBoundarySegment in oIList1)
                    {
                        oBoundarySegmentArray.Append(oBoundarySegment);
                    }
                    // The loop array is appended only after all its segments are in, so the outer
                    // array has one entry per loop in API order.
                    oResult.Append(oBoundarySegmentArray);
                }

                return oResult;
            }
            catch (Exception er)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", er);
            }

            return null;
        }

        /// <summary>
        /// Returns the curves of the room's boundary segments that belong to the given wall, in
        /// boundary order. A wall split by other elements, or met in several loops, therefore
        /// yields several curves. Null is returned both when no segment matches and when anything
        /// throws, because the catch swallows the error. GetBoundaryLineFull relies on that null to
        /// mean there is no usable boundary.
        /// </summary>
        public static List<Curve> GetBoundaryCurves(SpatialElement room, Wall wall)
        {
            List<Curve> oResult;

            oResult = new List<Curve>();

            try
            {
                Autodesk.Revit.DB.BoundarySegmentArrayArray oBoundarySegmentArrayArray = GetBoundarySegmentArrayArray(room);

                foreach (Autodesk.Revit.DB.BoundarySegmentArray loop in oBoundarySegmentArrayArray)
	            {
                    foreach (Autodesk.Revit.DB.BoundarySegment edge in loop) 
	                {
                        // Segments with no element, or bounded by anything other than a Wall, are
                        // never matched.
                        if (edge.Element != null && edge.Element is Wall)
                        {   // element stened
                            Wall oWall = edge.Element as Wall;
                            // Walls are matched by UniqueId rather than by object reference, so a
                            // Wall obtained elsewhere still matches the element the boundary
                            // segment reports.
                            if (oWall != null && oWall.UniqueId == wall.UniqueId)
                            {
                                // A segment without a curve is skipped instead of adding a null
                                // entry to the result.
                                if(edge.Curve != null)
                                {
                                    oResult.Add(edge.Curve);
                                }
                            }
                        }
	                }
	            }

                // An empty result becomes null, so callers only have to test for null.
                if (oResult.Count > 0)
                    return oResult;
            }
            catch (Exception er)
            {
            }
            return null;
        }

        /// <summary>
        /// Finds the boundary curve closest to a point. Every curve from GetBoundaryCurves(room) is
        /// paired with the point's projection from MyGeometry.GetPointProjected. The pairs are
        /// ordered by the distance from the point to that projection, and the first is taken.
        /// OrderBy is stable, so on equal distances the curve met first in boundary order wins. For
        /// example, with distances 1.0 to curve A and 2.5 to curve B, A is returned.
        /// </summary>
        public static Curve GetBoundaryCurveAtPointNearest(SpatialElement room, XYZ point)
        {
            try
            {
                List<Curve> curves = GetBoundaryCurves(room);
                var q = curves
                    .Select(item => new { edg = item, pp = MyGeometry.GetPointProjected(item, point) })
                    .Select(a => new { a.pp, a.edg, dist = point.DistanceTo(a.pp) })
                    .OrderBy(a => a.dist)
                    .Select(a => new { item = a.edg, dist = a.dist });


                // When GetBoundaryCurves returns null, the Select call above throws and the catch
                // logs it and returns null. A non-null list is never empty, because that method
                // gives null instead, so FirstOrDefault always finds a pair.
                return q.FirstOrDefault().item;
            }
            catch (Exception er)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", er);
            }

            return null;
        }

        /// <summary>
        /// Collects the curves of all boundary segments that have both an element and a curve,
        /// whatever the element's type, in loop order. Segments with no bounding element are left
        /// out. Returns null when nothing is collected or when the empty catch swallows an
        /// exception.
        /// </summary>
        public static List<Curve> GetBoundaryCurves(SpatialElement room)
        {
            List<Curve> oResult;

            oResult = new List<Curve>();

            try
            {
                Autodesk.Revit.DB.BoundarySegmentArrayArray oBoundarySegmentArrayArray = GetBoundarySegmentArrayArray(room);

                foreach (Autodesk.Revit.DB.BoundarySegmentArray loop in oBoundarySegmentArrayArray)
                {
                    foreach (Autodesk.Revit.DB.BoundarySegment edge in loop)
                    {
                        if (edge.Element != null && edge.Curve != null)
                        {   // element stened
                            oResult.Add(edge.Curve);
                        }
                    }
                }

                if (oResult.Count > 0)
                    return oResult;
            }
            catch (Exception er)
            {
            }
            return null;
        }

        /// <summary>
        /// Metoda odpowiedzialna za obliczenie odległości od linii pomieszczenia obiektów hostowanych
        /// </summary>
        /// <param name="commandData">Revit commandData</param>
        /// <param name="dtHostedObjects">DataTable w którym zaptywane są dane dotyczace hostowanych obiektow</param>
        /// <param name="dtFamilyInstances">DataTable w którym sa dane przechowane na temat obiektow hostowanych w oDataTable</param>
        /// <param name="oLine">linia boundary pomieszczenia</param>
        /// <param name="oWall">sciana</param>
        /// <param name="oRoom">pomieszczenie</param>
        /// <param name="zaltezaId">identyfikator wiersza</param>
        public static void SetDistance2HostedObject(ExternalCommandData commandData, DataTable dtHostedObjects,
            DataTable dtFamilyInstances, Line oLine, Wall oWall, SpatialElement oRoom, int zaltezaId)
        {

            // Adds one HostedObjects row for each instance in dtFamilyInstances whose HostId
            // equals the wall's id. The row records the instance's distance to the boundary line
            // and whether it counts as an opening of this segment. Rows carry the segment's
            // zaltezaId, which CalculateArea later filters on together with Qualified = true. The
            // DefaultView of dtFamilyInstances is left filtered to this wall; GetRoomsWalls clears
            // the door view afterwards.
            DataView dvHostObjcects = dtFamilyInstances.DefaultView;
            dvHostObjcects.RowFilter = "HostId=" + oWall.Id.IntegerValue.ToString();
            foreach (DataRowView drv in dvHostObjcects)
            {
                // The casts unbox the stored coordinates, so all three location columns must hold
                // doubles; a DBNull value throws InvalidCastException here and nothing in this
                // method catches it. GetFamilyInstances fills them from the LocationPoint or, for
                // an instance without a location, from its bounding box minimum.
                XYZ point = commandData.Application.Application.Create.NewXYZ(
                    (double)drv.Row["LocationPointX"],
                    (double)drv.Row["LocationPointY"],
                    (double)drv.Row["LocationPointZ"]
                    );
                // Line.Distance gives the shortest distance from the point to the bound line, in
                // internal feet.
                double distance = oLine.Distance(point);

                // The new row takes its Type from the source table's name, so Doors, Windows and
                // GenericModels rows stay distinguishable in one HostedObjects table.
                DataRow dataRow = dtHostedObjects.NewRow();
                dataRow["Type"] = dtFamilyInstances.TableName;
                dataRow["zaltezaId"] = zaltezaId;
                dataRow["HostId"] = oWall.Id.IntegerValue;
                // The wall element itself is stored alongside its id so later code can read its
                // geometry without a document lookup.
                dataRow["HostElement"] = oWall;
                dataRow["HostedId"] = drv.Row["Id"];
                dataRow["HostedElement"] = drv.Row["ElementObject"];

                // Qualified is only ever set to true. An instance that fails both tests keeps
                // DBNull, which the filter Qualified = true in CalculateArea also excludes.
                // Example: with a wall width of 0.8 and a distance of 0.35, the row qualifies at
                // once.
                if (oWall.Width > distance)
                    dataRow["Qualified"] = true;
                else
                {
                    // Second test for openings raised above the boundary. If the point lies
                    // between the line's start height and that height plus the room's unbounded
                    // height minus 0.01, it is lowered to the line's height and measured again.
                    // Example: line at Z 0, unbounded height 9, window point (x, 0.3, 4), 3D
                    // distance about 4.01 against a width of 0.8. Z 4 lies within 0 to 8.99, the
                    // lowered point is 0.3 away, so the row qualifies.
                    if (point.Z >= MyGeometry.GetEndPoint(oLine, 0).Z && point.Z <= MyGeometry.GetEndPoint(oLine, 0).Z + SpatialElementUtilitiesExt.GetUnboundedHeight(oRoom) - 0.01)
                    {
                        // Lowering keeps X and Y and only replaces Z, so the second distance is
                        // purely horizontal.
                        XYZ point2 = commandData.Application.Application.Create.NewXYZ(point.X, point.Y, MyGeometry.GetEndPoint(oLine, 0).Z);
                        distance = oLine.Distance(point2);
                        if (oWall.Width > distance)
                        {
                            dataRow["Qualified"] = true;
                            // The projected point is stored only when the schema has the three
                            // QualifiedX, QualifiedY and QualifiedZ columns, which
                            // GetHostedObjectsDTStructure creates; the Arc overload never stores
                            // it.
                            if (dtHostedObjects.Columns.Contains("QualifiedX") && dtHostedObjects.Columns.Contains("QualifiedY") && dtHostedObjects.Columns.Contains("QualifiedZ"))
                            {
                                // Project on the bound line returns the point of the segment
                                // nearest to the original, unlowered point, so QualifiedZ comes
                                // from the line, not from the instance.
                                IntersectionResult projectedIntersection = oLine.Project(point);
                                if (projectedIntersection != null)
                                {
                                    XYZ projectedIntersectionPoint = projectedIntersection.XYZPoint;
                                    dataRow["QualifiedX"] = projectedIntersectionPoint.X;
                                    dataRow["QualifiedY"] = projectedIntersectionPoint.Y;
                                    dataRow["QualifiedZ"] = projectedIntersectionPoint.Z;
                                }
                            }
                        }
                    }
                }
                // Distance2Host holds the last distance computed, which is the horizontal one
                // whenever the second test ran; CalculateArea sorts the HostedObjects view by this
                // value.
                dataRow["Distance2Host"] = distance;

                dtHostedObjects.Rows.Add(dataRow);

            }

        }

        /// <summary>
        /// The row filter of the wall rows whose ends point (LineStart or LineEnd) coincides with
        /// the row's rowEnds point within 0.001 on each axis. The row's numbers are written in the
        /// invariant culture, as the filter syntax needs.
        /// </summary>
        private static string GetCoincidentPointFilter(string ends, DataRow row, string rowEnds)
        {
            // Starting from WallId is not null restricts matches to rows already tied to a wall,
            // model curve or other element, so a gap row can never match another gap row. For a
            // row whose LineStartX is 1.5, each axis adds a clause such as (LineEndX - 1.5) >
            // (-0.001) AND (LineEndX - 1.5) < (0.001).
            string filter = "WallId is not null";
            foreach (string axis in new[] { "X", "Y", "Z" })
            {
                // A DBNull coordinate converts to an empty string. That leaves an incomplete
                // expression, which the DataView constructor in the callers rejects with an
                // exception, so rows passed here need all three coordinates.
                string value = Convert.ToString(row[rowEnds + axis], CultureInfo.InvariantCulture);
                filter += " AND (" + ends + axis + " - " + value + ") > (-0.001) "
                    + " AND (" + ends + axis + " - " + value + ") < (0.001) ";
            }
            return filter;
        }

        /// <summary>
        /// Metoda ustawia parametry ścian do których należą boundary 
        /// </summary>
        /// <param name="app">Referencja do UIAplication</param>
        /// <param name="dtRoomsWalls">DataTable w którym zaptywane są dane dotyczace boundary</param>
        /// <param name="dtDisplyData">DataTable dla którego w kolumnie WallId nie ustawiono ID ściany</param>
        public static void SetWallData(UIApplication app, DataTable dtRoomsWalls, DataTable dtDisplyData)
        {
            // Gives each gap row, one whose WallId is null, the wall of an adjacent segment. It
            // then removes rows that still have no wall and fills Material and MaterialId. The
            // order matters: materials are looked up only once every surviving row has a
            // WallElement, and the two copy steps at the end reuse the side-based results of the
            // loop before them. dtDisplyData is the RoomCurves table, whose rows share zaltezaId
            // with dtRoomsWalls.
            DataView oDataView = new DataView(dtRoomsWalls, "WallId is null", "", DataViewRowState.CurrentRows);

            // Enumerating a DataView walks a copy of its rows taken when the loop starts, so rows
            // that get a WallId during the loop and leave the filter are still visited.
            foreach (DataRowView drv in oDataView)
            {
                DataRow rDataRow = drv.Row;

                // At most two lookups are made: first a row whose end meets this row's start,
                // then, with shift set, one whose start meets this row's end.
                bool shift = false;
                bool wallFound = false;

                string sDataView = GetCoincidentPointFilter("LineEnd", rDataRow, "LineStart");

                DataView dv = null;

                while (true)
                {
                    dv = new DataView(dtRoomsWalls, sDataView, "", DataViewRowState.CurrentRows);

                    // No match, or more than one, ends the search for this row. The row then keeps
                    // its null WallId and is deleted below.
                    if (dv.Count != 1)
                        break;

                    // A single match that is not a Wall, such as a model curve row, does not
                    // count. The loop retries once from the other end and gives up after that.
                    if (dv[0]["WallElement"] is Wall)
                    {
                        wallFound = true;
                        break;
                    }

                    if (shift)
                        break;

                    sDataView = GetCoincidentPointFilter("LineStart", rDataRow, "LineEnd");

                    shift = true;
                }

                if (!wallFound)
                    continue;

                // Check4Gap compares the walls of the previous and next rows by zaltezaId, not the
                // coincident row found above. Example: ids 4, 5 and 6 of one room, where 4 and 6
                // both carry wall 100. Gap row 5 passes and copies wall, height and room from the
                // matched row. If 4 and 6 belong to different walls, row 5 stays unassigned.
                if (Check4Gap(dtRoomsWalls, (int)rDataRow["zaltezaId"]))
                {
                    rDataRow["WallId"] = dv[0]["WallId"];
                    rDataRow["WallElement"] = dv[0]["WallElement"];
                    rDataRow["WallHeight"] = dv[0]["WallHeight"];
                    rDataRow["RoomId"] = dv[0]["RoomId"];
                    rDataRow["RoomElement"] = dv[0]["RoomElement"];

                    // The display row is found by the same zaltezaId and updated only when exactly
                    // one exists; only its WallId is written.
                    DataView dv2 = new DataView(dtDisplyData, "zaltezaId=" + rDataRow["zaltezaId"], "", DataViewRowState.CurrentRows);
                    if (dv2.Count == 1)
                    {
                        dv2[0]["WallId"] = rDataRow["WallId"];
                    }
                }

            }

            // oznacz do usuniecia wszystkie linki nie przypisane do sciany
            // kolumna był wykorzystana przy wyszukiwaniu sciany obok
            DataView dv3 = new DataView(dtDisplyData, "WallId is NULL", "", DataViewRowState.CurrentRows);
            // Deleting while looping works because the loop walks a copy of the view's rows.
            // Display rows and calculation rows without a wall are removed in two separate passes,
            // one per table.
            foreach (DataRowView drv in dv3)
            {
                drv.Delete();
            }

            DataView dv4 = new DataView(dtRoomsWalls, "WallId is NULL", "", DataViewRowState.CurrentRows);
            foreach (DataRowView drv in dv4)
            {
                drv.Delete();
            }

            // AcceptChanges turns the deletions into real removals. Without it, the deleted rows
            // would stay in Rows, and reading their fields in the loops below would throw.
            dtDisplyData.AcceptChanges();
            dtRoomsWalls.AcceptChanges();

            // Clears any row filter left on the default view of the calculation table.
            dtRoomsWalls.DefaultView.RowFilter = "";

            // Chooses the interior or exterior material of each wall row by testing which side of
            // the wall the room lies on. Rows of other elements, such as floors and model curves,
            // fail the Wall test, and an exception only skips its own row.
            foreach (DataRow dr in dtRoomsWalls.Rows)
            {
                try
                {
                    Element oElement = dr["WallElement"] as Element;
                    if (oElement is Wall)
                    {
                        Wall oWall = dr["WallElement"] as Wall;
                        if (oWall != null)
                        {
                            if (oWall.Orientation != null)
                            {
                                XYZ orient = oWall.Orientation;
                                XYZ orientNew = orient.Normalize();

                                SpatialElement oSpatialElement = dr["RoomElement"] as SpatialElement;

                                XYZ p1 = new XYZ((double)dr["LineStartX"], (double)dr["LineStartY"], (double)dr["LineStartZ"]);
                                XYZ p2 = new XYZ((double)dr["LineEndX"], (double)dr["LineEndY"], (double)dr["LineEndZ"]);

                                // Unit direction of the boundary segment from start to end, used
                                // only for the angle test below.
                                XYZ vect = (p2 - p1).Normalize();

                                XYZ basePoint = (p1 + p2) / 2;

                                // proba ustalenia kąta między wektorami
                                double angle = vect.AngleTo(orient);


                                // A segment parallel or antiparallel to the wall's Orientation,
                                // within 0.001 radians, would make the offset below run along the
                                // segment instead of across the wall. Such a row is skipped here
                                // and left to the copy step further down.
                                if (Math.Abs(Math.PI - angle) < 0.001 | Math.Abs(angle) < 0.001)
                                { // ustalono wstępnie, ze wektory sa wspołliniowe
                                    continue;
                                }

                                // Point half a wall width from the segment midpoint, against
                                // Orientation. Example: midpoint (5, 0, 0), Orientation (0, 1, 0)
                                // and width 0.6 give (5, -0.3, 0). If the room contains that
                                // point, the interior material is taken; otherwise the exterior
                                // one.
                                XYZ pp1 = basePoint + orientNew * oWall.Width / 2 * -1;
                                int mId = 0;
                                string sMat = "";


                                if (SpatialElementUtilitiesExt.IsPointInSpatialElement(oSpatialElement, pp1))
                                {

                                    // oWall and mId are passed by ref. MaterialId is written from
                                    // mId only when the table has that column; GetWallsDTStructure
                                    // does not create it, so a caller that wants it adds it first.
                                    sMat = WallMaterials.GetWallInteriorMaterial(ref oWall, ref mId);
                                    dr["Material"] = sMat;

                                    if (dtRoomsWalls.Columns.Contains("MaterialId"))
                                    {
                                        dr["MaterialId"] = mId;
                                    }
                                }
                                else
                                {
                                    sMat = WallMaterials.GetWallExteriorMaterial(ref oWall, ref mId);
                                    dr["Material"] = sMat;

                                    if (dtRoomsWalls.Columns.Contains("MaterialId"))
                                    {
                                        dr["MaterialId"] = mId;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception er)
                {
                }
            }

            // pozostale materialy wypelniam na podstawie materialow ladajacych w WallId
            DataView dv5 = new DataView(dtRoomsWalls, "Material is NULL", "zaltezaId", DataViewRowState.CurrentRows);
            // Rows still without a material, for example skipped parallel segments, copy the
            // material of the lowest-zaltezaId row of the same wall that has one. Each lookup's
            // exception is swallowed, so a failed copy leaves the material empty.
            foreach (DataRowView drv in dv5)
            {
                try
                {
                    DataView dv6 = new DataView(dtRoomsWalls, "WallId=" + drv["WallId"].ToString() + " AND Material is Not NULL",
                        "zaltezaId", DataViewRowState.CurrentRows);
                    if (dv6.Count > 0)
                    {
                        drv["Material"] = dv6[0]["Material"];
                        if (dtRoomsWalls.Columns.Contains("MaterialId"))
                        {
                            drv["MaterialId"] = dv6[0]["MaterialId"];
                        }
                    }
                }
                catch (Exception er)
                {
                }
            }


            // ustalam materiały dla sciany na postawie innych wpisów dla tej samej sciany
            // dodatkowo ustalam identyfikatory tych materiałów

            // dodano 2016/07/28
            if (dtRoomsWalls.Columns.Contains("MaterialId"))
            {
                // MaterialId is copied from a row of the same wall with the same material name.
                // The name goes into a quoted filter literal with single quotes doubled, so names
                // containing a quote still parse.
                DataView dv7 = new DataView(dtRoomsWalls, "MaterialId is NULL", "zaltezaId", DataViewRowState.CurrentRows);
                foreach (DataRowView drv in dv7)
                {
                    try
                    {
                        DataView dv8 = new DataView(dtRoomsWalls, "WallId=" + drv["WallId"].ToString() + " AND Material='" + drv["Material"].ToString().Replace("'", "''") + "' AND MaterialId is Not NULL",
                            "zaltezaId", DataViewRowState.CurrentRows);
                        if (dv8.Count > 0)
                        {
                            drv["MaterialId"] = dv8[0]["MaterialId"];
                        }
                    }
                    catch (Exception er)
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Records the first check point that found each room, keyed by room id; a null element,
        /// meaning no room at the point, is stored under the key -1. Later points for a key already
        /// present are ignored, so the dictionary's size is the number of distinct results, outside
        /// included. The -1 entry holds a null room, which AddFoundElementDataRow skips. It still
        /// raises rooms.Count, so one room plus outside counts as more than one result.
        /// </summary>
        private static void AddElement(ref Dictionary<int, ZaltezaCheckPointRoom> rd,
            Element oElement, XYZ checkPoint)
        {

            try
            {
                // The -1 entry keeps the first outside check point, just as room entries keep
                // their first point.
                if (oElement == null)
                {
                    if (!rd.ContainsKey(-1))
                    {
                        rd.Add(-1, new ZaltezaCheckPointRoom(checkPoint, oElement as SpatialElement));
                    }

                }
                else if (!rd.ContainsKey(oElement.Id.IntegerValue))
                {
                    rd.Add(oElement.Id.IntegerValue, new ZaltezaCheckPointRoom(checkPoint, oElement as SpatialElement));
                }
            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Samples points around an element's bounding box, each shifted by the step along orient,
        /// and collects the distinct rooms hit. The min and max corners are always tested. If they
        /// already disagree, or the element is a Wall, more points are sampled at the step spacing:
        /// along the two vertical edges through those corners and along vertical lines over the
        /// plan diagonal. The caller treats more than one key as the element sitting between
        /// spaces.
        /// </summary>
        private static Dictionary<int, ZaltezaCheckPointRoom> CalculateNotHosted(ExternalCommandData commandData, Element oElement, BoundingBoxXYZ bb, XYZ orient)
        {
            Dictionary<int, ZaltezaCheckPointRoom> rooms = new Dictionary<int, ZaltezaCheckPointRoom>();

            // Example: bb.Min (0, 0, 0), orient (0, 1, 0) and step 3 give the check point (0, 3,
            // 0). The room lookup uses the element's creation phase.
            XYZ checkPoint = bb.Min + (orient * NOT_HOSTED_HOLES_CALCULATION_STEP);
            // dodaję pokoju dla punktu MIN z uwzglednieniem przesuniecia z Orientation
            SpatialElement oSpatialElement = ElementInfoCS.GetSpatialElementAtPoint(commandData.Application.ActiveUIDocument.Document, oElement.PhaseCreated,
                checkPoint, false);
            // The result goes through AddElement, so a repeat of a room already found changes
            // nothing.
            AddElement(ref rooms, oSpatialElement, checkPoint);


            checkPoint = bb.Max + (orient * NOT_HOSTED_HOLES_CALCULATION_STEP);
            // dodaję pokoju dla punktu MAX z uwzglednieniem przesuniecia z Orientation
            oSpatialElement = ElementInfoCS.GetSpatialElementAtPoint(commandData.Application.ActiveUIDocument.Document, oElement.PhaseCreated,
                checkPoint, false);
            AddElement(ref rooms, oSpatialElement, checkPoint);

            // The single | evaluates both operands. Walls are always sampled further; other
            // elements only when the two corners already fall in different rooms or one falls
            // outside.
            if (rooms.Count > 1 | oElement is Wall)
            {
                // szukam nachodzenia się na obszary na prostej miedzy punktami
                // rownolegle do osi Z - elementy pionowe sciany podnoszone obiekty itd

                XYZ point0 = bb.Min;
                XYZ point1 = new XYZ(bb.Min.X, bb.Min.Y, bb.Max.Z);
                XYZ vect = point1 - point0;
                XYZ vectNorm = vect.Normalize();

                // Walks up the min-corner edge starting one step above the base, since the corner
                // itself was tested above. The bound of 99999 only caps the loop; the break on
                // passing the top ends it. Example: height 7 and step 3 test Z 3 and 6, then Z 9
                // breaks.
                for (int ii = 1; ii <= 99999; ii++)
                {
                    // An exception at one sample is swallowed, so the remaining samples still run.
                    try
                    {
                        XYZ po = point0 + (vectNorm * NOT_HOSTED_HOLES_CALCULATION_STEP * ii);
                        if (po.Z > point1.Z)
                            break;

                        // Like the corners, each edge sample is pushed one step along orient
                        // before the room lookup.
                        checkPoint = po + (orient * NOT_HOSTED_HOLES_CALCULATION_STEP);
                        oSpatialElement = ElementInfoCS.GetSpatialElementAtPoint(commandData.Application.ActiveUIDocument.Document, oElement.PhaseCreated,
                            checkPoint, false);
                        AddElement(ref rooms, oSpatialElement, checkPoint);

                    }
                    catch (Exception er)
                    {
                    }
                }

                // Same walk along the vertical edge under the max corner. A sample landing exactly
                // on bb.Max repeats that corner, and AddElement ignores the repeat.
                point0 = new XYZ(bb.Max.X, bb.Max.Y, bb.Min.Z);
                point1 = bb.Max;
                vect = point1 - point0;
                vectNorm = vect.Normalize();

                for (int i2 = 1; i2 <= 99999; i2++)
                {
                    try
                    {
                        XYZ po = point0 + (vectNorm * NOT_HOSTED_HOLES_CALCULATION_STEP * i2);
                        if (po.Z > point1.Z)
                            break;

                        checkPoint = po + (orient * NOT_HOSTED_HOLES_CALCULATION_STEP);
                        oSpatialElement = ElementInfoCS.GetSpatialElementAtPoint(commandData.Application.ActiveUIDocument.Document, oElement.PhaseCreated,
                            checkPoint, false);
                        AddElement(ref rooms, oSpatialElement, checkPoint);

                    }
                    catch (Exception er)
                    {
                    }
                }

                // pozostałe wektory 
                XYZ diagonalStart = bb.Min;
                XYZ diagonalEnd = new XYZ(bb.Max.X, bb.Max.Y, bb.Min.Z); // przekatna w rzucie nad bryła 
                // Plan length of the diagonal at the box's base height, from the min corner to the
                // max corner's X and Y.
                Double diagonal = diagonalStart.DistanceTo(diagonalEnd);
                // Diagonal samples are taken only when the diagonal is longer than one step.
                // Example: a 6 by 8 plan gives a diagonal of 10; with step 3, vertical lines start
                // 3, 6 and 9 along it, and 12 breaks.
                if (diagonal > NOT_HOSTED_HOLES_CALCULATION_STEP)
                {
                    XYZ point0Up = new XYZ(bb.Min.X, bb.Min.Y, bb.Max.Z);

                    // Unit direction along the diagonal, shared by the bottom line and the top
                    // line through point0Up.
                    XYZ vectNormDiagonal = (diagonalEnd - diagonalStart).Normalize();

                    for (int i3 = 1; i3 <= 99999; i3++)
                    {
                        try
                        {
                            if (NOT_HOSTED_HOLES_CALCULATION_STEP * i3 > diagonal)
                                break; // podzial wykonany dla calego zakresu

                            point0 = diagonalStart + (vectNormDiagonal * NOT_HOSTED_HOLES_CALCULATION_STEP * i3);
                            // point1 is the top of the vertical line above point0, reached by
                            // moving the same distance along the diagonal from the top corner.
                            point1 = point0Up + (vectNormDiagonal * NOT_HOSTED_HOLES_CALCULATION_STEP * i3);

                            vect = point1 - point0;
                            vectNorm = vect.Normalize();

                            // Each vertical line is sampled like the corner edges, starting one
                            // step above its foot; the foot itself is not tested.
                            for (int i4 = 1; i4 <= 99999; i4++)
                            {
                                try
                                {
                                    XYZ po = point0 + (vectNorm * NOT_HOSTED_HOLES_CALCULATION_STEP * i4);
                                    if (po.Z > point1.Z)
                                        break;

                                    checkPoint = po + (orient * NOT_HOSTED_HOLES_CALCULATION_STEP);
                                    oSpatialElement = ElementInfoCS.GetSpatialElementAtPoint(commandData.Application.ActiveUIDocument.Document, oElement.PhaseCreated,
                                        checkPoint, false);
                                    AddElement(ref rooms, oSpatialElement, checkPoint);

                                }
                                catch (Exception er)
                                {
                                }
                            }

                        }
                        catch (Exception er)
                        {
                        }
                    }
                }
            }

            // The dictionary may hold the -1 key for samples outside every room; callers compare
            // only its count.
            return rooms;
        }

        /// <summary>
        /// Merges the room's boundary curves for one wall into a single Line from the first curve's
        /// start to the last curve's end. Every curve must be a Line, and each must start within
        /// 0.0001 of where the previous one ended; one non-line curve or any gap gives null. Only
        /// that endpoint chaining is checked, in the order GetBoundaryCurves returns. Example:
        /// (0,0)-(2,0) followed by (2,0)-(5,0) gives (0,0)-(5,0).
        /// </summary>
        public static Line GetBoundaryLineFull(SpatialElement room, Wall wall)
        {
            try
            {
                // uzyskuj wszystkie linki charakteryzujace obszar, ktore nalezej do sciany 
                List<Curve> curves = GetBoundaryCurves(room, wall);
                // Null from GetBoundaryCurves, meaning no matching segment or an error, falls
                // through to the final null.
                if (curves != null)
                {
                    // A single curve is returned as it is when it is a Line, with no merging.
                    if (curves.Count == 1)
                    {
                        if (curves[0] is Line)
                            return curves[0] as Line;
                        else
                            return null;
                    }
                    else if (curves.Count > 1)
                    {
                        if (curves[0] is Line)
                        {
                            Line oLine = (Line)curves[0];
                            XYZ point1 = MyGeometry.GetEndPoint(oLine, 0);
                            XYZ point2 = null;
                            for(int iC =1;iC <= curves.Count-1; iC++)
                            {
                                if (curves[iC] is Line)
                                {
                                    Line oLineT = (Line)curves[iC];
                                    // Compares the start of the next curve with the end of the
                                    // last accepted one. oLine then moves on to a copy of that
                                    // curve, so the next comparison uses its end.
                                    Double d = MyGeometry.GetEndPoint(oLineT, 0).DistanceTo(MyGeometry.GetEndPoint(oLine, 1));
                                    if (Math.Abs(d) < 0.0001)
                                    {
                                        point2 = MyGeometry.GetEndPoint(oLineT, 1);
                                        oLine = (Line)oLineT.Clone();
                                        continue;
                                    }
                                    // A gap larger than 0.0001 between consecutive lines gives
                                    // null rather than a line that skips it.
                                    return null;
                                }
                                return null;
                            }
                            // point2 is set once a second curve has been chained, so with two or
                            // more lines it ends up as the end of the last one.
                            if(point2!=null)
                            {
                                // NewLineBound creates a free geometric line; nothing is added to
                                // the document.
                                return room.Document.Application.Create.NewLineBound(point1, point2);
                            }
                            return null;

                        }
                        return null;
                    }
                }
            }
            catch (Exception er)
            {
                return null;
            }
            return null;
        }

        /// <summary>  
        /// Zwraca dane pomieszczeń z listy wraz z informacjami o ścianach do których należą boundaries danego przegrody
        /// </summary>
        /// <param name="commandData">Obiekt klasy ExternalCommandData biblioteki Revit api</param>
        /// <param name="roomList">Lista aktywnych w dokumencie elementow room/Namespace:Autodesk.Revit DLL:RevitAPI.dll</param>
        /// <returns></returns>
        public static DataSet GetRoomsWalls(ExternalCommandData commandData, ref List<Room> roomList)
        {
            // Builds a Calculation DataSet for the given rooms with one Walls row per boundary
            // segment, storing the bounding element's id whatever its type. Returns null if the
            // user declines to continue. First the project's room area boundary location is
            // checked. When it is not the wall centre, a Yes/No box asks whether to go on, and Yes
            // proceeds with the boundaries as they are. Only SetWallData(app, table) runs
            // afterwards, so the result has directions in Vector but no areas or materials.
            if (commandData.Application.ActiveUIDocument.Document.Settings.VolumeCalculationSetting.VolumeCalculationOptions.RoomAreaBoundaryLocation != BoundaryLocationType.Center)
            {
                // we need the room boundaries to be at the center of the walls to do a correct calculation!
                DialogResult oDialogResult = MessageBox.Show(Localization.GetString("messageRoomAreaComputation"),
                    Localization.GetString("globalCaptionValue"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1);

                if (oDialogResult == DialogResult.No)
                {
                    return null;
                }
            }

            // zaltezaId starts at 1 and grows by one for every row created, across all rooms, so
            // ids are unique in the DataSet and consecutive within a room.
            int zaltezaId = 1;
            DisplayUnitType dispUnitCeiling = DisplayUnitType.DUT_METERS;

            DataSet dsCalculation = new DataSet("Calculation");

            // The Rooms table is added to the DataSet but not filled by this method.
            DataTable oDataTable = new DataTable("Rooms");
            DataTable dtWalls = GetWallsDTStructure();

            DataTable dtDoors = GetDoorsDTStructure();
            // Clone copies the door schema without its rows, so windows and generic models share
            // the door columns under their own table names.
            DataTable dtWindows = dtDoors.Clone();
            dtWindows.TableName = "Windows";
            DataTable dtGenericModels = dtDoors.Clone();
            dtGenericModels.TableName = "GenericModels";

            DataTable dtHostedObjects = GetHostedObjectsDTStructure();

            DataTable dtRoomCeilings = GetRoomCeilingsDTStructure();

            dsCalculation.Tables.Add(oDataTable);
            dsCalculation.Tables.Add(dtWalls);
            dsCalculation.Tables.Add(dtHostedObjects);
            dsCalculation.Tables.Add(dtDoors);
            dsCalculation.Tables.Add(dtWindows);
            dsCalculation.Tables.Add(dtGenericModels);
            dsCalculation.Tables.Add(dtRoomCeilings);

            // These two columns exist only in this overload's Walls table. SetWallData(app, table)
            // reads both, and the calculation-only AddRoomsWallsRowEmptyElement writes
            // BoundarySegmentCurve, so both must be added before any row is created.
            if (!dtWalls.Columns.Contains("BoundarySegmentCurve"))
            {
                dtWalls.Columns.Add("BoundarySegmentCurve", typeof(Autodesk.Revit.DB.Curve));
            }
            if (!dtWalls.Columns.Contains("BoundarySegmentElementTypeName"))
            {
                dtWalls.Columns.Add("BoundarySegmentElementTypeName");
            }     

            foreach (Room oRoom in roomList)
            {
                // get boundary segments for every room 
                Autodesk.Revit.DB.Architecture.BoundarySegmentArrayArray boundsSegment = oRoom.Boundary;
                // A null boundary adds no rows for that room.
                if (boundsSegment != null)
                {
                    // The array is enumerated as plain objects, so anything that is not a
                    // BoundarySegmentArray is ignored.
                    foreach (Object obj in boundsSegment)
                    {
                        if (obj is Autodesk.Revit.DB.Architecture.BoundarySegmentArray)
                        {
                            Autodesk.Revit.DB.Architecture.BoundarySegmentArray oBoundarySegmentArray = obj as Autodesk.Revit.DB.Architecture.BoundarySegmentArray;

                            System.Collections.IEnumerator iter1 = oBoundarySegmentArray.GetEnumerator();
                            while (iter1.MoveNext())
                            {
                                Autodesk.Revit.DB.Architecture.BoundarySegment oBoundarySegment = iter1.Current as Autodesk.Revit.DB.Architecture.BoundarySegment;

                                // Any bounding element, not only walls, becomes a row with its own
                                // id in WallId.
                                if (oBoundarySegment.Element != null)
                                {
                                    DataRow dr = dtWalls.NewRow();

                                    Element oElement = oBoundarySegment.Element;

                                    dr["WallId"] = oElement.Id.IntegerValue;
                                    dr["WallElement"] = oElement;
                                    // Element.ToString gives the full type name, such as
                                    // Autodesk.Revit.DB.Wall; SetWallData(app, table) matches this
                                    // text against Autodesk.Revit.DB.FamilyInstance.
                                    dr["BoundarySegmentElementTypeName"] = oElement.ToString();
                                    dr["zaltezaId"] = zaltezaId;

                                    if (iter1.Current is Autodesk.Revit.DB.Architecture.BoundarySegment)
                                    {
                                        dr["RoomId"] = oRoom.Id.IntegerValue;
                                        dr["RoomElement"] = oRoom;

                                        if (oBoundarySegment.Curve != null)
                                        {
                                            // CurveType stores the curve's type name in the same
                                            // way; SetWallData(app, table) compares it with
                                            // Autodesk.Revit.DB.Line.
                                            dr["CurveType"] = oBoundarySegment.Curve.ToString();
                                            dr["BoundarySegmentCurve"] = oBoundarySegment.Curve;

                                            // Only line segments get endpoint columns here. An arc
                                            // row keeps its length and height but no coordinates,
                                            // so endpoint filters never match it.
                                            if (oBoundarySegment.Curve is Line)
                                            {
                                                Line oLine = oBoundarySegment.Curve as Line;
                                                dr["Length"] = oLine.Length;
                                                dr["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                                                dr["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                                                dr["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                                                dr["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                                                dr["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                                                dr["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                                                dr["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;
                                            }
                                            else if (oBoundarySegment.Curve is Arc)
                                            {
                                                Arc oLine = oBoundarySegment.Curve as Arc;
                                                dr["Length"] = oLine.Length;
                                                dr["RoomUnboundedHeight"] = oRoom.UnboundedHeight;
                                            }
                                        }
                                    }

                                    dtWalls.Rows.Add(dr);

                                    // Incremented only after the row is stored, so the row's id
                                    // and the counter stay in step.
                                    zaltezaId++;

                                }
                                else
                                {
                                    Room oCurrentRoom = oRoom;
                                    // Segments with no element go to the calculation-only
                                    // overload, which also takes a zaltezaId and advances the
                                    // counter.
                                    AddRoomsWallsRowEmptyElement(commandData,
                                        ref dtWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels,
                                        ref oBoundarySegment, ref zaltezaId, ref iter1, ref oCurrentRoom, dispUnitCeiling);
                                }
                            }
                        }
                    }
                }
            }

            // Assigns walls and directions to gap rows; unlike the three-table overload, this
            // deletes nothing and computes no materials.
            SetWallData(commandData.Application, dtWalls);

            // Clears the row filters on these views so whoever reads the DataSet sees every row.
            dtDoors.DefaultView.RowFilter = "";
            dtHostedObjects.DefaultView.RowFilter = "";

            return dsCalculation;
        }

        /// <summary>  
        /// Zwraca listę podstawowych użytecznych danych dla danego pokoju wraz z informacjami o ścianach do których należą boundaries danego przegrody
        /// </summary>
        /// <param name="commandData">Obiekt klasy ExternalCommandData biblioteki Revit api</param>
        /// <param name="dtSelection">Lista aktywnych w dokumencie elementow room/Namespace:Autodesk.Revit DLL:RevitAPI.dll</param>
        /// <returns></returns>
        public static bool GetRoomsWalls(ExternalCommandData commandData, ref DataSet dsDisplyData, ref DataTable dtSelection, 
            WallCalculationMetod oWallCalculationMetod, bool analyseRooms = false, bool consolidateWalls = true,
            DataSet dsCalculation = null, bool checkVolumeCalculationSetting = true)
        {
            // Fills dsDisplyData with a RoomCurves table and computes areas, heights, materials
            // and directions for the rooms in dtSelection. When the check is on and room
            // boundaries are not at the wall centre, it returns false without a message. Each step
            // depends on the ones before it. Family instances, ceilings and curtain walls are
            // collected first, then unhosted openings are sampled into NotHosted. Boundary rows
            // are built next, together with their hosted objects. Only then are walls assigned,
            // areas calculated, display values copied and segments merged.
            if (checkVolumeCalculationSetting)
            {
                if (commandData.Application.ActiveUIDocument.Document.Settings.VolumeCalculationSetting.VolumeCalculationOptions.RoomAreaBoundaryLocation != BoundaryLocationType.Center)
                {
                    // we need the room boundaries to be at the center of the walls to do a correct calculation!
                    return false;
                }
            }

            // zaltezaId starts at 1 and is shared by every row builder below, including floor and
            // ceiling rows.
            int zaltezaId = 1;

            Parameter oRoomHeightParameter = null;
            DisplayUnitType dispUnitCeiling = DisplayUnitType.DUT_METERS;
            // Area display unit from the project's units, used when AreaBrutto and AreaNetto are
            // converted for display.
            DisplayUnitType dispUnit = commandData.Application.ActiveUIDocument.Document.ProjectUnit.get_FormatOptions(UnitType.UT_Area).Units;

            Room oRoom = null;

            dsCalculation = new DataSet("Calculation");

            DataTable oDataTable = new DataTable("Rooms");
            // All tables of dsCalculation are created fresh here; nothing is read from a DataSet
            // the caller passes in.
            DataTable dtWalls = GetWallsDTStructure();

            DataTable dtDoors = GetDoorsDTStructure();
            DataTable dtWindows = dtDoors.Clone();
            dtWindows.TableName = "Windows";
            DataTable dtGenericModels = dtDoors.Clone();
            dtGenericModels.TableName = "GenericModels";

            DataTable dtHostedObjects = GetHostedObjectsDTStructure();

            DataTable dtRoomCeilings = GetRoomCeilingsDTStructure();

            dsCalculation.Tables.Add(oDataTable);
            dsCalculation.Tables.Add(dtWalls);
            dsCalculation.Tables.Add(dtHostedObjects);
            dsCalculation.Tables.Add(dtDoors);
            dsCalculation.Tables.Add(dtWindows);
            dsCalculation.Tables.Add(dtGenericModels);
            dsCalculation.Tables.Add(dtRoomCeilings);

            //wprowadzam dane dla odcinkow i arek

            DataTable dtBoundingRooms = new DataTable("RoomCurves");

            // Display twin of the Walls table. Each row shares its zaltezaId with one calculation
            // row and holds display-unit values rounded to three decimals.
            dtBoundingRooms.Columns.Add("zaltezaId", typeof(int));
            dtBoundingRooms.Columns.Add("RoomId", typeof(int));
            dtBoundingRooms.Columns.Add("RoomElement", typeof(Element));
            dtBoundingRooms.Columns.Add("RoomNumber");
            dtBoundingRooms.Columns.Add("RoomUnboundedHeight", typeof(double));
            dtBoundingRooms.Columns.Add("CurveType");
            dtBoundingRooms.Columns.Add("ApproximateLength", typeof(double));
            dtBoundingRooms.Columns.Add("Length", typeof(double));
            dtBoundingRooms.Columns.Add("CalculatingHeigth", typeof(double));
            dtBoundingRooms.Columns.Add("ElementType");
            dtBoundingRooms.Columns.Add("WallId", typeof(int));
            dtBoundingRooms.Columns.Add("WallElement", typeof(Element));
            dtBoundingRooms.Columns.Add("WallTypeName");
            dtBoundingRooms.Columns.Add("WallTypeElement", typeof(Element));
            dtBoundingRooms.Columns.Add("AreaBrutto", typeof(double));
            dtBoundingRooms.Columns.Add("AreaNetto", typeof(double));
            dtBoundingRooms.Columns.Add("Material");

            // DataSet.Tables.Add throws DuplicateNameException if dsDisplyData already holds a
            // table named RoomCurves, so each call needs a DataSet without one.
            dsDisplyData.Tables.Add(dtBoundingRooms);

            // Family instances come from the active document only, since no linked document is
            // passed.
            GetFamilyInstances(commandData.Application, BuiltInCategory.OST_Doors, dtDoors, null);
            GetFamilyInstances(commandData.Application, BuiltInCategory.OST_Windows, dtWindows, null);
            GetFamilyInstances(commandData.Application, BuiltInCategory.OST_GenericModel, dtGenericModels, null);
            GetRoomCeilings(commandData.Application, ref dtRoomCeilings, null);

            if (!analyseRooms)
            {
                // Curtain walls are listed as windows only outside room analysis, and only when
                // RoomsData.init returns an object whose CurtainWallAsWindow property is true; a
                // null object leaves them out.
                RoomsData oRoomsData = RoomsData.init(true, "_RoomDataCompact.xml");

                if (oRoomsData != null)
                {
                    if (oRoomsData.GetPropertyValue("CurtainWallAsWindow"))
                    {
                        GetCurtainWalls(commandData.Application, dtWindows, null);
                    }
                }
            }

            // wyznaczenei rzutu na obiekty hostowane - musi byc wykonane raz
            SetNotHostedHolesData(commandData, ref dsCalculation);

            // The documents DocumentManager reports for the active one. IsNotHostedInWall searches
            // them in this order for the rooms on either side of a wall.
            List<Document> RevitDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            // ElementObject must hold a Room. Any other value makes oRoom null, and the Area read
            // below throws with nothing to catch it.
            foreach (DataRow rr in dtSelection.Rows)
            {
                oRoom = rr["ElementObject"] as Room;
                // Rooms with less than 0.001 square feet of area, and rooms from other documents,
                // get no rows.
                if (oRoom.Area < 0.001 )
                {
                    // pomijam pomieszczenie jeżeli obszar jest znormalizowany do 0
                    continue;
                }
                else if (!DocumentManager.IsActiveUIDocument(commandData.Application, oRoom.Document))
                {
                    // przerywam działanie jezeli pomieszczenie nie znajduje się w dokumencie aktywnym
                    continue;
                }

                Autodesk.Revit.DB.Architecture.BoundarySegmentArrayArray boundsSegment = oRoom.Boundary;

                // Each enumerated object is one boundary loop; inner loops are processed like the
                // outer one and continue the same zaltezaId sequence.
                foreach (Object obj in boundsSegment)
                {
                    if (obj is Autodesk.Revit.DB.Architecture.BoundarySegmentArray)
                    {
                        // The height display unit is read once, from the first room that has a
                        // boundary loop, and then used for all rooms. If that room has no
                        // ROOM_HEIGHT parameter, millimetres are used.
                        if (oRoomHeightParameter == null)
                        {
                            oRoomHeightParameter = oRoom.get_Parameter(BuiltInParameter.ROOM_HEIGHT);
                            if (oRoomHeightParameter == null)
                            {
                                dispUnitCeiling = DisplayUnitType.DUT_MILLIMETERS;
                            }
                            else
                            {
                                dispUnitCeiling = oRoomHeightParameter.DisplayUnitType;
                            }
                        }

                        Autodesk.Revit.DB.Architecture.BoundarySegmentArray oBoundarySegmentArray = obj as Autodesk.Revit.DB.Architecture.BoundarySegmentArray;

                        System.Collections.IEnumerator iter1 = oBoundarySegmentArray.GetEnumerator();
                        while (iter1.MoveNext())
                        {
                            Autodesk.Revit.DB.Architecture.BoundarySegment oBoundarySegment = iter1.Current as Autodesk.Revit.DB.Architecture.BoundarySegment;

                            // Wall segments get a full row with hosted objects, and model curves
                            // get a row only when analyseRooms is set. A segment without an
                            // element gets a gap row. Segments bounded by any other element create
                            // no row and use no zaltezaId.
                            if (oBoundarySegment.Element != null)
                            {
                                if (oBoundarySegment.Element is Wall)
                                {
                                    AddRoomsWallsRow(commandData,
                                    ref dtBoundingRooms, ref dtWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels,
                                    ref oBoundarySegment, ref zaltezaId, ref iter1, ref oRoom, dispUnitCeiling);
                                }
                                else if (analyseRooms & oBoundarySegment.Element is ModelCurve)
                                {
                                    AddRoomsModelCurveRow(commandData,
                                    ref dtBoundingRooms, ref dtWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels,
                                    ref oBoundarySegment, ref zaltezaId, ref iter1, ref oRoom, dispUnitCeiling);
                                }
                            }
                            else
                            {
                                AddRoomsWallsRowEmptyElement(commandData,
                                    ref dtBoundingRooms, ref dtWalls, ref dtHostedObjects, ref dtDoors, ref dtWindows, ref dtGenericModels,
                                    ref oBoundarySegment, ref zaltezaId, ref iter1, ref oRoom, dispUnitCeiling);
                            }

                        }
                    }
                }

                // The room's floor and ceiling rows are appended after its boundary rows and take
                // the next zaltezaId values.
                AddCeilingsAndFloors(commandData, oRoom, ref dtBoundingRooms, ref dtWalls, ref zaltezaId, dispUnitCeiling, dispUnit);

            }

            // Clears the door view filter that SetDistance2HostedObject left set.
            dtDoors.DefaultView.RowFilter = "";

            // Runs after all rooms are added, because it matches gap rows against rows of any room
            // by endpoint. It also deletes rows left without a wall before areas are calculated.
            SetWallData(commandData.Application, dtWalls, dtBoundingRooms);

            // parametry pomieszczeń potrzebne do obliczen np: AreaNetto
            CalculateArea(RevitDocuments, dispUnit, ref dsCalculation, oWallCalculationMetod);
            CalculateHeigth(dispUnitCeiling, ref dtWalls);

            // Computed values are copied to the display table by zaltezaId before consolidation, so
            // merged rows sum the values already shown.
            DataSetUtilities.UpdateAllDoubleRows(ref dtWalls, ref dtBoundingRooms, "zaltezaId", "AreaBruttoDisplay", "AreaBrutto", -1);
            DataSetUtilities.UpdateAllDoubleRows(ref dtWalls, ref dtBoundingRooms, "zaltezaId", "AreaNettoDisplay", "AreaNetto", -1);
            DataSetUtilities.UpdateAllDoubleRows(ref dtWalls, ref dtBoundingRooms, "zaltezaId", "CalculatingHeigthDisplay", "CalculatingHeigth", -1);
            DataSetUtilities.UpdateAllDoubleRows(ref dtWalls, ref dtBoundingRooms, "zaltezaId", "Material", "Material", -1);

            dtHostedObjects.DefaultView.RowFilter = "";

            // Merging runs last, once lengths and areas exist in both tables, so merged rows carry
            // summed values.
            if (consolidateWalls)
            {
                ConsolidateWallLengthsByVector(ref dtWalls, ref dtBoundingRooms);
            }

            return true;
        }

        /// <summary>
        /// Merges runs of consecutive calculation rows that point the same way and belong to the
        /// same room and wall. The first row of a run keeps its zaltezaId and gets the summed
        /// Length and, where present, AreaBrutto and AreaNetto. It also takes the end point of the
        /// last absorbed row. Its display row is summed the same way. Absorbed display rows are
        /// deleted at once, absorbed calculation rows after the walk.
        /// </summary>
        static private void ConsolidateWallLengthsByVector(ref DataTable dtRoomsWalls, ref DataTable dtDisplyData)
        {

            List<int> idsToDelete = new List<int>();

            // dodatkowa kolumna dla okreslenia wierszy do usuniecia
            dtRoomsWalls.Columns.Add("Delete", typeof(bool));

            // Rows are walked in storage order. That is zaltezaId order, because rows were added
            // with increasing ids and removals keep the remaining rows in place.
            for (int i = 0; i <= dtRoomsWalls.Rows.Count - 1; i++)
            {
                DataRow drow = dtRoomsWalls.Rows[i];

                // Rows without a start point, such as floor and ceiling rows, never start a run.
                if (!(drow["LineStartX"] is System.DBNull) && !(drow["LineStartY"] is System.DBNull) && !(drow["LineStartZ"] is System.DBNull))
                {
                    XYZ p1 = new XYZ(double.Parse(drow["LineStartX"].ToString()), double.Parse(drow["LineStartY"].ToString()), double.Parse(drow["LineStartZ"].ToString()));
                    XYZ p2 = new XYZ(double.Parse(drow["LineEndX"].ToString()), double.Parse(drow["LineEndY"].ToString()), double.Parse(drow["LineEndZ"].ToString()));

                    XYZ vect = p2 - p1;
                    // Unit direction of the run's first row. It is not recomputed as the run
                    // grows, so each later row is compared with this original direction.
                    XYZ vect2 = vect.Normalize();

                    // Display row of the run's first row; it collects the display-side totals.
                    DataView dv = new DataView(dtDisplyData, "zaltezaId=" + drow["zaltezaId"], "", DataViewRowState.CurrentRows);

                    // Consecutive rows are merged while their directions match within 0.001 per
                    // unit-vector component and their room and wall ids are equal. This relies on
                    // rows being stored in boundary order by zaltezaId.
                    while (i < dtRoomsWalls.Rows.Count - 1)
                    {
                        DataRow nextDataRow = dtRoomsWalls.Rows[i + 1];
                        // A following row without a start point ends the run.
                        if (nextDataRow["LineStartX"] is System.DBNull || nextDataRow["LineStartY"] is System.DBNull || nextDataRow["LineStartZ"] is System.DBNull)
                        {
                            break;
                        }

                        XYZ p1_next = new XYZ(double.Parse(nextDataRow["LineStartX"].ToString()), double.Parse(nextDataRow["LineStartY"].ToString()), double.Parse(nextDataRow["LineStartZ"].ToString()));
                        XYZ p2_next = new XYZ(double.Parse(nextDataRow["LineEndX"].ToString()), double.Parse(nextDataRow["LineEndY"].ToString()), double.Parse(nextDataRow["LineEndZ"].ToString()));

                        XYZ vect_next = p2_next - p1_next;
                        XYZ vect2_next = vect_next.Normalize();

                        // Directions must agree within 0.001 on each unit-vector component.
                        // Example: (1, 0, 0) against (0.9995, 0.0316, 0) stops the run on Y, about
                        // 1.8 degrees apart.
                        if (!(Math.Abs(vect2.X - vect2_next.X) < 0.001))
                            break;

                        if (!(Math.Abs(vect2.Y - vect2_next.Y) < 0.001))
                            break;

                        if (!(Math.Abs(vect2.Z - vect2_next.Z) < 0.001))
                            break;

                        // wektory są współliniowe - scalam odcinki
                        DataView dv2 = new DataView(dtDisplyData, "zaltezaId=" + nextDataRow["zaltezaId"], "", DataViewRowState.CurrentRows);
                        // dv3 is the following row itself, found again through the view by its
                        // zaltezaId.
                        DataView dv3 = new DataView(dtRoomsWalls, "zaltezaId=" + nextDataRow["zaltezaId"], "", DataViewRowState.CurrentRows);

                        // Equal direction is not enough: a run also stops where the room or the
                        // wall changes, so two collinear walls meeting end to end stay separate.
                        if (!object.Equals(drow["RoomId"], nextDataRow["RoomId"]))
                        {
                            break;
                        }

                        if (!object.Equals(drow["WallId"], nextDataRow["WallId"]))
                        {
                            break;
                        }

                        // Each table sums its own values. The display Length is a rounded
                        // display-unit number and the calculation Length is in internal feet, so
                        // neither is converted. dv2 must hold the following row's display row, or
                        // the index throws.
                        dv[0]["Length"] = Convert.ToDouble(dv[0]["Length"]) + Convert.ToDouble(dv2[0]["Length"]);

                        // dodano 02-11-2017 - iteracyjne sumowanie
                        drow["Length"] = Convert.ToDouble(drow["Length"]) + Convert.ToDouble(dv3[0]["Length"]);

                        if (!(dv[0]["AreaBrutto"] is System.DBNull | dv2[0]["AreaBrutto"] is System.DBNull))
                        {
                            dv[0]["AreaBrutto"] = Convert.ToDouble(dv[0]["AreaBrutto"]) + Convert.ToDouble(dv2[0]["AreaBrutto"]);

                            drow["AreaBrutto"] = Convert.ToDouble(drow["AreaBrutto"]) + Convert.ToDouble(dv3[0]["AreaBrutto"]);
                        }
                        if (!(dv[0]["AreaNetto"] is System.DBNull | dv2[0]["AreaNetto"] is System.DBNull))
                        {
                            dv[0]["AreaNetto"] = Convert.ToDouble(dv[0]["AreaNetto"]) + Convert.ToDouble(dv2[0]["AreaNetto"]);

                            drow["AreaNetto"] = Convert.ToDouble(drow["AreaNetto"]) + Convert.ToDouble(dv3[0]["AreaNetto"]);
                        }

                        // zmieniam punkt koncowy
                        drow["LineEndX"] = dv3[0]["LineEndX"];
                        drow["LineEndY"] = dv3[0]["LineEndY"];
                        drow["LineEndZ"] = dv3[0]["LineEndZ"];

                        // zaznaczam do usunięci 
                        dv2[0].Row.Delete();

                        // The absorbed calculation row is only listed here and deleted after the
                        // walk, so Rows keeps the same rows while indices are in use.
                        idsToDelete.Add(int.Parse(dv3[0]["zaltezaId"].ToString()));

                        // Advances past the absorbed row. When the run ends, the for loop's own
                        // increment moves to the first row not absorbed. Example: rows 0, 1 and 2
                        // form a run, so i goes to 1 and then 2; the check on row 3 fails, and row
                        // 3 starts the next run.
                        i++;

                    }
                }
            }

            // usuwam nie potrzebne wiersze
            foreach (int ii in idsToDelete)
            {
                // Removal is by zaltezaId. The deleted rows stay in the table, marked Deleted,
                // because this method does not call AcceptChanges.
                DataView dv = new DataView(dtRoomsWalls, "zaltezaId=" + ii.ToString(), "", DataViewRowState.CurrentRows);
                if (dv.Count == 1)
                {
                    dv[0].Delete();
                }
            }

        }

        /// <summary>
        /// Converts CalculatingHeigth, in internal feet, to the ceiling display unit chosen in
        /// GetRoomsWalls. Rows without a value, such as those calculated with the Room method, keep
        /// an empty display column.
        /// </summary>
        private static void CalculateHeigth(DisplayUnitType oDisplayUnit, ref DataTable oDataTable)
        {

            foreach (DataRow drow in oDataTable.Rows)
            {
                // MyUnit.CovertFromAPI does the conversion; the internal value stays in
                // CalculatingHeigth.
                if (!(drow["CalculatingHeigth"] is System.DBNull))
                {
                    drow["CalculatingHeigthDisplay"] = MyUnit.CovertFromAPI(oDisplayUnit, Convert.ToDouble(drow["CalculatingHeigth"]));
                }
            }
        }

        /// <summary>
        /// Computes AreaBrutto and AreaNetto for each calculation row whose element is a Wall, and
        /// records each subtracted element in a fresh FoundHosted table. Gross area depends on the
        /// method: room height, the wall's height inside the room, or that height capped by the
        /// room's lowest ceiling. Net area subtracts, in order: qualified hosted openings of this
        /// segment, sampled openings of this room hosted by another wall, curtain walls lying in
        /// this wall, and finally room-related doors, windows and generic models not yet recorded
        /// for the segment.
        /// </summary>
        private static void CalculateArea(IEnumerable<Autodesk.Revit.DB.Document> documents, DisplayUnitType oAreaDisplayUnit, ref DataSet oDataSet, 
            WallCalculationMetod oWallCalculationMetod)
        {
            DataTable dtFoundHosted = null;

            // Removing an earlier FoundHosted table lets the method run again on the same DataSet
            // without a duplicate table name.
            if (oDataSet.Tables.Contains("FoundHosted"))
                oDataSet.Tables.Remove("FoundHosted");

            dtFoundHosted = new DataTable("FoundHosted");
            dtFoundHosted.Columns.Add("zaltezaId", typeof(int));
            dtFoundHosted.Columns.Add("ElementObject", typeof(Element));
            dtFoundHosted.Columns.Add("Width", typeof(double));
            dtFoundHosted.Columns.Add("Height", typeof(double));

            oDataSet.Tables.Add(dtFoundHosted);

            // The Walls calculation table is updated in place; its rows get both internal and
            // display area values.
            DataTable oDataTable = oDataSet.Tables["Walls"];

            DataView drvHostedObjects = oDataSet.Tables["HostedObjects"].DefaultView;
            // Sorting by Distance2Host changes only the order in which openings are visited, not
            // the sums.
            drvHostedObjects.Sort = "Distance2Host";

            foreach (DataRow drow in oDataTable.Rows)
            {
                // Rows of floors, ceilings, model curves and other elements are skipped and keep
                // whatever area they already have.
                Element oElement = !(drow["WallElement"] is System.DBNull) ? (drow["WallElement"] as Element) : (null);
                if (oElement is Wall)
                {
                    Wall oWall = oElement as Wall;
                    Room oRoom = !(drow["RoomElement"] is System.DBNull) ? (drow["RoomElement"] as Room) : (null);
                    double height = 0;
                    double height2 = 0;

                    // Absolute ceiling height limit, set only by the ceiling method. It is
                    // declared per row, so one room's ceiling never caps another row; null means
                    // no cap.
                    double? MaxHeight = null;

                    switch(oWallCalculationMetod)
                    { 
                        case WallCalculationMetod.Room:

                            // Room method: unbounded height times length. Example: a height of 9
                            // and a length of 12 give 108 square feet. CalculatingHeigth is not
                            // set in this branch.
                            drow["AreaBrutto"] = Convert.ToDouble(drow["RoomUnboundedHeight"]) * Convert.ToDouble(drow["Length"]);

                            break;
                        case WallCalculationMetod.LessWall:

                            // With no instance, GetWidthAndHeightInWall leaves the width alone and
                            // returns in height2 the part of the wall's height that lies inside
                            // the room. Example: a wall from 0 to 10 in a room from 0 to 9 gives
                            // 9; with a length of 12 that makes 108.
                            GetWidthAndHeightInWall(oWall, null, oRoom, ref height, ref height2, drow, ref MaxHeight);
                            double lengthBuf = height2;

                            drow["CalculatingHeigth"] = lengthBuf;
                            drow["AreaBrutto"] = lengthBuf * Convert.ToDouble(drow["Length"]);

                            break;
                        case WallCalculationMetod.CeilingHeight:

                            // What matters here is MaxHeight, which GetRoomHeight2Ceiling sets to
                            // the absolute height of the room's lowest ceiling and
                            // GetWidthAndHeightInWall then uses as a cap; len is replaced by
                            // height2 just below. Example: wall 0 to 12, room 0 to 10 and ceiling
                            // at 8 give 8. A room without ceilings leaves MaxHeight null and
                            // behaves like the wall method.
                            double len = GetRoomHeight2Ceiling(documents, oDataSet, int.Parse(drow["RoomId"].ToString()), ref MaxHeight);
                            GetWidthAndHeightInWall(oWall, null, oRoom, ref height, ref height2, drow, ref MaxHeight);

                            len = height2;

                            drow["CalculatingHeigth"] = len;
                            drow["AreaBrutto"] = len * Convert.ToDouble(drow["Length"]);

                            break;

                    }

                    drow["AreaBruttoDisplay"] = MyUnit.CovertFromAPI(oAreaDisplayUnit, Convert.ToDouble(drow["AreaBrutto"]));

                    // Hosted objects are joined to the segment by zaltezaId. Only rows marked
                    // Qualified = true take part; the others hold DBNull there.
                    drvHostedObjects.RowFilter = "zaltezaId=" + drow["zaltezaId"] + " AND Qualified = true";

                    if (drvHostedObjects.Count == 0)
                    {
                        // With no qualified openings, net area equals gross area.
                        drow["AreaNetto"] = Convert.ToDouble(drow["AreaBrutto"]);
                    }
                    else
                    {
                        double areaOut = 0;
                        // The opening areas are summed first and then taken off gross area in one
                        // step.
                        foreach (DataRowView drv in drvHostedObjects)
                        {

                            double area = 0;
                            // Only family instances are measured; any other hosted element adds
                            // nothing.
                            Element oElementHosted = drv.Row["HostedElement"] as Element;
                            if (oElementHosted is FamilyInstance)
                            {
                                FamilyInstance oFamilyInstance = oElementHosted as FamilyInstance;

                                // The opening's width along the segment comes back in height, and
                                // its vertical overlap with the wall and room in height2; their
                                // product is the area removed.
                                GetWidthAndHeightInWall(oWall, oFamilyInstance, oRoom, ref height, ref height2, drow, ref MaxHeight);

                                area = height * height2;
                                areaOut = areaOut + area;

                                // Recorded so that CalculateNettoAreaByRoom does not subtract the
                                // same element again for this segment.
                                AddFoundHostedRow(ref dtFoundHosted, int.Parse(drow["zaltezaId"].ToString()), oFamilyInstance, height, height2);
                            }
                        }
                        drow["AreaNetto"] = Convert.ToDouble(drow["AreaBrutto"]) - areaOut;
                    }

                    // wyznaczam obiekty w pomieszczeniu - ale sa nie zaleznie od sciany!
                    DataView drvNotHosted = oDataSet.Tables["NotHosted"].DefaultView;
                    // Selects NotHosted rows of this room whose host is another wall: openings in
                    // a neighbouring wall that the sampling found reaching into this room. Rows
                    // without a host fail the <> test and are handled by the next filter.
                    drvNotHosted.RowFilter = "RoomId=" + oRoom.Id.IntegerValue.ToString() + " AND FamilyInstanceHostId<>" + oWall.Id.IntegerValue.ToString();

                    foreach (DataRowView drv in drvNotHosted)
                    {
                        FamilyInstance oFamilyInstance = drv["FamilyInstanceElement"] as FamilyInstance;
                        // The extra 3 widens the distance allowed between the opening and this
                        // segment to the wall width plus 3 feet.
                        GetWidthAndHeightInWall(oWall, oFamilyInstance, oRoom, ref height, ref height2, drow, ref MaxHeight, 3);
                        double area = height * height2;

                        // Areas of 0.001 square feet or less are neither subtracted nor recorded.
                        if (Math.Abs(area) > 0.001)
                        {
                            drow["AreaNetto"] = Convert.ToDouble(drow["AreaNetto"]) - area;
                            AddFoundHostedRow(ref dtFoundHosted, int.Parse(drow["zaltezaId"].ToString()), oFamilyInstance, height, height2);
                        }
                    }

                    // Rows without a host are checked one by one by IsNotHostedInWall, which
                    // decides whether they lie in this wall.
                    drvNotHosted.RowFilter = "RoomId=" + oRoom.Id.IntegerValue.ToString() + " AND FamilyInstanceHostId IS NULL";
                    foreach (DataRowView drv in drvNotHosted)
                    {
                        if (IsNotHostedInWall(documents, drv.Row, drow))
                        {
                            // IsNotHostedInWall returns true only when the row's element is itself
                            // a Wall, so this cast yields the curtain wall.
                            Wall oFamilyInstance = drv["FamilyInstanceElement"] as Wall;
                            GetWidthAndHeightInWallForCurtain(oWall, oFamilyInstance, oRoom, ref height, ref height2, drow, ref MaxHeight);

                            double area = height * height2;
                            if (Math.Abs(area) > 0.001)
                            {
                                drow["AreaNetto"] = Convert.ToDouble(drow["AreaNetto"]) - area;

                                // After this subtraction, net area is held at zero or above.
                                if (Convert.ToDouble(drow["AreaNetto"]) <= 0)
                                {
                                    drow["AreaNetto"] = 0.0;
                                }

                                AddFoundHostedRow(ref dtFoundHosted, int.Parse(drow["zaltezaId"].ToString()), oFamilyInstance, height, height2);
                            }
                        }
                    }

                    // aktualizacja obszarów dla pomieszczeń
                    CalculateNettoAreaByRoom(ref oDataSet, drow, MaxHeight, dtFoundHosted);

                    // The display conversion runs after every subtraction, including the
                    // room-based one just before it.
                    drow["AreaNettoDisplay"] = MyUnit.CovertFromAPI(oAreaDisplayUnit, Convert.ToDouble(drow["AreaNetto"]));
                }
            }
        }

        /// <summary>
        /// Picks the room's ceiling with the smallest CeilingOffset from the RoomCeilings table. It
        /// sets HeightMax to that ceiling's level elevation plus the offset and returns the offset
        /// alone. Example: level elevation 10 and offset 8 give HeightMax 18 and a return value of
        /// 8. Without a ceiling row it returns 0 and leaves HeightMax as it was.
        /// </summary>
        static private double GetRoomHeight2Ceiling(IEnumerable<Autodesk.Revit.DB.Document> documents, DataSet oDataSet, int iRoomId, ref double? HeightMax)
        {
            DataView dv = new DataView(oDataSet.Tables["RoomCeilings"], "RoomId=" + iRoomId.ToString(), "CeilingOffset", DataViewRowState.CurrentRows);
            if (dv.Count > 0)
            {
                Element ae = dv[0]["CeilingElement"] as Element;
                // The cap is absolute, level elevation plus offset, so it can be compared with
                // wall and room heights, which are absolute too.
                HeightMax = ae.Level.Elevation + double.Parse(dv[0]["CeilingOffset"].ToString());

                return double.Parse(dv[0]["CeilingOffset"].ToString());
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Runs the room-based subtraction for windows, doors and generic models in that order.
        /// dtFoundHosted is shared, so an element found under one category is not counted again.
        /// </summary>
        private static void CalculateNettoAreaByRoom(ref DataSet oDataSet, DataRow oDataRow, double? HeightMax, DataTable dtFoundHosted)
        {
            CalculateNettoAreaByRoom(oDataSet.Tables["Windows"], ref oDataRow, HeightMax, ref dtFoundHosted);
            CalculateNettoAreaByRoom(oDataSet.Tables["Doors"], ref oDataRow, HeightMax, ref dtFoundHosted);
            CalculateNettoAreaByRoom(oDataSet.Tables["GenericModels"], ref oDataRow, HeightMax, ref dtFoundHosted);
        }

        /// <summary>
        /// Subtracts from the row's AreaNetto the openings linked to its room through FromRoomUid,
        /// ToRoomUid or RoomUid that are not hosted by the row's own wall. Elements FoundHosted
        /// already lists for this zaltezaId are skipped. The result is clamped to zero only when at
        /// least one candidate row exists.
        /// </summary>
        private static void CalculateNettoAreaByRoom(DataTable oDataTable,
            ref DataRow oDataRow, double? HeightMax, ref DataTable dtFoundHosted)
        {
            Room oRoom = oDataRow["RoomElement"] as Room;
            Wall oWall = oDataRow["WallElement"] as Wall;

            // Rooms are matched by UniqueId text because the Uid columns hold strings written by
            // GetFamilyInstances.
            string sUid = oRoom.UniqueId;
            int iIdWall = int.Parse(oDataRow["WallId"].ToString());

            // Example: room UniqueId U and wall 42 give (FromRoomUid='U' OR ToRoomUid='U' OR
            // RoomUid='U') AND HostId<>42. Instances without a host fail the <> test and are
            // excluded.
            string dataViewRowFilter = "(FromRoomUid='{Uid}' OR ToRoomUid='{Uid}' OR RoomUid='{Uid}') AND HostId<>{WallId}";
            dataViewRowFilter = dataViewRowFilter.Replace("{Uid}", sUid);
            dataViewRowFilter = dataViewRowFilter.Replace("{WallId}", iIdWall.ToString());

            DataView dv = new DataView(oDataTable, dataViewRowFilter, "", DataViewRowState.CurrentRows);
            double areaOut = 0;

            if (dv.Count > 0)
            {
                foreach (DataRowView drv in dv)
                {
                    double height = 0;
                    double height2 = 0;

                    Element oElementHosted = drv.Row["ElementObject"] as Element;
                    if (oElementHosted is FamilyInstance)
                    {
                        FamilyInstance oFamilyInstance = oElementHosted as FamilyInstance;
                        // The width and height are computed before the duplicate check, but the
                        // area is added only for elements not yet recorded against this zaltezaId.
                        GetWidthAndHeightInWall(oWall, oFamilyInstance, oRoom, ref height, ref height2, oDataRow, ref HeightMax, 3);

                        // Check4FoundHostedObject also answers true when it fails, so an error
                        // skips the element rather than subtracting it.
                        if (Check4FoundHostedObject(dtFoundHosted, int.Parse(oDataRow["zaltezaId"].ToString()), oFamilyInstance))
                        {
                            continue;
                        }

                        // The area is width times vertical overlap, both from
                        // GetWidthAndHeightInWall with the extra 3 feet of tolerance.
                        double area = height * height2;
                        if (Math.Abs(area) > 0.001)
                        {
                            areaOut = areaOut + area;
                            AddFoundHostedRow(ref dtFoundHosted, int.Parse(oDataRow["zaltezaId"].ToString()), oFamilyInstance, height, height2);
                        }
                    }
                }
                // All areas found are taken off in one subtraction, then the result is held at
                // zero or above.
                oDataRow["AreaNetto"] = Convert.ToDouble(oDataRow["AreaNetto"]) - areaOut;

                if (Convert.ToDouble(oDataRow["AreaNetto"]) <= 0)
                {
                    oDataRow["AreaNetto"] = 0.0;
                }
            }

        }


        /// <summary>
        /// True when FoundHosted already holds the instance for this zaltezaId, compared by
        /// UniqueId. Any exception, for example from a recorded element that is null, makes the
        /// method return true.
        /// </summary>
        private static bool Check4FoundHostedObject(DataTable dtFoundHosted, int zaltezaId, FamilyInstance oFamilyInstance)
        {
            try
            {
                // dt musi miec date: "zaltezaId", "ElementObject", "Width", "Height"
                DataView dv = new DataView(dtFoundHosted, "zaltezaId=" + zaltezaId.ToString(), "", DataViewRowState.CurrentRows);

                // Only rows recorded for the same segment are compared, so the same element may
                // still be subtracted from other segments.
                foreach (DataRowView drv in dv)
                {
                    Element oElementObject = drv["ElementObject"] as Element;
                    if (oElementObject.UniqueId == oFamilyInstance.UniqueId)
                    {
                        return true;
                    }
                }
                return false;

            }
            catch (Exception er)
            {
            }
            return true;
        }



        /// <summary>  
        /// Sprawdza czy obiekt drNotHosted w danej ścianie dr leży
        /// </summary>
        /// <param name="drNotHosted">Dana z DataTable z zawartymi informacjami o nieujednoliconych i nie hostowanych przez ściany obiektach</param>
        /// <param name="dr">Dana z DataTable z zawartymi informacjami o danej ścianie</param>
        /// <returns></returns>
        static private bool IsNotHostedInWall(IEnumerable<Document> documents, DataRow drNotHosted, DataRow dr)
        {
            // Decides whether an unhosted object from the NotHosted table lies in the wall of a
            // calculation row. The object's host, or the object itself when it has none, must be a
            // Wall with a straight location line. The method then makes sure the row's room lies
            // on one side of that wall. Finally it tests the object's location against the
            // boundary segment. A point-located instance must lie within half its width of the
            // segment; a line-located wall must run parallel and lie within half its length.
            Element oElement = null;

            // CalculateArea passes only rows whose host id is null, and AddFoundElementDataRow
            // writes host id and host element together, so in that use the object itself is taken.
            if (drNotHosted["FamilyInstanceHostElement"] is System.DBNull)
            {
                oElement = drNotHosted["FamilyInstanceElement"] as Element;
            }
            else
            {
                oElement = drNotHosted["FamilyInstanceHostElement"] as Element;
            }

            // Wall elements in these tables come only from GetCurtainWalls, so this test lets
            // curtain walls through.
            if (oElement is Wall)
            {
                Wall oWall = oElement as Wall;
                Wall oWallMain = dr["WallElement"] as Wall;

                if (oWall.Location != null)
                {
                    if (oWall.Location is LocationCurve)
                    {
                        LocationCurve locCurve = oWall.Location as LocationCurve;
                        if (locCurve.Curve != null)
                        {
                            if (locCurve.Curve is Line)
                            {
                                Line lnMain = locCurve.Curve as Line;

                                // The segment's endpoints come from the calculation row, not from
                                // the wall, so the test follows the room's boundary line.
                                XYZ point0 = new XYZ(double.Parse(dr["LineStartX"].ToString())
                                    , double.Parse(dr["LineStartY"].ToString())
                                    , double.Parse(dr["LineStartZ"].ToString()));
                                XYZ point1 = new XYZ(double.Parse(dr["LineEndX"].ToString())
                                    , double.Parse(dr["LineEndY"].ToString())
                                    , double.Parse(dr["LineEndZ"].ToString()));
                                // The check point is the NotHosted sample point, which was pushed
                                // one step off the object towards a room.
                                XYZ checkPoint = new XYZ(double.Parse(drNotHosted["X"].ToString())
                                    , double.Parse(drNotHosted["Y"].ToString())
                                    , double.Parse(drNotHosted["Z"].ToString()));

                                double facingValue = 1;

                                // Probe point one wall width from the segment midpoint along the
                                // host wall's Orientation, with facingValue choosing the side.
                                // Example: midpoint (5, 0, 0), Orientation (0, 1, 0) and width 0.5
                                // give (5, 0.5, 0).
                                XYZ pointF = (point1 + point0) / 2 + oWall.Orientation.Normalize() * facingValue * oWall.Width;

                                Room oRoom = null;
                                Document doc = null;

                                // The first document with a room at the probe wins. doc keeps that
                                // document, or the last one searched when none has a room.
                                foreach (Document oDocumet in documents)
                                {
                                    oRoom = oDocumet.GetRoomAtPoint(pointF);
                                    doc = oDocumet;
                                    if (oRoom != null)
                                        break;
                                }

                                if (oRoom != null)
                                {
                                    // The first side shows another room, so the opposite side is
                                    // tried. If that side also shows another room, the object's
                                    // own sample point decides: it must be in the row's room, or
                                    // the method returns false. If there is no room on the second
                                    // side, the method returns false.
                                    if (oRoom.Id.IntegerValue != int.Parse(dr["RoomId"].ToString()))
                                    {
                                        facingValue = -1;
                                        pointF = (point1 + point0) / 2 + oWall.Orientation.Normalize() * facingValue * oWall.Width;

                                        foreach (Document oDocumet in documents)
                                        {
                                            oRoom = oDocumet.GetRoomAtPoint(pointF);
                                            doc = oDocumet;
                                            if (oRoom != null)
                                                break;
                                        }
                                        if (oRoom != null)
                                        {
                                            if (oRoom.Id.IntegerValue != int.Parse(dr["RoomId"].ToString()))
                                            {
                                                if (doc.GetRoomAtPoint(checkPoint).Id.IntegerValue != int.Parse(dr["RoomId"].ToString()))
                                                {
                                                    return false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no room on the first side, the opposite side is tried
                                    // under the same rules; no room there either means false.
                                    facingValue = -1;
                                    pointF = (point1 + point0) / 2 + oWall.Orientation.Normalize() * facingValue * oWall.Width;

                                    foreach (Document oDocumet in documents)
                                    {
                                        oRoom = oDocumet.GetRoomAtPoint(pointF);
                                        doc = oDocumet;
                                        if (oRoom != null)
                                            break;
                                    }

                                    if (oRoom != null)
                                    {
                                        if (oRoom.Id.IntegerValue != int.Parse(dr["RoomId"].ToString()))
                                        {
                                            if (doc.GetRoomAtPoint(checkPoint).Id.IntegerValue != int.Parse(dr["RoomId"].ToString()))
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }

                                // prosta rownolegla do sciany
                                Line lnWall = doc.Application.Create.NewLine(point0, point1, true);
                                // prosta dla obszaru
                                doc.Application.Create.NewLine(new XYZ(MyGeometry.GetEndPoint(lnMain, 0).X + oWall.Orientation.Normalize().X * facingValue * oWallMain.Width / 2,
                                        MyGeometry.GetEndPoint(lnMain, 0).Y + oWall.Orientation.Normalize().Y * facingValue * oWallMain.Width / 2, double.Parse(dr["LineStartZ"].ToString()))
                                    , new XYZ(MyGeometry.GetEndPoint(lnMain, 1).X + oWall.Orientation.Normalize().X * facingValue * oWallMain.Width / 2,
                                        MyGeometry.GetEndPoint(lnMain, 1).Y + oWall.Orientation.Normalize().Y * facingValue * oWallMain.Width / 2, double.Parse(dr["LineStartZ"].ToString())), true);

                                // lnWall, built just above as a bound line from the row's stored
                                // endpoints, is the reference the object's location is projected
                                // onto.
                                XYZ locationPoint = null;
                                Element child = drNotHosted["FamilyInstanceElement"] as Element;
                                if (child != null)
                                {
                                    if (child.Location != null)
                                    {
                                        if (child.Location is LocationPoint)
                                        {
                                            LocationPoint lnPoint = child.Location as LocationPoint;
                                            // The location point is lowered to the segment's start
                                            // height, so the distance measured is horizontal.
                                            locationPoint = new XYZ(lnPoint.Point.X, lnPoint.Point.Y, double.Parse(dr["LineStartZ"].ToString()));

                                            IntersectionResult iResult = lnWall.Project(locationPoint);
                                            if (iResult != null)
                                            {
                                                if (iResult.XYZPoint != null)
                                                {
                                                    double childWidth = 0;
                                                    double childHeight = 0;

                                                    if (child is FamilyInstance)
                                                    {
                                                        FamilyInstance fi = child as FamilyInstance;
                                                        // The width comes from the instance's or its type's
                                                        // parameters, falling back to a parameter named
                                                        // Width.
                                                        GetWidthAndHeight(fi, ref childWidth, ref childHeight);

                                                        // Example: a width of 3 and a distance of 1 from the
                                                        // segment give 1 ≤ 1.5, so the object lies in this
                                                        // wall.
                                                        if (iResult.XYZPoint.DistanceTo(locationPoint) <= childWidth / 2)
                                                        {
                                                            return true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (child.Location is LocationCurve)
                                        {
                                            // Curve-located objects are accepted only when their
                                            // curve is a straight line.
                                            LocationCurve lc = child.Location as LocationCurve;
                                            if (lc.Curve is Line)
                                            {
                                                Line lnMiddle = lc.Curve as Line;

                                                XYZ vectorWall = (MyGeometry.GetEndPoint(lnWall, 1) - MyGeometry.GetEndPoint(lnWall, 0)).Normalize();
                                                XYZ vectorCurtainWall = (MyGeometry.GetEndPoint(lnMiddle, 1) - MyGeometry.GetEndPoint(lnMiddle, 0)).Normalize();
                                                // A line-located object must run parallel or
                                                // antiparallel to the segment within 0.001 radians;
                                                // otherwise it cannot lie in this wall.
                                                if (!(Math.Abs(vectorWall.AngleTo(vectorCurtainWall)) < 0.001
                                                    | Math.Abs(Math.PI - vectorWall.AngleTo(vectorCurtainWall)) < 0.001))
                                                {
                                                    return false;
                                                }

                                                // Evaluate with the normalized parameter 0.5 gives
                                                // the middle of the location line.
                                                XYZ midPoint = lnMiddle.Evaluate(0.5, true);
                                                locationPoint = new XYZ(midPoint.X, midPoint.Y, double.Parse(dr["LineStartZ"].ToString()));

                                                IntersectionResult iResult = lnWall.Project(locationPoint);

                                                if (iResult != null)
                                                {
                                                    if (iResult.XYZPoint != null)
                                                    {
                                                        // wyliczam szerokośc sciany kurtynowej
                                                        double childWidth = 0;

                                                        if (child is Wall)
                                                        {
                                                            // The curtain wall's own length stands in for its
                                                            // width, so its midpoint must lie no farther from
                                                            // the segment than half that length.
                                                            childWidth = lnMiddle.Length;

                                                            if (iResult.XYZPoint.DistanceTo(locationPoint) <= childWidth / 2)
                                                            {
                                                                return true;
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
            // Any other location type, a non-line curve or a failed distance test ends here with
            // false.
            return false;
        }

        /// <summary>
        /// Reads an instance's width and height into the ref arguments. It tries, in turn, the
        /// built-in FAMILY_WIDTH_PARAM and FAMILY_HEIGHT_PARAM on the instance, then the same
        /// parameters on its type when the value is still below 0.001, and finally parameters named
        /// Width and Height. An argument is overwritten only when a double parameter is found, or
        /// by the name lookup, which gives 0 when nothing matches.
        /// </summary>
        public static void GetWidthAndHeight(FamilyInstance oFamilyInstance, ref double Width, ref double Height)
        {
            Parameter oWidthParameter = oFamilyInstance.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
            Parameter oHeightParameter = oFamilyInstance.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);

            // jeżeli parametry nie są null'em oraz mają odpowiedni typ - jako rezutat wstawiam ich double
            if (oWidthParameter != null)
            {
                // Parameters that store anything other than a double, such as an integer or text,
                // are ignored.
                if (oWidthParameter.StorageType == StorageType.Double)
                {
                    Width = oWidthParameter.AsDouble();
                }
            }
            if (oHeightParameter != null)
            {
                if (oHeightParameter.StorageType == StorageType.Double)
                {
                    Height = oHeightParameter.AsDouble();
                }
            }

            // The type is consulted only while a value is still near zero, so a nonzero starting
            // value from the caller also prevents the type lookup.
            if (oFamilyInstance.Symbol != null)
            {
                // JEZELI JEST PROBLEM Z POZYSKANIEM LUB NIE MOŻNA ZEBRAĆ DANYCH DLA INSTANCJI POSZUKUJE DALEJ W SYMBOLU RODZICA
                if (Math.Abs(Width) < 0.001)
                {
                    oWidthParameter = oFamilyInstance.Symbol.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
                    if (oWidthParameter != null)
                    {
                        if (oWidthParameter.StorageType == StorageType.Double)
                        {
                            Width = oWidthParameter.AsDouble();
                        }
                    }
                }
                if (Math.Abs(Height) < 0.001)
                {
                    oHeightParameter = oFamilyInstance.Symbol.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);
                    if (oHeightParameter != null)
                    {
                        if (oHeightParameter.StorageType == StorageType.Double)
                        {
                            Height = oHeightParameter.AsDouble();
                        }
                    }
                }
            }

            // pierwsze podejście do pomiaru szerokości i wysokości obiektu
            // Szerokosc i wysokosc nie sa do konca parametrami znormalizowanymi - są to nazwy parametrów

            if (oWidthParameter == null)
            {
                // The name lookup runs only when no built-in parameter was found on the instance
                // or, if it was consulted, on the type; its result replaces Width even when it is
                // 0. Example: an instance without FAMILY_WIDTH_PARAM whose type has it at 3 ends
                // with Width 3 and no name lookup.
                Width = GetWidthByName(oFamilyInstance);
            }
            if (oHeightParameter == null)
            {
                Height = GetHeightByName(oFamilyInstance);
            }
        }

        /// <summary>
        /// Looks for a double parameter named Width, first on the instance and then on its type,
        /// and returns the first value found, or 0. The name list is split on semicolons, so
        /// several names in that one string would be tried in order.
        /// </summary>
        private static double GetWidthByName(FamilyInstance oFamilyInstance)
        {
            // najpierw patrzymy w family instance, potem w symbol rodzica
            string sDeterminants = "Width";
            List<string> list = new List<string>(sDeterminants.Split(';'));

            // najpierw patrzymy w family instance
            Parameter oParameter = null;
            foreach (string sParameter in list)
            {
                oParameter = oFamilyInstance.get_Parameter(sParameter);
                if (oParameter != null)
                {
                    if (oParameter.StorageType == StorageType.Double)
                    {
                        return oParameter.AsDouble();
                    }
                }
            }

            // a dopiero potem w symbol rodzica
            foreach (string sParameter in list)
            {
                // The type is read without a null check, so an instance with no type that also
                // lacks the name throws here.
                oParameter = oFamilyInstance.Symbol.get_Parameter(sParameter);
                if (oParameter != null)
                {
                    if (oParameter.StorageType == StorageType.Double)
                    {
                        return oParameter.AsDouble();
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Same lookup as GetWidthByName, for a parameter named Height.
        /// </summary>
        private static double GetHeightByName(FamilyInstance oFamilyInstance)
        {
            // najpierw patrzymy w family instance, potem w symbol rodzica
            string sDeterminants = "Height";
            List<string> list = new List<string>(sDeterminants.Split(';'));

            // najpierw patrzymy w family instance
            Parameter oParameter = null;
            foreach (string sParameter in list)
            {
                oParameter = oFamilyInstance.get_Parameter(sParameter);
                if (oParameter != null)
                {
                    if (oParameter.StorageType == StorageType.Double)
                    {
                        return oParameter.AsDouble();
                    }
                }
            }

            // a dopiero potem w symbol rodzica
            foreach (string sParameter in list)
            {
                oParameter = oFamilyInstance.Symbol.get_Parameter(sParameter);
                if (oParameter != null)
                {
                    if (oParameter.StorageType == StorageType.Double)
                    {
                        return oParameter.AsDouble();
                    }
                }
            }

            return 0;
        }


        /// <summary>
        /// Appends one FoundHosted row; Width and Height are the two values behind the subtracted
        /// area.
        /// </summary>
        private static void AddFoundHostedRow(ref DataTable dtFoundHosted, int zaltezaId, Element ElementObject, double Width, double Height)
        {
            DataRow dr = dtFoundHosted.NewRow();
            dr["zaltezaId"] = zaltezaId;
            dr["ElementObject"] = ElementObject;
            dr["Width"] = Width;
            dr["Height"] = Height;

            dtFoundHosted.Rows.Add(dr);
        }

        /// <summary>
        /// Curtain-wall version of GetWidthAndHeightInWall. Height is the overlap of three vertical
        /// ranges, capped by HeightMax when set. They are: the wall, from its level plus base
        /// offset up by its user height; the curtain wall, from its raised midpoint up by its
        /// height; and the room, from its location point up by its unbounded height. Width is the
        /// curtain wall's length measured along the segment when it runs parallel to the segment
        /// and lies close enough. A curtain wall that is not parallel gets 0.
        /// </summary>
        public static void GetWidthAndHeightInWallForCurtain(Wall oWall, Wall oCurtainWall, Room oRoom,
            ref double Width, ref double Height, DataRow dr, ref double? HeightMax)
        {

            double WallLocationPointMin = 0;
            double WallLocationPointMax = 0;

            // The casts unbox what GetParameterValue returns, so both parameters must come back as
            // boxed doubles.
            double heightWallBoundaryOffset = (double)ElementInfoCS.GetParameterValue(oWall, BuiltInParameter.WALL_BASE_OFFSET);
            double heightWall = (double)ElementInfoCS.GetParameterValue(oWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);

            var lp = oWall.Level.Elevation + heightWallBoundaryOffset;
            var lp_plus = lp + heightWall;

            // The room must have a LocationPoint; otherwise oLocationPoint is null and the next
            // line throws.
            LocationPoint oLocationPoint = oRoom.Location as LocationPoint;
            double locationPointZ = oLocationPoint.Point.Z;

            // Absolute top of the room: its location point height plus its unbounded height.
            double roomHeight = locationPointZ + oRoom.UnboundedHeight;

            XYZ point = null;

            if (oCurtainWall != null)
            {
                // For a wall, Width becomes its length and Height its user height, through the
                // Wall overload below.
                GetWidthAndHeight(oCurtainWall, ref Width, ref Height);

                LocationCurve lc = oCurtainWall.Location as LocationCurve;
                if (!((lc.Curve) is Line))
                    return;

                // The curtain wall's base offset lifts its location line by that amount before the
                // midpoint is taken.
                double heightWallBoundaryOf = (double)ElementInfoCS.GetParameterValue(oCurtainWall, BuiltInParameter.WALL_BASE_OFFSET);

                Line lnMiddleNew = lc.Curve as Line;

                Line lnMiddle = oCurtainWall.Document.Application.Create.NewLineBound(new XYZ(MyGeometry.GetEndPoint(lnMiddleNew, 0).X, MyGeometry.GetEndPoint(lnMiddleNew, 0).Y, MyGeometry.GetEndPoint(lnMiddleNew, 0).Z + heightWallBoundaryOf)
                    , new XYZ(MyGeometry.GetEndPoint(lnMiddleNew, 1).X, MyGeometry.GetEndPoint(lnMiddleNew, 1).Y, MyGeometry.GetEndPoint(lnMiddleNew, 1).Z + heightWallBoundaryOf));

                point = lnMiddle.Evaluate(0.5, true);

                var lp1 = point.Z;
                var lp_plus2 = lp1 + Height;

                // The bottom of the overlap is the higher of the two bottoms, and below, the top
                // is the lower of the two tops. Example: wall 0 to 10 and curtain wall 0 to 8 give
                // 0 to 8. A room from 0 to 9 keeps that, and HeightMax 7 cuts it to 0 to 7, so
                // Height is 7.
                if (lp >= lp1)
                {
                    WallLocationPointMin = lp;
                }
                else
                {
                    WallLocationPointMin = lp1;
                }

                if (lp_plus >= lp_plus2)
                {
                    WallLocationPointMax = lp_plus2;
                }
                else
                {
                    WallLocationPointMax = lp_plus;
                }
            }
            else
            {
                WallLocationPointMin = lp;
                WallLocationPointMax = lp_plus;
            }

            // Clamping to the room's bottom and top, and then to the ceiling cap, keeps only the
            // part inside the room.
            if (WallLocationPointMin <= locationPointZ)
            {
                WallLocationPointMin = locationPointZ;
            }

            if (WallLocationPointMax >= roomHeight)
            {
                WallLocationPointMax = roomHeight;
            }

            if (HeightMax.HasValue)
            {
                if (WallLocationPointMax >= HeightMax && HeightMax.HasValue)
                {
                    WallLocationPointMax = HeightMax.Value;
                }
            }

            // A negative difference means the ranges do not overlap; it is turned into 0 at the
            // end.
            Height = WallLocationPointMax - WallLocationPointMin;

            // wyliczam szerokość dla scian kurtynowych

            if (oCurtainWall != null)
            {
                if (point != null)
                {
                    // The curtain wall's midpoint is lowered to the segment's start height, so the
                    // distance test is horizontal.
                    XYZ parentPoint = new XYZ(point.X, point.Y, double.Parse(dr["LineStartZ"].ToString()));

                    XYZ vector_wall_point1 = new XYZ(double.Parse(dr["LineStartX"].ToString()),
                        double.Parse(dr["LineStartY"].ToString()),
                        double.Parse(dr["LineStartZ"].ToString()));

                    XYZ vector_wall_point2 = new XYZ(double.Parse(dr["LineEndX"].ToString()),
                        double.Parse(dr["LineEndY"].ToString()),
                        double.Parse(dr["LineEndZ"].ToString()));

                    XYZ vect = vector_wall_point2 - vector_wall_point1;
                    XYZ vect2 = vect.Normalize();

                    //sprawdzam czy wektor jest prostopadły do sciany kurtynowej
                    if (Math.Abs((Math.PI / 2) - vect2.AngleTo(oCurtainWall.Orientation)) < 0.001)
                    {
                        // Reached only when the segment direction is at right angles to the
                        // curtain wall's Orientation, that is, when the two run parallel.
                        Autodesk.Revit.Creation.Application appc = oWall.Document.Application.Create;
                        Line lLine = appc.NewLineBound(vector_wall_point1, vector_wall_point2);
                        Line lLineUnbound = appc.NewLineUnbound(vector_wall_point1, vect2);

                        // Foot of the lowered midpoint on the unbounded line through the segment;
                        // the host wall's width is the allowed distance.
                        XYZ projectionPoint = MyGeometry.GetPointProjected(lLineUnbound, parentPoint);

                        if (projectionPoint.DistanceTo(parentPoint) <= oWall.Width)
                        {

                            // The curtain wall is laid out as a span of its full length centred on
                            // that foot. Width becomes the distance between the span's ends
                            // projected onto the bounded segment lLine. Example: a span of 4
                            // centred at x 5 on a segment from 0 to 10 gives ends at 3 and 7 and a
                            // Width of 4.
                            XYZ wall_point1_noramal = projectionPoint + vect2 * Width / 2;
                            XYZ wall_point2_noramal = projectionPoint + vect2 * Width / 2 * -1;


                            XYZ wall_point1_noramal_projected = MyGeometry.GetPointProjected(lLine, wall_point1_noramal);
                            XYZ wall_point2_noramal_projected = MyGeometry.GetPointProjected(lLine, wall_point2_noramal);

                            Width = wall_point1_noramal_projected.DistanceTo(wall_point2_noramal_projected);
                        }
                    }
                    else
                    {
                        Width = 0;
                    }
                }
            }

            // Negative results, from ranges that do not overlap, are reported as 0.
            if (Height <= 0)
            {
                Height = 0;
            }

            if (Width <= 0)
            {
                Width = 0;
            }
        }

        /// <summary>
        /// For a wall, width is its CURVE_ELEM_LENGTH and height its WALL_USER_HEIGHT_PARAM. Each
        /// ref argument is overwritten only when the parameter exists and stores a double.
        /// </summary>
        public static void GetWidthAndHeight(Wall oWall, ref double Width, ref double Height)
        {
            Parameter oWidthParameter = oWall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
            Parameter oHeightParameter = oWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

            if (oWidthParameter != null)
            {
                if (oWidthParameter.StorageType == StorageType.Double)
                {
                    Width = oWidthParameter.AsDouble();
                }
            }
            if (oHeightParameter != null)
            {
                if (oHeightParameter.StorageType == StorageType.Double)
                {
                    Height = oHeightParameter.AsDouble();
                }
            }
        }


        /// <summary>
        /// Looks at the previous and next rows of the same room by zaltezaId, treating the loop as
        /// circular: the first row's predecessor is the last row, and the other way round. It is
        /// true only when both neighbours carry the same wall id.
        /// </summary>
        private static bool Check4Gap(DataTable dtRoomsWalls, int zaltezaId)
        {
            try
            {
                // spradzam czy jest miedzy wejsciowymi punktami linii boundary wiersz w którym ściana by nie wystepowała
                DataView drv = new DataView(dtRoomsWalls, "zaltezaId=" + zaltezaId.ToString(), "", DataViewRowState.CurrentRows);

                // The given zaltezaId must match exactly one row; otherwise there is no gap to
                // judge.
                if (drv.Count != 1)
                    return false;

                int RoomId = int.Parse(drv[0]["RoomId"].ToString());

                // All rows of the same room, ordered by zaltezaId, give the id range used for
                // wrapping round.
                DataView dr2 = new DataView(dtRoomsWalls, "RoomId=" + RoomId.ToString(), "zaltezaId", DataViewRowState.CurrentRows);

                int Count = dr2.Count;

                if (Count == 0)
                    return false;

                // Example: a room with ids 10 to 15. For id 10 the previous row is 15 and the next
                // is 11; for id 15 the previous is 14 and the next is 10.
                int zaltezaIdMin = int.Parse(dr2[0]["zaltezaId"].ToString());
                int zaltezaIdMax = int.Parse(dr2[Count - 1]["zaltezaId"].ToString());

                DataView drvStart = null;
                DataView drvEnd = null;

                // This relies on zaltezaId values of one room being consecutive. A skipped id would
                // make the neighbour view empty, the indexing would throw, and the method would
                // return false.
                if (zaltezaId - 1 >= zaltezaIdMin)
                {
                    drvStart = new DataView(dtRoomsWalls, "zaltezaId=" + (zaltezaId - 1).ToString(), "", DataViewRowState.CurrentRows);
                }
                else
                {
                    drvStart = new DataView(dtRoomsWalls, "zaltezaId=" + zaltezaIdMax.ToString(), "", DataViewRowState.CurrentRows);

                }

                if (zaltezaId + 1 <= zaltezaIdMax)
                {
                    drvEnd = new DataView(dtRoomsWalls, "zaltezaId=" + (zaltezaId + 1).ToString(), "", DataViewRowState.CurrentRows);
                }
                else
                {
                    drvEnd = new DataView(dtRoomsWalls, "zaltezaId=" + zaltezaIdMin.ToString(), "", DataViewRowState.CurrentRows);

                }


                // A neighbour with no WallId, another gap, gives an empty string that int.Parse
                // rejects; the catch then returns false. So a gap is not filled while either
                // neighbour still has no wall.
                int wIdStart = int.Parse(drvStart[0]["WallId"].ToString());
                int wIdEnd = int.Parse(drvEnd[0]["WallId"].ToString());

                if (wIdStart == wIdEnd)
                    return true;

                return false;
            }
            catch (Exception er)
            {
            }
            return false;
        }

        /// <summary>
        /// Adds a gap row to both tables for a segment with no bounding element. The row holds the
        /// room, curve type, lengths and, for lines and arcs, endpoints, but no wall. Display
        /// lengths are converted with oDisplayUnitType and rounded to three decimals; calculation
        /// values stay in internal feet.
        /// </summary>
        static private void AddRoomsWallsRowEmptyElement(ExternalCommandData commandData,
            ref DataTable dtDisplyData, ref DataTable dtRoomsWalls,
            ref DataTable dtHostedObjects, ref DataTable dtDoors, ref DataTable dtWindows, ref DataTable dtGenericModels,
            ref Autodesk.Revit.DB.Architecture.BoundarySegment oBoundarySegment, ref int zaltezaId,
            ref System.Collections.IEnumerator iter1,
            ref Room oRoom, DisplayUnitType oDisplayUnitType)
        {
            // Both rows are created together so the display and calculation tables always gain the
            // same zaltezaId.
            DataRow rDisplay = dtDisplyData.NewRow();
            DataRow rCalculation = dtRoomsWalls.NewRow();


            rDisplay["zaltezaId"] = zaltezaId;
            rCalculation["zaltezaId"] = zaltezaId;

            // Rows without a boundary element still get an zaltezaId and geometry, so the neighbour
            // matching in SetWallData can assign them a wall later.
            if (iter1.Current is Autodesk.Revit.DB.Architecture.BoundarySegment)
            {
                rDisplay["RoomId"] = oRoom.Id.IntegerValue;
                rDisplay["RoomElement"] = oRoom;
                rCalculation["RoomId"] = oRoom.Id.IntegerValue;
                rCalculation["RoomElement"] = oRoom;

                // Only the display row stores the room number.
                rDisplay["RoomNumber"] = oRoom.Number;

                if (oBoundarySegment.Curve != null)
                {
                    rDisplay["CurveType"] = oBoundarySegment.Curve.ToString();

                    if (oBoundarySegment.Curve is Line)
                    {
                        Line oLine = oBoundarySegment.Curve as Line;
                        // ApproximateLength and Length are both shown; the calculation row keeps
                        // only the exact length.
                        rDisplay["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.ApproximateLength), 3);
                        rDisplay["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.Length), 3);
                        rDisplay["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        rCalculation["Length"] = oLine.Length;
                        rCalculation["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                        rCalculation["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                        rCalculation["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                        rCalculation["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                        rCalculation["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                        rCalculation["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                        rCalculation["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;

                    }
                    else if (oBoundarySegment.Curve is Arc)
                    {
                        // Arcs store their endpoints too, so a gap closed by an arc can still be
                        // matched by endpoint in SetWallData.
                        Arc oLine = oBoundarySegment.Curve as Arc;
                        rDisplay["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.ApproximateLength), 3);
                        rDisplay["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.Length), 3);
                        rDisplay["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        rCalculation["Length"] = oLine.Length;
                        rCalculation["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                        rCalculation["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                        rCalculation["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                        rCalculation["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                        rCalculation["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                        rCalculation["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                        rCalculation["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;

                    }

                    rCalculation["BoundaryCurve"] = oBoundarySegment.Curve;
                }

            }

            dtDisplyData.Rows.Add(rDisplay);
            dtRoomsWalls.Rows.Add(rCalculation);

            // zaltezaId is incremented for every row, whatever its kind, which keeps ids consecutive
            // within the room as Check4Gap expects.
            zaltezaId++;
        }

        /// <summary>
        /// Adds a row pair for a segment bounded by a model curve, with the curve's id in WallId,
        /// so filters on WallId treat it like a bounded segment. No hosted objects are recorded.
        /// CalculateArea skips the row because its element is not a Wall, so it gets no area, and
        /// SetWallData does not accept it as a neighbour for a gap.
        /// </summary>
        static private void AddRoomsModelCurveRow(ExternalCommandData commandData,
            ref DataTable dtDisplyData, ref DataTable dtRoomsWalls,
            ref DataTable dtHostedObjects, ref DataTable dtDoors, ref DataTable dtWindows, ref DataTable dtGenericModels,
            ref Autodesk.Revit.DB.Architecture.BoundarySegment oBoundarySegment, ref int zaltezaId,
            ref System.Collections.IEnumerator iter1,
            ref Room oRoom, DisplayUnitType oDisplayUnitType)
        {

            DataRow rDisplay = dtDisplyData.NewRow();
            DataRow rCalculation = dtRoomsWalls.NewRow();

            // The caller has already checked that the element is a ModelCurve, so the cast gives a
            // non-null curve.
            ModelCurve oModelCurve = oBoundarySegment.Element as ModelCurve;

            rDisplay["ElementType"] = oBoundarySegment.Element.ToString();
            rDisplay["WallId"] = oModelCurve.Id.IntegerValue;
            rDisplay["WallElement"] = oModelCurve;

            rCalculation["WallId"] = oModelCurve.Id.IntegerValue;
            rCalculation["WallElement"] = oModelCurve;

            // WallHeight stays empty when the curve has no such parameter.
            Parameter oHeightParameter = oModelCurve.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

            if (oHeightParameter != null)
            {
                if (oHeightParameter.StorageType == StorageType.Double)
                {
                    rCalculation["WallHeight"] = oHeightParameter.AsDouble();
                }
            }

            rDisplay["zaltezaId"] = zaltezaId;
            rCalculation["zaltezaId"] = zaltezaId;

            if (iter1.Current is Autodesk.Revit.DB.Architecture.BoundarySegment)
            {
                rDisplay["RoomId"] = oRoom.Id.IntegerValue;
                rDisplay["RoomElement"] = oRoom;
                rCalculation["RoomId"] = oRoom.Id.IntegerValue;
                rCalculation["RoomElement"] = oRoom;

                rDisplay["RoomNumber"] = oRoom.Number;

                if (oBoundarySegment.Curve != null)
                {
                    rDisplay["CurveType"] = oBoundarySegment.Curve.ToString();

                    if (oBoundarySegment.Curve is Line)
                    {
                        Line oLine = oBoundarySegment.Curve as Line;
                        rDisplay["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.ApproximateLength), 3);
                        rDisplay["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.Length), 3);
                        rDisplay["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        rCalculation["Length"] = oLine.Length;
                        rCalculation["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                        rCalculation["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                        rCalculation["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                        rCalculation["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                        rCalculation["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                        rCalculation["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                        rCalculation["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;

                    }
                    else if (oBoundarySegment.Curve is Arc)
                    {
                        Arc oLine = oBoundarySegment.Curve as Arc;
                        rDisplay["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.ApproximateLength), 3);
                        rDisplay["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.Length), 3);
                        rDisplay["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        rCalculation["Length"] = oLine.Length;
                        rCalculation["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                        rCalculation["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                        rCalculation["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                        rCalculation["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                        rCalculation["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                        rCalculation["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                        rCalculation["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;

                    }

                    rCalculation["BoundaryCurve"] = oBoundarySegment.Curve;
                }

            }
            dtDisplyData.Rows.Add(rDisplay);
            dtRoomsWalls.Rows.Add(rCalculation);

            zaltezaId++;

        }
        /// <summary>
        /// Adds the display and calculation rows for a wall segment, including type, user height
        /// and endpoints. It also records the wall's doors, windows and generic models in
        /// HostedObjects under the same zaltezaId. Lines and arcs are handled alike, except for
        /// which SetDistance2HostedObject overload is called.
        /// </summary>
        static private void AddRoomsWallsRow(ExternalCommandData commandData,
            ref DataTable dtDisplyData, ref DataTable dtRoomsWalls,
            ref DataTable dtHostedObjects, ref DataTable dtDoors, ref DataTable dtWindows, ref DataTable dtGenericModels,
            ref Autodesk.Revit.DB.Architecture.BoundarySegment oBoundarySegment, ref int zaltezaId,
            ref System.Collections.IEnumerator iter1,
            ref Room oRoom, DisplayUnitType oDisplayUnitType)
        {

            DataRow rDisplay = dtDisplyData.NewRow();
            DataRow rCalculation = dtRoomsWalls.NewRow();

            // The caller has already checked that the element is a Wall.
            Wall oWall = oBoundarySegment.Element as Wall;

            rDisplay["ElementType"] = oBoundarySegment.Element.ToString();
            rDisplay["WallId"] = oWall.Id.IntegerValue;
            rDisplay["WallElement"] = oWall;
            rCalculation["WallId"] = oWall.Id.IntegerValue;
            rCalculation["WallElement"] = oWall;

            Parameter oHeightParameter = oWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

            if (oHeightParameter != null)
            {
                if (oHeightParameter.StorageType == StorageType.Double)
                {
                    rCalculation["WallHeight"] = oHeightParameter.AsDouble();
                }
            }

            rDisplay["zaltezaId"] = zaltezaId;
            rCalculation["zaltezaId"] = zaltezaId;

            // The type columns stay empty when the wall has no type.
            if (oWall.WallType != null)
            {
                rCalculation["WallTypeId"] = oWall.WallType.Id.IntegerValue;
                rCalculation["WallTypeElement"] = oWall.WallType;
                rDisplay["WallTypeName"] = oWall.WallType.Name;
                rDisplay["WallTypeElement"] = oWall.WallType;

                rCalculation["WallTypeName"] = oWall.WallType.Name;
            }

            if (iter1.Current is Autodesk.Revit.DB.Architecture.BoundarySegment)
            {
                rDisplay["RoomId"] = oRoom.Id.IntegerValue;
                rDisplay["RoomElement"] = oRoom;
                rCalculation["RoomId"] = oRoom.Id.IntegerValue;
                rCalculation["RoomElement"] = oRoom;

                rDisplay["RoomNumber"] = oRoom.Number;

                if (oBoundarySegment.Curve != null)
                {

                    rDisplay["CurveType"] = oBoundarySegment.Curve.ToString();

                    if (oBoundarySegment.Curve is Line)
                    {
                        Line oLine = oBoundarySegment.Curve as Line;
                        rDisplay["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.ApproximateLength), 3);
                        rDisplay["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.Length), 3);
                        rDisplay["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        rCalculation["Length"] = oLine.Length;
                        rCalculation["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                        // Hosted objects must be written before zaltezaId is incremented at the
                        // end, because they share this row's id and CalculateArea joins on it.
                        SetDistance2HostedObject(commandData, dtHostedObjects, dtDoors, oLine, oWall, oRoom, zaltezaId);
                        SetDistance2HostedObject(commandData, dtHostedObjects, dtWindows, oLine, oWall, oRoom, zaltezaId);
                        SetDistance2HostedObject(commandData, dtHostedObjects, dtGenericModels, oLine, oWall, oRoom, zaltezaId);

                        rCalculation["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                        rCalculation["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                        rCalculation["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                        rCalculation["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                        rCalculation["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                        rCalculation["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;

                    }
                    else if (oBoundarySegment.Curve is Arc)
                    {
                        Arc oLine = oBoundarySegment.Curve as Arc;
                        rDisplay["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.ApproximateLength), 3);
                        rDisplay["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oLine.Length), 3);
                        rDisplay["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, oRoom.UnboundedHeight), 3);

                        rCalculation["Length"] = oLine.Length;
                        rCalculation["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                        // The arc overload measures distances to the arc and stores neither
                        // HostElement nor the projected point.
                        SetDistance2HostedObject(commandData, dtHostedObjects, dtDoors, oLine, oWall, oRoom, zaltezaId);
                        SetDistance2HostedObject(commandData, dtHostedObjects, dtWindows, oLine, oWall, oRoom, zaltezaId);
                        SetDistance2HostedObject(commandData, dtHostedObjects, dtGenericModels, oLine, oWall, oRoom, zaltezaId);

                        rCalculation["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                        rCalculation["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                        rCalculation["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                        rCalculation["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                        rCalculation["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                        rCalculation["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;

                    }

                    rCalculation["BoundaryCurve"] = oBoundarySegment.Curve;
                }

            }
            dtDisplyData.Rows.Add(rDisplay);
            dtRoomsWalls.Rows.Add(rCalculation);

            zaltezaId++;

        }

        /// <summary>
        /// Arc version of the Line overload. Coordinates are read through ToString and
        /// double.Parse, so a DBNull value gives a FormatException rather than an
        /// InvalidCastException. The height band uses the room's UnboundedHeight directly, and a
        /// match on the second test only sets Qualified.
        /// </summary>
        static public void SetDistance2HostedObject(ExternalCommandData commandData, DataTable dtHostedObjects,
            DataTable dtFamilyInstances, Arc oArc, Wall oWall, Room oRoom, int zaltezaId)
        {

            // As in the Line overload, the DefaultView filter stays set to this wall after the
            // call.
            DataView dvHostObjcects = dtFamilyInstances.DefaultView;
            dvHostObjcects.RowFilter = "HostId=" + oWall.Id.IntegerValue.ToString();
            foreach (DataRowView drv in dvHostObjcects)
            {
                XYZ point = commandData.Application.Application.Create.NewXYZ(
                    double.Parse(drv.Row["LocationPointX"].ToString()),
                    double.Parse(drv.Row["LocationPointY"].ToString()),
                    double.Parse(drv.Row["LocationPointZ"].ToString())
                    );
                // Arc.Distance gives the shortest distance from the point to the arc.
                double distance = oArc.Distance(point);

                DataRow dataRow = dtHostedObjects.NewRow();
                dataRow["Type"] = dtFamilyInstances.TableName;
                dataRow["zaltezaId"] = zaltezaId;
                dataRow["HostId"] = oWall.Id.IntegerValue;
                dataRow["HostedId"] = drv.Row["Id"];
                dataRow["HostedElement"] = drv.Row["ElementObject"];

                if (oWall.Width > distance)
                    dataRow["Qualified"] = true;
                else
                {
                    // Same band as the Line overload: from the arc's start height up to the room
                    // height minus 0.01.
                    if (point.Z >= MyGeometry.GetEndPoint(oArc, 0).Z && point.Z <= MyGeometry.GetEndPoint(oArc, 0).Z + oRoom.UnboundedHeight - 0.01)
                    {
                        XYZ point2 = commandData.Application.Application.Create.NewXYZ(point.X, point.Y, MyGeometry.GetEndPoint(oArc, 0).Z);
                        distance = oArc.Distance(point2);
                        if (oWall.Width > distance)
                        {
                            dataRow["Qualified"] = true;
                        }
                    }
                }
                // The last distance computed is stored, the horizontal one whenever the second
                // test ran.
                dataRow["Distance2Host"] = distance;

                dtHostedObjects.Rows.Add(dataRow);
            }

        }

        /// <summary>
        /// Returns the part of a boundary row's segment that an object line oLine covers at height
        /// calculatingPointZ, or null. The object's bounding box must span that height within
        /// 0.001. Both ends of oLine are projected onto the segment. If either end lies within the
        /// wall width plus WallWidthAddition of its projection, the covered part is cut from that
        /// projection. Otherwise the projections are projected back onto oLine to find an overlap.
        /// </summary>
        public static Line GetHostedObjectLine(ref Element oWallHosted, ref Wall oWallMain, ref Room room, Line oLine, ref DataRow dr,
            Double calculatingPointZ, Double WallWidthAddition = 0)
        {
            BoundingBoxXYZ bb = oWallHosted.get_BoundingBox(null);

            if (bb != null)
            {
                // jezeli znalezione okno osadzone w scianie przechodzi przez plaszczyzne wzgledem ktorej liczę pole powierzchni
                if (bb.Min.Z - 0.001 < calculatingPointZ && bb.Max.Z + 0.001 > calculatingPointZ)
                {
                    // The limit is the wall width plus WallWidthAddition, compared with each end's
                    // distance from the segment.
                    Double iHalfWidth = (oWallMain.Width + WallWidthAddition);

                    // The segment from the row is rebuilt at calculatingPointZ so that all
                    // projections happen in one horizontal plane.
                    XYZ p1 = new XYZ((double)dr["LineStartX"], (double)dr["LineStartY"], calculatingPointZ);
                    XYZ p2 = new XYZ((double)dr["LineEndX"], (double)dr["LineEndY"], calculatingPointZ);

                    Line line1 = room.Document.Application.Create.NewLineBound(p1, p2);

                    // The ends of oLine are moved to the same height for the same reason.
                    XYZ p11 = new XYZ(MyGeometry.GetEndPoint(oLine, 0).X, MyGeometry.GetEndPoint(oLine, 0).Y, calculatingPointZ);
                    XYZ p21 = new XYZ(MyGeometry.GetEndPoint(oLine, 1).X, MyGeometry.GetEndPoint(oLine, 1).Y, calculatingPointZ);

                    XYZ p111 = MyGeometry.GetPointProjected(line1, p11);
                    XYZ p211 = MyGeometry.GetPointProjected(line1, p21);

                    // jezeli punkty p111 i p211 sa takie same - nie ma linii
                    if (Math.Abs(p111.DistanceTo(p211)) < 0.001)
                    { // nie ma potrzeby omawiania takiego obiektu dla danej sciany
                        // Both ends project to one point, for example when oLine is at right
                        // angles to the segment, so the object covers no length of it.
                        return null;
                    }

                    XYZ point111 = null;
                    XYZ point211 = null;

                    if (p11.DistanceTo(p111) < iHalfWidth)
                        point111 = p111; // rzutowany punkt nalezy do przedzialu szerokosci obiektu

                    if (p21.DistanceTo(p211) < iHalfWidth)
                        point211 = p211; // rzutowany punkt nalezy do przedzialu szerokosci obiektu

                    // Case one: at least one end of oLine is close to the segment. Example:
                    // segment (0,0) to (10,0), wall width 1, oLine (2,0.3) to (6,4). The first end
                    // is 0.3 away and the second 4, so the result runs from (2,0) to the segment
                    // end (10,0).
                    if (point111 != null | point211 != null)
                    {
                        // CASE NR 1 - linia rzutowana nalezy calkowicie lub przynajmniej jeden rzutowany punkt nalezy do sciany

                        Line ln3 = null;

                        if (point111 != null && point211 == null)
                        {
                            ln3 = room.Document.Application.Create.NewLineBound(MyGeometry.GetPointProjected(line1, p111), p2);

                            return ln3;
                        }
                        else if (point111 == null && point211 != null)
                        {
                            ln3 = room.Document.Application.Create.NewLineBound(p1, MyGeometry.GetPointProjected(line1, p211));

                            return ln3;
                        }
                        else
                        {   // wtedy dla przeciecia obu linii z dopuszczeniem Ofset musze szukac odległosci miedzy punktami

                            // Both ends are close: the result runs between the two projections,
                            // starting with the one nearer the first end of oLine.
                            ln3 = null;
                            Double d1 = p11.DistanceTo(p111);
                            Double d2 = p11.DistanceTo(p211);

                            if (d1 < d2)
                            {
                                ln3 = room.Document.Application.Create.NewLineBound(p111, p211);
                            }
                            else
                            {
                                ln3 = room.Document.Application.Create.NewLineBound(p211, p111);
                            }

                            return ln3;
                        }

                    }
                    else
                    {
                        // CASE NR 2 - wiekszy bok nalezy cakowicie do sciany lub jego część

                        Line ln3 = oWallMain.Document.Application.Create.NewLineBound(p11, p21);

                        // Case two: neither end is close. The projections on the segment are
                        // projected back onto oLine to see whether the two lines overlap along
                        // their length.
                        XYZ p111R = MyGeometry.GetPointProjected(ln3, p111);
                        XYZ p211R = MyGeometry.GetPointProjected(ln3, p211);

                        if (Math.Abs(p111R.DistanceTo(p211R)) < 0.001)
                        { // nie ma potrzeby omawiania takiego obiektu dla danej sciany
                            return null;
                        }

                        // Both back-projections must lie within the limit of oLine's ends;
                        // otherwise the method ends with null.
                        if (p11.DistanceTo(p111R) < iHalfWidth & p21.DistanceTo(p211R) < iHalfWidth)
                        {
                            double d1 = room.Document.Application.Create.NewLineBound(p11, p111).Length;
                            double d2 = room.Document.Application.Create.NewLineBound(p21, p211).Length;

                            Line ln4 = null;

                            // Equal distances of both ends from the segment mean oLine runs
                            // parallel to it, so the covered part is the span between the
                            // back-projections. Otherwise the result runs from the segment's start
                            // to the back-projection of the end nearer the segment.
                            if (Math.Abs(d1 - d2) < 0.001)
                            { // normalny progress dla obiektu : A, B, C, D
                                ln4 = oWallMain.Document.Application.Create.NewLineBound(p111R, p211R);
                            }
                            else
                            {   // obiekt : A, B, B2, A2
                                if (Math.Abs(d1 - d2) > 0.001)
                                {
                                    if (d1 < d2)
                                    {
                                        XYZ p1MX = MyGeometry.GetPointProjected(ln3, p111);
                                        ln4 = oWallMain.Document.Application.Create.NewLineBound(MyGeometry.GetEndPoint(line1, 0), p1MX);
                                    }
                                    else
                                    {
                                        XYZ p2MX = MyGeometry.GetPointProjected(ln3, p211);
                                        ln4 = oWallMain.Document.Application.Create.NewLineBound(MyGeometry.GetEndPoint(line1, 0), p2MX);
                                    }

                                    return ln4;
                                }
                            }

                            return ln4;
                        }

                    }

                }
            }

            // Objects that do not reach calculatingPointZ, or have no bounding box, give null.
            return null;

        }

        /// <summary>
        /// Metoda uzyskuje szerokość i wysokość .
        /// </summary>
        /// <param name="oWall"></param>
        /// <param name="oFamilyInstance"></param>
        /// <param name="oRoom"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="dr"></param>
        /// <param name="HeightMax"></param>
        public static void GetWidthAndHeightInWall(Wall oWall, FamilyInstance oFamilyInstance, Room oRoom,
            ref double Width, ref double Height, DataRow dr, ref double? HeightMax, Double WallWidthAddition = 0)
        {

            // Computes the width and height of an instance within a wall segment, or, with a null
            // instance, the wall's height inside the room. Height is the overlap of the wall
            // range, the instance range and the room range, capped by HeightMax, as in the curtain
            // version; the instance range runs from its location point up by its height. Width is
            // the instance width along the segment, or 0 unless two conditions hold. Its
            // FacingOrientation must be at right angles to the segment, and its location must lie
            // within the wall width plus WallWidthAddition.
            double WallLocationPointMin = 0;
            double WallLocationPointMax = 0;

            // The casts unbox what GetParameterValue returns, so both wall parameters must come
            // back as boxed doubles.
            double heightWallBoundaryOffset = (double)ElementInfoCS.GetParameterValue(oWall, BuiltInParameter.WALL_BASE_OFFSET);
            double heightWall = (double)ElementInfoCS.GetParameterValue(oWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);

            var lp = oWall.Level.Elevation + heightWallBoundaryOffset;
            var lp_plus = lp + heightWall;

            // The room must have a LocationPoint; its Z is the bottom of the room range.
            LocationPoint oLocationPoint = oRoom.Location as LocationPoint;
            double locationPointZ = oLocationPoint.Point.Z;

            double roomHeight = locationPointZ + oRoom.UnboundedHeight;

            if (oFamilyInstance != null)
            {
                // InsertBeam.Util.GetWidthAndHeight fills Width and Height for the instance
                // through the same ref arguments.
                InsertBeam.Util.GetWidthAndHeight(oFamilyInstance, ref Width, ref Height);

                // The instance must have a LocationPoint; its Z is the bottom of the opening.
                LocationPoint oLocationChild = oFamilyInstance.Location as LocationPoint;
                var lp1 = oLocationChild.Point.Z;
                var lp_plus2 = lp1 + Height;

                // The higher of the two bottoms and, below, the lower of the two tops bound the
                // opening's part within the wall.
                if (lp >= lp1)
                {
                    WallLocationPointMin = lp;
                }
                else
                {
                    WallLocationPointMin = lp1;
                }

                if (lp_plus >= lp_plus2)
                {
                    WallLocationPointMax = lp_plus2;
                }
                else
                {
                    WallLocationPointMax = lp_plus;
                }
            }
            else
            {
                WallLocationPointMin = lp;
                WallLocationPointMax = lp_plus;
            }
            // Then the room's bottom and top, and the ceiling cap when present, cut the range
            // further.
            if (WallLocationPointMin <= locationPointZ)
            {
                WallLocationPointMin = locationPointZ;
            }

            if (WallLocationPointMax >= roomHeight)
            {
                WallLocationPointMax = roomHeight;
            }

            if (HeightMax.HasValue)
            {
                if (WallLocationPointMax >= HeightMax && HeightMax.HasValue)
                {
                    WallLocationPointMax = HeightMax.Value;
                }
            }

            // Height is the clamped overlap; a negative value is turned into 0 at the end.
            Height = WallLocationPointMax - WallLocationPointMin;

            if (oFamilyInstance != null)
            {
                // With a null instance, Width is left as passed in, apart from the clamp at the
                // end.
                XYZ parentPoint = MyElement.GetElementLocationPoint(oFamilyInstance);
                if (parentPoint != null)
                {
                    // The instance point is lowered to the segment's start height, so the distance
                    // measured is horizontal.
                    XYZ group_point = new XYZ(parentPoint.X, parentPoint.Y, (double)dr["LineStartZ"]);

                    XYZ vector_wall_point1 = new XYZ((double)dr["LineStartX"], (double)dr["LineStartY"], (double)dr["LineStartZ"]);
                    XYZ vector_wall_point2 = new XYZ((double)dr["LineEndX"], (double)dr["LineEndY"], (double)dr["LineEndZ"]);
                    XYZ vect = vector_wall_point2 - vector_wall_point1;

                    XYZ vect2 = vect.Normalize();

                    //sprawdzam czy wektor jest prostopadły do sciany
                    if (Math.Abs((Math.PI / 2) - vect2.AngleTo(oFamilyInstance.FacingOrientation)) < 0.001)
                    {
                        // Reached only when the instance faces at right angles to the segment,
                        // which is how an opening sits in a wall along this boundary.
                        Autodesk.Revit.Creation.Application appc = oWall.Document.Application.Create;
                        Line lLine = appc.NewLineBound(vector_wall_point1, vector_wall_point2);
                        Line lLineUnbound = appc.NewLineUnbound(vector_wall_point1, vect2);

                        XYZ projectionPoint = MyGeometry.GetPointProjected(lLineUnbound, group_point);

                        // Example: a wall width of 0.8 with no addition accepts a point up to 0.8
                        // from the segment line. With the addition of 3, used for neighbouring and
                        // room openings, the limit becomes 3.8.
                        if (projectionPoint.DistanceTo(group_point) <= oWall.Width + WallWidthAddition)
                        {

                            // Same span construction as in the curtain version: the width is
                            // centred on the foot, the ends are projected onto the bounded
                            // segment, and Width is set to their distance.
                            XYZ wall_point1_noramal = projectionPoint + vect2 * Width / 2;
                            XYZ wall_point2_noramal = projectionPoint + vect2 * Width / 2 * -1;

                            XYZ wall_point1_noramal_projected = MyGeometry.GetPointProjected(lLine, wall_point1_noramal);
                            XYZ wall_point2_noramal_projected = MyGeometry.GetPointProjected(lLine, wall_point2_noramal);

                            Width = wall_point1_noramal_projected.DistanceTo(wall_point2_noramal_projected);
                        }
                        else
                        {
                            // An instance too far from this segment contributes no width, so its
                            // area is 0.
                            Width = 0;
                        }
                    }
                    else
                    {
                        // An instance not facing across the segment also contributes no width.
                        Width = 0;
                    }
                }
            }

            if (Height <= 0)
            {
                Height = 0;
            }
            if (Width <= 0)
            {
                Width = 0;
            }
        }



        /// <summary>
        /// Adds each wall of curtain kind in the active or given document to oDataTable, with its
        /// id and element. When the table has a Location column, the midpoint of the wall's
        /// location line is stored as the location point. No HostId is written, so
        /// SetDistance2HostedObject never selects these rows; they reach the area calculation
        /// through the NotHosted sampling. An exception on one wall skips that wall.
        /// </summary>
        static public void GetCurtainWalls(UIApplication oApplication, DataTable oDataTable, 
            Autodesk.Revit.DB.Document linkedDocument = null)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
            System.Collections.IEnumerator iter1 = null;

            if (linkedDocument == null)
            {
                FilteredElementCollector collector = new FilteredElementCollector(oApplication.ActiveUIDocument.Document);
                iter1 = collector.WherePasses(filter).GetEnumerator();
            }
            else
            {
                FilteredElementCollector collector = new FilteredElementCollector(
                    linkedDocument);
                iter1 = collector.WherePasses(filter).GetEnumerator();
            }

            while (iter1.MoveNext())
            {
                try
                {
                    if (iter1.Current is Wall)
                    {
                        Wall oCurtainWall = iter1.Current as Wall;

                        // Only walls whose type kind is Curtain are listed; basic and stacked
                        // walls are passed over.
                        if (oCurtainWall.WallType.Kind == WallKind.Curtain)
                        {
                            DataRow dr = oDataTable.NewRow();
                            dr["Id"] = oCurtainWall.Id.IntegerValue;
                            dr["ElementObject"] = oCurtainWall;

                            // The location point columns are written only when the Location column
                            // exists, although Location itself is left empty here.
                            if (oDataTable.Columns.Contains("Location"))
                            {
                                LocationCurve oLocationCurve = oCurtainWall.Location as LocationCurve;
                                Line oLine = oLocationCurve.Curve as Line;

                                XYZ location = (MyGeometry.GetEndPoint(oLine, 0) + MyGeometry.GetEndPoint(oLine, 1)) / 2;

                                dr["LocationPointX"] = location.X;
                                dr["LocationPointY"] = location.Y;
                                dr["LocationPointZ"] = location.Z;
                            }

                            oDataTable.Rows.Add(dr);
                        }
                    }
                }
                catch (Exception er)
                {
                }
            }
        }

        /// <summary>
        /// Creates the NotHosted table from the Doors, Windows and GenericModels tables and adds it
        /// to dsCalculation. All three tables must already be in the DataSet and filled. Adding
        /// NotHosted a second time to the same DataSet would throw DuplicateNameException.
        /// CalculateArea reads the table by name.
        /// </summary>
        public static void SetNotHostedHolesData(ExternalCommandData commandData, ref DataSet dsCalculation)
        {
            DataTable dtNotHosted = new DataTable("NotHosted");

            dtNotHosted.Columns.Add("RoomId", typeof(int));
            dtNotHosted.Columns.Add("RoomElement", typeof(Element));
            dtNotHosted.Columns.Add("FamilyInstanceId", typeof(int));
            dtNotHosted.Columns.Add("FamilyInstanceElement", typeof(Element));
            dtNotHosted.Columns.Add("FamilyInstanceHostId", typeof(int));
            dtNotHosted.Columns.Add("FamilyInstanceHostElement", typeof(Element));
            dtNotHosted.Columns.Add("FaceOriented", typeof(bool));
            dtNotHosted.Columns.Add("X", typeof(double));
            dtNotHosted.Columns.Add("Y", typeof(double));
            dtNotHosted.Columns.Add("Z", typeof(double));

            // The rows are read through Rows below, which ignores view filters; clearing the
            // filters leaves the three default views unfiltered for later readers.
            dsCalculation.Tables["Doors"].DefaultView.RowFilter = "";
            dsCalculation.Tables["Windows"].DefaultView.RowFilter = "";
            dsCalculation.Tables["GenericModels"].DefaultView.RowFilter = "";

            DataTable dtDoors = dsCalculation.Tables["Doors"];
            DataTable dtWindows = dsCalculation.Tables["Windows"];
            DataTable dtGenericModels = dsCalculation.Tables["GenericModels"];

            // The three categories are sampled one after another into the same NotHosted table.
            CalculateNotHostedHolesData(commandData, ref dtDoors, ref dtNotHosted);
            CalculateNotHostedHolesData(commandData, ref dtWindows, ref dtNotHosted);
            CalculateNotHostedHolesData(commandData, ref dtGenericModels, ref dtNotHosted);

            dsCalculation.Tables.Add(dtNotHosted);
        }

        /// <summary>
        /// For each ceiling in the active or given document, triangulates every face of every solid
        /// in its geometry and asks the document which room contains each triangle corner. Each
        /// distinct room found gives one RoomCeilings row with the ceiling and its
        /// CEILING_HEIGHTABOVELEVEL_PARAM offset. The offset is left empty when that parameter is
        /// missing or not a double. The work grows with three room lookups per triangle.
        /// </summary>
        public static void GetRoomCeilings(UIApplication oApplication, ref DataTable oDataTable, 
            Autodesk.Revit.DB.Document linkedDocument = null)
        {
            Autodesk.Revit.Creation.Application appc = oApplication.Application.Create;

            Options opt = null;
            opt = appc.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;

            ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Ceilings);

            Autodesk.Revit.DB.Document oDocumentTarget = null;

            if (linkedDocument == null)
            {
                oDocumentTarget = oApplication.ActiveUIDocument.Document;
            }
            else
            {
                oDocumentTarget = linkedDocument;
            }

            FilteredElementCollector collector = new FilteredElementCollector(
                oDocumentTarget);

            // The collector returns elements of the ceiling category; the Element test below only
            // guards the cast.
            System.Collections.IEnumerator iter1 = collector.WherePasses(filter).GetEnumerator();
            while (iter1.MoveNext())
            {
                if (iter1.Current is Element)
                {
                    Element oElement = iter1.Current as Element;

                    // Rooms are collected per ceiling, so a room touched by many triangles gets
                    // one row.
                    Dictionary<int, Room> foundRooms = new Dictionary<int, Room>();
                    GeometryElement geomEle = oElement.get_Geometry(opt);

                    if (geomEle != null)
                    {
                        foreach (GeometryObject geometryObject in geomEle.Objects)
                        {
                            Solid geometrySolid = geometryObject as Solid;
                            if (geometrySolid != null)
                            {
                                foreach (Face face in geometrySolid.Faces)
                                {
                                    // Check the triangles of every face.
                                    // Triangulate the faces.
                                    Autodesk.Revit.DB.Mesh faceMesh = face.Triangulate();
                                    // The three vertices of each triangle are tested, with sides
                                    // counting from 0 to 2.
                                    for (int q = 0; q <= faceMesh.NumTriangles - 1; q++)
                                    {
                                        Autodesk.Revit.DB.MeshTriangle currentTriangle = faceMesh.get_Triangle(q);
                                        int sides = 0;
                                        while (sides <= 2)
                                        {
                                            XYZ corner = currentTriangle.get_Vertex(sides);
                                            Autodesk.Revit.DB.Architecture.Room foundRoom = oDocumentTarget.GetRoomAtPoint(corner);
                                            if (foundRoom != null)
                                            {
                                                if (!foundRooms.ContainsKey(foundRoom.Id.IntegerValue))
                                                    foundRooms.Add(foundRoom.Id.IntegerValue, foundRoom);
                                            }
                                            sides++;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // One row per room and ceiling pair; GetRoomHeight2Ceiling later picks the
                    // lowest offset per room.
                    foreach (KeyValuePair<int, Autodesk.Revit.DB.Architecture.Room> kvp in foundRooms)
                    {
                        DataRow dr = oDataTable.NewRow();

                        dr["RoomId"] = kvp.Value.Id.IntegerValue;
                        dr["RoomElement"] = kvp.Value;
                        dr["CeilingId"] = oElement.Id.IntegerValue;
                        dr["CeilingElement"] = oElement;

                        Parameter oParameter = oElement.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
                        if (oParameter != null)
                        {
                            if (oParameter.StorageType == StorageType.Double)
                            {
                                dr["CeilingOffset"] = oParameter.AsDouble();
                            }
                        }

                        oDataTable.Rows.Add(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Samples each element of the table in both directions of its facing, and adds NotHosted
        /// rows for each room found when a direction reaches more than one distinct result. The
        /// facing is FacingOrientation for family instances and Orientation for walls. Other
        /// elements, elements without a bounding box, and any row that throws are skipped. Rows
        /// from the facing direction are marked FaceOriented true and the others false, so one
        /// element can appear twice for the same room.
        /// </summary>
        public static void CalculateNotHostedHolesData(ExternalCommandData commandData, ref DataTable dtFamilyInstanceData, ref DataTable dtNotHosted)
        {
            XYZ orient = null;

            foreach (DataRow dr in dtFamilyInstanceData.Rows)
            {
                try
                {
                    // Reset so that an element without a facing does not reuse the previous
                    // element's direction.
                    orient = null;

                    Element oElement = dr["ElementObject"] as Element;
                    BoundingBoxXYZ boundingBox = oElement.get_BoundingBox(null);

                    if (boundingBox != null)
                    {
                        if (oElement is FamilyInstance)
                        {
                            FamilyInstance oFamilyInstance = oElement as FamilyInstance;
                            orient = oFamilyInstance.FacingOrientation.Normalize();
                        }
                        else if (oElement is Wall)
                        {
                            Wall oFamilyInstance = oElement as Wall;
                            orient = oFamilyInstance.Orientation.Normalize();
                        }

                        if (orient == null)
                            continue;

                        Dictionary<int, ZaltezaCheckPointRoom> rooms = CalculateNotHosted(commandData, oElement, boundingBox, orient);
                        // More than one key includes a room plus the -1 outside entry; only the
                        // room part becomes a row.
                        if (rooms.Count > 1)
                        {
                            AddFoundElementDataRow(rooms, oElement, ref dtNotHosted, true);
                        }
                        // The opposite direction is sampled separately, because the rooms found
                        // depend on which way the samples are pushed.
                        orient = orient * -1;
                        rooms = CalculateNotHosted(commandData, oElement, boundingBox, orient);
                        if (rooms.Count > 1)
                        {
                            AddFoundElementDataRow(rooms, oElement, ref dtNotHosted, false);
                        }
                    }
                }
                catch (Exception er)
                {
                }
            }
        }

        /// <summary>
        /// Writes one NotHosted row per room entry, skipping the -1 entry, whose room is null. Host
        /// id and host element are written together, and only for hosted family instances, so later
        /// filters can rely on FamilyInstanceHostId alone. X, Y and Z hold the check point that
        /// first found the room.
        /// </summary>
        static public void AddFoundElementDataRow(Dictionary<int, ZaltezaCheckPointRoom> oRooms, Element oElement, ref DataTable dtNotHosted, bool FaceOriented)
        {
            foreach (KeyValuePair<int, ZaltezaCheckPointRoom> kvp in oRooms)
            {
                ZaltezaCheckPointRoom ficost = kvp.Value;

                if (ficost != null)
                {
                    if (ficost.Room != null)
                    {
                        DataRow dr = dtNotHosted.NewRow();

                        dr["RoomId"] = ficost.Room.Id.IntegerValue;
                        dr["RoomElement"] = ficost.Room;
                        dr["FamilyInstanceId"] = oElement.Id.IntegerValue;
                        dr["FamilyInstanceElement"] = oElement;

                        if (oElement is FamilyInstance)
                        {
                            FamilyInstance oFamilyInstance = oElement as FamilyInstance;

                            // Unhosted instances and walls keep DBNull in both host columns.
                            if (oFamilyInstance.Host != null)
                            {
                                dr["FamilyInstanceHostId"] = oFamilyInstance.Host.Id.IntegerValue;
                                dr["FamilyInstanceHostElement"] = oFamilyInstance.Host;
                            }
                        }

                        dr["FaceOriented"] = FaceOriented;

                        if (ficost.CheckPoint != null)
                        {
                            dr["X"] = ficost.CheckPoint.X;
                            dr["Y"] = ficost.CheckPoint.Y;
                            dr["Z"] = ficost.CheckPoint.Z;
                        }

                        dtNotHosted.Rows.Add(dr);
                    }
                }
            }
        }


        /// <summary>
        /// Adds one row per family instance of the category in the active or given document.
        /// Instances located by a curve are skipped, and point-located ones store their point.
        /// Instances without a location store their bounding box minimum, or are skipped when they
        /// have no box. Host id and the from, to and own rooms in the creation phase are stored
        /// when the table has those columns; a failed room lookup leaves its cells empty.
        /// </summary>
        static public void GetFamilyInstances(UIApplication oApplication, BuiltInCategory oCategory, DataTable oDataTable,
            Autodesk.Revit.DB.Document linkedDocument = null)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(oCategory);
            System.Collections.IEnumerator iter1 = null;

            if (linkedDocument == null)
            {
                FilteredElementCollector collector = new FilteredElementCollector(oApplication.ActiveUIDocument.Document);
                iter1 = collector.WherePasses(filter).GetEnumerator();
            }
            else
            {
                FilteredElementCollector collector = new FilteredElementCollector(
                    linkedDocument);

                iter1 = collector.WherePasses(filter).GetEnumerator();
            }

            while (iter1.MoveNext())
            {
                if (iter1.Current is FamilyInstance)
                {
                    FamilyInstance oFamilyInstace = iter1.Current as FamilyInstance;

                    // Adding fences into calculation.
                    if (!(oFamilyInstace.Location == null || oFamilyInstace.Location is Autodesk.Revit.DB.LocationPoint))
                        continue; //nie ma potrzeby tego porówaniać

                    // Only instances with no location or with a LocationPoint reach this row.
                    DataRow dr = oDataTable.NewRow();

                    dr["Id"] = oFamilyInstace.Id.IntegerValue;
                    dr["ElementObject"] = oFamilyInstace;

                    try
                    {
                        if (oDataTable.Columns.Contains("Location"))
                        {
                            Autodesk.Revit.DB.Location elemLoc = null;
                            if (oFamilyInstace.Location != null)
                            {
                                elemLoc = oFamilyInstace.Location;
                                dr["Location"] = elemLoc.ToString();

                                // Past the earlier check, a non-null location is a LocationPoint,
                                // so the coordinates are filled whenever the columns exist.
                                if (oDataTable.Columns.Contains("LocationPointX") && oDataTable.Columns.Contains("LocationPointY") && oDataTable.Columns.Contains("LocationPointZ"))
                                {
                                    if (elemLoc is Autodesk.Revit.DB.LocationPoint)
                                    {
                                        Autodesk.Revit.DB.LocationPoint lp = elemLoc as Autodesk.Revit.DB.LocationPoint;
                                        dr["LocationPointX"] = lp.Point.X;
                                        dr["LocationPointY"] = lp.Point.Y;
                                        dr["LocationPointZ"] = lp.Point.Z;
                                    }
                                }
                            }
                            else
                            {
                                // jeżeli przyjdą do nas okna, drzwi ktore na etapie designu posiadaja parametry
                                // ktore spisałem - width i height  np.: Multi-Panel_-_Bi-Part_Type_1_-_500_x_700.rfa
                                 
                                BoundingBoxXYZ oBoundingBox = oFamilyInstace.get_BoundingBox(null);

                                // continue inside the try skips the instance, so its row is never
                                // added.
                                if (oBoundingBox == null)
                                    continue;

                                dr["LocationPointX"] = oBoundingBox.Min.X;
                                dr["LocationPointY"] = oBoundingBox.Min.Y;
                                dr["LocationPointZ"] = oBoundingBox.Min.Z;
                            }
                        }
                        if (oDataTable.Columns.Contains("HostId"))
                        {
                            if (oFamilyInstace.Host != null)
                            {
                                dr["HostId"] = oFamilyInstace.Host.Id.IntegerValue;
                            }
                        }
                        if (oDataTable.Columns.Contains("FromRoom"))
                        {
                            try
                            {
                                // Room lookup errors are swallowed one by one, so a failed lookup
                                // leaves only its two cells empty. The UniqueId strings feed the
                                // room filter in CalculateNettoAreaByRoom.
                                Room oRoom = oFamilyInstace.get_FromRoom(oFamilyInstace.PhaseCreated);
                                if (oRoom != null)
                                {
                                    dr["FromRoom"] = oRoom;
                                    dr["FromRoomUid"] = oRoom.UniqueId;
                                }
                            }
                            catch (Exception er)
                            {
                            }
                        }
                        if (oDataTable.Columns.Contains("ToRoom"))
                        {
                            try
                            {
                                Room oRoom = oFamilyInstace.get_ToRoom(oFamilyInstace.PhaseCreated);
                                if (oRoom != null)
                                {
                                    dr["ToRoom"] = oRoom;
                                    dr["ToRoomUid"] = oRoom.UniqueId;
                                }
                            }
                            catch (Exception er)
                            {
                            }
                        }
                        if (oDataTable.Columns.Contains("Room"))
                        {
                            try
                            {
                                Room oRoom = oFamilyInstace.get_Room(oFamilyInstace.PhaseCreated);
                                if (oRoom != null)
                                {
                                    dr["Room"] = oRoom;
                                    dr["RoomUid"] = oRoom.UniqueId;
                                }
                            }
                            catch (Exception er)
                            {
                            }
                        }
                        // The row is added only when nothing in the try failed; an exception drops
                        // the whole instance.
                        oDataTable.Rows.Add(dr);
                    }
                    catch (Exception er)
                    {
                    }
                }

            }
        }


        // metoda jest odpowiedzialna za ustalenie Walla dla Boundary
        public static void SetWallData(UIApplication app, DataTable dtRoomsWalls)
        {
            // dodatkowa kolumna dla wektorów
            if (!dtRoomsWalls.Columns.Contains("Vector"))
            {
                // The column is added only if missing, so calling the method again on the same
                // table is allowed.
                dtRoomsWalls.Columns.Add("Vector", typeof(XYZ));
            }

            // First assigns gap rows, in zaltezaId order, the wall of the row whose end meets
            // their start, but only when that row's curve is a line. It stores a direction in
            // Vector and, unlike the three-table overload, deletes nothing and checks no
            // neighbours. It then sets Vector for the rows of wall and room pairs bounded by
            // family instances with three or four segments, and accepts all changes.
            DataView dataView = new DataView(dtRoomsWalls, "WallId is null", "zaltezaId", DataViewRowState.CurrentRows);

            foreach (DataRowView drv in dataView)
            {
                DataRow rDataRow = drv.Row;

                string sDataView = GetCoincidentPointFilter("LineEnd", rDataRow, "LineStart");

                // Exactly one coincident row is required; zero or several leave the gap row
                // unassigned.
                DataView dv = new DataView(dtRoomsWalls, sDataView, "", DataViewRowState.CurrentRows);

                if (dv.Count == 1)
                {
                    // CurveType holds the curve's type name, so only a matched straight segment
                    // passes; an arc match leaves the gap row unassigned.
                    if ("Autodesk.Revit.DB.Line".Equals(dv[0]["CurveType"]))
                    {
                        rDataRow["WallId"] = dv[0]["WallId"];
                        rDataRow["WallElement"] = dv[0]["WallElement"];
                        rDataRow["WallHeight"] = dv[0]["WallHeight"];
                        rDataRow["RoomId"] = dv[0]["RoomId"];
                        rDataRow["RoomElement"] = dv[0]["RoomElement"];

                        int zaltezaId1 = (int)rDataRow["zaltezaId"];
                        int zaltezaId2 = (int)dv[0]["zaltezaId"];

                        XYZ point1 = new XYZ((double)dv[0]["LineStartX"], (double)dv[0]["LineStartY"], (double)dv[0]["LineStartZ"]);
                        XYZ point2 = new XYZ((double)dv[0]["LineEndX"], (double)dv[0]["LineEndY"], (double)dv[0]["LineEndZ"]);

                        // Vector points along the matched line, flipped according to id order.
                        // Example: matched line (0,0,0) to (4,0,0). A gap row with id 7 matched to
                        // id 6 gets (1,0,0); one matched to id 8 gets (-1,0,0). Equal ids cannot
                        // occur, because a gap row has no WallId and cannot match itself.
                        if (zaltezaId1 > zaltezaId2)
                        {
                            rDataRow["Vector"] = (point2 - point1).Normalize();
                        }
                        else if (zaltezaId1 < zaltezaId2)
                        {
                            rDataRow["Vector"] = (point1 - point2).Normalize();
                        }
                    }
                }
            }

            // Rows bounded by family instances, selected through the type name that the List
            // overload of GetRoomsWalls stores.
            DataView dataView2 = new DataView(dtRoomsWalls, "BoundarySegmentElementTypeName='Autodesk.Revit.DB.FamilyInstance' ", "zaltezaId", DataViewRowState.CurrentRows);

            // ToTable with distinct set to true gives each wall and room pair once.
            DataTable dt = dataView2.ToTable(true, new string[] { "WallId", "RoomId" });

            foreach (DataRow dr in dt.Rows)
            {
                DataView dataView1 = new DataView(dtRoomsWalls, "WallId=" + dr["WallId"].ToString() + " AND RoomId=" + dr["RoomId"].ToString(),
                    "zaltezaId", DataViewRowState.CurrentRows);

                if (dataView1.Count > 0)
                {
                    int iCnt = dataView1.Count;
                    // Only pairs with three or four segments are handled; each row takes the
                    // direction of the next row's line.
                    if (iCnt == 4 || iCnt == 3)
                    {
                        for (int i = 0; i <= dataView1.Count - 1; i++)
                        {
                            // BoundarySegmentCurve must be present on these rows; the List
                            // overload writes it for every row.
                            Curve curveCurrent = (dataView1[i]["BoundarySegmentCurve"] as Curve);
                            Curve curveNext = null;
                            if (i == dataView1.Count - 1)
                            {
                                if (iCnt == 4)
                                {   // 4 obszary - 4 elementy boundary - pomieszczenie jak klocek
                                    // With four segments, the last row wraps round to the first.
                                    curveNext = (dataView1[0]["BoundarySegmentCurve"] as Curve);
                                }
                                else if (iCnt == 3)
                                {   // 3 obszary - 3 elementy boundary - pomieszczenie jak klin
                                    // With three segments, the last row takes the previous row's
                                    // line reversed. Example: rows a, b and c get the directions
                                    // of b, of c, and of b reversed.
                                    curveNext = (dataView1[i - 1]["BoundarySegmentCurve"] as Curve);
                                    curveNext = app.Application.Create.NewLineBound(MyGeometry.GetEndPoint(curveNext, 1), MyGeometry.GetEndPoint(curveNext, 0));
                                }
                            }
                            else
                            {
                                curveNext = dataView1[i + 1]["BoundarySegmentCurve"] as Curve;
                            }
                            if (curveCurrent is Line && curveNext is Line)
                            {
                                Line lineNext = curveNext as Line;

                                // Rows whose own curve or next curve is not a line keep their
                                // Vector.
                                dataView1[i]["Vector"] = (MyGeometry.GetEndPoint(lineNext, 1) - MyGeometry.GetEndPoint(lineNext, 0)).Normalize();
                            }
                        }
                    }
                }
            }
            // Commits the WallId and Vector edits as the table's original values.
            dtRoomsWalls.AcceptChanges();
        }

        /// <summary>
        /// Calculation-only gap row for the List overload of GetRoomsWalls: room, boundary curve,
        /// length and, for lines and arcs, endpoints. It writes BoundarySegmentCurve, which that
        /// overload adds to the schema beforehand.
        /// </summary>
        static private void AddRoomsWallsRowEmptyElement(ExternalCommandData commandData,
            ref DataTable dtRoomsWalls,
            ref DataTable dtHostedObjects, ref DataTable dtDoors, ref DataTable dtWindows, ref DataTable dtGenericModels,
            ref Autodesk.Revit.DB.Architecture.BoundarySegment oBoundarySegment, ref int zaltezaId,
            ref System.Collections.IEnumerator iter1,
            ref Room oRoom, DisplayUnitType oDisplayUnitType)
        {
            DataRow rCalculation = dtRoomsWalls.NewRow();

            rCalculation["zaltezaId"] = zaltezaId;

            if (iter1.Current is Autodesk.Revit.DB.Architecture.BoundarySegment)
            {
                rCalculation["RoomId"] = oRoom.Id.IntegerValue;
                rCalculation["RoomElement"] = oRoom;

                if (oBoundarySegment.Curve != null)
                {
                    rCalculation["BoundarySegmentCurve"] = oBoundarySegment.Curve;

                    if (oBoundarySegment.Curve is Line)
                    {
                        Line oLine = oBoundarySegment.Curve as Line;

                        rCalculation["Length"] = oLine.Length;
                        rCalculation["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                        rCalculation["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                        rCalculation["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                        rCalculation["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                        rCalculation["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                        rCalculation["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                        rCalculation["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;
                    }
                    else if (oBoundarySegment.Curve is Arc)
                    {
                        Arc oLine = oBoundarySegment.Curve as Arc;

                        rCalculation["Length"] = oLine.Length;
                        rCalculation["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                        rCalculation["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                        rCalculation["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                        rCalculation["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                        rCalculation["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                        rCalculation["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                        rCalculation["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;
                    }
                }
            }

            // The row keeps a null WallId, which is what SetWallData(app, table) looks for.
            dtRoomsWalls.Rows.Add(rCalculation);

            zaltezaId++;
        }

        /// <summary>
        /// Shared schema of the Walls calculation table. Vector, BoundarySegmentCurve,
        /// BoundarySegmentElementTypeName and Delete are not part of it; they are added by the code
        /// that needs them.
        /// </summary>
        public static DataTable GetWallsDTStructure()
        {
            DataTable dtWalls = new DataTable("Walls");

            // WallId also holds the ids of model curves, floors, ceilings and other bounding
            // elements, so a filter on it does not by itself select walls.
            dtWalls.Columns.Add("zaltezaId", typeof(int));
            dtWalls.Columns.Add("RoomId", typeof(int));
            dtWalls.Columns.Add("RoomElement", typeof(Element));
            dtWalls.Columns.Add("RoomUnboundedHeight", typeof(double));
            dtWalls.Columns.Add("WallId", typeof(int));
            dtWalls.Columns.Add("WallElement", typeof(Element));
            dtWalls.Columns.Add("WallTypeId", typeof(int));
            dtWalls.Columns.Add("WallTypeElement", typeof(Element));
            dtWalls.Columns.Add("WallTypeName");
            dtWalls.Columns.Add("CurveType");
            dtWalls.Columns.Add("WallHeight", typeof(double));
            dtWalls.Columns.Add("Length", typeof(double));
            dtWalls.Columns.Add("CalculatingHeigth", typeof(double));
            dtWalls.Columns.Add("CalculatingHeigthDisplay", typeof(double));
            dtWalls.Columns.Add("AreaBrutto", typeof(double));
            dtWalls.Columns.Add("AreaNetto", typeof(double));
            dtWalls.Columns.Add("AreaBruttoDisplay", typeof(double));
            dtWalls.Columns.Add("AreaNettoDisplay", typeof(double));
            dtWalls.Columns.Add("LineStartX", typeof(double));
            dtWalls.Columns.Add("LineStartY", typeof(double));
            dtWalls.Columns.Add("LineStartZ", typeof(double));
            dtWalls.Columns.Add("LineEndX", typeof(double));
            dtWalls.Columns.Add("LineEndY", typeof(double));
            dtWalls.Columns.Add("LineEndZ", typeof(double));
            dtWalls.Columns.Add("Material");
            dtWalls.Columns.Add("BoundaryCurve", typeof(Curve));

            return dtWalls;
        }

        /// <summary>
        /// Schema of the Doors table, cloned for Windows and GenericModels. The Location column
        /// turns on coordinate writing in GetFamilyInstances and GetCurtainWalls. The three Uid
        /// columns carry room UniqueIds as strings for the filter in CalculateNettoAreaByRoom.
        /// </summary>
        public static DataTable GetDoorsDTStructure()
        {
            DataTable dtDoors = new DataTable("Doors");

            dtDoors.Columns.Add("Id", typeof(int));
            dtDoors.Columns.Add("ElementObject", typeof(Element));
            dtDoors.Columns.Add("Location");
            dtDoors.Columns.Add("LocationPointX", typeof(double));
            dtDoors.Columns.Add("LocationPointY", typeof(double));
            dtDoors.Columns.Add("LocationPointZ", typeof(double));
            dtDoors.Columns.Add("HostId", typeof(int));
            dtDoors.Columns.Add("FromRoom", typeof(Room));
            dtDoors.Columns.Add("ToRoom", typeof(Room));
            dtDoors.Columns.Add("Room", typeof(Room));
            dtDoors.Columns.Add("FromRoomUid");
            dtDoors.Columns.Add("ToRoomUid");
            dtDoors.Columns.Add("RoomUid");

            return dtDoors;
        }

        /// <summary>
        /// HostedObjects schema. Qualified stays DBNull unless set to true, and the QualifiedX,
        /// QualifiedY and QualifiedZ columns enable storing the projected point.
        /// </summary>
        public static DataTable GetHostedObjectsDTStructure()
        {
            DataTable dtHostedObjects = new DataTable("HostedObjects");

            dtHostedObjects.Columns.Add("zaltezaId", typeof(int));
            dtHostedObjects.Columns.Add("Type");
            dtHostedObjects.Columns.Add("HostId", typeof(int));
            dtHostedObjects.Columns.Add("HostElement", typeof(Element));
            dtHostedObjects.Columns.Add("HostedId", typeof(int));
            dtHostedObjects.Columns.Add("HostedElement", typeof(Element));
            dtHostedObjects.Columns.Add("Distance2Host", typeof(double));
            dtHostedObjects.Columns.Add("Qualified", typeof(bool));
            dtHostedObjects.Columns.Add("QualifiedX", typeof(double));
            dtHostedObjects.Columns.Add("QualifiedY", typeof(double));
            dtHostedObjects.Columns.Add("QualifiedZ", typeof(double));

            return dtHostedObjects;
        }

        /// <summary>
        /// RoomCeilings schema: one row per room and ceiling pair, with CeilingOffset empty when
        /// the ceiling lacks a double height parameter.
        /// </summary>
        public static DataTable GetRoomCeilingsDTStructure()
        {
            DataTable dtRoomCeilings = new DataTable("RoomCeilings");

            dtRoomCeilings.Columns.Add("RoomId", typeof(int));
            dtRoomCeilings.Columns.Add("RoomElement", typeof(Element));
            dtRoomCeilings.Columns.Add("CeilingId", typeof(int));
            dtRoomCeilings.Columns.Add("CeilingElement", typeof(Element));
            dtRoomCeilings.Columns.Add("CeilingOffset", typeof(double));

            return dtRoomCeilings;
        }

        /// <summary>
        /// Adds a floor row and a ceiling row for the room by casting an unbounded vertical line
        /// through its location point. Roofs, floors and ceilings whose bounding boxes touch the
        /// range from 2 feet below the point to 2 feet above the room's unbounded height are
        /// intersected with that line. The highest hit below the point is the floor face, and the
        /// lowest hit at or above it is the ceiling face. Each face found becomes one row and takes
        /// the next zaltezaId.
        /// </summary>
        private static void AddCeilingsAndFloors(ExternalCommandData commandData, Room room,
            ref DataTable dtDisplyData, ref DataTable dtRoomsWalls, ref int zaltezaId,
            DisplayUnitType oDisplayUnitType, DisplayUnitType oAreaDisplayUnit)
        {
            XYZ roomPoint = MyGeometry.GetLocationPointPoint(room);
            // The 0.001 margin counts a hit exactly at the point's height as floor. Example: point
            // Z 0 and a slab top at Z 0 give 0 < 0.001, so it is a floor.
            double roomPointZ = roomPoint.Z + 0.001;

            // prosta pionowa przechodzaca przez punkt pomieszczenia
            Line verticalLine = commandData.Application.Application.Create.NewLineUnbound(roomPoint, XYZ.BasisZ);

            // The outline is a vertical segment with no width, so only elements whose boxes
            // contain the room point's plan position in that height range pass the filter.
            XYZ outlineMin = new XYZ(roomPoint.X, roomPoint.Y, roomPoint.Z - 2);
            XYZ outlineMax = new XYZ(roomPoint.X, roomPoint.Y, roomPoint.Z + room.UnboundedHeight + 2);
            Outline outline = new Outline(outlineMin, outlineMax);
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);

            // Only the active document is searched, so linked floors and ceilings are not found.
            FilteredElementCollector collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document);
            collector.WherePasses(filter);

            ElementFace ceilingFace = null;
            ElementFace floorFace = null;

            foreach (Element oElement in collector) // roof, floor, ceiling
            {
                // Other categories whose boxes pass the filter, such as walls or furniture, are
                // ignored.
                if (oElement is RoofBase || oElement is Floor || oElement is CeilingAndFloor)
                {
                    List<Solid> solids = MyGeometry.GetSolids(oElement);
                    foreach (Solid currSolid in solids)
                    {
                        List<Face> foundFaces = null;
                        // FindIntersectionsMethod fills foundFaces by ref, and the loop below
                        // reads foundFaces[i] as the face of intersections[i], so the two lists
                        // must stay in step.
                        List<XYZ> intersections = MyGeometry.FindIntersectionsMethod(verticalLine, currSolid, ref foundFaces, commandData.Application.Application);

                        for (int i = 0; i < intersections.Count; i++)
                        {
                            if (intersections[i].Z < roomPointZ)
                            {   // najwyższa powierzchnia ponizej punktu pomieszczenia - podloga
                                // Keeps the highest hit below the point across all elements and
                                // solids.
                                if (floorFace == null)
                                {
                                    // GetMaterialName returns an empty name for faces that are not
                                    // planar.
                                    floorFace = new ElementFace(oElement, foundFaces[i], GetMaterialName(oElement, foundFaces[i] as PlanarFace), intersections[i]);
                                }
                                else if (floorFace.pointOnFace.Z < intersections[i].Z)
                                {
                                    floorFace = new ElementFace(oElement, foundFaces[i], GetMaterialName(oElement, foundFaces[i] as PlanarFace), intersections[i]);
                                }
                            }
                            else if (ceilingFace == null)
                            {   // najnizsza powierzchnia powyzej punktu pomieszczenia - sufit
                                // Keeps the lowest hit at or above the point.
                                ceilingFace = new ElementFace(oElement, foundFaces[i], GetMaterialName(oElement, foundFaces[i] as PlanarFace), intersections[i]);
                            }
                            else if (ceilingFace.pointOnFace.Z > intersections[i].Z)
                            {
                                ceilingFace = new ElementFace(oElement, foundFaces[i], GetMaterialName(oElement, foundFaces[i] as PlanarFace), intersections[i]);
                            }
                        }
                    }
                }
            }

            ElementFaceList elementFaces = new ElementFaceList();
            if (ceilingFace != null)
            {
                elementFaces.Add(ceilingFace);
            }
            if (floorFace != null)
            {
                elementFaces.Add(floorFace);
            }

            foreach (ElementFace ef in elementFaces.ElementFaces)
            {
                // Each face becomes one row pair through AddRoomsWallsRowFloor, which advances
                // zaltezaId.
                AddRoomsWallsRowFloor(commandData, ef, ref dtDisplyData, ref dtRoomsWalls, ref zaltezaId, ref room, oDisplayUnitType, oAreaDisplayUnit);
            }
        }

        /// <summary>
        /// Material name for a planar face of a floor, roof or ceiling. A normal within 90 degrees
        /// of +Z marks a top face, and ElementInfoCS.GetMaterialFromCompoundStructure is asked for
        /// the top or bottom material. Example: normal (0,0,1) has angle 0 and is a top face;
        /// normal (0,0,-1) has angle pi and is not. A null face, a missing material and a logged
        /// exception all give an empty string.
        /// </summary>
        private static string GetMaterialName(Element el, PlanarFace pf)
        {
            try
            {
                if (pf == null)
                    return "";

                string materialName = "";
                Material material = null;
                bool topFace = false;

                if (pf.Normal.AngleTo(XYZ.BasisZ) < Math.PI / 2)
                {
                    topFace = true;
                }

                material = ElementInfoCS.GetMaterialFromCompoundStructure(el, topFace);
                if (material != null)
                {
                    materialName = material.Name;
                }

                return materialName;
            }
            catch (Exception er)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", er);
            }

            return "";
        }

        /// <summary>
        /// Adds the row pair for a floor or ceiling face, with the element's id in WallId and its
        /// type from MyElement.GetObjectTypeAsElementType. Length and area come from the face's
        /// curve loops when the face has no recorded point, and otherwise from the room's perimeter
        /// and area. These rows have no endpoints and no Wall, so SetWallData, CalculateArea and
        /// ConsolidateWallLengthsByVector leave their values alone, and the area written here is
        /// their final AreaNetto.
        /// </summary>
        private static void AddRoomsWallsRowFloor(ExternalCommandData commandData, ElementFace ef,
            ref DataTable dtDisplyData, ref DataTable dtRoomsWalls, ref int zaltezaId, ref Room room,
            DisplayUnitType oDisplayUnitType, DisplayUnitType oAreaDisplayUnit)
        {
            Element oElement = ef.element;
            Face oFace = ef.face;

            DataRow rDisplay = dtDisplyData.NewRow();
            DataRow rCalculation = dtRoomsWalls.NewRow();

            rDisplay["ElementType"] = oElement.ToString();
            // Storing the element id in WallId keeps these rows when SetWallData deletes rows
            // without a wall.
            rDisplay["WallId"] = oElement.Id.IntegerValue;
            rDisplay["WallElement"] = oElement;
            rCalculation["WallId"] = oElement.Id.IntegerValue;
            rCalculation["WallElement"] = oElement;

            Parameter oHeightParameter = oElement.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

            if (oHeightParameter != null)
            {
                if (oHeightParameter.StorageType == StorageType.Double)
                {
                    rCalculation["WallHeight"] = oHeightParameter.AsDouble();
                }
            }

            rDisplay["zaltezaId"] = zaltezaId;
            rCalculation["zaltezaId"] = zaltezaId;

            // Type columns stay empty when no element type is found.
            ElementType oElementType = MyElement.GetObjectTypeAsElementType(oElement);
            if (oElementType != null)
            {
                rCalculation["WallTypeId"] = oElementType.Id.IntegerValue;
                rCalculation["WallTypeElement"] = oElementType;
                rDisplay["WallTypeName"] = oElementType.Name;
                rDisplay["WallTypeElement"] = oElementType;

                rCalculation["WallTypeName"] = oElementType.Name;
            }

            rDisplay["RoomId"] = room.Id.IntegerValue;
            rDisplay["RoomElement"] = room;
            rCalculation["RoomId"] = room.Id.IntegerValue;
            rCalculation["RoomElement"] = room;

            rDisplay["RoomNumber"] = room.Number;
            rDisplay["CurveType"] = oFace.ToString();

            try
            {
                double length = 0;
                double area = 0;

                // AddCeilingsAndFloors passes the intersection point when it builds each face, so
                // the rows it makes take the room's perimeter and area.
                if (ef.pointOnFace == null)
                {
                    List<CurveLoop> curveLoops = MyGeometry.GetCurveLoopList(commandData.Application.ActiveUIDocument.Document, oFace);
                    foreach (CurveLoop curveLoop in curveLoops)
                    {
                        length = length + curveLoop.GetExactLength();
                    }
                    // ExporterIFCUtils.ComputeAreaOfCurveLoops gives the area enclosed by the
                    // loops, in square feet.
                    area = Autodesk.Revit.DB.IFC.ExporterIFCUtils.ComputeAreaOfCurveLoops(curveLoops);
                }
                else
                {
                    length = room.Perimeter;
                    area = room.Area;
                }

                // Length is shown twice, as ApproximateLength and Length, so the face rows fill
                // the same display columns as segment rows.
                rDisplay["ApproximateLength"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, length), 3);
                rDisplay["Length"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, length), 3);
                rDisplay["RoomUnboundedHeight"] = Math.Round(MyUnit.CovertFromAPI(oDisplayUnitType, room.UnboundedHeight), 3);
                rDisplay["AreaNetto"] = Math.Round(MyUnit.CovertFromAPI(oAreaDisplayUnit, area), 3);

                rCalculation["Length"] = length;
                rCalculation["RoomUnboundedHeight"] = room.UnboundedHeight;
                rCalculation["AreaNetto"] = area;
                // The calculation row's AreaNettoDisplay equals the display row's AreaNetto, so
                // the later copy from AreaNettoDisplay into the display table writes the same
                // number back.
                rCalculation["AreaNettoDisplay"] = rDisplay["AreaNetto"];
            }
            catch
            {
            }

            // If anything above fails, length and area stay empty, but the row is still added with
            // its material.
            rDisplay["Material"] = ef.materialName;
            rCalculation["Material"] = ef.materialName;

            dtDisplyData.Rows.Add(rDisplay);
            dtRoomsWalls.Rows.Add(rCalculation);

            zaltezaId++;
        }

        /// <summary>
        /// Lightest variant. Rooms are looked up by the integer Id column of dtSelection, only wall
        /// segments give Walls rows, and hosted objects are measured for lines and arcs. There is
        /// no display table, no gap rows, no wall assignment and no area calculation. zaltezaId
        /// here counts wall rows only.
        /// </summary>
        public static DataSet GetRoomsWalls(ExternalCommandData commandData, ref DataTable dtSelection)
        {
            int zaltezaId = 1;
            Parameter oRoomHeightParameter = null;
            Room oRoom = null;

            DataSet dsCalculation = new DataSet("Calculation");

            DataTable oDataTable = new DataTable("Rooms");
            DataTable dtWalls = GetWallsDTStructure();

            DataTable dtDoors = GetDoorsDTStructure();
            DataTable dtWindows = dtDoors.Clone();
            dtWindows.TableName = "Windows";
            DataTable dtGenericModels = dtDoors.Clone();
            dtGenericModels.TableName = "GenericModels";

            DataTable dtHostedObjects = GetHostedObjectsDTStructure();

            DataTable dtRoomCeilings = GetRoomCeilingsDTStructure();

            dsCalculation.Tables.Add(oDataTable);
            dsCalculation.Tables.Add(dtWalls);
            dsCalculation.Tables.Add(dtHostedObjects);
            dsCalculation.Tables.Add(dtDoors);
            dsCalculation.Tables.Add(dtWindows);
            dsCalculation.Tables.Add(dtGenericModels);
            dsCalculation.Tables.Add(dtRoomCeilings);

            // Doors, windows and generic models must be collected before the boundary walk, since
            // hosted objects are measured against these tables.
            GetFamilyInstances(commandData.Application, BuiltInCategory.OST_Doors, dtDoors, null);
            GetFamilyInstances(commandData.Application, BuiltInCategory.OST_Windows, dtWindows, null);
            GetFamilyInstances(commandData.Application, BuiltInCategory.OST_GenericModel, dtGenericModels, null);
            GetRoomCeilings(commandData.Application, ref dtRoomCeilings, null);

            foreach (DataRow rr in dtSelection.Rows)
            {
                // Id must hold an int, because it is unboxed directly. An element that is not a
                // room makes oRoom null, and the next line throws.
                oRoom = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, (int)rr["Id"]) as Room;

                Autodesk.Revit.DB.Architecture.BoundarySegmentArrayArray boundsSegment = oRoom.Boundary;

                foreach (Object obj in boundsSegment)
                {
                    if (obj is Autodesk.Revit.DB.Architecture.BoundarySegmentArray)
                    {
                        if (oRoomHeightParameter == null)
                        {
                            oRoomHeightParameter = oRoom.get_Parameter(BuiltInParameter.ROOM_HEIGHT);
                        }

                        Autodesk.Revit.DB.Architecture.BoundarySegmentArray oBoundarySegmentArray = obj as Autodesk.Revit.DB.Architecture.BoundarySegmentArray;

                        // Unlike the bool overload, this one keeps zero-area rooms and rooms of
                        // other documents.
                        foreach (Autodesk.Revit.DB.Architecture.BoundarySegment oBoundarySegment in oBoundarySegmentArray)
                        {
                            if (oBoundarySegment.Element != null && oBoundarySegment.Element is Wall)
                            {
                                DataRow dr = dtWalls.NewRow();

                                Wall oWall = oBoundarySegment.Element as Wall;
                                dr["WallId"] = oWall.Id.IntegerValue;

                                Parameter oHeightParameter = oWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                                if (oHeightParameter != null)
                                {
                                    if (oHeightParameter.StorageType == StorageType.Double)
                                    {
                                        dr["WallHeight"] = oHeightParameter.AsDouble();
                                    }
                                }

                                // zaltezaId ties the row to the HostedObjects rows written just
                                // below.
                                dr["zaltezaId"] = zaltezaId;

                                if (oWall.WallType != null)
                                {
                                    dr["WallTypeId"] = oWall.WallType.Id.IntegerValue;
                                    dr["WallTypeName"] = oWall.WallType.Name;
                                }

                                dr["RoomId"] = oRoom.Id.IntegerValue;

                                if (oBoundarySegment.Curve != null)
                                {
                                    dr["CurveType"] = oBoundarySegment.Curve.ToString();

                                    if (oBoundarySegment.Curve is Line)
                                    {
                                        Line oLine = oBoundarySegment.Curve as Line;
                                        dr["Length"] = oLine.Length;
                                        dr["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                                        SetDistance2HostedObject(commandData, dtHostedObjects, dtDoors, oLine, oWall, oRoom, zaltezaId);
                                        SetDistance2HostedObject(commandData, dtHostedObjects, dtWindows, oLine, oWall, oRoom, zaltezaId);
                                        SetDistance2HostedObject(commandData, dtHostedObjects, dtGenericModels, oLine, oWall, oRoom, zaltezaId);

                                        dr["LineStartX"] = MyGeometry.GetEndPoint(oLine, 0).X;
                                        dr["LineStartY"] = MyGeometry.GetEndPoint(oLine, 0).Y;
                                        dr["LineStartZ"] = MyGeometry.GetEndPoint(oLine, 0).Z;
                                        dr["LineEndX"] = MyGeometry.GetEndPoint(oLine, 1).X;
                                        dr["LineEndY"] = MyGeometry.GetEndPoint(oLine, 1).Y;
                                        dr["LineEndZ"] = MyGeometry.GetEndPoint(oLine, 1).Z;
                                    }
                                    else if (oBoundarySegment.Curve is Arc)
                                    {
                                        Arc oArc = oBoundarySegment.Curve as Arc;
                                        dr["Length"] = oArc.Length;
                                        dr["RoomUnboundedHeight"] = oRoom.UnboundedHeight;

                                        SetDistance2HostedObject(commandData, dtHostedObjects, dtDoors, oArc, oWall, oRoom, zaltezaId);
                                        SetDistance2HostedObject(commandData, dtHostedObjects, dtWindows, oArc, oWall, oRoom, zaltezaId);
                                        SetDistance2HostedObject(commandData, dtHostedObjects, dtGenericModels, oArc, oWall, oRoom, zaltezaId);
                                    }
                                }

                                dtWalls.Rows.Add(dr);

                                zaltezaId++;
                            }
                        }
                    }
                }
            }

            // Clears the door view filter that SetDistance2HostedObject left set.
            dtDoors.DefaultView.RowFilter = "";
            dtHostedObjects.DefaultView.RowFilter = "";

            return dsCalculation;
        }

        /// <summary>
        /// Finds the ceiling face above the room's location point that is closest to point. A bound
        /// vertical line runs from the location point to the top of the room's bounding box. Every
        /// ceiling face from the bounding-box collector is intersected with it, hits outside the
        /// room are dropped, and the hit nearest to point wins. All three outputs stay null when
        /// nothing is hit.
        /// </summary>
        public static void GetCeilingAtPoint(UIApplication oApplication, SpatialElement oRoom, XYZ point,
            ref Element oSelectedCeiling, ref XYZ oSelectedPoint, ref Face oSelectedFace)
        {
            oSelectedCeiling = null;
            oSelectedPoint = null;
            oSelectedFace = null;

            // Starting from double.MaxValue makes the first accepted hit win.
            double minDistance = double.MaxValue;

            Autodesk.Revit.Creation.Application appc = oApplication.Application.Create;

            Options opt = appc.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = DetailLevels.Fine;

            XYZ roomPoint = MyGeometry.GetLocationPointPoint(oRoom);
            BoundingBoxXYZ bb = oRoom.get_BoundingBox(null);

            // The line stops at the room's bounding box top, so ceilings above the room's box are
            // not hit.
            Line verticalLine = appc.NewLineBound(roomPoint, new XYZ(roomPoint.X, roomPoint.Y, bb.Max.Z));

            FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(oRoom, true);
            ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Ceilings);

            System.Collections.IEnumerator iter1 = collector.WherePasses(filter).GetEnumerator();
            while (iter1.MoveNext())
            {
                if (iter1.Current is Element)
                {
                    Element oCeiling = iter1.Current as Element;
                    GeometryElement geomEle = oCeiling.get_Geometry(opt);

                    if (geomEle != null)
                    {
                        foreach (GeometryObject geometryObject in geomEle.Objects)
                        {
                            Solid geometrySolid = geometryObject as Solid;
                            if (geometrySolid != null)
                            {
                                foreach (Face face in geometrySolid.Faces)
                                {
                                    List<XYZ> intersections = MyGeometry.GetIntersections(verticalLine, face);
                                    foreach (XYZ intersection in intersections)
                                    {
                                        // Hits outside the room, for example on a ceiling reaching
                                        // over a neighbouring room, are discarded.
                                        if (MyGeometry.IsPointInSpatialElement(oRoom, intersection))
                                        {
                                            double distance = intersection.DistanceTo(point);
                                            if (distance < minDistance)
                                            {
                                                oSelectedCeiling = oCeiling;
                                                oSelectedPoint = intersection;
                                                oSelectedFace = face;
                                                minDistance = distance;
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

        /// <summary>
        /// Flattens the loops of Room.Boundary into one list in loop order. Unlike the
        /// SpatialElement overload at the top, it returns null both for a room without segments and
        /// when an exception is swallowed.
        /// </summary>
        public static List<Autodesk.Revit.DB.Architecture.BoundarySegment> GetBoundarySegments(Room room)
        {
            List<Autodesk.Revit.DB.Architecture.BoundarySegment> oResult;

            try
            {
                oResult = new List<Autodesk.Revit.DB.Architecture.BoundarySegment>();

                Autodesk.Revit.DB.Architecture.BoundarySegmentArrayArray oBoundarySegmentArrayArray = room.Boundary;

                foreach (Autodesk.Revit.DB.Architecture.BoundarySegmentArray loop in oBoundarySegmentArrayArray)
                {
                    foreach (Autodesk.Revit.DB.Architecture.BoundarySegment edge in loop)
                    {
                        oResult.Add(edge);
                    }
                }

                if (oResult.Count > 0)
                    return oResult;
            }
            catch (Exception er)
            {
            }
            return null;
        }

    }
}
