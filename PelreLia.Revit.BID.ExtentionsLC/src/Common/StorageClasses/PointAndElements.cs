/*
 * Holds a Revit point, a list of elements and an untyped extra payload, all in public fields that
 * callers fill and read directly.
 */
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    public class PointAndElements
    {
        public XYZ Point;
        public List<Element> Elements;
        public object AdditionalData;

        /// <summary>
        /// Elements stays null unless initElements is true, and Point stays null when no point is
        /// passed, so callers must check both before use.
        /// </summary>
        public PointAndElements(XYZ point = null, bool initElements = false)
        {
            if (initElements == true)
            {
                Elements = new List<Element>();
            }
            if (point != null)
            {
                this.Point = point;
            }
        }

        /// <summary>
        /// Always starts a new list holding just the given element; List.Add accepts null, so a
        /// null element becomes a one-item list.
        /// </summary>
        public PointAndElements(XYZ point, Element element)
        {
            this.Point = point;
            if (Elements == null)
            {
                Elements = new List<Element>();
            }
            Elements.Add(element);
        }
    }
}
