/*
 * Groups 3D points by an integer index, one group per plane. For each group it computes a middle
 * point from the group's first point and the point farthest from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
	public class PlaneData
	{
		public List<PlaneDataItem> Items;

		/// <summary>
		/// The first call for an index stores its plane. Later calls with that index only append
		/// the point, and the plane passed with them is ignored.
		/// </summary>
		public void AddItem(int index, Plane plane, XYZ point)
		{
			try
			{
				if (Items == null)
				{
					Items = new List<PlaneDataItem>();
				}

				foreach (PlaneDataItem existingItem in Items)
				{
					if (existingItem.Index == index)
					{
						existingItem.Points.Add(point);
						
						return;
					}
				}

                PlaneDataItem item = new PlaneDataItem() { Index = index, Plane = plane, Points = new List<XYZ>() { point } };
				Items.Add(item);
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" aaaa  ", e);
			}
		}
        /// <summary>
        /// For points (0,0,0), (2,0,0) and (5,0,0), the farthest point from the first is (5,0,0).
        /// Those two points go to MyGeometry.GetMiddlePoint. One result is produced per item, in
        /// the order the items were added.
        /// </summary>
        public List<XYZ> GetMidlePoints()
        {
            try
            {
                List<XYZ> mids = new List<XYZ>();

                // If no item was ever added, Items is null. The exception is logged and the method
                // returns null rather than an empty list.
                foreach (PlaneDataItem item in Items)
                {
                    XYZ start = item.Points[0];
                    // Distances include the start point itself at zero, so a group with a single
                    // point pairs that point with itself.
                    XYZ far = item.Points.Select(itm => new { itm = itm, dist = start.DistanceTo(itm) }).OrderByDescending(a => a.dist).Select(a => a.itm).First();

                    XYZ mid = MyGeometry.GetMiddlePoint(start, far);

                    mids.Add(mid);
                }

                return mids;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

            return null;
        }
	}

	public class PlaneDataItem
	{
		public int Index;
		public List<XYZ> Points;
		public Plane Plane;
	}
}
