/*
 * Finds the elements hosted by a given element. It first collects every element whose bounding box
 * intersects the host's box, then tests each candidate with IsElementHostedByOtherElement. The two
 * FindWhatCategoriesElementHosts overloads add the categories of those guests to a caller-supplied
 * collection: a dictionary keyed by category name, or a list deduplicated by category id.
 * FindElementsHostetByElement returns the guest elements themselves. The shared check reads the
 * host-id parameter first, then the Host or SuperComponent properties of family instances,
 * openings, divided surfaces and rebar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Поиск элементов, которые обитают в другом элементе ( тип семейства системная панель, обитающая в стене )
    /// </summary>
    public class ElementGuestFindController
    {
        /// <summary>
        /// FindWhatCategoriesElementHosts
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="hostedCategories">hostedCategories</param>
        public static void FindWhatCategoriesElementHosts( Autodesk.Revit.DB.Element element, ref Dictionary<string, Category> hostedCategories)
        {
            // Passing null requests the model box rather than one tied to a view; when the element
            // has no such box, nothing is added and the collection keeps its current contents.
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }
                if (bb.Enabled)
                {
                    Outline outline = null;
                    try
                    {
                        // The outline spans the box's Min and Max corners, so only elements whose
                        // boxes touch this region become candidates; a hosted element lying
                        // outside the host's box is never examined.
                        outline = new Outline(bb.Min, bb.Max);
                    }
                    catch
                    {
                    }

                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                    FilteredElementCollector intersectCollector = new FilteredElementCollector(element.Document);
                    // Candidates are gathered from the host's own document, so the ids compared
                    // later come from the same model.
                    IList<Autodesk.Revit.DB.Element> intersectList = intersectCollector.WherePasses(bbfilter).ToElements();

                    var neededHostId = element.Id;
                  
                    foreach (Autodesk.Revit.DB.Element e in intersectList)
                    {
                        // Every candidate, whatever its category, goes through the same host test;
                        // the category is only looked at after a match.
                        if (IsElementHostedByOtherElement(e, neededHostId))
                        {
                            // Guests without a category are skipped because the category name is
                            // the dictionary key.
                            if (e.Category != null)
                            {
                                try
                                {
                                    // Dictionary.Add throws on a duplicate key and the empty catch
                                    // absorbs it, so the first category stored under a name is
                                    // kept; for example, three windows in one wall leave a single
                                    // "Windows" entry.
                                    hostedCategories.Add(e.Category.Name, e.Category);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// FindWhatCategoriesElementHosts
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="hostedCategories">hostedCategories</param>
        public static void FindWhatCategoriesElementHosts(Autodesk.Revit.DB.Element element, ref List<Category> hostedCategories)
        {
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }
                if (bb.Enabled)
                {
                    Outline outline = null;
                    try
                    {
                        outline = new Outline(bb.Min, bb.Max);
                    }
                    catch
                    {
                    }

                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                    FilteredElementCollector intersectCollector = new FilteredElementCollector(element.Document);
                    IList<Autodesk.Revit.DB.Element> intersectList = intersectCollector.WherePasses(bbfilter).ToElements();

                    var neededHostId = element.Id;

                    foreach (Autodesk.Revit.DB.Element e in intersectList)
                    {
                        if (IsElementHostedByOtherElement(e, neededHostId))
                        {
                            if (e.Category != null)
                            {
                                try
                                {                                
                                    // Duplicates are detected by category id with a linear scan
                                    // over the list, so the list stays unique across repeated
                                    // calls with the same list.
                                    if (!hostedCategories.Any(x => x.Id == e.Category.Id))
                                    {
                                        hostedCategories.Add(e.Category);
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
        }
        /// <summary>
        /// FindElementsHostetByElement
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="commandData">commandData</param>
        /// <returns>List<Element></returns>
        public static List<Element> FindElementsHostetByElement(Autodesk.Revit.DB.Element element, ExternalCommandData commandData)
        {
            var retList = new List<Element>();
            var bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }
                if (bb.Enabled)
                {
                    Outline outline = null;
                    try
                    {
                        outline = new Outline(bb.Min, bb.Max);
                    }
                    catch
                    {
                    }

                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                    // Unlike the overloads above, candidates come from the active UI document, so
                    // the element is expected to belong to that document for its id to match any
                    // candidate.
                    FilteredElementCollector intersectCollector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document);
                    IList<Autodesk.Revit.DB.Element> intersectList = intersectCollector.WherePasses(bbfilter).ToElements();

                    var neededHostId = element.Id;


                    foreach (Autodesk.Revit.DB.Element e in intersectList)
                    {
                        if (IsElementHostedByOtherElement(e, neededHostId))
                        {
                            // Every matching guest is returned, including guests with no category.
                            retList.Add(e);
                        }
                    }
                    return retList;
                }
            }
            // When the element has no bounding box, the result is an empty list, never null.
            return retList;
        }

        /// <summary>
        /// Проверяет, что элемент прикреплен/вставлен к/в другой элемент.
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="neededHostId">neededHostId</param>
        /// <returns>bool</returns>
        private static bool IsElementHostedByOtherElement(Autodesk.Revit.DB.Element element, ElementId neededHostId)
        {
            try
            {
                Parameter parameter = null;

                // The host-id parameter is read first; elements without this parameter fall
                // through to the type-specific checks below.
                parameter = element.get_Parameter(BuiltInParameter.HOST_ID_PARAM);

                if (parameter != null)
                {
                    // This path matches only when the lookup yields an element whose Id equals
                    // neededHostId; otherwise the type-specific checks still run.
                    var elHost = ElementInfoCS.GetElement(element.Document, parameter.AsElementId());
                    if (elHost != null && elHost.Id == neededHostId)
                    {
                        return true;
                    }
                }
                // This fallback covers guests whose parameter is missing or points elsewhere,
                // using the Host property of each supported type.
                try
                {
                    if (element is FamilyInstance)
                    {
                        var familyInst = element as FamilyInstance;
                        if (familyInst.Host != null && familyInst.Host.Id == neededHostId)
                        {
                            return true;
                        }
                        // A nested family component counts as a guest of its parent family
                        // instance, but only the immediate parent is checked, not the parents
                        // above it.
                        if (familyInst.SuperComponent != null)
                        {
                            var elementSuper = familyInst.SuperComponent;
                            if (elementSuper is FamilyInstance && elementSuper.Id == neededHostId)
                            {
                                return true;
                            }
                        }
                    }
                    else if (element is Opening)
                    {
                        var opening = element as Opening;
                        if (opening.Host != null && opening.Host.Id == neededHostId)
                        {
                            return true;
                        }
                    }
                    else if (element is DividedSurface)
                    {
                        var ds = element as DividedSurface;
                        if (ds.Host != null && ds.Host.Id == neededHostId)
                        {
                            return true;
                        }
                    }
                    else if (element is Rebar)
                    {
                        var rebar = element as Rebar;
                        if (rebar.Host != null && rebar.Host.Id == neededHostId)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            catch
            {
            }
            // Reached when no test matched or when any exception was caught, so failures are
            // reported as "not hosted".
            return false;
        }
    }
}
