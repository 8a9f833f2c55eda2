/*
 * Pairs one Revit element with a list of front, side and top view sets. The constructor stores the
 * given list reference itself, so later changes to that list show through BluePrints.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class ElementBluePrint
    {
        private List<BluePrint> _bluePrints;
        private Element _element;

        public List<BluePrint> BluePrints
        {
            get { return _bluePrints; }
            set { _bluePrints = value; }
        }

        public Element Element
        {
            get { return _element; }
            set { _element = value; }
        }

        /// <summary>
        /// Leaves Element and BluePrints null until assigned.
        /// </summary>
        public ElementBluePrint()
        {

        }

        public ElementBluePrint(Element elem, List<BluePrint> bluePrints)
        {
            Element = elem;
            BluePrints = bluePrints;
        }


    }
}
