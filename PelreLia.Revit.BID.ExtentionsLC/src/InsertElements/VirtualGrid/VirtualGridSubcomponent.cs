using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;


using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// Static helpers that find virtual grid components and their subcomponents from the selection,
    /// from a prompt, or from inside rooms and spaces.
    /// </summary>
    public class VirtualGridSubcomponent
    {
        /// <summary>
        /// Returns the subcomponents from the user selection or a prompt to select
        /// vg subcomponents
        /// </summary>
        /// <param name="doc">The current document or project.</param>
        /// <param name="filter">The current selection fitler.</param>
        /// <returns>A list of virtual grid subcomponents.</returns>
        public static List<FamilyInstance> GetVGSubComponentsFromSelectionOrPrompt(Document doc, ISelectionFilter filter)
        {
            // get the user selections..
            List<Element> selectedElems = ElementInfoCS.GetElementsSelected(doc);
            List<FamilyInstance> vgSubcomponents = new List<FamilyInstance>();

            FamilyInstance selectedFI = null;
            if (selectedElems != null && selectedElems.Count > 0)
            {
                foreach (Element elem in selectedElems)
                {
                    if (filter.AllowElement(elem))
                    {
                        selectedFI = elem as FamilyInstance;
                        if (selectedFI != null)
                        {
                            vgSubcomponents.Add(selectedFI);
                        }
                    }
                }
            }

            // The prompt runs only when nothing in the current selection passed the filter and was
            // a FamilyInstance. The prompt adds at most one element, so a prompted call returns a
            // list of zero or one.
            if (vgSubcomponents.Count == 0)
            {
                // prompt user for a selection ...
                Element elem = PelreLia.Revit.BID.ExtentionsLC.Utilities.SelectionUtils.
                    PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, filter, Ac.Mui.Localization.GetString("globalCaptionSelectVirtuallGrid"));
                if (elem != null)
                {
                    selectedFI = elem as FamilyInstance;
                    if (selectedFI != null)
                    {
                        vgSubcomponents.Add(selectedFI);
                    }
                }
            }
            return vgSubcomponents;
        }

        /// <summary>
        /// Helper function to get the list of all virtual grid subcomponents found in the given
        /// spatial elements.
        /// </summary>
        /// <param name="foundSpatialElements">List of spatial elements</param>
        /// <param name="uniqueGroupIds">The set of all possible group ids or null.</param>
        /// <param name="filter">Filter to check eligibility of a found VGS</param>
        /// <returns>List of vgs found in the specified spatial elements</returns>
        public static List<FamilyInstance> GetAllVGSubcomponentsInSpatialElements(
            List<SpatialElement> foundSpatialElements, List<String> uniqueGroupIds, ICollection<int> categoryIds, ISelectionFilter filter)
        {
            // The category filter ORs one filter per id in categoryIds, so an element passes if
            // its category is any of them.
            LogicalOrFilter categoryFilter = new LogicalOrFilter(
                PelreLia.Revit.BID.ExtentionsLC.Utilities.ElementFilterUtilities.GetCategoryFilter(categoryIds));

            List<FamilyInstance> vgSubComponents = new List<FamilyInstance>();
            foreach (SpatialElement spatialElem in foundSpatialElements)
            {
                String spatialElemUniqueID = spatialElem.UniqueId;
                BoundingBoxXYZ bbSectionsBoundingBox = spatialElem.get_BoundingBox(null);
                if (bbSectionsBoundingBox == null)
                {
                    continue;
                }
                Outline outSpatialElem = new Outline(bbSectionsBoundingBox.Min, bbSectionsBoundingBox.Max);
                if (outSpatialElem == null)
                {
                    return null;

                }
                BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(outSpatialElem);
                // The tolerance widens the room's box, so elements sitting right on a wall or
                // floor face still pass. The matching UniqueId test below drops any extra hits
                // this brings in.
                bbFilter.Tolerance = .1;
                FilteredElementCollector spatialElemCollector = new FilteredElementCollector(spatialElem.Document);
                spatialElemCollector.WherePasses(bbFilter);
                if (spatialElemCollector != null)
                {
                    // Get the FamilyInstances like plumbing fixtures, cabinetitems, mechanicalequipment, lightingfixtures etc
                    spatialElemCollector.OfClass(typeof(FamilyInstance))
                    .WhereElementIsNotElementType().WherePasses(categoryFilter);

                    // Cycle through the grouping comps in the Spatial Element and make sure that the keyname in GroupingProperty
                    // is in the valid keyname(s) set
                    foreach (Element elem in spatialElemCollector)
                    {
                        FamilyInstance fi = elem as FamilyInstance;
                        if ((fi != null) && (elem != null) && (fi.Category != null))
                        {
                            SpatialElement spatialElemParent =
                                PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetSpatialElement(fi, false);
                            // The bounding box only gives candidates. An element whose box touches
                            // this room but which lies in a neighbouring room is dropped here by
                            // comparing the owning spatial element's UniqueId.
                            if ((spatialElemParent != null) && (spatialElemParent.UniqueId == spatialElemUniqueID))
                            {
                                // A null uniqueGroupIds means every group is accepted. An empty
                                // list is different: Contains is then never true, so nothing is
                                // added.
                                if (uniqueGroupIds == null)
                                {
                                    if (filter.AllowElement(elem))
                                    {
                                        vgSubComponents.Add(fi);
                                    }
                                }
                                else
                                {
                                    // Only the group ID is compared in this method. The GetGroup
                                    // value and its invalid-marker fallback belong to
                                    // GetAllGroupingElementsInSpatialElements.
                                    String currVGId = PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping.RvtGroup.GetGroupID(fi);
                                    if ((uniqueGroupIds != null) && (uniqueGroupIds.Contains(currVGId)))
                                    {
                                        if (filter.AllowElement(elem))
                                        {
                                            vgSubComponents.Add(fi);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return vgSubComponents;
        }

        /// <summary>
        /// Helper function to get the list of all grouping subcomponents found in the given
        /// spatial elements.
        /// This subcomponents can also be the vgc of the group.
        /// </summary>
        /// <param name="foundSpatialElements">List of spatial elements</param>
        /// <param name="uniqueGroupIds">The set of all possible group ids or null.</param>
        /// <returns>List of vgs found in the specified spatial elements</returns>
        public static List<FamilyInstance> GetAllGroupingElementsInSpatialElements(
                   List<SpatialElement> foundSpatialElements, List<String> uniqueGroupIds,  
                    ICollection<int> categoryIds)
        {
            LogicalOrFilter categoryFilter = new LogicalOrFilter(
                PelreLia.Revit.BID.ExtentionsLC.Utilities.ElementFilterUtilities.GetCategoryFilter(categoryIds));

            List<FamilyInstance> vgSubComponents = new List<FamilyInstance>();
            foreach (SpatialElement spatialElem in foundSpatialElements)
            {
                String spatialElemUniqueID = spatialElem.UniqueId;
                BoundingBoxXYZ bbSectionsBoundingBox = spatialElem.get_BoundingBox(null);
                if (bbSectionsBoundingBox == null)
                {
                    continue;
                }
                Outline outSpatialElem = new Outline(bbSectionsBoundingBox.Min, bbSectionsBoundingBox.Max);
                if (outSpatialElem == null)
                {
                    return null;

                }
                BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(outSpatialElem);
                bbFilter.Tolerance = .1;
                FilteredElementCollector spatialElemCollector = new FilteredElementCollector(spatialElem.Document);
                spatialElemCollector.WherePasses(bbFilter);
                if (spatialElemCollector != null)
                {
                    // Get the FamilyInstances like plumbing fixtures, cabinetitems, mechanicalequipment, lightingfixtures etc
                    spatialElemCollector.OfClass(typeof(FamilyInstance))
                    .WhereElementIsNotElementType().WherePasses(categoryFilter);
                    // Cycle through the grouping comps in the Spatial Element and make sure that the keyname in GroupingProperty
                    // is in the valid keyname(s) set
                    foreach (Element elem in spatialElemCollector)
                    {
                        FamilyInstance fi = elem as FamilyInstance;
                        if ((fi != null) && (elem != null) && (fi.Category != null))
                        {
                            SpatialElement spatialElemParent =
                                PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetSpatialElement(fi, false);
                            if ((spatialElemParent != null) && (spatialElemParent.UniqueId == spatialElemUniqueID))
                            {
                                // Unlike GetAllVGSubcomponentsInSpatialElements, no selection
                                // filter is applied here. Every element that matches the category
                                // and the room is kept, and this can include the virtual grid
                                // component itself.
                                if (uniqueGroupIds == null)
                                {
                                    vgSubComponents.Add(fi);
                                }
                                else
                                {
                                    // this can be the virutal grid compoennt
                                    //get the group value of the vgs and compare it to know it belong to that vg
                                    String currVGId = PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping.RvtGroup.GetGroup(fi);
                                    // GetGroup returns one of two different invalid markers when
                                    // the element has no usable group value; only then is the
                                    // group ID read instead. Both spellings are checked, so
                                    // dropping either sends that element's marker into the
                                    // Contains test, where it never matches.
                                    if ((currVGId == "--INVALID--") || (currVGId == "-INVALID_GROUP-"))
                                    {
                                        currVGId = PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping.RvtGroup.GetGroupID(fi);
                                    }

                                    if ((uniqueGroupIds != null) && (uniqueGroupIds.Contains(currVGId)))
                                    {
                                        vgSubComponents.Add(fi);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return vgSubComponents;
        }

        /// <summary>
        /// Returns the first element in the current selection that vgFilter allows. Only when no
        /// selected element passes is the user prompted to pick one. Returns null when nothing is
        /// picked or the pick is not a FamilyInstance.
        /// </summary>
        public static FamilyInstance GetVirtualGridFromSelectionOrPrompt(Document doc, ISelectionFilter vgFilter)
        {
            // get the user selections..
            List<Element> selectedElems = ElementInfoCS.GetElementsSelected(doc);
            FamilyInstance selectedFI = null;

            if (selectedElems != null && selectedElems.Count > 0)
            {
                foreach (Element elem in selectedElems)
                {
                    if (vgFilter.AllowElement(elem))
                    {
                        selectedFI = elem as FamilyInstance;
                        // Only the first selected element the filter allows is used, even if
                        // several pass. If it is not a FamilyInstance, the method returns null
                        // here and the user is not prompted.
                        return selectedFI;

                    }
                }
                selectedFI = null;
            }

            // did they select an element? if so this is the one to use
            if (selectedFI != null)
            {
                return selectedFI;
            }

            // If we get here, make the user select it....
            Element targetElem = PelreLia.Revit.BID.ExtentionsLC.Utilities.SelectionUtils.
                PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, vgFilter, Ac.Mui.Localization.GetString("globalCaptionSelectVirtuallGrid"));

            if (targetElem != null)
            {
                selectedFI = targetElem as FamilyInstance;
            }
            return selectedFI;
        }

        /// <summary>
        /// Gets the mep subcomponent from the groups the user has selected.
        /// </summary>
        /// <param name="doc">The current document/project.</param>
        /// <param name="selectedFI">The user selected element.</param>
        /// <returns>The first element of the bound group, or null.</returns>
        public static FamilyInstance GetVGSubComponentFromElement(Document doc, FamilyInstance selectedFI)
        {
            SpatialElement spatialElem = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetSpatialElement(selectedFI, false);
            // A selected element that is not inside a room or space has no group context, so the
            // method returns null.
            if (spatialElem != null)
            {
                // Without the grouping schema there is no binding to read, so no subcomponent can
                // be found.
                Schema groupingSchema = PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas.GroupingSchema.GetSchema();

                if (groupingSchema == null)
                {
                    return null;
                }
                Entity entity = selectedFI.GetEntity(groupingSchema);
                // An element with no data stored under this schema gives an entity that is not
                // valid, and the method ends with null.
                if (entity.IsValid())
                {
                    // The "TypeName" field holds the serialized XML of a MepSchemaSubclass, not a
                    // plain type name. A null result from deserializing leads to null here.
                    string xmlString  = entity.Get<string>("TypeName");
                    MepSchemaSubclass grouping =
                        PelreLia.Revit.BID.ExtentionsLC.Utilities.Serializer.DeserializeXml(xmlString, typeof(MepSchemaSubclass)) 
                        as MepSchemaSubclass;
                    if (grouping != null)
                    {
                        GroupToGroupBinding binding = grouping.binding;
                        if (binding != null)
                        {
                            //1. Get the list of family instances
                            List<FamilyInstance> elemsInTheGroup =
                                PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping.RvtGroup.
                                GetGroupElementsVG(spatialElem, binding.BindsToGroup);

                            // Only the first element of the bound group, inside the same spatial
                            // element as selectedFI, is returned. Any order between elements comes
                            // from GetGroupElementsVG.
                            if (elemsInTheGroup.Count > 0)
                            {
                                return elemsInTheGroup[0];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the distinct, non-blank "GroupID" values in first-seen order. For example, the
        /// IDs A, "", A, B give [A, B]. A null input or a missing schema gives an empty list, never
        /// null.
        /// </summary>
        public static List<String> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            List<String> groupIdList = new List<String>();

            if (vgSubcomponents != null)
            {
                Schema vgSchema = VGridSchema.GetSchema();
                if (vgSchema != null)
                {
                    foreach (FamilyInstance testElem in vgSubcomponents)
                    {
                        // Elements without virtual grid data give an entity that is not valid and
                        // are skipped.
                        Entity vgEntity = testElem.GetEntity(vgSchema);
                        if (vgEntity.IsValid())
                        {
                            {
                                String tmpGroupId = vgEntity.Get<String>("GroupID");
                                // Avoid adding duplicated values
                                if (!String.IsNullOrWhiteSpace(tmpGroupId) &&
                                    (!groupIdList.Any(x => x == tmpGroupId)))
                                {
                                    // Unique values to be added
                                    groupIdList.Add(tmpGroupId);
                                }
                            }
                        }
                    }
                }
            }
            return groupIdList;
        }
    }

}
