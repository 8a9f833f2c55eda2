/*
 * Static helpers that build Revit element queries: spatial searches by outline, bounding box or
 * point, lookups by category or class, name-based lookups, and finding the room or space at a
 * point. Methods that take two points first pass them through ArrangePoints4Outline to get two
 * corner points, then wrap them in an Outline, then a BoundingBoxIntersectsFilter, then a
 * FilteredElementCollector. Most methods catch every exception, log it through
 * DebugUtilities.WriteLine and return null (or false), so callers must check the result before
 * using it. Returned collectors are not yet iterated, so callers can narrow them further, as
 * GetSpatialElementAtPoint does with OfClass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Holds only static methods and no fields, so calls need no setup and can be made in any
    /// order.
    /// </summary>
    public class FilteredElementCollectorUtilities
    {
        /// <summary>
        /// Uses the box's Min and Max directly as the outline corners; a null box (an element with
        /// no bounding box) throws on the member access, which is logged and turned into a null
        /// result.
        /// </summary>
        public static Outline GetOutline(BoundingBoxXYZ boundingBox)
        {
            Outline outline = null;
            try
            {
                outline = new Outline(boundingBox.Min, boundingBox.Max);
                return outline;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetOutline(BoundingBoxXYZ boundingBox)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Arranges the two points into corners, then raises the second corner by distanceUp along
        /// Z so the query box gains height. For example, if ArrangePoints4Outline yields (0,0,0)
        /// and (10,5,0) and distanceUp is 3, the outline runs from (0,0,0) to (10,5,3). Element
        /// types are excluded from the result.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByOutlinePoints(Document document, XYZ point0, XYZ point1, double distanceUp)
        {
            try
            {
                FilteredElementCollector returned = null;
                XYZ p0 = null;
                XYZ p1 = null;
                FilteredElementCollectorUtilities.ArrangePoints4Outline(document.Application, point0, point1, ref p0, ref p1);

                var pt0 = p0;
                // A negative distanceUp lowers this corner and can put it below pt0; the catch
                // below is the only recovery if building the filter then throws.
                var pt1 = p1 + (XYZ.BasisZ * distanceUp);

                Outline outline = new Outline(pt0, pt1);
                BoundingBoxIntersectsFilter outlineFilter = null;
                try
                {
                    outlineFilter = new BoundingBoxIntersectsFilter(outline);
                }
                catch(Exception e)
                {
                    DebugUtilities.WriteLine("  GetFilteredElementCollectorByOutlinePoints - change points  ", e);
                    returned = null;
                    try
                    {

                        // The retry uses the raw inputs in reverse order, not the arranged
                        // corners, and adds distanceUp to point0; if this also throws,
                        // outlineFilter stays null and the method returns null.
                        pt0 = point1;
                        pt1 = point0 + (XYZ.BasisZ * distanceUp);

                        outline = new Outline(pt0, pt1);
                        outlineFilter = new BoundingBoxIntersectsFilter(outline);
                    }
                    catch
                    {
                        returned = null;
                    }
                }
                
                // WherePasses and WhereElementIsNotElementType change the collector itself and
                // return it, so discarding their return values still leaves both filters applied.
                if (outlineFilter != null)
                {
                    returned = new FilteredElementCollector(document);
                    returned
                        .WherePasses(outlineFilter)
                        .WhereElementIsNotElementType()
                    ;
                }
                else
                {
                    return null;
                }

                return returned;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Outline GetOutline( XYZ point0, XYZ point1, double distanceUp)  ", e);
            }

            return null;
        }


        /// <summary>
        /// Works like GetFilteredElementCollectorByOutlinePoints but adds no height: the arranged
        /// corners are used as they are, and the retry swaps the raw inputs without any Z offset.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByOutlinePointsVertical(Document document, XYZ point0, XYZ point1)
        {
            try
            {
                FilteredElementCollector returned = null;
                XYZ p0 = null;
                XYZ p1 = null;
                FilteredElementCollectorUtilities.ArrangePoints4Outline(document.Application, point0, point1, ref p0, ref p1);

                var pt0 = p0;
                var pt1 = p1;

                Outline outline = new Outline(pt0, pt1);
                BoundingBoxIntersectsFilter outlineFilter = null;
                try
                {
                    outlineFilter = new BoundingBoxIntersectsFilter(outline);
                }
                catch (Exception e)
                {
                    DebugUtilities.WriteLine("  GetFilteredElementCollectorByOutlinePoints - change points  ", e);
                    returned = null;
                    try
                    {

                        pt0 = point1;
                        pt1 = point0;

                        outline = new Outline(pt0, pt1);
                        outlineFilter = new BoundingBoxIntersectsFilter(outline);
                    }
                    catch
                    {
                        returned = null;
                    }
                }

                if (outlineFilter != null)
                {
                    returned = new FilteredElementCollector(document);
                    returned
                        .WherePasses(outlineFilter)
                        .WhereElementIsNotElementType()
                    ;
                }
                else
                {
                    return null;
                }

                return returned;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" Outline GetOutline( XYZ point0, XYZ point1, double distanceUp)  ", e);
            }

            return null;
        }


        /// <summary>
        /// Returns the non-type elements whose bounding boxes intersect this element's own box;
        /// when excludeMainElement is true, the element itself is dropped by comparing UniqueId. If
        /// the element has no bounding box, the helper returns null, the foreach throws, and the
        /// method logs the error and returns null.
        /// </summary>
        public static List<Element> GetElementsByBoundingBoxXYZ(Element element, bool excludeMainElement)
        {
            try
            {
                string id = element.UniqueId;
                FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(element, justNotElementTypes: true);

                List<Element> elements = new List<Element>();
                foreach (Element elementX in collector)
                {
                    // Keeps every element when excludeMainElement is false; otherwise it skips
                    // only the one whose UniqueId equals the source element's.
                    if (!excludeMainElement || elementX.UniqueId != id)
                    {
                        elements.Add(elementX);
                    }
                }

                return elements;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsByBoundingBoxXYZ(Element element, bool excludeMainElement)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Passing null to get_BoundingBox asks for the model bounding box rather than a
        /// view-specific one. Element types are kept unless justNotElementTypes is true.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(Element element, bool justNotElementTypes = false)
        {
            try
            {
                Outline outline = FilteredElementCollectorUtilities.GetOutline(element.get_BoundingBox(null));
                if (outline == null)
                {
                    return null;
                }

                BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);

                FilteredElementCollector collector
                    = new FilteredElementCollector(element.Document)
                    .WherePasses(filter);
                

                if (justNotElementTypes)
                {
                    // The reassignment is not required, because the call changes the collector in
                    // place, but it keeps the chained result.
                    collector = collector.WhereElementIsNotElementType();
                }

                return collector;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetFilteredElementCollectorByBoundingBoxXYZ(Element element)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Builds an axis-aligned cube with half-side distance around the point. For example, point
        /// (5,5,5) with distance 2 gives corners (3,3,3) and (7,7,7). This query does not exclude
        /// element types.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByPointCubic(Document document, XYZ point, double distance = 2.0)
        {
            try
            {
                XYZ pt0 = new XYZ(point.X - distance, point.Y - distance, point.Z - distance);
                XYZ pt1 = new XYZ(point.X + distance, point.Y + distance, point.Z + distance);
                Outline outline = new Outline(pt0, pt1);
                BoundingBoxIntersectsFilter outlineFilter = new BoundingBoxIntersectsFilter(outline);
                
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector
                    .WherePasses(outlineFilter)
                ;

                return collector;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetFilteredElementCollectorByPointCubic(Document document, XYZ point, double distance = 2.0)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Queries a zero-width vertical segment running from the point through distanceUp. For
        /// example, point (1,2,3) with distanceUp 2 gives the outline (1,2,3)–(1,2,5). Element
        /// types are not excluded.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByPoint(Document document, XYZ point, double distanceUp = 2.0)
        {
            try
            {
                Outline outline = GetOutline(point, distanceUp);
                if (outline == null)
                {
                    return null;
                }

                return GetFilteredElementCollectorByOutline(document, outline);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetFilteredElementCollectorByBoundingBoxXYZ(Element element)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Has no try block, so exceptions from building the filter or collector reach the caller.
        /// A null outline returns null instead of a collector.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByOutline(Document document, Outline bBoxOutline)
        {
            if (bBoxOutline != null)
            {
                BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(bBoxOutline);
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WherePasses(filter);
                return collector;
            }

            return null;
        }

        /// <summary>
        /// Element types are included unless the given filter itself removes them.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByElementFilter(Document document, ElementFilter filter)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WherePasses(filter);

                return collector;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetFilteredElementCollectorByElementFilter(Document document, ElementFilter filter)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Builds a vertical segment from point to point plus distanceUp along Z. The swap keeps
        /// the lower point as the first corner, so point (1,2,3) with distanceUp -2 gives
        /// (1,2,1)–(1,2,3).
        /// </summary>
        public static Outline GetOutline(XYZ point, double distanceUp)
        {
            try
            {
                XYZ p0 = point;
                XYZ p1 = point + (distanceUp * XYZ.BasisZ);
                if (p0.Z > p1.Z)
                {
                    XYZ p = p0;
                    p0 = p1;
                    p1 = p;
                }

                return new Outline(p0, p1);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("  GetOutline(XYZ point, double distanceUp)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Chooses two corner points from two input points and returns them only through p0 and p1;
        /// the incoming values of those references are ignored. The app parameter is used only to
        /// reach the creation factory for lines.
        /// </summary>
        public static void ArrangePoints4Outline(Autodesk.Revit.ApplicationServices.Application app, XYZ point0, XYZ point1, ref XYZ p0, ref XYZ p1)
        {
            // If the inputs share X and Y within 0.001, they lie on one vertical line. Both
            // outputs then take point0's X and Y and are ordered by Z. For example, (1,1,5) and
            // (1.0005,1,2) give p0 = (1,1,2) and p1 = (1,1,5).
            if (Math.Abs(point0.X - point1.X) < 0.001
                && Math.Abs(point0.Y - point1.Y) < 0.001
                )
            {
                p0 = new XYZ(point0.X, point0.Y, point0.Z);
                p1 = new XYZ(point0.X, point0.Y, point1.Z);
                if (point0.Z > point1.Z)
                {
                    p0 = new XYZ(point0.X, point0.Y, point1.Z);
                    p1 = new XYZ(point0.X, point0.Y, point0.Z);
                }
                return;
            }


            // Pairs each input's X and Y with both input heights, giving four base points: two at
            // point0's XY and two at point1's XY, one at each Z.
            XYZ p00 = new XYZ(point0.X, point0.Y, point0.Z);
            XYZ p01 = new XYZ(point0.X, point0.Y, point1.Z);
            XYZ p10 = new XYZ(point1.X, point1.Y, point1.Z);
            XYZ p11 = new XYZ(point1.X, point1.Y, point0.Z);


            Autodesk.Revit.Creation.Application create = app.Create;

            // Each base point gets an unbound line along the X axis; each input point is then
            // passed with each line to Common.MyGeometry.GetPointProjected, giving eight
            // candidates.
            Autodesk.Revit.DB.Line x0 = create.NewLineUnbound(p00, XYZ.BasisX);
            Autodesk.Revit.DB.Line x1 = create.NewLineUnbound(p01, XYZ.BasisX);
            Autodesk.Revit.DB.Line x2 = create.NewLineUnbound(p10, XYZ.BasisX);
            Autodesk.Revit.DB.Line x3 = create.NewLineUnbound(p11, XYZ.BasisX);


            List<XYZ> list = new List<XYZ>();

            list.Add(Common.MyGeometry.GetPointProjected(x0, point0));
            list.Add(Common.MyGeometry.GetPointProjected(x1, point0));
            list.Add(Common.MyGeometry.GetPointProjected(x2, point0));
            list.Add(Common.MyGeometry.GetPointProjected(x3, point0));

            list.Add(Common.MyGeometry.GetPointProjected(x0, point1));
            list.Add(Common.MyGeometry.GetPointProjected(x1, point1));
            list.Add(Common.MyGeometry.GetPointProjected(x2, point1));
            list.Add(Common.MyGeometry.GetPointProjected(x3, point1));


            // p0 is the smallest candidate when comparing X, then Y, then Z. Values are rounded to
            // 5 decimals, so floating-point noise below that size cannot decide the order.
            p0 = list
                .OrderBy(item => Math.Round(item.X, 5))
                .ThenBy(item => Math.Round(item.Y, 5))
                .ThenBy(item => Math.Round(item.Z, 5))
                .First()
            ;

            XYZ pFirst = p0;
            // p1 is the candidate farthest from p0. OrderByDescending is stable, so on equal
            // distances the earlier candidate in list order wins. The query runs only when First
            // is called.
            var p1s = list
                .Select(item => new { item, dist = pFirst.DistanceTo(item) })
                .OrderByDescending(a => a.dist)
                .Select(a => a.item)
                ;

            p1 = p1s.First();

        }
        /// <summary>
        /// Finds a FamilySymbol whose Name equals symbolName exactly, with a case-sensitive match.
        /// With no familyName, it returns the first match in collector order. Otherwise it returns
        /// the first match whose Family.Name equals familyName. It returns null for an empty name,
        /// a null document, no match or any exception.
        /// </summary>
        public static FamilySymbol GetFamilySymbolByName(Document document, string symbolName, string familyName = "")
        {
            if (!string.IsNullOrEmpty(symbolName) && document != null)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    collector = collector.OfClass(typeof(FamilySymbol));

                    IEnumerable<Element> firstType
                        = collector.Where(element => element.Name == symbolName).Distinct();
                    // Count() and the later First or foreach each run the Where over the collector
                    // again.
                    if(firstType != null && firstType.Count() > 0)
                    {
                        if (string.IsNullOrEmpty(familyName))
                        {
                            return firstType.First() as FamilySymbol;
                        }
                        else
                        {
                            // Matches that are not FamilySymbol instances, or that have no Family,
                            // are skipped rather than causing a failure.
                            foreach(object item in firstType)
                            {
                                if(item !=null)
                                {
                                    FamilySymbol fs = item as FamilySymbol;
                                    if(fs != null && fs.Family != null && fs.Family.Name.Equals(familyName))
                                    {
                                        return fs;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }

            return null;
        }


        /// <summary>
        /// Returns non-type elements whose bounding box contains the point, as decided by
        /// BoundingBoxContainsPointFilter with its default tolerance.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByPointContains(Document document, XYZ point)
        {
            try
            {
                BoundingBoxContainsPointFilter containsPointFilter = new BoundingBoxContainsPointFilter(point);

                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WherePasses(containsPointFilter).WhereElementIsNotElementType();

                return collector;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetFilteredElementCollectorByPointContains(Document document, XYZ point)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Same as the overload above, but the tolerance is passed to
        /// BoundingBoxContainsPointFilter.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByPointContains(Document document, XYZ point, double tolerance)
        {
            try
            {
                BoundingBoxContainsPointFilter containsPointFilter = new BoundingBoxContainsPointFilter(point, tolerance);

                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WherePasses(containsPointFilter).WhereElementIsNotElementType();

                return collector;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetFilteredElementCollectorByPointContains(Document document, XYZ point)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Copies the point-containment query into a list. If the helper returns null, the foreach
        /// throws, and the method logs the error and returns null.
        /// </summary>
        public static List<Element> GetElementsByPointContains(Document document, XYZ point)
        {
            try
            {
                FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPointContains(document, point);

                List<Element> elements = new List<Element>();
                foreach (Element elementX in collector)
                {
                    elements.Add(elementX);
                }

                return elements;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsByPointContains(Document document, XYZ point)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Unlike most methods here, this has no try block, so a failure while building the filter
        /// reaches the caller. A failed outline returns null. No height is added to the arranged
        /// corners.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(Document document, XYZ p0, XYZ p1, bool justNotElementTypes = false)
        {
            Outline outline = GetOutline(document, p0, p1);
            if (outline == null)
            {
                return null;
            }

            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);

            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(filter);

            if (justNotElementTypes)
            {
                collector.WhereElementIsNotElementType();
            }

            return collector;
        }
        
        /// <summary>
        /// Returns the outline through the corners chosen by ArrangePoints4Outline, or null after
        /// logging any exception.
        /// </summary>
        public static Outline GetOutline(Document document, XYZ point0, XYZ point1)
        {
            try
            {
                XYZ p0 = null;
                XYZ p1 = null;
                ArrangePoints4Outline(document.Application, point0, point1, ref p0, ref p1);

                var pt0 = p0;
                var pt1 = p1;

                return new Outline(pt0, pt1);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetOutline(Document document, XYZ point0, XYZ point1)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Combines one category filter per id with a logical OR, so an element passes if it
        /// belongs to any listed category.
        /// </summary>
        public static ElementFilter GetCategoriesFilter(ICollection<int> categoryIds)
        {
            List<ElementFilter> filters = FilteredElementCollectorUtilities.GetCategoriesFilters(categoryIds);
            return new LogicalOrFilter(filters);
        }

        public static List<ElementFilter> GetCategoriesFilters(ICollection<int> categoryIds)
        {
            List<ElementFilter> filters = new List<ElementFilter>();
            foreach (int categoryId in categoryIds)
            {
                // Each int is cast straight to BuiltInCategory, so callers must pass built-in
                // category values.
                filters.Add(new ElementCategoryFilter((BuiltInCategory)categoryId));
            }

            return filters;
        }
        /// <summary>
        /// Joins the category names in input order with ", ". For example, names Walls and Doors
        /// give "Walls, Doors", and an empty list gives an empty string. There is no try block, so
        /// a failed category lookup reaches the caller.
        /// </summary>
        public static string GetStringCategories(ExternalCommandData commandData, List<int> categoryIdFilter)
        {
            string tempFilter = string.Empty;

            Categories categories = commandData.Application.ActiveUIDocument.Document.Settings.Categories;

            Category category = null;

            bool isFirst = true;
            foreach (int id in categoryIdFilter)
            {
                category = categories[(BuiltInCategory)id];
                if (isFirst)
                {
                    tempFilter += category.Name;
                    isFirst = false;
                }
                else
                {
                    tempFilter += ", " + category.Name;
                }
            }

            return tempFilter;
        }


        /// <summary>
        /// Returns the first non-type element of the category in collector order, or null when
        /// there is none or an error occurs.
        /// </summary>
        public static Element GetElementSingleOfCategory(Document document, Category category)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfCategoryId(category.Id).WhereElementIsNotElementType();

                return collector.FirstOrDefault();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Returns every non-type element of the category. An empty category gives an empty list,
        /// while an error gives null.
        /// </summary>
        public static List<Element> GetElementsOfCategory(Document document, Category category)
        {
            try
            {
                List<Element> result = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfCategoryId(category.Id).WhereElementIsNotElementType();

                result = collector.ToList();

                return result;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Same as the Category overload, but filters by the BuiltInCategory value.
        /// </summary>
        public static Element GetElementSingleOfCategory(Document document, BuiltInCategory category)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfCategory(category).WhereElementIsNotElementType();

                return collector.FirstOrDefault();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Same as the Category overload, but filters by the BuiltInCategory value. An empty
        /// category gives an empty list, while an error gives null.
        /// </summary>
        public static List<Element> GetElementsOfCategory(Document document, BuiltInCategory category)
        {
            try
            {
                List<Element> result = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfCategory(category).WhereElementIsNotElementType();

                result = collector.ToList();

                return result;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Returns true as soon as one non-type element of the category exists. Both "none found"
        /// and an error give false, so callers cannot tell them apart.
        /// </summary>
        public static bool CheckElementsOfCategory(Document document, BuiltInCategory category)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfCategory(category).WhereElementIsNotElementType();

                object eleInCollectorTypes = collector.FirstOrDefault();

                if(eleInCollectorTypes != null)
                {
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", e);
            }

            return false;
        }

        /// <summary>
        /// Array overload of GetCategoriesFilters: it builds one category filter per value with no
        /// cast.
        /// </summary>
        public static List<ElementFilter> GetCategoriesFilters(BuiltInCategory[] categoryIds)
        {
            List<ElementFilter> filters = new List<ElementFilter>();
            foreach (BuiltInCategory categoryId in categoryIds)
            {
                filters.Add(new ElementCategoryFilter(categoryId));
            }

            return filters;
        }
        /// <summary>
        /// After the OwnedByView query, each element is checked again: it must be view-specific and
        /// its owner view id must equal this view's id. The integer id is read once before the
        /// loop.
        /// </summary>
        public static List<Element> GetElementsOfViewViewSpecific(View view)
        {
            try
            {
                int intId = view.Id.IntegerValue;
                FilteredElementCollector collector = new FilteredElementCollector(view.Document);
                collector.OwnedByView(view.Id).WhereElementIsNotElementType();

                List<Element> elements = new List<Element>();
                foreach (Element elementX in collector)
                {
                    if(elementX != null && elementX.ViewSpecific && elementX.OwnerViewId != null && elementX.OwnerViewId.IntegerValue == intId)
                    {
                        elements.Add(elementX);
                    }
                }


                return elements;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", e);
            }

            return null;
        }
        
        /// <summary>
        /// A collector built with a view id covers the elements visible in that view. ToElements
        /// returns an IList, and the "as" cast yields null if that list is not a
        /// List&lt;Element&gt;.
        /// </summary>
        public static List<Element> GetElementsOfView(View view)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(view.Document, view.Id);

                return collector.WhereElementIsNotElementType().ToElements() as List<Element>;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Returns the non-type instances of the given class. An error, such as a type OfClass
        /// rejects, is logged and gives null.
        /// </summary>
        public static List<Element> GetElementsOfClass(Document document, Type type)
        {
            try
            {
                List<Element> result = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector
                    .OfClass(type)
                    .WhereElementIsNotElementType()
                ;

                result = collector.ToList();
                return result;

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", e);
            }

            return null;

        }
        /// <summary>
        /// Same query as GetElementsOfClass(Document, Type), but returns the collector uniterated
        /// so the caller can add filters.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByClass(Document document, Type type)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector
                    .OfClass(type)
                    .WhereElementIsNotElementType()
                ;

                return collector;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementsOfCategory(Document document, Category category)  ", e);
            }

            return null;
        }


        /// <summary>
        /// Mirror of GetElementsOfClass, but keeps only element types, such as family symbols,
        /// instead of instances.
        /// </summary>
        public static List<Element> GetElementTypesOfClass(Document document, Type type)
        {
            try
            {
                List<Element> result = new List<Element>();
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector
                    .OfClass(type)
                    .WhereElementIsElementType()
                ;

                result = collector.ToList();

                return result;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementTypesOfClass(Document document, Category category)  ", e);
            }

            return null;
        }


        /// <summary>
        /// Elements of the given class, element types excluded
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="document"></param>
        /// <returns></returns>
        public static List<T> GetElementsOfClass<T>(Document document)
        {
            // If any collected element cannot be cast to T, Cast throws, and the method logs the
            // error and returns null.
            try
            {
                Type type = typeof(T);
                List<T> returned = new List<T>();
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.OfClass(type).WhereElementIsNotElementType();

                returned = collector.Cast<T>().ToList();

                return returned;

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetElementTypesOfClass(Document document, Category category)  ", e);
            }

            return null;
        }


        //http://thebuildingcoder.typepad.com/blog/2010/09/get-the-room-containing-a-point.html#11
        public static SpatialElement GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst)
        {
            // Looks for the room or space at a point. It starts with spatial elements whose
            // bounding box contains the point, then keeps those with a non-zero area that an
            // unbound vertical line through the point meets, according to
            // FindIntersectionsMethod4SpatialElement. A single survivor is returned directly.
            // Otherwise roomFirst decides the order: it wants exactly one Room, or else exactly
            // one Space and then exactly one Room. No match or several matches give null.
            try
            {
                FilteredElementCollector collector = GetFilteredElementCollectorByPointContains(document, point);
                // OfClass narrows the returned collector in place. If the helper returned null,
                // this call throws, and the catch returns null.
                collector.OfClass(typeof(SpatialElement));

                Line ray = document.Application.Create.NewLineUnbound(point, XYZ.BasisZ);

                List<SpatialElement> roomsRet = new List<SpatialElement>();
                foreach (Element elementX in collector)
                {
                    SpatialElement room = elementX as SpatialElement;

                    if (room != null)
                    {
                        // Elements with an area below 0.00001 are skipped before the costlier
                        // intersection test.
                        if(room.Area >= 0.00001)
                        {
                            List<Face> lstFaces = null;
                            List<XYZ> lstPts = Common.MyGeometry.FindIntersectionsMethod4SpatialElement(ray, room, ref lstFaces);
                            if (lstPts != null && lstPts.Count > 0)
                            {
                                roomsRet.Add(room);
                            }
                        }
                        
                    }
                }

                // With zero or several survivors, the type-based choice below decides. Zero
                // survivors always end in null.
                if(roomsRet.Count == 1)
                {
                    return roomsRet[0];
                }
                // With roomFirst, spaces are never returned unless one is the only survivor.
                if (roomFirst)
                {
                    var roomsRetCount = roomsRet.Select(item => new { item, room = item as Room })
                       .Where(a => a.room != null).Select(item => item.item);

                    if (roomsRetCount.Count() == 1)
                    {
                        return roomsRetCount.First();
                    }
                }
                else
                {
                    // Without roomFirst, a single Space wins over any number of rooms. Rooms are
                    // considered only when the count of spaces is not exactly one.
                    var roomsRetCount = roomsRet.Select(item => new { item, room = item as Autodesk.Revit.DB.Mechanical.Space })
                       .Where(a => a.room != null).Select(item => item.item);

                    if (roomsRetCount.Count() == 1)
                    {
                        return roomsRetCount.First();
                    }

                    var roomsRetCount2 = roomsRet.Select(item => new { item, room = item as Room })
                        .Where(a => a.room != null).Select(item => item.item);

                    if (roomsRetCount2.Count() == 1)
                    {
                        return roomsRetCount2.First();
                    }


                }

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst)  ", e);
            }

            return null;
        }
        
        /// <summary>
        /// Returns families whose name starts with the given text, using a case-sensitive
        /// StartsWith. No match, an empty prefix, a null document or an exception gives null rather
        /// than an empty list.
        /// </summary>
        public static List<Family> GetFamiliesByNameStart(Document document, string familyNameStart)
        {
            if (!string.IsNullOrEmpty(familyNameStart) && document != null)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(document);
                    collector = collector.OfClass(typeof(Family));

                    IEnumerable<Element> foundType
                        = collector.Where(element => element.Name.StartsWith(familyNameStart));
                    if (foundType != null && foundType.Count() > 0)
                    {
                        List<Family> returned = new List<Family>();

                        foreach(Element item in foundType)
                        {
                            Family x = item as Family;
                            if(x != null)
                            {
                                returned.Add(x);
                            }
                        }
                        return returned;
                    }
                }
                catch
                {
                    return null;
                }
            }

            return null;
        }

    }
}
