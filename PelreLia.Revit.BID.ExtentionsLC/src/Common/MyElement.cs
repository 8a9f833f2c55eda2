/*
 * Static Revit helpers that read, select, copy and reshape model elements. They look up spatial
 * elements, parameters by several candidate names, types, categories and MEP part types, and they
 * merge element arrays and build DataTables for lists of elements. They also drive interactive
 * picking, make unassociated linear arrays, and compute a shifted line along a straight beam from
 * its elevation mode and section depth. SplitElement and CopyElementOfLocationLine change the
 * model by copying an element and resetting location curves, then regenerate the document. Most
 * methods catch exceptions, log them through DebugUtilities and return a sentinel such as null,
 * -1, "" or false, so callers must check for those values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using Autodesk.Revit.UI.Selection;
using System.Data;
using Autodesk.Revit.ApplicationServices;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// The class has no fields and holds no state, so its static methods can be called in any
    /// order; they share only ElementInfoCS, MyGeometry and the document passed in.
    /// </summary>
    public class MyElement
    {
        public static SpatialElement GetSpatialElement(Element element, bool roomFirst)
        {
            // The second constructor argument is false here, whereas
            // GetElementsSelectedAsElementInfoCS passes true.
            ElementInfoCS elementInfoCS = new ElementInfoCS(element, false);
            // Both the space and the room are looked up before the choice is made, so both lookups
            // run even when only one of them is used.
            elementInfoCS.Space = ElementInfoCS.GetSpace(element, null);
            elementInfoCS.Room = ElementInfoCS.GetRoom(element);
            // roomFirst tells ElementInfoCS.GetSpatialElement whether to prefer the room or the
            // space that was just filled in.
            return ElementInfoCS.GetSpatialElement(elementInfoCS, roomFirst);
        }

        
        /// <summary>
        /// Candidate names are tried in the order given and the first parameter found wins. For
        /// example "Length; Longueur" tries "Length" and then "Longueur", each trimmed first. A
        /// null input makes Split throw, which the catch turns into null.
        /// </summary>
        public static Parameter GetMultiLanguageParameter(Element element, string parameterTranslations)
        {
            try
            {
                List<string> parameterNames = parameterTranslations.Split(';').ToList();
                Parameter parameter = null;
                foreach (string parameterName in parameterNames)
                {
                    // An empty string or a trailing ';' yields an empty candidate name, which is
                    // looked up like any other.
                    parameter = element.get_Parameter(parameterName.Trim());
                    if (parameter != null)
                        return parameter;
                }
                // This is reached only after every candidate returned null, so the result here is
                // always null.
                return parameter;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The result is a new array holding every element of the first array and then every
        /// element of the second, in that order. Duplicates are kept, and the inputs are only
        /// enumerated.
        /// </summary>
        public static ElementArray MergeElementArrays(ElementArray oElementArray1, ElementArray oElementArray2)
        {
            ElementArray elementArray = new ElementArray();
            foreach (Element element in oElementArray1)
            {
                elementArray.Append(element);
            }
            foreach (Element element in oElementArray2)
            {
                elementArray.Append(element);
            }
            return elementArray;
        }

        public static ElementArray MergeElementArrays(ElementArray oElementArray1, ElementArray oElementArray2, ElementArray oElementArray3)
        {
            // Because of the nesting the order stays 1, 2, 3, but the elements of arrays 2 and 3
            // are appended twice, once into the intermediate array and once into the result.
            return MergeElementArrays(oElementArray1, MergeElementArrays(oElementArray2, oElementArray3));
        }

        public static ElementArray MergeElementArrays(ElementArray oElementArray1, ElementArray oElementArray2, ElementArray oElementArray3, ElementArray oElementArray4)
        {
            // The result is ordered 1, 2, 3, 4, and it is built from two intermediate merged
            // arrays.
            return MergeElementArrays(oElementArray1, MergeElementArrays(oElementArray2, MergeElementArrays(oElementArray3, oElementArray4)));
        }


        /// <summary>
        /// Only point-located elements give a point. Curve-located elements such as beams, pipes or
        /// walls give null, and so does a null element.
        /// </summary>
        public static XYZ GetElementLocationPoint(Element oElement)
        {
            if (oElement != null && oElement.Location != null && oElement.Location is LocationPoint)
            {
                LocationPoint location = oElement.Location as LocationPoint;
                if (location != null && location.Point != null)
                    return location.Point;
            }
            return null;
        }

        /// <summary>
        /// A family instance gives "Family : Type", for example "Beam : W10x12". Any other element,
        /// or null, leaves both parts empty and returns " : ", so callers cannot tell such elements
        /// apart by this string.
        /// </summary>
        public static string GetDisplayName(Element oElement)
        {
            FamilyInstance familyInstance;
            string familyName = "";
            string typeName = "";
            if (oElement is FamilyInstance)
            {
                familyInstance = oElement as FamilyInstance;
                familyName = familyInstance.Symbol.Family.Name;
                typeName = familyInstance.Symbol.Name;
            }
            return familyName + " : " + typeName;
        }


        public static Element GetObjectTypeAsElement(Element element)
        {
            // The type is found through GetTypeId and resolved with ElementInfoCS.GetElement. A
            // null element throws, is logged, and the method returns null.
            try
            {
                ElementId elementId = element.GetTypeId();
                return ElementInfoCS.GetElement(element.Document, elementId);
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetObjectTypeAsElement(Autodesk.Revit.DB.Element element)  ", ex1);
            }
            return null;
        }

        public static ElementType GetObjectTypeAsElementType(Element element)
        {
            try
            {
                ElementId elementId = element.GetTypeId();
                // An element whose type id resolves to something other than an ElementType gives
                // null without logging, because of the as-cast.
                return ElementInfoCS.GetElement(element.Document, elementId) as ElementType;
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetObjectTypeAsElementType(Autodesk.Revit.DB.Element element)  ", ex1);
            }
            return null;
        }

        public static bool WindowSelect(UIDocument uidoc,
                                        string prompt)
        {
            try
            {
                Selection m_set = uidoc.Selection;
                // The user drags a rectangle, and Revit returns the elements inside it. An
                // exception from the pick, such as the user cancelling, is logged and the method
                // returns false.
                IList<Element> pickedRefs = m_set.PickElementsByRectangle(prompt);
                if (pickedRefs.Count == 0)
                {
                    return false;
                }
                else if (pickedRefs.Count > 0)
                {
                    // The picked elements are handed to SelectionUtils.SelectElements, and true is
                    // returned only when at least one element was picked.
                    SelectionUtils.SelectElements(uidoc, pickedRefs, false);
                    return true;
                }
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" aaaa  ", e1);
            }
            return false;
        }

        public static bool PickOne(UIDocument uidoc)
        {
            Selection selection = uidoc.Selection;
            try
            {
                // The pick blocks until the user clicks one element. Cancelling throws, and this
                // overload swallows that silently and returns false.
                Reference reference = selection.PickObject(ObjectType.Element);
                if (reference != null)
                {
                    Element element = uidoc.Document.GetElement(reference);
                    if (element != null)
                    {
                        // The element is added to the existing selection set, so elements already
                        // selected stay selected.
                        uidoc.Selection.Elements.Add(element);

                        return true;
                    }
                }
            }
            catch (Exception) { }
            return false;
        }

        public static bool PickOne(UIDocument uidoc,
                                   string statusPrompt )
        {
            Selection selection = uidoc.Selection;
            try
            {
                // This overload behaves like PickOne(uidoc) but shows statusPrompt in the status
                // bar during the pick and logs any failure instead of hiding it.
                Reference reference = selection.PickObject(ObjectType.Element, statusPrompt);
                if (reference != null)
                {
                    Element element = uidoc.Document.GetElement(reference);
                    if (element != null)
                    {
                        uidoc.Selection.Elements.Add(element);

                        return true;
                    }
                }
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" aaaa  ", e1);
            }
            return false;
        }

        /// <summary>
        /// The element is arrayed with no array group kept. With ArrayAnchorMember.Second,
        /// moveVector is the spacing between neighbours; with Last, it reaches the last member and
        /// the members are spread evenly. For example, a vector of (10,0,0) with 3 members gives
        /// members at 0, 10 and 20 for Second, and at 0, 5 and 10 for Last.
        /// </summary>
        public static ElementSet ArrayWithoutAssociate(Element element, Document document, View view, bool moveToLast, XYZ moveVector, int number)
        {
            ElementSet elementSet = new ElementSet();
            List<ElementId> elementIds = new List<ElementId>();
            if (moveToLast)
            {
                elementIds = LinearArray.ArrayElementWithoutAssociation(document, view, element.Id, number, moveVector, ArrayAnchorMember.Last).ToList();
            }
            else
            {
                elementIds = LinearArray.ArrayElementWithoutAssociation(document, view, element.Id, number, moveVector, ArrayAnchorMember.Second).ToList();
            }
            // Each returned id is resolved back to an element, and any id that does not resolve is
            // skipped, so the set may hold fewer items than ids.
            foreach (ElementId elementId in elementIds)
            {
                Element arrayedElement = ElementInfoCS.GetElement(document, elementId);
                if (arrayedElement != null)
                {
                    elementSet.Insert(arrayedElement);
                }
            }
            return elementSet;
        }
        /// <summary>
        /// All elements of the set are arrayed together as one group with the same anchor rules as
        /// the single-element overload.
        /// </summary>
        public static ElementSet ArrayWithoutAssociate(ElementSet elementSet, Document document, View view, bool moveToLast, XYZ moveVector, int number)
        {
            ElementSet retVal = new ElementSet();
            List<ElementId> elementIds = new List<ElementId>();
            foreach (Element element in elementSet)
                if (element.Id != null) elementIds.Add(element.Id);

            List<ElementId> outputElementIds = new List<ElementId>();
            // An empty input set skips the array call entirely and returns an empty ElementSet.
            if (elementIds != null && elementIds.Count > 0)
            {
                if (moveToLast)
                {
                    outputElementIds = LinearArray.ArrayElementsWithoutAssociation(document, view, elementIds, number, moveVector, ArrayAnchorMember.Last).ToList();
                }
                else
                {
                    outputElementIds = LinearArray.ArrayElementsWithoutAssociation(document, view, elementIds, number, moveVector, ArrayAnchorMember.Second).ToList();
                }
                foreach (ElementId elementId in outputElementIds)
                {
                    Element arrayedElement = ElementInfoCS.GetElement(document, elementId);
                    if (arrayedElement != null)
                    {
                        retVal.Insert(arrayedElement);
                    }
                }
            }
            return retVal;
        }

        public static DataTable GetElementsData(List<Element> elements, bool useElementNameInstead = false)
        {
            // The rows follow the column order of GetElementsDataStructure: Index, Element,
            // FamilyName, TypeName, FamilyTypeName.
            DataTable dataTable = GetElementsDataStructure();
            int index = -1;
            foreach (Element element in elements)
            {
                // Index starts at -1 and is incremented first, so three elements get the index
                // strings "0", "1" and "2".
                index++;
                if (useElementNameInstead)
                {
                    // In this mode element.Name fills all three name columns.
                    string typeName = element.Name;
                    dataTable.Rows.Add(new object[] { index.ToString(), element, typeName, typeName, typeName });
                }
                else
                {
                    string familyName = null;
                    string typeName = null;
                    string familyAndTypeName = null;
                    Space space = null;
                    // GetFamilyAndTypeInfo fills the three names through ref parameters. The space
                    // it also returns is not used here.
                    ElementInfoCS.GetFamilyAndTypeInfo(element, ref familyName, ref typeName, ref familyAndTypeName, ref space);
                    dataTable.Rows.Add(new object[] { index.ToString(), element, familyName, typeName, familyAndTypeName });
                }
            }
            return dataTable;
        }

        public static DataTable GetElementsDataStructure()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Index");
            // Only this column is typed, as Element; the other columns default to string, which is
            // why the index is stored as index.ToString().
            dataTable.Columns.Add("Element", typeof(Element));
            dataTable.Columns.Add("FamilyName");
            dataTable.Columns.Add("TypeName");
            dataTable.Columns.Add("FamilyTypeName");
            return dataTable;
        }

        public static DataTable GetElementsDataStructure4ParameterInfo()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Index");
            // The column keeps the name "Element" but is typed ParameterInfo, so rows added to
            // this table must carry a ParameterInfo in the second slot, not an Element.
            dataTable.Columns.Add("Element", typeof(ParameterInfo));
            dataTable.Columns.Add("FamilyName");
            dataTable.Columns.Add("TypeName");
            dataTable.Columns.Add("FamilyTypeName");
            return dataTable;
        }

        public static Element CheckElementDestruction(Element element)
        {
            try
            {
                // Reading UniqueId acts only as a probe: it throws for a null element or one that
                // can no longer be accessed, and the catch then returns null. Otherwise the same
                // element is returned.
                string uniqueId = element.UniqueId;
                return element;
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" CheckElementDestruction(Element element)  ", e1);
            }
            return null;
        }

        public static FamilySymbol GetSymbol(Family family, string symbolName)
        {
            // The search compares names exactly and with case sensitivity, returns the first
            // matching symbol, and returns null when none matches.
            foreach (FamilySymbol familySymbol in family.Symbols)
            {
                if (familySymbol.Name == symbolName)
                {
                    return familySymbol;
                }
            }
            return null;
        }

        /// <summary>
        /// This method differs from GetTopBoundLine only in taking the Application from the beam's
        /// document; the computation is the same.
        /// </summary>
        public static Line GetTopBoundLine_00(FamilyInstance beam)
        {
            try
            {
                Autodesk.Revit.ApplicationServices.Application oApplication = beam.Document.Application;
                // Only beams located by a straight Line go on; a point location, an arc or a null
                // location gives null.
                if (beam.Location == null)
                {
                    return null;
                }
                if (!(beam.Location is LocationCurve))
                {
                    return null;
                }
                LocationCurve locationCurve = beam.Location as LocationCurve;
                if (!(locationCurve.Curve is Line))
                {
                    return null;
                }
                Line line = locationCurve.Curve as Line;
                XYZ beamStartPoint = MyGeometry.GetEndPoint(line, 0);
                XYZ beamEndPoint = MyGeometry.GetEndPoint(line, 1);
                double offset = 0.0;
                // Modes 1 and 2 use the section depth. When GetBeamH finds no depth parameter it
                // returns 0, and both modes then add no offset.
                double beamH = GetBeamH(beam);
                Parameter parameter = beam.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
                // If the elevation parameter is missing, AsInteger is called on null and throws,
                // and the catch returns null.
                int elevationMode = parameter.AsInteger();
                // The offset is chosen by mode: 0 adds nothing, 1 adds half the depth, 2 adds the
                // full depth, and 3 adds the above-level value. Any other value keeps 0. For
                // example, a depth of 2.0 in mode 1 raises both ends by 1.0.
                switch (elevationMode)
                {
                    case 0:
                        offset = 0.0; break;
                    case 1:
                        offset = beamH / 2.0; break;
                    case 2:
                        offset = beamH; break;
                    case 3:
                        Parameter aboveLevelParameter = beam.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION_ABOVE_LEVEL);
                        if (aboveLevelParameter != null)
                        {
                            offset = aboveLevelParameter.AsDouble();
                            double angle = MyGeometry.GetAngleWithHorizontalPlain(beam);
                            // A sloped beam's value is divided by cos(angle). For example, 0.5 at
                            // an angle of about 1.047 rad (60°) becomes 0.5 / 0.5 = 1.0. Angles
                            // within 0.001 of zero are treated as flat and left unchanged.
                            if (Math.Abs(angle) > 0.001)
                                offset = offset / Math.Cos(angle);
                        }
                        break;
                }
                // The same offset is added to the Z of both endpoints, so the line keeps the slope
                // of the location line.
                Line bottomLine = oApplication.Create.NewLineBound(
                    new XYZ(beamStartPoint.X, beamStartPoint.Y, beamStartPoint.Z + offset),
                    new XYZ(beamEndPoint.X, beamEndPoint.Y, beamEndPoint.Z + offset));
                double startOffset = ElementInfoCS.GetParameterValueAsDoubleNotNullable(beam, BuiltInParameter.STRUCTURAL_BEAM_END0_HORIZONTAL_OFFSET);
                // The correction runs only when the horizontal-offset parameter exceeds 0.001 in
                // size; otherwise the raised line is returned as it is.
                if (Math.Abs(startOffset) > 0.001)
                {
                    XYZ beamCenterPoint = MyGeometry.GetPointLineMiddle(bottomLine);
                    // A vertical unbound line through the midpoint of the raised line is
                    // intersected with the beam's solid geometry by MyGeometry.GetIntersections.
                    Line verticalLine = oApplication.Create.NewLineUnbound(beamCenterPoint, new XYZ(0, 0, 1));
                    List<Face> intersectingFaces = null;

                    var nearestHit = MyGeometry.GetIntersections(verticalLine, beam, ref intersectingFaces)
                        .Select(point => new { point, dist = beamCenterPoint.DistanceTo(point) })
                        .OrderBy(a => a.dist)
                        .Select(i => new { dist = i.dist, point = i.point })
                        .First();
                    XYZ newStart = null;
                    XYZ newEnd = null;
                    // Both ends move toward the nearest hit by its distance plus 0.001. For
                    // example, a centre at Z 10.0 and a hit at Z 9.6 give a distance of 0.4, so
                    // the ends drop by 0.401. A hit above the centre moves them up instead.
                    if (beamCenterPoint.Z - nearestHit.point.Z > 0)
                    {
                        newStart = new XYZ(MyGeometry.GetEndPoint(bottomLine, 0).X,
                                           MyGeometry.GetEndPoint(bottomLine, 0).Y,
                                           MyGeometry.GetEndPoint(bottomLine, 0).Z - (nearestHit.dist + 0.001));
                        newEnd = new XYZ(MyGeometry.GetEndPoint(bottomLine, 1).X,
                                         MyGeometry.GetEndPoint(bottomLine, 1).Y,
                                         MyGeometry.GetEndPoint(bottomLine, 1).Z - (nearestHit.dist + 0.001));
                    }
                    else
                    {
                        newStart = new XYZ(MyGeometry.GetEndPoint(bottomLine, 0).X,
                                           MyGeometry.GetEndPoint(bottomLine, 0).Y,
                                           MyGeometry.GetEndPoint(bottomLine, 0).Z + (nearestHit.dist + 0.001));
                        newEnd = new XYZ(MyGeometry.GetEndPoint(bottomLine, 1).X,
                                         MyGeometry.GetEndPoint(bottomLine, 1).Y,
                                         MyGeometry.GetEndPoint(bottomLine, 1).Z + (nearestHit.dist + 0.001));
                    }
                    bottomLine = oApplication.Create.NewLineBound(newStart, newEnd);
                }
                return bottomLine;
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" aaaa  ", e1);
            }
            return null;
        }

        /// <summary>
        /// The caller supplies the Application. Otherwise the steps match GetTopBoundLine_00:
        /// straight beams only, an offset set by elevation mode and depth, and then a snap to the
        /// nearest beam face along a vertical line when a horizontal offset is present.
        /// </summary>
        public static Line GetTopBoundLine(Autodesk.Revit.ApplicationServices.Application oApplication, FamilyInstance beam)
        {
            try
            {
                if (beam.Location == null)
                {
                    return null;
                }
                if (!(beam.Location is LocationCurve))
                {
                    return null;
                }
                LocationCurve locationCurve = beam.Location as LocationCurve;
                if (!(locationCurve.Curve is Line))
                {
                    return null;
                }
                Line line = locationCurve.Curve as Line;
                XYZ beamStartPoint = MyGeometry.GetEndPoint(line, 0);
                XYZ beamEndPoint = MyGeometry.GetEndPoint(line, 1);
                double offset = 0.0;
                double beamH = GetBeamH(beam);
                Parameter parameter = beam.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
                // A missing elevation parameter throws here, and the method returns null through
                // the catch.
                int elevationMode = parameter.AsInteger();
                switch (elevationMode)
                {
                    case 0:
                        offset = 0.0; break;
                    case 1:
                        offset = beamH / 2.0; break;
                    case 2:
                        offset = beamH; break;
                    case 3:
                        Parameter aboveLevelParameter = beam.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION_ABOVE_LEVEL);
                        if (aboveLevelParameter != null)
                        {
                            offset = aboveLevelParameter.AsDouble();
                            double angle = MyGeometry.GetAngleWithHorizontalPlain(beam);
                            if (Math.Abs(angle) > 0.001)
                                offset = offset / Math.Cos(angle);
                        }
                        break;
                }
                Line bottomLine = oApplication.Create.NewLineBound(new XYZ(beamStartPoint.X, beamStartPoint.Y, beamStartPoint.Z + offset), new XYZ(beamEndPoint.X, beamEndPoint.Y, beamEndPoint.Z + offset));
                double startOffset = ElementInfoCS.GetParameterValueAsDoubleNotNullable(beam, BuiltInParameter.STRUCTURAL_BEAM_END0_HORIZONTAL_OFFSET);
                // This block mirrors the face snap in GetTopBoundLine_00, including the extra
                // 0.001 beyond the hit and the null result when no face is hit.
                if (Math.Abs(startOffset) > 0.001)
                {
                    XYZ beamCenterPoint = MyGeometry.GetPointLineMiddle(bottomLine);
                    Line verticalLine = oApplication.Create.NewLineUnbound(beamCenterPoint, new XYZ(0, 0, 1));
                    List<Face> intersectingFaces = null;
                    var nearestHit = MyGeometry.GetIntersections(verticalLine, beam, ref intersectingFaces)
                        .Select(point => new { point, dist = beamCenterPoint.DistanceTo(point) })
                        .OrderBy(a => a.dist)
                        .Select(i => new { dist = i.dist, point = i.point })
                        .First();
                    XYZ newStart = null, newEnd = null;
                    if (beamCenterPoint.Z - nearestHit.point.Z > 0)
                    {
                        newStart = new XYZ(MyGeometry.GetEndPoint(bottomLine, 0).X,
                                           MyGeometry.GetEndPoint(bottomLine, 0).Y,
                                           MyGeometry.GetEndPoint(bottomLine, 0).Z - (nearestHit.dist + 0.001));
                        newEnd = new XYZ(MyGeometry.GetEndPoint(bottomLine, 1).X,
                                         MyGeometry.GetEndPoint(bottomLine, 1).Y,
                                         MyGeometry.GetEndPoint(bottomLine, 1).Z - (nearestHit.dist + 0.001));
                    }
                    else
                    {
                        newStart = new XYZ(MyGeometry.GetEndPoint(bottomLine, 0).X,
                                           MyGeometry.GetEndPoint(bottomLine, 0).Y,
                                           MyGeometry.GetEndPoint(bottomLine, 0).Z + (nearestHit.dist + 0.001));
                        newEnd = new XYZ(MyGeometry.GetEndPoint(bottomLine, 1).X,
                                         MyGeometry.GetEndPoint(bottomLine, 1).Y,
                                         MyGeometry.GetEndPoint(bottomLine, 1).Z + (nearestHit.dist + 0.001));
                    }
                    bottomLine = oApplication.Create.NewLineBound(newStart, newEnd);
                }
                return bottomLine;
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" aaaa  ", e1);
            }
            return null;
        }
        /// <summary>
        /// The depth comes from the first parameter found among "h", "d", "H" and "D", first on the
        /// instance and then on its type from ElementUtil.GetObjectType. Nothing found, a null beam
        /// or any exception gives 0.
        /// </summary>
        public static double GetBeamH(Element oBeam)
        {
            try
            {
                Parameter parameter = null;
                if (oBeam != null)
                {
                    parameter = oBeam.get_Parameter("h");
                    if (parameter != null)
                        return parameter.AsDouble();
                    parameter = oBeam.get_Parameter("d");
                    if (parameter != null)
                        return parameter.AsDouble();
                    parameter = oBeam.get_Parameter("H");
                    if (parameter != null)
                        return parameter.AsDouble();
                    parameter = oBeam.get_Parameter("D");
                    if (parameter != null)
                        return parameter.AsDouble();

                    var oFamilySymbol = ElementUtil.GetObjectType(oBeam);
                    if (oFamilySymbol != null)
                    {
                        parameter = oFamilySymbol.get_Parameter("h");
                        if (parameter != null)
                            return parameter.AsDouble();
                        parameter = oFamilySymbol.get_Parameter("d");
                        if (parameter != null)
                            return parameter.AsDouble();
                        parameter = oFamilySymbol.get_Parameter("H");
                        if (parameter != null)
                            return parameter.AsDouble();
                        parameter = oFamilySymbol.get_Parameter("D");
                        if (parameter != null)
                            return parameter.AsDouble();
                    }
                }
            }
            catch (Exception) { }
            return 0;
        }

        /// <summary>
        /// The width comes from the first parameter found among "b" and "bf", first on the instance
        /// and then on its type. Nothing found, a null beam or any exception gives 0.
        /// </summary>
        public static double GetBeamB(Element oBeam)
        {
            try
            {
                Parameter parameter = null;
                if (oBeam != null)
                {
                    parameter = oBeam.get_Parameter("b");
                    if (parameter != null)
                        return parameter.AsDouble();
                    parameter = oBeam.get_Parameter("bf");
                    if (parameter != null)
                        return parameter.AsDouble();

                    var oFamilySymbol = ElementUtil.GetObjectType(oBeam);
                    if (oFamilySymbol != null)
                    {
                        parameter = oFamilySymbol.get_Parameter("b");
                        if (parameter != null)
                            return parameter.AsDouble();
                        parameter = oFamilySymbol.get_Parameter("bf");
                        if (parameter != null)
                            return parameter.AsDouble();
                    }
                }
            }
            catch (Exception) { }
            return 0;
        }

        /// <summary>
        /// True only for a curve-located instance of the OST_StructuralFraming category whose
        /// structural type is Beam, Brace or Column. A null Location or a null Category gives
        /// false.
        /// </summary>
        public static bool isBeam(FamilyInstance beam)
        {
            // There is no try/catch here, so the caller must pass a non-null instance.
            if (beam.Location == null)
            {
                return false;
            }
            if (!(beam.Location is LocationCurve))
            {
                return false;
            }
            if (beam.Category == null)
            {
                return false;
            }
            if (beam.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming)
            {
                return false;
            }
            if (beam.StructuralType != StructuralType.Beam && beam.StructuralType != StructuralType.Brace && beam.StructuralType != StructuralType.Column)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The element is split at the projection of point onto its location curve. The original
        /// keeps p0 to cutPoint, and the returned copy covers cutPoint to p1. For example, a line
        /// from (0,0,0) to (10,0,0) cut at (4,0,0) leaves the original running from 0 to 4 and a
        /// copy running from 4 to 10.
        /// </summary>
        public static Element SplitElement(Element element, XYZ point)
        {
            try
            {
                Element copiedElement = null;
                Document document = element.Document;

                Curve curve1 = MyGeometry.GetLocationCurveCurve(element);
                XYZ p0 = MyGeometry.GetEndPoint(curve1, 0);
                XYZ p1 = MyGeometry.GetEndPoint(curve1, 1);
                XYZ cutPoint = MyGeometry.GetPointProjected(curve1, point);
                // The split happens only when point already lies on the curve within 0.001 and is
                // more than 0.001 from both ends; otherwise the method returns null and nothing
                // changes.
                if (cutPoint.DistanceTo(point) < 0.001
                    && cutPoint.DistanceTo(p0) > 0.001
                    && cutPoint.DistanceTo(p1) > 0.001)
                {
                    Line line0 = MyGeometry.GetLocationCurveCurve(element) as Line;
                    LocationCurve locationCurve0 = MyGeometry.GetLocationCurve(element);
                    // Only straight location lines are split; an arc leaves the element unchanged
                    // and gives null.
                    if (line0 != null)
                    {
                        Line line1 = document.Application.Create.NewLineBound(p0, cutPoint);
                        locationCurve0.Curve = line1;
                        // Regenerating here applies the shortened location before CopyElement
                        // takes its copy.
                        DocumentManager.RegenerateDocument(document);
                        // The copy is moved by the vector of the first segment, from p0 to cutPoint, so
                        // it starts at the cut. Its curve is then reset to run from cutPoint to p1.
                        XYZ p3 = MyGeometry.GetEndPoint(line1, 1) - MyGeometry.GetEndPoint(line1, 0);
                        copiedElement = Utilities.ElementTransformUtilities.CopyElement(element, p3);
                        if (copiedElement != null)
                        {
                            LocationCurve locationCurve1 = MyGeometry.GetLocationCurve(copiedElement);
                            locationCurve1.Curve = document.Application.Create.NewLineBound(cutPoint, p1);
                        }
                        // A second regeneration applies the copy's new curve before the method
                        // returns.
                        DocumentManager.RegenerateDocument(document);
                    }
                }
                return copiedElement;
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" SplitElement(Element element, XYZ point)  ", e1);
            }
            return null;
        }
        public static List<Parameter> GetElementParameters(Element element, ParameterType parameterType)
        {
            try
            {
                List<Parameter> parameters = new List<Parameter>();
                foreach (Parameter parameter in element.Parameters)
                {
                    // The filter compares Definition.ParameterType. No match gives an empty list,
                    // and an exception, such as one from a null element, gives null.
                    if (parameter.Definition.ParameterType == parameterType)
                    {
                        parameters.Add(parameter);
                    }
                }
                return parameters;
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine("  GetElementParameters(Element element, ParameterType parameterType)  ", ex1);
            }
            return null;
        }


        /// <summary>
        /// The result holds the distinct categories of the selection in first-seen order, compared
        /// by integer id rather than by reference.
        /// </summary>
        public static List<Category> GetSelectedCategories(SelElementSet selElementSet)
        {
            List<Category> retVal = new List<Category>();
            foreach (Element element in selElementSet)
            {
                bool isIncluded = false;
                foreach (Category category in retVal)
                {
                    if (category.Id.IntegerValue == element.Category.Id.IntegerValue)
                    {
                        isIncluded = true;
                    }
                }
                if (!isIncluded)
                {
                    string name = element.Category.Name;
                    retVal.Add(element.Category);
                }
            }
            return retVal;
        }

        public static int GetCategoryId(Element element)
        {
            try
            {
                // A null element or an element without a category throws here, and the exception
                // is logged as -1.
                return element.Category.Id.IntegerValue;
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetCategoryId(Element element)  ", ex1);
            }
            return -1;
        }


        public static int GetElementIdIntegerValue(Element element)
        {
            try
            {
                // A null element returns -1 directly without being logged.
                if (element == null) return -1;
                return element.Id.IntegerValue;
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetElementIdIntegerValue(Element element)  ", ex1);
            }
            return -1;
        }

        public static int GetFaceMaterialElementIdIntegerValue(Face face)
        {
            try
            {
                if (face == null) return -1;
                // A face with no material has the invalid element id, whose integer value is also
                // -1, so -1 means either a null face or no material.
                return face.MaterialElementId.IntegerValue;
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetMaterialElementIdIntegerValue(Face face)  ", ex1);
            }
            return -1;
        }

        public static bool IsCap(Element element)
        {
            // Anything that is not a family instance, including null, is rejected before the
            // family is read.
            FamilyInstance familyInstance = element as FamilyInstance;
            if (familyInstance == null)
            {
                return false;
            }
            try
            {
                // The part-type parameter of the family is read with -1 as the default, and only
                // the value 9 counts as true. GetPartType(Family) reads the same parameter.
                int num = ElementInfoCS.GetParameterValueAsInteger(familyInstance.Symbol.Family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE, -1);
                if (num == 9)
                {
                    return true;
                }
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" IsCap(Element element)  ", ex1);
            }
            return false;
        }

        public static Element GetHost(FamilyInstance familyInstance)
        {
            try
            {
                // Unhosted instances give Host == null. A null instance throws, and the exception
                // is logged as null.
                return familyInstance.Host;
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetHost(FamilyInstance familyInstance)  ", ex1);
            }
            return null;
        }

        public static bool ContainsElementByUniqueId(List<Element> elements, Element element)
        {
            try
            {
                // Matching uses UniqueId, so separate Element objects for the same model element
                // are found. A null element or a null list is logged and gives false.
                string uniqueId = element.UniqueId;
                foreach (Element listedElement in elements)
                {
                    if (listedElement.UniqueId == uniqueId)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" ContainsElementByUniqueId(List<Element> elements, Element element)  ", e1);
            }
            return false;
        }

        public static string GetFaceMaterialName(Document _document, Face face)
        {
            try
            {
                // A material id that does not resolve gives "", and a failure gives "" as well, so
                // the two cases look the same to the caller.
                Element element = ElementInfoCS.GetElement(_document, face.MaterialElementId);
                if (element == null)
                {
                    return "";
                }
                return element.Name;
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" aaaa  ", e1);
            }
            return "";
        }

        public static GeometryObject GetGeometryObjectFromFamilyInstanceHostFace(FamilyInstance familyInstance)
        {
            try
            {
                // The host face reference is resolved against the host's geometry. An unhosted
                // instance throws on the null Host, and the method returns null.
                return familyInstance.Host.GetGeometryObjectFromReference(familyInstance.HostFace);
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" aaaa  ", e1);
            }
            return null;
        }

        public static bool IsSpudPerpendicular(FamilyInstance fi)
        {
            try
            {
                if (fi != null)
                {
                    // Instances whose MEPModel is not a MechanicalFitting, such as equipment or
                    // non-MEP families, give false.
                    MechanicalFitting mechanicalFitting = fi.MEPModel as MechanicalFitting;
                    if (mechanicalFitting != null && mechanicalFitting.PartType == PartType.SpudPerpendicular)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e1)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" aaaa  ", e1);
            }
            return false;
        }

        public static bool IsElbow(FamilyInstance fi)
        {
            try
            {
                if (fi != null)
                {
                    // The check is the same as in IsSpudPerpendicular but tests for
                    // PartType.Elbow.
                    MechanicalFitting mechanicalFitting = fi.MEPModel as MechanicalFitting;
                    if (mechanicalFitting != null && mechanicalFitting.PartType == PartType.Elbow)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e1)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" aaaa  ", e1);
            }
            return false;
        }
        public static void ChangeLocationLine(Element element, XYZ point1, XYZ point2)
        {
            try
            {
                // An element that is not curve-located leaves locationCurve null, and setting
                // Curve then throws. Every failure is only logged, so the caller gets no signal.
                LocationCurve locationCurve = element.Location as LocationCurve;
                locationCurve.Curve = element.Document.Application.Create.NewLineBound(point1, point2);
            }
            catch (Exception e1)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" aaaa  ", e1);
            }
        }

        public static string GetUniqueId(Element element)
        {
            try
            {
                // A null element or one that cannot be accessed gives "" instead of throwing.
                return element.UniqueId;
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetUniqueId(Element element)  ", ex1);
            }
            return "";
        }

        public static Element CopyElementOfLocationLine(Element pipe, XYZ point1, XYZ point2)
        {
            try
            {
                Element retVal = null;
                Document document = pipe.Document;
                // The source must be located by a straight Line, because its start point p0 sets
                // the move vector.
                Line line0 = MyGeometry.GetLocationCurveCurve(pipe) as Line;
                XYZ p0 = MyGeometry.GetEndPoint(line0, 0);
                // The copy is moved by point1 - p0 so that it starts at point1, and its curve is
                // then reset to point1–point2. For example, a source starting at (0,0,0) with
                // point1 (5,2,0) and point2 (9,2,0) is moved by (5,2,0) and given the curve
                // (5,2,0)–(9,2,0). The source itself is not changed.
                XYZ p1 = point1 - p0;
                retVal = Utilities.ElementTransformUtilities.CopyElement(pipe, p1);
                if (retVal != null)
                {
                    LocationCurve locationCurve1 = MyGeometry.GetLocationCurve(retVal);
                    locationCurve1.Curve = document.Application.Create.NewLineBound(point1, point2);
                }
                // The document is regenerated and the active view refreshed whether or not the
                // copy succeeded.
                DocumentManager.RegenerateWithRefreshActiveView(document);
                return retVal;
            }
            catch (Exception e1)
            {
                DebugUtilities.WriteLine(" CopyElementOfLocationLine(Element pipe, XYZ point1, XYZ point2)  ", e1);
            }
            return null;
        }

        public static List<ElementInfoCS> GetElementsSelectedAsElementInfoCS(UIDocument uiDocument, BuiltInCategory category)
        {
            try
            {
                List<ElementInfoCS> retVal = new List<ElementInfoCS>();
                List<Element> elements = GetElementsSelected(uiDocument, category);
                // An empty match returns null rather than an empty list, so callers must check for
                // null.
                if (elements != null && elements.Count > 0)
                {
                    foreach (Element element in elements)
                    {
                        // The second constructor argument is true here, whereas GetSpatialElement
                        // passes false.
                        ElementInfoCS elementInfoCS = new ElementInfoCS(element, true);
                        retVal.Add(elementInfoCS);
                    }
                    return retVal;
                }
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex1);
            }
            return null;
        }


        public static List<Element> GetElementsSelected(UIDocument uiDocument, BuiltInCategory category)
        {
            try
            {
                // The BuiltInCategory value is compared with each category's integer id; built-in
                // categories use negative ids, and the comparison works either way.
                int categoryId = (int)category;
                List<Element> retVal = new List<Element>();
                SelElementSet selectedElements = uiDocument.Selection.Elements;
                foreach (Element element in selectedElements)
                {
                    // The inner try skips elements without a category, such as ones that throw on
                    // Category.Id, without logging, so one bad element does not abort the scan.
                    try
                    {
                        if (element.Category.Id.IntegerValue == categoryId)
                        {
                            retVal.Add(element);
                        }
                    }
                    catch { }
                }
                return retVal;
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData, BuiltInCategory category)  ", ex1);
            }
            return null;
        }

        public static Element GetElementSelected(ExternalCommandData commandData)
        {
            try
            {
                // The loop returns on its first pass, so the result is whichever element the
                // selection set enumerates first, or null when the selection is empty.
                foreach (object selected in commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    return selected as Element;
                }
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetElementSelected(ExternalCommandData commandData)  ", ex1);
            }
            return null;
        }

        public static PartType GetPartType(Autodesk.Revit.DB.Element element)
        {
            try
            {
                // (PartType)(-1) serves as the sentinel for "no part type" throughout these
                // overloads; null elements and non-instances get it.
                if (element == null)
                    return (PartType)(-1);
                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance == null)
                    return (PartType)(-1);
                return GetPartType(familyInstance.Symbol.Family);
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetPartType(Autodesk.Revit.DB.Element element)  ", ex1);
            }
            return (PartType)(-1);
        }

        public static PartType GetPartType(FamilySymbol familySymbol)
        {
            try
            {
                // A null symbol throws, and the exception is logged as the -1 sentinel.
                return GetPartType(familySymbol.Family);
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetPartType(Autodesk.Revit.DB.FamilySymbol familySymbol)  ", ex1);
            }
            return (PartType)(-1);
        }

        public static PartType GetPartType(Family family)
        {
            PartType familyHostingBehavior = (PartType)(-1);
            try
            {
                // The parameter is read with -1 as the default. Any non-negative value is cast
                // straight to PartType without a range check, for example 9 becomes (PartType)9,
                // while negative values keep the sentinel.
                int num = ElementInfoCS.GetParameterValueAsInteger(family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE, -1);
                if (num >= 0)
                {
                    familyHostingBehavior = (PartType)num;
                }
            }
            catch (Exception ex1)
            {
                DebugUtilities.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.Family family)  ", ex1);
            }
            return familyHostingBehavior;
        }
    }
}
