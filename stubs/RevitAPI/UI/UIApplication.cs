// Stand-in for the host's API (Revit), written from the add-in's calls: the session (UIApplication), the session during start-up (UIControlledApplication) and the active document's UI (UIDocument).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// A view of the session: every instance made for the same application shares its active document, add-in and events.
    /// </summary>
    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; private set; }

        public UIDocument ActiveUIDocument
        {
            get { return Application.ActiveDocument != null ? new UIDocument(Application.ActiveDocument) : null; }
        }

        /// <summary>
        /// The add-in whose command or application the host is running.
        /// </summary>
        public AddInId ActiveAddInId
        {
            get { return Application.ActiveAddInId; }
            internal set { Application.ActiveAddInId = value; }
        }

        public event EventHandler<IdlingEventArgs> Idling
        {
            add { Application.Idling += value; }
            remove { Application.Idling -= value; }
        }

        public event EventHandler<ViewActivatedEventArgs> ViewActivated
        {
            add { Application.ViewActivated += value; }
            remove { Application.ViewActivated -= value; }
        }

        internal void SetActiveDocument(Document document)
        {
            View previous = Application.ActiveDocument != null ? Application.ActiveDocument.ActiveView : null;
            Application.ActiveDocument = document;
            EventHandler<ViewActivatedEventArgs> handler = Application.ViewActivated;
            if (handler != null && document != null)
                handler(this, new ViewActivatedEventArgs(document, previous, document.ActiveView));
        }

        /// <summary>
        /// Raises Idling once; the host calls it while it waits on open modeless forms.
        /// </summary>
        internal bool HasIdlingHandlers
        {
            get { return Application.Idling != null; }
        }

        internal void RaiseIdling()
        {
            EventHandler<IdlingEventArgs> handler = Application.Idling;
            if (handler != null)
                handler(this, new IdlingEventArgs());
        }

        private static readonly Queue<Action> _posted = new Queue<Action>();

        /// <summary>
        /// Requests an add-in posted: Revit runs them once control returns to it, after the command or the event handler.
        /// </summary>
        internal static void Post(Action request)
        {
            _posted.Enqueue(request);
        }

        /// <summary>
        /// Runs the posted requests; the host calls it when a command returns and between the idle rounds of modeless windows.
        /// </summary>
        internal static void RunPostedRequests()
        {
            while (_posted.Count > 0)
                _posted.Dequeue()();
        }

        /// <summary>A new session posts nothing left from an earlier one.</summary>
        internal static void ClearPostedRequests()
        {
            _posted.Clear();
        }
    }

    public class UIControlledApplication
    {
        private readonly List<string> _tabs = new List<string>();
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        /// <summary>
        /// One for the session: the host sets ActiveAddInId before each add-in's OnStartup, so tabs are shared as in Revit.
        /// </summary>
        internal UIControlledApplication(ControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
        }

        public ControlledApplication ControlledApplication { get; private set; }

        public AddInId ActiveAddInId { get; internal set; }

        /// <summary>
        /// Tabs the add-ins created, in order.
        /// </summary>
        internal IList<string> Tabs { get { return _tabs; } }

        /// <summary>
        /// Every panel the add-ins created, in order.
        /// </summary>
        internal IList<RibbonPanel> Panels { get { return _panels; } }

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A tab named \"" + tabName + "\" already exists.");
            _tabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            return CreateRibbonPanel("Add-Ins", panelName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (tabName != "Add-Ins" && !_tabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("No tab named \"" + tabName + "\".");
            RibbonPanel panel = new RibbonPanel(tabName, panelName);
            _panels.Add(panel);
            return panel;
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }

        public UIApplication Application
        {
            get { return new UIApplication(Document.Application); }
        }

        public View ActiveView
        {
            get { return Document.ActiveView; }
        }

        public Autodesk.Revit.UI.Selection.Selection Selection
        {
            get { return new Autodesk.Revit.UI.Selection.Selection(Document); }
        }

        /// <summary>
        /// Nothing is drawn here: the view is always up to date.
        /// </summary>
        public void RefreshActiveView()
        {
        }

        public void ShowElements(ElementSet elements)
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (Element element in elements)
                ids.Add(element.Id);
            ShowElements(ids);
        }

        public void ShowElements(ICollection<ElementId> elementIds)
        {
            Console.Out.WriteLine("Show elements: " + string.Join(", ", new List<ElementId>(elementIds).ConvertAll(id => id.IntegerValue.ToString()).ToArray()));
        }

        public void ShowElements(Element element)
        {
            ShowElements(new List<ElementId> { element.Id });
        }

        /// <summary>
        /// Places one instance of the symbol at each preset point pick on the placement level, each in its own transaction as Revit does;
        /// with no point left the placement ends (cancelled if nothing was placed).
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            int placed = 0;
            while (true)
            {
                XYZ point;
                if (!Autodesk.Revit.UI.Selection.Selection.TryTakePoint("Place " + familySymbol.Name, out point))
                    break;
                Transaction transaction = new Transaction(Document, "Place " + familySymbol.Name);
                transaction.Start();
                Document.Create.NewFamilyInstance(point, familySymbol, PlacementLevel(), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                transaction.Commit();
                placed++;
            }
            if (placed == 0)
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user cancelled the placement.");
        }

        /// <summary>The level Revit's placement tools place on: the active view's level, else the lowest level.</summary>
        private Level PlacementLevel()
        {
            View view = Document.ActiveView;
            return view != null && view.GenLevel != null ? view.GenLevel
                : new FilteredElementCollector(Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).FirstOrDefault();
        }

        /// <summary>
        /// Posts the placement of the type, run when control returns to the host. A family symbol is placed as
        /// PromptForFamilyInstancePlacement does; a wall, pipe or duct type draws its curves from one point pick to
        /// the next, chained, on the placement level; a floor or roof type sketches a floor or a roof by footprint there whose
        /// boundary runs through the picks and closes back to the first. Ends with no point pick left.
        /// </summary>
        public void PostRequestForElementTypePlacement(ElementType elementType)
        {
            if (elementType == null)
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("elementType");
            FamilySymbol symbol = elementType as FamilySymbol;
            if (symbol == null && !(elementType is WallType) && !(elementType is FloorType) && !(elementType is RoofType) && !(elementType is Autodesk.Revit.DB.Plumbing.PipeType) && !(elementType is Autodesk.Revit.DB.Mechanical.DuctType))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element type can't be placed.");
            Document document = Document;
            UIApplication.Post(() =>
            {
                if (symbol != null)
                {
                    try
                    {
                        PromptForFamilyInstancePlacement(symbol);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                    }
                    return;
                }
                Level level = PlacementLevel();
                XYZ start;
                if (!Autodesk.Revit.UI.Selection.Selection.TryTakePoint("Place " + elementType.Name + ": start point", out start))
                    return;
                XYZ end;
                List<Curve> boundary = new List<Curve>();
                while (Autodesk.Revit.UI.Selection.Selection.TryTakePoint("Place " + elementType.Name + ": next point", out end))
                {
                    if (elementType is FloorType || elementType is RoofType)
                    {
                        boundary.Add(Line.CreateBound(start, end));
                        start = end;
                        continue;
                    }
                    Transaction transaction = new Transaction(document, "Place " + elementType.Name);
                    transaction.Start();
                    if (elementType is WallType)
                        document.Create.NewWall(Line.CreateBound(start, end), (WallType)elementType, level, 10.0, start.Z - (level == null ? 0.0 : level.Elevation), false, false);
                    else if (elementType is Autodesk.Revit.DB.Plumbing.PipeType)
                        document.Create.NewPipe(start, end, (Autodesk.Revit.DB.Plumbing.PipeType)elementType);
                    else
                        document.Create.NewDuct(start, end, (Autodesk.Revit.DB.Mechanical.DuctType)elementType);
                    transaction.Commit();
                    start = end;
                }
                // A sketch of fewer than three points closes no area: no floor or roof, as Escape.
                if (boundary.Count < 2)
                    return;
                boundary.Add(Line.CreateBound(start, boundary[0].GetEndPoint(0)));
                Transaction sketchTransaction = new Transaction(document, "Place " + elementType.Name);
                sketchTransaction.Start();
                if (elementType is FloorType)
                    document.Create.NewFloor(boundary, (FloorType)elementType, level);
                else
                    document.Create.NewFootPrintRoof(boundary, (RoofType)elementType, level);
                sketchTransaction.Commit();
            });
        }
    }
}
