using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// Поэлементное описание балансировочной системы.
    /// </summary>
    public class BalancingSystemTreeElement
    {
        private Element e;
        private Connector cOut;
        private Connector cIn;
        /// <summary>
        /// Created in the parameterless constructor, which the element constructor chains to, so
        /// Childs is never null.
        /// </summary>
        private List<BalancingSystemTreeElement> childs;
        private BalancingSystemTreeElement parent;
        private bool optimized;
        private double pressureDrop;
		private double pressureDropB;
        private double totalLineDrop;
        private double flow;
        private double velocity;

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
            // Valid only for nodes built with an element; the parameterless constructor leaves e
            // null.
            get { return e.Id; }
        }

        public BalancingSystemTreeElement Parent
        {
            get { return parent; }
            
        }

        public List<BalancingSystemTreeElement> Childs
        {
            get { return childs; }
        }

        /// <summary>
        /// Поэлементное описание балансировочной системы.
        /// </summary>
        /// <param name="e"></param>
        public BalancingSystemTreeElement(Element e)
            : this()
        {
            this.e = e;
        }

        /// <summary>
        /// Поэлементное описание балансировочной системы.
        /// </summary>
        public BalancingSystemTreeElement()
        {
            childs = new List<BalancingSystemTreeElement>();
        }

        /// <summary>
        /// Добавить дочерний элемент.
        /// </summary>
        /// <param name="e"></param>
        public void AddChild(BalancingSystemTreeElement e)
        {
            // The back-link is set here so Parent follows the tree. Adding the same node twice
            // lists it twice, and its Parent is the last node it was added to.
            e.parent = this;
            childs.Add(e);
        }

        /// <summary>
        /// Удалить дочерний элемент.
        /// </summary>
        /// <param name="e"></param>
        public void RemoveChild(BalancingSystemTreeElement e)
        {
            // Removes only the first occurrence and leaves the removed node's Parent pointing
            // here.
            childs.Remove(e);
        }

        /// <summary>
        /// Был ли выполнен поиск оптимальных настроек для этого элемента и всех зависимых элементов.
        /// </summary>
        public bool Optimized
        {
            get { return optimized; }
            set { optimized = value; }
        }

        /// <summary>
        /// Был ли отбалансирован элемент.
        /// </summary>
        public bool Balanced
        {
            get
            {
                // A missing parameter reads as not balanced, and only the integer value 1 counts
                // as balanced.
                Parameter balanced = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if (balanced != null)
                {
                    if (balanced.AsInteger() == 1)
                        return true;
                }
                return false;
            }
            set
            {
                // Does nothing when the element has no such parameter. Writing a parameter needs
                // an open Revit transaction.
                Parameter balanced = e.get_Parameter(BalancingGlobalParameters.Balanced_ParameterName);
                if (balanced != null)
                {
                    balanced.Set(value ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Потеря давления на участке с измерительным элементом.
        /// </summary>
        public double PressureDrop
        {
            get { return pressureDrop; }
            set { pressureDrop = value; }
        }
		
		 /// <summary>
        /// Потеря давления на участке с измерительным элементом.
        /// </summary>
        public double PressureDropB
        {
            get { return pressureDropB; }
            set { pressureDropB = value; }
        }

        /// <summary>
        /// Потеря давления суммарная.
        /// </summary>
        public double TotalPressureDrop
        {
            // Sum of both drops, e.g. 1200 + 300 gives 1500; both start at 0.
            get { return pressureDropB + pressureDrop; }
        }

        /// <summary>
        /// Потеря давления на линии с учетом отбора (класс трубы) на участке (от котла или спутника до контура).
        /// </summary>
        public double TotalLineDrop
        {
            get { return totalLineDrop; }
            set { totalLineDrop = value; }
        }

        /// <summary>
        /// Расход.
        /// </summary>
        public double Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        /// <summary>
        /// Скорость потока.
        /// </summary>
        public double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }


    }
}
