/*
 * Static helpers for a Revit add-in that place, edit, select and refresh groups of family
 * instances laid out on a computed grid inside a room or space. The two insert methods follow the
 * same path. The user picks an element in a space and a wall, then a family type. A VirtualGrid
 * and a VirtualGridInfo are filled in and turned into a coordinate array, and
 * DiffuserInsertManager places an instance at the coordinates. The new instances are tagged with a
 * fresh GUID group id and recorded in GroupProjectInfoPersistence. A VirtualGridManager then opens
 * the parameters form. The manage and bulk-update methods run existing members through
 * UpdateRefreshBeforModifying first, and LoadUnloadedFamilies reads the static origin names that
 * SetPrefix fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas;

using Ac.Gui.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;

using Button = System.Windows.Forms.Button;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.HiddenGroup
{
    public static class InsertMehods
    {
        /// <summary>
        /// Shared by every caller of this static class and null until SetPrefix runs, so
        /// LoadUnloadedFamilies needs SetPrefix to have been called for the active document first.
        /// </summary>
        public static string OriginFamilyName = null, OriginFileName = null;

        /// <summary>
        /// Chooses the name prefix from the document's display unit system: METRIC gives
        /// "M_Planning_Origin" and "M_Planning_Origin.rfa", IMPERIAL gives "I_Planning_Origin" and
        /// "I_Planning_Origin.rfa". Any other value leaves the prefix empty, giving
        /// "Planning_Origin".
        /// </summary>
        public static void SetPrefix(Document doc)
        {
            string prefix = "";
            switch (doc.DisplayUnitSystem)
            {
                case DisplayUnit.METRIC:
                    prefix = "M_";
                    break;
                case DisplayUnit.IMPERIAL:
                    prefix = "I_";
                    break;
            }

            OriginFamilyName = prefix + "Planning_Origin";
            OriginFileName = prefix + "Planning_Origin.rfa";
        }

        /// <summary>
        /// Loads the origin family from the library unless the document already holds a usable
        /// copy. A usable copy has the origin name, a FAMILY_LOADED_VERSION of 0, and passes
        /// IsValidOriginFamily. Any exception is written to the debug log and not rethrown, so the
        /// caller gets no signal of failure.
        /// </summary>
        public static void LoadUnloadedFamilies(ExternalCommandData commandData, string libraryPath)
        {
            try
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;

                FilteredElementCollector fec1 = new FilteredElementCollector(doc);
                List<Element> fams = fec1.OfClass(typeof(Family)).ToList();

                bool originFamilyFound = false;
                foreach (Element fam in fams)
                {
                    if (fam != null)
                    {
                        if (fam.Name == InsertMehods.OriginFamilyName)
                        {
                            // A family whose parameter cannot be read gets the default -1, so it
                            // fails the version test and is not counted as found.
                            int familyVer = fam.GetParameterValueAsInteger(Autodesk.Revit.DB.BuiltInParameter.FAMILY_LOADED_VERSION, -1);

                            if (familyVer == 0)
                            {
                                // The type check comes before the cast, so a non-Family element
                                // never reaches IsValidOriginFamily. The cheaper name and version
                                // tests come first because IsValidOriginFamily opens a family
                                // document.
                                if (fam is Family && IsValidOriginFamily(fam as Family))
                                    originFamilyFound = true;
                            }
                        }
                    }
                }

                string libPath = LibraryUtilities.GetLibraryPath(doc, libraryPath);

                bool blnSinglePrecision = false;
                FamilyLoaderUtilities.LoadFamilyResult loadStatus = FamilyLoaderUtilities.LoadFamilyResult.Unknown;
                if (!originFamilyFound)
                {
                    // The file path is built by plain concatenation, so libPath must already end
                    // with a directory separator. The call overwrites an existing family of the
                    // same name.
                    FamilyLoaderUtilities.LoadFamilyOverwriteExisting(commandData.Application, libPath + OriginFileName, blnSinglePrecision, ref loadStatus);
                }

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(e);
            }

        }

        /// <summary>
        /// Returns Failed when the picked element has no spatial element or that element has no
        /// boundary. Returns the parameters form's result when placement succeeds. Otherwise it
        /// returns Succeeded, which covers no pick, a cancelled wall or type pick, and placing
        /// nothing.
        /// </summary>
        public static Result InsertHiddenGroup(ExternalCommandData commandData, string libraryPath, string formCaption = "")
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;

            // Refreshes the shared origin names for this document's unit system before anything
            // else runs.
            SetPrefix(doc);

            SpatialElement se = null;
            Element selEl = SelectionUtils.GetElementInSpace(commandData.Application.ActiveUIDocument);

            // The space and boundary checks run only for a non-null pick; a null pick skips both
            // blocks and ends in Succeeded.
            if (selEl != null)
            {
                se = selEl.GetSpatialElement(false);
                if (se == null)
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), System.Windows.Forms.MessageBoxIcon.Information);
                    return Autodesk.Revit.UI.Result.Failed;
                }
                else
                {
                    if (!SpatialElementUtilities.SpatialElementHasBounds(se))
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGNoSpaceBoundary"), System.Windows.Forms.MessageBoxIcon.Information);
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                }
            }

            if (selEl != null)
            {
                // Asks the user to click a wall. A null result, from a cancel or a non-wall
                // element, falls back to picking a wall by point at the Z of the space's location
                // point.
                Wall wall = SelectionUtils.PromptUserToSelectInModel(commandData, Autodesk.Revit.UI.Selection.ObjectType.Element, new Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall"), true) as Wall;

                if (wall == null)
                {
                    wall = VGSelectionUtilities.PickWallByPoint(commandData.Application.ActiveUIDocument, se.GetLocationPointPoint().Z);
                }

                if (wall != null)
                {
                    // Clears the current selection so the type prompt and placement do not work on
                    // earlier selected elements.
                    commandData.Application.ActiveUIDocument.Selection.Elements.Clear();

                    List<Int32> catIds = new List<int>();
                    HashSet<ElementId> types = new HashSet<ElementId>();
                    // Fills types with candidate type ids; null is passed for the category set.
                    // The set is then narrowed by FilterOutByFamilyHostingBehaviour with its
                    // default behaviours before the user chooses.
                    PelreLia.Revit.BID.ExtentionsLC.Forms.CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref types, null, catIds);

                    FamilySymbol fs = SelectionUtils.PromptToSelectFamilySymbol(commandData, "Select Family Type", SelectionUtils.FilterOutByFamilyHostingBehaviour(types, doc));

                    if (fs != null)
                    {
                        // The grid state is filled in a fixed order: bounding rectangle into
                        // vgInfo, vgInfo back into the grid, then the elevation from
                        // vgInfo.Origin. Coordinates are taken only after these steps.
                        VirtualGrid.VirtualGrid vg = new  PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.VirtualGrid(doc, se, wall, fs);

                        VirtualGridInfo vgInfo = new VirtualGridInfo(wall, false);

                        vg.CalculateBoundingRectangle(doc, vgInfo);
                        vg.SetInfo(vgInfo);

                        vg.RecalculateDiffuserElevation(vgInfo.Origin);
                        // Copies the grid's elevation into vgInfo so the info stored with the
                        // group matches the value used for placement.
                        vgInfo.Diffuser_Elevation = vg.Diffuser_Elevation;

                        XYZ[,] coords = vg.CalculateCoordinates(true);

                        DiffuserInsertManager vgr = new DiffuserInsertManager();

                        // The target level is looked up at the space level's elevation plus the
                        // diffuser elevation; for example, a level at 10 and a diffuser elevation
                        // of 9 search at 19. If the space has no level, new_level stays null and
                        // is passed as such.
                        Level new_level = null;
                        Level sp_level = se.GetLevel();

                        if (sp_level != null)
                        {
                            new_level = LevelUtil.GetLevelByElevation(sp_level.Elevation + vg.Diffuser_Elevation, true, doc, false);
                        }

                        // An empty result means no instance could be placed and selects the
                        // hosting-behaviour messages below.
                        List<InsertedElement> newlyCreated = SpecialGrid.PlaceOnCoords(vgr, doc, coords, fs, se, new_level);

                        if (newlyCreated.Count > 0)
                        {
                            // All members of this batch share one new GUID string, which
                            // MakeGroupSubcomponents writes into them together with vgInfo and the
                            // space.
                            Guid gd = Guid.NewGuid();

                            string group_id = gd.ToString();

                            newlyCreated.MakeGroupSubcomponents(group_id, vgInfo, se, null, new LockedGroupExtendInfo());

                            // Records the group id and its member ids in the project-level store
                            // and writes it out with Serialize. UpdateAllVirtualGroups later reads
                            // the same store through GetAllGroups.
                            GroupProjectInfoPersistence gp = GroupProjectInfoPersistence.Init(doc, true);

                            gp.SetGroupIds(group_id, InsertedElement.ToElementIds(newlyCreated));

                            gp.Serialize(false);

                            if (newlyCreated[0].Fi != null)
                            {
                                // The manager is built around the first placed instance. A failure
                                // to recompute its elevation is ignored so the form still opens.
                                VirtualGridManager vgm = new VirtualGridManager(newlyCreated[0].Fi, vgr, se, true);

                            if (vgm.GridInfo != null)
                                {

                                    try
                                    {
                                        vgm.RecalculateDiffuserElevation(newlyCreated[0].Fi.GetLocationPointPoint());

                                    }
                                    catch
                                    {

                                    }


                                    return vgm.ShowChangeParametersForm();
                                }
                            }
                        }
                        else
                        {
                            // Picks a warning from the type's hosting behaviour. Wall-hosted types
                            // get a fixed English text, and behaviours not listed show no message;
                            // every path then falls through to Succeeded.
                            FamilyHostingBehavior hostingBehavior = fs.GetFamilyHostingBehavior();

                            switch (hostingBehavior)
                            {
                                case FamilyHostingBehavior.None:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), System.Windows.Forms.MessageBoxIcon.Warning);

                                    break;
                                case FamilyHostingBehavior.Wall:
                                    MessageBoxUtilities.ShowMessage1("Can't insert wall based elements with this tool.", System.Windows.Forms.MessageBoxIcon.Warning);

                                    break;
                                case FamilyHostingBehavior.Floor:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoFloorFound"), System.Windows.Forms.MessageBoxIcon.Warning);

                                    break;
                                case FamilyHostingBehavior.Ceiling:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoCeilingFound"), System.Windows.Forms.MessageBoxIcon.Warning);

                                    break;
                                case FamilyHostingBehavior.Roof:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoRoofFound"), System.Windows.Forms.MessageBoxIcon.Warning);

                                    break;
                                case FamilyHostingBehavior.Face:
                                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), System.Windows.Forms.MessageBoxIcon.Warning);

                                    break;
                            }
                        }

                    }
                }
            }


            return Autodesk.Revit.UI.Result.Succeeded;
        }


        /// <summary>
        /// Opens the parameters form for an existing group member taken from the selection or a
        /// prompt. Returns Failed when there is no member, the category cannot be read, no spatial
        /// element is found, or the space has no boundary. Returns Succeeded without a form when
        /// the manager has no GridInfo.
        /// </summary>
        public static Result ManageHiddenGroup(ExternalCommandData commandData, string formCaption = "")
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;

            FamilyInstance fi = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(doc, new HiddenGroupElementSelectionFilter());

            if (fi == null)
            {
                return Autodesk.Revit.UI.Result.Failed;
            }

            // The refresh may return a different instance than it was given, so every later step
            // uses the returned value.
            fi = UpdateRefreshBeforModifying(commandData.Application.ActiveUIDocument.Document, fi);

            // Regenerates the document so that the refreshed element's location and space are
            // current before they are read.
            DocumentManager.RegenerateWithRefreshActiveView(commandData.Application.ActiveUIDocument.Document);

            // Reading the category id works as a probe: if it throws, for example on a null
            // Category, the command ends with Failed.
            try
            {
                int catId = fi.Category.Id.IntegerValue;
            }
            catch
            {
                return Autodesk.Revit.UI.Result.Failed;
            }

            SpatialElement spEl = fi.GetSpatialElement(false);

            if (spEl != null)
            {
                if (!SpatialElementUtilities.SpatialElementHasBounds(spEl))
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGmodifyNoBoundry"), System.Windows.Forms.MessageBoxIcon.Information);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                DiffuserInsertManager adv = new DiffuserInsertManager();

                VirtualGridManager vgm = new VirtualGridManager(fi, adv, spEl, true);

                if (vgm.GridInfo != null)
                {
                    try
                    {
                        vgm.RecalculateDiffuserElevation(fi.GetLocationPointPoint());
                    }
                    catch { }

                    // Unlike the insert paths, this passes the caller's caption through to the
                    // form.
                    return vgm.ShowChangeParametersForm(formCaption);
                }

            }
            else
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Failed;
            }


            return Autodesk.Revit.UI.Result.Succeeded;
        }


        /// <summary>
        /// Builds a VirtualGridManager, initialises it from fi, and returns whatever
        /// RefreshVGridIfSpaceChanged hands back. A null fi is returned untouched. Any exception is
        /// swallowed and the last value held in fi is returned.
        /// </summary>
        public static FamilyInstance UpdateRefreshBeforModifying(Document doc, FamilyInstance fi, bool checkBinding = true)
        {

            try
            {
                if (fi != null)
                {
                    VirtualGridManager vgm = new VirtualGridManager(false);
                    vgm.InintAndUpdateRefreshBeforeModifying(doc, fi);

                    fi = vgm.RefreshVGridIfSpaceChanged(doc, vgm, checkBinding);
                }
            }
            catch
            {

            }


            return fi;
        }


        /// <summary>
        /// Reads the "SpaceInfo" string from fi's entity in the VGridSchema storage. Returns "" for
        /// a null fi, a missing schema, an invalid entity or any exception.
        /// </summary>
        public static string GetOriginalSpaceUID(FamilyInstance fi)
        {
            string ret = "";
            try
            {
                if (fi != null)
                {
                    var schema = VGridSchema.GetSchema();
                    if (schema != null)
                    {
                        var entity = fi.GetEntity(schema);
                        if (entity != null && entity.IsValid())
                        {
                            ret = entity.Get<string>("SpaceInfo");
                        }
                    }
                }
            }
            catch
            {

            }

            return ret;
        }

        /// <summary>
        /// Same lookup as GetOriginalSpaceUID, but against the GroupingSchema storage.
        /// </summary>
        public static string GetOriginalSpaceUID2(FamilyInstance fi)
        {
            string ret = "";
            try
            {
                if (fi != null)
                {
                    var schema = GroupingSchema.GetSchema();
                    if (schema != null)
                    {
                        var entity = fi.GetEntity(schema);
                        if (entity != null && entity.IsValid())
                        {
                            ret = entity.Get<string>("SpaceInfo");
                        }
                    }
                }
            }
            catch
            {

            }

            return ret;
        }

        /// <summary>
        /// Resolves each integer id and keeps the elements that pass
        /// HiddenGroupElementSelectionFilter and are FamilyInstances. Results keep the order of
        /// groupIds, and a repeated id yields a repeated entry. If an exception stops the loop, the
        /// instances gathered so far are still returned.
        /// </summary>
        public static List<FamilyInstance> GetGroupElements(Document _doc, List<Int32> groupIds)
        {
            List<FamilyInstance> fis = new List<FamilyInstance>();

            try
            {
                if (_doc != null && groupIds != null && groupIds.Count > 0)
                {
                    ISelectionFilter hmgsf = new HiddenGroupElementSelectionFilter();

                    foreach (int id in groupIds)
                    {
                        Element fi = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(_doc, id);

                        if (hmgsf.AllowElement(fi))
                        {
                            FamilyInstance el = fi as FamilyInstance;
                            if (el != null)
                            {
                                fis.Add(el);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return fis;
        }

        /// <summary>
        /// Selects every member of the picked element's own group within that element's space,
        /// limited to the picked element's category. Returns Succeeded without changing the
        /// selection when nothing is picked, and Failed when no space resolves.
        /// </summary>
        public static Result SelectHddenGroupElementsInSpatialElementsSameGroup(ExternalCommandData commandData)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            ISelectionFilter hmgsf = new HiddenGroupElementSelectionFilter();

            FamilyInstance fi = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPrompt(doc, hmgsf);

            List<FamilyInstance> hms = new List<FamilyInstance>();

            if (fi != null)
            {
                hms.Add(fi);
            }

            if (hms.Count > 0)
            {

                List<FamilyInstance> family_instances = new List<FamilyInstance>();

                // Maps each instance to its spatial element, drops those without one, and keeps
                // distinct UniqueIds. With the single item here this yields at most one id.
                var uids =
                   (from item in hms
                    select new
                    {
                        item,
                        roomEl = item.GetSpatialElement(false)
                    } into a
                    where
                        a.roomEl != null
                    select new
                    {
                        a,
                        uid = a.roomEl.UniqueId
                    }).Select(a => a.uid).Distinct();

                List<SpatialElement> rooms = new List<SpatialElement>();

                foreach (string uid in uids)
                {
                    // Looks each space up again by UniqueId; ids that no longer resolve to a
                    // SpatialElement are skipped.
                    SpatialElement ro = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(doc, uid) as SpatialElement;
                    if (ro != null)
                    {
                        rooms.Add(ro);
                    }
                }

                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();

                if (rooms.Count > 0)
                {
                    // Group uids restrict the search to the groups that the picked instance
                    // belongs to.
                    List<string> group_uids = RvtGroup.GetUniqueGroupsFromElements(hms);

                    List<int> cats_ids = new List<int>();
                    // hms holds exactly one item here, so its category is the only one searched.
                    cats_ids.Add(hms[0].Category.Id.IntegerValue);

                    List<FamilyInstance> hidgroups = new List<FamilyInstance>();

                    hidgroups = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements(rooms, group_uids, cats_ids, hmgsf);

                    SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, hidgroups, true);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
        
            return Autodesk.Revit.UI.Result.Succeeded;

        }

        /// <summary>
        /// Multi-pick variant that selects group members in every space touched by the picked
        /// instances. It uses FamilyInstanceFilter for picking, passes null instead of a group
        /// list, and searches all categories of the picked instances.
        /// </summary>
        public static Result SelectHddenGroupElementsInSpatialElements(ExternalCommandData commandData)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            ISelectionFilter hmgsf = new Common.SelectionFilter.FamilyInstanceFilter();

            List<FamilyInstance> hms = HiddenGroupUtilities.GetHiddenGroupElementFromSelectionOrPromptMulti(doc, hmgsf);
            

            if (hms.Count > 0)
            {

                List<FamilyInstance> family_instances = new List<FamilyInstance>();

                var uids =
                   (from item in hms
                    select new
                    {
                        item,
                        roomEl = item.GetSpatialElement(false)
                    } into a
                    where
                        a.roomEl != null
                    select new
                    {
                        a,
                        uid = a.roomEl.UniqueId
                    }).Select(a => a.uid).Distinct();

                List<SpatialElement> rooms = new List<SpatialElement>();

                foreach (string uid in uids)
                {
                    SpatialElement ro = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(doc, uid) as SpatialElement;
                    if (ro != null)
                    {
                        rooms.Add(ro);
                    }
                }

                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();

                if (rooms.Count > 0)
                {
                    List<string> group_uids = null;

                    // Distinct category ids of the picked instances; for example, two instances of
                    // one category and one of another give two ids.
                    var cats_ids =
                       (from item in hms
                        where
                            item != null
                        let catId = item.Category.Id.IntegerValue
                        select catId).Distinct().ToList();

                    var hidgroups = VirtualGridSubcomponent.GetAllVGSubcomponentsInSpatialElements(rooms, group_uids, cats_ids, hmgsf);

                    SelectionUtils.SelectElements(commandData.Application.ActiveUIDocument, hidgroups, true);
                }
                else
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }



            }

            return Autodesk.Revit.UI.Result.Succeeded;

        }

        /// <summary>
        /// Wall-based counterpart of InsertHiddenGroup. The clicked point picks the wall end, and
        /// types are filtered to Wall, Face and None hosting. Placement is hosted on the wall, and
        /// a reference plane is made when the wall comes from another document. Returns Failed when
        /// nothing is placed. Exceptions anywhere are swallowed and end in Succeeded.
        /// </summary>
        public static Result InsertVirtualGroupOnWall(ExternalCommandData commandData, string formCaption)
        {
            try
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;

                SpatialElement se = null;
                Element selEl = SelectionUtils.GetElementInSpace(commandData.Application.ActiveUIDocument);

                if (selEl != null)
                {
                    se = selEl.GetSpatialElement(false);
                    if (se == null)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoSpaceFound"), System.Windows.Forms.MessageBoxIcon.Information);
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                    else
                    {
                        if (!SpatialElementUtilities.SpatialElementHasBounds(se))
                        {
                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageVGNoSpaceBoundary"), System.Windows.Forms.MessageBoxIcon.Information);
                            return Autodesk.Revit.UI.Result.Failed;
                        }
                    }
                }

                if (selEl != null)
                {
                    XYZ selectionPoint = null;

                    // This overload also returns the clicked point, which later decides the wall
                    // end.
                    Wall wall = SelectionUtils.PromptUserToSelectInModel(commandData, Autodesk.Revit.UI.Selection.ObjectType.Element, new Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall"), out selectionPoint, true) as Wall;

                    if (wall == null)
                    {
                        // The fallback pick also supplies a point, so selectionPoint is set on
                        // either path that yields a wall.
                        wall = VGSelectionUtilities.PickWallByPoint(commandData.Application.ActiveUIDocument, MyGeometry.GetLocationPointPoint(se).Z, out selectionPoint);
                    }

                    if (wall != null)
                    {
                        commandData.Application.ActiveUIDocument.Selection.Elements.Clear();

                        List<Int32> catIds = new List<int>();
                        HashSet<ElementId> types = new HashSet<ElementId>();
                        HashSet<BuiltInCategory> bics = new HashSet<BuiltInCategory>();
                        PelreLia.Revit.BID.ExtentionsLC.Forms.CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref types, bics, catIds);

                        FamilySymbol fs = SelectionUtils.PromptToSelectFamilySymbol(commandData, formCaption, SelectionUtils.FilterOutByFamilyHostingBehaviour(types, doc, new List<FamilyHostingBehavior>() { FamilyHostingBehavior.Wall, FamilyHostingBehavior.Face, FamilyHostingBehavior.None }));
                        if (fs != null)
                        {
                            VirtualGrid.VirtualGrid vg = new  PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.VirtualGrid(doc, se, wall, fs);
                            vg.wallEnd = WallEndType.Start;
                            vg.WallBased = true;

                            // Maps the clicked point to a WallEndType; the same value is copied
                            // into vgInfo so the stored info matches the grid.
                            vg.wallEnd = wall.GetWallEndFromClickedPoint(selectionPoint);

                            // Passes true here, where InsertHiddenGroup passes false.
                            VirtualGridInfo vgInfo = new VirtualGridInfo(wall, true);

                            vgInfo.WallEnd = vg.wallEnd;

                            // Uses the wall-specific rectangle calculation; the remaining steps
                            // follow the same order as InsertHiddenGroup.
                            vg.CalculateBoundingRectangleWall(doc, vgInfo);
                            vg.SetInfo(vgInfo);
                            vg.RecalculateDiffuserElevation(vgInfo.Origin);
                            vgInfo.Diffuser_Elevation = vg.Diffuser_Elevation;

                            XYZ[,] coords = vg.CalculateCoordinates(true);

                            // The insert manager is told to host on the wall and given the vector
                            // from the wall towards the space.
                            DiffuserInsertManager vgr = new DiffuserInsertManager();
                            vgr.WallBased = true;
                            vgr.Host = wall;

                            vgr.VectorToSpace = vg.GetVectorFromWallToSpatialElement();

                            FamilyHostingBehavior fhb = fs.GetFamilyHostingBehavior();

                            // A PathName that differs from the active document's means the wall
                            // lives in another document. Hosted types then need a local reference
                            // plane; types with hosting None skip it.
                            if (doc.PathName != wall.Document.PathName && fhb != FamilyHostingBehavior.None)
                            {
                                // The plane is built from the points origin + xVec * Length and
                                // origin. For example, origin (0,0,0), xVec (1,0,0) and Length 10
                                // give (10,0,0) and (0,0,0).
                                ReferencePlane refPlane = ReferencePlaneUtilities.CreateReferencePlane(doc, vg.origin + vg.xVec * vg.Length, vg.origin);
                                if (refPlane != null)
                                {
                                    // Colons in the family-and-type name become spaces, and the
                                    // plane's own id is appended, so planes made for the same wall
                                    // type still get distinct names.
                                    refPlane.Name = "Linked Wall " + wall.GetFamilyAndTypeName().Replace(":", " ") + " " + refPlane.Id.IntegerValue;

                                    vgr.RPlane = refPlane;
                                    // The id is handed to SetGroupIds below.
                                    // UpdateAllVirtualGroups deletes this plane once none of the
                                    // group's members remain.
                                    vgInfo.ReferencePlaneId = refPlane.Id.IntegerValue;
                                }
                            }

                            try
                            {
                                Level new_level = null;
                                Level sp_level = se.GetLevel();

                                if (sp_level != null)
                                {
                                    new_level = LevelUtil.GetLevelByElevation(sp_level.Elevation + vg.Diffuser_Elevation, true, doc, false);
                                }

                                List<InsertedElement> newlyCreated = SpecialGrid.PlaceOnCoords(vgr, doc, coords, fs, se, new_level);


                                if (newlyCreated.Count > 0)
                                {
                                    // The elevation is recomputed from the first placed instance's
                                    // actual location and copied into vgInfo before grouping, so
                                    // the stored value reflects where placement really landed.
                                    vg.RecalculateDiffuserElevation(newlyCreated[0].Fi.GetLocationPointPoint());
                                    vgInfo.Diffuser_Elevation = vg.Diffuser_Elevation;

                                    Guid gd = Guid.NewGuid();

                                    string group_id = gd.ToString();

                                    newlyCreated.MakeGroupSubcomponents(group_id, vgInfo, se, null, new LockedGroupExtendInfo());

                                    GroupProjectInfoPersistence gp = GroupProjectInfoPersistence.Init(doc, true);

                                    // This overload also stores the reference plane id; it stays
                                    // at whatever VirtualGridInfo holds when no plane was created.
                                    gp.SetGroupIds(group_id, InsertedElement.ToElementIds(newlyCreated), vgInfo.ReferencePlaneId);

                                    gp.Serialize(false);

                                    if (newlyCreated[0].Fi != null)
                                    {
                                        VirtualGridManager vgm = new VirtualGridManager(newlyCreated[0].Fi, vgr, se, true);

                                        if (vgm.GridInfo != null)
                                        {

                                            try
                                            {
                                                vgm.RecalculateDiffuserElevation(newlyCreated[0].Fi.GetLocationPointPoint());

                                            }
                                            catch
                                            {

                                            }


                                            return vgm.ShowChangeParametersForm();
                                        }
                                    }
                                }
                                else
                                {

                                    // Chooses a warning from the hosting behaviour. Behaviours
                                    // without a case show nothing, and the method returns Failed
                                    // in every case.
                                    FamilyHostingBehavior hostingBehavior = fs.GetFamilyHostingBehavior();

                                    switch (hostingBehavior)
                                    {
                                        case FamilyHostingBehavior.None:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), System.Windows.Forms.MessageBoxIcon.Warning);

                                            break;
                                        case FamilyHostingBehavior.Floor:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoFloorFound"), System.Windows.Forms.MessageBoxIcon.Warning);

                                            break;
                                        case FamilyHostingBehavior.Ceiling:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoCeilingFound"), System.Windows.Forms.MessageBoxIcon.Warning);

                                            break;
                                        case FamilyHostingBehavior.Roof:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoRoofFound"), System.Windows.Forms.MessageBoxIcon.Warning);

                                            break;
                                        case FamilyHostingBehavior.Face:
                                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoElementsInserted"), System.Windows.Forms.MessageBoxIcon.Warning);

                                            break;
                                    }

                                    return Autodesk.Revit.UI.Result.Failed;
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Walks every group in the project store, showing progress per group. Each group's first
        /// existing member that passes the filter is refreshed. If no member of a group qualifies,
        /// the group's recorded reference plane is deleted. Returns Succeeded in every case, since
        /// all exceptions are swallowed.
        /// </summary>
        public static Result UpdateAllVirtualGroups(ExternalCommandData commandData, string progressMessage)
        {
            try
            {
                if (commandData != null)
                {
                    Document doc = commandData.Application.ActiveUIDocument.Document;
                    
                    GroupProjectInfoPersistence info = GroupProjectInfoPersistence.Init(doc, true);

                    // Each entry's Value pairs the group's integer member ids (Item1) with its
                    // reference plane id (Item2).
                    var allGroups = info.GetAllGroups();

                    HiddenGroupElementSelectionFilter hmgsf = new HiddenGroupElementSelectionFilter();
                    if (allGroups!=null && allGroups.Count > 0)
                    {

                        Progress.Show(progressMessage, true);
                        Progress.SetStatus("Updating Virtual Groups..");
                        Progress.ProgressInit(allGroups.Count);

                        foreach (var g in allGroups)
                        {
                            try
                            {
                                // Counts members that were missing or rejected by the filter. For
                                // a three-member group whose first two are gone and whose third
                                // refreshes, the loop breaks at 2, so the plane is kept. If all
                                // three are gone the count reaches 3 and the plane is deleted.
                                int notAllowedCount = 0;
                                foreach (int memberId in g.Value.Item1)
                                {
                                    Element first_memeber = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(doc, memberId);
                                    if (first_memeber != null && hmgsf.AllowElement(first_memeber))
                                    {
                                        try
                                        {
                                            UpdateRefreshBeforModifying(commandData.Application.ActiveUIDocument.Document, first_memeber as FamilyInstance);

                                            // One refresh per group is enough, so the loop stops
                                            // at the first member that qualifies.
                                            break;
                                        }
                                        catch
                                        {
                                            // continue skips the increment below, so a member
                                            // whose refresh throws is not counted as missing.
                                            continue;
                                        }
                                    }
                                    notAllowedCount++;
                                }

                                if (notAllowedCount == g.Value.Item1.Count)
                                {
                                    // An Item2 equal to the invalid id's integer value means no
                                    // plane was recorded for this group.
                                    if (g.Value.Item2  != ElementId.InvalidElementId.IntegerValue)
                                    {
                                        try
                                        {
                                            var refplane = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(doc, g.Value.Item2);
                                            // Deletes the element only if that id currently
                                            // resolves to a ReferencePlane.
                                            if (refplane is ReferencePlane)
                                            {
                                                PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.DeleteElement(refplane);
                                            }



                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }
                            catch
                            {

                            }

                            // Advances once per group, even after the group's processing threw, so
                            // the bar finishes at allGroups.Count.
                            Progress.ProgressNext();
                        }

                        Progress.Hide();
                    }
                    else
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoVirtualGroupsInProject"), MessageBoxIcon.Information);
                    }

                }
            }
            catch
            {

            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Opens the family for editing and returns true if it has a family parameter named exactly
        /// "Wall"; the name comparison is case-sensitive. The family document is closed without
        /// saving in the finally block. A null family or any exception gives false.
        /// </summary>
        public static bool IsValidOriginFamily(Family family)
        {
            bool ret = false;
            try
            {
                if (family != null)
                {
                    Autodesk.Revit.DB.Document doc = family.Document.EditFamily(family);
                    try {

                        if (doc != null)
                        {
                            if (doc.IsFamilyDocument)
                            {
                                // Stops at the first match; a family without such a parameter
                                // leaves ret false.
                                foreach (FamilyParameter parameter in doc.FamilyManager.Parameters)
                                {
                                    if (parameter != null)
                                    {
                                        if (parameter.Definition.Name == "Wall")
                                        {
                                            ret = true;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    finally
                    {
                        doc.Close(false);
                    }
                }

            }
            catch
            {

            }

            return ret;
        }


    }
}
