// Stand-in for the host's API (Revit), written from the add-in's calls: levels, grids, groups, planes, model/detail lines and arrays.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A level: its elevation is the LEVEL_ELEV parameter.</summary>
    public class Level : Element
    {
        protected internal Level() { }

        public double Elevation
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.LEVEL_ELEV);
                return p == null ? 0.0 : p.AsDouble();
            }
            set { AddParameter("Elevation", BuiltInParameter.LEVEL_ELEV, StorageType.Double, value); }
        }

        /// <summary>
        /// This is always equal to Elevation here. In Revit it is measured from the project origin,
        /// so it can differ from Elevation.
        /// </summary>
        public double ProjectElevation
        {
            get { return Elevation; }
        }
    }

    /// <summary>A grid line: its curve is its location curve.</summary>
    public class Grid : Element
    {
        protected internal Grid() { }

        public Curve Curve
        {
            get
            {
                LocationCurve lc = Location as LocationCurve;
                return lc == null ? null : lc.Curve;
            }
        }
    }

    /// <summary>A group of elements (model file: &lt;Member id="..."/&gt; children).</summary>
    public class Group : Element
    {
        internal readonly List<ElementId> MemberIds = new List<ElementId>();

        protected internal Group() { }

        public GroupType GroupType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as GroupType; }
            set { ChangeTypeId(value.Id); }
        }

        public ElementSet Members
        {
            get
            {
                ElementSet set = new ElementSet();
                foreach (ElementId id in MemberIds)
                {
                    Element e = Document.GetElement(id);
                    if (e != null)
                    {
                        set.Insert(e);
                    }
                }
                return set;
            }
        }

        public IList<ElementId> GetMemberIds()
        {
            return MemberIds.ToList();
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

    public class GroupType : ElementType
    {
        protected internal GroupType() { }

        /// <summary>The placed groups of this type.</summary>
        public GroupSet Groups
        {
            get
            {
                GroupSet groups = new GroupSet();
                if (Document != null)
                    foreach (Group g in new FilteredElementCollector(Document).OfClass(typeof(Group)).Cast<Group>().Where(g => g.GetTypeId() == Id))
                        groups.Insert(g);
                return groups;
            }
        }
    }

    /// <summary>A work plane.</summary>
    public class SketchPlane : Element
    {
        protected internal SketchPlane() { }

        public Plane Plane { get; internal set; }

        public Plane GetPlane() { return Plane; }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            string o = (string)e.Attribute("origin");
            string n = (string)e.Attribute("normal");
            if (o != null && n != null)
            {
                Plane = new Plane(KindXml.Point(n), KindXml.Point(o));
            }
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (Plane != null)
            {
                e.SetAttributeValue("origin", KindXml.Format(Plane.Origin));
                e.SetAttributeValue("normal", KindXml.Format(Plane.Normal));
            }
        }
    }

    /// <summary>A reference plane through a bubble end and a free end.</summary>
    public class ReferencePlane : Element
    {
        protected internal ReferencePlane() { }

        public XYZ BubbleEnd { get; internal set; }

        public XYZ FreeEnd { get; internal set; }

        public XYZ Normal { get; internal set; }

        public Plane Plane
        {
            get { return new Plane(Normal, BubbleEnd); }
        }
    }

    /// <summary>A line element: its curve is its location curve.</summary>
    public class CurveElement : Element
    {
        protected internal CurveElement() { }

        public Curve GeometryCurve
        {
            get
            {
                LocationCurve lc = Location as LocationCurve;
                return lc == null ? null : lc.Curve;
            }
        }

        public SketchPlane SketchPlane { get; set; }

    }

    public class ModelCurve : CurveElement
    {
        protected internal ModelCurve() { }
    }

    public class ModelLine : ModelCurve
    {
        protected internal ModelLine() { }
    }

    public class DetailCurve : CurveElement
    {
        protected internal DetailCurve() { }
    }

    public enum ArrayAnchorMember { Second = 0, Last = 1 }

    /// <summary>Linear arrays made of plain copies.</summary>
    public class LinearArray : Element
    {
        protected internal LinearArray() { }

        /// <summary>count - 1 copies; translation is the step (Second) or the whole span (Last).</summary>
        public static ICollection<ElementId> ArrayElementWithoutAssociation(Document document, View view, ElementId elementId, int count, XYZ translation, ArrayAnchorMember anchorMember)
        {
            return ArrayElementsWithoutAssociation(document, view, new List<ElementId> { elementId }, count, translation, anchorMember);
        }

        public static ICollection<ElementId> ArrayElementsWithoutAssociation(Document document, View view, ICollection<ElementId> elementIds, int count, XYZ translation, ArrayAnchorMember anchorMember)
        {
            List<ElementId> result = new List<ElementId>();
            // Here a count below 2 gives an empty list and there is no upper limit, unlike Revit,
            // which throws for a count outside 2 to 200. The view argument is never read, though
            // Revit uses it for view-specific elements.
            if (count < 2)
            {
                return result;
            }
            XYZ step = anchorMember == ArrayAnchorMember.Last ? translation / (count - 1) : translation;
            for (int i = 1; i < count; i++)
            {
                result.AddRange(ElementTransformUtils.CopyElements(document, elementIds, step * i));
            }
            return result;
        }
    }

    /// <summary>A divided surface on a host face.</summary>
    public class DividedSurface : Element
    {
        protected internal DividedSurface() { }

        public Element Host
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                return p == null || Document == null ? null : Document.GetElement(p.AsElementId());
            }
        }
    }

    /// <summary>
    /// The labels of built-in parameters and groups. A built-in parameter's label is its name in the English Properties
    /// palette, as Revit's API reference lists it (one entry an id: names sharing an id share a label), and its
    /// Definition.Name; ids the reference gives none for are spelt from the enum name.
    /// </summary>
    public static class LabelUtils
    {
        private static readonly Dictionary<BuiltInParameter, string> Labels = new Dictionary<BuiltInParameter, string>
        {
            { BuiltInParameter.ALL_MODEL_FAMILY_NAME, "Family Name" },
            { BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments" }, { BuiltInParameter.ALL_MODEL_MARK, "Mark" },
            { BuiltInParameter.ALL_MODEL_TYPE_MARK, "Type Mark" }, { BuiltInParameter.ASSEMBLY_NAME, "Assembly Name" },
            { BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM, "Height Offset From Level" },
            { BuiltInParameter.CURVE_ELEM_LENGTH, "Length" }, { BuiltInParameter.DATUM_TEXT, "Name" },
            { BuiltInParameter.DPART_LAYER_WIDTH, "Thickness" }, { BuiltInParameter.ELEM_CATEGORY_PARAM, "Category" },
            { BuiltInParameter.ELEM_FAMILY_PARAM, "Family" }, { BuiltInParameter.ELEM_TYPE_PARAM, "Type" },
            { BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, "Base Offset" },
            { BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, "Base Level" },
            { BuiltInParameter.FAMILY_CONTENT_PART_TYPE, "Part Type" }, { BuiltInParameter.FAMILY_HEIGHT_PARAM, "Height" },
            { BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, "Host" }, { BuiltInParameter.FAMILY_LEVEL_PARAM, "Level" },
            { BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, "Top Offset" },
            { BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, "Top Level" }, { BuiltInParameter.FAMILY_WIDTH_PARAM, "Width" },
            { BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, "Height Offset From Level" },
            { BuiltInParameter.FUNCTION_PARAM, "Function" }, { BuiltInParameter.HOST_AREA_COMPUTED, "Area" },
            { BuiltInParameter.HOST_ID_PARAM, "Host Id" }, { BuiltInParameter.HOST_VOLUME_COMPUTED, "Volume" },
            { BuiltInParameter.ID_PARAM, "Id" }, { BuiltInParameter.IFC_EXPORT_PREDEFINEDTYPE, "IFC Predefined Type" },
            { BuiltInParameter.INSTANCE_ELEVATION_PARAM, "Elevation from Level" },
            { BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, "Reference Level" },
            { BuiltInParameter.INSTANCE_STRUCT_USAGE_PARAM, "Structural Usage" }, { BuiltInParameter.KEYNOTE_PARAM, "Keynote" },
            { BuiltInParameter.LEGEND_COMPONENT, "Component Type" }, { BuiltInParameter.LEGEND_COMPONENT_VIEW, "View Direction" },
            { BuiltInParameter.LEVEL_ELEV, "Elevation" }, { BuiltInParameter.LEVEL_PARAM, "Level" },
            { BuiltInParameter.MATERIAL_ID_PARAM, "Material" }, { BuiltInParameter.PHASE_CREATED, "Phase Created" },
            { BuiltInParameter.PHY_MATERIAL_PARAM_UNIT_WEIGHT, "Unit weight" },
            { BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, "Diameter" }, { BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, "Height" },
            { BuiltInParameter.RBS_CURVE_WIDTH_PARAM, "Width" }, { BuiltInParameter.RBS_DUCT_FLOW_PARAM, "Flow" },
            { BuiltInParameter.RBS_DUCT_PRESSURE_DROP, "Pressure Drop" },
            { BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM, "System Type" },
            { BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, "Diameter" }, { BuiltInParameter.RBS_PIPE_FLOW_PARAM, "Flow" },
            { BuiltInParameter.RBS_PIPE_PRESSUREDROP_PARAM, "Pressure Drop" },
            { BuiltInParameter.RBS_PIPE_VELOCITY_PARAM, "Velocity" },
            { BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, "System Type" },
            { BuiltInParameter.RBS_PRESSURE_DROP, "Pressure Drop" },
            { BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, "Insulation Thickness" },
            { BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE, "Insulation Type" },
            { BuiltInParameter.RBS_START_LEVEL_PARAM, "Reference Level" },
            { BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, "System Classification" },
            { BuiltInParameter.RBS_SYSTEM_NAME_PARAM, "System Name" }, { BuiltInParameter.RBS_VELOCITY, "Velocity" },
            { BuiltInParameter.ROOM_AREA, "Area" }, { BuiltInParameter.ROOM_DEPARTMENT, "Department" },
            { BuiltInParameter.ROOM_DESIGN_HEATING_LOAD_PARAM, "Design Heating Load" },
            { BuiltInParameter.ROOM_HEIGHT, "Unbounded Height" }, { BuiltInParameter.ROOM_LOWER_OFFSET, "Base Offset" },
            { BuiltInParameter.ROOM_NAME, "Name" }, { BuiltInParameter.ROOM_NUMBER, "Number" },
            { BuiltInParameter.ROOM_PHASE, "Phase" }, { BuiltInParameter.ROOM_PHASE_ID, "Phase Id" },
            { BuiltInParameter.ROOM_UPPER_LEVEL, "Upper Limit" }, { BuiltInParameter.ROOM_UPPER_OFFSET, "Limit Offset" },
            { BuiltInParameter.SCHEDULE_LEVEL_PARAM, "Level" }, { BuiltInParameter.SPACE_ASSOC_ROOM_NAME, "Room Name" },
            { BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER, "Room Number" }, { BuiltInParameter.SPACE_ZONE_NAME, "Zone" },
            { BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, "Start Level Offset" },
            { BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE, "Cross-Section Rotation" },
            { BuiltInParameter.STRUCTURAL_MATERIAL_TYPE, "Structural Material Type" },
            { BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM, "Family and Type" },
            { BuiltInParameter.SYMBOL_NAME_PARAM, "Type Name" }, { BuiltInParameter.TEXT_FONT, "Text Font" },
            { BuiltInParameter.TEXT_SIZE, "Text Size" }, { BuiltInParameter.VIEWPORT_SHEET_NUMBER, "Sheet Number" },
            { BuiltInParameter.VIEWPORT_VIEW_NAME, "View Name" }, { BuiltInParameter.VIEW_DETAIL_LEVEL, "Detail Level" },
            { BuiltInParameter.VIEW_NAME, "View Name" }, { BuiltInParameter.WALL_ATTR_WIDTH_PARAM, "Width" },
            { BuiltInParameter.WALL_BASE_CONSTRAINT, "Base Constraint" }, { BuiltInParameter.WALL_BASE_OFFSET, "Base Offset" },
            { BuiltInParameter.WALL_HEIGHT_TYPE, "Top Constraint" },
            { BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT, "Structural" }, { BuiltInParameter.WALL_TOP_OFFSET, "Top Offset" },
            { BuiltInParameter.WALL_USER_HEIGHT_PARAM, "Unconnected Height" },
            { BuiltInParameter.YZ_JUSTIFICATION, "yz Justification" }, { BuiltInParameter.ZONE_NAME, "Name" },
            { BuiltInParameter.Z_OFFSET_VALUE, "z Offset Value" }
        };

        public static string GetLabelFor(BuiltInParameter parameter)
        {
            return Label(parameter) ?? Words(parameter.ToString(), "PARAM");
        }

        /// <summary>Revit's label of the parameter, or null where the table holds none.</summary>
        internal static string Label(BuiltInParameter parameter)
        {
            string label;
            return Labels.TryGetValue(parameter, out label) ? label : null;
        }

        /// <summary>
        /// The label is spelt from the enum name, so PG_GEOMETRY gives Geometry. Revit returns the
        /// Properties palette label instead, which for PG_GEOMETRY is Dimensions.
        /// </summary>
        public static string GetLabelFor(BuiltInParameterGroup group)
        {
            return Words(group.ToString().StartsWith("PG_") ? group.ToString().Substring(3) : group.ToString(), null);
        }

        private static string Words(string name, string dropSuffix)
        {
            List<string> parts = name.Split('_').Where(p => p.Length > 0 && p != dropSuffix).ToList();
            return string.Join(" ", parts.Select(p => p.Substring(0, 1) + p.Substring(1).ToLowerInvariant()));
        }
    }
}
