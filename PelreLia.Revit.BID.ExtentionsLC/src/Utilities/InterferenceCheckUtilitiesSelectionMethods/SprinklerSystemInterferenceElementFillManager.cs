/*
 * Selects the sprinklers and sprinkler-system piping inside each space for an interference check,
 * and records which space each chosen element came from. A first pass collects, per space key, the
 * set of system classification strings carried by the sprinklers in that space. A second pass
 * gathers sprinklers, pipes, pipe fittings and pipe accessories in the same space, and keeps
 * piping only when its classification appears in that space's set. Results are appended to the
 * caller's selectedElements list and to elementSpaceDictionary, which maps element ids to space
 * keys, so repeated calls add to the same collections.
 */
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable;

using System.Collections.Generic;

using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
    public class SprinklerSystemInterferenceElementFillManager : I_InterferenceElementFillManager
    {
        /// <summary>
        /// Only the keys of spatialCategoryElements are read. Each key must also be a key of
        /// spatialElementsDictionary: those lookups sit outside the per-element try, so a missing
        /// key ends the whole call with an exception.
        /// </summary>
        public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int,
                SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements, ref Dictionary<int, int> elementSpaceDictionary, Document doc = null, bool searchOnlyForElementsWithSameType = false)
        {
            // Created here when null so that the ref parameter hands a usable map back to the
            // caller.
            if (elementSpaceDictionary == null)
            {
                elementSpaceDictionary = new Dictionary<int, int>();
            }

            // With no document nothing is collected, and both output collections are left as they
            // were.
            if (doc != null)
            {
                // Maps a space key to the distinct non-empty classification strings of the
                // sprinklers in that space. A space with no sprinklers gets no entry.
                var sprinklerSystemClasificationDictionary = new Dictionary<int, HashSet<string>>();

                var categoryIdSprinkler = new List<int>() { (int)BuiltInCategory.OST_Sprinklers };

                GetSpaceSprinklerSystemClassifications(spatialCategoryElements, spatialElementsDictionary, sprinklerSystemClasificationDictionary, categoryIdSprinkler);

                List<int> searchCategoryList = new List<int>() { (int)BuiltInCategory.OST_Sprinklers, (int)BuiltInCategory.OST_PipeCurves,
                    (int)BuiltInCategory.OST_PipeAccessory, (int)BuiltInCategory.OST_PipeFitting };

                foreach (var item in spatialCategoryElements)
                {
                    var allElementsInRooms =
                        MEP.Utilities.SpatialElementUtilities.GetAllElementsInSpatialElements(spatialElementsDictionary[item.Key], searchCategoryList, false);

                    if (allElementsInRooms != null && allElementsInRooms.Count > 0)
                    {
                        foreach (var element in allElementsInRooms)
                        {
                            try
                            {
                                bool canAddElement = true;

                                // Only piping goes through the classification filter. Anything
                                // else returned, including the sprinklers, keeps canAddElement
                                // true and is added as is. For example, if the sprinklers in space
                                // 12 gave {"A"}, a pipe there reading "A" is kept. One reading
                                // "B", an empty value, or having no parameter is dropped.
                                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves ||
                                    element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting ||
                                    element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeAccessory)
                                {
                                    var typeClasificationParameter = element.get_Parameter(BuiltInParameter.RBS_DUCT_PIPE_SYSTEM_CLASSIFICATION_PARAM);

                                    if (typeClasificationParameter != null)
                                    {
                                        if (sprinklerSystemClasificationDictionary.ContainsKey(item.Key))
                                        {
                                            var elemClasification = typeClasificationParameter.AsString();

                                            if (string.IsNullOrEmpty(elemClasification) || !sprinklerSystemClasificationDictionary[item.Key].Contains(elemClasification))
                                            {
                                                canAddElement = false;
                                            }
                                        }
                                        else
                                        {
                                            // No sprinkler classifications were recorded for this
                                            // space, so none of its piping is kept.
                                            canAddElement = false;
                                        }
                                    }
                                    else
                                    {
                                        canAddElement = false;
                                    }
                                }

                                if (canAddElement)
                                {
                                    // Any exception raised while checking or adding this element
                                    // is swallowed by the empty catch, and the loop moves on to
                                    // the next element.
                                    selectedElements.Add(element);

                                    elementSpaceDictionary.Add(element.Id.IntegerValue, item.Key);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills sprinklerSystemClasificationDictionary in place for the caller, adding to any
        /// existing entries rather than replacing them.
        /// </summary>
        private static void GetSpaceSprinklerSystemClassifications(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements
            , Dictionary<int, SpatialElement> spatialElementsDictionary, Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary,
            List<int> categoryIdSprinkler)
        {
            foreach (var item in spatialCategoryElements)
            {
                var spaceSprinklerSegments = MEP.Utilities.SpatialElementUtilities.GetAllElementsInSpatialElements(spatialElementsDictionary[item.Key], categoryIdSprinkler, false);

                if (spaceSprinklerSegments != null && spaceSprinklerSegments.Count > 0)
                {
                    // The set is created as soon as the space has any sprinkler element, even if
                    // none of them yields a value. That empty set then rejects all piping in the
                    // space.
                    if (!sprinklerSystemClasificationDictionary.ContainsKey(item.Key))
                    {
                        sprinklerSystemClasificationDictionary.Add(item.Key, new HashSet<string>());
                    }

                    foreach (var sprinklerSegemnt in spaceSprinklerSegments)
                    {
                        // Only FamilyInstance elements are read; any other element from the query
                        // is skipped.
                        if (sprinklerSegemnt != null && sprinklerSegemnt is FamilyInstance)
                        {
                            var typeClasificationParameter = sprinklerSegemnt.get_Parameter(BuiltInParameter.RBS_DUCT_PIPE_SYSTEM_CLASSIFICATION_PARAM);

                            if (typeClasificationParameter != null)
                            {
                                var classificationValue = typeClasificationParameter.AsString();

                                // Empty or missing strings are not recorded, so piping with an
                                // empty classification can never match.
                                if (!string.IsNullOrEmpty(classificationValue) && !sprinklerSystemClasificationDictionary[item.Key].Contains(classificationValue))
                                {
                                    sprinklerSystemClasificationDictionary[item.Key].Add(classificationValue);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
