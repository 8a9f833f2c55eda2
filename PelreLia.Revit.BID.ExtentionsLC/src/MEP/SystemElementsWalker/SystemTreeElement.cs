/*
 * Builds a tree of Revit elements in which each node keeps an element, its in and out connectors,
 * and hydraulic values such as flow, velocity and pressure drops. AddChild links nodes and sets
 * each child's parent. The two CollectElements overloads walk the tree depth first from a node,
 * visiting a parent before its children. Balanced and Id read the element directly, so they need a
 * node built with an element, because the parameterless constructor leaves the element null.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.SystemElementsWalker
{
    public class SystemTreeElement
    {
        private Element e;
        private Connector cOut;
        private Connector cIn;
        PipeFixtureInformation pipeFixtureInformation;

        public bool DesignPoint { get; set; }

        public bool directConnectionToPipe;
        public int orderNumber;

        private bool optimized;
        public bool Optimized
        {
            get { return optimized; }
            set { optimized = value; }
        }

        public PipeFixtureInformation PipeFixtureInformation {
            get { return pipeFixtureInformation; }
            set { pipeFixtureInformation = value; }
        }


        /// <summary>
        /// A missing parameter reads as false, and only the integer 1 reads as true; the setter
        /// does nothing when the parameter is absent, so a later get still returns false.
        /// </summary>
        public bool Balanced {
            get {
                Parameter parameter=e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
                if(parameter!=null&&parameter.AsInteger()==1)
                {
                    return true;
                }
                return false;
            }
            set {
                Parameter parameter = e.get_Parameter(SystemGlobalParameters.Balanced_ParameterName);
                if(parameter!=null)
                {
                    // Writes 1 for true and 0 for false, which matches the getter's test for 1.
                    parameter.Set(value ? 1 : 0);
                }
            }
        }

        public Connector ConnectorIn
        {
            get { return cIn; }
            set { cIn = value; }
        }

        public Connector ConnectorOut
        {
            get { return cOut; }
            set { cOut = value; }
        }

        public Element Element
        {
            get
            {
                return e;
            }
        }

        public ElementId Id
        {
            get
            {
                return e.Id;
            }
        }

        private List<SystemTreeElement> childs;
        private SystemTreeElement parent;

        private double pressureDrop;  //  == TotalPressureDrop - PressureDropB
        private double pressureDropB;
        private double totalLineDrop;
        private double flow;
        private double velocity;

        public SystemTreeElement Parent
        {
            get { return parent; }
        }
        public List<SystemTreeElement> Childs
        {
            get { return childs; }
        }

        public double PressureDrop
        {
            get { return pressureDrop; }
            set { pressureDrop = value; }
        }
        public double PressureDropB
        {
            get { return pressureDropB; }
            set { pressureDropB = value; }
        }

        /// <summary>
        /// Sum of the two stored parts: a PressureDrop of 120 and a PressureDropB of 30 give 150.
        /// It has no setter, so callers set the parts instead.
        /// </summary>
        public double TotalPressureDrop
        {
            get
            {
                return pressureDropB + pressureDrop;
            }
        }

        public double TotalLineDrop {
            get { return totalLineDrop; }
            set { totalLineDrop = value; }
        }

        public double Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        public double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the child list exists and Optimized is
        /// false before the element is stored.
        /// </summary>
        public SystemTreeElement(Autodesk.Revit.DB.Element e):this()
        {
            this.e = e;

            //Velocity
            Parameter parameterRef = e.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_FLOW_VELOCITY_RETURN);
            // Velocity stays 0 when the element has no return flow velocity parameter; it is read
            // only once, here, and is not refreshed when the element changes.
            if (parameterRef != null)
            {
                velocity = parameterRef.AsDouble();
            }
        }

        public SystemTreeElement()
        {
            optimized = false;
            childs = new List<SystemTreeElement>();
        }

        /// <summary>
        /// Sets the child's back link before adding it, but does not take the child out of a
        /// previous parent's list, so moving a node needs RemoveChild on the old parent first.
        /// </summary>
        public void AddChild(SystemTreeElement e)
        {
            e.parent = this;
            childs.Add(e);
        }

        /// <summary>
        /// Removes the child only from this list and leaves the child's Parent still pointing at
        /// this node.
        /// </summary>
        public void RemoveChild(SystemTreeElement e)
        {
            childs.Remove(e);
        }

        /// <summary>
        /// A null argument starts the walk at this node, and the recursion passes each child
        /// explicitly. Nodes without an element are left out of the list, but their children are
        /// still visited.
        /// </summary>
        public void CollectElements(ref List<Common.ElementInfoCS> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null)
            {
                systemTreeElement = this;
            }

            if (systemTreeElement.Element != null)
            {
                elements.Add(new Common.ElementInfoCS(systemTreeElement.Element,true));
            }

            foreach (SystemTreeElement e in systemTreeElement.Childs)
            {
                this.CollectElements(ref elements, e);
            }
        }

        /// <summary>
        /// Unlike the other overload, this one adds every node, including those without an element,
        /// in preorder: for a root A with children B and C, where B has a child D, the list gets A,
        /// B, D, C.
        /// </summary>
        public void CollectElements(ref List<SystemTreeElement> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null)
            {
                systemTreeElement = this;
            }

            elements.Add(systemTreeElement);

            foreach (SystemTreeElement e in systemTreeElement.Childs)
            {
                this.CollectElements(ref elements, e);
            }
        }
    }
}
