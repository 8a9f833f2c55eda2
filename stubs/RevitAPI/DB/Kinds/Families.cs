// Stand-in for the host's API (Revit), written from the add-in's calls: families, their types (symbols) and instances.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates Revit's family classes: placed instances, their types (symbols), loaded families,
    /// the face-host conversion check and family-document parameters, each reading and writing its
    /// state on model-file XML elements. An instance finds its symbol through the document by its
    /// type id. A symbol finds its family by its stored family id, else by the family-name
    /// parameter. Rooms and spaces are looked up at or beside the instance's location point.
    /// </summary>
    public enum FamilyHostingBehavior
    {
        None = 0, Wall = 1, Floor = 2, Ceiling = 3, Roof = 4, Face = 5,
        WallBased = Wall, FloorBased = Floor, CeilingBased = Ceiling, RoofBased = Roof, FaceBased = Face
    }

    /// <summary>An element placed with a transform (family instances, linked models).</summary>
    public class Instance : Element
    {
        protected internal Instance() { }

        /// <summary>Origin at the location point, axes turned by the location's rotation about Z.</summary>
        public virtual Transform GetTransform()
        {
            Transform t = Transform.Identity;
            LocationPoint lp = Location as LocationPoint;
            if (lp != null)
            {
                t.Origin = lp.Point;
                t.BasisX = new XYZ(Math.Cos(lp.Rotation), Math.Sin(lp.Rotation), 0.0);
                t.BasisY = new XYZ(-Math.Sin(lp.Rotation), Math.Cos(lp.Rotation), 0.0);
                t.BasisZ = XYZ.BasisZ;
            }
            else
            {
                LocationCurve lc = Location as LocationCurve;
                if (lc != null && lc.Curve != null)
                {
                    t.Origin = lc.Curve.GetEndPoint(0);
                }
            }
            return t;
        }
    }

    /// <summary>A placed family type: its symbol, host, orientation, flips, connectors and rooms.</summary>
    public class FamilyInstance : Instance
    {
        private bool _facingFlipped;
        private bool _handFlipped;
        private MEPModel _mepModel;
        internal readonly List<Connector> OwnConnectors = new List<Connector>();
        internal ElementId SuperComponentId = ElementId.InvalidElementId;
        internal readonly List<XElement> Shapes = new List<XElement>();

        protected internal FamilyInstance() { }

        /// <summary>
        /// The instance's own solids, when the model gives it shapes (in model coordinates): &lt;Box min="x,y,z" max="x,y,z"/&gt;
        /// (six planar faces) and &lt;Cylinder start="x,y,z" end="x,y,z" radius="r"/&gt; (two planar ends, two cylindrical halves).
        /// </summary>
        public override GeometryElement get_Geometry(Options options)
        {
            if (Shapes.Count == 0)
            {
                return base.get_Geometry(options);
            }
            List<GeometryObject> solids = new List<GeometryObject>();
            foreach (XElement shape in Shapes)
            {
                CurveLoop loop;
                XYZ direction;
                double length;
                if (shape.Name == "Box")
                {
                    XYZ min = KindXml.Point((string)shape.Attribute("min"));
                    XYZ max = KindXml.Point((string)shape.Attribute("max"));
                    loop = CurveLoop.Polygon(min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z));
                    direction = XYZ.BasisZ;
                    length = max.Z - min.Z;
                }
                else
                {
                    XYZ start = KindXml.Point((string)shape.Attribute("start"));
                    XYZ end = KindXml.Point((string)shape.Attribute("end"));
                    double radius = KindXml.Double(shape, "radius");
                    direction = (end - start).Normalize();
                    length = start.DistanceTo(end);
                    XYZ x = (Math.Abs(direction.Z) > 0.9 ? XYZ.BasisX : XYZ.BasisZ).CrossProduct(direction).Normalize();
                    XYZ y = direction.CrossProduct(x);
                    loop = CurveLoop.Circle(start, radius, x, y);
                }
                solids.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, direction, length));
            }
            return GeometryElement.Of(this, solids.ToArray());
        }

        public FamilySymbol Symbol
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as FamilySymbol; }
            set { ChangeTypeId(value.Id); }
        }

        public Element Host
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                ElementId id = p == null ? null : p.AsElementId();
                return id == null || Document == null || id == ElementId.InvalidElementId ? null : Document.GetElement(id);
            }
        }

        /// <summary>The host gives an instance its host's id as INSTANCE_SKETCH_BASED_ID_PARAM, and a door or window its size.</summary>
        internal override Parameter GivenParameter(BuiltInParameter bip)
        {
            if (bip == BuiltInParameter.INSTANCE_SKETCH_BASED_ID_PARAM)
            {
                Element host = Host;
                return Given("Host Id", bip, StorageType.ElementId, host == null ? ElementId.InvalidElementId : host.Id, true);
            }
            return FamilySymbol.SizeParameter(this, bip) ?? base.GivenParameter(bip);
        }

        /// <summary>Setting the instance's elevation moves it to that height above its level, as in Revit.</summary>
        internal override void AfterSet(Parameter parameter)
        {
            LocationPoint lp = Location as LocationPoint;
            if (parameter.BuiltIn == BuiltInParameter.INSTANCE_ELEVATION_PARAM && lp != null)
            {
                double z = LevelElevation + parameter.AsDouble();
                if (Math.Abs(lp.Point.Z - z) > 1e-9)
                {
                    lp.Point = new XYZ(lp.Point.X, lp.Point.Y, z);
                }
            }
        }

        /// <summary>Moving the instance changes its elevation above its level, as in Revit.</summary>
        internal override void AfterMove()
        {
            LocationPoint lp = Location as LocationPoint;
            Parameter elevation = ParameterList.FirstOrDefault(p => p.BuiltIn == BuiltInParameter.INSTANCE_ELEVATION_PARAM);
            if (lp != null && elevation != null && Math.Abs(elevation.AsDouble() - (lp.Point.Z - LevelElevation)) > 1e-9)
            {
                elevation.Set(lp.Point.Z - LevelElevation);
            }
        }

        private double LevelElevation
        {
            get { return Level == null ? 0.0 : Level.Elevation; }
        }

        /// <summary>Deleting its host (or its type or view) deletes the instance, as the host deletes the doors and windows it hosts.</summary>
        internal override bool DependsOn(ElementId id)
        {
            Parameter p = get_Parameter(BuiltInParameter.HOST_ID_PARAM);
            return base.DependsOn(id) || (p != null && p.AsElementId() == id);
        }

        /// <summary>
        /// Always null in this stub, unlike Revit, which gives a face-hosted instance the reference
        /// to the host face it sits on.
        /// </summary>
        public Reference HostFace
        {
            get { return null; }
        }

        public StructuralType StructuralType { get; internal set; }

        public StructuralInstanceUsage StructuralUsage { get; set; }

        public bool FacingFlipped { get { return _facingFlipped; } }

        public bool HandFlipped { get { return _handFlipped; } }

        /// <summary>
        /// Always true in this stub, whatever the family; in Revit it is true only when the family
        /// lets the instance flip its facing.
        /// </summary>
        public bool CanFlipFacing { get { return true; } }

        /// <summary>
        /// Always true in this stub, whatever the family; in Revit it is true only when the family
        /// lets the instance flip its hand.
        /// </summary>
        public bool CanFlipHand { get { return true; } }

        /// <summary>
        /// Always false in this stub, unlike Revit, where an instance whose work plane can be
        /// flipped reports true.
        /// </summary>
        public bool CanFlipWorkPlane { get { return false; } }

        public bool IsWorkPlaneFlipped { get; set; }

        public bool flipFacing()
        {
            _facingFlipped = !_facingFlipped;
            return true;
        }

        public bool flipHand()
        {
            _handFlipped = !_handFlipped;
            return true;
        }

        /// <summary>The instance's Y axis (negated when facing is flipped).</summary>
        public XYZ FacingOrientation
        {
            get
            {
                XYZ y = GetTransform().BasisY;
                return _facingFlipped ? y.Negate() : y;
            }
        }

        /// <summary>The instance's X axis (negated when hand is flipped).</summary>
        public XYZ HandOrientation
        {
            get
            {
                XYZ x = GetTransform().BasisX;
                return _handFlipped ? x.Negate() : x;
            }
        }

        public bool CanHaveTypeAssigned()
        {
            return true;
        }

        /// <summary>Nested instance this one belongs to, if any.</summary>
        public Element SuperComponent
        {
            get { return Document == null || SuperComponentId == ElementId.InvalidElementId ? null : Document.GetElement(SuperComponentId); }
        }

        /// <summary>Nested instances belonging to this one; null when it has none.</summary>
        public ElementSet SubComponents
        {
            get
            {
                ElementSet set = new ElementSet();
                if (Document != null)
                {
                    foreach (Element e in Document.AllElements)
                    {
                        FamilyInstance fi = e as FamilyInstance;
                        if (fi != null && fi.SuperComponentId == Id)
                        {
                            set.Insert(fi);
                        }
                    }
                }
                return set.IsEmpty ? null : set;
            }
        }

        /// <summary>The MEP part of an instance that has connectors; null otherwise.</summary>
        public MEPModel MEPModel
        {
            get
            {
                if (_mepModel == null && OwnConnectors.Count > 0)
                {
                    _mepModel = new MechanicalFitting(this);
                }
                return _mepModel;
            }
        }

        internal Connector AddConnector(Domain domain, XYZ origin, XYZ direction, ConnectorProfileType shape, double radius, double width, double height)
        {
            Connector c = new Connector(this, OwnConnectors.Count, domain, origin, direction, shape, radius, width, height);
            OwnConnectors.Add(c);
            return c;
        }

        internal XYZ LocationPointOrNull
        {
            get
            {
                LocationPoint lp = Location as LocationPoint;
                return lp == null ? null : lp.Point;
            }
        }

        public Room Room
        {
            get { return SpatialElement.FindAt<Room>(Document, LocationPointOrNull); }
        }

        /// <summary>
        /// The phase argument is ignored here, so every phase gives the same room; Revit returns
        /// the room the instance is in for the given phase.
        /// </summary>
        public Room get_Room(Phase phase)
        {
            return Room;
        }

        /// <summary>Room on the facing side of a hosted door or window.</summary>
        public Room ToRoom
        {
            get { return SpatialElement.FindAt<Room>(Document, Beside(1.0)); }
        }

        /// <summary>Room on the side opposite the facing.</summary>
        public Room FromRoom
        {
            get { return SpatialElement.FindAt<Room>(Document, Beside(-1.0)); }
        }

        /// <summary>
        /// The phase argument is ignored here, so every phase gives the same room; Revit returns
        /// the to-room for the given phase.
        /// </summary>
        public Room get_ToRoom(Phase phase)
        {
            return ToRoom;
        }

        /// <summary>
        /// The phase argument is ignored here, so every phase gives the same room; Revit returns
        /// the from-room for the given phase.
        /// </summary>
        public Room get_FromRoom(Phase phase)
        {
            return FromRoom;
        }

        public Space Space
        {
            get { return SpatialElement.FindAt<Space>(Document, LocationPointOrNull); }
        }

        private XYZ Beside(double side)
        {
            XYZ p = LocationPointOrNull;
            if (p == null)
            {
                return null;
            }
            Wall wall = Host as Wall;
            double d = (wall == null ? 0.0 : wall.Width / 2.0) + 0.5;
            return p + FacingOrientation * (d * side);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            _facingFlipped = (bool?)e.Attribute("facingFlipped") ?? false;
            _handFlipped = (bool?)e.Attribute("handFlipped") ?? false;
            SuperComponentId = new ElementId((int?)e.Attribute("super") ?? -1);
            StructuralType st;
            if (Enum.TryParse((string)e.Attribute("structuralType") ?? "", out st))
            {
                StructuralType = st;
            }
            Connector.ReadAll(e, this);
            Shapes.AddRange(e.Elements().Where(x => x.Name == "Box" || x.Name == "Cylinder").Select(x => new XElement(x)));
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.Add(Shapes.Select(x => new XElement(x)));
            if (_facingFlipped)
            {
                e.SetAttributeValue("facingFlipped", true);
            }
            if (_handFlipped)
            {
                e.SetAttributeValue("handFlipped", true);
            }
            if (SuperComponentId != ElementId.InvalidElementId)
            {
                e.SetAttributeValue("super", SuperComponentId.IntegerValue);
            }
            if (StructuralType != StructuralType.NonStructural)
            {
                e.SetAttributeValue("structuralType", StructuralType.ToString());
            }
            Connector.WriteAll(e, OwnConnectors);
        }
    }

    /// <summary>A curtain wall panel.</summary>
    public class Panel : FamilyInstance
    {
        protected internal Panel() { }
    }

    /// <summary>A curtain wall mullion.</summary>
    public class Mullion : FamilyInstance
    {
        protected internal Mullion() { }
    }

    /// <summary>A family type; it belongs to a Family.</summary>
    public class FamilySymbol : ElementType
    {
        internal ElementId FamilyId = ElementId.InvalidElementId;

        protected internal FamilySymbol() { }

        /// <summary>The family: by its stored id, else the family named by the symbol's family-name parameter.</summary>
        public Family Family
        {
            get
            {
                if (Document == null)
                {
                    return null;
                }
                Family f = Document.GetElement(FamilyId) as Family;
                if (f != null)
                {
                    return f;
                }
                Parameter p = get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM) ?? get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                string name = p == null ? null : p.AsString();
                return name == null ? null : Document.AllElements.OfType<Family>().FirstOrDefault(x => x.Name == name);
            }
        }

        internal override Parameter GivenParameter(BuiltInParameter bip)
        {
            return SizeParameter(this, bip) ?? base.GivenParameter(bip);
        }

        /// <summary>
        /// A door's or window's width or height (WINDOW_WIDTH, FAMILY_WIDTH_PARAM and GENERIC_WIDTH are one id, as are the
        /// heights): 0 when the model file names none.
        /// </summary>
        internal static Parameter SizeParameter(Element e, BuiltInParameter bip)
        {
            if (e.BuiltInCategory != BuiltInCategory.OST_Doors && e.BuiltInCategory != BuiltInCategory.OST_Windows)
            {
                return null;
            }
            if (bip != BuiltInParameter.FAMILY_WIDTH_PARAM && bip != BuiltInParameter.FAMILY_HEIGHT_PARAM)
            {
                return null;
            }
            return e.Given(bip == BuiltInParameter.FAMILY_WIDTH_PARAM ? "Width" : "Height", bip, StorageType.Double, 0.0, false);
        }

        public override ElementType Duplicate(string name)
        {
            FamilySymbol copy = (FamilySymbol)base.Duplicate(name);
            copy.FamilyId = FamilyId;
            return copy;
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            FamilyId = new ElementId((int?)e.Attribute("family") ?? -1);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (FamilyId != ElementId.InvalidElementId)
            {
                e.SetAttributeValue("family", FamilyId.IntegerValue);
            }
        }
    }

    /// <summary>A loaded family: the set of its symbols. The family element itself has no category: its category is FamilyCategory.</summary>
    public class Family : Element
    {
        private BuiltInCategory _familyCategory = BuiltInCategory.INVALID;

        /// <summary>The family's instance parameters with their default values, written as &lt;InstanceParameter&gt; like a &lt;Parameter&gt;.</summary>
        private readonly List<XElement> _instanceParameters = new List<XElement>();

        protected internal Family() { }

        public FamilySymbolSet Symbols
        {
            get
            {
                FamilySymbolSet set = new FamilySymbolSet();
                if (Document != null)
                {
                    foreach (FamilySymbol fs in Document.AllElements.OfType<FamilySymbol>())
                    {
                        if (fs.Family != null && fs.Family.Id == Id)
                        {
                            set.Insert(fs);
                        }
                    }
                }
                return set;
            }
        }

        /// <summary>The family's category as the model file names it, else the category of its symbols.</summary>
        public Category FamilyCategory
        {
            get
            {
                if (Document != null && _familyCategory != BuiltInCategory.INVALID)
                {
                    return Document.Settings.Categories.get_Item(_familyCategory);
                }
                foreach (FamilySymbol fs in Symbols)
                {
                    return fs.Category;
                }
                return null;
            }
        }

        /// <summary>
        /// The host gives every family its hosting: doors and windows are wall-hosted, other families here hosted by nothing;
        /// and every window family its maximum number of curtain cells, 0 unless the model or family file sets it (a skylight 4).
        /// </summary>
        internal override Parameter GivenParameter(BuiltInParameter bip)
        {
            if (bip == BuiltInParameter.CURTAIN_WALL_PANELS_MAX_NUMBER_OF_CURTAIN_CELLS && FamilyCategory != null && FamilyCategory.BuiltInCategory == BuiltInCategory.OST_Windows)
            {
                return Given("Maximum Number of Curtain Cells", bip, StorageType.Integer, 0, true);
            }
            if (bip == BuiltInParameter.FAMILY_HOSTING_BEHAVIOR)
            {
                Category c = FamilyCategory;
                bool inWall = c != null && (c.BuiltInCategory == BuiltInCategory.OST_Doors || c.BuiltInCategory == BuiltInCategory.OST_Windows);
                return Given("Host", bip, StorageType.Integer, (int)(inWall ? FamilyHostingBehavior.Wall : FamilyHostingBehavior.None), true);
            }
            return base.GivenParameter(bip);
        }

        /// <summary>Gives an instance its family's instance parameters that it does not hold yet, with their default values, as Revit gives every instance of a family.</summary>
        internal static void GiveInstanceParameters(FamilyInstance instance)
        {
            Family family = instance.Symbol == null ? null : instance.Symbol.Family;
            if (family == null) return;
            foreach (XElement p in family._instanceParameters)
            {
                string name = (string)p.Attribute("name");
                if (!instance.ParameterList.Any(x => x.Definition.Name == name)) Document.ReadParameter(instance, p);
            }
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            _familyCategory = BuiltInCategory;
            SetCategory(BuiltInCategory.INVALID);
            _instanceParameters.AddRange(e.Elements("InstanceParameter").Select(x => new XElement(x)));
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (_familyCategory != BuiltInCategory.INVALID)
            {
                e.SetAttributeValue("category", _familyCategory);
            }
            e.Add(_instanceParameters.Select(x => new XElement(x)));
        }

    }

    /// <summary>Family operations: turning a host-based family into a face-based one.</summary>
    public static class FamilyUtils
    {
        private static readonly BuiltInCategory[] FaceHostableCategories =
        {
            BuiltInCategory.OST_CommunicationDevices, BuiltInCategory.OST_DataDevices, BuiltInCategory.OST_DuctTerminal,
            BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_FireAlarmDevices,
            BuiltInCategory.OST_LightingDevices, BuiltInCategory.OST_LightingFixtures, BuiltInCategory.OST_MechanicalEquipment,
            BuiltInCategory.OST_NurseCallDevices, BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_SecurityDevices,
            BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_TelephoneDevices
        };

        /// <summary>True for a wall, floor, ceiling or roof hosted family of a device or fixture category that has no instances placed.</summary>
        public static bool FamilyCanConvertToFaceHostBased(Document document, ElementId familyId)
        {
            if (document == null || familyId == null)
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("A non-optional argument was null.");
            Family family = document.GetElement(familyId) as Family;
            if (family == null)
                return false;
            Parameter hosting = family.get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
            FamilyHostingBehavior behavior = hosting == null ? FamilyHostingBehavior.None : (FamilyHostingBehavior)hosting.AsInteger();
            if (behavior == FamilyHostingBehavior.None || behavior == FamilyHostingBehavior.Face)
                return false;
            Category category = family.FamilyCategory;
            if (category == null || !FaceHostableCategories.Any(c => (int)c == category.Id.IntegerValue))
                return false;
            return !document.AllElements.OfType<FamilyInstance>().Any(fi => fi.Symbol != null && fi.Symbol.Family != null && fi.Symbol.Family.Id == familyId);
        }

        /// <summary>Makes the family face-hosted (its FAMILY_HOSTING_BEHAVIOR becomes Face).</summary>
        public static void ConvertFamilyToFaceHostBased(Document document, ElementId familyId)
        {
            if (!FamilyCanConvertToFaceHostBased(document, familyId))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The input familyId cannot be converted to face host based.");
            Family family = (Family)document.GetElement(familyId);
            Parameter hosting = family.get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
            bool readOnly = hosting.IsReadOnly;
            hosting.IsReadOnly = false;
            hosting.Set((int)FamilyHostingBehavior.Face);
            hosting.IsReadOnly = readOnly;
        }
    }

    public class FamilySymbolSet : IEnumerable
    {
        private readonly List<FamilySymbol> _items = new List<FamilySymbol>();

        public FamilySymbolSet() { }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public bool Insert(FamilySymbol item)
        {
            if (_items.Contains(item))
            {
                return false;
            }
            _items.Add(item);
            return true;
        }

        public bool Contains(FamilySymbol item)
        {
            return _items.Contains(item);
        }

        public FamilySymbolSetIterator ForwardIterator()
        {
            return new FamilySymbolSetIterator(_items);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class FamilySymbolSetIterator : ListIterator
    {
        internal FamilySymbolSetIterator(List<FamilySymbol> items) : base(items) { }
    }

    /// <summary>The parameters of a family document.</summary>
    public class FamilyManager
    {
        private readonly FamilyParameterSet _parameters = new FamilyParameterSet();

        internal FamilyManager() { }

        public FamilyParameterSet Parameters { get { return _parameters; } }

        internal void Add(FamilyParameter p)
        {
            _parameters.Items.Add(p);
        }
    }

    public class FamilyParameterSet : IEnumerable
    {
        internal readonly List<FamilyParameter> Items = new List<FamilyParameter>();

        public int Size { get { return Items.Count; } }

        public bool IsEmpty { get { return Items.Count == 0; } }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class FamilyParameter
    {
        internal FamilyParameter(Definition definition, bool isInstance)
        {
            Definition = definition;
            IsInstance = isInstance;
        }

        public Definition Definition { get; private set; }

        public bool IsInstance { get; private set; }
    }
}
