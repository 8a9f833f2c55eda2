// Stand-in for the host's API (Revit), written from the add-in's calls: structural kinds (rebar, truss) and their enums.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }

    public enum StructuralMaterialType { Undefined = 0, Steel = 1, Concrete = 2, Wood = 3, Other = 4, PrecastConcrete = 5 }

    public enum StructuralInstanceUsage
    {
        Undefined = 0, Wall = 1, Column = 2, Girder = 3, Joist = 4, Purlin = 5, Brace = 6, HorizontalBracing = 7,
        KickerBracing = 8, Other = 9, TrussChord = 10, TrussWeb = 11, Automatic = 12
    }

    /// <summary>Reinforcement in a host.</summary>
    public class Rebar : Autodesk.Revit.DB.Element
    {
        protected internal Rebar() { }

        public Autodesk.Revit.DB.Element Host
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                return p == null || Document == null ? null : Document.GetElement(p.AsElementId());
            }
        }

        internal ElementId ShapeId = ElementId.InvalidElementId;

        /// <summary>The shape element (model file: shape="id").</summary>
        public RebarShape RebarShape
        {
            get { return Document == null ? null : Document.GetElement(ShapeId) as RebarShape; }
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            ShapeId = new ElementId((int?)e.Attribute("shape") ?? -1);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("shape", ShapeId.IntegerValue);
        }
    }

    public class RebarShape : Autodesk.Revit.DB.Element
    {
        protected internal RebarShape() { }
    }

    /// <summary>A truss: the ids of its members (model file: &lt;Member id="..."/&gt;).</summary>
    public class Truss : Autodesk.Revit.DB.Element
    {
        internal readonly List<ElementId> MemberIds = new List<ElementId>();

        protected internal Truss() { }

        public ICollection<ElementId> Members
        {
            get { return MemberIds.ToList(); }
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
}
