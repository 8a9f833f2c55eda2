/*
 * Finds the Revit family instances and other elements that lie in rooms and spaces, tests whether
 * a point falls inside one, and reads their boundaries. The collecting methods all work the same
 * way. FilteredElementCollectorUtilities supplies a candidate collector for each spatial element,
 * which is narrowed by a category filter. Each candidate is then kept only if
 * ElementInfoCS.GetSpatialElement resolves it to that same spatial element, compared by UniqueId.
 * The point test sends a Space or Room to its own API check and can retry with small offsets. All
 * members are static and share no state, so no call order is needed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities
{
    /// <summary>
    /// Holds only static methods and no fields, so callers need no instance and nothing carries
    /// over between calls.
    /// </summary>
    public class SpatialElementUtilities
    {
        /// <summary>
        /// Get all family instances inside the room
        /// </summary>

        public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(List<SpatialElement> foundSpatialElements, ICollection<int> categoryIds)
        {
            // Create a filter for the category id parameter defined above 
            ElementFilter categoriesFilter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);

            // Results from every spatial element are appended to this one list, so a spatial
            // element passed twice contributes its instances twice.
            List<FamilyInstance> resultElements = new List<FamilyInstance>();

            foreach (SpatialElement spatialElement in foundSpatialElements) //For each spatial Element
            {
                // Membership is decided by comparing UniqueId strings, not object references,
                // because GetSpatialElement may return a different object for the same room or
                // space.
                string spatialElementUniqueId = spatialElement.UniqueId; // Get unique elementId

                // The collector is only a candidate set; whether a candidate really belongs here
                // is decided per instance below.
                FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);

                // A missing collector skips only this spatial element; the remaining ones are
                // still searched.
                if (collector == null)
                {
                    continue;
                }

                // Apply the filter to the elements in the active document
                // Use shortcut WhereElementIsNotElementType() to find all family instances quickly
                ElementFilter filter = categoriesFilter;

                // FilteredElementCollector narrows itself in place and returns the same object, so
                // the returned value can be ignored and the loop below sees the filtered set.
                collector.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(filter);


                // Use enumerator to get all contained elements

                foreach (Element element in collector)
                {
                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (familyInstance != null) //Cast to familyInstance
                    {
                        // Resolves the room or space the instance itself belongs to, independent
                        // of the candidate search.
                        SpatialElement elementLevel = ElementInfoCS.GetSpatialElement(familyInstance, false);

                        if ((elementLevel) != null)
                        {
                            // Drops candidates that belong to a neighbouring room or space, for
                            // example an instance in the next room that was still returned as a
                            // candidate.
                            if (elementLevel.UniqueId == spatialElementUniqueId)
                            {
                                resultElements.Add(familyInstance);
                            }
                        }
                    }

                }

            }

            // Empty input or no matches gives an empty list, never null.
            return resultElements;
        }
        /// <summary>
        ///  Get All Family Instances In Spatial Elements
        /// </summary>
        public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(InsertedElementData elementData, bool familyFilter, bool typeFilter)
        {
            // One list collects the matches for all items, in item order.
            List<FamilyInstance> resultElements = new List<FamilyInstance>();


            // Each item pairs an inserted element with a related element, so the category filter
            // is rebuilt for every item.
            foreach (InsertedElementDataItem item in elementData.Items) //For each item
            {

                List<Int32> categoryIds = new List<Int32>();
                // Only the inserted element's own category is searched; for example, inserting a
                // lighting fixture searches only that category.
                categoryIds.Add(item.InsertedElement.Category.Id.IntegerValue);

                //Create a filter for the category id parameter defined above 
                ElementFilter categoriesFilter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);

                // Items whose related element is not a SpatialElement add nothing.
                SpatialElement spatialElement = item.RelatedElement as SpatialElement;

                // The inserted instance is the reference for the family and type comparisons
                // below; with neither filter set it is not read.
                FamilyInstance inserteedfamilyInstance = item.InsertedElement as FamilyInstance;

                if (spatialElement != null)
                {
                    String spatialElementUniqueId = spatialElement.UniqueId; // Get unique elementId

                    FilteredElementCollector collector = FilteredElementCollectorUtilities.
                        GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);

                    if (collector != null)
                    {
                        // Apply the filter to the elements in the active document
                        // Use shortcut WhereElementIsNotElementType() to find all family instances quickly
                        ElementFilter filter = categoriesFilter;

                        // The collector is narrowed in place here too.
                        collector.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(filter);


                        // Use enumerator to get all contained elements

                        foreach (Element element in collector)
                        {
                            FamilyInstance familyInstance = element as FamilyInstance;
                            if (familyInstance != null) //Cast to familyInstance
                            {
                                SpatialElement elementSpace = ElementInfoCS.GetSpatialElement(familyInstance, false);

                                if ((elementSpace) != null)
                                {
                                    // Only instances resolved to this item's spatial element get
                                    // through to the filter checks.
                                    if (elementSpace.UniqueId == spatialElementUniqueId)
                                    {
                                        
                                        // The family check takes precedence over the type check:
                                        // with both familyFilter and typeFilter set, an instance
                                        // of the same family is added once, and with only
                                        // one set, instances failing it are never added.
                                        if(!familyFilter && !typeFilter)
                                        { // if no filter
                                            resultElements.Add(familyInstance);
                                        }
                                    
                                        // Compares families, so any type of the inserted family
                                        // matches: if the inserted instance is type A of family F,
                                        // a candidate of type B of F is kept.
                                        if(familyFilter)
                                        { // if family filter
                                            if( familyInstance.Symbol.Family.UniqueId == inserteedfamilyInstance.Symbol.Family.UniqueId)
                                            {
                                                resultElements.Add(familyInstance);
                                            }
                                        }

                                        else if (typeFilter)
                                        { // if type filter
                                            // Compares the type (symbol) itself, so in the example
                                            // above type B of family F would be rejected and only
                                            // type A kept.
                                            if (familyInstance.Symbol.UniqueId == inserteedfamilyInstance.Symbol.UniqueId)
                                            {
                                                resultElements.Add(familyInstance);
                                            }
                                        }

                                    }
                                }
                            }

                        }

                    }
                }
            }



            // Empty when no item has a spatial element or nothing matches.
            return resultElements;
        }
        /// <summary>
        /// Safely get elements inside the spatial element
        /// </summary>
        public static List<Element> GetAllElementsInSpatialElements(SpatialElement spatialElement, ICollection<int> categoryIds, bool searchOnlyForInstance = false)
        {
            // Create a filter for the category id parameter defined above 
            ElementFilter categoriesFilter = FilteredElementCollectorUtilities.GetCategoriesFilter(categoryIds);

            // Returned empty rather than null when nothing is found.
            List<Element> resultElements = new List<Element>();

            // Read before collecting; it is compared only in the instance-only mode.
            String spatialElementUniqueId = spatialElement.UniqueId; // Get unique elementId

            // As in the other overloads, a spatial element without a usable bounding box yields
            // no collector and an empty result.
            FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement, false);

            if (collector == null)
            {
                // An empty list, not null, when no candidate collector is available.
                return resultElements;
            }

            // Apply the filter to the elements in the active document
            // Use shortcut WhereElementIsNotElementType() to find all family instances quickly
            if (searchOnlyForInstance)
            {
                // Instance-only mode restricts candidates to family instances in the given
                // categories.
                collector.OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType().WherePasses(categoriesFilter);
            }
            else
            {
                // Otherwise any non-type element in the given categories is a candidate, not only
                // family instances.
                collector.WhereElementIsNotElementType().WherePasses(categoriesFilter);
            }

            // Use enumerator to get all contained elements
            foreach (Element element in collector)
            {
                if (element != null)
                { // if not null
                    // Keeps the membership check below limited to family instances.
                    if (searchOnlyForInstance && element as FamilyInstance == null)
                    { // if only family instance
                        continue;
                    }

                    if (searchOnlyForInstance)
                    { // if only family instance
                        try
                        {
                            // Instance-only mode confirms membership as the other methods do; an
                            // exception while resolving drops just this element and the loop goes
                            // on.
                            SpatialElement elementLevel = ElementInfoCS.GetSpatialElement(element, false);
                            if ((elementLevel) != null && elementLevel.Id != null && elementLevel.UniqueId != null &&
                                !String.IsNullOrEmpty(elementLevel.UniqueId) && elementLevel.UniqueId.Equals(spatialElementUniqueId))
                            {
                                resultElements.Add(element);
                            }
                        }
                        catch
                        {

                        }
                        // Ends the instance branch so instance-only elements never reach the
                        // category-only check below.
                        continue;
                    }

                    // not instance

                    try
                    {
                        // In the default mode no membership check is made: every candidate with a
                        // category is added as it comes from the collector.
                        if (element != null && element.Category != null && element.Category.Id != null)
                        {
                            resultElements.Add(element);
                        }
                    }
                    catch
                    {

                    }

                }
            }

            // Holds instances confirmed in the spatial element, or all categorized candidates,
            // depending on searchOnlyForInstance.
            return resultElements;
        }

        /// <summary>
        /// Passes the call to the Room or Space helper; any other spatial element type, or an
        /// exception, gives null.
        /// </summary>
        public static List<Curve> GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)
        {
            try
            {
                // Room and Space are separate subclasses, so at most one branch runs.
                if (spatialElement as Room != null)
                {
                    return RoomUtilities.GetBoundaryCurveList(spatialElement as Room, options);
                }

                if (spatialElement as Space != null)
                {
                    return SpaceUtilities.GetBoundaryCurveList(spatialElement as Space, options);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; the caller gets null.
                DebugUtilities.WriteLine(" GetBoundaryCurveList(SpatialElement spatialElement, SpatialElementBoundaryOptions options)  ", ex);
            }


            return null;
        }

        /// <summary>
        /// Returns false for null input and for spatial elements that are neither a Space nor a
        /// Room.
        /// </summary>
        public static Boolean IsPointInSpatialElement(SpatialElement spatialElement,XYZ point, Boolean useTolerance = false)
        {
            if(spatialElement!=null)
            {
                if(spatialElement as Space != null)
                {
                    Space space = spatialElement as Space;

                    if (useTolerance == false)
                    {
                        // Without tolerance the answer is exactly the API's own inside test.
                        return space.IsPointInSpace(point);
                    }
                    else
                    {
                        if (space.IsPointInSpace(point))
                        {
                            return true;
                        }

                        // The exact test runs first; only when it fails are offset points probed,
                        // 0.005 model units away (Revit uses feet, so about 1.5 mm).
                        return IsPointInSpaceWithTolerance(space, point, 0.005);
                    }
                }
                else
                {
                    if (spatialElement as Room != null)
                    {
                        Room space = spatialElement as Room;

                        if (useTolerance == false)
                        {
                            return space.IsPointInRoom(point);
                        }
                        else
                        {
                            if (space.IsPointInRoom(point))
                            {
                                return true;
                            }

                            // Same two-step check for a room, with the same 0.005 offset.
                            return IsPointInRoomWithTolerance(space, point, 0.005);
                        }
                    }
                   
                }
            }

            return false;
        }
        /// <summary>
        /// Using tolerance
        /// </summary>
        private static Boolean IsPointInSpaceWithTolerance(Space space, XYZ point, double tolerance = 0.001)
        {
            // Probes up to 14 points around the given one and returns true at the first one
            // inside: ±Z, ±Y, ±X, then four diagonal directions, each both ways.
            Boolean result = false;


            // Up

            result = space.IsPointInSpace(point + XYZ.BasisZ * tolerance);

            // Each check stops early, so later probes run only when every earlier one failed.
            if (result)
            {
                return result;
            }
            //Down
            result = space.IsPointInSpace(point + XYZ.BasisZ.Negate() * tolerance);

            if (result)
            {
                return result;
            }

            //Check Y axis
            result = space.IsPointInSpace(point + XYZ.BasisY * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = space.IsPointInSpace(point + XYZ.BasisY.Negate() * tolerance);

            if (result)
            {
                return result;
            }

            //Check X axis

            result = space.IsPointInSpace(point + XYZ.BasisX * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = space.IsPointInSpace(point + XYZ.BasisX.Negate() * tolerance);

            if (result)
            {
                return result;
            }

            //General Cross

            result = space.IsPointInSpace(point + new XYZ(1, 1, 0) * tolerance);

            // The diagonals are not normalized, so with tolerance 0.005 the (1,1,0) probe moves
            // 0.005 × √2 ≈ 0.0071.
            if (result)
            {
                return result;
            }
            //Down
            result = space.IsPointInSpace(point + new XYZ(1, 1, 0).Negate() * tolerance);

            if (result)
            {
                return result;
            }

            // The second plan diagonal, together with the first, covers all four horizontal corner
            // directions.
            result = space.IsPointInSpace(point + new XYZ(-1, 1, 0) * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = space.IsPointInSpace(point + new XYZ(-1, 1, 0).Negate() * tolerance);

            if (result)
            {
                return result;
            }

            // The 3D diagonals move furthest: 0.005 × √3 ≈ 0.0087 for (-1,-1,-1) and its negation.
            result = space.IsPointInSpace(point + new XYZ(-1, -1, -1) * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = space.IsPointInSpace(point + new XYZ(-1, -1, -1).Negate() * tolerance);

            if (result)
            {
                return result;
            }

            result = space.IsPointInSpace(point + new XYZ(-1, -1, 1) * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = space.IsPointInSpace(point + new XYZ(-1, -1, 1).Negate() * tolerance);

            if (result)
            {
                return result;
            }

            // False only when all 14 probes miss; the default tolerance 0.001 applies only when a
            // caller omits it, and IsPointInSpatialElement passes 0.005.
            return result;
        }

        /// <summary>
        /// Using tolerance
        /// </summary>
        private static Boolean IsPointInRoomWithTolerance(Room room, XYZ point, double tolerance = 0.001)
        {
            // Runs the same 14-probe sequence as the space version, using the room's own inside
            // test.
            Boolean result = false;


            // Up

            result = room.IsPointInRoom(point + XYZ.BasisZ * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = room.IsPointInRoom(point + XYZ.BasisZ.Negate() * tolerance);

            if (result)
            {
                return result;
            }

            //Check Y axis
            result = room.IsPointInRoom(point + XYZ.BasisY * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = room.IsPointInRoom(point + XYZ.BasisY.Negate() * tolerance);

            if (result)
            {
                return result;
            }

            //Check X axis

            result = room.IsPointInRoom(point + XYZ.BasisX * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = room.IsPointInRoom(point + XYZ.BasisX.Negate() * tolerance);

            if (result)
            {
                return result;
            }

            //General Cross

            result = room.IsPointInRoom(point + new XYZ(1, 1, 0) * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = room.IsPointInRoom(point + new XYZ(1, 1, 0).Negate() * tolerance);

            if (result)
            {
                return result;
            }

            result = room.IsPointInRoom(point + new XYZ(-1, 1, 0) * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = room.IsPointInRoom(point + new XYZ(-1, 1, 0).Negate() * tolerance);

            if (result)
            {
                return result;
            }

            result = room.IsPointInRoom(point + new XYZ(-1, -1, -1) * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = room.IsPointInRoom(point + new XYZ(-1, -1, -1).Negate() * tolerance);

            if (result)
            {
                return result;
            }

            result = room.IsPointInRoom(point + new XYZ(-1, -1, 1) * tolerance);

            if (result)
            {
                return result;
            }
            //Down
            result = room.IsPointInRoom(point + new XYZ(-1, -1, 1).Negate() * tolerance);

            if (result)
            {
                return result;
            }

            // False only after every offset point falls outside the room.
            return result;
        }

        /// <summary>
        /// Check if room has bounds
        /// </summary>
        public static Boolean SpatialElementHasBounds(SpatialElement spatialElement)
        {
            // Null input is treated as having no bounds.
            if(spatialElement != null)
            {
                List<XYZ> resultPoints = new List<XYZ>();

                // Default boundary options are used; the element's bounds count only if some
                // boundary loop is reported under them.
                SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();

                IList<IList<Autodesk.Revit.DB.BoundarySegment>> boundSegments = spatialElement.GetBoundarySegments(options);

                // A null or empty list of loops counts as unbounded; one loop with any number of
                // segments is enough for true.
                if (boundSegments != null && boundSegments.Count>0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
