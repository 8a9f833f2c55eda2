/*
 * Builds Revit assemblies from family instances, names their assembly types, and then has
 * AssemblyViewCreator make views for them. Each of the three create methods maps the given
 * instances through GetSuperComponentFromElement and gathers their lowest-level nested parts, or
 * the instance itself when it has none. It then picks a naming category that Revit accepts for
 * those ids, creates the assembly, names its type in a later transaction, regenerates and passes
 * one assembly per distinct type name to the view step. A clashing type name is handled by numeric
 * suffixes, by deletion with a message, or by a caller callback that can undo the whole call. Most
 * exceptions are caught and ignored, so a failed step keeps whatever earlier commits already
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Assemblies
{
    public static class AssemblyCreator
    {
        #region Assembly
        /// <summary>
        /// Makes one assembly named assemblyName from the top component of fi and its nested parts.
        /// The same Transaction object is started and committed up to three times: creation, then
        /// type naming, then regeneration and views. Creation is committed before naming, so the
        /// assembly stays in the model even when every naming attempt fails. A null doc or fi does
        /// nothing.
        /// </summary>
        public static void CreateAssemblyFromElement(FamilyInstance fi, Document doc, string assemblyName, string transactionName = "Create Assembly")
        {
            if (doc != null && fi != null)
            {
                Dictionary<AssemblyInstance, string> assemblyInstancesWithNames = new Dictionary<AssemblyInstance, string>();
                Transaction trans = new Transaction(doc, transactionName);
                FailureHandlingOptions failOps = trans.GetFailureHandlingOptions();
                // Failures posted when this transaction commits go to AssemblyFailuresPreprocessor
                // instead of the default Revit handling.
                failOps.SetFailuresPreprocessor(new AssemblyFailuresPreprocessor());
                failOps.SetClearAfterRollback(true);
                trans.SetFailureHandlingOptions(failOps);
                trans.Start();
                List<ElementId> createdAssemblies = new List<ElementId>();
                bool successed = false;
                try
                {

                    List<FamilyInstance> elements = new List<FamilyInstance>();
                    // The list gets exactly one entry, the result of the extension call for fi, so
                    // the loop below builds exactly one NameElementList.
                    elements.Add(fi.GetSuperComponentFromElement());

                    if (elements.Count > 0)
                    {
                        Ac.Gui.Forms.Progress.Show("Creating Assemblies..", true);
                        List<NameElementList> namedInstanceByParts = new List<NameElementList>();

                        foreach (var item in elements)
                        {
                            List<Element> allElements = new List<Element>();
                            // The list is passed by ref and filled by the extension with the
                            // nested parts of item.
                            item.GetAllLowestLevelSubcomonents(ref allElements);
                            // A plain instance with no nested parts becomes the only member, so a
                            // single beam yields an assembly of just that beam. Otherwise only the
                            // collected parts are used.
                            if (!item.HasSubComponents())
                            {
                                allElements.Add(item);
                            }
                            namedInstanceByParts.Add(new NameElementList(assemblyName, allElements));
                        }
                        AssemblyInstance asi = null;
                        // The preferred naming category comes from fi itself, not from its super
                        // component, and it carries across loop iterations once changed.
                        ElementId usedCategory = fi.Category.Id;
                        foreach (var namedInstancePart in namedInstanceByParts)
                        {
                            List<ElementId> ids = new List<ElementId>();
                            foreach (var el in namedInstancePart.Elements)
                            {
                                ids.Add(el.Id);
                            }

                            // Revit rejects a naming category that does not fit the member ids, so
                            // the first member's category is tried as a fallback.
                            if (!AssemblyInstance.IsValidNamingCategory(doc, usedCategory, ids))
                            {
                                try
                                {
                                    // An empty element list throws here; the catch leaves the
                                    // category unchanged and the second check decides.
                                    usedCategory = namedInstancePart.Elements[0].Category.Id;
                                }
                                catch { }
                            }
                            // If neither category is accepted, no assembly is made for this group
                            // and nothing is recorded, but the naming and view stages still run.
                            if (AssemblyInstance.IsValidNamingCategory(doc, usedCategory, ids))
                            {
                                try
                                {
                                    // A failed Create is swallowed and the group is skipped; only
                                    // non-null results get recorded for naming and views.
                                    asi = AssemblyInstance.Create(doc, ids, usedCategory);

                                    if (asi != null)
                                    {
                                        createdAssemblies.Add(asi.Id);
                                        assemblyInstancesWithNames.Add(asi, namedInstancePart.Name);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }


                        // Set after the loop whether or not any assembly was created; it stays
                        // false only when an exception left the try block early.
                        successed = true;
                    }

                }
                catch { }
                finally
                {
                    // Commits in finally even after an exception, so assemblies created before the
                    // failure are kept.
                    trans.Commit();

                    if (successed)
                    {
                        try
                        {
                            // Restarts the committed transaction so that renaming runs as a
                            // separate step after creation.
                            trans.Start();
                            foreach (KeyValuePair<AssemblyInstance, string> kvp in assemblyInstancesWithNames)
                            {
                                string name = kvp.Value;
                                int suffix = 1;
                                bool named = false;
                                // Counts every assembly type in the document, including ones this
                                // call just created; the count bounds the suffix retries below.
                                int assemblyTypeCount = new FilteredElementCollector(doc).OfClass(typeof(AssemblyType)).GetElementCount();
                                // Retries with a numeric suffix until the name is accepted: with
                                // "B12" taken, it tries "B121", then "B122", and so on. The loop
                                // ends on success, when the assembly is gone, when the name is not
                                // a valid Revit name, or once more suffixes were tried than there
                                // are assembly types that could clash.
                                while (!named)
                                {
                                    try
                                    {
                                        // A null or whitespace name skips assignment but still
                                        // counts as named, leaving Revit's default type name.
                                        if (!string.IsNullOrWhiteSpace(name))
                                        {
                                            kvp.Key.AssemblyTypeName = name;
                                        }
                                        named = true;
                                    }
                                    catch (Exception)
                                    {
                                        try
                                        {
                                            // Reading Category serves as a probe: if even this
                                            // throws, the instance is no longer usable, so
                                            // retrying names is pointless.
                                            Category cat = kvp.Key.Category;
                                        }
                                        catch
                                        {
                                            break;
                                        }
                                        // The check uses the base name, not the suffixed one. With
                                        // 5 assembly types, the tried names are the base, then
                                        // base1 through base6; the failure after base6 gives
                                        // suffix 7 > 6, which ends the loop and leaves the default
                                        // name.
                                        if (!NamingUtils.IsValidName(kvp.Value) || suffix > assemblyTypeCount + 1)
                                        {
                                            break;
                                        }
                                        name = kvp.Value + suffix.ToString();
                                        suffix++;
                                    }
                                }
                            }

                           
                        }
                        catch { }
                        finally
                        {
                            // The progress window is hidden before the naming transaction is
                            // committed.
                            Ac.Gui.Forms.Progress.Hide();
                            trans.Commit();
                            try
                            {
                                trans.Start();
                                // Regenerate brings the model up to date after creation and
                                // renaming, before views are built from it.
                                doc.Regenerate();
                                // Only one assembly per type name is kept, so assemblies that
                                // share a type get views once.
                                createdAssemblies = GetUniqeAssemblies(doc, createdAssemblies);
                                AssemblyViewCreator.CreateAllAssemblyViews(doc, createdAssemblies);
                            }
                            catch { }
                            finally
                            {
                                try
                                {
                                    // Commit is wrapped because Start above may have thrown,
                                    // leaving nothing to commit.
                                    trans.Commit();
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Puts the nested parts of all given instances into a single assembly named assemblyName,
        /// preferring categoryId as naming category. Unlike the single-element variant, a rejected
        /// type name is not retried with suffixes: the user is told and the new assembly is
        /// deleted.
        /// </summary>
        public static void CreateAssemblyFromElements(List<FamilyInstance> elements, Document doc, string assemblyName, ElementId categoryId, string transactionName = "Create Assembly")
        {
            if (doc != null && elements != null)
            {
                Dictionary<AssemblyInstance, string> assemblyInstancesWithNames = new Dictionary<AssemblyInstance, string>();




                Transaction trans = new Transaction(doc, transactionName);
                FailureHandlingOptions failOps = trans.GetFailureHandlingOptions();
                failOps.SetFailuresPreprocessor(new AssemblyFailuresPreprocessor());
                failOps.SetClearAfterRollback(true);
                trans.SetFailureHandlingOptions(failOps);
                trans.Start();
                List<ElementId> createdAssemblies = new List<ElementId>();
                bool successed = false;
                try
                {

                    List<FamilyInstance> superElements = new List<FamilyInstance>();
                    foreach (FamilyInstance fi in elements)
                    {
                        superElements.Add(fi.GetSuperComponentFromElement());
                    }

                    if (superElements.Count > 0)
                    {
                        List<NameElementList> namedInstanceByParts = new List<NameElementList>();
                        // One list is shared across all super elements: two beams with three
                        // nested parts each give six members and one assembly, not two.
                        List<Element> allElements = new List<Element>();
                        foreach (FamilyInstance item in superElements)
                        {
                            item.GetAllLowestLevelSubcomonents(ref allElements);
                            if (!item.HasSubComponents())
                            {
                                allElements.Add(item);
                            }
                        }
                        // Only one group is built, so the loop below runs once.
                        namedInstanceByParts.Add(new NameElementList(assemblyName, allElements));
                        AssemblyInstance asi = null;
                        foreach (var namedInstancePart in namedInstanceByParts)
                        {
                            List<ElementId> ids = new List<ElementId>();
                            foreach (var el in namedInstancePart.Elements)
                            {
                                ids.Add(el.Id);
                            }

                            // The categoryId argument is overwritten locally by the fallback; the
                            // caller's value is unaffected.
                            if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, ids))
                            {
                                try
                                {
                                    categoryId = namedInstancePart.Elements[0].Category.Id;
                                }
                                catch { }
                            }
                            if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, ids))
                            {
                                try
                                {

                                    asi = AssemblyInstance.Create(doc, ids, categoryId);

                                    if (asi != null)
                                    {
                                        createdAssemblies.Add(asi.Id);
                                        assemblyInstancesWithNames.Add(asi, namedInstancePart.Name);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }


                        successed = true;
                    }

                }
                catch { }
                finally
                {
                    trans.Commit();

                    if (successed)
                    {
                        try
                        {
                            trans.Start();

                            foreach (KeyValuePair<AssemblyInstance, string> kvp in assemblyInstancesWithNames)
                            {
                                string name = kvp.Value;

                                try
                                {
                                    if (!string.IsNullOrWhiteSpace(name))
                                    {
                                        // Exactly one naming attempt is made per assembly.
                                        kvp.Key.AssemblyTypeName = name;
                                    }
                                }
                                catch (Exception)
                                {
                                    try
                                    {
                                        Category cat = kvp.Key.Category;
                                    }
                                    catch
                                    {
                                        // Skips an assembly whose Category cannot be read, so no
                                        // message is shown for it.
                                        continue;
                                    }
                                    // A name that Revit refuses is reported as a duplicate Mark
                                    // value; the assembly is then deleted inside this naming
                                    // transaction, which is committed in finally.
                                    MessageBoxUtilities.ShowMessage("Elements have duplicate Mark values", MessageBoxIcon.Asterisk);
                                    ElementInfoCS.DeleteElement(kvp.Key);
                                }
                            }




                        }
                        catch { }
                        finally
                        {
                            trans.Commit();
                            try
                            {
                                trans.Start();
                                doc.Regenerate();
                                // Ids of deleted assemblies remain in the list; GetUniqeAssemblies
                                // drops ids whose lookup throws or yields no AssemblyInstance.
                                createdAssemblies = GetUniqeAssemblies(doc, createdAssemblies);
                                AssemblyViewCreator.CreateAllAssemblyViews(doc, createdAssemblies);
                            }
                            catch { }
                            finally
                            {
                                try
                                {
                                    trans.Commit();
                                }
                                catch { }
                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Bool value it true if items with the same name already existed, you will be promped.
        /// </summary>

        public static bool CreateAssemblyFromElementsXXX(List<FamilyInstance> elements, Document doc, string assemblyName, ElementId categoryId, string transactionName, Func<bool> funcIfNameExists, Wall wall)
        {
            // Returned to the caller; it becomes true only when funcIfNameExists returns false and
            // the whole operation is rolled back.
            bool categoriesAlreadyExisted = false;
            if (doc != null && elements != null)
            {
                // The outer group makes the whole call one undo step, or undoes all of it. The
                // inner group wraps each assembly's creation and naming, so a name clash can undo
                // just that assembly.
                TransactionGroup outTransGroup = new TransactionGroup(doc, transactionName);
                TransactionGroup inTransGroup = new TransactionGroup(doc, transactionName);




                // One Transaction object serves every step; SetFailureHandling is applied again
                // before each later Start.
                Transaction allNecessaryTransactions = new Transaction(doc, transactionName);
                IFailuresPreprocessor failPreprocessor = new AssemblyFailuresPreprocessor();

                // Passes the transaction by ref so the helper can attach the preprocessor to its
                // failure handling options.
                FailureHandlingUtilities.SetFailureHandling(ref allNecessaryTransactions, failPreprocessor);

                List<ElementId> createdAssemblies = new List<ElementId>();
                // The outer group must stay open until the finally at the end, which either
                // assimilates or rolls it back.
                outTransGroup.Start();
                bool successfullyStopped = false;
                
                try
                {
                    try
                    {

                        List<FamilyInstance> superElements = new List<FamilyInstance>();
                        foreach (FamilyInstance fi in elements)
                        {
                            superElements.Add(fi.GetSuperComponentFromElement());
                        }

                        if (superElements.Count > 0)
                        {
                            List<NameElementList> namedInstanceByParts = new List<NameElementList>();
                            List<Element> allElements = new List<Element>();
                            foreach (FamilyInstance item in superElements)
                            {
                                item.GetAllLowestLevelSubcomonents(ref allElements);
                                if (!item.HasSubComponents())
                                {
                                    allElements.Add(item);
                                }
                            }
                            namedInstanceByParts.Add(new NameElementList(assemblyName, allElements));
                            AssemblyInstance asi = null;
                            foreach (var namedInstancePart in namedInstanceByParts)
                            {
                                List<ElementId> elementIds = new List<ElementId>();
                                foreach (var el in namedInstancePart.Elements)
                                {
                                    elementIds.Add(el.Id);
                                }

                                if (!AssemblyInstance.IsValidNamingCategory(doc, categoryId, elementIds))
                                {
                                    try
                                    {
                                        categoryId = namedInstancePart.Elements[0].Category.Id;
                                    }
                                    catch { }
                                }
                                // If neither category is accepted, no assembly or inner group is
                                // created for this group.
                                if (AssemblyInstance.IsValidNamingCategory(doc, categoryId, elementIds))
                                {
                                    try
                                    {
                                        bool wallSizeWasntFound = false;
                                        inTransGroup.Start();
                                        try
                                        {
                                            allNecessaryTransactions.Start();
                                            try
                                            {
                                                asi = AssemblyInstance.Create(doc, elementIds, categoryId);
                                                if (asi != null)
                                                {
                                                    // The volume is computed from the original input
                                                    // instances, not from the collected nested parts,
                                                    // and is stored on the new assembly.
                                                    double peakVolume = VolumeUtilities.CalculateElementsVolume(elements);
                                                    ElementInfoCS.SetParameterValue(asi, "Framing Member Volume", peakVolume);
                                                }
                                            }
                                            finally
                                            {
                                                // Committed in finally so that the transaction is
                                                // closed before the inner group decides to keep or
                                                // discard it.
                                                allNecessaryTransactions.Commit();
                                            }

                                            if (asi != null)
                                            {
                                                createdAssemblies.Add(asi.Id);
                                                FailureHandlingUtilities.SetFailureHandling(ref allNecessaryTransactions, failPreprocessor);
                                                allNecessaryTransactions.Start();
                                                try
                                                {
                                                    try
                                                    {
                                                        // An empty or whitespace name skips assignment and
                                                        // counts as success, so the inner group is
                                                        // assimilated with Revit's default name.
                                                        if (!string.IsNullOrWhiteSpace(namedInstancePart.Name))
                                                        {
                                                            asi.AssemblyTypeName = namedInstancePart.Name;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        try
                                                        {
                                                            Category cat = asi.Category;
                                                        }
                                                        catch
                                                        {
                                                            // This break leaves the loop over name groups; the
                                                            // finally blocks still commit the naming transaction
                                                            // and assimilate the inner group.
                                                            break;
                                                        }

                                                        // With no callback, a name clash just continues; a
                                                        // callback returning false marks the call as
                                                        // stopped, which rolls back everything at the end.
                                                        if (funcIfNameExists != null)
                                                        {
                                                            bool canGoNext = funcIfNameExists.Invoke();
                                                            if (!canGoNext)
                                                            {
                                                                successfullyStopped = true;
                                                                break;
                                                            }

                                                        }
                                                        // Set for any clash that does not stop the call, so
                                                        // the inner group rolls back this assembly, its
                                                        // volume value and the naming attempt.
                                                        wallSizeWasntFound = true;
                                                    }
                                                }
                                                finally
                                                {
                                                    allNecessaryTransactions.Commit();
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // The id already added to createdAssemblies stays
                                            // there even when this rollback removes the assembly.
                                            if (wallSizeWasntFound)
                                            { 
                                                inTransGroup.RollBack();
                                            }
                                            else
                                            {
                                                inTransGroup.Assimilate();
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }

                    }
                    catch { }
                    finally
                    {
                        // The view stage is skipped when the user stopped the call, because the
                        // outer rollback discards everything anyway.
                        if (!successfullyStopped)
                        {
                            // The same inner group object is started again so that regeneration
                            // and view creation form one unit inside the outer group.
                            inTransGroup.Start();
                            try
                            {
                                FailureHandlingUtilities.SetFailureHandling(ref allNecessaryTransactions, failPreprocessor);

                                allNecessaryTransactions.Start();
                                try
                                {
                                    try
                                    {
                                        doc.Regenerate();
                                        createdAssemblies = GetUniqeAssemblies(doc, createdAssemblies);
                                        // The view creator gets only one assembly per distinct
                                        // type name, along with the value 100.
                                        AssemblyViewCreator.CreateAllAssemblyViewsGetDetailSectionA(doc, createdAssemblies, 100);
                                    }
                                    catch { }
                                }
                                finally
                                {
                                    try
                                    {
                                        // Wrapped because a failed Start leaves no open
                                        // transaction to commit.
                                        allNecessaryTransactions.Commit();
                                    }
                                    catch { }
                                }
                            }
                            finally
                            {
                                inTransGroup.Assimilate();
                            }
                        }
                    }
                }
                finally
                {
                    // Assimilate merges everything into one undo entry named transactionName;
                    // RollBack undoes all assemblies, values and views made by this call.
                    if (!successfullyStopped)
                    {
                        outTransGroup.Assimilate();
                    }
                    else
                    {
                        outTransGroup.RollBack();
                        categoriesAlreadyExisted = true;
                    }
                }
            }
            return categoriesAlreadyExisted;
        }
      
        /// <summary>
        /// Keeps the first NameElementList for each Name and drops nulls; names compare by ordinal
        /// string equality. For A, B, A the result is the first A then B. An exception returns
        /// whatever was collected up to that point.
        /// </summary>
        private static List<NameElementList> GetUniqueNames(List<NameElementList> forAssembly)
        {
            List<NameElementList> result = new List<NameElementList>();
            try
            {
                foreach (NameElementList name in forAssembly)
                {
                    if (name != null)
                    {
                        if (!result.Any(x => x.Name == name.Name))
                        {
                            result.Add(name);
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Filters ids to one assembly per AssemblyTypeName, keeping input order. For ids 10 (type
        /// A), 11 (type A) and 12 (type B), the result is 10 and 12. Null or invalid ids, repeated
        /// ids, and ids whose element is not an AssemblyInstance are dropped.
        /// </summary>
        public static List<ElementId> GetUniqeAssemblies(Document doc, List<ElementId> createdAssemblies)
        {
            List<ElementId> result = new List<ElementId>();
            List<string> assemByType = new List<string>();
            try
            {
                foreach (var elId in createdAssemblies)
                {
                    if (elId != null && elId != ElementId.InvalidElementId)
                    {
                        // Compares IntegerValue so that distinct ElementId objects with the same
                        // value count as repeats.
                        if (!result.Any(x => x.IntegerValue == elId.IntegerValue))
                        {
                            try
                            {
                                // A lookup that throws is caught per id, so one bad id does not
                                // stop the rest.
                                var el = ElementInfoCS.GetElement(doc, elId) as AssemblyInstance;
                                // The first assembly seen for a type name wins; later assemblies
                                // of that type are left out.
                                if (el != null && !assemByType.Contains(el.AssemblyTypeName))
                                {
                                    assemByType.Add(el.AssemblyTypeName);
                                    result.Add(elId);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
            return result;
        }
        /// <summary>
        /// Returns the string value of the FM SortMark parameter, or an empty string when the
        /// element is null, the parameter is missing or reading it throws.
        /// </summary>
        private static string GetAssemblyName(Element superComponent)
        {
            string result = "";

            try
            {
                if (superComponent != null)
                {
                    Parameter param = superComponent.get_Parameter("FM SortMark");
                    if (param != null)
                    {
                        result = param.AsString();
                    }
                }
            }
            catch { }
            return result;
        }
        /// <summary>
        /// Collects every nested subcomponent at every depth, depth first, with each parent added
        /// before its own children. Results accumulate in the ref list, so entries already present
        /// are not added again; an exception keeps the partial list.
        /// </summary>
        private static void GetAllSubcomonents(FamilyInstance superComponent, ref List<Element> result)
        {
            try
            {
                if (superComponent != null && superComponent.SubComponents != null && superComponent.SubComponents.Size > 0)
                {

                    foreach (Element e in superComponent.SubComponents)
                    {
                        if (e != null)
                        {
                            // Checking by Id stops a part reached through two parents from being
                            // added or walked twice.
                            if (!result.Any(x => x.Id == e.Id))
                            {
                                result.Add(e);

                                // Only family instances can have nested parts, so only they are
                                // walked further.
                                if (e is FamilyInstance)
                                {
                                    FamilyInstance fi = e as FamilyInstance;

                                    if (fi != null && fi.SubComponents != null && fi.SubComponents.Size > 0)
                                    {
                                        GetAllSubcomonents(fi, ref result);
                                    }

                                }
                            }
                        }
                    }


                }
            }
            catch
            { }

        }
        /// <summary>
        /// Walks up the SuperComponent chain and returns the topmost family instance, adding one to
        /// levelNest for each step up. For C inside B inside A with levelNest 0: C gives 1, B gives
        /// 2, and A has no super component, so A is returned with levelNest 2. levelNest is never
        /// reset, so the caller's starting value is kept as a base.
        /// </summary>
        private static FamilyInstance GetNestLevelNext(FamilyInstance familyInstance, ref int levelNest)
        {
            if (familyInstance.SuperComponent != null)
            {
                levelNest += 1;
                FamilyInstance superComponent = familyInstance.SuperComponent as FamilyInstance;
                // If the super component is not a FamilyInstance, the level has already been
                // counted but the current instance is returned.
                if (superComponent != null)
                {
                    return GetNestLevelNext(superComponent, ref levelNest);
                }
            }
            return familyInstance;
        }
        #endregion
    }
}
