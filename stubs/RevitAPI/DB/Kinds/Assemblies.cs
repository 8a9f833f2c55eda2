// Stand-in for the host's API (Revit), written from the add-in's calls: assemblies, their views, and parts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum AssemblyDetailViewOrientation
    {
        ElevationTop = 0, ElevationBottom = 1, ElevationLeft = 2, ElevationRight = 3, ElevationFront = 4, ElevationBack = 5,
        DetailSectionA = 6, DetailSectionB = 7, HorizontalDetail = 8
    }

    /// <summary>An assembly: its member ids, its naming category and its type (which carries the name).</summary>
    public class AssemblyInstance : Element
    {
        internal readonly List<ElementId> MemberIds = new List<ElementId>();

        protected internal AssemblyInstance() { }

        public ElementId NamingCategoryId { get; internal set; }

        public string AssemblyTypeName
        {
            get
            {
                Element t = Document == null ? null : Document.GetElement(GetTypeId());
                return t == null ? Name : t.Name;
            }
            set
            {
                Element t = Document == null ? null : Document.GetElement(GetTypeId());
                if (t != null)
                {
                    t.Name = value;
                }
                Name = value;
            }
        }

        /// <summary>A category is valid for naming when one of the members has it.</summary>
        public static bool IsValidNamingCategory(Document document, ElementId namingCategoryId, ICollection<ElementId> assemblyMemberIds)
        {
            return assemblyMemberIds.Select(id => document.GetElement(id))
                .Any(e => e != null && e.Category != null && e.Category.Id == namingCategoryId);
        }

        /// <summary>Makes a new assembly type and instance holding the members.</summary>
        public static AssemblyInstance Create(Document document, ICollection<ElementId> assemblyMemberIds, ElementId namingCategoryId)
        {
            // Only a null or empty member list is refused here. The naming category is never
            // checked against the members, whereas Revit's Create throws an ArgumentException when
            // IsValidNamingCategory would be false for them.
            if (assemblyMemberIds == null || assemblyMemberIds.Count == 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("assemblyMemberIds is empty.");
            }
            AssemblyType type = new AssemblyType();
            type.Name = "Assembly " + (document.AllElements.OfType<AssemblyType>().Count() + 1);
            document.AddElement(type);
            type.SetCategory(BuiltInCategory.OST_Assemblies);
            AssemblyInstance a = new AssemblyInstance();
            a.Name = type.Name;
            a.NamingCategoryId = namingCategoryId;
            document.AddElement(a);
            a.SetCategory(BuiltInCategory.OST_Assemblies);
            a.ChangeTypeId(type.Id);
            a.AddMemberIds(assemblyMemberIds);
            BoundingBoxXYZ bb = a.get_BoundingBox(null);
            a.Location = new LocationPoint(bb == null ? XYZ.Zero : (bb.Min + bb.Max) / 2.0);
            return a;
        }

        public ICollection<ElementId> GetMemberIds()
        {
            return MemberIds.ToList();
        }

        public void AddMemberIds(ICollection<ElementId> memberIds)
        {
            foreach (ElementId id in memberIds)
            {
                if (!MemberIds.Contains(id))
                {
                    MemberIds.Add(id);
                    Element e = Document.GetElement(id);
                    if (e != null)
                    {
                        e.AssemblyInstanceId = Id;
                    }
                }
            }
        }

        public void RemoveMemberIds(ICollection<ElementId> memberIds)
        {
            foreach (ElementId id in memberIds)
            {
                if (MemberIds.Remove(id))
                {
                    Element e = Document.GetElement(id);
                    if (e != null)
                    {
                        e.AssemblyInstanceId = ElementId.InvalidElementId;
                    }
                }
            }
        }

        /// <summary>The box around the members.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            List<XYZ> pts = new List<XYZ>();
            foreach (ElementId id in MemberIds)
            {
                Element e = Document.GetElement(id);
                BoundingBoxXYZ bb = e == null ? null : e.get_BoundingBox(view);
                if (bb != null)
                {
                    pts.Add(bb.Min);
                    pts.Add(bb.Max);
                }
            }
            if (pts.Count == 0)
            {
                return null;
            }
            BoundingBoxXYZ box = new BoundingBoxXYZ();
            box.Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z));
            box.Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z));
            return box;
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            NamingCategoryId = new ElementId((int?)e.Attribute("namingCategory") ?? -1);
            foreach (XElement m in e.Elements("Member"))
            {
                MemberIds.Add(new ElementId((int)m.Attribute("id")));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (NamingCategoryId != null)
            {
                e.SetAttributeValue("namingCategory", NamingCategoryId.IntegerValue);
            }
            foreach (ElementId id in MemberIds)
            {
                e.Add(new XElement("Member", new XAttribute("id", id.IntegerValue)));
            }
        }
    }

    public class AssemblyType : ElementType
    {
        protected internal AssemblyType() { }
    }

    /// <summary>Views of an assembly: each is a new view tied to the assembly.</summary>
    public static class AssemblyViewUtils
    {
        public static View3D Create3DOrthographic(Document document, ElementId assemblyInstanceId)
        {
            return NewView(new View3D(), document, assemblyInstanceId, ViewType.ThreeD, "3D Ortho");
        }

        public static ViewSection CreateDetailSection(Document document, ElementId assemblyInstanceId, AssemblyDetailViewOrientation direction)
        {
            // The orientation only goes into the view's name, and the crop box is the assembly's
            // box whatever the orientation. Revit instead sets the section's view direction from
            // the orientation.
            ViewSection v = NewView(new ViewSection(), document, assemblyInstanceId, ViewType.Section, direction.ToString());
            AssemblyInstance a = document.GetElement(assemblyInstanceId) as AssemblyInstance;
            BoundingBoxXYZ bb = a == null ? null : a.get_BoundingBox(null);
            if (bb != null)
            {
                v.CropBox = bb;
            }
            return v;
        }

        public static ViewSchedule CreatePartList(Document document, ElementId assemblyInstanceId)
        {
            return NewView(new ViewSchedule(), document, assemblyInstanceId, ViewType.Schedule, "Parts List");
        }

        public static ViewSchedule CreateMaterialTakeoff(Document document, ElementId assemblyInstanceId)
        {
            return NewView(new ViewSchedule(), document, assemblyInstanceId, ViewType.Schedule, "Material Takeoff");
        }

        public static ViewSheet CreateSheet(Document document, ElementId assemblyInstanceId, ElementId titleBlockId)
        {
            ViewSheet sheet = NewView(new ViewSheet(), document, assemblyInstanceId, ViewType.DrawingSheet, "Sheet");
            if (titleBlockId != null && titleBlockId != ElementId.InvalidElementId)
            {
                FamilySymbol titleBlock = document.GetElement(titleBlockId) as FamilySymbol;
                if (titleBlock != null)
                {
                    document.Create.NewFamilyInstance(XYZ.Zero, titleBlock, sheet);
                }
            }
            return sheet;
        }

        private static T NewView<T>(T view, Document document, ElementId assemblyInstanceId, ViewType viewType, string what) where T : View
        {
            Element a = document.GetElement(assemblyInstanceId);
            view.Init(viewType, (a == null ? "Assembly" : a.Name) + " - " + what);
            view.AssociatedAssemblyInstanceId = assemblyInstanceId;
            document.AddElement(view);
            view.SetCategory(viewType == ViewType.DrawingSheet ? BuiltInCategory.OST_Sheets : BuiltInCategory.OST_Views);
            return view;
        }
    }

    /// <summary>Makes parts of an element or divides parts: the maker records the elements it works on.</summary>
    public class PartMaker : Element
    {
        internal readonly List<ElementId> SourceIds = new List<ElementId>();

        protected internal PartMaker() { }

        public ICollection<ElementId> GetDividedElementIds()
        {
            return SourceIds.ToList();
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            foreach (XElement m in e.Elements("Source"))
            {
                SourceIds.Add(new ElementId((int)m.Attribute("id")));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (ElementId id in SourceIds)
            {
                e.Add(new XElement("Source", new XAttribute("id", id.IntegerValue)));
            }
        }
    }

    /// <summary>A part made from one layer of a host element (its material and thickness as parameters).</summary>
    public class Part : Element
    {
        protected internal Part() { }

        public ElementId SourceId
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                return p == null ? ElementId.InvalidElementId : p.AsElementId();
            }
        }
    }

    /// <summary>Parts: one part per compound-structure layer of each source element.</summary>
    public static class PartUtils
    {
        public static void CreateParts(Document document, ICollection<ElementId> hostIds)
        {
            foreach (ElementId id in hostIds)
            {
                HostObject host = document.GetElement(id) as HostObject;
                if (host == null || GetAssociatedPartMaker(document, id) != null)
                {
                    continue;
                }
                PartMaker maker = new PartMaker();
                maker.Name = "Part Maker";
                document.AddElement(maker);
                maker.SourceIds.Add(id);
                HostObjAttributes type = document.GetElement(host.GetTypeId()) as HostObjAttributes;
                CompoundStructure cs = type == null ? null : type.GetCompoundStructure();
                IList<CompoundStructureLayer> layers = cs == null ? new List<CompoundStructureLayer> { new CompoundStructureLayer() } : cs.GetLayers();
                foreach (CompoundStructureLayer layer in layers)
                {
                    Part part = new Part();
                    part.Name = "Part";
                    document.AddElement(part);
                    part.SetCategory(BuiltInCategory.OST_Parts);
                    part.Location = host.Location;
                    part.LevelId = host.LevelId;
                    part.AddParameter("Host Id", BuiltInParameter.HOST_ID_PARAM, StorageType.ElementId, id);
                    part.AddParameter("Material", BuiltInParameter.MATERIAL_ID_PARAM, StorageType.ElementId, layer.MaterialId);
                    part.AddParameter("Thickness", BuiltInParameter.DPART_LAYER_WIDTH, StorageType.Double, layer.Width);
                }
            }
        }

        public static PartMaker GetAssociatedPartMaker(Document document, ElementId elementId)
        {
            return document.AllElements.OfType<PartMaker>().FirstOrDefault(m => m.SourceIds.Contains(elementId));
        }

        public static IList<Element> GetAssociatedParts(Document document, ElementId elementId, bool includePartsWithAssociatedParts, bool includeAllChildren)
        {
            // Both flags are ignored here, and only parts whose Host Id parameter names this
            // element come back. In Revit the flags add parts that have their own parts, and all
            // descendant parts.
            return document.AllElements.OfType<Part>().Where(p => p.SourceId == elementId).Cast<Element>().ToList();
        }

        /// <summary>Records a division of the parts of the elements (the parts themselves are kept whole).</summary>
        public static PartMaker DivideParts(Document document, ICollection<ElementId> elementIdsToDivide, ICollection<ElementId> intersectingReferenceIds, IList<Curve> curveArray, ElementId sketchPlaneId)
        {
            // The curves, the intersecting references and the sketch plane are never read, so no
            // cut is made. Revit uses them to split the parts.
            PartMaker maker = new PartMaker();
            maker.Name = "Division";
            document.AddElement(maker);
            maker.SourceIds.AddRange(elementIdsToDivide);
            return maker;
        }
    }
}
