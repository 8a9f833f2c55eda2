// Stand-in for the host's API (Revit), written from the add-in's calls: rooms, areas, spaces, zones and their boundaries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum SpatialElementBoundaryLocation { Finish = 0, Center = 1, CoreBoundary = 2, CoreCenter = 3 }

    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryOptions()
        {
            SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
        }

        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }

    }

    /// <summary>One piece of a room's boundary: its curve and the element that bounds it.</summary>
    public class BoundarySegment
    {
        private readonly Document _document;
        private readonly ElementId _elementId;

        internal BoundarySegment(Document document, Curve curve, ElementId elementId)
        {
            _document = document;
            Curve = curve;
            _elementId = elementId;
        }

        public Curve Curve { get; private set; }

        public Element Element
        {
            get { return _document == null || _elementId == ElementId.InvalidElementId ? null : _document.GetElement(_elementId); }
        }

    }

    public class BoundarySegmentArray : IEnumerable
    {
        private readonly List<BoundarySegment> _items = new List<BoundarySegment>();

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public BoundarySegment this[int index] { get { return _items[index]; } }

        public void Append(BoundarySegment segment) { _items.Add(segment); }

        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    public class BoundarySegmentArrayArray : IEnumerable
    {
        private readonly List<BoundarySegmentArray> _items = new List<BoundarySegmentArray>();

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public BoundarySegmentArray this[int index] { get { return _items[index]; } }

        public void Append(BoundarySegmentArray array) { _items.Add(array); }

        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
    }

    /// <summary>
    /// A room, area or space. Its boundary is stored as loops of segments (model file:
    /// &lt;Boundary&gt;&lt;Segment curve="x,y,z;x,y,z" element="id"/&gt;...&lt;/Boundary&gt;, one per loop, outer first);
    /// area, perimeter and point tests are computed from it, at the level's elevation up to the unbounded height.
    /// </summary>
    public class SpatialElement : Element
    {
        internal readonly List<List<KeyValuePair<Curve, ElementId>>> Loops = new List<List<KeyValuePair<Curve, ElementId>>>();

        protected internal SpatialElement() { }

        public string Number
        {
            get { return Text(BuiltInParameter.ROOM_NUMBER); }
            set { AddParameter("Number", BuiltInParameter.ROOM_NUMBER, StorageType.String, value); }
        }

        /// <summary>
        /// The host gives a room or space its number (empty unless set) and its phase (Phase and Phase Id): the one the
        /// model file names, else the last phase.
        /// </summary>
        internal override Parameter GivenParameter(BuiltInParameter bip)
        {
            if (bip == BuiltInParameter.ROOM_NUMBER)
            {
                return Given("Number", bip, StorageType.String, "", false);
            }
            if (bip != BuiltInParameter.ROOM_PHASE && bip != BuiltInParameter.ROOM_PHASE_ID || Document == null)
            {
                return base.GivenParameter(bip);
            }
            Parameter named = ParameterList.FirstOrDefault(p => p.BuiltIn == BuiltInParameter.ROOM_PHASE || p.BuiltIn == BuiltInParameter.ROOM_PHASE_ID);
            Phase last = Document.AllElements.OfType<Phase>().LastOrDefault();
            ElementId phase = named != null ? named.AsElementId() : last == null ? ElementId.InvalidElementId : last.Id;
            return Given(bip == BuiltInParameter.ROOM_PHASE ? "Phase" : "Phase Id", bip, StorageType.ElementId, phase, true);
        }

        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            // The options argument is ignored, so every boundary location gives the same loops; in
            // Revit, SpatialElementBoundaryLocation chooses whether the segments follow the wall
            // finish, centre or core.
            return Loops.Select(l => (IList<BoundarySegment>)l.Select(s => new BoundarySegment(Document, s.Key, s.Value)).ToList()).ToList();
        }

        /// <summary>Area enclosed by the boundary (outer loop less the others), else the area parameter.</summary>
        public double Area
        {
            get
            {
                if (Loops.Count == 0)
                {
                    Parameter p = get_Parameter(BuiltInParameter.ROOM_AREA) ?? get_Parameter(BuiltInParameter.SPACE_AREA);
                    return p == null ? 0.0 : p.AsDouble();
                }
                double area = 0.0;
                for (int i = 0; i < Loops.Count; i++)
                {
                    double a = Math.Abs(SignedArea(Polygon(Loops[i])));
                    area += i == 0 ? a : -a;
                }
                return area;
            }
        }

        public double Perimeter
        {
            get { return Loops.SelectMany(l => l).Sum(s => s.Key.Length); }
        }

        public double BaseOffset
        {
            get { return Number0(BuiltInParameter.ROOM_LOWER_OFFSET); }
        }

        public double LimitOffset
        {
            get { return Number0(BuiltInParameter.ROOM_UPPER_OFFSET); }
        }

        public Level UpperLimit
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.ROOM_UPPER_LEVEL);
                return p == null || Document == null ? Level : Document.GetElement(p.AsElementId()) as Level;
            }
        }

        /// <summary>Height from the base: the height parameter, else 10 feet.</summary>
        public double UnboundedHeight
        {
            // Upper limit and limit offset play no part here: the value is the height parameter or
            // a fixed 10 feet, whereas Revit measures the unbounded height from the base level up
            // to the upper limit plus its offset.
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.ROOM_HEIGHT);
                return p == null ? 10.0 : p.AsDouble();
            }
        }

        public double Volume
        {
            // This is area times height whatever the model's settings, whereas Revit reports a
            // room's volume as zero while volume computation is turned off.
            get { return Area * UnboundedHeight; }
        }

        /// <summary>The outer boundary extruded from base to top, as one solid; null without a boundary.</summary>
        internal GeometryElement ShellGeometry()
        {
            if (Loops.Count == 0)
            {
                return null;
            }
            CurveLoop loop = new CurveLoop();
            foreach (KeyValuePair<Curve, ElementId> s in Loops[0])
            {
                XYZ a = s.Key.GetEndPoint(0);
                XYZ b = s.Key.GetEndPoint(1);
                loop.Append(Line.CreateBound(new XYZ(a.X, a.Y, BaseElevation), new XYZ(b.X, b.Y, BaseElevation)));
            }
            // Only the outer loop is extruded, as a straight prism up to the unbounded height, so
            // holes and real floor or ceiling shapes are lost; Revit's closed shell follows the
            // room's actual bounding faces.
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, UnboundedHeight);
            return GeometryElement.Of(this, new GeometryObject[] { solid });
        }

        internal double BaseElevation
        {
            get { return (Level == null ? 0.0 : Level.Elevation) + BaseOffset; }
        }

        /// <summary>True when the point is inside the outer loop, outside the other loops and between base and top.</summary>
        internal bool Contains(XYZ point)
        {
            if (point == null || Loops.Count == 0)
            {
                return false;
            }
            if (point.Z < BaseElevation - 1e-6 || point.Z > BaseElevation + UnboundedHeight + 1e-6)
            {
                return false;
            }
            bool inside = false;
            for (int i = 0; i < Loops.Count; i++)
            {
                if (InPolygon(Polygon(Loops[i]), point))
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>The box of the boundary, from base to top.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (Loops.Count == 0)
            {
                return base.get_BoundingBox(view);
            }
            List<XYZ> pts = Polygon(Loops[0]);
            BoundingBoxXYZ bb = new BoundingBoxXYZ();
            bb.Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), BaseElevation);
            bb.Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), BaseElevation + UnboundedHeight);
            return bb;
        }

        /// <summary>The first spatial element of a kind that holds the point.</summary>
        internal static T FindAt<T>(Document document, XYZ point) where T : SpatialElement
        {
            if (document == null || point == null)
            {
                return null;
            }
            return document.AllElements.OfType<T>().FirstOrDefault(s => s.Contains(point));
        }

        private string Text(BuiltInParameter bip)
        {
            Parameter p = get_Parameter(bip);
            return p == null ? null : p.AsString();
        }

        private double Number0(BuiltInParameter bip)
        {
            Parameter p = get_Parameter(bip);
            return p == null ? 0.0 : p.AsDouble();
        }

        private static List<XYZ> Polygon(List<KeyValuePair<Curve, ElementId>> loop)
        {
            List<XYZ> pts = new List<XYZ>();
            foreach (KeyValuePair<Curve, ElementId> s in loop)
            {
                IList<XYZ> t = s.Key.Tessellate();
                pts.AddRange(t.Take(t.Count - 1));
            }
            return pts;
        }

        private static double SignedArea(List<XYZ> pts)
        {
            double a = 0.0;
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ p = pts[i];
                XYZ q = pts[(i + 1) % pts.Count];
                a += p.X * q.Y - q.X * p.Y;
            }
            return a / 2.0;
        }

        private static bool InPolygon(List<XYZ> pts, XYZ point)
        {
            bool inside = false;
            for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
            {
                if ((pts[i].Y > point.Y) != (pts[j].Y > point.Y)
                    && point.X < (pts[j].X - pts[i].X) * (point.Y - pts[i].Y) / (pts[j].Y - pts[i].Y) + pts[i].X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            foreach (XElement b in e.Elements("Boundary"))
            {
                List<KeyValuePair<Curve, ElementId>> loop = new List<KeyValuePair<Curve, ElementId>>();
                foreach (XElement s in b.Elements("Segment"))
                {
                    string[] pts = ((string)s.Attribute("curve")).Split(';');
                    // Each segment is rebuilt as a straight line between its two end points, so an
                    // arc that Revit would keep as a curve becomes its chord here, and area,
                    // perimeter and point tests all work on these lines.
                    Curve c = Line.CreateBound(KindXml.Point(pts[0]), KindXml.Point(pts[1]));
                    loop.Add(new KeyValuePair<Curve, ElementId>(c, new ElementId((int?)s.Attribute("element") ?? -1)));
                }
                Loops.Add(loop);
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (List<KeyValuePair<Curve, ElementId>> loop in Loops)
            {
                e.Add(new XElement("Boundary", loop.Select(s => new XElement("Segment",
                    new XAttribute("curve", KindXml.Format(s.Key.GetEndPoint(0)) + ";" + KindXml.Format(s.Key.GetEndPoint(1))),
                    new XAttribute("element", s.Value.IntegerValue)))));
            }
        }
    }

    public class Area : SpatialElement
    {
        protected internal Area() { }
    }

    public class AreaScheme : Element
    {
        protected internal AreaScheme() { }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>The 2012 form of a boundary segment (Room.Boundary).</summary>
    public class BoundarySegment
    {
        private readonly Autodesk.Revit.DB.BoundarySegment _segment;

        internal BoundarySegment(Autodesk.Revit.DB.BoundarySegment segment)
        {
            _segment = segment;
        }

        public Curve Curve { get { return _segment.Curve; } }

        public Element Element { get { return _segment.Element; } }
    }

    public class BoundarySegmentArray : IEnumerable
    {
        internal readonly List<BoundarySegment> Items = new List<BoundarySegment>();

        public int Size { get { return Items.Count; } }

        public bool IsEmpty { get { return Items.Count == 0; } }

        public BoundarySegment this[int index] { get { return Items[index]; } }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class BoundarySegmentArrayArray : IEnumerable
    {
        internal readonly List<BoundarySegmentArray> Items = new List<BoundarySegmentArray>();

        public int Size { get { return Items.Count; } }

        public bool IsEmpty { get { return Items.Count == 0; } }

        public BoundarySegmentArray this[int index] { get { return Items[index]; } }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class Room : Autodesk.Revit.DB.SpatialElement
    {
        protected internal Room() { }

        /// <summary>The boundary in the 2012 form; null when the room has none.</summary>
        public BoundarySegmentArrayArray Boundary
        {
            get
            {
                if (Loops.Count == 0)
                {
                    return null;
                }
                BoundarySegmentArrayArray all = new BoundarySegmentArrayArray();
                foreach (IList<Autodesk.Revit.DB.BoundarySegment> loop in GetBoundarySegments(new SpatialElementBoundaryOptions()))
                {
                    BoundarySegmentArray a = new BoundarySegmentArray();
                    a.Items.AddRange(loop.Select(s => new BoundarySegment(s)));
                    all.Items.Add(a);
                }
                return all;
            }
        }

        public bool IsPointInRoom(XYZ point)
        {
            return Contains(point);
        }

        /// <summary>The room as a solid: its outer boundary extruded from base to top.</summary>
        public GeometryElement ClosedShell
        {
            get { return ShellGeometry(); }
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : Autodesk.Revit.DB.SpatialElement
    {
        protected internal Space() { }

        /// <summary>The space as a solid: its outer boundary extruded from base to top.</summary>
        public GeometryElement ClosedShell
        {
            get { return ShellGeometry(); }
        }

        public bool IsPointInSpace(XYZ point)
        {
            return Contains(point);
        }

        /// <summary>The room at the space's location point.</summary>
        public Autodesk.Revit.DB.Architecture.Room Room
        {
            get
            {
                LocationPoint lp = Location as LocationPoint;
                return FindAt<Autodesk.Revit.DB.Architecture.Room>(Document, lp == null ? null : lp.Point);
            }
        }

        /// <summary>The zone holding the space.</summary>
        public Zone Zone
        {
            get { return Document == null ? null : Document.AllElements.OfType<Zone>().FirstOrDefault(z => z.SpaceIds.Contains(Id)); }
        }
    }

    public class SpaceSet : IEnumerable
    {
        internal readonly List<Space> Items = new List<Space>();

        public SpaceSet() { }

        public int Size { get { return Items.Count; } }

        public bool IsEmpty { get { return Items.Count == 0; } }

        public bool Insert(Space item)
        {
            if (Items.Contains(item))
            {
                return false;
            }
            Items.Add(item);
            return true;
        }

        public bool Contains(Space item)
        {
            return Items.Contains(item);
        }

        public bool Erase(Space item)
        {
            return Items.Remove(item);
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>An HVAC zone: a set of spaces (model file: &lt;Space id="..."/&gt; children).</summary>
    public class Zone : Autodesk.Revit.DB.Element
    {
        internal readonly List<ElementId> SpaceIds = new List<ElementId>();

        protected internal Zone() { }

        public bool IsDefaultZone { get; internal set; }

        public Phase Phase
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.ROOM_PHASE);
                return p == null || Document == null ? null : Document.GetElement(p.AsElementId()) as Phase;
            }
        }

        public SpaceSet Spaces
        {
            get
            {
                SpaceSet set = new SpaceSet();
                foreach (ElementId id in SpaceIds)
                {
                    Space s = Document == null ? null : Document.GetElement(id) as Space;
                    if (s != null)
                    {
                        set.Insert(s);
                    }
                }
                return set;
            }
        }

        /// <summary>Moves the spaces into this zone (a space is in one zone at a time).</summary>
        public bool AddSpaces(SpaceSet spaces)
        {
            foreach (Space s in spaces)
            {
                foreach (Zone z in Document.AllElements.OfType<Zone>())
                {
                    z.SpaceIds.Remove(s.Id);
                }
                SpaceIds.Add(s.Id);
            }
            return true;
        }

        public bool RemoveSpaces(SpaceSet spaces)
        {
            foreach (Space s in spaces)
            {
                SpaceIds.Remove(s.Id);
            }
            return true;
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            IsDefaultZone = (bool?)e.Attribute("default") ?? false;
            foreach (XElement s in e.Elements("Space"))
            {
                SpaceIds.Add(new ElementId((int)s.Attribute("id")));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (IsDefaultZone)
            {
                e.SetAttributeValue("default", true);
            }
            foreach (ElementId id in SpaceIds)
            {
                e.Add(new XElement("Space", new XAttribute("id", id.IntegerValue)));
            }
        }
    }
}
