/*
 * Wraps Revit UI selection for add-in commands. One group replaces the active document's selection
 * with elements gathered from lists, sets, collectors or categories. Another asks the user to pick
 * elements, references or points in the model, and a third reads the current selection back,
 * filtered by category or by an ISelectionFilter. The "OrPrompt" helpers combine the two: they use
 * what is already selected and fall back to a pick only when that yields nothing. The last group
 * opens a CategoryBrowserForm to choose a FamilySymbol, or narrows family types by hosting
 * behavior. Most methods catch and log exceptions through DebugUtilities, so callers see failure
 * or Escape as a null or empty result unless a ref canceled flag is offered.
 */
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;


namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Stateless static helpers with no fields, so any method can be called on its own in any
    /// order. The only shared state is the Revit document's UI selection, which many of these
    /// methods read, clear or overwrite.
    /// </summary>
    public class SelectionUtils
    {

        /// <summary>
        /// Builds a fresh SelElementSet from the given ElementSet and assigns it as the UI
        /// selection, after first clearing the old one. Null entries are skipped. Because each Add
        /// has its own try, one element that cannot be added is dropped silently and the rest are
        /// still selected.
        /// </summary>
        public static void SelectElements(UIDocument uiDocument, ElementSet elementSet)
        {
            try
            {
                uiDocument.Selection.Elements.Clear();
                SelElementSet set = Autodesk.Revit.UI.Selection.SelElementSet.Create();
                foreach (Element element in elementSet)
                {
                    try
                    {
                        if (element != null)
                        {
                            set.Add(element);
                        }
                    }
                    catch
                    {
                    }
                }
                // Assigning the set replaces the whole UI selection rather than adding to it, so
                // an empty input leaves nothing selected.
                uiDocument.Selection.Elements = set;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, FilteredElementCollector fc)  ", exception);
            }
        }

        /// <summary>
        /// The category's instances, not its types, are gathered with a collector and handed to the
        /// collector overload of SelectElements, which sets them as the selection. cat must not be
        /// null, because cat.Id is read outside any try and a null category throws to the caller.
        /// </summary>
        public static void SelectElementsByCategory(UIDocument uiDocument, Category cat, Boolean clearPreviuosSelection = true)
        {
            if (clearPreviuosSelection)
                uiDocument.Selection.Elements.Clear();
            var fc = new FilteredElementCollector(uiDocument.Document);
            // The collector's filter methods narrow fc itself, so no reassignment is needed.
            // WhereElementIsNotElementType keeps family types of the same category out of the
            // selection.
            fc.OfCategoryId(cat.Id).WhereElementIsNotElementType();

            SelectElements(uiDocument, fc);
        }

        /// <summary>
        /// Same as the ElementSet overload, except that it does not clear first and enumerates the
        /// collector directly, so the elements are only fetched from the document during this loop.
        /// </summary>
        public static void SelectElements(UIDocument uiDocument, FilteredElementCollector fc)
        {
            try
            {
                SelElementSet set = Autodesk.Revit.UI.Selection.SelElementSet.Create();
                foreach (Element element in fc)
                {
                    try
                    {
                        if (element != null)
                        {
                            set.Add(element);
                        }
                    }
                    catch
                    {
                    }
                }
                uiDocument.Selection.Elements = set;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, FilteredElementCollector fc)  ", exception);
            }
        }

        /// <summary>
        /// List overload. The optional clear runs first; the new set is then assigned, which
        /// becomes the selection. A null list throws inside the try and is only logged.
        /// </summary>
        public static void SelectElements(UIDocument doc, IList<Element> elements, bool clearSelection = true)
        {
            try
            {
                if (clearSelection) doc.Selection.Elements.Clear();
                SelElementSet set = Autodesk.Revit.UI.Selection.SelElementSet.Create();
                foreach (Element element in elements)
                {
                    try
                    {
                        if (element != null)
                        {
                            set.Add(element);
                        }
                    }
                    catch
                    {
                    }
                }
                doc.Selection.Elements = set;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, IList<Element> elements)  ", exception);
            }
        }

        /// <summary>
        /// Takes ElementInfoCS wrappers and selects the Element each one holds. A wrapper that is
        /// null or holds no Element is skipped, and the old selection is always cleared first.
        /// </summary>
        public static void SelectElements(UIDocument doc, IList<ElementInfoCS> elements)
        {
            try
            {
                doc.Selection.Elements.Clear();
                SelElementSet set = Autodesk.Revit.UI.Selection.SelElementSet.Create();
                foreach (ElementInfoCS element in elements)
                {
                    try
                    {
                        if (element != null && (element.Element != null))
                        {
                            set.Add(element.Element);
                        }
                    }
                    catch
                    {
                    }
                }
                doc.Selection.Elements = set;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, IList<Element> elements)  ", exception);
            }
        }

        /// <summary>
        /// FamilyInstance overload with the same skip-null, per-item try and assign steps as the
        /// Element list overload.
        /// </summary>
        public static void SelectElements(UIDocument doc, IList<FamilyInstance> elements, bool clearSelection = true)
        {
            try
            {
                if (clearSelection) doc.Selection.Elements.Clear();
                SelElementSet set = Autodesk.Revit.UI.Selection.SelElementSet.Create();
                foreach (FamilyInstance element in elements)
                {
                    try
                    {
                        if (element != null)
                        {
                            set.Add(element);
                        }
                    }
                    catch
                    {
                    }
                }
                doc.Selection.Elements = set;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" Spublic static void SelectElements(Autodesk.Revit.UI.UIDocument doc, IList<FamilyInstance> elements)  ", exception);
            }
        }

        /// <summary>
        /// Gathers every element of each listed Category through
        /// FilteredElementCollectorUtilities.GetElementsOfCategory and selects them all in one set.
        /// For example, categories [Doors, Windows] yield one selection holding both doors and
        /// windows. A category whose lookup throws is skipped, and so is any single element whose
        /// Add throws, so the call still selects whatever succeeded.
        /// </summary>
        public static void SelectElementsInDocument(UIDocument uIDocument, List<Category> categories, bool initSelection)
        {
            try
            {
                if (initSelection)
                {
                    uIDocument.Selection.Elements.Clear();
                }

                SelElementSet selection = Autodesk.Revit.UI.Selection.SelElementSet.Create();
                foreach (Category categoryFilter in categories)
                {
                    try
                    {
                        List<Element> elements = FilteredElementCollectorUtilities.GetElementsOfCategory(uIDocument.Document, categoryFilter);

                        foreach (Element e in elements)
                        {
                            try
                            {
                                selection.Add(e);
                            }
                            catch
                            {}
                        }
                    }
                    catch
                    {
                    }
                }

                uIDocument.Selection.Elements = selection;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
        }

        /// <summary>
        /// BuiltInCategory version of the category overload above. It takes the same steps and has
        /// the same per-category and per-element failure skipping.
        /// </summary>
        public static void SelectElementsInDocument(UIDocument uIDocument, List<BuiltInCategory> categories, bool initSelection)
        {
            try
            {
                if (initSelection)
                {
                    uIDocument.Selection.Elements.Clear();
                }

                SelElementSet selection = Autodesk.Revit.UI.Selection.SelElementSet.Create();
                foreach (BuiltInCategory categoryFilter in categories)
                {
                    try
                    {
                        List<Element> elements = FilteredElementCollectorUtilities.GetElementsOfCategory(uIDocument.Document, categoryFilter);

                        foreach (Element e in elements)
                        {
                            try
                            {
                                selection.Add(e);
                            }
                            catch
                            { }
                        }
                    }
                    catch
                    {
                    }
                }

                uIDocument.Selection.Elements = selection;
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
        }

        /// <summary>
        /// Unlike the other overloads, Add is not wrapped per element here. One failing Add
        /// abandons the whole call before assignment, leaving the selection as it was after the
        /// optional clear, and the exception is swallowed without logging. clearSelection defaults
        /// to false here.
        /// </summary>
        public static void SelectElementsInDocument(UIDocument uidocument, List<Element> elements,  bool  clearSelection = false)
        {
            try
            {
                if (clearSelection)
                {
                    uidocument.Selection.Elements.Clear();
                }

                SelElementSet selection = Autodesk.Revit.UI.Selection.SelElementSet.Create();
                foreach (Element e in elements)
                {
                    if (e != null)
                    {
                        selection.Add(e);
                    }
                }

                uidocument.Selection.Elements = selection;
            }
            catch { }
        }

        /// <summary>
        /// Single pick without a filter, and the current selection is left untouched. When the user
        /// presses Escape, PickObject throws OperationCanceledException; it is caught and logged,
        /// so cancellation and failure both return null.
        /// </summary>
        public static Element PromptUserToSelectInModel(UIDocument uiDoc, ObjectType objectType, string statusPrompt)
        {
            Element Return = null;
            try
            {
                Reference elRef = uiDoc.Selection.PickObject(objectType, statusPrompt);
                if (elRef != null)
                {
                    return uiDoc.Document.GetElement(elRef);
                }
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }
            return Return;
        }

        /// <summary>
        /// Clears the current selection, then lets the user pick one element that the filter
        /// allows. The result is null on Escape or error. This is the overload that the OrPrompt
        /// helpers below fall back to.
        /// </summary>
        public static Element PromptUserToSelectInModel(UIDocument uiDoc, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            Element Return = null;
            try
            {
                uiDoc.Selection.Elements.Clear();
                Reference elRef = uiDoc.Selection.PickObject(objectType, selectionFilter, statusPrompt);
                if (elRef != null)
                {
                    return uiDoc.Document.GetElement(elRef);
                }
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }
            return Return;
        }

        /// <summary>
        /// One PickObjects call returns all references the user confirmed. Each reference is
        /// resolved to an Element, and nulls are dropped. Escape throws inside the try, so the
        /// caller gets an empty list rather than an exception.
        /// </summary>
        public static List<Element> PromptUserToSelectInModelMulti(UIDocument uiDoc, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            List<Element> Return = new List<Element>();
            try
            {
                uiDoc.Selection.Elements.Clear();
                IList<Reference> elementReferencesList = uiDoc.Selection.PickObjects(objectType, selectionFilter, statusPrompt);
                foreach (Reference elRef in elementReferencesList)
                {
                    if (elRef != null)
                    {
                        Element el = uiDoc.Document.GetElement(elRef);
                        if (el != null)
                        {
                            Return.Add(el);
                        }
                    }
                }
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" PromptUserToSelectInModelMulti(UIDocument uiDoc,  ", exc); }
            return Return;
        }

        /// <summary>
        /// Repeats single picks until PickObject throws, which is how Escape ends the loop, and
        /// collects the distinct elements picked so far. With a null filter the unfiltered
        /// PickObject is used. For example, picking A, B, A and then pressing Escape returns [A,
        /// B].
        /// </summary>
        public static List<Element> PromptUserToSelectInModelMultiEscape(UIDocument uiDoc, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            List<Element> Return = new List<Element>();
            try
            {
                uiDoc.Selection.Elements.Clear();
                while (true)
                {
                    // This inner catch, not the outer one, is what normally ends the loop. Any
                    // exception from a pick, including cancellation, breaks out and keeps the
                    // elements already collected.
                    try
                    {
                        Reference elementReference = null;
                        if (selectionFilter != null)
                        {
                            elementReference = uiDoc.Selection.PickObject(ObjectType.Element, selectionFilter, statusPrompt);
                        }
                        else
                            elementReference = uiDoc.Selection.PickObject(ObjectType.Element, statusPrompt);

                        var selectedElement = uiDoc.Document.GetElement(elementReference);
                        // Duplicates are detected by comparing Ids against every element kept so
                        // far, so re-picking an element does not add it twice. The check is a
                        // linear scan per pick.
                        if (!Return.Any(x => x.Id == selectedElement.Id))
                        {
                            Return.Add(selectedElement);
                        }
                    }
                    catch (Exception exc) { DebugUtilities.WriteLine(exc); break; }
                }
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" PromptUserToSelectInModelMulti(UIDocument uiDoc,  ", exc); }

            return Return;
        }

        /// <summary>
        /// Convenience overload that passes a null filter, so the loop above uses the unfiltered
        /// PickObject.
        /// </summary>
        public static List<Element> PromptUserToSelectInModelMultiEscape(UIDocument uiDoc, ObjectType objectType, string statusPrompt)
        {
            return PromptUserToSelectInModelMultiEscape(uiDoc, objectType, null, statusPrompt);
        }

        /// <summary>
        /// Reports Escape through the ref flag. canceled is set to true only for
        /// OperationCanceledException; other failures are logged and leave it untouched. Because
        /// the flag is ref, the caller must initialise it, usually to false, before the call. The
        /// result is null in both failure cases.
        /// </summary>
        public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            Element Return = null;
            try
            {
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                Reference elRef = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
                if (elRef != null)
                    return commandData.Application.ActiveUIDocument.Document.GetElement(elRef);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
            {
                DebugUtilities.WriteLine(" Operation Canceled:  ", ex);
                canceled = true;
                return Return;
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }

            return Return;
        }

        /// <summary>
        /// Same as the pick above but without the cancel flag, and clearing the selection first is
        /// optional. Callers cannot tell Escape apart from any other failure because both return
        /// null.
        /// </summary>
        public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, bool clearBeforeSelection = true)
        {
            Element Return = null;
            try
            {
                if (clearBeforeSelection)
                    commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                Reference elRef = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
                if (elRef != null)
                    return commandData.Application.ActiveUIDocument.Document.GetElement(elRef);
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }

            return Return;
        }

        /// <summary>
        /// Also returns, through pickedPoint, the model point where the user clicked, read from the
        /// reference's GlobalPoint. pickedPoint is set to null before the try because an out
        /// parameter must be assigned on every path, including the catch.
        /// </summary>
        public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, 
                string statusPrompt, out XYZ pickedPoint, bool clearBeforeSelection = true)
        {
            pickedPoint = null;
            Element Return = null;
            try
            {
                if (clearBeforeSelection)
                    commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                Reference elRef = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
                if (elRef != null)
                {
                    pickedPoint = elRef.GlobalPoint;
                    return commandData.Application.ActiveUIDocument.Document.GetElement(elRef);
                }
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }

            return Return;
        }

        /// <summary>
        /// Unfiltered pick through ExternalCommandData. It always clears the active document's
        /// selection first and returns null on Escape or error.
        /// </summary>
        public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, string statusPrompt)
        {
            Element Return = null;
            try
            {
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                Reference elRef = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, statusPrompt);
                if (elRef != null)
                {
                    return commandData.Application.ActiveUIDocument.Document.GetElement(elRef);
                }
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }
            return Return;
        }

        /// <summary>
        /// Returns the raw Reference instead of an Element, so callers keep geometry or sub-element
        /// information that GetElement would discard. It does not clear the selection and returns
        /// null on Escape or error.
        /// </summary>
        public static Reference PromptUserToSelectInModelReference(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            try
            {
                return commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }
            return null;
        }

        /// <summary>
        /// Resolves the active UIDocument from the command data and forwards to the UIDocument
        /// overload, which carries the cancel logic.
        /// </summary>
        public static Reference PromptUserToSelectInModelReference(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            UIDocument uiDocument = commandData.Application.ActiveUIDocument;
            return PromptUserToSelectInModelReference(uiDocument, objectType, selectionFilter, statusPrompt, ref canceled);
        }

        /// <summary>
        /// Wraps the Document in a new UIDocument and forwards, so the pick happens in that
        /// document's UI. This lets code that holds only a Document still prompt.
        /// </summary>
        public static Reference PromptUserToSelectInModelReference(Document document, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            UIDocument uiDocument = new UIDocument(document);

            return PromptUserToSelectInModelReference(uiDocument, objectType, selectionFilter, statusPrompt, ref canceled);
        }

        /// <summary>
        /// Core reference pick shared by the two overloads above. Escape sets canceled to true and
        /// returns null. Other exceptions are logged, return null and leave canceled as the caller
        /// set it.
        /// </summary>
        public static Reference PromptUserToSelectInModelReference(UIDocument uiDocument, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            try
            {
                return uiDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                canceled = true;
                return null;
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }
            return null;
        }

        /// <summary>
        /// Keeps prompting until the picked element has a string parameter whose value equals
        /// valueForCheck, ignoring case; for example, "Opening" matches "OPENING". Picks that fail
        /// the check just start another prompt. The loop ends only on a match or on an exception
        /// such as Escape, which returns null.
        /// </summary>
        public static Element PromptUserToSelectInModelWithParameterCheck(ExternalCommandData commandData,
           ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, BuiltInParameter builtInParameter, string valueForCheck)
        {
            try
            {
                while (true)
                {
                    Reference elRef = commandData.Application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
                    if (elRef == null)
                    {
                        break;
                    }
                    Element el = commandData.Application.ActiveUIDocument.Document.GetElement(elRef);
                    if (el != null)
                    {
                        var par = el.get_Parameter(builtInParameter);
                        // The instance parameter is tested first. Only if it does not match, and
                        // the element is a FamilyInstance, is the same parameter read from its
                        // FamilySymbol, so a type-level value also counts as a match.
                        if (par != null && par.StorageType == StorageType.String && par.AsString() != null && par.AsString().ToLower().Equals(valueForCheck.ToLower()))
                        {
                            return el;
                        }
                        if (el is FamilyInstance)
                        {
                            var symb = (el as FamilyInstance).Symbol;
                            par = symb.get_Parameter(builtInParameter);
                            if (par != null && par.StorageType == StorageType.String && par.AsString() != null && par.AsString().ToLower().Equals(valueForCheck.ToLower()))
                            {
                                return el;
                            }
                        }
                    }
                }
            }

            catch (Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }

            return null;
        }

        /// <summary>
        /// Forwards to the UIDocument overload using the active document.
        /// </summary>
        public static bool IsMultipleCategoriesSelected(ExternalCommandData commandData)
        {
            return IsMultipleCategoriesSelected(commandData.Application.ActiveUIDocument);
        }

        /// <summary>
        /// Remembers the first category seen and returns true as soon as an element of a different
        /// category id appears. For example, wall, wall, door returns true at the door. Elements
        /// with no category are ignored, so an empty selection, or one with a single category,
        /// returns false.
        /// </summary>
        public static bool IsMultipleCategoriesSelected(UIDocument activeUiDocument)
        {
            Category cat = null;
            foreach (Element el in activeUiDocument.Selection.Elements)
            {
                if (el != null && el.Category != null)
                {
                    if (cat == null)
                    {
                        cat = el.Category;
                    }
                    else
                        if (cat.Id != el.Category.Id) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the current selection into a list, keeping only non-null elements that have a
        /// category.
        /// </summary>
        public static List<Element> GetElementsFromSelection(UIDocument activeUiDocument)
        {
            List<Element> Return = new List<Element>();
            foreach (Element el in activeUiDocument.Selection.Elements)
            {
                if (el != null && el.Category != null)
                {
                    Return.Add(el);
                }
            }
            return Return;
        }

        /// <summary>
        /// catIds holds integer category ids, compared with Category.Id.IntegerValue, so callers
        /// can pass (int)BuiltInCategory values such as those built in
        /// GetSelectedFamilyInsatncesOrPrompt.
        /// </summary>
        public static List<Element> GetElementsFromSelection(UIDocument activeUiDocument, ICollection<int> catIds)
        {
            List<Element> Return = new List<Element>();
            foreach (Element el in activeUiDocument.Selection.Elements)
            {
                if (el != null && el.Category != null && catIds.Contains(el.Category.Id.IntegerValue))
                {
                    Return.Add(el);
                }
            }
            return Return;
        }


        /// <summary>
        /// Keeps the selected elements that the filter allows. The try wraps the whole loop, so if
        /// AllowElement throws, the elements accepted before that point are returned and the rest
        /// are not examined.
        /// </summary>
        public static List<Element> GetElementsFromSelection(UIDocument activeUiDocument, ISelectionFilter filter)
        {
            List<Element> Return = new List<Element>();
            try
            {
                foreach (Element el in activeUiDocument.Selection.Elements)
                {
                    if (el != null && el.Category != null && filter.AllowElement(el))
                    {
                        Return.Add(el);
                    }
                }
            }
            catch
            {
            }
            return Return;
        }
        //return all familyinstances from selection
        public static List<FamilyInstance> GetFamilyInstancesFromSelection(UIDocument activeUiDocument, ICollection<int> catIds)
        {
            // Same category test as GetElementsFromSelection, with a further type test. Elements
            // that match the category but are not FamilyInstance, such as system-family walls, are
            // dropped.
            List<FamilyInstance> Return = new List<FamilyInstance>();
            foreach (Element el in activeUiDocument.Selection.Elements)
            {
                if (el != null && el.Category != null && catIds.Contains(el.Category.Id.IntegerValue))
                {
                    if (el is FamilyInstance)
                    {
                        Return.Add(el as FamilyInstance);
                    }
                }
            }
            return Return;
        }

        /// <summary>
        /// Filter version of the FamilyInstance reader. A throwing filter ends the scan early and
        /// returns the partial list, as in the element version.
        /// </summary>
        public static List<FamilyInstance> GetFamilyInstancesFromSelection(UIDocument activeUiDocument, ISelectionFilter filter)
        {
            List<FamilyInstance> Return = new List<FamilyInstance>();
            try
            {
                foreach (Element el in activeUiDocument.Selection.Elements)
                {
                    if (el != null && el.Category != null && filter.AllowElement(el))
                    {
                        if (el is FamilyInstance)
                        {
                            Return.Add(el as FamilyInstance);
                        }
                    }
                }
            }
            catch
            {
            }
            return Return;
        }

        /// <summary>
        /// Returns the selected instances of builtinCategory when there are any. Otherwise the user
        /// picks one element, limited by a SelectionFilter.ElementCategoryFilter on that category.
        /// The result is either every matching selected instance or at most one picked instance,
        /// and it is empty on Escape.
        /// </summary>
        public static List<FamilyInstance> GetSelectedFamilyInsatncesOrPrompt(UIDocument uiDoc, BuiltInCategory builtinCategory, string message)
        {
            // This empty list is replaced by the next assignment; the returned list is the one
            // built by GetFamilyInstancesFromSelection.
            var source = new List<FamilyInstance>();
            source = GetFamilyInstancesFromSelection(uiDoc, new List<int>()
            {
                (int)builtinCategory
            });
            if (source.Count == 0)
            {
                // The four-argument overload used here clears the current selection before
                // prompting.
                Element element = SelectionUtils.PromptUserToSelectInModel(uiDoc, ObjectType.Element, new SelectionFilter.ElementCategoryFilter(new BuiltInCategory[1]
                {
                  builtinCategory
                }, true), message);
                if (element != null && element is FamilyInstance)
                    source.Add(element as FamilyInstance);
            }
            return source;
        }

        /// <summary>
        /// Filter version: the same filter both screens the current selection and restricts what
        /// the fallback pick may return. A picked element that is not a FamilyInstance is
        /// discarded.
        /// </summary>
        public static List<FamilyInstance> GetSelectedFamilyInsatncesOrPrompt(UIDocument uiDoc, ISelectionFilter filter, string message)
        {
            var source = GetFamilyInstancesFromSelection(uiDoc, filter);
            if (source.Count == 0)
            {
                Element element = PromptUserToSelectInModel(uiDoc, ObjectType.Element, filter, message);
                if (element != null && element is FamilyInstance)
                    source.Add(element as FamilyInstance);
            }
            return source;
        }

        /// <summary>
        /// Same selection-or-prompt pattern for plain elements. Any element the filter allows is
        /// kept, so no type test is applied.
        /// </summary>
        public static List<Element> GetSelectedElementsOrPrompt(UIDocument uiDoc, ISelectionFilter filter, string message)
        {
            var source = GetElementsFromSelection(uiDoc, filter);
            if (source.Count == 0)
            {
                Element element = PromptUserToSelectInModel(uiDoc, ObjectType.Element, filter, message);
                if (element != null)
                    source.Add(element);
            }
            return source;
        }

        /// <summary>
        /// Despite the wording, this keeps, rather than removes, the selected elements whose
        /// category id is in categoryIds. Elements with no category are always dropped.
        /// </summary>
        public static List<Element> FilterOutElementsFromSelection(ExternalCommandData commandData, ICollection<int> categoryIds)
        {
            List<Element> Return = new List<Element>();
            ElementSet elSet = commandData.Application.ActiveUIDocument.Selection.Elements;
            foreach (Element el in elSet)
            {
                if (el != null && el.Category != null)
                {
                    if (categoryIds.Contains(el.Category.Id.IntegerValue))
                    {
                        Return.Add(el);
                    }
                }
            }
            return Return;
        }

        /// <summary>
        /// Uses the selection only when it holds exactly one categorized element. For example, two
        /// selected elements, or none, lead to a prompt with the localized
        /// "messageSelectElementInSpace" text. That prompt uses the overload that does not clear
        /// the selection.
        /// </summary>
        public static Element GetElementInSpace(UIDocument uiDoc)
        {
            Element Return = null;
            var elements = GetElementsFromSelection(uiDoc);
            if (elements.Count() == 1)
            {
                Return = elements[0];
            }
            if (Return == null)
            {
                Return = PromptUserToSelectInModel(uiDoc, ObjectType.Element, Localization.GetString("messageSelectElementInSpace"));
            }
            return Return;
        }

        /// <summary>
        /// Shows a CategoryBrowserForm set up for picking a type of one category, with only OK and
        /// Close visible. It returns the chosen element as a FamilySymbol, or null if the dialog is
        /// not confirmed or the chosen element is not a FamilySymbol.
        /// </summary>
        public static FamilySymbol PromptUserToSelectFamilySymbol(ExternalCommandData commandData, BuiltInCategory category, string formCaption)
        {
            FamilySymbol Return = null;

            CategoryBrowserForm cBForm = new CategoryBrowserForm();
            cBForm.ShowKeepOldDimensionsCheckBox(false);
            cBForm.buttonEditFamilySetVisible(false);
            cBForm.buttonCloseVisible(true);
            cBForm.buttonOkVisible(true);

            // The document's category table is indexed by BuiltInCategory, and the form is
            // initialised with that category's id.
            var cat = commandData.Application.ActiveUIDocument.Document.Settings.Categories[category];
            cBForm.InitializeForTypeChange(commandData, cat.Id);
            cBForm.Text = formCaption;
            // SelectedElementId is read only after the dialog returns OK, because && stops at the
            // first false test.
            if (cBForm.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                cBForm.SelectedElementId != null)
            {
                var element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, cBForm.SelectedElementId);
                return element as FamilySymbol;
            }

            return Return;
        }

        /// <summary>
        /// Same dialog as PromptUserToSelectFamilySymbol, plus a visible type-name configuration
        /// button. It also sets an OpeningsTypeNamingController and passes in the given
        /// CategoryBrowserController through SetCBC after initialisation.
        /// </summary>
        public static FamilySymbol PromptUserToSelectFamilySymbolOpening(ExternalCommandData commandData, BuiltInCategory category, string formCaption, CategoryBrowserController cbc)
        {
            FamilySymbol Return = null;

            CategoryBrowserForm cBForm = new CategoryBrowserForm();
            cBForm.ShowKeepOldDimensionsCheckBox(false);
            cBForm.buttonEditFamilySetVisible(false);
            cBForm.buttonCloseVisible(true);
            cBForm.buttonOkVisible(true);
            cBForm.buttonTypeNameConfigurationVisible(true);
            cBForm.TypeNamingController = new OpeningsTypeNamingController();

            var cat = commandData.Application.ActiveUIDocument.Document.Settings.Categories[category];
            cBForm.InitializeForTypeChange(commandData, cat.Id);
            cBForm.Text = formCaption;

            cBForm.SetCBC(cbc);

            if (cBForm.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                cBForm.SelectedElementId != null)
            {
                var element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, cBForm.SelectedElementId);
                return element as FamilySymbol;
            }

            return Return;
        }

        /// <summary>
        /// Shows the browser restricted to the families whose ids are in familyIdHash, through
        /// InitializeForSpecifiedFamilies, and returns the chosen FamilySymbol or null.
        /// </summary>
        public static FamilySymbol PromptToSelectFamilySymbol(ExternalCommandData commandData, string formCaption, HashSet<ElementId> familyIdHash)
        {
            FamilySymbol Return = null;

            

            CategoryBrowserForm cBForm = new CategoryBrowserForm();
            cBForm.ShowKeepOldDimensionsCheckBox(false);
            cBForm.buttonEditFamilySetVisible(false);
            cBForm.buttonCloseVisible(true);
            cBForm.buttonOkVisible(true);
            cBForm.InitializeForSpecifiedFamilies(commandData, familyIdHash);
            cBForm.Text = formCaption;
            if (cBForm.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                cBForm.SelectedElementId != null)
            {
                var element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, cBForm.SelectedElementId);
                return element as FamilySymbol;
            }

            return Return;
        }

        

        /// <summary>
        /// Opens the browser over family types for the categories of the current selection, minus
        /// excludeCategories. For example, a selection of walls and doors with doors excluded
        /// leaves only walls. The returned symbol is null unless the dialog is confirmed on a
        /// FamilySymbol.
        /// </summary>
        public static FamilySymbol PromptToSelectFamilySybolFromAllCategories(ExternalCommandData commandData, string formCaption, List<int> excludeCategories = null)
        {
            FamilySymbol Return = null;

            CategoryBrowserForm cBForm = new CategoryBrowserForm();
            cBForm.ShowKeepOldDimensionsCheckBox(false);
            cBForm.buttonEditFamilySetVisible(false);
            cBForm.buttonCloseVisible(true);
            cBForm.buttonOkVisible(true);
            var ids = new HashSet<ElementId>();
            HashSet<BuiltInCategory> selectedCategory = new HashSet<BuiltInCategory>();

            if (commandData != null && commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                foreach (Element el in commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    if (el != null && el.Category != null && el.Category.Id != null)
                    {
                        try
                        {
                            // Each selected element's category id is cast to BuiltInCategory and
                            // recorded once in the hash set.
                            var cat = (BuiltInCategory)el.Category.Id.IntegerValue;
                            if (!selectedCategory.Contains(cat))
                            {
                                selectedCategory.Add(cat);
                            }
                        }
                        catch { }
                    }
                }
            }
            if (excludeCategories != null)
            {
                foreach (var c in excludeCategories)
                {
                    try
                    {
                        // excludeCategories holds integer ids that are cast the same way, so
                        // removal matches on the same enum values.
                        selectedCategory.Remove((BuiltInCategory)c);
                    }
                    catch { }
                }
            }

            // ids starts empty and is filled by FillCategories through ref. Initialize then
            // receives that set, so the form shows what FillCategories produced from the selected
            // categories and the exclusion list.
            CategoryBrowserForm.FillCategories(commandData.Application.ActiveUIDocument.Document, ref ids,
                    selectedCategory, excludeCategories);
            cBForm.Initialize(commandData, ids);
            cBForm.Text = formCaption;
            
            if (cBForm.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                cBForm.SelectedElementId != null)
            {
                var element = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, cBForm.SelectedElementId);
                Return = element as FamilySymbol;
            }
            
            return Return;
        }

        /// <summary>
        /// Looks at the document's selected elements first. If more than one is selected, it
        /// returns null without prompting. If one is selected and the filter allows it, that
        /// element is returned. Otherwise the user is prompted with promtMessage, or with the
        /// localized "globalCaptionSelectElement" text when promtMessage is empty. For example, one
        /// selected wall with a filter that allows walls returns the wall directly.
        /// </summary>
        public static Element GetElementFromSelectionOrPrompt(Document doc, ISelectionFilter filter, string promtMessage = null)
        {
            try
            {
                var els = ElementInfoCS.GetElementsSelected(doc);
                if (els.Count > 1)
                    return null;
                Element selectedElementRet = null;
                if (els != null && els.Count > 0)
                {
                    foreach (var el in els)
                    {
                        if (filter.AllowElement(el))
                        {
                            return el;
                        }
                    }
                }
                if (selectedElementRet == null)
                {
                    string message = Localization.GetString("globalCaptionSelectElement");

                    if (!string.IsNullOrEmpty(promtMessage))
                        message = promtMessage;

                    // The prompt uses a new UIDocument over doc and the filtered overload, which
                    // clears the current selection before the pick.
                    var selectedElement = PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element,
                        filter, message);
                    if (selectedElement != null)
                        selectedElementRet = selectedElement;
                }

                return selectedElementRet;
            }
            catch(Exception exc) { DebugUtilities.WriteLine(" aaaa  ", exc); }

            return null;
        }

        /// <summary>
        /// Asks the user to click a point using the given snap types, with no snapping by default.
        /// A null uiDocument, Escape or any error returns null.
        /// </summary>
        public static XYZ PromptUserToPickPoint(UIDocument uiDocument, string statusPrompt = "", ObjectSnapTypes objectSnapType = ObjectSnapTypes.None)
        {
            try
            {
                if (uiDocument != null)
                {
                    return uiDocument.Selection.PickPoint(objectSnapType, statusPrompt);
                }
                  
            }
            catch (Exception exc) { DebugUtilities.WriteLine("  public static XYZ PromptUserToPickPoint  ", exc); }

            return null;
        }

        /// <summary>
        /// For each category id, collects the element types in the document and keeps the ids of
        /// those FamilySymbols whose hosting behavior, read through
        /// ElementInfoCS.GetFamilyHostingBehavior, is anything other than Wall. Types that are not
        /// FamilySymbol are ignored, and each category is collected with its own
        /// FilteredElementCollector.
        /// </summary>
        public static HashSet<ElementId> FilterOutByFamilyHostingBehaviour(HashSet<ElementId> categoryHash, Document doc)
        {
            HashSet<ElementId> Return = new HashSet<ElementId>();
            foreach (var categoryId in categoryHash)
            {
                var collector = new FilteredElementCollector(doc);
                var colFamilySymbols = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
                foreach (var familySymbolItem in colFamilySymbols)
                {
                    if (familySymbolItem is FamilySymbol)
                    {
                        var familySymbol = (FamilySymbol)familySymbolItem;
                        var hostBehaviour = ElementInfoCS.GetFamilyHostingBehavior(familySymbol);
                        if (hostBehaviour != FamilyHostingBehavior.Wall)
                        {
                            Return.Add(familySymbol.Id);
                        }
                    }
                }
            }

            return Return;
        }

        /// <summary>
        /// Keeps FamilySymbol ids whose hosting behavior is in includeHostingBehaviour, so an empty
        /// list returns an empty set. A symbol whose check throws is skipped and the rest still
        /// count. An exception outside that inner try is logged, and the ids gathered up to then
        /// are returned.
        /// </summary>
        public static HashSet<ElementId> FilterOutByFamilyHostingBehaviour(HashSet<ElementId> categoryHash, Document doc,
            List<FamilyHostingBehavior> includeHostingBehaviour)
        {
            HashSet<ElementId> Return = new HashSet<ElementId>();
            try
            {
                foreach (var categoryId in categoryHash)
                {
                    var collector = new FilteredElementCollector(doc);
                    var colFamilySymbols = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
                    foreach (var familySymbolItem in colFamilySymbols)
                    {
                        try
                        {
                            if (familySymbolItem is FamilySymbol)
                            {
                                var familySymbol = (FamilySymbol)familySymbolItem;
                                var hostBehaviour = ElementInfoCS.GetFamilyHostingBehavior(familySymbol);
                                if (includeHostingBehaviour.Contains(hostBehaviour))
                                {
                                    Return.Add(familySymbol.Id);
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception exc) { DebugUtilities.WriteLine("   FilterOutByFamilyHostingBehaviour(HashSet<ElementId> categoryHash, Document doc, List<FamilyHostingBehavior> excludeHostingBehaviour)  ", exc); }

            return Return;
        }

    }
}
