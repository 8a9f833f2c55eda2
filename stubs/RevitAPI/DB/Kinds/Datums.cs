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

    /// <summary>User-visible names of built-in enums: the enum name in words.</summary>
    public static class LabelUtils
    {
        public static string GetLabelFor(BuiltInParameter parameter)
        {
            return Words(parameter.ToString(), "PARAM");
        }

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
