/*
 * Exposes helpers of ElementInfoCS, MyGeometry and ElementTransformUtilities as extension methods,
 * so openings code can write element.GetParameter(bip) instead of the static call. No wrapper adds
 * a check or conversion of its own: the results, nulls and exceptions are those of the helper it
 * calls.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    /// <summary>
    /// Element helpers in extension form, used by the openings code; each passes on to the
    /// static helper of the same name.
    /// </summary>
    public static class ElementExtensions
    {
        public static Parameter GetParameter(this Element element, BuiltInParameter builtInParameter)
        {
            return ElementInfoCS.GetParameter(element, builtInParameter);
        }

        public static object GetParameterValue(this Element element, BuiltInParameter builtInParameter)
        {
            return ElementInfoCS.GetParameterValue(element, builtInParameter);
        }

        public static bool SetParameterValue(this Element element, BuiltInParameter builtInParameter, double value)
        {
            return ElementInfoCS.SetParameterValue(element, builtInParameter, value);
        }

        public static bool GetParameterValueAsBooleanNotNullable(this Element element, BuiltInParameter builtInParameter)
        {
            return ElementInfoCS.GetParameterValueAsBooleanNotNullable(element, builtInParameter);
        }

        public static Element GetHostElement(this Element element)
        {
            return ElementInfoCS.GetHostElement(element);
        }

        public static Element GetObjectTypeAsElement(this Element element, Document doc)
        {
            return ElementInfoCS.GetObjectTypeAsElement(element, doc);
        }

        public static XYZ GetLocationPointPoint(this Element element)
        {
            return MyGeometry.GetLocationPointPoint(element);
        }

        public static LocationCurve GetLocationCurve(this Element element)
        {
            return MyGeometry.GetLocationCurve(element);
        }

        /// <summary>
        /// Extends BoundingBoxXYZ rather than Element, so it is called on a box that has already
        /// been fetched from an element.
        /// </summary>
        public static XYZ GetBoundingBoxMidPoint(this BoundingBoxXYZ boundingBox)
        {
            return MyGeometry.GetBoundingBoxMidPoint(boundingBox);
        }

        /// <summary>
        /// Moves the element and regenerates the document, so a zero move makes the host recut.
        /// </summary>
        public static void MoveElement(this Element element, XYZ translation)
        {
            // The third argument is fixed to true, so callers of this extension cannot choose the
            // other behaviour of ElementTransformUtilities.MoveElement.
            PelreLia.Revit.BID.ExtentionsLC.Utilities.ElementTransformUtilities.MoveElement(element, translation, true);
        }
    }
}
