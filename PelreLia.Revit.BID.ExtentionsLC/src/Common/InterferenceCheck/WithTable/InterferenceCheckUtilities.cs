/*
 * Finds which model elements physically meet a set of selected Revit elements and shows the pairs
 * in a browse form that refreshes itself when the model changes. InitializeInterferenceCheck
 * collects the elements to test, either straight from the selection or a prompt, or by grouping
 * the selection per room or space and handing it to the fill manager. InvokeInterferenceCheck asks
 * the run manager for each element's interferers and stores them in the element-to-interferers
 * dictionary. EliminateRedundantInterferenceElements drops mirrored entries, and GenerateTables
 * flattens the result into two DataTables. ShowInterferenceCheckData shows the form modally, then
 * an Idling handler reopens it modeless and registers an updater whose callback reruns the whole
 * check on a fresh instance. elementSpaceDictionary must be non-null before
 * InvokeInterferenceCheck or GenerateTables runs, because both enumerate it directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Windows.Forms;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.TrigerUpdater;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckInterferenceRun;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    /// <summary>
    /// Holds the state of one check session: the elements to test, the element and space maps, the
    /// results dictionary, the two result tables and the form that shows them. The refresh callback
    /// creates a second instance to rerun the check.
    /// </summary>
    public class InterferenceCheckUtilities
    {
        /// <summary>
        /// Built by GenerateTables with one row per (tested element, interferer) pair, both given
        /// as UniqueId strings. It is handed to the form and replaced in the browser on every
        /// refresh.
        /// </summary>
        public DataTable ElementRelations;
        /// <summary>
        /// Built by GenerateTables with one row per elementSpaceDictionary entry whose element
        /// still resolves: the element's UniqueId and the integer id of its room or space.
        /// </summary>
        public DataTable AditionalInfo;

        /// <summary>
        /// The only source of the active document, selection and application for every method here.
        /// It is set once in the constructor.
        /// </summary>
        private ExternalCommandData _commandData = null;
        /// <summary>
        /// Status text passed to the pick prompt when the selection gives nothing usable.
        /// </summary>
        public string statusPrompt = Ac.Mui.Localization.GetString("messagePleaseSelectElementInSpace");
        /// <summary>
        /// Elements to test. InitializeInterferenceCheck resets it to an empty list, the extract
        /// methods or the fill manager fill it, and the refresh callback sets it through
        /// SetSelectedFamilyInstance.
        /// </summary>
        private List<Autodesk.Revit.DB.Element> _selectedFamilyInstances;
        /// <summary>
        /// When true, every by-space selection collects categories from the selected elements
        /// again. When false, categories already in spatialElementCategories are kept, and the list
        /// is only collected when it is null or empty.
        /// </summary>
        public bool ForSearchInSpatialElementUseSelectedElementsCategories = true;
        /// <summary>
        /// Lower bound for the sprinkler test radius: a smaller computed radius is raised to this
        /// value. InvokeInterferenceCheck overwrites it with 2 when the document's display unit
        /// system is metric.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);
        /// <summary>
        /// Maps an element's integer id to the integer id of its room or space. GenerateTables
        /// resolves the keys as elements, and FillSpaceElementsDictionary resolves the values as
        /// spatial elements.
        /// </summary>
        public Dictionary<int, int> elementSpaceDictionary = null;
        /// <summary>
        /// Cache from a spatial element's integer id to the ids of all non-type, view-independent
        /// elements whose bounding box meets that spatial element's bounding box. Entries are only
        /// added, never replaced or removed.
        /// </summary>
        public Dictionary<int, List<ElementId>> spaceElementsDictionary = null;
        /// <summary>
        /// Result of InvokeInterferenceCheck: each tested element that has at least one interferer,
        /// mapped to its interferers. Elements with no interferers get no entry.
        /// </summary>
        Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> _elementIntersectionDictionary;
        /// <summary>
        /// Set to true after the modal dialog returns, so the next Idling call reopens the form
        /// modeless instead of ending the session.
        /// </summary>
        bool CanShowForm = false;
        /// <summary>
        /// Kept so the Idling handler can unsubscribe from the same application object it was
        /// attached to.
        /// </summary>
        Autodesk.Revit.UI.UIApplication revitApp;
        /// <summary>
        /// Categorias de elementos que se encuentran dentro del espacio(space category elements), se utilizan cuando se seleccionan los elementos dentro de los espacios
        /// </summary>
        public List<int> spatialElementCategories = null;
        /// <summary>
        /// Elementos por espacio
        /// </summary>
        public Dictionary<int, Dictionary<int, List<Autodesk.Revit.DB.Element>>> spatialCategoryElements = null;
        /// <summary>
        /// The single form instance shared by ShowInterferenceCheckData, the Idling handler and the
        /// refresh callback. It is set to null when the session ends.
        /// </summary>
        private Controls.MODIFY2_TEST modifyForm;
        /// <summary>
        /// Per-element test used by InvokeInterferenceCheck. InitializeInterferenceCheck sets it,
        /// or the refresh callback assigns it directly.
        /// </summary>
        public I_InterferenceRun InterferenceRunManager = null;
        /// <summary>
        /// Turns the by-space grouping into the final element list and element-to-space map. It is
        /// only used on the by-space selection path.
        /// </summary>
        public I_InterferenceElementFillManager fillManager = null;

        /// <summary>
        /// Only stores the command data. Selection, managers and maps are filled by later calls, so
        /// InitializeInterferenceCheck, or direct assignment of the list, run manager and space
        /// map, must come before InvokeInterferenceCheck.
        /// </summary>
        public InterferenceCheckUtilities(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        /// <summary>
        /// Metodo para ejecutar comprobación de interferencia para un elemento seleccionado
        /// </summary>
        public void RunInterferenceCheckForSelectedElement(Autodesk.Revit.DB.Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements)
        {
            // Integer ids already added during this call, so an element hit by several of the
            // instance's solids is listed once.
            HashSet<int> storageIntersectingElements = new HashSet<int>();
            try
            {
                // Only family instances are tested. Any other element, or null, leaves
                // intersectingElements untouched.
                if (element != null && element is Autodesk.Revit.DB.FamilyInstance)
                {
                    Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                    if (familyInstance != null)
                    {
                        Autodesk.Revit.DB.Mechanical.Space space = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetSpace(familyInstance);
                        Autodesk.Revit.DB.Architecture.Room room = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetRoom(familyInstance);
                        // An instance with neither a space nor a room is not tested at all,
                        // because the search box comes from that spatial element.
                        if (space != null || room != null)
                        {
                            Autodesk.Revit.DB.BoundingBoxXYZ boundingBox = null;
                            // The space's box is used first. The room's box is used only when
                            // there is no space or the space has no box.
                            if (space != null)
                            {
                                boundingBox = space.get_BoundingBox(null);
                            }
                            if (boundingBox == null && room != null)
                            {
                                boundingBox = room.get_BoundingBox(null);
                            }
                            if (boundingBox != null)
                            {
                                // The box corners become an Outline, which is what
                                // BoundingBoxIntersectsFilter takes.
                                Autodesk.Revit.DB.Outline outline = new Outline(boundingBox.Min, boundingBox.Max);
                                if (outline != null)
                                {
                                    Autodesk.Revit.DB.BoundingBoxIntersectsFilter outlineFilter = new Autodesk.Revit.DB.BoundingBoxIntersectsFilter(outline);
                                    if (outlineFilter != null)
                                    {
                                        Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(familyInstance.Document);
                                        // Coarse pass: only non-type, view-independent elements
                                        // whose bounding box meets the room or space box become
                                        // candidates. This keeps the exact solid test off the rest
                                        // of the model.
                                        ICollection<ElementId> containedElementIds = collector.WherePasses(outlineFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();
                                        if (containedElementIds != null && containedElementIds.Count > 0)
                                        {
                                            List<Solid> solidList = MyGeometry.GetSolids(element);
                                            if (solidList != null && solidList.Count > 0)
                                            {
                                                // A failure while getting host data is swallowed and
                                                // only means no host is excluded.
                                                PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS hostData = null;
                                                try
                                                {
                                                    hostData = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetHostData(familyInstance);
                                                }
                                                catch
                                                { 
                                                
                                                }
                                                // Each solid of the instance is tested on its own,
                                                // and hits from all of them go into the one list.
                                                foreach (Solid solid in solidList)
                                                {
                                                    if (solid != null)
                                                    {
                                                        // A new collector for each solid, because filtering
                                                        // narrows the collector it is called on, and each
                                                        // solid needs the full candidate set.
                                                        FilteredElementCollector intersectCollector = new FilteredElementCollector(familyInstance.Document, containedElementIds);
                                                        List<ElementId> excludingList = new List<ElementId>();
                                                        // The host, when known, and the instance itself are
                                                        // excluded, so neither is reported as an interferer
                                                        // of the instance.
                                                        if(hostData!=null && hostData.HostElement!=null && hostData.HostElement.Id != null && hostData.HostElement.Id != ElementId.InvalidElementId)
                                                        {
                                                            excludingList.Add(hostData.HostElement.Id);
                                                        }
                                                        excludingList.Add(familyInstance.Id);
                                                        intersectCollector.Excluding(excludingList);

                                                        ElementIntersectsSolidFilter solidFilter = new ElementIntersectsSolidFilter(solid);
                                                        // Exact pass: keeps only candidates whose geometry
                                                        // meets this solid.
                                                        IList<Autodesk.Revit.DB.Element> intersectCollectorResult = intersectCollector.WherePasses(solidFilter).ToElements();
                                                        if (intersectCollectorResult != null && intersectCollectorResult.Count > 0)
                                                        {
                                                            // The list is created only when a hit is found. A
                                                            // caller that passes null still gets null when
                                                            // nothing interferes, and a non-null list passed in
                                                            // is appended to.
                                                            if (intersectingElements == null)
                                                            {
                                                                intersectingElements = new List<Autodesk.Revit.DB.Element>();
                                                            }
                                                            foreach (Autodesk.Revit.DB.Element solidIntersectingElement in intersectCollectorResult)
                                                            {
                                                                // An error on one hit is swallowed and skips only
                                                                // that hit. The outer try likewise keeps whatever
                                                                // was collected before a failure.
                                                                try
                                                                {
                                                                    if (solidIntersectingElement != null && solidIntersectingElement.Id != null && solidIntersectingElement.Id != ElementId.InvalidElementId && !storageIntersectingElements.Contains(solidIntersectingElement.Id.IntegerValue))
                                                                    {
                                                                        intersectingElements.Add(solidIntersectingElement);
                                                                        storageIntersectingElements.Add(solidIntersectingElement.Id.IntegerValue);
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
        /// Sprinkler test: instead of the element's own solids, a cylinder around its location
        /// point is extruded along the instance's Z axis, and elements inside the room or space box
        /// that meet it are reported. The radius is half the plan diagonal of the sprinkler's
        /// bounding box, raised to defaultRadius when smaller. The height is the box's vertical
        /// size.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Autodesk.Revit.DB.Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements,double defaultRadius)
        {
            HashSet<int> storageIntersectingElements = new HashSet<int>();
            try
            {
                // Requires a point-based family instance with a bounding box, because the cylinder
                // is centred on LocationPoint.Point and sized from that box.
                if (element != null && element is Autodesk.Revit.DB.FamilyInstance && element.Location != null && element.Location is Autodesk.Revit.DB.LocationPoint)
                {
                    var boundingBox = element.get_BoundingBox(null);
                    if (boundingBox != null)
                    {
                        Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                        if (familyInstance != null)
                        {
                            // BasisZ of the instance transform is the extrusion direction, so a
                            // rotated instance extrudes along its own Z axis.
                            Transform elementTransform = familyInstance.GetTransform();
                            if (elementTransform != null && elementTransform.BasisZ != null)
                            {
                                // Same room-or-space rule as the general test: the space's box is
                                // used before the room's, and an instance with neither is skipped.
                                Autodesk.Revit.DB.Mechanical.Space space = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetSpace(familyInstance);
                                Autodesk.Revit.DB.Architecture.Room room = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetRoom(familyInstance);
                                if (space != null || room != null)
                                {
                                    Autodesk.Revit.DB.BoundingBoxXYZ roomSpaceBoundingBox = null;
                                    if (space != null)
                                    {
                                        roomSpaceBoundingBox = space.get_BoundingBox(null);
                                    }
                                    if (roomSpaceBoundingBox == null && room != null)
                                    {
                                        roomSpaceBoundingBox = room.get_BoundingBox(null);
                                    }
                                    if (roomSpaceBoundingBox != null)
                                    {
                                        Autodesk.Revit.DB.Outline outline = new Outline(roomSpaceBoundingBox.Min, roomSpaceBoundingBox.Max);
                                        if (outline != null)
                                        {
                                            Autodesk.Revit.DB.BoundingBoxIntersectsFilter outlineFilter = new Autodesk.Revit.DB.BoundingBoxIntersectsFilter(outline);
                                            if (outlineFilter != null)
                                            {
                                                Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(familyInstance.Document);
                                                // The same bounding-box pre-filter as the general
                                                // test limits the candidates to the spatial
                                                // element's box.
                                                ICollection<ElementId> containedElementIds = collector.WherePasses(outlineFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();
                                                if (containedElementIds != null && containedElementIds.Count > 0)
                                                {
                                                    // The location point is the base centre of the
                                                    // cylinder.
                                                    Autodesk.Revit.DB.XYZ centerPoint = (familyInstance.Location as Autodesk.Revit.DB.LocationPoint).Point;

                                                    // The local named max holds the box's Min corner and
                                                    // min holds its Max corner. pmax is therefore
                                                    // (Max.X, Max.Y, Min.Z), and its distance to Min is
                                                    // the plan diagonal. Example: Min (0,0,0) and Max
                                                    // (3,4,1) give pmax (3,4,0), a diagonal of 5 and a
                                                    // radius of 2.5. With defaultRadius 3, the radius
                                                    // becomes 3.
                                                    double sprayerHeight = defaultRadius;
                                                    XYZ max = boundingBox.Min;
                                                    XYZ min = boundingBox.Max;
                                                    XYZ pmax = new XYZ(min.X, min.Y, max.Z);
                                                    sprayerHeight = pmax.DistanceTo(max);
                                                    sprayerHeight = sprayerHeight / 2;
                                                    if (sprayerHeight < defaultRadius)
                                                    {
                                                        sprayerHeight = defaultRadius;
                                                    }
                                                    // pmin is (Min.X, Min.Y, Max.Z), so its distance to
                                                    // Min is the box's vertical size. In the example
                                                    // above, height is 1.
                                                    XYZ pmin = new XYZ(max.X, max.Y, min.Z);
                                                    double height = pmin.DistanceTo(max);

                                                    CurveLoop loop1 = new CurveLoop();
                                                    XYZ center = centerPoint;
                                                    Autodesk.Revit.ApplicationServices.Application application = familyInstance.Document.Application;
                                                    // Two half arcs, 0 to π and π to 2π, in the world XY
                                                    // plane join into one closed circle, which the
                                                    // extrusion needs as a closed loop.
                                                    Autodesk.Revit.DB.Arc arc01 = application.Create.NewArc(center, sprayerHeight, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);

                                                    Autodesk.Revit.DB.Arc arc02 = application.Create.NewArc(center, sprayerHeight, Math.PI, 2.0 * Math.PI, XYZ.BasisX, XYZ.BasisY);

                                                    loop1.Append(arc01);
                                                    loop1.Append(arc02);

                                                    List<CurveLoop> curveLoopList = new List<CurveLoop>();
                                                    curveLoopList.Add(loop1);
                                                    // The circle is extruded by height along the
                                                    // instance's Z axis, giving the test cylinder.
                                                    Solid solid = Autodesk.Revit.DB.GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, elementTransform.BasisZ, height);
                                                    FilteredElementCollector intersectCollector = new FilteredElementCollector(familyInstance.Document, containedElementIds);
                                                    List<ElementId> excludingList = new List<ElementId>();
                                                    PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS hostData = null;
                                                    // Host lookup and host exclusion share one try. A
                                                    // failure in either still leaves the instance itself
                                                    // excluded below.
                                                    try
                                                    {
                                                        hostData = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetHostData(familyInstance);
                                                        if (hostData != null && hostData.HostElement != null && hostData.HostElement.Id != null && hostData.HostElement.Id != ElementId.InvalidElementId)
                                                        {
                                                            excludingList.Add(hostData.HostElement.Id);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    excludingList.Add(familyInstance.Id);
                                                    intersectCollector.Excluding(excludingList);

                                                    ElementIntersectsSolidFilter solidFilter = new ElementIntersectsSolidFilter(solid);
                                                    // Exact pass against the cylinder over the
                                                    // pre-filtered, host- and self-excluded candidates.
                                                    IList<Autodesk.Revit.DB.Element> intersectCollectorResult = intersectCollector.WherePasses(solidFilter).ToElements();
                                                    if (intersectCollectorResult != null && intersectCollectorResult.Count > 0)
                                                    {
                                                        // Created only when there is a hit, so a null list
                                                        // passed in stays null when nothing meets the
                                                        // cylinder.
                                                        if (intersectingElements == null)
                                                        {
                                                            intersectingElements = new List<Autodesk.Revit.DB.Element>();
                                                        }
                                                        foreach (Autodesk.Revit.DB.Element solidIntersectingElement in intersectCollectorResult)
                                                        {
                                                            try
                                                            {
                                                                // Besides the duplicate check, a hit carrying the
                                                                // sprinkler's own id is skipped.
                                                                if (solidIntersectingElement != null && solidIntersectingElement.Id != null && solidIntersectingElement.Id != ElementId.InvalidElementId && solidIntersectingElement.Id.IntegerValue != element.Id.IntegerValue
                                                                    && !storageIntersectingElements.Contains(solidIntersectingElement.Id.IntegerValue))
                                                                {
                                                                    intersectingElements.Add(solidIntersectingElement);
                                                                    storageIntersectingElements.Add(solidIntersectingElement.Id.IntegerValue);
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
        /// Flattens the results into ElementRelations, with one row per interfering pair, and
        /// AditionalInfo, with one row per element-to-space entry. Example: A with interferers B
        /// and C gives the rows (A,B) and (A,C). When the dictionary is null or empty, neither
        /// table is rebuilt, so both keep their previous values.
        /// </summary>
        public void GenerateTables()
        {
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                ElementRelations = new DataTable();
                // A failure while adding relation rows is swallowed and keeps the rows added so
                // far. AditionalInfo is still built afterwards.
                try
                {
                    // Columns added without a type are string columns, so UniqueId values are
                    // stored as text.
                    ElementRelations.Columns.Add("ElementID");
                    ElementRelations.Columns.Add("JoinsToElementID");
                    foreach(KeyValuePair<Autodesk.Revit.DB.Element,List<Autodesk.Revit.DB.Element>> keyValuePair in _elementIntersectionDictionary)
                    {
                        // Entries with a null key or no interferers add no rows.
                        if(keyValuePair.Key != null && keyValuePair.Value != null && keyValuePair.Value.Count>0)
                        {
                            foreach(Autodesk.Revit.DB.Element intersectElement in keyValuePair.Value)
                            {
                                ElementRelations.Rows.Add(keyValuePair.Key.UniqueId,intersectElement.UniqueId);
                            }
                        }
                    }
                }
                catch
                {
                    
                }
                AditionalInfo = new DataTable();
                AditionalInfo.Columns.Add("UNIQUE_ID", typeof(string));
                AditionalInfo.Columns.Add("SpatialElementId", typeof(int));
                // elementSpaceDictionary must be non-null here, because it is enumerated directly
                // and outside any try.
                foreach(KeyValuePair<int,int> keyValuePair in elementSpaceDictionary)
                {
                    // An entry whose element id no longer resolves in the active document produces
                    // no row.
                    Autodesk.Revit.DB.Element currentElement = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document,keyValuePair.Key);

                    if(currentElement!= null)
                    {
                        AditionalInfo.Rows.Add(currentElement.UniqueId, keyValuePair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Metodo para obtener elementos de Familia seleccionados
        /// </summary>
        public List<Autodesk.Revit.DB.Element> GetSelectedFamilyInstance
        {
            // Returns the list itself, not a copy, so changes made through it affect the next
            // InvokeInterferenceCheck.
            get { return _selectedFamilyInstances; }
        }

        public Dictionary<Autodesk.Revit.DB.Element,List<Autodesk.Revit.DB.Element>> GetElementIntersectionDictionary
        {
            // The same dictionary the form receives in ShowInterferenceCheckData. Each
            // InvokeInterferenceCheck replaces it with a new one.
            get { return _elementIntersectionDictionary; }
            set { _elementIntersectionDictionary = value; }
        }

        /// <summary>
        /// Metodo para establecer familias
        /// </summary>
        public List<Autodesk.Revit.DB.Element> SetSelectedFamilyInstance
        {
            // Lets the refresh callback supply its element list without going through the
            // selection steps of InitializeInterferenceCheck.
            set { _selectedFamilyInstances = value; }
        }


        /// <summary>
        /// Native call the Idling handler uses to bring each Revit main window to the front after
        /// the modeless form closes.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Funcion para inicializar la comprobación de la interferencia
        /// </summary>
        /// <param name="canceled">Indica si el usuario ha cancelado el proceso de selección</param>
        /// <param name="filter">Filtro de seleccion</param>
        /// <param name="useSelectionBySpace">Indica si se debe extraer los eleementos que se han seleccionado que pertenecen a un espacio y sus categorias</param>
        public void InitializeInterferenceCheck(ref bool canceled,ISelectionFilter filter=null,bool useSelectionBySpace=false, I_InterferenceElementFillManager selectedElementFillManager=null, I_InterferenceRun interferenceRunManager=null)
        {
            // Null arguments fall back to a family-instance filter, the standard fill manager and
            // the family-instance run manager. Both manager fields are replaced on every call.
            if (filter == null)
            {
                filter = new PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.FamilyInstanceFilter();
            }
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
                InterferenceRunManager = new FamilyInstnaceInterferenceRun();
            }
            else
            {
                InterferenceRunManager = interferenceRunManager;
            }
            // canceled is reset and the element list is emptied, so each call starts a new
            // selection and drops the elements of an earlier call.
            canceled = false;
            _selectedFamilyInstances = new List<Autodesk.Revit.DB.Element>();
            // An existing selection is used first. Elements that fail the filter are ignored, and
            // on the default path so are those outside any room or space.
            if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                if (!useSelectionBySpace)
                {
                    ExtractSelectedElementsWhichHasRoomSpace(filter);
                }
                else
                {
                    ExtractSelectedElementsInRoomSpace(filter);
                }
            }
            // The prompt repeats while nothing has been collected. canceled is reset each round,
            // so only the latest prompt's cancel counts.
            while (_selectedFamilyInstances.Count == 0)
            {
                canceled = false;
                Autodesk.Revit.DB.Element selectedElement = PelreLia.Revit.BID.ExtentionsLC.Utilities.SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, filter, statusPrompt, ref canceled);
                if (selectedElement != null)
                {
                    // The picked element must lie in a space or a room, the same test the default
                    // extraction uses.
                    Autodesk.Revit.DB.Mechanical.Space space = ElementInfoCS.GetSpace(selectedElement);
                    Autodesk.Revit.DB.Architecture.Room room = ElementInfoCS.GetRoom(selectedElement);
                    if (space != null || room != null)
                    {
                        // The pick is added to the document selection, and extraction then reads
                        // the whole selection, so elements already selected are considered again
                        // together with it.
                        _commandData.Application.ActiveUIDocument.Selection.Elements.Add(selectedElement);
                        if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                        {
                            if (!useSelectionBySpace)
                            {
                                ExtractSelectedElementsWhichHasRoomSpace(filter);
                                // The loop ends after one extraction even when it yields nothing.
                                // A caller must check GetSelectedFamilyInstance as well as
                                // canceled.
                                break;
                            }
                            else
                            {
                                ExtractSelectedElementsInRoomSpace(filter);
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // OK on the "no room or space" message prompts again. Cancel leaves the
                        // loop with canceled still false and no elements.
                        if (MessageBox.Show(Ac.Mui.Localization.GetString("messageSpaceRoomNotFoundForInterference"), Ac.Mui.Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK)
                        {
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // A null pick without a cancel simply prompts again.
                    if (canceled)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Metodo que realiza la comprobación de la interferencia
        /// </summary>
        public void InvokeInterferenceCheck()
        {
            // An empty or null list does nothing and leaves the previous results dictionary as it
            // was.
            if (_selectedFamilyInstances != null && _selectedFamilyInstances.Count > 0)
            {
                try
                {
                    // Metric documents always get 2 as the sprinkler default radius, replacing any
                    // earlier value. A failure while reading the unit system keeps the current
                    // value.
                    if (_commandData != null && _commandData.Application.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.METRIC)
                    {
                        DefaultRadius = 2;
                    }
                }
                catch
                { 
                   
                }
                // The progress window wraps the whole run and is hidden after the loop.
                Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("commandInterferenceCheck"), true);
                // A new dictionary for each run, so earlier results are replaced, not merged.
                _elementIntersectionDictionary = new Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>();
                int currentIndex = 1;
                // The space-to-candidates cache is filled before the loop, so the run manager can
                // reuse one candidate list for all elements in the same room or space.
                FillSpaceElementsDictionary();
                foreach (Autodesk.Revit.DB.Element element in _selectedFamilyInstances)
                {
                    // Elements without a category are skipped but still advance the progress
                    // index.
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        // For the third of ten elements, the text is "3/10" followed by the
                        // element's name and its integer id.
                        Ac.Gui.Forms.Progress.SetStatus(currentIndex + "/" + _selectedFamilyInstances.Count + " " + element.Name + " ID : " + element.Id.IntegerValue);
                        List<Autodesk.Revit.DB.Element> intersectingElements = null;
                        // Sprinklers use the cylinder test with DefaultRadius. All other elements use the
                        // solid-based test.
                        if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                        {
                            // The run manager receives both maps, so it can look up the element's
                            // room or space and that space's candidate ids.
                            InterferenceRunManager.RunInterferenceCheckForSelectedSprinkler(element, ref intersectingElements, DefaultRadius, elementSpaceDictionary, spaceElementsDictionary);
                        }
                        else
                        {
                            InterferenceRunManager.RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                        }
                        if (intersectingElements != null && intersectingElements.Count > 0)
                        {
                            // Only elements with at least one interferer are added, so the
                            // dictionary can be empty after a full run.
                            _elementIntersectionDictionary.Add(element, intersectingElements);
                        }
                    }
                    currentIndex++;
                }
                Ac.Gui.Forms.Progress.Hide(true);
            }
        }

        /// <summary>
        /// Fills spaceElementsDictionary for each distinct room or space id among the values of
        /// elementSpaceDictionary, using the same bounding-box query as the element tests. Ids
        /// already cached are skipped, so a reused instance keeps its earlier candidate lists.
        /// </summary>
        private void FillSpaceElementsDictionary()
        {
            if (spaceElementsDictionary == null)
            {
                spaceElementsDictionary = new Dictionary<int, List<ElementId>>();
            }
            foreach(KeyValuePair<int,int> elementSpaceKeyValuePair in elementSpaceDictionary)
            {
                if(!spaceElementsDictionary.ContainsKey(elementSpaceKeyValuePair.Value))
                {
                    try
                    {
                        // A value that is not a spatial element, or any failure, leaves that id
                        // uncached.
                        Autodesk.Revit.DB.SpatialElement spatialElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, elementSpaceKeyValuePair.Value) as Autodesk.Revit.DB.SpatialElement;
                        if(spatialElement!=null)
                        {
                            var boundingBox = spatialElement.get_BoundingBox(null);
                            if(boundingBox != null)
                            {
                                Autodesk.Revit.DB.Outline outline = new Outline(boundingBox.Min, boundingBox.Max);
                                if(outline!=null)
                                {
                                    Autodesk.Revit.DB.BoundingBoxIntersectsFilter outlineFilter = new Autodesk.Revit.DB.BoundingBoxIntersectsFilter(outline);
                                    if (outlineFilter != null)
                                    {
                                        Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                                        ICollection<ElementId> containedElementIds = collector.WherePasses(outlineFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();
                                        // A spatial element whose box meets no elements is not
                                        // added, so lookups for it find no key.
                                        if (containedElementIds != null && containedElementIds.Count > 0)
                                        {
                                            spaceElementsDictionary.Add(elementSpaceKeyValuePair.Value, containedElementIds.ToList());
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
        /// Metodo para eliminar los elementos redundantes que se encuentran en el diccionario de interferecia y resultados
        /// </summary>
        /// <param name="onlyOneWithAnother">Parametro para eliminar solo los elementos que interfieren entre si(1 con 1)</param>
        public void EliminateRedundantInterferenceElements( bool onlyOneWithAnother = true)
        {
            // Two entries count as the same interference when the sorted ids of the key plus its
            // interferers are equal. With onlyOneWithAnother, only pairs qualify: A:{B} and B:{A}
            // both give [A,B], so B's entry is removed and A's kept. Without it, groups such as
            // A:{B,C} and C:{A,B} also collapse into one.
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                // Removals are collected first and applied after both loops, because removing from
                // a dictionary while enumerating it throws.
                HashSet<Autodesk.Revit.DB.Element> remove_hash = new HashSet<Autodesk.Revit.DB.Element>();
                foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> element in _elementIntersectionDictionary)
                {
                    try
                    {
                        // An entry already marked for removal is not used as a reference, so in
                        // each matching group the first entry enumerated survives.
                        if (element.Key.Id != null && !remove_hash.Contains(element.Key) && element.Value != null)
                        {
                            List<int> ids = new List<int>();
                            ids.Add(element.Key.Id.IntegerValue);
                            foreach(Autodesk.Revit.DB.Element interferenceElement in element.Value)
                            {
                                ids.Add(interferenceElement.Id.IntegerValue);
                            }
                            if (ids != null && ids.Count > 0)
                            {
                                // Sorting makes the comparison independent of which element is the
                                // key and of the order of the interferers.
                                ids = ids.OrderBy(k => k).ToList();
                                foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> elementX in _elementIntersectionDictionary)
                                {
                                    try
                                    {
                                        // An entry is not compared with itself, matched by id.
                                        if (elementX.Key.Id != null && elementX.Key.Id.IntegerValue != element.Key.Id.IntegerValue && elementX.Value != null)
                                        {
                                            List<int> ids2 = new List<int>();
                                            ids2.Add(elementX.Key.Id.IntegerValue);
                                            foreach (Autodesk.Revit.DB.Element interferenceElement in elementX.Value)
                                            {
                                                ids2.Add(interferenceElement.Id.IntegerValue);
                                            }
                                            if (ids2 != null && ids2.Count > 0)
                                            {
                                                ids2 = ids2.OrderBy(k => k).ToList();
                                                if (!onlyOneWithAnother)
                                                {
                                                    // Any size of group is matched in this mode, as long
                                                    // as the sorted id lists are identical.
                                                    if (ids.SequenceEqual(ids2) && !remove_hash.Contains(elementX.Key))
                                                    {
                                                        remove_hash.Add(elementX.Key);
                                                    }
                                                }
                                                else
                                                {
                                                    // A count of 2 means exactly one key and one
                                                    // interferer. Larger groups are left alone in this
                                                    // mode.
                                                    if (ids.Count == 2 && ids2.Count == 2 && ids.SequenceEqual(ids2) && !remove_hash.Contains(elementX.Key))
                                                    {
                                                        remove_hash.Add(elementX.Key);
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
                // Each marked key is removed once. The ContainsKey check keeps a repeated removal
                // harmless.
                if(remove_hash!=null && remove_hash.Count>0)
                {
                    foreach (Autodesk.Revit.DB.Element element in remove_hash)
                    {
                        if (_elementIntersectionDictionary.ContainsKey(element))
                        {
                            _elementIntersectionDictionary.Remove(element);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Metodo para representar Datos de la comprobación de la interferencia
        /// </summary>
        public void ShowInterferenceCheckData( bool createTransaction=false)
        {
            // ShowDialog blocks until the user closes the form, after which the Idling handler
            // reopens the same form modeless. With no results only a message box is shown and
            // nothing is hooked.
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0 && _commandData != null)
            {
                Autodesk.Revit.DB.Transaction transaction = null;
                // With createTransaction, the modal dialog runs inside an open transaction. After
                // the dialog returns, the transaction is committed if still started and then
                // disposed.
                if (createTransaction)
                {
                    transaction = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document);
                    transaction.Start(Ac.Mui.Localization.GetString("commandInterferenceCheck"));
                }
                modifyForm = new Controls.MODIFY2_TEST();
                bool check = false;
                modifyForm.Text = Ac.Mui.Localization.GetString("commandInterferenceCheck");
                modifyForm.Name = "InterferenceCheckForm";
                // check is false here, so the pick-categories button call always receives true.
                if (!check)
                {
                    modifyForm.DissablePickCategoriesButton(!check);
                }
                revitApp = _commandData.Application;
                // Hooked before the dialog opens. The handler does nothing while the form is
                // visible and acts only once the form is hidden.
                revitApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
                if (modifyForm != null && modifyForm.elementBrowser != null && modifyForm.elementBrowser.bidBrowser != null && modifyForm.elementBrowser.bidBrowser.buttonConfigureGrouping != null)
                {
                    try
                    {
                        // Applied only when the browser and its grouping button exist. Errors here
                        // are swallowed so the form still opens.
                        modifyForm.buttonAdjustView.Visible = false;
                        modifyForm.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;
                    }
                    catch
                    { 
                    
                    }
                }
                modifyForm._createAdditionalMenuForDataReader = false;
                modifyForm.MinimizeFormOnAdjustView = true;
                modifyForm.RefreshActiveViewAfterFormIsActivated = true;
                modifyForm.FormController = new PelreLia.Revit.BID.ExtentionsLC.Utilities.Modify2CommonCommandsForInterference();
                // The configuration controller gets its own sort/filter controller before it is
                // handed to the form.
                Modless_MulticonfigurationController formMulticonfigurationController = new Modless_MulticonfigurationController("I_MC");
                SortFilterController2 modifySortFilterController = new SortFilterController2("I_MC\\_ISF");
                formMulticonfigurationController.SortFilterController = modifySortFilterController;
                // When the document has a selection, the sort/filter controller is told not to
                // work from the selection.
                if (_commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    modifySortFilterController.FromSelection = false;
                }
                modifyForm.FormMultiConfigurationController = formMulticonfigurationController;
                // The form receives the live results dictionary, space map, run manager and
                // tables, not copies.
                modifyForm.ShowDialog(_commandData, _elementIntersectionDictionary, elementSpaceDictionary, InterferenceRunManager, "InterferenceCheck_SelectedParameters.xml", ElementRelations, AditionalInfo);
                if (transaction != null)
                {
                    if (transaction.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                    {
                        transaction.Commit();
                    }
                    transaction.Dispose();
                }
                // Set only after ShowDialog returns, so the first idle after the modal dialog
                // reopens the form modeless.
                CanShowForm = true;
            }
            else
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageNoInterference"), Ac.Mui.Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Idling handler, active only while the form exists and is hidden. The first hidden state,
        /// right after the modal dialog, reopens the form modeless and registers the updater. The
        /// next hidden state, once the modeless form is closed, ends the session.
        /// </summary>
        void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (modifyForm != null && modifyForm.Visible == false)
            {
                if (CanShowForm == true)
                {
                    // Cleared before showing, so the modeless form is opened only once per
                    // session.
                    CanShowForm = false;
                    // The updater is registered before the modeless form appears, so model changes
                    // made while it is open trigger the refresh callback.
                    RegisterUpdater();
                    modifyForm.Show(new PelreLia.Revit.BID.ExtentionsLC.Utilities.FormWrapper());
                    try
                    {
                        // All grid rows are selected right after showing. A failure is ignored.
                        modifyForm.elementBrowser.bidBrowser.dataGridView.SelectAll();
                    }
                    catch
                    { 
                    
                    }
                }
                else
                {
                    // Every process named Revit is brought to the front. A handle that fails is
                    // skipped.
                    Process[] procs = Process.GetProcessesByName("Revit");
                    if (procs != null)
                    {
                        if (procs.Count() > 0)
                        {
                            foreach (Process proc in procs)
                            {
                                try
                                {
                                    SetForegroundWindow(proc.MainWindowHandle);
                                }
                                catch 
                                { 
                                
                                }
                            }
                        }
                    }
                    // The form is dropped and the handler removed. A new delegate over the same
                    // method and target removes the original subscription, because delegates
                    // compare by target and method.
                    modifyForm = null;
                    revitApp.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
                    if (_commandData != null)
                    {
                        try
                        {
                            // Errors during unregistration are swallowed.
                            InterferenceCheckUpdater.UnregisterUpdater(_commandData.Application.ActiveAddInId);
                        }
                        catch
                        {
                        
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// Collects the ids of every tested element and every interferer and gives them to an
        /// InterferenceCheckUpdater whose refresh callback is CallbackfRefresh. An element listed
        /// under several keys is added more than once. Nothing is registered when the results are
        /// empty, and any failure is swallowed.
        /// </summary>
        private void RegisterUpdater()
        {
            if (_commandData != null && _elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                try
                {
                    List<ElementId> registerElementsList = new List<ElementId>();
                    foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> element in _elementIntersectionDictionary)
                    {
                        try
                        {
                            // An id that cannot be read skips only that element.
                            registerElementsList.Add(element.Key.Id);
                        }
                        catch
                        { 
                        
                        }
                        if (element.Value != null && element.Value.Count > 0)
                        {
                            foreach (Autodesk.Revit.DB.Element element2 in element.Value)
                            {
                                try
                                {
                                    registerElementsList.Add(element2.Id);
                                }
                                catch
                                { 
                                
                                }
                            }
                        }
                    }
                    // callbackRefresh is assigned after the instance registration call and before
                    // the static registration with the add-in id.
                    EventHandler callback = new EventHandler(CallbackfRefresh);
                    InterferenceCheckUpdater updater = new InterferenceCheckUpdater(_commandData.Application.ActiveAddInId);
                    updater._document = _commandData.Application.ActiveUIDocument.Document;
                    updater.elementIds = registerElementsList;
                    updater.RegisterUpdater(updater);
                    updater.callbackRefresh = callback;
                    InterferenceCheckUpdater.RegisterUpdater(_commandData.Application.ActiveAddInId);
                }
                catch
                {
                
                }
            }
        }

        /// <summary>
        /// Refresh after model changes. It rebuilds the element list from the form, reruns the full
        /// check on a new instance with the form's run manager, and pushes the new dictionary,
        /// tables and space map into the browser. An empty result clears the browser list, and any
        /// failure is swallowed and leaves the form as it was.
        /// </summary>
        protected virtual void CallbackfRefresh(object sender, EventArgs e)
        {
            if (modifyForm != null && modifyForm.Visible == true)
            {
                try
                {
                    if (modifyForm.elementBrowser.bidBrowser.ElementsDictionary != null && modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Count > 0)
                    {
                        // Keeps current keys whose Id can still be read. An element whose Id read
                        // throws is dropped.
                        List<Autodesk.Revit.DB.Element> retainedElements = new List<Autodesk.Revit.DB.Element>(modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Count);
                        foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> element in modifyForm.elementBrowser.bidBrowser.ElementsDictionary)
                        {
                            if (element.Key != null)
                            {
                                bool isValid = true;
                                try
                                {
                                    Autodesk.Revit.DB.ElementId id = element.Key.Id;
                                }
                                catch
                                {
                                    isValid = false;
                                }
                                if (isValid)
                                {
                                    retainedElements.Add(element.Key);
                                }
                            }
                        }
                        // Elements in mainInterferenceCheckElements that are not current keys are
                        // added as well, so elements missing from the current result are tested
                        // again.
                        if (modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements != null && modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements.Count > 0)
                        {
                            foreach (KeyValuePair<int, Autodesk.Revit.DB.Element> element in modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements)
                            {
                                bool isValid = true;
                                try
                                {
                                    // Current keys are not added a second time, so each key enters
                                    // the list once through this path.
                                    if (modifyForm.elementBrowser.bidBrowser.ElementsDictionary.ContainsKey(element.Value))
                                    {
                                        isValid = false;
                                    }
                                    Autodesk.Revit.DB.ElementId id = element.Value.Id;
                                }
                                catch
                                {
                                    isValid = false;
                                }
                                if (isValid)
                                {
                                    retainedElements.Add(element.Value);
                                }
                            }
                        }
                        if (retainedElements != null && retainedElements.Count > 0)
                        {
                            Dictionary<int, int> space_element_dictionary = modifyForm.elementBrowser.bidBrowser.elementSpaceDictionary;
                            // The element-to-space map is updated through the ref argument before
                            // the rerun, and the same map is later written back to the browser.
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.Modify2CommonCommandsForInterference.UpdateSpaceDependenceOfElemenets(ref space_element_dictionary, modifyForm.elementBrowser.commandData);
                            // A new instance leaves this one untouched. Its
                            // spaceElementsDictionary starts null, so the candidate cache is
                            // rebuilt from the current model.
                            InterferenceCheckUtilities interferenceCheckUtilities = new InterferenceCheckUtilities(modifyForm.elementBrowser.commandData);
                            interferenceCheckUtilities.SetSelectedFamilyInstance = retainedElements;
                            interferenceCheckUtilities.InterferenceRunManager = modifyForm.elementBrowser.bidBrowser.InterferenceRunManagerTable;
                            interferenceCheckUtilities.elementSpaceDictionary = space_element_dictionary;
                            interferenceCheckUtilities.InvokeInterferenceCheck();
                            // Uses the default, pairs-only redundancy removal.
                            interferenceCheckUtilities.EliminateRedundantInterferenceElements();
                            if (interferenceCheckUtilities.GetElementIntersectionDictionary != null && interferenceCheckUtilities.GetElementIntersectionDictionary.Count > 0)
                            {
                                // Tables are generated only for a non-empty result, because
                                // GenerateTables does nothing otherwise.
                                interferenceCheckUtilities.GenerateTables();
                                modifyForm.elementBrowser.bidBrowser.elementSpaceDictionary = space_element_dictionary;
                                modifyForm.elementBrowser.bidBrowser.ElementsDictionary = interferenceCheckUtilities.GetElementIntersectionDictionary;
                                modifyForm.elementBrowser.bidBrowser.ElementRelations = interferenceCheckUtilities.ElementRelations;
                                modifyForm.elementBrowser.bidBrowser.AdditionalInfo = interferenceCheckUtilities.AditionalInfo;
                                modifyForm.elementBrowser.RegenerateTreeInterferenceWithTable(false);
                            }
                            else
                            {
                                // No interferers remain, so the browser list is cleared while its
                                // tables and space map keep their earlier values.
                                modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Clear();
                                modifyForm.elementBrowser.RegenerateTreeInterferenceWithTable(false);
                            }
                        }
                        else
                        {
                            // No element survived the validity checks, so the browser list is
                            // cleared and the tree is rebuilt empty.
                            modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Clear();
                            modifyForm.elementBrowser.RegenerateTreeInterferenceWithTable(false);
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Extraer las instancias de familias que se encuentran dentro del espacio
        /// </summary>
        private void ExtractSelectedElementsWhichHasRoomSpace(ISelectionFilter filter)
        {
            // A null filter means nothing is extracted.
            if (filter != null)
            {
                foreach (Autodesk.Revit.DB.Element element in _commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    if (filter.AllowElement(element))
                    {
                        Autodesk.Revit.DB.Mechanical.Space space = ElementInfoCS.GetSpace(element);
                        Autodesk.Revit.DB.Architecture.Room room = ElementInfoCS.GetRoom(element);
                        if (space != null || room != null)
                        {
                            // Only elements that pass the filter and lie in a space or a room are
                            // kept, in selection order.
                            _selectedFamilyInstances.Add(element);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extraer las instancias de familias que se encuentran dentro del espacio
        /// </summary>
        private void ExtractSelectedElementsInRoomSpace(ISelectionFilter filter)
        {
            // Groups the filtered selection by room or space, collects categories, then lets the
            // fill manager decide the final element list and element-to-space map.
            Dictionary<int, List<Autodesk.Revit.DB.Element>> spatialElementSelectedElementsList = null;
            Dictionary<int, Autodesk.Revit.DB.SpatialElement> spatialElementsDictionary =null;
            FillInitialInformationOfSpacesAndNumberOfElementsInEachSpace(ref spatialElementSelectedElementsList, ref spatialElementsDictionary, filter);
            FillSelectedElemensListBySeletionInSpace(spatialElementSelectedElementsList, spatialElementsDictionary);
        }

        private void FillSelectedElemensListBySeletionInSpace(Dictionary<int, List<Autodesk.Revit.DB.Element>> spatialElementSelectedElementsList, Dictionary<int, Autodesk.Revit.DB.SpatialElement> spatialElementsDictionary)
        {
            // Nothing happens when no selected element passed the filter, which leaves the element
            // list empty.
            if (spatialElementSelectedElementsList != null && spatialElementSelectedElementsList.Count > 0)
            {
                if (ForSearchInSpatialElementUseSelectedElementsCategories)
                {
                    // In this mode, categories from the current selection are always added to the
                    // existing list.
                    FillSpatialElementCategoriesList(spatialElementSelectedElementsList);
                }
                else if (!ForSearchInSpatialElementUseSelectedElementsCategories)
                {
                    // In this mode, caller-set categories are kept, and the selection fills the
                    // list only when it is null or empty.
                    if (spatialElementCategories == null || (spatialElementCategories != null && spatialElementCategories.Count == 0))
                    {
                        FillSpatialElementCategoriesList(spatialElementSelectedElementsList);
                    }
                }
                // The fill manager receives the element list and space map by ref, so it may
                // replace both.
                fillManager.FillSpatialElementCategoriesList(spatialCategoryElements, spatialElementsDictionary, ref _selectedFamilyInstances, ref elementSpaceDictionary, _commandData.Application.ActiveUIDocument.Document);
            }
        }

        /// <summary>
        /// Both dictionaries are created when the first element passes the filter, so they stay
        /// null when none does. Elements without a spatial element are left out but still cause
        /// creation.
        /// </summary>
        private void FillInitialInformationOfSpacesAndNumberOfElementsInEachSpace(ref Dictionary<int, List<Autodesk.Revit.DB.Element>> spatialElementSelectedElementsList,ref Dictionary<int, Autodesk.Revit.DB.SpatialElement> spatialElementsDictionary, ISelectionFilter filter)
        {
            foreach (Autodesk.Revit.DB.Element element in _commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (filter != null && filter.AllowElement(element))
                {
                    if (spatialElementSelectedElementsList == null)
                    {
                        spatialElementSelectedElementsList = new Dictionary<int, List<Autodesk.Revit.DB.Element>>();
                        spatialElementsDictionary = new Dictionary<int, SpatialElement>();
                    }
                    Autodesk.Revit.DB.SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(element, false);
                    if (spatialElement != null)
                    {
                        // Example: two lights in spatial element 101 and one in 205 give {101:
                        // [l1, l2], 205: [l3]}, with one SpatialElement stored per key.
                        if (spatialElementSelectedElementsList.ContainsKey(spatialElement.Id.IntegerValue))
                        {
                            spatialElementSelectedElementsList[spatialElement.Id.IntegerValue].Add(element);
                        }
                        else
                        {
                            spatialElementSelectedElementsList.Add(spatialElement.Id.IntegerValue, new List<Autodesk.Revit.DB.Element>() { element });
                            spatialElementsDictionary.Add(spatialElement.Id.IntegerValue, spatialElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the category list and the map from spatial element to category to elements from
        /// the grouped selection. The spatial element is looked up again for each element. Lists
        /// are only appended to, so repeated calls on one instance accumulate entries. Example:
        /// lights and ducts in 101 give {101: {lightCategory: [...], ductCategory: [...]}}.
        /// </summary>
        private void FillSpatialElementCategoriesList(Dictionary<int, List<Autodesk.Revit.DB.Element>> spatialElementSelectedElementsList)
        {
            foreach (KeyValuePair<int, List<Autodesk.Revit.DB.Element>> spatialElementSelectedElementsKeyValue in spatialElementSelectedElementsList)
            {
                if (spatialElementSelectedElementsKeyValue.Value != null && spatialElementSelectedElementsKeyValue.Value.Count > 0)
                {
                    foreach (Autodesk.Revit.DB.Element tempElement in spatialElementSelectedElementsKeyValue.Value)
                    {
                        if (tempElement != null && tempElement.Category != null && tempElement.Category.Id != null)
                        {
                            // Both collections are created together, and only when the category
                            // list is null. A list set by the caller is extended instead.
                            if (spatialElementCategories == null)
                            {
                                spatialElementCategories = new List<int>();
                                spatialCategoryElements = new Dictionary<int, Dictionary<int, List<Autodesk.Revit.DB.Element>>>();
                            }
                            Autodesk.Revit.DB.SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(tempElement, false);
                            if(spatialElement!=null)
                            {
                                // Each category id is listed once, however many elements share it.
                                if (!spatialElementCategories.Contains(tempElement.Category.Id.IntegerValue))
                                {
                                    spatialElementCategories.Add(tempElement.Category.Id.IntegerValue);
                                }
                                try
                                {
                                    // Inner maps and lists are created on first use, so a spatial
                                    // element or category with no elements never appears.
                                    if (!spatialCategoryElements.ContainsKey(spatialElement.Id.IntegerValue))
                                    {
                                        spatialCategoryElements.Add(spatialElement.Id.IntegerValue, new Dictionary<int, List<Autodesk.Revit.DB.Element>>());
                                    }
                                    if (!spatialCategoryElements[spatialElement.Id.IntegerValue].ContainsKey(tempElement.Category.Id.IntegerValue))
                                    {
                                        spatialCategoryElements[spatialElement.Id.IntegerValue].Add(tempElement.Category.Id.IntegerValue, new List<Autodesk.Revit.DB.Element>());

                                    }
                                    spatialCategoryElements[spatialElement.Id.IntegerValue][tempElement.Category.Id.IntegerValue].Add(tempElement);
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
