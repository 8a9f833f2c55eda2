// Stand-in for the host's API (Revit), written from the add-in's calls: MEP curves (pipes, ducts, cable trays), connectors and systems.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum Domain { DomainUndefined = 0, DomainHvac = 1, DomainElectrical = 2, DomainPiping = 3, DomainCableTrayConduit = 4 }

    public enum FlowDirectionType { Bidirectional = 0, In = 1, Out = 2 }

    public enum ConnectorType
    {
        Invalid = 0, End = 1, Curve = 2, Physical = 3, Reference = 4, BlankEnd = 5, NodeReference = 6, Logical = 8, MasterSurface = 16, AnyEnd = 129, EndSurface = 130
    }

    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }

    public enum JunctionType { Tap = 0, Tee = 1 }

    public enum PartType
    {
        Undefined = 0, Normal = 1, DuctMounted = 2, JunctionBox = 3, AttachesTo = 4, BreaksInto = 5, Elbow = 6, Tee = 7,
        Transition = 8, Cross = 9, Cap = 10, TapPerpendicular = 11, TapAdjustable = 12, Offset = 13, Union = 14,
        PanelBoard = 15, Transformer = 16, SwitchBoard = 17, OtherPanel = 18, EquipmentSwitch = 19, Switch = 20,
        Wye = 21, LateralTee = 22, LateralCross = 23, Pants = 24, SpudPerpendicular = 25, SpudAdjustable = 26
    }

    /// <summary>
    /// A connection point of an MEP element. A curve's two end connectors follow its location
    /// curve; a family instance's connectors are fixed in its model data. Connections are kept
    /// as (element id, connector index) pairs on both sides.
    /// </summary>
    public class Connector
    {
        private readonly XYZ _origin;
        private readonly XYZ _direction;
        internal readonly List<KeyValuePair<ElementId, int>> Links = new List<KeyValuePair<ElementId, int>>();

        internal Connector(Element owner, int id, Domain domain, XYZ origin, XYZ direction, ConnectorProfileType shape, double radius, double width, double height)
        {
            Owner = owner;
            Id = id;
            Domain = domain;
            _origin = origin;
            _direction = direction;
            Shape = shape;
            Radius = radius;
            Width = width;
            Height = height;
            ConnectorType = ConnectorType.End;
            Direction = FlowDirectionType.Bidirectional;
        }

        public Element Owner { get; private set; }

        public int Id { get; private set; }

        public Domain Domain { get; internal set; }

        public ConnectorType ConnectorType { get; internal set; }

        public FlowDirectionType Direction { get; internal set; }

        public ConnectorProfileType Shape { get; internal set; }

        public double Radius { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Angle { get; internal set; }

        public string Description { get; internal set; }

        /// <summary>The connector's pressure drop (model file: the Connector's pressureDrop attribute, in internal units).</summary>
        public double PressureDrop { get; internal set; }

        /// <summary>Where the connector is: a curve's end point, else the point given in the model (moved with the owner's location).</summary>
        public XYZ Origin
        {
            // Except for a curve's two ends, this returns the point stored when the connector was
            // made, and that point stays put if the owner is moved. In Revit, a family instance's
            // connector origins move with the instance.
            get
            {
                MEPCurve curve = Owner as MEPCurve;
                LocationCurve lc = curve == null ? null : curve.Location as LocationCurve;
                if (lc != null && lc.Curve != null && Id < 2)
                {
                    return lc.Curve.GetEndPoint(Id);
                }
                return _origin;
            }
        }

        /// <summary>Origin plus axes; BasisZ points out of the owner.</summary>
        public Transform CoordinateSystem
        {
            get
            {
                XYZ z = _direction;
                MEPCurve curve = Owner as MEPCurve;
                LocationCurve lc = curve == null ? null : curve.Location as LocationCurve;
                if (lc != null && lc.Curve != null && Id < 2)
                {
                    XYZ a = lc.Curve.GetEndPoint(Id);
                    XYZ b = lc.Curve.GetEndPoint(1 - Id);
                    z = (a - b).Normalize();
                }
                if (z == null || z.GetLength() < 1e-9)
                {
                    z = XYZ.BasisZ;
                }
                XYZ x = Math.Abs(z.Z) > 0.99 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(z).Normalize();
                Transform t = Transform.Identity;
                t.Origin = Origin;
                t.BasisX = x;
                t.BasisY = z.CrossProduct(x);
                t.BasisZ = z;
                return t;
            }
        }

        /// <summary>The connectors joined to this one.</summary>
        public ConnectorSet AllRefs
        {
            get
            {
                ConnectorSet set = new ConnectorSet();
                foreach (KeyValuePair<ElementId, int> link in Links)
                {
                    Connector c = Resolve(Owner.Document, link);
                    if (c != null)
                    {
                        set.Insert(c);
                    }
                }
                return set;
            }
        }

        public bool IsConnected
        {
            get { return AllRefs.Size > 0; }
        }

        public bool IsConnectedTo(Connector other)
        {
            return Links.Any(l => l.Key == other.Owner.Id && l.Value == other.Id);
        }

        /// <summary>
        /// A null, the same or an already joined connector is ignored here without any error, while
        /// Revit throws ArgumentNullException for a null argument.
        /// </summary>
        public void ConnectTo(Connector other)
        {
            if (other == null || other == this || IsConnectedTo(other))
            {
                return;
            }
            Links.Add(new KeyValuePair<ElementId, int>(other.Owner.Id, other.Id));
            other.Links.Add(new KeyValuePair<ElementId, int>(Owner.Id, Id));
        }

        public void DisconnectFrom(Connector other)
        {
            Links.RemoveAll(l => l.Key == other.Owner.Id && l.Value == other.Id);
            other.Links.RemoveAll(l => l.Key == Owner.Id && l.Value == Id);
        }

        /// <summary>The system holding this connector's owner.</summary>
        public MEPSystem MEPSystem
        {
            get { return MEPSystem.Holding(Owner); }
        }

        public ConnectorManager ConnectorManager
        {
            get { return ConnectorManager.Of(Owner); }
        }

        private static Connector Resolve(Document doc, KeyValuePair<ElementId, int> link)
        {
            Element e = doc == null ? null : doc.GetElement(link.Key);
            ConnectorManager cm = e == null ? null : ConnectorManager.Of(e);
            return cm == null ? null : cm.Lookup(link.Value);
        }

        /// <summary>Reads the &lt;Connector&gt; children: data (for instances) and links (for all).</summary>
        internal static void ReadAll(XElement e, Element owner)
        {
            FamilyInstance fi = owner as FamilyInstance;
            MEPCurve curve = owner as MEPCurve;
            int index = 0;
            foreach (XElement c in e.Elements("Connector"))
            {
                Connector connector;
                if (fi != null)
                {
                    Domain domain;
                    Enum.TryParse((string)c.Attribute("domain") ?? "DomainPiping", out domain);
                    ConnectorProfileType shape;
                    Enum.TryParse((string)c.Attribute("shape") ?? "Round", out shape);
                    string dir = (string)c.Attribute("direction");
                    connector = fi.AddConnector(domain, KindXml.Point((string)c.Attribute("origin") ?? "0,0,0"), dir == null ? XYZ.BasisZ : KindXml.Point(dir),
                        shape, KindXml.Double(c, "radius"), KindXml.Double(c, "width"), KindXml.Double(c, "height"));
                }
                else if (curve != null && index < 2)
                {
                    connector = curve.EndConnectors[index];
                }
                else
                {
                    break;
                }
                index++;
                FlowDirectionType flow;
                if (Enum.TryParse((string)c.Attribute("flow") ?? "", out flow))
                {
                    connector.Direction = flow;
                }
                connector.PressureDrop = KindXml.Double(c, "pressureDrop");
                string links = (string)c.Attribute("connectedTo");
                if (string.IsNullOrEmpty(links))
                {
                    continue;
                }
                foreach (string link in links.Split(';'))
                {
                    string[] parts = link.Split(':');
                    connector.Links.Add(new KeyValuePair<ElementId, int>(new ElementId(int.Parse(parts[0])), parts.Length > 1 ? int.Parse(parts[1]) : 0));
                }
            }
        }

        internal static void WriteAll(XElement e, IEnumerable<Connector> connectors)
        {
            foreach (Connector c in connectors)
            {
                XElement x = new XElement("Connector");
                if (c.Owner is FamilyInstance)
                {
                    x.Add(new XAttribute("domain", c.Domain.ToString()), new XAttribute("origin", KindXml.Format(c._origin)),
                        new XAttribute("direction", KindXml.Format(c._direction)), new XAttribute("shape", c.Shape.ToString()),
                        new XAttribute("radius", KindXml.Format(c.Radius)), new XAttribute("width", KindXml.Format(c.Width)),
                        new XAttribute("height", KindXml.Format(c.Height)), new XAttribute("flow", c.Direction.ToString()));
                }
                else if (c.Direction != FlowDirectionType.Bidirectional)
                {
                    x.Add(new XAttribute("flow", c.Direction.ToString()));
                }
                if (c.PressureDrop != 0.0)
                {
                    x.Add(new XAttribute("pressureDrop", KindXml.Format(c.PressureDrop)));
                }
                if (c.Links.Count > 0)
                {
                    x.Add(new XAttribute("connectedTo", string.Join(";", c.Links.Select(l => l.Key.IntegerValue + ":" + l.Value))));
                }
                e.Add(x);
            }
        }
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> _items = new List<Connector>();

        public ConnectorSet() { }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public bool Insert(Connector item)
        {
            if (_items.Contains(item))
            {
                return false;
            }
            _items.Add(item);
            return true;
        }

        public bool Contains(Connector item)
        {
            return _items.Contains(item);
        }

        public bool Erase(Connector item)
        {
            return _items.Remove(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public ConnectorSetIterator ForwardIterator()
        {
            return new ConnectorSetIterator(_items);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class ConnectorSetIterator : ListIterator
    {
        internal ConnectorSetIterator(List<Connector> items) : base(items) { }
    }

    /// <summary>The connectors of one element.</summary>
    public class ConnectorManager
    {
        private readonly IList<Connector> _connectors;

        internal ConnectorManager(Element owner, IList<Connector> connectors)
        {
            Owner = owner;
            _connectors = connectors;
        }

        public Element Owner { get; private set; }

        public ConnectorSet Connectors
        {
            get
            {
                ConnectorSet set = new ConnectorSet();
                foreach (Connector c in _connectors)
                {
                    set.Insert(c);
                }
                return set;
            }
        }

        public Connector Lookup(int index)
        {
            return _connectors.FirstOrDefault(c => c.Id == index);
        }

        internal static ConnectorManager Of(Element e)
        {
            MEPCurve curve = e as MEPCurve;
            if (curve != null)
            {
                return curve.ConnectorManager;
            }
            FamilyInstance fi = e as FamilyInstance;
            if (fi != null && fi.MEPModel != null)
            {
                return fi.MEPModel.ConnectorManager;
            }
            MEPSystem system = e as MEPSystem;
            return system == null ? null : system.ConnectorManager;
        }
    }

    /// <summary>A pipe, duct or cable tray: a location curve with a connector at each end.</summary>
    public class MEPCurve : Element
    {
        private Connector[] _ends;

        protected internal MEPCurve() { }

        internal Connector[] EndConnectors
        {
            get
            {
                if (_ends == null)
                {
                    _ends = new[] { NewEnd(0), NewEnd(1) };
                }
                return _ends;
            }
        }

        private Connector NewEnd(int index)
        {
            double d = Diameter;
            return new Connector(this, index, CurveDomain, null, null, d > 0 || !(this is Mechanical.Duct) ? ConnectorProfileType.Round : ConnectorProfileType.Rectangular,
                d / 2.0, Width, Height);
        }

        internal virtual Domain CurveDomain { get { return Domain.DomainUndefined; } }

        public ConnectorManager ConnectorManager
        {
            get { return new ConnectorManager(this, EndConnectors); }
        }

        public MEPSystem MEPSystem
        {
            get { return MEPSystem.Holding(this); }
        }

        public double Diameter
        {
            get { return ParamDouble(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM); }
        }

        public double Width
        {
            get { return ParamDouble(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, BuiltInParameter.INVALID); }
        }

        public double Height
        {
            get { return ParamDouble(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, BuiltInParameter.INVALID); }
        }

        public Level ReferenceLevel
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM);
                return p == null || Document == null ? (Document == null ? null : Document.GetElement(LevelId) as Level) : Document.GetElement(p.AsElementId()) as Level;
            }
            set
            {
                AddParameter("Reference Level", BuiltInParameter.RBS_START_LEVEL_PARAM, StorageType.ElementId, value.Id);
            }
        }

        /// <summary>The pipe or duct as one solid: its round (diameter) or rectangular (width by height) section along its straight location curve.</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            LocationCurve lc = Location as LocationCurve;
            double d = Diameter;
            if (lc == null || lc.Curve == null || (d <= 0 && (Width <= 0 || Height <= 0)))
            {
                return base.get_Geometry(options);
            }
            XYZ start = lc.Curve.GetEndPoint(0);
            XYZ direction = (lc.Curve.GetEndPoint(1) - start).Normalize();
            XYZ x = (Math.Abs(direction.Z) > 0.9 ? XYZ.BasisX : XYZ.BasisZ).CrossProduct(direction).Normalize();
            XYZ y = direction.CrossProduct(x);
            XYZ w = x * (Width / 2.0);
            XYZ h = y * (Height / 2.0);
            CurveLoop loop = d > 0 ? CurveLoop.Circle(start, d / 2.0, x, y) : CurveLoop.Polygon(start - w - h, start + w - h, start + w + h, start - w + h);
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, direction, lc.Curve.Length);
            return GeometryElement.Of(this, new GeometryObject[] { solid });
        }

        /// <summary>
        /// A missing parameter gives 0 here, so Diameter reads 0 on a rectangular duct and Width
        /// reads 0 on a round pipe. Revit instead throws InvalidOperationException when the curve's
        /// shape has no such dimension.
        /// </summary>
        private double ParamDouble(BuiltInParameter first, BuiltInParameter second)
        {
            Parameter p = get_Parameter(first);
            if (p == null && second != BuiltInParameter.INVALID)
            {
                p = get_Parameter(second);
            }
            return p == null ? 0.0 : p.AsDouble();
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Connector.ReadAll(e, this);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (EndConnectors.Any(c => c.Links.Count > 0 || c.Direction != FlowDirectionType.Bidirectional || c.PressureDrop != 0.0))
            {
                Connector.WriteAll(e, EndConnectors);
            }
        }
    }

    public class MEPCurveType : ElementType
    {
        protected internal MEPCurveType() { }

        public JunctionType PreferredJunctionType { get; set; }
    }

    /// <summary>The MEP part of a family instance: its connectors.</summary>
    public abstract class MEPModel
    {
        private readonly FamilyInstance _owner;

        internal MEPModel(FamilyInstance owner)
        {
            _owner = owner;
        }

        public ConnectorManager ConnectorManager
        {
            get { return new ConnectorManager(_owner, _owner.OwnConnectors); }
        }
    }

    /// <summary>One size of a pipe size list (feet).</summary>
    public class MEPSize
    {
        public MEPSize(double nominalDiameter, double innerDiameter, double outerDiameter, bool usedInSizeLists, bool usedInSizing)
        {
            NominalDiameter = nominalDiameter;
            InnerDiameter = innerDiameter;
            OuterDiameter = outerDiameter;
            UsedInSizeLists = usedInSizeLists;
            UsedInSizing = usedInSizing;
        }

        public double NominalDiameter { get; private set; }
        public double InnerDiameter { get; private set; }
        public double OuterDiameter { get; private set; }
        public bool UsedInSizeLists { get; private set; }
        public bool UsedInSizing { get; private set; }
    }

    /// <summary>A system: the set of elements it holds (kept as member ids).</summary>
    public class MEPSystem : Element
    {
        internal readonly List<ElementId> MemberIds = new List<ElementId>();
        private readonly List<Connector> _connectors = new List<Connector>();

        protected internal MEPSystem() { }

        public ElementSet Elements
        {
            get
            {
                ElementSet set = new ElementSet();
                foreach (ElementId id in MemberIds)
                {
                    Element e = Document == null ? null : Document.GetElement(id);
                    if (e != null)
                    {
                        set.Insert(e);
                    }
                }
                return set;
            }
        }

        public ConnectorManager ConnectorManager
        {
            get { return new ConnectorManager(this, _connectors); }
        }

        /// <summary>Adds the owners of the connectors.</summary>
        public void Add(ConnectorSet connectors)
        {
            foreach (Connector c in connectors)
            {
                if (!MemberIds.Contains(c.Owner.Id))
                {
                    MemberIds.Add(c.Owner.Id);
                }
            }
        }

        public void Remove(ElementSet elements)
        {
            foreach (Element e in elements)
            {
                MemberIds.Remove(e.Id);
            }
        }

        public void Remove(ICollection<ElementId> elementIds)
        {
            foreach (ElementId id in elementIds)
            {
                MemberIds.Remove(id);
            }
        }

        internal static MEPSystem Holding(Element e)
        {
            if (e == null || e.Document == null)
            {
                return null;
            }
            return e.Document.AllElements.OfType<MEPSystem>().FirstOrDefault(s => s.MemberIds.Contains(e.Id));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            foreach (XElement m in e.Elements("Member"))
            {
                MemberIds.Add(new ElementId((int)m.Attribute("id")));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (ElementId id in MemberIds)
            {
                e.Add(new XElement("Member", new XAttribute("id", id.IntegerValue)));
            }
        }
    }

    /// <summary>Insulation or lining around a pipe or duct.</summary>
    public class InsulationLiningBase : Element
    {
        protected internal InsulationLiningBase() { }

        public ElementId HostElementId
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                return p == null ? ElementId.InvalidElementId : p.AsElementId();
            }
        }

    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : Autodesk.Revit.DB.MEPCurve
    {
        protected internal Duct() { }

        internal override Domain CurveDomain { get { return Domain.DomainHvac; } }

        public DuctType DuctType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as DuctType; }
            set { ChangeTypeId(value.Id); }
        }
    }

    public class DuctType : Autodesk.Revit.DB.MEPCurveType
    {
        protected internal DuctType() { }
    }

    /// <summary>The MEP part of a fitting or equipment instance; its part type is the symbol's FAMILY_CONTENT_PART_TYPE.</summary>
    public class MechanicalFitting : Autodesk.Revit.DB.MEPModel
    {
        private readonly Autodesk.Revit.DB.FamilyInstance _owner;

        internal MechanicalFitting(Autodesk.Revit.DB.FamilyInstance owner) : base(owner)
        {
            _owner = owner;
        }

        public PartType PartType
        {
            get
            {
                Parameter p = _owner.Symbol == null ? null : _owner.Symbol.Family == null ? null : _owner.Symbol.Family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
                if (p == null && _owner.Symbol != null)
                {
                    p = _owner.Symbol.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
                }
                return p == null ? PartType.Undefined : (PartType)p.AsInteger();
            }
        }
    }

    /// <summary>The project's duct settings; the air density is the host's default for new projects (1.2041 kg/m³ at 20 °C), in kg/ft³.</summary>
    public class DuctSettings
    {
        private DuctSettings() { AirDensity = 1.2041 * 0.028316846592; }

        /// <summary>
        /// The document is ignored, and each call returns a new object with the fixed density. In
        /// Revit, the settings belong to the given project.
        /// </summary>
        public static DuctSettings GetDuctSettings(Autodesk.Revit.DB.Document document) { return new DuctSettings(); }

        public double AirDensity { get; private set; }
    }

    public class MechanicalSystem : Autodesk.Revit.DB.MEPSystem
    {
        protected internal MechanicalSystem() { }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : Autodesk.Revit.DB.MEPCurve
    {
        protected internal Pipe() { }

        internal override Domain CurveDomain { get { return Domain.DomainPiping; } }

        public PipeType PipeType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as PipeType; }
            set { ChangeTypeId(value.Id); }
        }

        public bool IsPlaceholder { get; internal set; }

        /// <summary>A placeholder pipe between two points.</summary>
        public static Pipe CreatePlaceholder(Document document, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            Pipe pipe = document.Create.NewPipe(startPoint, endPoint, document.GetElement(pipeTypeId) as PipeType);
            pipe.IsPlaceholder = true;
            pipe.ReferenceLevel = document.GetElement(levelId) as Level;
            return pipe;
        }
    }

    /// <summary>A pipe type: its material, connection, schedule (class) and transition, by element id.</summary>
    public class PipeType : Autodesk.Revit.DB.MEPCurveType
    {
        internal ElementId MaterialId = ElementId.InvalidElementId;
        internal ElementId ConnectionTypeId = ElementId.InvalidElementId;
        internal ElementId ScheduleTypeId = ElementId.InvalidElementId;
        internal ElementId TransitionId = ElementId.InvalidElementId;

        protected internal PipeType() { }

        public PipeMaterialType Material
        {
            get { return Get(MaterialId) as PipeMaterialType; }
        }

        public PipeScheduleType Class
        {
            get { return Get(ScheduleTypeId) as PipeScheduleType; }
        }

        public PipeConnectionType ConnectionType
        {
            get { return Get(ConnectionTypeId) as PipeConnectionType; }
        }

        public Autodesk.Revit.DB.Element Transition
        {
            get { return Get(TransitionId); }
        }

        private Autodesk.Revit.DB.Element Get(ElementId id)
        {
            return Document == null || id == ElementId.InvalidElementId ? null : Document.GetElement(id);
        }

        public override ElementType Duplicate(string name)
        {
            PipeType copy = (PipeType)base.Duplicate(name);
            copy.MaterialId = MaterialId;
            copy.ConnectionTypeId = ConnectionTypeId;
            copy.ScheduleTypeId = ScheduleTypeId;
            copy.TransitionId = TransitionId;
            return copy;
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            MaterialId = new ElementId((int?)e.Attribute("material") ?? -1);
            ConnectionTypeId = new ElementId((int?)e.Attribute("connection") ?? -1);
            ScheduleTypeId = new ElementId((int?)e.Attribute("schedule") ?? -1);
            TransitionId = new ElementId((int?)e.Attribute("transition") ?? -1);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("material", MaterialId.IntegerValue);
            e.SetAttributeValue("connection", ConnectionTypeId.IntegerValue);
            e.SetAttributeValue("schedule", ScheduleTypeId.IntegerValue);
            e.SetAttributeValue("transition", TransitionId.IntegerValue);
        }
    }

    public class PipingSystem : Autodesk.Revit.DB.MEPSystem
    {
        protected internal PipingSystem() { }
    }

}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : Autodesk.Revit.DB.MEPCurve
    {
        protected internal CableTray() { }

        internal override Domain CurveDomain { get { return Domain.DomainCableTrayConduit; } }
    }

}
