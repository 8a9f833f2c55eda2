/*
 * Pairs a Revit XYZ point with an Element, plus an optional untyped object for extra data; the
 * constructors only assign fields.
 */
using System;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    public class PointAndElement
    {
        public XYZ Point;
        public Element Element;

        public Object AdditionalData;

        public PointAndElement()
        {
        }

        public PointAndElement(XYZ point, Element element)
        {
            Point = point;
            Element = element;
        }

        public PointAndElement(XYZ point, Element element, Object additionalData)
        {
            Point = point;
            Element = element;
            AdditionalData = additionalData;
        }
    }
    
}
