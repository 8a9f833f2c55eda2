/*
 * Geometry helpers for rooms and spaces that branch on the runtime type, handing spaces to
 * SpaceUtilities and rooms to RoomUtilities. Each public method catches exceptions, logs them
 * through DebugUtilities and returns a fallback instead: an empty list, 0.0, false or -1.0.
 * Bounded height runs through the private GetClosedShell and EdgesToCurves, turning the closed
 * shell's solid edges into curves and measuring the Z span of their end points.
 */
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Mechanical;

    using PelreLia.Revit.BID.ExtentionsLC.Common;

    /// <summary>
    /// The utilities related to both rooms and spaces.
    /// </summary>
    public static class SpatialElementUtilitiesExt
    {
        #region Public Methods

        /// <summary>
        /// Faces found directly in the shell are kept and solids are expanded into their faces;
        /// other geometry objects are ignored.
        /// </summary>
        public static List<Face> GetClosedShellFaces(SpatialElement spatialElement)
        {
            List<Face> resultList = new List<Face>();
            try
            {
                GeometryElement geomElem = null;

                // Space is tested before Room; any other spatial element gets no shell, so the
                // result stays empty.
                if (spatialElement is Space)
                    geomElem = SpaceUtilities.GetClosedShell(spatialElement as Space);
                else if (spatialElement is Room)
                    geomElem = RoomUtilities.GetClosedShell(spatialElement as Room);

                if (geomElem != null)
                {
                    foreach (GeometryObject geomObj in geomElem.Objects)
                    {
                        if (geomObj is Face)
                            resultList.Add(geomObj as Face);
                        else if (geomObj is Solid)
                            resultList.AddRange(SolidUtilities.GetSolidFaces(geomObj as Solid));
                    }
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" GetClosedShellSolid(SpatialElement spatialElement)  ", ex);
            }
            return resultList;
        }

        public static double GetUnboundedHeight(SpatialElement spatialElement)
        {
            try
            {
                // The fallback 0.0 comes back when this read throws.
                return Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(spatialElement, BuiltInParameterExt.ROOM_UNBOUND_HEIGHT);
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" GetUnboundedHeight(SpatialElement spatialElement)  ", ex);
            }
            return 0.0;
        }

        /// <summary>
        /// Other spatial element types, and any exception, yield false.
        /// </summary>
        public static bool IsPointInSpatialElement(SpatialElement spatialElement, XYZ point)
        {
            try
            {
                if (spatialElement is Room)
                {
                    Room roomGeometricData = spatialElement as Room;
                    return roomGeometricData.IsPointInRoom(point);
                }
                else if (spatialElement is Space)
                {
                    Space spaceGeometricData = spatialElement as Space;
                    return spaceGeometricData.IsPointInSpace(point);
                }


            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        public static double GetBoundedSpatialElementHeight(SpatialElement spatialElement)
        {
            // получаем список ребер объекта
            try
            {
                // Only Solid objects contribute edges here, unlike GetClosedShellFaces, which also
                // keeps bare faces.
                List<Edge> closedShellEdges = new List<Edge>();

                GeometryElement geomElem = GetClosedShell(spatialElement);

                if (geomElem != null)
                {
                    foreach (GeometryObject geomObj in geomElem.Objects)
                    {
                        if (geomObj is Solid)
                            closedShellEdges.AddRange(SolidUtilities.GetSolidEdges(geomObj as Solid));
                    }
                }

                // конвертиурем Edges в Curves
                // получаем Z-координаты максимальную и минимальную
                List<Curve> curves = EdgesToCurves(closedShellEdges);

                // Start-point and end-point heights are reduced separately and then combined, so a
                // shell whose edges run from Z 0.0 to Z 9.5 gives 9.5 - 0.0 = 9.5. Only end points
                // count, so an arc rising above both its ends adds just its end heights.
                double minZ1 = curves.Min(x => MyGeometry.GetEndPoint(x, 0).Z);
                double minZ2 = curves.Min(x => MyGeometry.GetEndPoint(x, 1).Z);

                double maxZ1 = curves.Max(x => MyGeometry.GetEndPoint(x, 0).Z);
                double maxZ2 = curves.Max(x => MyGeometry.GetEndPoint(x, 1).Z);

                double minZ = (new List<double>() { minZ1, minZ2 }).Min();
                double maxZ = (new List<double>() { maxZ1, maxZ2 }).Max();

                return maxZ - minZ;

            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" GetClosedShellSolid(SpatialElement spatialElement)  ", ex);
            }


            // -1.0 signals failure and cannot be confused with a real span, which is never
            // negative. With no shell the curve list is empty, Min throws, and this value results.
            return -1.0;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Null edges are skipped, and edges whose AsCurve throws are dropped one by one, so the
        /// list may be shorter than the input.
        /// </summary>
        private static List<Curve> EdgesToCurves(List<Edge> edges)
        {
            List<Curve> result = new List<Curve>();

            try
            {
                foreach (Edge e in edges)
                {
                    if (e != null)
                    {
                        try
                        {
                            result.Add(e.AsCurve());
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" EdgesToCurves(List<Edge> closedShellEdges)  ", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns null for spatial elements that are neither spaces nor rooms.
        /// </summary>
        private static GeometryElement GetClosedShell(SpatialElement spatialElement)
        {
            GeometryElement result = null;
            if (spatialElement is Space)
                result = SpaceUtilities.GetClosedShell(spatialElement as Space);
            else if (spatialElement is Room)
                result = RoomUtilities.GetClosedShell(spatialElement as Room);

            return result;
        }
        #endregion
    }
}
