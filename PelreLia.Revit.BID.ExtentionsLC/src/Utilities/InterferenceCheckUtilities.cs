#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.Exceptions;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckUtilitiesSelectionMethods;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckInterferenceRun;
using System.Windows.Forms;

using Ac.Mui;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Holds the state of one interference run: the elements to check, the
    /// element-to-spatial-element map, cached candidate ids per spatial element, and the clash
    /// results. CallbackfRefresh builds a new instance for every refresh rather than reusing this
    /// one.
    /// </summary>
    public class InterferenceCheckUtilities
    {
        /// <summary>
        /// Source of the active document, the current selection, the UI application and the add-in
        /// id used throughout the class.
        /// </summary>
        ExternalCommandData _commandData;
        /// <summary>
        /// Elements to be checked. InitializeInterferenceCheck fills it, or
        /// SetSelectedFamilyInstance replaces it; every key of the result dictionary comes from
        /// this list.
        /// </summary>
        List<Element> _selectedFamilyInstances;
        /// <summary>
        /// Maps an element's integer id to the integer id of its spatial element. In space mode
        /// fillManager fills it by ref; FillSpaceElementsDictionary reads only its values.
        /// </summary>
        public Dictionary<int, int> elementSpaceDictionary;
        /// <summary>
        /// Maps a spatial element id to the ids of non-type, view-independent elements whose
        /// bounding boxes intersect that spatial element's bounding box. It is filled lazily, and
        /// entries already present are not recomputed.
        /// </summary>
        public Dictionary<int, List<ElementId>> spaceElementsDictionary;
        /// <summary>
        /// Result of the last run: each checked element mapped to the elements it intersects.
        /// Elements with no clashes have no entry at all, so a non-empty count means at least one
        /// clash.
        /// </summary>
        Dictionary<Element, List<Element>> _elementIntersectionDictionary;

        /// <summary>
        /// Set at the end of ShowInterferenceCheckData. The Idling handler reads it to choose
        /// between showing the prepared form once and tearing down after the form has been closed.
        /// </summary>
        bool CanShowForm;
        /// <summary>
        /// Kept so the Idling handler can later unsubscribe from the same application object it
        /// subscribed to.
        /// </summary>
        UIApplication revitApp;
        /// <summary>
        /// Results window shared by ShowInterferenceCheckData, the Idling handler and
        /// CallbackfRefresh. It is set back to null during teardown.
        /// </summary>
        MODIFY2_TEST modifyForm;
        /// <summary>
        /// Only stores the command data. Selection, maps and managers are supplied later, by
        /// InitializeInterferenceCheck or by direct field assignment.
        /// </summary>
        public InterferenceCheckUtilities(ExternalCommandData commandData)
        {
            _commandData = commandData;

        }
        /// <summary>
        /// Category ids of the selected elements in space mode. It is created on demand by
        /// FillSpatialElementCategoriesList, and only added to afterwards.
        /// </summary>
        public List<int> spatialElementCategories;
        /// <summary>
        /// Spatial element id mapped to category id, mapped to the selected elements of that
        /// category in that spatial element. It is handed to fillManager to expand the selection.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements;

        /// <summary>
        /// Status-bar text shown while the user is prompted to pick an element.
        /// </summary>
        public string statusPrompt = Ac.Mui.Localization.GetString("messagePleaseSelectElementInSpace");
        /// <summary>
        /// Minimum radius of the cylinder used for sprinkler-type elements, converted from 500
        /// millimetres. InvokeInterferenceCheck replaces it with 2 whenever the document's display
        /// unit system is metric.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);
        /// <summary>
        /// Fills _selectedFamilyInstances and leaves canceled true only if the user aborted the
        /// pick prompt. The searchOnlyForElementsWithSameType field is read here, so set it before
        /// calling when useSelectionBySpace is true. The list can still be empty on return, for
        /// example when the filter rejects every preselected element, so callers should check its
        /// count.
        /// </summary>
        public void InitializeInterferenceCheck(ref bool canceled,ISelectionFilter filter=null, bool useSelectionBySpace=false, I_InterferenceElementFillManager selectedElementFillManager = null, I_InterferenceRun interferenceRunManager = null)
        {
            // Without a filter, only family instances pass, both for the preselection and for the
            // pick prompt.
            if (filter == null)
            {
                filter = new SelectionFilter.FamilyInstanceFilter();
            }
            // Caller-supplied managers replace the defaults. Both fields are set here, so a later
            // InvokeInterferenceCheck always has a run manager when this method ran first.
            if (selectedElementFillManager == null)
            {
                fillManager = new StandartInterferenceElementFillManager();
            }
            else
            {
                fillManager = selectedElementFillManager;
            }
            if (interferenceRunManager == null)
            {
                InterferenceRunManager = new InterferenceCheckInterferenceRun.FamilyInstnaceInterferenceRun();
            }
            else
            {
                InterferenceRunManager = interferenceRunManager;
            }

            // The list is recreated on every call, so elements gathered by an earlier call are
            // discarded.
            canceled = false;
            _selectedFamilyInstances = new List<Element>();
            // An existing selection is used first; the prompt loop below runs only if it yields no
            // element.
            if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                // Without space mode, each selected element is kept as is, provided it lies in a
                // room or space. In space mode, the selection is expanded by fillManager to
                // elements sharing the same spatial elements.
                if (!useSelectionBySpace)
                {
                    ExtractSelectedElementsWhichHasRoomSpace(filter);
                }
                else
                {
                    ExtractSelectedElementsInRoomSpace(filter,searchOnlyForElementsWithSameType);
                }
            }           
            // Repeats the prompt while nothing is gathered. Each branch below ends the loop except
            // an empty pick that was not cancelled and an OK on the "no room/space" message.
            while (_selectedFamilyInstances.Count == 0)
            {
                canceled = false;
                // Returns null when the user picks nothing or cancels. canceled reports which of
                // the two happened.
                Element element = SelectionUtils.PromptUserToSelectInModel(_commandData, Autodesk.Revit.UI.Selection.ObjectType.Element, filter, statusPrompt, ref canceled);

                if (element != null)
                {
                    Autodesk.Revit.DB.Mechanical.Space sp = ElementInfoCS.GetSpace(element);

                    Autodesk.Revit.DB.Architecture.Room roomData = ElementInfoCS.GetRoom(element);


                    // Only elements located in a space or a room are accepted, because the check
                    // searches inside that spatial element's bounding box.
                    if (sp != null || roomData != null)
                    {
                        // The pick is added to the document selection because both extract methods
                        // read the whole selection, not just this element.
                        _commandData.Application.ActiveUIDocument.Selection.Elements.Add(element);
                        if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size >0)
                        {
                            if (!useSelectionBySpace)
                            {
                                ExtractSelectedElementsWhichHasRoomSpace(filter);
                                break;
                            }
                            else
                            {
                                ExtractSelectedElementsInRoomSpace(filter, searchOnlyForElementsWithSameType);
                                break;
                            }                            
                        }
                        // The loop ends even if the extract methods above added nothing to the
                        // list.
                        break;
                    }
                    else
                    {
                        // OK re-prompts. Cancel leaves the list empty with canceled still false,
                        // so callers cannot tell this case apart by the flag alone.
                        if (MessageBox.Show(Localization.GetString("messageSpaceRoomNotFoundForInterference"), Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                 // A cancelled prompt ends the loop even when no element was returned.
                 if (canceled)
                {
                    break;
                }
            }                  
        }
        public InterferenceCheck.Enums.SolidProfileShape Shape;
        /// <summary>
        /// When true in space mode, the flag is passed through to fillManager to restrict which
        /// elements are gathered.
        /// </summary>
        public bool searchOnlyForElementsWithSameType = false;
        /// <summary>
        /// Expands a space-based selection into the elements to check. InitializeInterferenceCheck
        /// assigns it, and FillSelectedElemensListBySeletionInSpace needs it.
        /// </summary>
        public I_InterferenceElementFillManager fillManager;

        /// <summary>
        /// True rebuilds the category lists from the current selection on every space-mode
        /// extraction. False keeps categories assigned from outside unless none are present.
        /// </summary>
        public bool ForSearchInSpatialElementUseSelectedElementsCategories = true;
        /// <summary>
        /// Appends to intersectingElements every element whose geometry intersects any solid of the
        /// given family instance. Candidates are limited to the bounding box of the instance's
        /// space, or its room when no space box exists. The instance itself and its host are
        /// excluded. Any exception is swallowed, so a failure part-way leaves a partial list, and a
        /// null list stays null when nothing is found.
        /// </summary>
        public void RunInterferenceCheckForSelectedElement(Element element, ref List<Element> intersectingElements)
        {
            // Duplicates are tracked only within this call, so elements already in the passed-in
            // list are not checked against new ones.
            HashSet<int> intIds = new HashSet<int>();        
            try
            {
                if (element != null && element is FamilyInstance)
                {
                    FamilyInstance fam = element as FamilyInstance;
                    if (fam != null)
                    {                        
                        Autodesk.Revit.DB.Mechanical.Space sp = ElementInfoCS.GetSpace(fam);
                        Autodesk.Revit.DB.Architecture.Room roomData = ElementInfoCS.GetRoom(element);
                        if (sp != null || roomData != null)
                        {
                            // The space's box is preferred; the room's box is used only when there
                            // is no space or the space has no box.
                            BoundingBoxXYZ roomBB = null;
                            if (sp != null)
                            {
                                roomBB = sp.get_BoundingBox(null);
                            }
                            if (roomBB == null && roomData != null)
                            {
                                roomBB = roomData.get_BoundingBox(null);
                            }

                            if (roomBB != null)
                            {
                                Outline outLine = new Outline(roomBB.Min, roomBB.Max);
                                if (outLine != null)
                                {
                                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outLine);
                                    if (bbfilter != null)
                                    {
                                        FilteredElementCollector collector = new FilteredElementCollector(fam.Document);
                                        // Broad phase: only instance elements whose boxes touch
                                        // the room or space box are considered. The collector is
                                        // single-use, so its result is copied into ids.
                                        ICollection<ElementId> ids = collector.WherePasses(bbfilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();
                                        if (ids != null && ids.Count > 0)
                                        {
                                            List<Solid> solids = MyGeometry.GetSolids(fam);
                                            if (solids != null && solids.Count > 0)
                                            {
                                                ElementInfoCS data = null;
                                                // If host data cannot be read, the check still runs,
                                                // but the host is not excluded and may be reported
                                                // as a clash.
                                                try
                                                {
                                                    data = ElementInfoCS.GetHostData(fam);
                                                }
                                                catch
                                                {
                                                }

                                                foreach (Solid sol in solids)
                                                {

                                                    if (sol != null)
                                                    {
                                                        // A new collector is made for every solid because
                                                        // Excluding and WherePasses narrow a collector in
                                                        // place; reusing one would apply the previous
                                                        // solid's filter as well.
                                                        FilteredElementCollector roomFilteredCollector = new FilteredElementCollector(fam.Document, ids);
                                                        List<ElementId> idList = new List<ElementId>();
                                                        // The host (for example the element a face-based
                                                        // instance sits on) is excluded so it is not
                                                        // reported as clashing with its own hosted instance.
                                                        if (data != null && data.HostElement != null && data.HostElement.Id != ElementId.InvalidElementId)
                                                        {
                                                            idList.Add(data.HostElement.Id);
                                                        }
                                                        idList.Add(fam.Id);

                                                        roomFilteredCollector.Excluding(idList);
                                                        ElementIntersectsSolidFilter solidFiter = new ElementIntersectsSolidFilter(sol);
                                                        IList<Element> interfElements = roomFilteredCollector.WherePasses(solidFiter).ToElements();
                                                        if (interfElements != null && interfElements.Count > 0)
                                                        {

                                                            if (intersectingElements == null)
                                                            {
                                                                intersectingElements = new List<Element>();
                                                            }
                                                            foreach (Element ele in interfElements)
                                                            {
                                                                try
                                                                {
                                                                    // An element touched by several solids is added only
                                                                    // once, keyed by its integer id.
                                                                    if (ele != null && ele.Id != ElementId.InvalidElementId && !intIds.Contains(ele.Id.IntegerValue))
                                                                    {                                                                        
                                                                        intersectingElements.Add(ele);
                                                                        intIds.Add(ele.Id.IntegerValue);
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
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Checks a point-based instance against a vertical cylinder instead of its own solids. The
        /// cylinder is centred on the location point, with radius equal to half the horizontal
        /// diagonal of the instance's bounding box but never below defaultRadius. Its height is the
        /// box height, extruded along the instance's Z axis. Example: box (0,0,0)-(2,2,1) gives
        /// diagonal 2.83 and half 1.41; with defaultRadius 2 the radius becomes 2, and the height
        /// is 1.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius)
        {
            HashSet<int> intIds = new HashSet<int>();
            try
            {
                // The location must be a point, because it becomes the cylinder centre. Line-based
                // or unplaced elements are skipped without a result.
                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {
                    BoundingBoxXYZ geometryBB = element.get_BoundingBox(null);
                    if (geometryBB != null)
                    {
                        FamilyInstance fam = element as FamilyInstance;
                        if (fam != null)
                        {
                            Transform trans = fam.GetTransform();
                            // BasisZ gives the extrusion direction, so a tilted instance gets a
                            // cylinder tilted along its own Z axis.
                            if (trans != null && trans.BasisZ != null)
                            {
                                Autodesk.Revit.DB.Mechanical.Space sp = ElementInfoCS.GetSpace(fam);
                                Autodesk.Revit.DB.Architecture.Room roomData = ElementInfoCS.GetRoom(fam);
                                if (sp != null || roomData != null)
                                {
                                    BoundingBoxXYZ roomBB = null;
                                    if (sp != null)
                                    {
                                        roomBB = sp.get_BoundingBox(null);
                                    }
                                    if (roomBB == null && roomData != null)
                                    {
                                        roomBB = roomData.get_BoundingBox(null);
                                    }

                                    if (roomBB != null)
                                    {
                                        Outline outLine = new Outline(roomBB.Min, roomBB.Max);
                                        if (outLine != null)
                                        {
                                            BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outLine);
                                            if (bbfilter != null)
                                            {
                                                FilteredElementCollector collector = new FilteredElementCollector(fam.Document);
                                                ICollection<ElementId> ids = collector.WherePasses(bbfilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();
                                                if (ids != null && ids.Count > 0)
                                                {
                                                    XYZ pt = (element.Location as LocationPoint).Point;

                                                    XYZ p1 = geometryBB.Min;
                                                    XYZ p2 = geometryBB.Max;

                                                    // pp1 takes max X/Y but min Z, so its distance from
                                                    // Min is the purely horizontal diagonal of the box.
                                                    XYZ pp1 = new XYZ(p2.X, p2.Y, p1.Z);
                                                    double radius = pp1.DistanceTo(p1);
                                                    radius = radius / 2;
                                                    // Small families are widened to the default radius
                                                    // so clearance around them is still searched.
                                                    if (radius < defaultRadius)
                                                    {
                                                        radius = defaultRadius;
                                                    }

                                                    // p3 differs from Min only in Z, so its distance
                                                    // from Min is the box height.
                                                    XYZ p3 = new XYZ(p1.X, p1.Y, p2.Z);
                                                    double height = p3.DistanceTo(p1);

                                                    CurveLoop curveLoop = new CurveLoop();

                                                    XYZ center = pt;
                                                    Autodesk.Revit.ApplicationServices.Application app = element.Document.Application;
                                                    // Two half arcs in the global XY plane join into one
                                                    // closed circle around the location point, which the
                                                    // extrusion needs as a closed profile.
                                                    Arc arc1 = app.Create.NewArc(center, radius, 0.0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                                    Arc arc2 = app.Create.NewArc(center, radius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

                                                    curveLoop.Append(arc1);
                                                    curveLoop.Append(arc2);

                                                    List<CurveLoop> curveLoopList = new List<CurveLoop>();
                                                    curveLoopList.Add(curveLoop);

                                                    // The solid starts at the profile plane through the
                                                    // location point and extends height along BasisZ
                                                    // only; it is not centred vertically on the point.
                                                    Solid massSolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, trans.BasisZ, height);


                                                    FilteredElementCollector roomFilteredCollector = new FilteredElementCollector(fam.Document, ids);
                                                    List<ElementId> idList = new List<ElementId>();

                                                    ElementInfoCS data = null;
                                                    // A failure to read host data is ignored; the
                                                    // instance itself is still excluded below.
                                                    try
                                                    {
                                                        data = ElementInfoCS.GetHostData(fam);
                                                        if (data != null && data.HostElement != null && data.HostElement.Id != ElementId.InvalidElementId)
                                                        {
                                                            idList.Add(data.HostElement.Id);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    } 
                                                    idList.Add(fam.Id);
                                                    roomFilteredCollector.Excluding(idList);
                                                    ElementIntersectsSolidFilter solidFiter = new ElementIntersectsSolidFilter(massSolid);
                                                    IList<Element> interfElements = roomFilteredCollector.WherePasses(solidFiter).ToElements();
                                                    if (interfElements != null && interfElements.Count > 0)
                                                    {

                                                        if (intersectingElements == null)
                                                        {
                                                            intersectingElements = new List<Element>();
                                                        }
                                                        foreach (Element ele in interfElements)
                                                        {
                                                            try
                                                            {
                                                                // Besides duplicates and invalid ids, the instance
                                                                // itself is filtered again by id, in addition to the
                                                                // collector exclusion.
                                                                if (ele != null && ele.Id != ElementId.InvalidElementId && ele.Id.IntegerValue != element.Id.IntegerValue && !intIds.Contains(ele.Id.IntegerValue))
                                                                {                                                                    
                                                                    intersectingElements.Add(ele);
                                                                    intIds.Add(ele.Id.IntegerValue);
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
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Categories that receive the cylinder-based sprinkler check. When null, only the built-in
        /// sprinkler category takes that path.
        /// </summary>
        public List<int> categoryIds;
        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<Element> GetSelectedFamilyInstance
        {
            get
            {
                return _selectedFamilyInstances;
            }
        }
        /// <summary>
        /// Null until InvokeInterferenceCheck or InvokeInterferenceCheck1 has run with a non-empty
        /// selection.
        /// </summary>
        public Dictionary<Element, List<Element>> GetElementIntersectionDictionary
        {
            get
            {
                return _elementIntersectionDictionary;
            }
        }
        /// <summary>
        /// Write-only counterpart of GetSelectedFamilyInstance. CallbackfRefresh uses it to feed a
        /// fresh instance without going through InitializeInterferenceCheck.
        /// </summary>
        public List<Element> SetSelectedFamilyInstance
        {
            set
            {
                _selectedFamilyInstances = value;
            }
        }
        /// <summary>
        /// Rebuilds _elementIntersectionDictionary from _selectedFamilyInstances through
        /// InterferenceRunManager, which must be set beforehand. With an empty or null list it
        /// returns without touching the previous results.
        /// </summary>
        public void InvokeInterferenceCheck()
        {
            if (_selectedFamilyInstances != null && _selectedFamilyInstances.Count > 0)
            {
                try
                {
                    // This overwrites any radius set by the caller, including the value
                    // CallbackfRefresh copies over, whenever the document displays metric units.
                    if (_commandData != null && _commandData.Application.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.METRIC)
                    {
                        DefaultRadius = 2;
                    }
                }
                catch
                {
                }

                    Ac.Gui.Forms.Progress.Show(Localization.GetString("commandInterferenceCheck"), true);
                  

                _elementIntersectionDictionary = new Dictionary<Element, List<Element>>();
                int iterator = 1;
                // Candidate ids for every spatial element in elementSpaceDictionary are cached
                // before the loop, so the run manager can reuse them for all elements in the same
                // space.
                FillSpaceElementsDictionary();
                foreach (Element fam in _selectedFamilyInstances)
                {
                    if (fam != null && fam.Category != null && fam.Category.Id != null)
                    {
                        // Status text such as "3/10 Name ID : 12345": position in the list, total
                        // count, element name and id.
                        Ac.Gui.Forms.Progress.SetStatus(iterator.ToString() + "/" + _selectedFamilyInstances.Count.ToString() + " " + fam.Name + " ID : " + fam.Id.IntegerValue);
                        List<Element> intersectingElements = null;
                       // Elements whose category is in categoryIds, or in the built-in sprinkler
                       // category, get the cylinder check with DefaultRadius. All others get the
                       // element-based check.
                       if (IsSprinklerCategory(fam))
                        {
                            InterferenceRunManager.RunInterferenceCheckForSelectedSprinkler(fam, ref intersectingElements, DefaultRadius, elementSpaceDictionary, spaceElementsDictionary);
                        }
                        else if (fam.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)                        
                        {
                            InterferenceRunManager.RunInterferenceCheckForSelectedSprinkler(fam, ref intersectingElements, DefaultRadius, elementSpaceDictionary, spaceElementsDictionary);
                        }
                        else
                        {
                            InterferenceRunManager.RunInterferenceCheckForElement(fam, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                        }
                       

                        

                        
                        // Only non-empty results are stored, so an element without clashes has no
                        // key in the dictionary.
                        if (intersectingElements != null && intersectingElements.Count > 0)
                        {
                            _elementIntersectionDictionary.Add(fam, intersectingElements);
                        }

                    }
                    // The counter advances for skipped elements too, so the status keeps matching
                    // the list position.
                    iterator += 1;
                }

                Ac.Gui.Forms.Progress.Hide(true);
            }
        }
        /// <summary>
        /// True only when categoryIds is set and contains the element's category id. A null list
        /// gives false, and an exception such as a missing category is logged and also gives false.
        /// </summary>
        bool IsSprinklerCategory(Element element)
        {
            try
            {
                int category = -1;
                if (categoryIds != null)
                {

                    category = element.Category.Id.IntegerValue;


                    foreach (int cat in categoryIds)
                    {
                        if (cat == category)
                        {
                            return true;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IsSprinklerCategory(Element element)  ", ex);
            }
            return false;
        }
        /// <summary>
        /// Adds, for each spatial element referenced in elementSpaceDictionary, the ids of instance
        /// elements whose boxes touch its bounding box. elementSpaceDictionary must not be null
        /// here, since it is enumerated directly.
        /// </summary>
        void FillSpaceElementsDictionary()
        {
            // An existing cache is kept and only extended, so spaces already cached are not
            // queried again.
            if (spaceElementsDictionary == null)
            {
                spaceElementsDictionary = new Dictionary<int, List<ElementId>>();

            }
            foreach (KeyValuePair<int, int> kvp in elementSpaceDictionary)
            {
                // Many elements usually share one spatial element; the key check makes each
                // spatial element's query run once.
                if (!spaceElementsDictionary.ContainsKey(kvp.Value))
                {
                    try
                    {
                        // The stored integer id is resolved in the active document. Anything that
                        // is not a SpatialElement gives null and is skipped.
                        SpatialElement spatialElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, kvp.Value) as SpatialElement;
                        if (spatialElement != null)
                        {
                            BoundingBoxXYZ roomBB = spatialElement.get_BoundingBox(null);
                            if (roomBB != null)
                            {
                                Outline outLine = new Outline(roomBB.Min, roomBB.Max);
                                if (outLine != null)
                                {
                                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outLine);
                                    if (bbfilter != null)
                                    {
                                        FilteredElementCollector collector = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                                        ICollection<ElementId> ids = collector.WherePasses(bbfilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();
                                        // A spatial element with no candidates gets no entry, so
                                        // it is queried again on the next call.
                                        if (ids != null && ids.Count > 0)
                                        {
                                            spaceElementsDictionary.Add(kvp.Value, ids.ToList());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
               
            }
        }
        /// <summary>
        /// Removes entries whose set of ids (the key plus its clashing elements) equals that of an
        /// entry already kept, so a mutual clash is listed once. Example: A→[B] and B→[A] both sort
        /// to [A,B]; while A is processed B is marked, and only A stays. With onlyOneWithAnother
        /// true, only such two-element sets are compared, so A→[B,C] and B→[A,C] both remain; with
        /// false, any equal sets are merged.
        /// </summary>
        public void EliminateRedundantInterferenceElements(bool onlyOneWithAnother = true)
        {
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                // Removals are collected first and applied after the loops, because the dictionary
                // cannot be modified while it is being enumerated.
                HashSet<Element> removedElements = new HashSet<Element>();
                foreach (KeyValuePair<Element, List<Element>> key in _elementIntersectionDictionary)
                {
                    try
                    {
                        // Entries already marked for removal are skipped as the reference, so in
                        // each group of equal sets the first in enumeration order survives.
                        if (key.Key.Id != null && !removedElements.Contains(key.Key) && key.Value != null)
                        {
                            // The key's own id is included, so the set is never empty and sets
                            // from different keys can match.
                            List<int> idsFirst = new List<int>();
                            idsFirst.Add(key.Key.Id.IntegerValue);
                            foreach (Element value in key.Value)
                            {
                                idsFirst.Add(value.Id.IntegerValue);
                            }
                            if (idsFirst != null && idsFirst.Count > 0)
                            {
                                // Sorting turns the id lists into comparable sets, so
                                // SequenceEqual ignores the order in which clashes were found.
                                idsFirst = idsFirst.OrderBy(k => k).ToList();
                                foreach (KeyValuePair<Element, List<Element>> secondKey in _elementIntersectionDictionary)
                                {
                                    try
                                    {
                                        // Entries are compared by id, so an entry is never
                                        // compared with itself.
                                        if (secondKey.Key.Id != null && secondKey.Key.Id.IntegerValue != key.Key.Id.IntegerValue && secondKey.Value != null)
                                        {
                                            List<int> idsSecond = new List<int>();
                                            idsSecond.Add(secondKey.Key.Id.IntegerValue);
                                            foreach (Element value in secondKey.Value)
                                            {
                                                idsSecond.Add(value.Id.IntegerValue);
                                            }
                                            if (idsSecond != null && idsSecond.Count > 0)
                                            {
                                                idsSecond = idsSecond.OrderBy(k => k).ToList();
                                                if (!onlyOneWithAnother)
                                                {
                                                    if (idsFirst.SequenceEqual(idsSecond))
                                                    {
                                                        if (!removedElements.Contains(secondKey.Key))
                                                        {
                                                            removedElements.Add(secondKey.Key);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A count of 2 means one element clashing with
                                                    // exactly one other: the only case merged in the
                                                    // default mode.
                                                    if (idsFirst.Count == 2 && idsSecond.Count == 2)
                                                    {
                                                        if (idsFirst.SequenceEqual(idsSecond))
                                                        {
                                                            if (!removedElements.Contains(secondKey.Key))
                                                            {
                                                                removedElements.Add(secondKey.Key);
                                                            }                                                            
                                                        }
                                                    }
                                                }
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
                    catch
                    {
                    }
                }
                if (removedElements != null && removedElements.Count > 0)
                {
                    foreach (Element removedEle in removedElements)
                    {
                        if (_elementIntersectionDictionary.ContainsKey(removedEle))
                        {
                            _elementIntersectionDictionary.Remove(removedEle);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens the results window. Nothing is shown while no clashes exist; a message is
        /// displayed instead. A transaction is started when createTransaction is true and is
        /// committed once the window is prepared, before the command returns; the window itself
        /// is shown modelessly from the idling handler.
        /// </summary>
        public void ShowInterferenceCheckData(bool createTransaction=false)
        {
            // The form is prepared only when results exist. _commandData is needed for the
            // document, the transaction and the Idling subscription.
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0 && _commandData != null)
            {

                Transaction t = null;
                // The optional transaction spans the whole form preparation, so any model changes
                // made while configuring the window fall inside it.
                if (createTransaction)
                {
                    t = new Transaction(_commandData.Application.ActiveUIDocument.Document);
                    t.Start(Localization.GetString("commandInterferenceCheck"));
                }

                modifyForm = new MODIFY2_TEST(true);
                // The browser's tools (classification, ...) read their files from the library.
                modifyForm.elementBrowser.BidLibraryLocation = App.LibraryLocation;
                modifyForm.LibraryLocation = App.LibraryLocation;
                // A local that is never changed, so the pick-categories button is always disabled
                // for this window.
                bool generateBasedOnElementData = false;

                modifyForm.Text = Localization.GetString("commandInterferenceCheck");
                modifyForm.Name = "InterferenceCheckForm";

                if (!generateBasedOnElementData)
                {
                    modifyForm.DissablePickCategoriesButton();
                }

                revitApp = _commandData.Application;
                // The Idling subscription is what actually shows the form later; ShowDialog below
                // only prepares it.
                revitApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);

                // Every link of the chain is checked because the steps below touch the browser and
                // its grouping button directly.
                if (modifyForm != null && modifyForm.elementBrowser != null
                    && modifyForm.elementBrowser.bidBrowser != null && modifyForm.elementBrowser.bidBrowser.buttonConfigureGrouping != null)
                {
                    // Failures while adjusting the browser are ignored, so the window still opens
                    // with its default controls.
                    try
                    {
                        modifyForm.buttonAdjustView.Visible = false;
                        // The grouping button is removed from the browser for this window.
                        modifyForm.elementBrowser.bidBrowser.buttonConfigureGrouping.Dispose();
                        
                        // Interference-specific browser behaviour: rows follow the tree selection,
                        // and a tree-management switch is added.
                        modifyForm.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;
                        modifyForm.elementBrowser.bidBrowser.CreateSwitchForInterferenceCheckTreeManagement();
                    }
                    catch
                    {
                    }
                }              
                modifyForm.MinimizeFormOnAdjustView = true;
                modifyForm.RefreshActiveViewAfterFormIsActivated = true;


                // Commands and configuration controllers specific to the interference window. The
                // string arguments are passed unchanged as configuration keys.
                modifyForm.FormController = new Modify2CommonCommandsForInterference();

                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Modless_MulticonfigurationController conf
                    = new Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Modless_MulticonfigurationController("I_MC");

                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.SortFilterController2 sortFilter
                    = new Common.Controls.Modify2.Controllers.SortFilterController2("I_MC\\_ISF");
                conf.SortFilterController = sortFilter;
                // FromSelection is set to false only when the document still has an active
                // selection.
                if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    sortFilter.FromSelection = false;
                }
                if (conf != null)
                {                    
                    modifyForm.FormMultiConfigurationController = conf;

                }
                modifyForm.elementBrowser.bidBrowser.initTransaction4Modless = true;

                // The result dictionary, the element-to-space map and the run manager are handed
                // to the form. CallbackfRefresh later reads its map and run manager from the
                // browser rather than from this instance.
                modifyForm.ShowDialog(_commandData, _elementIntersectionDictionary,elementSpaceDictionary, InterferenceRunManager, "InterferenceCheck_SelectedParameters.xml");
                // Committed only if still open, so anything the form did to the transaction in the
                // meantime is respected.
                if (t != null && t.GetStatus() == TransactionStatus.Started)
                {
                    t.Commit();
                }
                // Set last, so the Idling handler shows the form only after this preparation is
                // complete.
                CanShowForm = true;

            }
            else
            {
                MessageBox.Show(Localization.GetString("messageNoInterference"), Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        /// <summary>
        /// Two-state handler that does nothing while the form is visible. When the form is hidden
        /// and CanShowForm is set, it clears the flag, registers the updater and shows the form
        /// modelessly once. When the form is hidden again later (closed by the user), it drops the
        /// form, unsubscribes and unregisters the updater. The flag is cleared before Show so the
        /// form is never shown twice.
        /// </summary>
        void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {


            if (modifyForm != null)
            {
                if (!modifyForm.Visible)
                {
                    if (CanShowForm)
                    {

                        CanShowForm = false;
                        RegisterUpdater();
                        // The form is shown modelessly with a wrapper owner, so the user can keep
                        // working in the model while it is open.
                        modifyForm.Show(new FormWrapper());
                        try
                        {
                            // All rows start selected. A failure here is ignored and the form
                            // stays open.
                            modifyForm.elementBrowser.bidBrowser.dataGridView.SelectAll();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        modifyForm = null;
                        // A new delegate for the same target and method compares equal, so this
                        // removes the subscription made in ShowInterferenceCheckData.
                        revitApp.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
                        if (_commandData != null)
                        {
                            try
                            {
                                // Stops change notifications once the window is gone. Errors, for
                                // example when nothing was registered, are ignored.
                                TrigerUpdater.InterferenceCheckUpdater.UnregisterUpdater(_commandData.Application.ActiveAddInId);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Watches every element involved in a clash, both checked elements and the elements they
        /// hit, so that editing any of them can trigger CallbackfRefresh. It does nothing without
        /// results, and any failure leaves no updater registered.
        /// </summary>
        void RegisterUpdater()
        {
            if (_commandData != null && _elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                try
                {
                    List<ElementId> updaterElements = new List<ElementId>();
                    foreach (KeyValuePair<Element, List<Element>> kvp in _elementIntersectionDictionary)
                    {
                        try
                        {
                            // Each Id read is guarded on its own, so one element that can no
                            // longer be read does not stop the others from being collected.
                            updaterElements.Add(kvp.Key.Id);
                        }
                        catch
                        {
                        }
                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            foreach (Element ele in kvp.Value)
                            {
                                try
                                {
                                    updaterElements.Add(ele.Id);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    // The refresh delegate is assigned after registration, so a trigger fired
                    // during RegisterUpdater itself would find no callback yet.
                    EventHandler refresh = new

          EventHandler(CallbackfRefresh);
                    TrigerUpdater.InterferenceCheckUpdater interferenceUpdater = new TrigerUpdater.InterferenceCheckUpdater(_commandData.Application.ActiveAddInId);
                    interferenceUpdater._document = _commandData.Application.ActiveUIDocument.Document;
                    interferenceUpdater.elementIds = updaterElements;
                    interferenceUpdater.RegisterUpdater(interferenceUpdater);
                    interferenceUpdater.callbackRefresh = refresh;

                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Performs the per-element checks for InvokeInterferenceCheck. It may be set by
        /// InitializeInterferenceCheck or assigned directly, as CallbackfRefresh does.
        /// </summary>
        public I_InterferenceRun InterferenceRunManager;
        /// <summary>
        /// Re-runs the check after a watched change. The elements to re-check are the browser's
        /// current keys plus any main elements not already keys, skipping elements whose Id can no
        /// longer be read. A new instance with the copied categories, radius, map and run manager
        /// computes and prunes fresh results, which replace the tree, or the tree is cleared when
        /// none remain.
        /// </summary>
        protected virtual void CallbackfRefresh(object sender, EventArgs e)
        {
            if (modifyForm != null && modifyForm.Visible)
            {
                try
                {
                    if ((modifyForm.elementBrowser.bidBrowser.ElementsDictionary != null && modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Count > 0)
                        || (modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements != null && modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements.Count > 0))
                    {
                        List<Element> selectedElements = new List<Element>();
                        if (modifyForm.elementBrowser.bidBrowser.ElementsDictionary != null && modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Count > 0)
                        {
                            foreach (KeyValuePair<Element, List<Element>> kvp in modifyForm.elementBrowser.bidBrowser.ElementsDictionary)
                            {
                                if (kvp.Key != null)
                                {                                    
                                        bool isValid = true;
                                        try
                                        {
                                            // Reading Id serves only as a probe: an element
                                            // removed from the document throws here and is left
                                            // out.
                                            ElementId id = kvp.Key.Id;
                                        }
                                        catch
                                        {
                                            isValid = false;
                                        }
                                        if (isValid)
                                        {
                                            selectedElements.Add(kvp.Key);
                                        }
                                    
                                }
                            }
                        }
                        if (modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements != null && modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements.Count > 0)
                        {
                            foreach (KeyValuePair<int, Element> kvp in modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements)
                            {
                                bool add = true;
                                try
                                {
                                    // Elements already present as keys are not added twice to the
                                    // list to re-check.
                                    if (modifyForm.elementBrowser.bidBrowser.ElementsDictionary.ContainsKey(kvp.Value))
                                    {
                                        add = false;
                                    }
                                    ElementId id = kvp.Value.Id;
                                }
                                catch
                                {
                                    add = false;
                                }
                                if (add)
                                {
                                    selectedElements.Add(kvp.Value);
                                }
                            }
                        }
                        if (selectedElements != null && selectedElements.Count > 0)
                        {


                            // A fresh instance keeps this instance's results untouched and starts
                            // with an empty candidate cache, so the cached box queries are
                            // recomputed after the change.
                            InterferenceCheckUtilities interferenceInstance = new InterferenceCheckUtilities(modifyForm.elementBrowser.commandData);
                            interferenceInstance.SetSelectedFamilyInstance = selectedElements;
                            interferenceInstance.categoryIds = categoryIds;
                            interferenceInstance.DefaultRadius = DefaultRadius;

                           
                            interferenceInstance.elementSpaceDictionary = modifyForm.elementBrowser.bidBrowser.elementSpaceDictionary;
                            interferenceInstance.InterferenceRunManager = modifyForm.elementBrowser.bidBrowser.InterferenceRunManager;
                            interferenceInstance.InvokeInterferenceCheck();
                            // The refresh always prunes with the default mode, merging only
                            // mirrored one-to-one clashes.
                            interferenceInstance.EliminateRedundantInterferenceElements(true);
                            if (interferenceInstance.GetElementIntersectionDictionary != null && interferenceInstance.GetElementIntersectionDictionary.Count > 0)
                            {
                                modifyForm.elementBrowser.bidBrowser.ElementsDictionary = interferenceInstance.GetElementIntersectionDictionary;
                                modifyForm.elementBrowser.RegenerateTree(false);
                            }
                            else
                            {
                                // With no clashes left, the existing dictionary is emptied in
                                // place rather than replaced, and the tree is redrawn.
                                modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Clear();
                                modifyForm.elementBrowser.RegenerateTree(false);
                            }

                        }
                        else
                        {
                            modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Clear();
                            modifyForm.elementBrowser.RegenerateTree(false);
                        }
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Alternative run that sends every element, regardless of category, to
        /// RunInterferenceCheckForSelectedSprinkler1 with the given controller. It uses the current
        /// run manager only if it is an InterferenceCheck.InterferenceRun, otherwise a new default
        /// one. Unlike InvokeInterferenceCheck, it does not apply the metric radius override.
        /// </summary>
        public void InvokeInterferenceCheck1(InterferenceCheck.Controllers.InterferenceCheckController InterferenceController)
        {
            InterferenceCheck.InterferenceRun runManager = InterferenceRunManager as InterferenceCheck.InterferenceRun;
            if (runManager == null)
            {
                // The fallback manager is local only; InterferenceRunManager keeps its previous
                // value.
                runManager = new InterferenceCheck.InterferenceRun();
            }
            if (_selectedFamilyInstances != null && _selectedFamilyInstances.Count > 0)
            {


                Ac.Gui.Forms.Progress.Show(Localization.GetString("commandInterferenceCheck"), true);
              

                
                _elementIntersectionDictionary = new Dictionary<Element, List<Element>>();
                int iterator = 1;
                // The candidate cache is filled the same way as in InvokeInterferenceCheck, so
                // elementSpaceDictionary must be set here too.
                FillSpaceElementsDictionary();
                foreach (Element fam in _selectedFamilyInstances)
                {
                    if (fam != null && fam.Category != null && fam.Category.Id != null)
                    {
                        Ac.Gui.Forms.Progress.SetStatus(iterator.ToString() + "/" + _selectedFamilyInstances.Count.ToString() + " " + fam.Name + " ID : " + fam.Id.IntegerValue);
                        List<Element> intersectingElements = null;
                        runManager.RunInterferenceCheckForSelectedSprinkler1(fam, ref intersectingElements, InterferenceController, elementSpaceDictionary, spaceElementsDictionary);
                        if (intersectingElements != null && intersectingElements.Count > 0)
                        {
                            // As in InvokeInterferenceCheck, only non-empty clash lists become
                            // entries.
                            _elementIntersectionDictionary.Add(fam, intersectingElements);
                        }
                    }
                    iterator += 1;
                }

                Ac.Gui.Forms.Progress.Hide(true);
            }
        }
        /// <summary>
        /// Appends each selected element that passes the filter and lies in a space or room.
        /// Nothing is deduplicated, and the list is not cleared here; InitializeInterferenceCheck
        /// recreates it before calling.
        /// </summary>
        void ExtractSelectedElementsWhichHasRoomSpace(ISelectionFilter filter)
        {
            if (filter != null && _commandData.Application.ActiveUIDocument.Selection.Elements.Size>0)
            {
                foreach (Element el in _commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    if (filter.AllowElement(el))
                    {
                        Autodesk.Revit.DB.Mechanical.Space sp = ElementInfoCS.GetSpace(el);
                        Autodesk.Revit.DB.Architecture.Room roomData = ElementInfoCS.GetRoom(el);
                        if (sp != null || roomData != null)
                        {
                            _selectedFamilyInstances.Add(el);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Space mode: groups the filtered selection by spatial element, then lets fillManager
        /// expand those groups into the elements to check and their spatial-element mapping.
        /// </summary>
        void ExtractSelectedElementsInRoomSpace(ISelectionFilter filter, bool searchOnlyForElementsWithSameType)
        {
            Dictionary<int, List<Element>> spatialElementSelectedElementsList = null;
            Dictionary<int, SpatialElement> spatialElementsDictionary = null;
            FillInitialInformationOfSpacesAndNumberOfElementsInEachSpace(ref spatialElementSelectedElementsList, ref spatialElementsDictionary, filter);
            FillSelectedElemensListBySeletionInSpace(spatialElementSelectedElementsList, spatialElementsDictionary, searchOnlyForElementsWithSameType);
        }
        /// <summary>
        /// Does nothing when no selected element had a spatial element. Otherwise it builds the
        /// category data first, because fillManager reads spatialCategoryElements.
        /// </summary>
        void FillSelectedElemensListBySeletionInSpace(Dictionary<int, List<Element>> spatialElementSelectedElementsList, Dictionary<int, SpatialElement> spatialElementsDictionary, bool searchOnlyForElementsWithSameType)
        {
            if (spatialElementSelectedElementsList != null && spatialElementSelectedElementsList.Count > 0)
            {
               
               
                if (ForSearchInSpatialElementUseSelectedElementsCategories)
                {

                    FillSpatialElementCategoriesList(spatialElementSelectedElementsList);
                }
                else if (!ForSearchInSpatialElementUseSelectedElementsCategories)
                {
                    // With the selection-category option off, categories assigned from outside are
                    // used as given; they are rebuilt from the selection only when missing or
                    // empty.
                    if (spatialElementCategories == null || (spatialElementCategories != null && spatialElementCategories.Count == 0))
                    {
                        FillSpatialElementCategoriesList(spatialElementSelectedElementsList);
                    }
                }

                    // fillManager writes _selectedFamilyInstances and elementSpaceDictionary
                    // through ref, so the later Invoke methods see both the expanded list and the
                    // map.
                    fillManager.FillSpatialElementCategoriesList(spatialCategoryElements, spatialElementsDictionary, ref _selectedFamilyInstances, ref elementSpaceDictionary, _commandData.Application.ActiveUIDocument.Document, searchOnlyForElementsWithSameType);
               
            }
        }
        /// <summary>
        /// Both dictionaries are created together on the first element that passes the filter, so
        /// they stay null when nothing passes. The caller then skips expansion.
        /// </summary>
        void FillInitialInformationOfSpacesAndNumberOfElementsInEachSpace(ref Dictionary<int, List<Element>> spatialElementSelectedElementsList,  ref Dictionary<int, SpatialElement> spatialElementsDictionary, ISelectionFilter filter)
        {
            foreach (Element el in _commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (filter != null && filter.AllowElement(el))
                {
                    if (spatialElementSelectedElementsList == null)
                    {
                        spatialElementSelectedElementsList = new Dictionary<int, List<Element>>();
                        spatialElementsDictionary = new Dictionary<int, SpatialElement>();
                    }
                    SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(el, false);
                    if (spatialElement != null)
                    {
                        // Elements in the same spatial element share one list, keyed by the
                        // spatial element's integer id; the spatial element itself is stored once
                        // alongside it.
                        if (spatialElementSelectedElementsList.ContainsKey(spatialElement.Id.IntegerValue))
                        {
                            spatialElementSelectedElementsList[spatialElement.Id.IntegerValue].Add(el);

                        }
                        else
                        {
                            spatialElementSelectedElementsList.Add(spatialElement.Id.IntegerValue, new List<Element> { el });
                            spatialElementsDictionary.Add(spatialElement.Id.IntegerValue, spatialElement);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records each distinct category of the grouped elements and files every element under its
        /// spatial element and category. The collections are only added to, never cleared, so
        /// repeated calls on one instance accumulate entries and can add the same element twice.
        /// </summary>
        void FillSpatialElementCategoriesList(Dictionary<int, List<Element>> spatialElementSelectedElementsList)
        {
            foreach (KeyValuePair<int, List<Element>> kvp in spatialElementSelectedElementsList)
            {
                if (kvp.Value != null && kvp.Value.Count > 0)
                {
                    foreach (Element el in kvp.Value)
                    {
                        if(el != null&& el.Category !=null && el.Category.Id !=null)
                        {
                            // The category list and the nested dictionary are created together,
                            // only while the category list is still null.
                            if (spatialElementCategories == null)
                            {
                                spatialElementCategories = new List<int>();
                                spatialCategoryElements = new Dictionary<int, Dictionary<int, List<Element>>>();
                            }
                            // The spatial element is resolved again per element rather than taken
                            // from the grouping key. Elements for which it now returns null are
                            // left out of both collections.
                            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(el, false);
                            if(spatialElement !=null)
                            {
                                if (!spatialElementCategories.Contains(el.Category.Id.IntegerValue))
                                {
                                    spatialElementCategories.Add(el.Category.Id.IntegerValue);
                                }
                                try
                                {
                                    // Inner levels are created on first use, so each spatial
                                    // element and category pair gets exactly one list.
                                    if(!spatialCategoryElements.ContainsKey(spatialElement.Id.IntegerValue))
                                    {
                                        spatialCategoryElements.Add(spatialElement.Id.IntegerValue, new Dictionary<int, List<Element>>());
                                    }
                                    if (!spatialCategoryElements[spatialElement.Id.IntegerValue].ContainsKey(el.Category.Id.IntegerValue))                                   
                                    {
                                        spatialCategoryElements[spatialElement.Id.IntegerValue].Add(el.Category.Id.IntegerValue, new List<Element>());
                                    }
                                    spatialCategoryElements[spatialElement.Id.IntegerValue][el.Category.Id.IntegerValue].Add(el);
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
}
