/*
 * Builds a tree of Revit MEP elements, where each SystemTreeElement wraps one Element together
 * with its in and out connectors, its parent and child links, and the hydraulic values flow,
 * velocity and pressure drops. Nodes are linked through AddChild, which sets the child's parent.
 * When the node is an invisible point, AddChild also records a location point for it. The
 * CollectElements overloads walk the tree depth first, visiting each node before its children, and
 * append to a list the caller supplies. SystemTreeElementAdditionalInfo carries range and pipe
 * classification for a node, and SystemTreeSpecificElements groups three integer sets, in which
 * duplicates are ignored.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public class SystemTreeSpecificElements
    {
        public HashSet<int> sprinklerLeaves = new HashSet<int>();
        public HashSet<int> rangePipesFittings = new HashSet<int>();
        public HashSet<int> rangePipes = new HashSet<int>();
    }

    public class SystemTreeElementAdditionalInfo
    {
        public RangeConnectionType RangeConnectionType = RangeConnectionType.Unknown;
        public PipeAssignedType PipeAssignedType = PipeAssignedType.Unknown;
        public FittingType FittingType = FittingType.Distribution;
        public object AdditionalObject;
        public int RangeNumber;
        public int RangeSprinklerCount;
        public bool RNCounted = false;

        public SystemTreeElementAdditionalInfo()
        {
        }

        /// <summary>
        /// Sets the four given values; AdditionalObject stays null, RangeSprinklerCount stays 0 and
        /// RNCounted stays false.
        /// </summary>
        public SystemTreeElementAdditionalInfo(RangeConnectionType rangeConnectionType, PipeAssignedType pipeAssignedType, FittingType fittingType, int rangeNumber)
        {
            RangeConnectionType = rangeConnectionType;
            PipeAssignedType = pipeAssignedType;
            FittingType = fittingType;
            RangeNumber = rangeNumber;
        }
    }

    public class SystemTreeElement
    {
        public SystemTreeElementAdditionalInfo SystemTreeElementAdditionalInfo { get; set; }

        public Guid invisiblePointId { get; set; }

        /// <summary>
        /// Stays null until SetInvisiblePointOrigin records a first point.
        /// </summary>
        public List<XYZ> InvisiblePointPoints;
        public XYZ InvisiblePointLocation;

        private Element e;
        private Connector cOut;
        private Connector cIn;
        private bool optimized;
        private List<SystemTreeElement> childs;
        private SystemTreeElement parent;
        private PipeFixtureInformation pipeFixtureInformation;
        public bool InvisiblePoint = false;
        public bool directConnectionToPipe = false;


        public bool DesignPoint { get; set; }

        public int orderNumber = 0;

        private double pressureDrop;
        public double PressureDrop
        {
            get { return pressureDrop; }
            set { pressureDrop = value; }
        }
        private double pressureDropB;
        public double PressureDropB
        {
            get { return pressureDropB; }
            set { pressureDropB = value; }
        }
        /// <summary>
        /// Sum of the two drops, for example PressureDrop 2.5 and PressureDropB 1.0 give 3.5.
        /// </summary>
        public double TotalPressureDrop
        {
            get { return pressureDropB + pressureDrop; }
        }

        private double totalLineDrop;
        public double TotalLineDrop
        {
            get { return totalLineDrop; }
            set { totalLineDrop = value; }
        }

        private double flow;
        public double Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        private double velocity;
        public double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public bool Optimized { get { return optimized; } set { optimized = value; } }
        public PipeFixtureInformation PipeFixtureInformation { get { return pipeFixtureInformation; } set { pipeFixtureInformation = value; } }

        /// <summary>
        /// The getter returns true only when the parameter exists and its integer value is exactly
        /// 1; a missing parameter reads as false. The setter does nothing when the parameter is
        /// missing. Both throw if no element is set.
        /// </summary>
        public bool Balanced
        {
            get
            {
                Parameter p = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
                if (p != null)
                {
                    if (p.AsInteger() == 1)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                Parameter p = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
                if (p != null)
                {
                    p.Set(value ? 1 : 0);
                }
            }
        }

        public Connector ConnectorIn { get { return cIn; } set { cIn = value; } }
        public Connector ConnectorOut { get { return cOut; } set { cOut = value; } }

        public Element Element
        {
            get { return e; }
        }

        /// <summary>
        /// Throws a NullReferenceException on a node built with the parameterless constructor until
        /// SetElement is called.
        /// </summary>
        public ElementId Id
        {
            get
            {
                return e.Id;
            }
        }

        public SystemTreeElement Parent
        {
            get { return parent; }
        }

        public List<SystemTreeElement> Childs
        {
            get { return childs; }
            set { childs = value; }
        }

        /// <summary>
        /// The element must not be null because its parameter is read here. Velocity is taken only
        /// from the duct velocity parameter and stays 0 when that parameter is absent.
        /// </summary>
        public SystemTreeElement(Element e) : this()
        {
            this.e = e;
            Parameter pa = e.get_Parameter(BuiltInParameter.RBS_DUCT_VELOCITY);
            if (pa != null)
            {
                velocity = pa.AsDouble();
            }
        }

        /// <summary>
        /// Leaves the element null. Id and Balanced cannot be used until SetElement is called.
        /// </summary>
        public SystemTreeElement()
        {
            optimized = false;
            childs = new List<SystemTreeElement>();
        }

        /// <summary>
        /// The invisible point origin is recorded before the parent link is set. This does not
        /// matter, because the fallback uses this node's Parent, not the child's.
        /// </summary>
        public void AddChild(SystemTreeElement e)
        {
            SetInvisiblePointOrigin(e);
            e.parent = this;
            childs.Add(e);
        }

        /// <summary>
        /// Acts only when this node is an invisible point. The child's location point is used, or
        /// else this node's parent's point. Nothing is added when both are null. Exceptions are
        /// logged and swallowed.
        /// </summary>
        public void SetInvisiblePointOrigin(SystemTreeElement child)
        {
            try
            {
                if (InvisiblePoint)
                {
                    XYZ p = MyGeometry.GetLocationPointPoint(child.Element);
                    if (p == null)
                    {
                        if (Parent != null)
                        {
                            p = MyGeometry.GetLocationPointPoint(Parent.Element);
                        }
                    }
                    if (p != null)
                    {
                        if (InvisiblePointPoints == null)
                        {
                            InvisiblePointPoints = new List<XYZ>();
                        }
                        InvisiblePointPoints.Add(p);
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

        /// <summary>
        /// The removed child's Parent still refers to this node.
        /// </summary>
        public void RemoveChild(SystemTreeElement e)
        {
            childs.Remove(e);
        }

        /// <summary>
        /// With no node given, the walk starts at this node. Nodes without an element are skipped,
        /// but their children are still visited. The list must be non-null and is appended to, not
        /// cleared.
        /// </summary>
        public void CollectElements(ref List<ElementInfoCS> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null)
            {
                systemTreeElement = this;
            }
            if (systemTreeElement.Element != null)
            {
                elements.Add(new ElementInfoCS(systemTreeElement.Element, true));
            }
            foreach (SystemTreeElement child in systemTreeElement.Childs)
            {
                CollectElements(ref elements, child);
            }
        }

        /// <summary>
        /// Adds every node, including those without an element, in the same pre-order as the other
        /// overload.
        /// </summary>
        public void CollectElements(ref List<SystemTreeElement> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null)
            {
                systemTreeElement = this;
            }
            elements.Add(systemTreeElement);
            foreach (SystemTreeElement child in systemTreeElement.Childs)
            {
                CollectElements(ref elements, child);
            }
        }

        /// <summary>
        /// Returns Unknown when no additional info is attached.
        /// </summary>
        public PipeAssignedType GetPipeAssignedType()
        {
            try
            {
                if (SystemTreeElementAdditionalInfo != null)
                {
                    return SystemTreeElementAdditionalInfo.PipeAssignedType;
                }
            }
            catch (Exception e)
            { DebugUtilities.WriteLine(" aaaa  ", e); return PipeAssignedType.Unknown; }
            return PipeAssignedType.Unknown;
        }

        /// <summary>
        /// Replaces the wrapped element without rereading velocity, which the element constructor
        /// read.
        /// </summary>
        public void SetElement(Element element)
        {
            e = element;
        }
    }
}
