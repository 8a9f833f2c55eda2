/*
 * Re-aligns the family instances of a bound group with a virtual grid's current coordinates.
 * CheckBinding reads the grid coordinates and the group's elements, then reconciles them with the
 * group ids read through GroupProjectInfoPersistence, deleting elements and ids that no longer
 * match. The surviving elements are updated and moved onto the grid points. Any exception is
 * logged, and the method then returns null, which is also its result when no elements remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements
{
    public class DefaultBindingController : IVirtualGridBindingController
    {
        public List<InsertedElement> CheckBinding(IVirtualGridManager vgManger)
        {
            // This stays null when no elements remain or an error occurs, so callers get null
            // rather than an empty list.
            List<InsertedElement> retsult = null;
            try
            {
                XYZ[,] coords = vgManger.GetCoords();
                var vgGroupElements = RvtGroup.GetGroupElements(vgManger.Space, vgManger.Binding.BindsToGroup);
                GroupProjectInfoPersistence gpip = GroupProjectInfoPersistence.Init(vgManger.Doc, true);
                List<int> groupIds = gpip.GetGroupIds(vgManger.Binding.BindsToGroup);
                // RemoveAt inside the helper acts on the very list object that gpip returned, so
                // the ids it drops are removed from that list.
                vgGroupElements = SynchronizeBindedGroupElementsFromProjectInfo(vgGroupElements, groupIds);
                List<InsertedElement> insertedElements = RvtGroup.GetGroupElementsXY(vgGroupElements);

                if (insertedElements.Count > 0)
                {
                    // Only the first element is used to find the level applied to the whole
                    // update.
                    FamilyInstance fi = insertedElements[0].Fi;
                    Level level = ElementInfoCS.GetLevel(fi);
                    // fi is passed by ref, so the update may replace it. The reassigned list is
                    // what gets moved next.
                    insertedElements = RvtGroup.UpdateGroupElementsXYAuto(vgManger.InsertManager, ref fi, insertedElements, vgManger.RealSubComponentCount, coords,
                        vgManger.Doc, vgManger.VGridID, level,
                        false, true, true, vgManger, false);

                    PlacementGridUtilities.MoveXYElementsToPoints(insertedElements, coords);
                    retsult = insertedElements;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("public void CheckBinding(GroupToGroupBinding groupToGroupBinding)", ex);
            }
            return retsult;
        }
        /// <summary>
        /// Some Group elements could be deleted by users in Revit
        /// Then the vgGroupElements will have null values
        /// The null values will be filtered out
        /// Then wi;; remove all null elements from ProjectInfo instance
        /// And from vgGroup binded Group id's list
        /// The not null elements will be returned
        /// </summary>
        private List<FamilyInstance> SynchronizeBindedGroupElementsFromProjectInfo(List<FamilyInstance> vgGroupElements, List<int> groupIds)
        {
            // A null id list leaves nothing to reconcile, so the input is returned as is, nulls
            // included.
            if (groupIds != null)
            {
                var newVgGroupElements = new List<FamilyInstance>();
                // The document is taken from the first non-null element before any deletion, so
                // this cleanup needs at least one non-null element.
                Document doc = vgGroupElements.Where(x => x != null).Select(x => x.Document).FirstOrDefault();
                foreach (var fi in vgGroupElements)
                {
                    // For example, with groupIds [10, 11, 12] and elements [e10, null, e13], e10
                    // is kept and e13 is deleted. The loop below then deletes 11 and 12 and
                    // removes them, leaving groupIds as [10].
                    if (fi != null && groupIds.Any(x => x == fi.Id.IntegerValue))
                    {
                        newVgGroupElements.Add(fi);
                    }
                    else if (fi != null)
                    {
                        ElementInfoCS.DeleteElement(fi.Document, fi);
                    }
                }

                // If every element was null, groupIds is left untouched even though the returned
                // list is empty.
                if (doc != null)
                {
                    // The loop runs backward so that RemoveAt does not shift the indices still to
                    // be visited.
                    for (int i = groupIds.Count - 1; i >= 0; i--)
                    {
                        if (!newVgGroupElements.Any(x => x.Id.IntegerValue == groupIds[i]))
                        {
                            ElementId id = new ElementId(groupIds[i]);
                            // An id of -1 is Revit's invalid element id; such entries are neither
                            // deleted nor removed from the list.
                            if (id.IntegerValue != -1)
                            {
                                ElementInfoCS.DeleteElement(doc, id);
                                groupIds.RemoveAt(i);
                            }
                        }
                    }
                }
                return newVgGroupElements;
            }
            return vgGroupElements;
        }
    }
}
