using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Space helpers that turn boundaries and shells into geometry, as RoomUtilities does for
    /// rooms; every getter logs failures and returns null instead of throwing.
    /// </summary>
    public class SpaceUtilities
    {
        public static GeometryElement GetClosedShell(Space space)
        {
            try
            {
                return space.ClosedShell;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetClosedShell(Space space)  ", e);
            }

            return null;
        }

        /// <summary>
        /// The curves of the space's boundary when it has exactly one loop; null for spaces with
        /// holes or without a boundary.
        /// </summary>
        public static List<Curve> GetBoundaryCurveList(Space space, SpatialElementBoundaryOptions options)
        {
            try
            {
                IList<IList<BoundarySegment>> boundarySegmentList = space.GetBoundarySegments(options);
                if (boundarySegmentList != null && boundarySegmentList.Count == 1)
                {
                    List<Curve> curves = new List<Curve>();
                    foreach (BoundarySegment boundarySegment in boundarySegmentList[0])
                    {
                        curves.Add(boundarySegment.Curve);
                    }
                    return curves;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetBoundaryCurveList(Space space, SpatialElementBoundaryOptions options)  ", e);
            }

            return null;
        }
    }
}
