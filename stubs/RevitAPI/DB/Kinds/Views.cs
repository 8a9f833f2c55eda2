// Stand-in for the host's API (Revit), written from the add-in's calls: views, sheets and text notes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined = 0, FloorPlan = 1, CeilingPlan = 2, Elevation = 3, ThreeD = 4, Schedule = 5, DrawingSheet = 6,
        ProjectBrowser = 7, Report = 8, DraftingView = 10, Legend = 11, SystemBrowser = 12, EngineeringPlan = 115,
        AreaPlan = 116, Section = 117, Detail = 118, CostReport = 119, LoadsReport = 120, PresureLossReport = 121,
        ColumnSchedule = 122, PanelSchedule = 123, Walkthrough = 124, Rendering = 125, Internal = 214
    }

    public enum ViewPlanType { FloorPlan = 1, CeilingPlan = 2 }

    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }

    public enum DetailLevels { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }

    [Flags]
    public enum TextAlignFlags
    {
        TEF_ALIGN_TOP = 0x0, TEF_ALIGN_LEFT = 0x0, TEF_ALIGN_BOTTOM = 0x1, TEF_ALIGN_MIDDLE = 0x2, TEF_ALIGN_RIGHT = 0x4, TEF_ALIGN_CENTER = 0x8
    }

    /// <summary>A view: its type, scale, crop box, and the elements and categories hidden in it.</summary>
    public class View : Element
    {
        internal readonly HashSet<ElementId> HiddenIds = new HashSet<ElementId>();
        internal readonly HashSet<ElementId> HiddenCategoryIds = new HashSet<ElementId>();
        private BoundingBoxXYZ _cropBox;
        private ViewType _viewType;

        protected internal View() { }

        public ViewType ViewType
        {
            get { return _viewType; }
            internal set { _viewType = value; }
        }

        public string ViewName
        {
            get { return Name; }
            set { Name = value; }
        }

        public int Scale { get; set; }

        public bool IsTemplate { get; internal set; }

        /// <summary>Kept, as in Revit, in the view's integer parameter VIEW_DETAIL_LEVEL (Coarse for a new view).</summary>
        public ViewDetailLevel DetailLevel
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL);
                return p == null ? ViewDetailLevel.Coarse : (ViewDetailLevel)p.AsInteger();
            }
            set
            {
                Parameter p = get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL);
                if (p == null)
                {
                    AddParameter("Detail Level", BuiltInParameter.VIEW_DETAIL_LEVEL, StorageType.Integer, (int)value);
                }
                else
                {
                    p.Set((int)value);
                }
            }
        }

        public ElementId AssociatedAssemblyInstanceId { get; internal set; }

        public Level GenLevel
        {
            get { return Document == null ? null : Document.GetElement(LevelId) as Level; }
        }

        public BoundingBoxXYZ CropBox
        {
            get { return _cropBox; }
            set { _cropBox = value; }
        }

        public bool CropBoxActive { get; set; }

        /// <summary>The crop box's origin, else the project origin.</summary>
        public XYZ Origin
        {
            get { return _cropBox != null && _cropBox.Transform != null ? _cropBox.Transform.Origin : XYZ.Zero; }
        }

        /// <summary>Towards the viewer: the crop box's Z axis, else up for plans.</summary>
        public XYZ ViewDirection
        {
            // ReadXml sets only the crop box's Min and Max, so the direction here comes from
            // whatever transform the box starts with; Revit gives each view its own direction,
            // horizontal for sections and elevations.
            get { return _cropBox != null && _cropBox.Transform != null ? _cropBox.Transform.BasisZ : XYZ.BasisZ; }
        }

        public void Hide(ElementSet elements)
        {
            foreach (Element e in elements)
            {
                HiddenIds.Add(e.Id);
            }
        }

        public void Unhide(ElementSet elements)
        {
            foreach (Element e in elements)
            {
                HiddenIds.Remove(e.Id);
            }
        }

        internal bool IsElementHidden(ElementId id)
        {
            return HiddenIds.Contains(id);
        }

        public bool getVisibility(Category category)
        {
            return !HiddenCategoryIds.Contains(category.Id);
        }

        /// <summary>Shows or hides the category in the view; a change is noted (and undone with its transaction).</summary>
        public void setVisibility(Category category, bool visible)
        {
            ElementId id = category.Id;
            if (visible != HiddenCategoryIds.Contains(id))
            {
                return;
            }
            Action apply = () => { if (visible) HiddenCategoryIds.Remove(id); else HiddenCategoryIds.Add(id); };
            apply();
            if (Document != null)
            {
                Document.NoteModified(this, "visibility of " + category.Name, visible ? "hidden" : "visible", visible ? "visible" : "hidden",
                    () => { if (visible) HiddenCategoryIds.Add(id); else HiddenCategoryIds.Remove(id); });
            }
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            ViewType vt;
            if (Enum.TryParse((string)e.Attribute("viewType") ?? "", out vt))
            {
                _viewType = vt;
            }
            Scale = (int?)e.Attribute("scale") ?? 100;
            IsTemplate = (bool?)e.Attribute("template") ?? false;
            AssociatedAssemblyInstanceId = new ElementId((int?)e.Attribute("assembly") ?? -1);
            XElement crop = e.Element("CropBox");
            if (crop != null)
            {
                _cropBox = new BoundingBoxXYZ();
                _cropBox.Min = KindXml.Point((string)crop.Attribute("min"));
                _cropBox.Max = KindXml.Point((string)crop.Attribute("max"));
            }
            foreach (XElement h in e.Elements("Hidden"))
            {
                HiddenIds.Add(new ElementId((int)h.Attribute("id")));
            }
            foreach (XElement h in e.Elements("HiddenCategory"))
            {
                HiddenCategoryIds.Add(new ElementId((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)h.Attribute("category"))));
            }
            if (get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL) == null)
            {
                DetailLevel = ViewDetailLevel.Coarse;
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("viewType", _viewType.ToString());
            e.SetAttributeValue("scale", Scale);
            if (IsTemplate)
            {
                e.SetAttributeValue("template", true);
            }
            if (AssociatedAssemblyInstanceId != null && AssociatedAssemblyInstanceId != ElementId.InvalidElementId)
            {
                e.SetAttributeValue("assembly", AssociatedAssemblyInstanceId.IntegerValue);
            }
            if (_cropBox != null)
            {
                e.Add(new XElement("CropBox", new XAttribute("min", KindXml.Format(_cropBox.Min)), new XAttribute("max", KindXml.Format(_cropBox.Max))));
            }
            foreach (ElementId id in HiddenIds)
            {
                e.Add(new XElement("Hidden", new XAttribute("id", id.IntegerValue)));
            }
            foreach (ElementId id in HiddenCategoryIds)
            {
                e.Add(new XElement("HiddenCategory", new XAttribute("category", (BuiltInCategory)id.IntegerValue)));
            }
        }

        internal void Init(ViewType viewType, string name)
        {
            _viewType = viewType;
            Scale = 100;
            AssociatedAssemblyInstanceId = ElementId.InvalidElementId;
            Name = name;
            DetailLevel = ViewDetailLevel.Coarse;
        }
    }

    public class View3D : View
    {
        protected internal View3D() { }

        /// <summary>The section box; null when none is set.</summary>
        public BoundingBoxXYZ SectionBox { get; set; }

    }

    public class ViewPlan : View
    {
        protected internal ViewPlan() { }

        /// <summary>The area scheme of an area plan (its AreaScheme element), else null.</summary>
        public AreaScheme AreaScheme
        {
            get
            {
                if (ViewType != ViewType.AreaPlan || Document == null)
                {
                    return null;
                }
                // This returns the first area scheme in the document whichever plan asks, so with
                // several schemes every area plan reports the same one; in Revit each area plan
                // reports the scheme it was created for.
                return Document.AllElements.OfType<AreaScheme>().FirstOrDefault();
            }
        }
    }

    public class ViewSection : View
    {
        protected internal ViewSection() { }
    }

    /// <summary>A sheet: the views placed on it, in a drawing area of the title block's size.</summary>
    public class ViewSheet : View
    {
        internal readonly List<KeyValuePair<ElementId, UV>> Placed = new List<KeyValuePair<ElementId, UV>>();

        protected internal ViewSheet() { }

        public string SheetNumber
        {
            get { Parameter p = LookupParameter("Sheet Number"); return p == null ? "" : p.AsString(); }
        }

        /// <summary>The drawing area in feet (an A1 sheet: 841 x 594 mm).</summary>
        public BoundingBoxUV Outline
        {
            // The size is fixed whatever title block is placed; Revit reports the sheet's actual
            // outline.
            get { return new BoundingBoxUV(0.0, 0.0, 841.0 / 304.8, 594.0 / 304.8); }
        }

        /// <summary>Places the view on the sheet; the sheet notes it as a change of its views.</summary>
        public void AddView(View view, UV location)
        {
            string before = PlacedText;
            KeyValuePair<ElementId, UV> placed = new KeyValuePair<ElementId, UV>(view.Id, location);
            // Nothing checks whether the view is already on this or another sheet; Revit rejects
            // placing a plan or section view that already sits on a sheet.
            Placed.Add(placed);
            if (Document != null)
            {
                Document.NoteModified(this, "Views", before, PlacedText, () => Placed.Remove(placed));
            }
        }

        private string PlacedText
        {
            get { return string.Join(", ", Placed.Select(p => p.Key.IntegerValue.ToString()).ToArray()); }
        }

        // <Placed view="21" at="0.5,0.3"/>: a view placed on the sheet at a point of its drawing area (feet).
        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            foreach (XElement p in e.Elements("Placed"))
            {
                double[] at = ((string)p.Attribute("at") ?? "0,0").Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Placed.Add(new KeyValuePair<ElementId, UV>(new ElementId((int)p.Attribute("view")), new UV(at[0], at[1])));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (KeyValuePair<ElementId, UV> p in Placed)
            {
                e.Add(new XElement("Placed", new XAttribute("view", p.Key.IntegerValue), new XAttribute("at", KindXml.Format(p.Value.U) + "," + KindXml.Format(p.Value.V))));
            }
        }

        public ElementSet Views
        {
            get
            {
                ElementSet set = new ElementSet();
                foreach (KeyValuePair<ElementId, UV> p in Placed)
                {
                    Element e = Document.GetElement(p.Key);
                    if (e != null)
                    {
                        set.Insert(e);
                    }
                }
                return set;
            }
        }
    }

    public class ViewSchedule : View
    {
        protected internal ViewSchedule() { }
    }

    public class ViewDrafting : View
    {
        protected internal ViewDrafting() { }
    }

    /// <summary>A tag annotation placed in a view.</summary>
    public class MarkedTag : Element
    {
        protected internal MarkedTag() { }
    }

    public class TextElement : Element
    {
        protected internal TextElement() { }
    }

    /// <summary>Text placed in a view.</summary>
    public class TextNote : TextElement
    {
        protected internal TextNote() { }

        public string Text { get; set; }

        public XYZ Coord
        {
            get
            {
                LocationPoint lp = Location as LocationPoint;
                return lp == null ? XYZ.Zero : lp.Point;
            }
        }

        public double Width { get; set; }

        /// <summary>Kept, as in Revit, in the note's integer parameter TEXT_ALIGN_VERT_HORZ.</summary>
        public TextAlignFlags Align
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.TEXT_ALIGN_VERT_HORZ);
                return p == null ? TextAlignFlags.TEF_ALIGN_LEFT : (TextAlignFlags)p.AsInteger();
            }
            internal set { AddParameter("Horizontal Align", BuiltInParameter.TEXT_ALIGN_VERT_HORZ, StorageType.Integer, (int)value); }
        }

        public TextNoteType TextNoteType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as TextNoteType; }
            set { ChangeTypeId(value.Id); }
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Text = (string)e.Attribute("text");
            if (get_Parameter(BuiltInParameter.TEXT_ALIGN_VERT_HORZ) == null)
            {
                Align = TextAlignFlags.TEF_ALIGN_LEFT;
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (Text != null)
            {
                e.SetAttributeValue("text", Text);
            }
        }
    }

    public class TextNoteType : ElementType
    {
        protected internal TextNoteType() { }
    }
}
