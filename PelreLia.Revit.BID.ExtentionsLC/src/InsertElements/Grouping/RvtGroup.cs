/*
 * Keeps groups of Revit family instances in step with a grid of coordinates, using
 * extensible-storage entities to record group membership. Two kinds of group tag are used: a
 * GroupName field read through GetSchema or GroupingSchema, and a GroupID field in the
 * virtual-grid schema. Several lookups try one tag and fall back to the other.
 * UpdateGroupElementsXYAuto is the main entry point. It adds or deletes instances until the member
 * list matches the grid, copies the reference instance's type, parameters and entities to every
 * member, rewrites the tags through MakeGroupXY or MakeGroupSubcomponents, and persists the member
 * ids under the group key. The collectors find members by searching a space's bounding box in
 * every document from DocumentManager and matching stored tag values, and grid positions are
 * 1-based X/Y indices read from XML held in an entity field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping
{
    public static class RvtGroup
    {
        /// <summary>
        /// Returned by GetGroup when the element has no valid GroupName entity, and callers compare
        /// against it to detect an ungrouped element. GetGroupID uses its own, different marker
        /// string, so each lookup must be checked against its own marker.
        /// </summary>
        public const string invalidGroup = "-INVALID_GROUP-";

        /// <summary>
        /// True when the element has either a virtual-grid GroupID or a GroupName. The GroupID
        /// check runs first, so GroupName is read only when no GroupID was found.
        /// </summary>
        public static bool IsElementBelongingToAnyGroup(Element el)
        {
            if (GetGroupID(el) != "--INVALID--") return true;
            if (GetGroup(el) != invalidGroup) return true;
            return false;
        }

        /// <summary>
        /// Reads GroupID from the element's virtual-grid entity. The initial marker text is
        /// returned when the schema is not found, when the entity is not valid, or when reading the
        /// field throws (the empty catch swallows the exception). Callers therefore compare the
        /// result against that marker rather than against null.
        /// </summary>
        public static string GetGroupID(Element groupElement)
        {
            string groupID = "--INVALID--";
            Schema schema = VGridSchema.GetSchema();
            if (schema == null) return groupID;

            Entity entity = groupElement.GetEntity(schema);

            if (entity.IsValid())
            {
                try
                {
                    groupID = entity.Get<string>("GroupID");
                }
                catch
                {
                }
            }
            return groupID;
        }

        /// <summary>
        /// Reads GroupName from the entity of the schema returned by GetSchema and returns
        /// invalidGroup when there is no schema or no valid entity. There is no catch here, so any
        /// exception from the field read reaches the caller.
        /// </summary>
        public static string GetGroup(Element el)
        {
            Schema schema = GetSchema();
            if (schema != null)
            {
                Entity entity = el.GetEntity(schema);
                if (entity.IsValid())
                {
                    Field fi = schema.GetField("GroupName");
                    return entity.Get<string>(fi);
                }
            }
            return invalidGroup;
        }

        /// <summary>
        /// Collects distinct group keys in the order they are first seen. For each instance the
        /// virtual-grid GroupID is preferred; GroupName is used only when GroupID is the marker,
        /// and instances with neither are skipped. Example: the inputs (GroupID A), (A), (no
        /// GroupID, GroupName G) and (neither) give [A, G]. A null list gives an empty result.
        /// </summary>
        public static List<string> GetUniqueGroupsFromElements(List<FamilyInstance> vgSubcomponents)
        {
            List<string> groups = new List<string>();
            if (vgSubcomponents != null)
                foreach (FamilyInstance fi in vgSubcomponents)
                {
                    string groupID = GetGroupID(fi);
                    if (groupID != "--INVALID--")
                    {
                        if (groups.Any(x => x == groupID) == false)
                        {
                            groups.Add(groupID);
                        }
                    }
                    else
                    {
                        groupID = GetGroup(fi);
                        if (GetGroup(fi) != invalidGroup)
                            if (groups.Any(x => x == groupID) == false)
                            {
                                groups.Add(groupID);
                            }
                    }
                }

            return groups;
        }

        /// <summary>
        /// Brings a group's members into line with a target count and coordinate grid, then re-tags
        /// and persists them. fi is the reference instance whose type, parameters and entities are
        /// copied onto every member. It is passed by ref because the add and remove helpers switch
        /// it to another member when the reference itself is deleted. groupElements is modified in
        /// place by those helpers and is the returned list.
        /// </summary>
        public static List<InsertedElement> UpdateGroupElementsXYAuto(IElementInsertion insertManager, ref FamilyInstance fi,
            List<InsertedElement> groupElements, int nrOfItems, XYZ[,] coords, Document doc, string bindsToGroup,
            Level l = null, bool ungroupElements = false, bool createHiddenGroup = true, bool diffusers = false, IVirtualGridManager vgManager = null,
            bool createVGGroup = false)
        {
            int groupElementsCount = groupElements.Count;

            int elementsToAdd = 0;
            int elementsToDelete = 0;

            // Example: nrOfItems 6 with 4 current members gives 2 to add, while nrOfItems 3 gives
            // -1, that is 1 to delete. Equal counts only resynchronise type and parameters.
            int subtractValue = nrOfItems - groupElementsCount;

            if (subtractValue > 0)
            {
                elementsToAdd = subtractValue;
            }
            else if (subtractValue < 0)
            {
                elementsToDelete = Math.Abs(subtractValue);
            }

            if (subtractValue == 0)
            {
                // The type is changed before parameters are copied, so the values are restored
                // onto instances already of the reference type.
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }
            else if (elementsToAdd != 0)
            {
                // Besides inserting into empty cells, this path also deletes members whose cell
                // coordinate has become null, so the list can shrink here too.
                AddElementsToGroupXY(insertManager, ref fi, elementsToAdd, ref groupElements, coords, doc, l);
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }
            else if (elementsToDelete != 0)
            {
                // Only the surplus count is removed, and members that are off the grid or on null
                // cells are chosen first.
                RemoveElementsFromGroupXYAuto(ref fi, elementsToDelete, ref groupElements, coords);
                UpdateFamilySymbolIfNeededXY(fi, groupElements);
                UpdateGroupParametersXY(fi, groupElements);
            }

            string firstName = "";
            // The hidden-group tagging runs unless ungrouping was requested. It keeps the first
            // member's existing GroupName so that re-tagging does not rename the group.
            if (!ungroupElements && createHiddenGroup)
            {
                var binding = new GroupToGroupBinding(GroupToGroupBindingType.ObjectToPalceHolder, bindsToGroup);

                // Indexing groupElements[0] throws on an empty list. The catch leaves firstName
                // empty, in which case MakeGroupXY generates a new GUID name.
                try
                {
                    firstName = GetGroup(groupElements[0].Fi);
                }
                catch
                {
                }

                // Writes GroupName, the 1-based indices and an object-to-placeholder binding that
                // points at bindsToGroup onto every member.
                MakeGroupXY(groupElements, ElementInfoCS.GetSpatialElement(fi, false), "",
                    binding, firstName, vgManager);
            }

            // This is independent of the hidden-group branch. When both run, firstName is
            // overwritten with the GroupID and every member receives both kinds of tag.
            if (createVGGroup)
            {
                var binding = new GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, bindsToGroup);

                try
                {
                    firstName = GetGroupID(groupElements[0].Fi);
                }
                catch
                {
                }

                // Without a virtual-grid manager there is no grid info to serialise, so the
                // virtual-grid tagging is skipped.
                if (vgManager != null)
                {
                    MakeGroupSubcomponents(groupElements, firstName, vgManager.GridInfo,
                        ElementInfoCS.GetSpatialElement(fi, false),
                        binding, vgManager.ExtendedInfo);
                }
            }

            // Member ids are persisted keyed by the first member's GroupID, or by its GroupName
            // when diffusers is true. Nothing is written for an empty group.
            if (groupElements.Count > 0 && diffusers == false)
            {
                // Init gives the document's group persistence object. SetGroupIds records the
                // member element ids under the key, and Serialize(false) is then called to write
                // the updated map.
                var groupIdsPersistence = GroupProjectInfoPersistence.Init(doc, true);

                groupIdsPersistence.SetGroupIds(GetGroupID(groupElements[0].Fi),
                    InsertedElement.ToElementIds(groupElements));
                groupIdsPersistence.Serialize(false);
            }
            else if (groupElements.Count > 0)
            {
                var groupIdsPersistence = GroupProjectInfoPersistence.Init(doc, true);

                groupIdsPersistence.SetGroupIds(GetGroup(groupElements[0].Fi), InsertedElement.ToElementIds(groupElements));
                groupIdsPersistence.Serialize(false);
            }

            return groupElements;
        }

        /// <summary>
        /// Deletes up to elementsToDelete members in two passes. Each pass walks backwards so that
        /// RemoveAt does not shift entries still to be visited. The first pass removes members
        /// whose index lies beyond the grid or whose cell is null, and the second removes remaining
        /// members on null cells. The reference fi is never deleted while another member exists:
        /// when fi is the candidate it is first switched to the first member, or to the second if
        /// fi is first, and the candidate is deleted only once it is no longer fi.
        /// </summary>
        private static void RemoveElementsFromGroupXYAuto(ref FamilyInstance fi, int elementsToDelete,
                                                          ref List<InsertedElement> groupElements, XYZ[,] coords)
        {
            int deleted = 0;
            // The array lengths are compared with the 1-based member indices. For example, a
            // member at XIndex 5 is outside a grid whose first dimension is 4, while XIndex 4 is
            // still inside.
            int coordX = coords.GetLength(0);
            int coordY = coords.GetLength(1);

            for (int z = groupElements.Count - 1; z >= 0; z--)
            {
                InsertedElement fis = groupElements[z];

                // Members with an index of -1 carry no grid position and are left untouched.
                if (fis != null && fis.XIndex != -1 && fis.YIndex != -1)
                {
                    if (fis.XIndex > coordX || fis.YIndex > coordY)
                    {
                        if (fi.Id == groupElements[z].Fi.Id)
                        {
                            if (groupElements.Count > 0)
                            {
                                if (groupElements[0].Fi.Id != fi.Id)
                                {
                                    fi = groupElements[0].Fi;
                                }
                                else if (groupElements.Count > 1)
                                {
                                    fi = groupElements[1].Fi;
                                }
                            }
                        }

                        if (fi.Id != groupElements[z].Fi.Id)
                        {
                            ElementInfoCS.DeleteElement(groupElements[z].Fi.Document, groupElements[z].Fi);

                            groupElements.RemoveAt(z);

                            if (++deleted == elementsToDelete)
                            {
                                return;
                            }
                        }

                        // Out-of-range members skip the cell lookup below, which would otherwise
                        // index outside coords.
                        continue;
                    }

                    // Indices are 1-based, so the array cell is (XIndex-1, YIndex-1). A null cell
                    // means no element is wanted at that position.
                    if (coords[fis.XIndex - 1, fis.YIndex - 1] == null)
                    {
                        if (fi.Id == groupElements[z].Fi.Id && groupElements.Count > 0)
                        {
                            if (groupElements[0].Fi.Id != fi.Id)
                            {
                                fi = groupElements[0].Fi;
                            }
                            else if (groupElements.Count > 1)
                            {
                                fi = groupElements[1].Fi;
                            }
                        }
                        if (fi.Id != groupElements[z].Fi.Id)
                        {
                            ElementInfoCS.DeleteElement(groupElements[z].Fi.Document, groupElements[z].Fi);

                            groupElements.RemoveAt(z);

                            if (++deleted == elementsToDelete)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // This second pass catches members on null cells that the first pass left in place.
            // Any exception ends the pass and is only logged.
            try
            {
                for (int z = groupElements.Count - 1; z >= 0; z--)
                {
                    InsertedElement fis = groupElements[z];

                    if (fis != null && fis.XIndex != -1 && fis.YIndex != -1)
                    {
                        if (fis.XIndex <= coordX || fis.YIndex <= coordY)
                        {
                            if (fi.Id != groupElements[z].Fi.Id)
                            {
                                if (coords[fis.XIndex - 1, fis.YIndex - 1] == null)
                                {
                                    ElementInfoCS.DeleteElement(groupElements[z].Fi.Document, groupElements[z].Fi);

                                    groupElements.RemoveAt(z);

                                    if (++deleted == elementsToDelete)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("private static void RemoveElementsFromGroupXYAuto(FamilyInstance fi, int elementsToDelete, ref List<InsertedElement> groupElements, XYZ[,] coords)", ex);
            }
        }

        /// <summary>
        /// Fills each grid cell that has a coordinate but no member by inserting a new instance of
        /// the reference type, and deletes the member of any cell whose coordinate is null.
        /// Insertion is dispatched on the family type's hosting behaviour to the matching
        /// IElementInsertion method, each call given the 1-based cell indices. numChanged counts
        /// the insertions; when it exceeds elementsToAdd, members whose indices lie beyond the grid
        /// are deleted as a final cleanup.
        /// </summary>
        private static void AddElementsToGroupXY(IElementInsertion insertManager, ref FamilyInstance fi,
          int elementsToAdd, ref List<InsertedElement> groupElements, XYZ[,] coords, Document doc,
          Level l = null)
        {
            // The space containing fi supplies the level for unhosted inserts, the midpoint for
            // wall inserts and an outline for hosted inserts. The space or its box may be missing,
            // in which case outline stays null.
            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(fi, false);

            Outline outline = null;

            if (spatialElement != null)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);
                if (bb != null)
                {
                    outline = FilteredElementCollectorUtilities.GetOutline(bb);
                }
            }

            FamilyHostingBehavior stHostType = ElementInfoCS.GetFamilyHostingBehavior(fi.Symbol);

            int numChanged = 0;
            for (int i = 0; i < coords.GetLength(0); i++)
            {
                for (int j = 0; j < coords.GetLength(1); j++)
                {
                    // A cell counts as empty when no member has this 1-based pair. For example,
                    // array cell [0,2] matches XIndex 1 and YIndex 3.
                    if (groupElements.Any(x => x.XIndex == i + 1 && x.YIndex == j + 1) == false)
                    {
                        if (coords[i, j] != null)
                        {
                            List<InsertedElement> added = new List<InsertedElement>();
                            // Hosted inserts get a point one unit below the cell coordinate; the
                            // unhosted case replaces it with the exact coordinate.
                            XYZ noviPoint =
                                 new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z - 1);

                            switch (stHostType)
                            {
                                case FamilyHostingBehavior.None:

                                    // Unhosted instances take the space's level when a space was
                                    // found; otherwise a null level is passed.
                                    Level lev = null;
                                    if (spatialElement != null)
                                    {
                                        lev = ElementInfoCS.GetLevel(spatialElement);
                                    }

                                    noviPoint =
                                         new XYZ(coords[i, j].X, coords[i, j].Y, coords[i, j].Z);

                                    InsertedElement el =
                                        insertManager.AddNoneSingle(doc, noviPoint, fi.Symbol, i + 1, j + 1, lev);
                                    if (el != null)
                                    {
                                        added.Add(el);
                                    }

                                    break;
                                case FamilyHostingBehavior.Wall:
                                    // Wall-hosted types are placed only when the insertion manager
                                    // is in wall mode; otherwise nothing is added for this cell.
                                    if (insertManager.WallBased == true)
                                    {

                                        XYZ spaceBB = MyGeometry.GetBoundingBoxMidPoint(spatialElement);
                                        insertManager.AddWallSingle(doc, fi.Symbol, added, true, doc, coords[i, j],
                                            noviPoint,
                                            i + 1, j + 1
                                            , insertManager.Host as Wall,
                                            spaceBB, l);
                                    }

                                    break;
                                case FamilyHostingBehavior.Floor:
                                    insertManager.AddFloorSingle(doc, fi.Symbol, added, true, doc,
                                        coords[i, j],
                                        noviPoint,
                                        i + 1, j + 1, l, outline);
                                    break;
                                case FamilyHostingBehavior.Ceiling:
                                    insertManager.AddCeilingSingle(doc, fi.Symbol, added, true, doc,
                                        coords[i, j],
                                        noviPoint,
                                        i + 1, j + 1, l, outline);
                                    break;
                                case FamilyHostingBehavior.Roof:
                                    insertManager.AddRoofSingle(doc, fi.Symbol, added, true, doc,
                                        coords[i, j],
                                        noviPoint,
                                        i + 1, j + 1, l, outline);
                                    break;
                                case FamilyHostingBehavior.Face:
                                    // Face-hosted types go onto ceilings found near the point
                                    // unless the manager is in wall mode. In wall mode they are
                                    // placed on the manager's host wall, like wall-hosted types.
                                    if (insertManager.WallBased == false)
                                    {
                                        // maxPointZ is the vertical search range for ceilings: the
                                        // height from the insertion point to the top of the space
                                        // outline, plus one, or 2 when there is no outline.
                                        // Example: an outline top of 10 and a cell Z of 4 give a
                                        // point Z of 3 and a range of 10 - 3 + 1 = 8.
                                        double maxPointZ = 2;
                                        if (outline != null)
                                        {
                                            maxPointZ = outline.MaximumPoint.Z;
                                            maxPointZ = maxPointZ - noviPoint.Z;
                                            maxPointZ = maxPointZ + 1;
                                        }

                                        FilteredElementCollector col =
                                            FilteredElementCollectorUtilities.GetFilteredElementCollectorByPoint(
                                                doc,
                                                noviPoint, maxPointZ);
                                        // Only ceiling instances, not ceiling types, within that
                                        // range are offered to the face insert as candidate hosts.
                                        col = col.OfCategory(BuiltInCategory.OST_Ceilings).WhereElementIsNotElementType();
                                        insertManager.AddFaceSingle(doc, fi.Symbol, added, true, doc,
                                            coords[i, j],
                                            noviPoint, i + 1, j + 1, l,
                                            col);
                                    }
                                    else
                                    {
                                        XYZ spaceBB = MyGeometry.GetBoundingBoxMidPoint(spatialElement);
                                        insertManager.AddWallSingle(doc, fi.Symbol, added, true, doc, coords[i, j],
                                            noviPoint,
                                            i + 1, j + 1,
                                            insertManager.Host as Wall,
                                            spaceBB, l);
                                    }

                                    break;
                            }

                            // The insert methods append to added, so its count is what was
                            // actually placed. A failed insert adds nothing and does not count
                            // towards numChanged.
                            numChanged = numChanged + added.Count;
                            groupElements.AddRange(added);
                        }
                    }
                    else if (coords[i, j] == null)
                    {
                        try
                        {
                            FamilyInstance fiToDelete = groupElements.Find(x => x.XIndex == i + 1 && x.YIndex == j + 1).Fi;

                            int index = -1;

                            // Searches from the end for the list position of the found instance,
                            // so that RemoveAt removes exactly that entry.
                            for (int v = groupElements.Count - 1; v >= 0; v--)
                            {
                                if (groupElements[v].Fi.Id == fiToDelete.Id)
                                {
                                    index = v;
                                    break;
                                }
                            }

                            if (index != -1)
                            {
                                // When the reference instance is the one being removed, fi moves
                                // to the first member, or to the second when fi is first. Later
                                // type and parameter copying then uses a remaining member whenever
                                // another one exists.
                                if (fiToDelete.Id == fi.Id)
                                {
                                    if (index != 0)
                                    {
                                        fi = groupElements[0].Fi;
                                    }
                                    else if (groupElements.Count > 1)
                                    {
                                        fi = groupElements[1].Fi;
                                    }
                                }

                                ElementInfoCS.DeleteElement(doc, fiToDelete);
                                groupElements.RemoveAt(index);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // This cleanup runs only when more instances were inserted than requested. It walks
            // backwards deleting members past the grid bounds, and moves fi to the previous member
            // (or to the second when at position 0) if fi is among them.
            if (numChanged > elementsToAdd)
            {
                int coordX = coords.GetLength(0);
                int coordY = coords.GetLength(1);

                for (int z = groupElements.Count - 1; z >= 0; z--)
                {
                    if (groupElements[z].XIndex > coordX || groupElements[z].YIndex > coordY)
                    {
                        if (groupElements[z].Fi.Id == fi.Id)
                        {
                            if (z != 0)
                            {
                                fi = groupElements[z - 1].Fi;
                            }
                            else if (groupElements.Count > 1)
                            {
                                fi = groupElements[1].Fi;
                            }
                        }
                        ElementInfoCS.DeleteElement(doc, groupElements[z].Fi);
                        groupElements.RemoveAt(z);
                    }
                }
            }
        }

        #region Group Parameters Methods

        /// <summary>
        /// Changes the type of each member whose type differs from the reference's, opening one
        /// GlobalTransaction per changed member. A failed type change is ignored and the
        /// transaction is still committed. Members already of the right type open no transaction.
        /// </summary>
        public static void UpdateFamilySymbolIfNeededXY(FamilyInstance fi, IEnumerable<InsertedElement> groupElements)
        {
            foreach (InsertedElement groupElement in groupElements)
            {
                if (groupElement.Fi.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();
                    try
                    {
                        groupElement.Fi.ChangeTypeId(fi.Symbol.Id);
                    }
                    catch
                    {
                    }
                    GlobalTransaction.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Same type synchronisation as UpdateFamilySymbolIfNeededXY, but for a plain list of
        /// instances.
        /// </summary>
        public static void UpdateFamilySymbolIfNeeded(FamilyInstance fi, List<FamilyInstance> groupElements)
        {
            foreach (FamilyInstance groupElement in groupElements)
            {
                if (groupElement.Symbol.Id != fi.Symbol.Id)
                {
                    GlobalTransaction.StartTransaction();
                    try
                    {
                        groupElement.ChangeTypeId(fi.Symbol.Id);
                    }
                    catch
                    {
                    }
                    GlobalTransaction.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Captures the reference instance's parameters once and restores them onto every member,
        /// including fi itself if it is in the list. The entities read from fi are then written to
        /// every member, and any exception in that step is ignored.
        /// </summary>
        public static void UpdateGroupParametersXY(FamilyInstance fi, List<InsertedElement> groupElements)
        {
            var parameterInformationsCollection = Parameters.SaveParameters(fi);
            foreach (InsertedElement insertedElement in groupElements)
            {
                Parameters.RestoreParameters(insertedElement.Fi, parameterInformationsCollection, true);
            }

            try
            {
                List<Entity> entities = EntityUtilities.GetAllEntities(fi);
                EntityUtilities.SetEntities(InsertedElement.ToFamilyInstances(groupElements), entities);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Parameter-only counterpart for plain instances: entities are not copied.
        /// </summary>
        public static void UpdateGroupParameters(FamilyInstance fi, List<FamilyInstance> groupElements)
        {
            var parameterInformationsCollection = Parameters.SaveParameters(fi);
            foreach (FamilyInstance familyInstance in groupElements)
            {
                Parameters.RestoreParameters(familyInstance, parameterInformationsCollection, true);
            }
        }

        /// <summary>
        /// Wraps each instance that has grid indices in the GetSchema entity as an InsertedElement
        /// with its location point. Instances without valid indices are dropped, so the result can
        /// be shorter than the input.
        /// </summary>
        public static List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements)
        {
            List<InsertedElement> tempGroupElements = new List<InsertedElement>();
            int xIndex;
            int yIndex = -1;
            foreach (FamilyInstance groupElement in groupElements)
            {
                if (GetXYIndex(groupElement, out xIndex, out yIndex))
                {
                    tempGroupElements.Add(new InsertedElement(groupElement, MyGeometry.GetLocationPointPoint(groupElement), xIndex, yIndex));
                }
            }
            return tempGroupElements;
        }

        /// <summary>
        /// Same as GetGroupElementsXY, but the indices come from the virtual-grid schema's
        /// ElementInfo field.
        /// </summary>
        public static List<InsertedElement> GetGroupElementsXY_VGGrid(List<FamilyInstance> groupElements)
        {
            List<InsertedElement> tempGroupElements = new List<InsertedElement>();
            int xIndex;
            int yIndex = -1;
            foreach (FamilyInstance groupElement in groupElements)
            {
                if (GetXYIndex_VG(groupElement, out xIndex, out yIndex))
                {
                    tempGroupElements.Add(new InsertedElement(groupElement,
                        MyGeometry.GetLocationPointPoint(groupElement), xIndex, yIndex));
                }
            }
            return tempGroupElements;
        }

        #endregion Group Parameters Methods

        #region GroupID

        /// <summary>
        /// Looks up, by its fixed GUID, the schema that holds the GroupName and TypeName fields
        /// used in this class. Callers treat a null result as meaning there is no grouping data.
        /// </summary>
        public static Schema GetSchema()
        {
            return MySchema.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
        }

        /// <summary>
        /// Deserialises the XML stored in the TypeName field to MepSchemaSubclass and returns its
        /// indices. The result is false, with both outputs -1, when the schema, entity or object is
        /// missing or either index is -1. Any exception, including one from malformed XML, is
        /// swallowed and also gives false.
        /// </summary>
        internal static bool GetXYIndex(FamilyInstance groupFi, out int x, out int y)
        {
            x = -1;
            y = -1;
            try
            {
                Schema schema = GetSchema();
                if (schema != null)
                {
                    Entity entity = groupFi.GetEntity(schema);
                    if (entity != null)
                        if (entity.IsValid())
                        {
                            string info = entity.Get<string>("TypeName");
                            MepSchemaSubclass mepSchemaSubclass =
                                Serializer.DeserializeXml(info, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                            if (mepSchemaSubclass != null)
                                if (mepSchemaSubclass.XIndex != -1 && mepSchemaSubclass.YIndex != -1)
                                {
                                    x = mepSchemaSubclass.XIndex;
                                    y = mepSchemaSubclass.YIndex;
                                    return true;
                                }
                        }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Virtual-grid counterpart of GetXYIndex, with the same checks and the same -1/false
        /// fallback, but the XML comes from the ElementInfo field.
        /// </summary>
        internal static bool GetXYIndex_VG(FamilyInstance groupFi, out int x, out int y)
        {
            x = -1;
            y = -1;
            try
            {
                Schema schema = VGridSchema.GetSchema();
                if (schema != null)
                {
                    Entity entity = groupFi.GetEntity(schema);
                    if (entity != null)
                        if (entity.IsValid())
                        {
                            string info = entity.Get<string>("ElementInfo");
                            MepSchemaSubclass mepSchemaSubclass =
                                Serializer.DeserializeXml(info, typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                            if (mepSchemaSubclass != null)
                                if (mepSchemaSubclass.XIndex != -1 && mepSchemaSubclass.YIndex != -1)
                                {
                                    x = mepSchemaSubclass.XIndex;
                                    y = mepSchemaSubclass.YIndex;
                                    return true;
                                }
                        }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Collects generic-model family instances anywhere in the space's document whose
        /// virtual-grid SpaceInfo equals the space's UniqueId. The optional filter is applied only
        /// after the space match. Elements whose entity cannot yield SpaceInfo are skipped through
        /// the empty catch.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsSubComp(SpatialElement spatialElement,
            ISelectionFilter additionalFilter = null)
        {
            List<FamilyInstance> groupElements = new List<FamilyInstance>();
            Schema schema = VGridSchema.GetSchema();
            if (schema == null)
            {
                return groupElements;
            }

            // The three filters are combined with AND. The curve-driven filter is inverted, so it
            // keeps only elements that are not curve-driven.
            List<ElementFilter> catFilter = new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_GenericModel),
                new ElementIsCurveDrivenFilter(true),
                new ElementClassFilter(typeof (FamilyInstance))
            };

            LogicalAndFilter categoryFilter = new LogicalAndFilter(catFilter);
            var fec = new FilteredElementCollector(spatialElement.Document);
            var fieldIterator = fec.WherePasses(categoryFilter).ToElements();
            if (fieldIterator.Count > 0)
            {
                foreach (Element element in fieldIterator)
                {
                    if (element != null)
                    {
                        Entity entity = element.GetEntity(schema);
                        if (entity.IsValid())
                        {
                            try
                            {
                                var info = entity.Get<string>("SpaceInfo");
                                if (info == spatialElement.UniqueId)
                                {
                                    if (additionalFilter != null)
                                    {
                                        if (additionalFilter.AllowElement(element))
                                        {
                                            groupElements.Add((FamilyInstance)element);
                                        }
                                    }
                                    else
                                    {
                                        groupElements.Add((FamilyInstance)element);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            return groupElements;
        }

        /// <summary>
        /// Finds instances tagged with the given GroupName in GroupingSchema whose bounding boxes
        /// intersect the space's box, widened by one unit below and above. The search covers every
        /// document DocumentManager returns for the space's document. The result is empty when the
        /// schema, the space or its box is missing.
        /// </summary>
        public static List<FamilyInstance> GetGroupElements(SpatialElement spatialElement, string groupID)
        {
            List<FamilyInstance> groupElements = new List<FamilyInstance>();
            Schema schema = GroupingSchema.GetSchema();
            if (schema == null)
            {
                return groupElements;
            }

            if (spatialElement != null)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);

                if (bb != null)
                {
                    Outline fecBoundsOutline = new Outline(
                        new XYZ(bb.Min.X, bb.Min.Y, bb.Min.Z - 1),
                        new XYZ(bb.Max.X, bb.Max.Y, bb.Max.Z + 1));

                    BoundingBoxIntersectsFilter
                        filter =
                        new BoundingBoxIntersectsFilter(fecBoundsOutline);

                    List<Document> allDocs = DocumentManager.GetAllDocuments(spatialElement.Document);

                    foreach (Document doc in allDocs)
                    {
                        FilteredElementCollector fec = new FilteredElementCollector(doc);
                        var fieldIterator =
                            fec.WherePasses(filter)
                                .WhereElementIsNotElementType()
                                .WhereElementIsViewIndependent().ToElements();

                        foreach (Element element in fieldIterator)
                        {
                            if (element != null)
                            {
                                Entity entity = element.GetEntity(schema);
                                if (entity.IsValid())
                                {
                                    string val2 = entity.Get<string>(schema.GetField("GroupName"));
                                    if (val2 == groupID)
                                    {
                                        groupElements.Add((FamilyInstance)element);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return groupElements;
        }

        /// <summary>
        /// Gathers the members of fi's group among elements of the given categories around its
        /// space. The key and schema come from GroupName first and from the virtual-grid GroupID
        /// otherwise.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsFromExtensibleStorageUsingSpace(FamilyInstance fi,
            List<ElementFilter> categoryFilter)
        {
            List<FamilyInstance> groupElements = new List<FamilyInstance>();

            Schema schema = null;
            // This initial key is used only if one of the lookups below replaces it. When both
            // lookups fail, schema stays null and the method returns an empty list before any
            // search.
            string uniqueGroupID = "*/*--//-*--**/754921";

            string group = GetGroup(fi);
            if (group != invalidGroup)
            {
                uniqueGroupID = GetGroup(fi);
                schema = MySchema.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
            }
            else
            {
                string groupID = GetGroupID(fi);
                if (groupID != "--INVALID--")
                {
                    uniqueGroupID = GetGroupID(fi);
                    schema = VGridSchema.GetSchema();
                }
            }


            if (schema == null)
            {
                return groupElements;
            }

            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(fi, false);
            if (spatialElement != null)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);

                if (bb != null)
                {
                    // Unlike the other space searches, the box here is extended only upward by one
                    // unit, and its bottom stays at the space's minimum.
                    Outline fecBoundsOutline = new Outline(bb.Min,
                        new XYZ(bb.Max.X, bb.Max.Y, bb.Max.Z + 1));

                    BoundingBoxIntersectsFilter
                        filter =
                        new BoundingBoxIntersectsFilter(fecBoundsOutline);

                    List<Document> allDocs = DocumentManager.GetAllDocuments(fi.Document);

                    foreach (Document doc in allDocs)
                    {
                        // An element must match at least one of the given category filters and
                        // must also intersect the box.
                        LogicalOrFilter orFilter = new LogicalOrFilter(categoryFilter);
                        LogicalAndFilter andFilter = new LogicalAndFilter(orFilter, filter);
                        FilteredElementCollector fec = new FilteredElementCollector(doc);
                        var fieldIterator =
                            fec.WherePasses(andFilter)
                                .WhereElementIsNotElementType()
                                .WhereElementIsViewIndependent().ToElements();

                        foreach (Element element in fieldIterator)
                        {
                            if (element != null)
                            {
                                Entity entity = element.GetEntity(schema);
                                if (entity.IsValid())
                                {
                                    // A match on GroupName counts; failing that, a match on
                                    // GroupID counts. The GroupID read is wrapped so that a
                                    // failure just skips the element.
                                    string val2 = entity.Get<string>(schema.GetField("GroupName"));
                                    if (val2 == uniqueGroupID)
                                    {
                                        groupElements.Add((FamilyInstance)element);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            val2 = entity.Get<string>(schema.GetField("GroupID"));
                                            if (val2 == uniqueGroupID)
                                            {
                                                groupElements.Add((FamilyInstance)element);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            return groupElements;
        }

        /// <summary>
        /// Buckets instances by their virtual-grid GroupID, and instances without one all land
        /// under the marker key. A key is created before the filter runs, so a group whose members
        /// are all rejected still appears with an empty list. Null instances are skipped, and a
        /// missing schema gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, List<FamilyInstance>> SortToGroups(List<FamilyInstance> groupElements, ISelectionFilter additionalFilter = null)
        {
            Dictionary<string, List<FamilyInstance>> spaceList = new Dictionary<string, List<FamilyInstance>>();
            Schema schema = VGridSchema.GetSchema();
            if (schema == null)
            {
                return spaceList;
            }
            if (groupElements.Count > 0)
            {
                foreach (FamilyInstance element in groupElements)
                {
                    if (element != null)
                    {
                        string groupID = GetGroupID(element);
                        if (spaceList.ContainsKey(groupID) == false)
                        {
                            List<FamilyInstance> val2 = new List<FamilyInstance>();
                            spaceList.Add(groupID, val2);
                        }

                        if (additionalFilter != null)
                        {
                            if (additionalFilter.AllowElement(element))
                            {
                                spaceList[groupID].Add(element);
                            }
                        }
                        else
                        {
                            spaceList[groupID].Add(element);
                        }
                    }
                }
            }
            return spaceList;
        }

        /// <summary>
        /// Virtual-grid counterpart of GetGroupElements that matches the GroupID field instead of
        /// GroupName, over the same padded box and the same set of documents.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsVG(SpatialElement spatialElement, string groupID)
        {
            List<FamilyInstance> groupElements = new List<FamilyInstance>();
            Schema schema = VGridSchema.GetSchema();
            if (schema == null)
            {
                return groupElements;
            }

            if (spatialElement != null)
            {
                BoundingBoxXYZ bb = spatialElement.get_BoundingBox(null);

                if (bb != null)
                {
                    Outline fecBoundsOutline = new Outline(
                        new XYZ(bb.Min.X, bb.Min.Y, bb.Min.Z - 1),
                        new XYZ(bb.Max.X, bb.Max.Y, bb.Max.Z + 1));

                    BoundingBoxIntersectsFilter
                        filter =
                        new BoundingBoxIntersectsFilter(fecBoundsOutline);

                    // Sets a 0.1 tolerance on the intersection test, on top of the one-unit
                    // vertical padding of the outline.
                    filter.Tolerance = 0.1;

                    List<Document> allDocs = DocumentManager.GetAllDocuments(spatialElement.Document);

                    foreach (Document doc in allDocs)
                    {
                        FilteredElementCollector fec = new FilteredElementCollector(doc);
                        var fieldIterator =
                            fec.WherePasses(filter)
                                .WhereElementIsNotElementType()
                                .WhereElementIsViewIndependent().ToElements();

                        foreach (Element element in fieldIterator)
                        {
                            if (element != null)
                            {
                                Entity entity = element.GetEntity(schema);
                                if (entity.IsValid())
                                {
                                    string val2 = entity.Get<string>(schema.GetField("GroupID"));
                                    if (val2 == groupID)
                                    {
                                        groupElements.Add((FamilyInstance)element);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return groupElements;
        }

        /// <summary>
        /// Extension method that writes the virtual-grid tags onto each element: the shared group
        /// name, the element's own 1-based indices, the grid info serialised to XML once per
        /// element, the space, the binding and the extended info.
        /// </summary>
        public static void MakeGroupSubcomponents(this List<InsertedElement> insertedElements, string groupName,
          VirtualGridInfo gridInfo, SpatialElement spatialElement, GroupToGroupBinding binding,
          LockedGroupExtendInfo extendInfo)
        {
            foreach (InsertedElement element in insertedElements)
            {
                VGridSchema.SetSchemaFieldsSubComponents(element.Fi, groupName,
                    element.XIndex, element.YIndex, Serializer.SerializeXml(gridInfo),
                    spatialElement, binding, extendInfo);
            }
        }

        /// <param name="groupName">if ="" then GUID CREATED</param>
        public static void MakeGroupXY(List<InsertedElement> duplicatedElements,
            SpatialElement spatialElement, string xParameterName,
            GroupToGroupBinding binding, string groupName = "", IVirtualGridManager vgManager = null)
        {
            // An empty or whitespace name is replaced by one new GUID string, so all elements in
            // this call share that fresh name.
            if (string.IsNullOrWhiteSpace(groupName))
            {
                groupName = Guid.NewGuid().ToString();
            }
            // Each element gets the shared name plus its own indices, the binding, the space, the
            // parameter name and the optional grid manager.
            foreach (InsertedElement element in duplicatedElements)
            {
                GroupingSchema.SetSchemaFieldsXY(element.Fi, xParameterName,
                    element.XIndex, element.YIndex, binding, spatialElement, groupName, vgManager);
            }
        }


        #endregion GroupID
    }
}
