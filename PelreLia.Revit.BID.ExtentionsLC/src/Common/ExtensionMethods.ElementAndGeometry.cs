/*
 * Gives callers extension-method syntax, such as element.GetParameter(name) or
 * curve.IsHorizontal(), for element, parameter and geometry helpers. Every member except
 * GetRevitParameterValueAsDouble is a single call to ElementInfoCS, MyElement, MyGeometry,
 * SubComponentsUtilities, ElementTransformUtilities, FilteredElementCollectorUtilities,
 * MEPSystemUtilities, RoomUtilities or SpatialElementUtilitiesExt, and it returns that helper's
 * result untouched. The class holds no state, so the calls can come in any order. Null input, a
 * missing parameter or failed geometry is handled only as the target helper handles it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// The element, geometry and parameter helpers in the extension form the callers use; each
    /// passes on to the static helper of the same name.
    /// </summary>
    public static partial class ExtensionMethods
    {
        #region Parameters

        public static Parameter GetParameter(this Element element, string parameterName)
        {
            return ElementInfoCS.GetParameter(element, parameterName);
        }

        /// <summary>
        /// isType is passed by ref, so the helper may write a value back into the caller's
        /// variable. Whatever the caller set beforehand reaches the helper as is.
        /// </summary>
        public static Parameter GetParameter_InstanceOrType(this Element element, string parameterName, ref bool isType)
        {
            return ElementInfoCS.GetParameter_InstanceOrType(element, parameterName, ref isType);
        }

        /// <summary>
        /// This overload and the next are chosen at compile time by the second argument's type: a
        /// parameter name here, a BuiltInParameter in the next. The bool from the helper is
        /// returned unchanged.
        /// </summary>
        public static bool SetParameterValue(this Element element, string parameterName, double value)
        {
            return ElementInfoCS.SetParameterValue(element, parameterName, value);
        }

        public static bool SetParameterValue(this Element element, BuiltInParameter builtInParameter, double value)
        {
            return ElementInfoCS.SetParameterValue(element, builtInParameter, value);
        }

        /// <summary>
        /// The BuiltInParameter and string overloads differ only in how the parameter is looked up.
        /// Both return a plain double, so the helper supplies a value even when it finds nothing.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(this Element element, BuiltInParameter builtInParameter)
        {
            return ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, builtInParameter);
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element element, string parameterName)
        {
            return ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, parameterName);
        }

        /// <summary>
        /// The extension name drops the word Nullable, but it calls the helper's nullable variant.
        /// A null from ElementInfoCS therefore reaches the caller as a null double?.
        /// </summary>
        public static double? GetParameterValueAsDouble(this Element element, string parameterName)
        {
            return ElementInfoCS.GetParameterValueAsDoubleNullable(element, parameterName);
        }

        /// <summary>
        /// The value as the host shows it, in the parameter's display unit; 0 when the element has
        /// no such parameter.
        /// </summary>
        public static double GetRevitParameterValueAsDouble(this Element element, string parameterName)
        {
            // The lookup goes straight to ElementInfoCS.GetParameter rather than through the
            // GetParameter extension above; both paths reach the same helper.
            Parameter parameter = ElementInfoCS.GetParameter(element, parameterName);
            // AsDouble gives the value in the API's internal units, and MyUnit converts it using
            // the parameter's DisplayUnitType. A missing parameter returns 0, which the caller
            // cannot tell apart from a stored zero.
            return parameter != null ? MyUnit.CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble()) : 0;
        }

        /// <summary>
        /// defaultValue is passed on for the helper to return when it has no integer to give.
        /// </summary>
        public static int GetParameterValueAsInteger(this Element element, BuiltInParameter builtInParameter, int defaultValue)
        {
            return ElementInfoCS.GetParameterValueAsInteger(element, builtInParameter, defaultValue);
        }

        public static bool GetParameterValueAsBooleanNotNullable(this Element element, string name)
        {
            return ElementInfoCS.GetParameterValueAsBooleanNotNullable(element, name);
        }

        /// <summary>
        /// Data flows from source to destination; the argument order is the only thing that sets
        /// the direction.
        /// </summary>
        public static void CopyAllInstanceParameters(this Element source, Element destination)
        {
            ElementInfoCS.CopyAllInstanceParameters(source, destination);
        }

        #endregion

        #region Elements

        /// <summary>
        /// doc defaults to null, and that null is passed on so that ElementInfoCS decides which
        /// document to use.
        /// </summary>
        public static Element GetObjectTypeAsElement(this Element element, Document doc = null)
        {
            return ElementInfoCS.GetObjectTypeAsElement(element, doc);
        }

        public static string GetFamilyAndTypeName(this Element element)
        {
            return ElementInfoCS.GetFamilyAndTypeName(element);
        }

        public static FamilyHostingBehavior GetFamilyHostingBehavior(this FamilySymbol familySymbol)
        {
            return ElementInfoCS.GetFamilyHostingBehavior(familySymbol);
        }

        public static Level GetLevel(this Element element)
        {
            return ElementInfoCS.GetLevel(element);
        }

        public static SpatialElement GetSpatialElement(this Element element, bool roomFirst)
        {
            return ElementInfoCS.GetSpatialElement(element, roomFirst);
        }

        /// <summary>
        /// Deleting changes the document, and the Revit API allows that only inside an open
        /// transaction. The returned id collection is whatever the helper produces.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(this Element element)
        {
            return ElementInfoCS.DeleteElement(element);
        }

        public static Element GetHost(this FamilyInstance familyInstance)
        {
            return MyElement.GetHost(familyInstance);
        }

        public static GeometryObject GetGeometryObjectFromFamilyInstanceHostFace(this FamilyInstance familyInstance)
        {
            return MyElement.GetGeometryObjectFromFamilyInstanceHostFace(familyInstance);
        }

        /// <summary>
        /// Extends List&lt;Element&gt; rather than Element, so it is called on the list with the
        /// element to look for as its argument.
        /// </summary>
        public static bool ContainsElementByUniqueId(this List<Element> elements, Element element)
        {
            return MyElement.ContainsElementByUniqueId(elements, element);
        }

        public static bool HasSubComponents(this FamilyInstance familyInstance)
        {
            return SubComponentsUtilities.HasSubComponents(familyInstance);
        }

        public static FamilyInstance GetSuperComponentFromElement(this FamilyInstance familyInstance)
        {
            return SubComponentsUtilities.GetSuperComponentFromElement(familyInstance);
        }

        /// <summary>
        /// result is passed by ref, so the helper can add to or replace the caller's list. The
        /// caller must pass an initialized variable.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(this FamilyInstance superComponent, ref List<Element> result)
        {
            SubComponentsUtilities.GetAllLowestLevelSubcomonents(superComponent, ref result);
        }

        /// <summary>
        /// regenerate is passed on unchanged. Whether the document regenerates after the move
        /// depends only on that flag and the helper.
        /// </summary>
        public static void MoveElement(this Element element, XYZ translation, bool regenerate)
        {
            ElementTransformUtilities.MoveElement(element, translation, regenerate);
        }

        public static List<Element> GetElementsByBoundingBoxXYZ(this Element element, bool excludeMainElement)
        {
            return FilteredElementCollectorUtilities.GetElementsByBoundingBoxXYZ(element, excludeMainElement);
        }

        /// <summary>
        /// justNotElementTypes defaults to false, and the collector is returned to the caller
        /// unfiltered beyond what the helper applies.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(this Element element, bool justNotElementTypes = false)
        {
            return FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(element, justNotElementTypes);
        }

        public static ConnectorProfileType GetShape(this MEPCurve mepCurve)
        {
            return MEPSystemUtilities.GetShape(mepCurve);
        }

        public static double CalculateRoomHeigth(this Room room)
        {
            return RoomUtilities.CalculateRoomHeigth(room);
        }

        public static double GetBoundedSpatialElementHeight(this SpatialElement spatialElement)
        {
            return SpatialElementUtilitiesExt.GetBoundedSpatialElementHeight(spatialElement);
        }

        #endregion

        #region Geometry

        /// <summary>
        /// ElementInfoCS.FindRoomNumberViaSpatialElement calls the same MyGeometry helper and gives
        /// up with null when it yields no point. Elements without a point location get no room
        /// lookup there.
        /// </summary>
        public static XYZ GetLocationPointPoint(this Element element)
        {
            return MyGeometry.GetLocationPointPoint(element);
        }

        public static Curve GetLocationCurveCurve(this Element element)
        {
            return MyGeometry.GetLocationCurveCurve(element);
        }

        public static List<Face> GetFacesAll(this Element element)
        {
            return MyGeometry.GetFacesAll(element);
        }

        public static XYZ GetBoundingBoxMidPoint(this Element element)
        {
            return MyGeometry.GetBoundingBoxMidPoint(element);
        }

        /// <summary>
        /// Lives in the geometry region but forwards to FilteredElementCollectorUtilities, which
        /// builds the Outline from the box.
        /// </summary>
        public static Outline GetOutline(this BoundingBoxXYZ boundingBox)
        {
            return FilteredElementCollectorUtilities.GetOutline(boundingBox);
        }

        public static XYZ GetMiddlePointOfFace(this Face face)
        {
            return MyGeometry.GetMiddlePointOfFace(face);
        }

        public static XYZ GetMiddlePointOfCurve(this Curve curve)
        {
            return MyGeometry.GetMiddlePointOfCurve(curve);
        }

        public static XYZ GetVectorOfCurve(this Curve curve)
        {
            return MyGeometry.GetVectorOfCurve(curve);
        }

        public static XYZ GetPointProjected(this Curve curve, XYZ point)
        {
            return MyGeometry.GetPointProjected(curve, point);
        }

        /// <summary>
        /// faces is passed by ref, so the helper can fill or replace the caller's face list while
        /// computing the intersection points.
        /// </summary>
        public static List<XYZ> GetIntersections(this Curve curve, Element element, ref List<Face> faces)
        {
            return MyGeometry.GetIntersections(curve, element, ref faces);
        }

        public static bool IsCollinearCurves(this Curve curve1, Curve curve2)
        {
            return MyGeometry.IsCollinearCurves(curve1, curve2);
        }

        public static bool IsHorizontal(this Curve curve)
        {
            return MyGeometry.IsHorizontal(curve);
        }

        /// <summary>
        /// Returns TriState from Microsoft.VisualBasic, which is why that namespace is imported.
        /// Beside true and false it has a third value, UseDefault.
        /// </summary>
        public static TriState IsLineVertical(this Line line)
        {
            return MyGeometry.IsLineVertical(line);
        }

        public static XYZ GetVector(this XYZ p0, XYZ p1)
        {
            return MyGeometry.GetVector(p0, p1);
        }

        /// <summary>
        /// angle is passed on unchanged. Its unit and the sense of rotation are those of
        /// MyGeometry.GetPointRotated.
        /// </summary>
        public static XYZ GetPointRotated(this XYZ point, XYZ origin, XYZ axis, double angle)
        {
            return MyGeometry.GetPointRotated(point, origin, axis, angle);
        }

        /// <summary>
        /// The default tolerance of 0.001 applies when the caller omits it and is passed to
        /// MyGeometry as is.
        /// </summary>
        public static bool IsCollinearVectors(this XYZ vector1, XYZ vector2, double tolerance = 0.001)
        {
            return MyGeometry.IsCollinearVectors(vector1, vector2, tolerance);
        }

        public static bool IsVertical(this XYZ vector)
        {
            return MyGeometry.IsVertical(vector);
        }

        public static XYZ XYZDuplicate(this XYZ xyz)
        {
            return MyGeometry.XYZDuplicate(xyz);
        }

        #endregion
    }
}
