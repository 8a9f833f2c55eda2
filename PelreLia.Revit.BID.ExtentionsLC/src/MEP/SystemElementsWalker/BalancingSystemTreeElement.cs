/*
 * Node of a tree built over an MEP system for balancing, wrapping one element together with its
 * inlet and outlet connectors. AddChild links nodes both ways by setting the child's parent, so
 * the tree can be walked up and down. Pressure drops, line drop, flow and velocity are plain
 * values that callers fill in and read back. Only the Balanced flag is kept on the element itself,
 * through a named parameter rather than a field.
 */
using System.Collections.Generic;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.MEP.SpecialParameters;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.SystemElementsWalker
{
    public class BalancingSystemTreeElement
    {

        #region Fields
        /// <summary>
        /// Set only by the element constructor; with the parameterless one it stays null, and Id
        /// and Balanced would then throw.
        /// </summary>
        Element e;
        Connector cOut;
        Connector cIn;
        List<BalancingSystemTreeElement> childs;
        BalancingSystemTreeElement parent;
        bool optimized;

        double pressureDrop;
        double pressureDropB;
        double totalLineDrop;
        double flow;
        double velocity;


        
        #endregion

        #region Properties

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
            get { return e; }
        }

        public ElementId Id
        {
            get { return e.Id; }
        }


        public BalancingSystemTreeElement Parent
        {
            get
            {
                return parent;
            }
        }

        public List<BalancingSystemTreeElement> Childs
        {
            get { return childs; }
        }

        #endregion


        #region Constructors

        public BalancingSystemTreeElement(Element e)
            : this()
        {
            this.e = e;
        }

        public BalancingSystemTreeElement()
        {
            childs = new List<BalancingSystemTreeElement>();
        }

        #endregion





        #region Members

        /// <summary>
        /// Sets the back-link before adding; this is the only place parent is assigned.
        /// </summary>
        public void AddChild(BalancingSystemTreeElement e)
        {
            e.parent = this;
            childs.Add(e);
        }

        public void RemoveChild(BalancingSystemTreeElement e)
        {
            childs.Remove(e);
        }




        public bool Optimized
        {
            get { return optimized; }
            set { optimized = value; }
        }

        public bool Balanced
        {
            get
            {
                // Returns true only when the parameter exists and holds 1; any other integer or a
                // missing parameter counts as not balanced.
                Parameter p = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if (p != null)
                    if (p.AsInteger() == 1)
                        return true;
                return false;
            }
            // True writes 1 and false writes 0, and nothing is written when the
            // parameter is absent.
            set
            {
                Parameter p = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if (p != null)
                    p.Set(value ? 1 : 0);

            }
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
        /// Sum of the two drop components: for example, 120 plus 30 gives 150, in whatever units
        /// the caller stored.
        /// </summary>
        public double TotalPressureDrop
        {
            get 
            {
                return pressureDropB + pressureDrop;
            }

        }

        public double TotalLineDrop
        {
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


        #endregion



    }
}
