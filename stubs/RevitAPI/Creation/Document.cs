// Stand-in for the host's API (Revit), written from the add-in's calls: element creation on a document (doc.Create.New*): each creates the element, adds it to the document and sets its location, type, level and parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document _doc;

        internal Document(Autodesk.Revit.DB.Document doc)
        {
            _doc = doc;
        }

        private T Add<T>(T e, string name, BuiltInCategory category) where T : Element
        {
            e.Name = name;
            _doc.AddElement(e);
            e.SetCategory(category);
            return e;
        }

        private static ElementId IdOf(Element e)
        {
            return e == null ? ElementId.InvalidElementId : e.Id;
        }

        // ---- walls ----

        public Wall NewWall(Curve curve, WallType wallType, Level level, double height, double offset, bool flip, bool structural)
        {
            Wall wall = Add(new Wall(), wallType == null ? "Wall" : wallType.Name, BuiltInCategory.OST_Walls);
            if (wallType != null)
            {
                wall.ChangeTypeId(wallType.Id);
            }
            wall.Location = new LocationCurve(curve);
            wall.LevelId = IdOf(level);
            wall.AddParameter("Base Constraint", BuiltInParameter.WALL_BASE_CONSTRAINT, StorageType.ElementId, IdOf(level));
            wall.AddParameter("Unconnected Height", BuiltInParameter.WALL_USER_HEIGHT_PARAM, StorageType.Double, height);
            wall.AddParameter("Base Offset", BuiltInParameter.WALL_BASE_OFFSET, StorageType.Double, offset);
            wall.AddParameter("Structural", BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT, StorageType.Integer, structural ? 1 : 0);
            if (flip)
            {
                wall.flip();
            }
            return wall;
        }

        /// <summary>A wall from a vertical profile: its lowest horizontal curve is the location line, the profile's height its height.</summary>
        public Wall NewWall(CurveArray curves, WallType wallType, Level level, bool structural, XYZ normal)
        {
            // Only the lowest horizontal curve and the profile's overall height reach the wall
            // here, so a sloped or notched profile becomes a plain rectangular wall in this stub;
            // Revit keeps the given profile as the wall's shape.
            List<Curve> profile = curves.Cast<Curve>().ToList();
            List<XYZ> points = profile.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            double bottom = points.Min(p => p.Z);
            double top = points.Max(p => p.Z);
            Curve baseCurve = profile.Where(c => Math.Abs(c.GetEndPoint(0).Z - bottom) < 1e-6 && Math.Abs(c.GetEndPoint(1).Z - bottom) < 1e-6)
                .OrderByDescending(c => c.Length).FirstOrDefault() ?? profile[0];
            double levelElevation = level == null ? 0.0 : level.Elevation;
            Wall wall = NewWall(baseCurve, wallType, level, top - bottom, bottom - levelElevation, false, structural);
            if (normal != null && wall.Orientation.DotProduct(normal) < 0)
            {
                wall.flip();
            }
            return wall;
        }

        // ---- floors ----

        /// <summary>A floor of the type on the level, its boundary the closed loop of curves (as the floor tool's sketch gives it).</summary>
        internal Floor NewFloor(List<Curve> boundary, FloorType floorType, Level level)
        {
            Floor floor = Add(new Floor(), floorType.Name, BuiltInCategory.OST_Floors);
            floor.ChangeTypeId(floorType.Id);
            floor.LevelId = IdOf(level);
            floor.AddParameter("Level", BuiltInParameter.LEVEL_PARAM, StorageType.ElementId, IdOf(level));
            floor.AddParameter("Height Offset From Level", BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, StorageType.Double, 0.0);
            floor.Loops.Add(boundary);
            return floor;
        }

        // ---- roofs ----

        /// <summary>A roof of the type on the level, its footprint the closed loop of curves (as the roof-by-footprint tool's sketch gives it).</summary>
        internal RoofBase NewFootPrintRoof(List<Curve> footprint, RoofType roofType, Level level)
        {
            RoofBase roof = Add(new RoofBase(), roofType.Name, BuiltInCategory.OST_Roofs);
            roof.ChangeTypeId(roofType.Id);
            roof.LevelId = IdOf(level);
            roof.Footprint.AddRange(footprint);
            return roof;
        }

        // ---- family instances ----

        private FamilyInstance NewInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            FamilyInstance fi = new FamilyInstance();
            fi.Name = symbol.Name;
            _doc.AddElement(fi);
            fi.SetCategory(symbol.Category);
            fi.ChangeTypeId(symbol.Id);
            fi.Location = new LocationPoint(location);
            fi.StructuralType = structuralType;
            Level lvl = level ?? (host == null ? null : _doc.GetElement(host.LevelId) as Level);
            fi.LevelId = IdOf(lvl);
            fi.AddParameter("Level", BuiltInParameter.FAMILY_LEVEL_PARAM, StorageType.ElementId, IdOf(lvl));
            fi.AddParameter("Elevation from Level", BuiltInParameter.INSTANCE_ELEVATION_PARAM, StorageType.Double, location.Z - (lvl == null ? 0.0 : lvl.Elevation));
            Family.GiveInstanceParameters(fi);
            if (host != null)
            {
                fi.AddParameter("Host Id", BuiltInParameter.HOST_ID_PARAM, StorageType.ElementId, host.Id);
                Wall wall = host as Wall;
                LocationCurve lc = wall == null ? null : wall.Location as LocationCurve;
                if (lc != null)
                {
                    // A wall-hosted instance faces the wall's exterior: its Y axis along the wall's orientation.
                    XYZ o = wall.Orientation;
                    ((LocationPoint)fi.Location).Rotation = Math.Atan2(-o.X, o.Y);
                }
            }
            return fi;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            return NewInstance(location, symbol, null, null, structuralType);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return NewInstance(location, symbol, null, level, structuralType);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType)
        {
            return NewInstance(location, symbol, host, null, structuralType);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            return NewInstance(location, symbol, host, level, structuralType);
        }

        /// <summary>A face-based instance: on the face's owner, turned so its X axis follows the reference direction.</summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            // The instance is only turned about the vertical axis, and the face's normal is never
            // used, so on a sloped or vertical face its orientation differs from Revit's, which
            // aligns the instance with the face it is placed on.
            Element host = face != null && face.Reference != null ? _doc.GetElement(face.Reference.ElementId) : null;
            FamilyInstance fi = NewInstance(location, symbol, host, null, StructuralType.NonStructural);
            if (referenceDirection != null && referenceDirection.GetLength() > 1e-9)
            {
                ((LocationPoint)fi.Location).Rotation = Math.Atan2(referenceDirection.Y, referenceDirection.X);
            }
            return fi;
        }

        /// <summary>A view-specific instance (title block, annotation) owned by the view.</summary>
        public FamilyInstance NewFamilyInstance(XYZ origin, FamilySymbol symbol, View specView)
        {
            FamilyInstance fi = NewInstance(origin, symbol, null, null, StructuralType.NonStructural);
            fi.OwnerViewId = specView.Id;
            return fi;
        }

        // ---- MEP curves and fittings ----

        /// <summary>A pipe between the points on the level at or below its start, of the default size (1 in).</summary>
        public Pipe NewPipe(XYZ startPoint, XYZ endPoint, PipeType pipeType)
        {
            Pipe pipe = Add(new Pipe(), pipeType == null ? "Pipe" : pipeType.Name, BuiltInCategory.OST_PipeCurves);
            if (pipeType != null)
            {
                pipe.ChangeTypeId(pipeType.Id);
            }
            pipe.Location = new LocationCurve(Line.CreateBound(startPoint, endPoint));
            SetLevel(pipe, startPoint);
            pipe.AddParameter("Diameter", BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, StorageType.Double, 1.0 / 12.0);
            return pipe;
        }

        /// <summary>
        /// A duct between the points on the level at or below its start, of the default size (12 in): a diameter when
        /// its type's family is a round duct, else width and height.
        /// </summary>
        public Duct NewDuct(XYZ startPoint, XYZ endPoint, DuctType ductType)
        {
            Duct duct = Add(new Duct(), ductType == null ? "Duct" : ductType.Name, BuiltInCategory.OST_DuctCurves);
            if (ductType != null)
            {
                duct.ChangeTypeId(ductType.Id);
            }
            duct.Location = new LocationCurve(Line.CreateBound(startPoint, endPoint));
            SetLevel(duct, startPoint);
            if (ductType != null && ductType.FamilyName.Contains("Round"))
            {
                duct.AddParameter("Diameter", BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, StorageType.Double, 1.0);
            }
            else
            {
                duct.AddParameter("Width", BuiltInParameter.RBS_CURVE_WIDTH_PARAM, StorageType.Double, 1.0);
                duct.AddParameter("Height", BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, StorageType.Double, 1.0);
            }
            return duct;
        }

        /// <summary>The reference level of a new curve: the highest level at or below the point, else the lowest.</summary>
        private void SetLevel(MEPCurve curve, XYZ point)
        {
            List<Level> levels = _doc.AllElements.OfType<Level>().OrderBy(l => l.Elevation).ToList();
            Level level = levels.LastOrDefault(l => l.Elevation <= point.Z + 1e-9) ?? levels.FirstOrDefault();
            if (level != null)
            {
                curve.LevelId = level.Id;
                curve.ReferenceLevel = level;
            }
        }

        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2)
        {
            return NewFitting(PartType.Elbow, connector1, connector2);
        }

        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3)
        {
            return NewFitting(PartType.Tee, connector1, connector2, connector3);
        }

        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4)
        {
            return NewFitting(PartType.Cross, connector1, connector2, connector3, connector4);
        }

        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2)
        {
            return NewFitting(PartType.Transition, connector1, connector2);
        }

        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2)
        {
            return NewFitting(PartType.Union, connector1, connector2);
        }

        /// <summary>A tap from the connector onto the curve, at the connector's point projected on it.</summary>
        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve)
        {
            LocationCurve lc = curve.Location as LocationCurve;
            XYZ at = lc.Curve.Project(connector.Origin).XYZPoint;
            FamilyInstance fi = NewFitting(PartType.SpudPerpendicular, connector);
            fi.Location = new LocationPoint(at);
            return fi;
        }

        /// <summary>
        /// A fitting of the loaded family whose part type matches, in the connectors' domain; it gets
        /// one connector facing each given connector and is connected to them. Without such a family
        /// it fails as the host does.
        /// </summary>
        private FamilyInstance NewFitting(PartType partType, params Connector[] connectors)
        {
            Connector first = connectors[0];
            BuiltInCategory category = first.Domain == Domain.DomainHvac ? BuiltInCategory.OST_DuctFitting : BuiltInCategory.OST_PipeFitting;
            // This stub takes the first loaded family symbol in the category whose part type
            // matches; Revit instead chooses the fitting from the pipe or duct type's fitting
            // settings.
            FamilySymbol symbol = _doc.AllElements.OfType<FamilySymbol>().FirstOrDefault(s =>
                s.Category != null && s.Category.Id.IntegerValue == (int)category && FittingPartType(s) == partType);
            if (symbol == null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("No " + partType + " fitting family is loaded for " + category + ".");
            }
            FamilyInstance fi = NewInstance(first.Origin, symbol, null, null, StructuralType.NonStructural);
            MEPCurve curve = first.Owner as MEPCurve;
            fi.LevelId = curve == null ? ElementId.InvalidElementId : curve.LevelId;
            foreach (Connector c in connectors)
            {
                Connector own = fi.AddConnector(c.Domain, c.Origin, c.CoordinateSystem.BasisZ.Negate(), c.Shape, c.Radius, c.Width, c.Height);
                own.ConnectTo(c);
            }
            return fi;
        }

        private static PartType FittingPartType(FamilySymbol symbol)
        {
            Parameter p = symbol.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            if (p == null && symbol.Family != null)
            {
                p = symbol.Family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            }
            return p == null ? PartType.Undefined : (PartType)p.AsInteger();
        }

        // ---- annotation and lines ----

        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string text)
        {
            // In this stub baseVec and upVec are ignored, so every note has the same orientation,
            // whereas Revit uses them for the direction of the text. The note also gets the first
            // TextNoteType found, not the document's default text type.
            TextNote note = Add(new TextNote(), "Text", BuiltInCategory.OST_TextNotes);
            note.Location = new LocationPoint(origin);
            note.OwnerViewId = view.Id;
            note.Text = text;
            note.Width = lineWidth;
            note.Align = textAlign;
            TextNoteType type = _doc.AllElements.OfType<TextNoteType>().FirstOrDefault();
            if (type != null)
            {
                note.ChangeTypeId(type.Id);
            }
            return note;
        }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            DetailCurve curve = new DetailCurve();
            Add(curve, "Detail Line", BuiltInCategory.OST_Lines);
            curve.Location = new LocationCurve(geometryCurve);
            curve.OwnerViewId = view.Id;
            return curve;
        }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            // No check is made here that the curve lies in the sketch plane; Revit throws an
            // ArgumentException in that case, as NewAreaBoundaryLine does below.
            ModelCurve curve = geometryCurve is Line ? new ModelLine() : new ModelCurve();
            Add(curve, "Model Line", BuiltInCategory.OST_Lines);
            curve.Location = new LocationCurve(geometryCurve);
            curve.SketchPlane = sketchPlane;
            return curve;
        }

        public ModelCurve NewAreaBoundaryLine(SketchPlane sketchPlane, Curve geometryCurve, ViewPlan areaView)
        {
            // As in Revit, the curve must lie in the sketch plane.
            if (Math.Abs(sketchPlane.Plane.SignedDistanceTo(geometryCurve.GetEndPoint(0))) > 1e-6 || Math.Abs(sketchPlane.Plane.SignedDistanceTo(geometryCurve.GetEndPoint(1))) > 1e-6)
                throw new Autodesk.Revit.Exceptions.ArgumentException("Curve must be in the plane.");
            ModelCurve curve = geometryCurve is Line ? new ModelLine() : new ModelCurve();
            Add(curve, "Area Boundary", BuiltInCategory.OST_AreaSchemeLines);
            curve.Location = new LocationCurve(geometryCurve);
            curve.SketchPlane = sketchPlane;
            curve.OwnerViewId = areaView.Id;
            return curve;
        }

        public SketchPlane NewSketchPlane(Plane plane)
        {
            SketchPlane sp = Add(new SketchPlane(), "Sketch Plane", BuiltInCategory.OST_SketchLines);
            sp.Plane = plane;
            return sp;
        }

        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
        {
            ReferencePlane rp = Add(new ReferencePlane(), "Reference Plane", BuiltInCategory.OST_CLines);
            rp.BubbleEnd = bubbleEnd;
            rp.FreeEnd = freeEnd;
            rp.Normal = (freeEnd - bubbleEnd).CrossProduct(cutVec).Normalize();
            rp.Location = new LocationCurve(Line.CreateBound(bubbleEnd, freeEnd));
            return rp;
        }

        // ---- views ----

        private T NewView<T>(T view, ViewType viewType, string name, BuiltInCategory category) where T : View
        {
            view.Init(viewType, name);
            _doc.AddElement(view);
            view.SetCategory(category);
            return view;
        }

        private string NextName(string prefix)
        {
            int n = _doc.AllElements.OfType<View>().Count(v => v.Name != null && v.Name.StartsWith(prefix)) + 1;
            return prefix + " " + n;
        }

        /// <summary>A section whose crop box is the given box (its transform gives the view's axes).</summary>
        public ViewSection NewViewSection(BoundingBoxXYZ box)
        {
            ViewSection v = NewView(new ViewSection(), ViewType.Section, NextName("Section"), BuiltInCategory.OST_Views);
            v.CropBox = box;
            v.CropBoxActive = true;
            return v;
        }

        public ViewPlan NewViewPlan(string pViewName, Level pLevel, ViewPlanType viewPlanType)
        {
            ViewPlan v = NewView(new ViewPlan(), viewPlanType == ViewPlanType.CeilingPlan ? ViewType.CeilingPlan : ViewType.FloorPlan,
                pViewName ?? NextName(pLevel == null ? "Plan" : pLevel.Name), BuiltInCategory.OST_Views);
            v.LevelId = IdOf(pLevel);
            return v;
        }

        /// <summary>An isometric view looking along the given direction.</summary>
        public View3D NewView3D(XYZ viewDirection)
        {
            View3D v = NewView(new View3D(), ViewType.ThreeD, NextName("3D View"), BuiltInCategory.OST_Views);
            XYZ z = viewDirection.Negate().Normalize();
            XYZ x = Math.Abs(z.Z) > 0.99 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(z).Normalize();
            BoundingBoxXYZ box = new BoundingBoxXYZ();
            Transform t = Transform.Identity;
            t.BasisX = x;
            t.BasisY = z.CrossProduct(x);
            t.BasisZ = z;
            box.Transform = t;
            v.CropBox = box;
            return v;
        }

        public ViewDrafting NewViewDrafting()
        {
            return NewView(new ViewDrafting(), ViewType.DraftingView, NextName("Drafting View"), BuiltInCategory.OST_Views);
        }

        public ViewSheet NewViewSheet(FamilySymbol titleBlock)
        {
            ViewSheet sheet = NewView(new ViewSheet(), ViewType.DrawingSheet, NextName("Sheet"), BuiltInCategory.OST_Sheets);
            if (titleBlock != null)
            {
                NewFamilyInstance(XYZ.Zero, titleBlock, sheet);
            }
            return sheet;
        }

        // ---- groups and zones ----

        /// <summary>A group of the elements, with a new group type; its location point is the centre of their boxes.</summary>
        public Group NewGroup(ElementSet elementSet)
        {
            return NewGroup(elementSet.Cast<Element>().Select(e => e.Id).ToList());
        }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            GroupType type = Add(new GroupType(), "Group " + (_doc.AllElements.OfType<GroupType>().Count() + 1), BuiltInCategory.OST_IOSModelGroups);
            Group group = Add(new Group(), type.Name, BuiltInCategory.OST_IOSModelGroups);
            group.ChangeTypeId(type.Id);
            group.MemberIds.AddRange(elementIds);
            List<XYZ> pts = new List<XYZ>();
            foreach (ElementId id in elementIds)
            {
                Element e = _doc.GetElement(id);
                BoundingBoxXYZ bb = e == null ? null : e.get_BoundingBox(null);
                if (bb != null)
                {
                    pts.Add(bb.Min);
                    pts.Add(bb.Max);
                }
            }
            XYZ centre = pts.Count == 0 ? XYZ.Zero : new XYZ((pts.Min(p => p.X) + pts.Max(p => p.X)) / 2, (pts.Min(p => p.Y) + pts.Max(p => p.Y)) / 2, pts.Min(p => p.Z));
            group.Location = new LocationPoint(centre);
            return group;
        }

        public Zone NewZone(Level level, Phase phase)
        {
            Zone zone = Add(new Zone(), "Zone", BuiltInCategory.OST_HVAC_Zones);
            zone.LevelId = IdOf(level);
            zone.AddParameter("Phase", BuiltInParameter.ROOM_PHASE, StorageType.ElementId, IdOf(phase));
            return zone;
        }
    }
}
