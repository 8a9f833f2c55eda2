/*
 * Reads room geometry from the Revit API in three forms: boundary loops as CurveLoop objects, the
 * same boundaries as plain curve lists, and the closed shell. The plural methods convert each
 * boundary loop returned by GetBoundarySegments. The singular ones call them and accept the result
 * only when there is exactly one loop, so a room with inner islands gives null. Failures are
 * logged through DebugUtilities and turned into null rather than thrown, and an empty result is
 * also null, never an empty list.
 */
#region

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using BoundarySegment = Autodesk.Revit.DB.BoundarySegment;

#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class RoomUtilities
    {
        /// <summary>
        /// When GetBoundaryCurveLoops returns null, list.Count throws and the catch handles it, so
        /// both no loops and several loops end as null.
        /// </summary>
        public static CurveLoop GetBoundaryCurveLoop(Autodesk.Revit.DB.Architecture.Room room)
        {
            try
            {
                List<CurveLoop> list = GetBoundaryCurveLoops(room);
                if (list.Count == 1)
                {
                    return list[0];
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetBoundaryCurveLoop(Room room)  ", e);
            }

            return null;
        }

        public static List<CurveLoop> GetBoundaryCurveLoops(Autodesk.Revit.DB.Architecture.Room room)
        {
            // Uses default boundary options; to choose another boundary location, pass options to
            // the overload below.
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            return GetBoundaryCurveLoops(room, opt);
        }

        public static List<CurveLoop> GetBoundaryCurveLoops(Autodesk.Revit.DB.Architecture.Room room,
                                                            SpatialElementBoundaryOptions options)
        {
            try
            {
                List<CurveLoop> curveLoops = new List<CurveLoop>();
                // Each inner list is one closed boundary loop, for the outer boundary and for
                // islands alike. CurveLoop.Create throws if a loop's curves do not join end to
                // end, and then the whole call logs and returns null rather than skipping that
                // loop.
                IList<IList<BoundarySegment>> boundarySegmentList = room.GetBoundarySegments(options);
                foreach (IList<BoundarySegment> boundarySegments in boundarySegmentList)
                {
                    List<Curve> cl = new List<Curve>();
                    foreach (BoundarySegment boundarySegment in boundarySegments)
                    {
                        cl.Add(boundarySegment.Curve);
                    }

                    curveLoops.Add(CurveLoop.Create(cl));
                }

                if (curveLoops.Count > 0)
                {
                    return curveLoops;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetBoundaryCurveLoops(this Room room)  ", e);
            }

            return null;
        }

        public static List<Curve> GetBoundaryCurveList(Autodesk.Revit.DB.Architecture.Room room,
                                                       SpatialElementBoundaryOptions options)
        {
            try
            {
                // A null from GetBoundaryCurveListList makes Count throw, and the catch turns that
                // into null, just as with several loops.
                List<List<Curve>> list = GetBoundaryCurveListList(room, options);
                if (list.Count == 1)
                {
                    return list[0];
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

            return null;
        }

        /// <summary>
        /// Unlike GetBoundaryCurveLoops, this does not check that the curves join end to end, so
        /// segments come back exactly as Revit lists them.
        /// </summary>
        public static List<List<Curve>> GetBoundaryCurveListList(Autodesk.Revit.DB.Architecture.Room room,
                                                                 SpatialElementBoundaryOptions options)
        {
            try
            {
                List<List<Curve>> curveLoops = new List<List<Curve>>();
                IList<IList<BoundarySegment>> boundarySegmentList = room.GetBoundarySegments(options);
                foreach (IList<BoundarySegment> boundarySegments in boundarySegmentList)
                {
                    List<Curve> cl = new List<Curve>();
                    foreach (BoundarySegment boundarySegment in boundarySegments)
                    {
                        cl.Add(boundarySegment.Curve);
                    }

                    curveLoops.Add(cl);
                }

                if (curveLoops.Count > 0)
                {
                    return curveLoops;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaa  ", e);
            }

            return null;
        }

        public static Solid GetClosedShellSolid(Autodesk.Revit.DB.Architecture.Room room)
        {
            try
            {
                // Only a shell made of exactly one geometry object is accepted, and that object
                // must be a Solid; otherwise the result is null.
                if (room.ClosedShell.Objects.Size == 1)
                {
                    foreach (GeometryObject geometryObject in room.ClosedShell.Objects)
                    {
                        Solid solid = geometryObject as Autodesk.Revit.DB.Solid;
                        if (solid != null)
                        {
                            return solid;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetClosedShellSolid(Room room)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Any exception from reading ClosedShell is logged and gives null.
        /// </summary>
        public static GeometryElement GetClosedShell(Autodesk.Revit.DB.Architecture.Room room)
        {
            try
            {
                return room.ClosedShell;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("  GGetClosedShell(Room room)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Returns -1 for a null room. Example: upper level at 10, limit offset 2, room level at 0,
        /// base offset 1 gives 10 + 2 - 0 - 1 = 11.
        /// </summary>
        public static double CalculateRoomHeigth(Autodesk.Revit.DB.Architecture.Room oRoom)
        {
            double height = -1;
            if (oRoom != null)
            {
                // Height runs from the room's base (level elevation plus base offset) to its top
                // (upper limit elevation plus limit offset). If the room has no upper limit or no
                // level, this line throws, because nothing here catches it.
                height = oRoom.UpperLimit.Elevation + oRoom.LimitOffset - oRoom.Level.Elevation - oRoom.BaseOffset;
            }
            return height;
        }
    }
}
