/*
 * Flattens Revit element hierarchies (nested family instances, assemblies, trusses, groups and
 * curtain grids) into plain element lists. Nested instances are walked up to the top-most super
 * component or down to leaf sub components. The assembly and truss collectors reuse the downward
 * walk, so a nested member is replaced by its leaves. The leaf and truss collectors fill ref lists
 * and skip Ids already present. Most methods swallow exceptions and return partial results, null
 * or false; the AssemblyInstance leaf overload and GetAllAssemblyElements have no handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class SubComponentsUtilities
    {
        /// <summary>
        /// Appends element and then each enclosing super component, so the list runs from the given
        /// element up to the top-most one. A null list is created and handed back through ref. On
        /// an exception the error is logged and the entries already added remain.
        /// </summary>
        public static void GetAllSuperComponents(Element element, ref List<Element> foundElements)
        {
            try
            {
                if (foundElements == null)
                {
                    foundElements = new List<Element>();
                }

                foundElements.Add(element);
                var fi = element as FamilyInstance;
                if (fi != null && fi.SuperComponent!=null)
                {
                    GetAllSuperComponents(fi.SuperComponent, ref foundElements);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  " , ex);
            }
        }

        /// <summary>
        /// Climbs SuperComponent links to the top-most family instance. For C nested in B nested in
        /// A, passing C recurses to B, then A, and returns A; an instance with no super component
        /// returns itself. Returns null if a super component is not a FamilyInstance or an
        /// exception occurs.
        /// </summary>
        public static FamilyInstance GetSuperComponentFromElement(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance.SuperComponent!=null)
                {
                    var fi = familyInstance.SuperComponent as FamilyInstance;
                    if (fi!=null)
                    {
                        return GetSuperComponentFromElement(fi);
                    }

                    return null;
                }

                return familyInstance;
            }
            catch 
            {
            }

            return null;
        }

        /// <summary>
        /// Collects the leaf elements below superComponent into result, recursing into nested
        /// instances that have their own sub components. For B with children C (no children) and D
        /// (child E), result gains C and E but not D. An instance with no sub components adds
        /// itself. result must be non-null, and exceptions are swallowed, leaving partial results.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(FamilyInstance superComponent,  ref List<Element> result)
        {
            try
            {
                if (superComponent != null)
                {
                    if (superComponent.SubComponents!=null && superComponent.SubComponents.Size>0)
                    {
                        foreach (Element subComponent in superComponent.SubComponents)
                        {
                            // Skipping Ids already in result keeps a leaf from being added twice
                            // when several calls fill the same list. The self-add below has no
                            // such check.
                            if (subComponent!=null && !result.Any(x => x.Id == subComponent.Id))
                            {
                                if (subComponent is FamilyInstance)
                                {
                                    var fis = subComponent as FamilyInstance;
                                    if (fis != null)
                                    {
                                        if (fis.SubComponents != null && fis.SubComponents.Size > 0)
                                        {
                                            GetAllLowestLevelSubcomonents(fis, ref result);
                                        }
                                        else
                                        {
                                            result.Add(subComponent);
                                        }
                                    }
                                }
                                else
                                {
                                    result.Add(subComponent);
                                }
                            }
                        }

                        return;
                    }
                    result.Add(superComponent);
                }
            }
            catch 
            {}
        }

        /// <summary>
        /// Returns false for null, a missing or empty sub-component set, or any exception.
        /// </summary>
        public static bool HasSubComponents(FamilyInstance fi)
        {
            try
            {
                if (fi != null && fi.SubComponents != null && fi.SubComponents.Size>0)
                {
                    return true;
                }
            }
            catch
            {}

            return false;
        }

        /// <summary>
        /// Expands each assembly member. Nested instances with sub components are replaced by their
        /// leaves through the FamilyInstance overload, and other members are added once by Id.
        /// Errors from GetMembers or Revit calls reach the caller.
        /// </summary>
        internal static void GetAllLowestLevelSubcomonents(AssemblyInstance assembly, ref List<Element> elementsForTag)
        {
            if (assembly != null)
            {
                var members = AssemblyInstanceUtilities.GetMembers(assembly);
                if (members!=null && members.Count>0)
                {
                    foreach (Element member in members)
                    {
                        if (member is FamilyInstance)
                        {
                            var fi = member as FamilyInstance;
                            if (fi != null)
                            {
                                if (fi.SubComponents != null && fi.SubComponents.Size > 0)
                                {
                                    GetAllLowestLevelSubcomonents(fi, ref elementsForTag);
                                }
                                else if(!elementsForTag.Any(x => x.Id == member.Id))
                                {
                                    elementsForTag.Add(member);
                                }
                            }
                        }
                        else if (!elementsForTag.Any(x => x.Id == member.Id))
                        {
                            elementsForTag.Add(member);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always starts from a fresh list, discarding whatever the caller passed in. Each truss
        /// member id is resolved through ElementInfoCS.GetElement, and ids that resolve to null are
        /// skipped. Nested instances are expanded to their leaves and other members are added once
        /// by Id. An exception stops the loop but keeps what was collected.
        /// </summary>
        public static void GetAllTrussMembers(Truss superComponent, ref List<Element> subComponents)
        {
            subComponents = new List<Element>();
            try
            {
                if (superComponent!=null)
                {
                    foreach (ElementId memberId in superComponent.Members)
                    {
                        var member = ElementInfoCS.GetElement(superComponent.Document, memberId);

                        if (member != null)
                        {
                            var fi = member as FamilyInstance;
                            if (fi != null && fi.SubComponents != null && fi.SubComponents.Size > 0)
                            {
                                GetAllLowestLevelSubcomonents(fi, ref subComponents);
                            }
                            else if(!subComponents.Any(x => x.Id == member.Id))
                            {
                                subComponents.Add(member);
                            }
                        }
                    }
                }
            }
            catch 
            {}
        }

        /// <summary>
        /// Returns the group's non-null members, or null when the group has no members or reading
        /// them throws, including a null groupElement. Callers must test for null rather than an
        /// empty list.
        /// </summary>
        public static List<Element> GetAllGroupElements(Group groupElement)
        {
            List<Element> result =null;
            try
            {
                if (groupElement.Members!=null && groupElement.Members.Size>0)
                {
                    result = new List<Element>();
                    foreach (Element member in groupElement.Members)
                    {
                        if (member!=null)
                        {
                            result.Add(member);
                        }
                    }
                }
            }
            catch 
            {
                result = null;
            }
            return result;
        }

        public static List<Element> GetAllAssemblyElements(AssemblyInstance assemblyInstance)
        {
            List<Element> result = null;

            // result stays null when the assembly, its document or its member ids are missing. A
            // non-empty id list whose members are all dropped yields an empty list.
            if (assemblyInstance!=null && assemblyInstance.Document != null)
            {
                var members = new List<Element>();
                var memberIds = assemblyInstance.GetMemberIds();
                if (memberIds != null && memberIds.Count > 0)
                {
                    foreach (ElementId memberId in memberIds)
                    {
                        var member = ElementInfoCS.GetElement(assemblyInstance.Document, memberId);
                        if (member != null)
                        {
                            members.Add(member);
                        }
                    }

                    if (members!=null && members.Count>0)
                    {
                        result = new List<Element>();
                        foreach (var member in members)
                        {
                            if (member!=null)
                            {
                                // A family instance that is nested or has a non-null sub-component
                                // set is replaced by the leaves of its top-most parent, so it also
                                // brings in its siblings' leaves. Each member uses a fresh list,
                                // so two members under one parent add those leaves once each. The
                                // member is dropped when no top-most instance is found.
                                if (member is FamilyInstance &&
                                    ((member as FamilyInstance).SubComponents != null ||
                                     (member as FamilyInstance).SuperComponent != null))
                                {
                                    var superComponent = GetSuperComponentFromElement(member as FamilyInstance);
                                    if (superComponent!=null)
                                    {
                                        var subComponents = new List<Element>();
                                        GetAllLowestLevelSubcomonents(superComponent, ref subComponents);
                                    
                                        if (subComponents!=null && subComponents.Count>0)
                                        {
                                            foreach (var subComponent in subComponents)
                                            {
                                                if (subComponent!=null)
                                                {
                                                    result.Add(subComponent);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    result.Add(member);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers the grid's panels, then its mullions, into one list and skips null entries. On
        /// an exception, including a null grid, the list built so far is returned, which may be
        /// empty.
        /// </summary>
        internal static List<Element> GetAllCurtainGridPanelsAndMullions(CurtainGrid curtainGrid)
        {
            var allPanels = new List<Element>();
            try
            {
                if (curtainGrid.Panels != null && curtainGrid.Panels.Size > 0)
                {
                    foreach (Element panel in curtainGrid.Panels)
                    {
                        if (panel!=null)
                        {
                            allPanels.Add(panel);
                        }
                    }
                }

                if (curtainGrid.Mullions != null && curtainGrid.Mullions.Size > 0)
                {
                    foreach (Element mullion in curtainGrid.Mullions)
                    {
                        if (mullion!=null)
                        {
                            allPanels.Add(mullion);
                        }
                    }
                }
            }
            catch{}

            return allPanels;
        }
    }
}
