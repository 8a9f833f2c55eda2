// Stand-in for the host's API (Revit), written from the add-in's calls: walls, floors, roofs and other host objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum WallKind { Unknown = -1, Basic = 0, Curtain = 1, Stacked = 2 }

    public enum WallFunction { Interior = 0, Exterior = 1, Foundation = 2, Retaining = 3, Soffit = 4, CoreShaft = 5 }

    public enum WallSweepType { Sweep = 0, Reveal = 1 }

    /// <summary>An element that hosts inserts (walls, floors, roofs, ceilings).</summary>
    public class HostObject : Element
    {
        protected internal HostObject() { }

        /// <summary>Ids of the family instances and openings hosted by this element.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            List<ElementId> ids = new List<ElementId>();
            if (Document == null)
            {
                return ids;
            }
            foreach (Element e in Document.AllElements)
            {
                FamilyInstance fi = e as FamilyInstance;
                Opening op = e as Opening;
                // Only hosted family instances and, when addRectOpenings is set, hosted openings
                // are matched. The includeShadows, includeEmbeddedWalls and
                // includeSharedEmbeddedInserts flags are ignored in this stub, whereas in Revit
                // they add shadows, embedded walls and shared embedded inserts to the result.
                if ((fi != null && fi.Host != null && fi.Host.Id == Id) || (addRectOpenings && op != null && op.Host != null && op.Host.Id == Id))
                {
                    ids.Add(e.Id);
                }
            }
            return ids;
        }
    }

    /// <summary>The type of a host object: holds its compound structure.</summary>
    public class HostObjAttributes : ElementType
    {
        internal CompoundStructure Structure;

        protected internal HostObjAttributes() { }

        public CompoundStructure GetCompoundStructure()
        {
            return Structure == null ? null : Structure.Copy();
        }

        public void SetCompoundStructure(CompoundStructure structure)
        {
            Structure = structure == null ? null : structure.Copy();
        }

        /// <summary>Gives the faces of a host's solid the material of its type's structure layer (else of its first layer).</summary>
        internal Solid Painted(Solid solid)
        {
            CompoundStructureLayer layer = Structure == null ? null : Structure.GetLayers().OrderBy(l => l.Function != MaterialFunctionAssignment.Structure).FirstOrDefault();
            foreach (Face face in solid.Faces)
            {
                face.MaterialElementId = layer == null ? ElementId.InvalidElementId : layer.MaterialId;
            }
            return solid;
        }

        public override ElementType Duplicate(string name)
        {
            HostObjAttributes copy = (HostObjAttributes)base.Duplicate(name);
            copy.Structure = Structure == null ? null : Structure.Copy();
            return copy;
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();
            foreach (XElement l in e.Elements("Layer"))
            {
                MaterialFunctionAssignment function;
                Enum.TryParse((string)l.Attribute("function") ?? "Structure", out function);
                layers.Add(new CompoundStructureLayer(KindXml.Double(l, "width"), function, new ElementId((int?)l.Attribute("material") ?? -1)));
            }
            if (layers.Count > 0)
            {
                Structure = CompoundStructure.CreateSimpleCompoundStructure(layers);
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (Structure == null)
            {
                return;
            }
            foreach (CompoundStructureLayer l in Structure.GetLayers())
            {
                e.Add(new XElement("Layer",
                    new XAttribute("function", l.Function.ToString()),
                    new XAttribute("width", KindXml.Format(l.Width)),
                    new XAttribute("material", l.MaterialId.IntegerValue)));
            }
        }
    }

    public class Wall : HostObject
    {
        internal readonly bool[] JoinAllowed = { true, true };

        protected internal Wall() { }

        public WallType WallType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as WallType; }
            set { ChangeTypeId(value.Id); }
        }

        /// <summary>
        /// The wall's length, which the host gives from its location curve, and its top constraint, height, base and top offset
        /// (unconnected, 10 ft, 0 and 0 unless set).
        /// </summary>
        internal override Parameter GivenParameter(BuiltInParameter bip)
        {
            LocationCurve lc = Location as LocationCurve;
            switch (bip)
            {
                case BuiltInParameter.CURVE_ELEM_LENGTH:
                    return lc == null || lc.Curve == null ? null : Given("Length", bip, StorageType.Double, lc.Curve.Length, true);
                case BuiltInParameter.WALL_HEIGHT_TYPE:
                    return Given("Top Constraint", bip, StorageType.ElementId, ElementId.InvalidElementId, false);
                case BuiltInParameter.WALL_USER_HEIGHT_PARAM:
                    return Given("Unconnected Height", bip, StorageType.Double, 10.0, false);
                case BuiltInParameter.WALL_BASE_OFFSET:
                    return Given("Base Offset", bip, StorageType.Double, 0.0, false);
                case BuiltInParameter.WALL_TOP_OFFSET:
                    return Given("Top Offset", bip, StorageType.Double, 0.0, false);
                default:
                    return base.GivenParameter(bip);
            }
        }

        /// <summary>Width of the wall: that of its type.</summary>
        public double Width
        {
            get { return WallType == null ? 0.0 : WallType.Width; }
        }

        public bool Flipped { get; private set; }

        public void flip()
        {
            Flipped = !Flipped;
        }

        /// <summary>The exterior side: the location line's direction turned left about Z (negated when flipped).</summary>
        public XYZ Orientation
        {
            get
            {
                LocationCurve lc = Location as LocationCurve;
                if (lc == null || lc.Curve == null)
                {
                    return XYZ.BasisY;
                }
                XYZ p0 = lc.Curve.GetEndPoint(0);
                XYZ p1 = lc.Curve.GetEndPoint(1);
                XYZ dir = new XYZ(p1.X - p0.X, p1.Y - p0.Y, 0.0);
                if (dir.GetLength() < 1e-9)
                {
                    return XYZ.BasisY;
                }
                XYZ o = XYZ.BasisZ.CrossProduct(dir).Normalize();
                return Flipped ? o.Negate() : o;
            }
        }

        /// <summary>A curtain wall has a grid; other walls have none.</summary>
        public CurtainGrid CurtainGrid
        {
            get
            {
                WallType wt = WallType;
                return wt != null && wt.Kind == WallKind.Curtain ? new CurtainGrid(this) : null;
            }
        }

        /// <summary>Height above the base: up to the top constraint's level plus the top offset, else the unconnected height parameter, else 10 feet.</summary>
        internal double Height
        {
            get
            {
                Level top = Document == null ? null : Document.GetElement(get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId()) as Level;
                if (top != null)
                {
                    return top.Elevation + get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble() - BaseElevation;
                }
                Parameter p = get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                return p == null || p.AsDouble() <= 0 ? 10.0 : p.AsDouble();
            }
        }

        /// <summary>Elevation of the wall's bottom: its level (else its location line) plus the base offset.</summary>
        internal double BaseElevation
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                double offset = p == null ? 0.0 : p.AsDouble();
                Level level = Document == null ? null : Document.GetElement(LevelId) as Level;
                LocationCurve lc = Location as LocationCurve;
                double z = level != null ? level.Elevation : lc != null && lc.Curve != null ? lc.Curve.GetEndPoint(0).Z : 0.0;
                return z + offset;
            }
        }

        /// <summary>The wall as one solid: the straight footprint (location line +/- half the width) extruded by the height.</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            LocationCurve lc = Location as LocationCurve;
            double w = Width;
            if (lc == null || lc.Curve == null || w <= 0)
            {
                return base.get_Geometry(options);
            }
            double z = BaseElevation;
            XYZ a = lc.Curve.GetEndPoint(0);
            XYZ b = lc.Curve.GetEndPoint(1);
            a = new XYZ(a.X, a.Y, z);
            b = new XYZ(b.X, b.Y, z);
            XYZ half = Orientation * (w / 2.0);
            // The footprint is a straight quad between the curve's two end points, so an arc wall
            // comes out straight here. Neither hosted inserts nor wall joins cut or trim the
            // solid, unlike Revit's wall geometry, which shows openings and joins.
            CurveLoop loop = CurveLoop.Polygon(a - half, b - half, b + half, a + half);
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, Height);
            return GeometryElement.Of(this, new GeometryObject[] { WallType.Painted(solid) });
        }

        /// <summary>The box of the wall's solid.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            LocationCurve lc = Location as LocationCurve;
            if (lc == null || lc.Curve == null)
            {
                return base.get_BoundingBox(view);
            }
            XYZ half = Orientation * (Width / 2.0);
            List<XYZ> pts = new List<XYZ>();
            foreach (XYZ p in lc.Curve.Tessellate())
            {
                pts.Add(new XYZ(p.X, p.Y, BaseElevation) + half);
                pts.Add(new XYZ(p.X, p.Y, BaseElevation + Height) - half);
                pts.Add(new XYZ(p.X, p.Y, BaseElevation) - half);
            }
            BoundingBoxXYZ bb = new BoundingBoxXYZ();
            bb.Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z));
            bb.Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z));
            return bb;
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Flipped = (bool?)e.Attribute("flipped") ?? false;
            JoinAllowed[0] = (bool?)e.Attribute("join0") ?? true;
            JoinAllowed[1] = (bool?)e.Attribute("join1") ?? true;
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (Flipped)
            {
                e.SetAttributeValue("flipped", true);
            }
            if (!JoinAllowed[0])
            {
                e.SetAttributeValue("join0", false);
            }
            if (!JoinAllowed[1])
            {
                e.SetAttributeValue("join1", false);
            }
        }

    }

    public class WallType : HostObjAttributes
    {
        protected internal WallType() { }

        public WallKind Kind { get; internal set; }

        /// <summary>Width of the type: its compound structure's, else its width parameter.</summary>
        public double Width
        {
            get
            {
                if (Structure != null && Structure.LayerCount > 0)
                {
                    return Structure.GetWidth();
                }
                Parameter p = get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
                return p == null ? 0.0 : p.AsDouble();
            }
        }

        /// <summary>The type's width, which the host gives from its layers.</summary>
        internal override Parameter GivenParameter(BuiltInParameter bip)
        {
            if (bip == BuiltInParameter.WALL_ATTR_WIDTH_PARAM && Structure != null && Structure.LayerCount > 0)
            {
                return Given("Width", bip, StorageType.Double, Structure.GetWidth(), true);
            }
            return base.GivenParameter(bip);
        }

        public WallFunction Function
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                return p == null ? WallFunction.Interior : (WallFunction)p.AsInteger();
            }
        }

        public override ElementType Duplicate(string name)
        {
            WallType copy = (WallType)base.Duplicate(name);
            copy.Kind = Kind;
            return copy;
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            WallKind kind;
            Kind = Enum.TryParse((string)e.Attribute("kind") ?? "Basic", out kind) ? kind : WallKind.Basic;
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (Kind != WallKind.Basic)
            {
                e.SetAttributeValue("kind", Kind.ToString());
            }
        }
    }

    /// <summary>Joins of walls at their ends.</summary>
    public static class WallUtils
    {
        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end)
        {
            return wall.JoinAllowed[end];
        }

        public static void AllowWallJoinAtEnd(Wall wall, int end)
        {
            wall.JoinAllowed[end] = true;
        }

        public static void DisallowWallJoinAtEnd(Wall wall, int end)
        {
            // This stub only stores the flag for that end, whereas Revit also unjoins the wall at
            // that end.
            wall.JoinAllowed[end] = false;
        }
    }

    /// <summary>A wall placed on a mass face.</summary>
    public class FaceWall : HostObject
    {
        protected internal FaceWall() { }
    }

    /// <summary>Faces of host objects, taken from their geometry.</summary>
    public static class HostObjectUtils
    {
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType side)
        {
            Wall wall = hostObject as Wall;
            XYZ outward = wall != null ? wall.Orientation : XYZ.BasisY;
            if (side == ShellLayerType.Interior)
            {
                outward = outward.Negate();
            }
            return Faces(hostObject, n => n.IsAlmostEqualTo(outward));
        }

        public static IList<Reference> GetTopFaces(HostObject hostObject)
        {
            return Faces(hostObject, n => n.Z > 1e-6);
        }

        public static IList<Reference> GetBottomFaces(HostObject hostObject)
        {
            return Faces(hostObject, n => n.Z < -1e-6);
        }

        private static IList<Reference> Faces(HostObject hostObject, Func<XYZ, bool> normalTest)
        {
            List<Reference> result = new List<Reference>();
            GeometryElement geometry = hostObject.get_Geometry(new Options { ComputeReferences = true });
            if (geometry == null)
            {
                return result;
            }
            foreach (GeometryObject o in geometry)
            {
                Solid solid = o as Solid;
                if (solid == null)
                {
                    continue;
                }
                foreach (Face f in solid.Faces)
                {
                    PlanarFace pf = f as PlanarFace;
                    if (pf != null && pf.Reference != null && normalTest(pf.Normal))
                    {
                        result.Add(pf.Reference);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// A floor or ceiling: its boundary loops (model file: &lt;Boundary&gt;&lt;Segment curve="x,y,z;x,y,z"/&gt;...&lt;/Boundary&gt;, outer
    /// first) give a slab as thick as its type's compound structure, placed by its level and height offset.
    /// </summary>
    public class CeilingAndFloor : HostObject
    {
        internal readonly List<List<Curve>> Loops = new List<List<Curve>>();

        protected internal CeilingAndFloor() { }

        /// <summary>The slab's bottom elevation from its level's elevation and its thickness.</summary>
        internal virtual double Bottom(double levelElevation, double thickness)
        {
            return levelElevation;
        }

        /// <summary>The slab as one solid; none without a boundary or a type of some width.</summary>
        public override GeometryElement get_Geometry(Options options)
        {
            HostObjAttributes type = Document == null ? null : Document.GetElement(GetTypeId()) as HostObjAttributes;
            double thickness = type == null || type.Structure == null ? 0.0 : type.Structure.GetWidth();
            if (Loops.Count == 0 || thickness <= 0)
            {
                return base.get_Geometry(options);
            }
            Level level = Document.GetElement(LevelId) as Level;
            double bottom = Bottom(level == null ? 0.0 : level.Elevation, thickness);
            List<CurveLoop> profile = new List<CurveLoop>();
            foreach (List<Curve> loop in Loops)
            {
                CurveLoop curveLoop = new CurveLoop();
                foreach (Curve c in loop)
                {
                    XYZ a = c.GetEndPoint(0);
                    XYZ b = c.GetEndPoint(1);
                    curveLoop.Append(Line.CreateBound(new XYZ(a.X, a.Y, bottom), new XYZ(b.X, b.Y, bottom)));
                }
                profile.Add(curveLoop);
            }
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(profile, XYZ.BasisZ, thickness);
            return GeometryElement.Of(this, new GeometryObject[] { type.Painted(solid) });
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            foreach (XElement b in e.Elements("Boundary"))
            {
                Loops.Add(KindXml.Segments(b));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (List<Curve> loop in Loops)
            {
                e.Add(KindXml.Sketch("Boundary", loop));
            }
        }
    }

    /// <summary>A floor: its top lies at the level's elevation plus FLOOR_HEIGHTABOVELEVEL_PARAM.</summary>
    public class Floor : CeilingAndFloor
    {
        protected internal Floor() { }

        public FloorType FloorType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as FloorType; }
            set { ChangeTypeId(value.Id); }
        }

        internal override double Bottom(double levelElevation, double thickness)
        {
            Parameter offset = get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            return levelElevation + (offset == null ? 0.0 : offset.AsDouble()) - thickness;
        }
    }

    public class FloorType : HostObjAttributes
    {
        protected internal FloorType() { }
    }

    /// <summary>A ceiling: its bottom lies at the level's elevation plus CEILING_HEIGHTABOVELEVEL_PARAM.</summary>
    public class Ceiling : CeilingAndFloor
    {
        protected internal Ceiling() { }

        internal override double Bottom(double levelElevation, double thickness)
        {
            Parameter offset = get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
            return levelElevation + (offset == null ? 0.0 : offset.AsDouble());
        }
    }

    /// <summary>
    /// A roof; one sketched by its footprint keeps it (model file: &lt;Footprint&gt;&lt;Segment curve="x,y,z;x,y,z"/&gt;...&lt;/Footprint&gt;).
    /// </summary>
    public class RoofBase : HostObject
    {
        internal readonly List<Curve> Footprint = new List<Curve>();

        protected internal RoofBase() { }

        public RoofType RoofType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as RoofType; }
            set { ChangeTypeId(value.Id); }
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            foreach (XElement f in e.Elements("Footprint"))
            {
                Footprint.AddRange(KindXml.Segments(f));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (Footprint.Count > 0)
            {
                e.Add(KindXml.Sketch("Footprint", Footprint));
            }
        }
    }

    public class RoofType : HostObjAttributes
    {
        protected internal RoofType() { }
    }

    /// <summary>The grid of a curtain wall: the panels and mullions the wall hosts.</summary>
    public class CurtainGrid
    {
        private readonly Wall _wall;

        internal CurtainGrid(Wall wall)
        {
            _wall = wall;
        }

        public ElementSet Panels
        {
            get { return Hosted<Panel>(); }
        }

        public ElementSet Mullions
        {
            get { return Hosted<Mullion>(); }
        }

        private ElementSet Hosted<T>() where T : FamilyInstance
        {
            ElementSet set = new ElementSet();
            foreach (Element e in _wall.Document.AllElements)
            {
                T t = e as T;
                if (t != null && t.Host != null && t.Host.Id == _wall.Id)
                {
                    set.Insert(t);
                }
            }
            return set;
        }
    }

    /// <summary>A rectangular or sketched opening cut in a host.</summary>
    public class Opening : Element
    {
        protected internal Opening() { }

        public Element Host
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                return p == null || Document == null ? null : Document.GetElement(p.AsElementId());
            }
        }

        /// <summary>True when the opening is given by two corner points.</summary>
        public bool IsRectBoundary
        {
            get { return BoundaryRect != null; }
        }

        /// <summary>The two corners of a rectangular opening (its bounding box's Min and Max).</summary>
        public IList<XYZ> BoundaryRect
        {
            get
            {
                BoundingBoxXYZ bb = get_BoundingBox(null);
                // Any opening that has a bounding box counts as rectangular in this stub, so a
                // sketched opening also reports two corners here. Revit gives IsRectBoundary false
                // for sketched openings.
                return bb == null ? null : new List<XYZ> { bb.Min, bb.Max };
            }
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class FaceWall : Autodesk.Revit.DB.HostObject
    {
        protected internal FaceWall() { }
    }
}
