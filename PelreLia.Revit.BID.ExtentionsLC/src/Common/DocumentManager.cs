/*
 * Static helpers for a Revit add-in that find a host document's linked documents, collect
 * categories, elements, levels, views and families across those documents, and handle placement,
 * regeneration and showing or selecting elements in the UI. Linked documents are found in two
 * steps: GetLinkedDocumentsInstances collects the link instances in the host, and the name of each
 * instance's type is then matched against the Title of every document open in the application.
 * GetAllDocuments and GetAllDocumentsInformation add the host to those results, and most of the
 * collection methods then run over the combined list. No state is kept between calls, and every
 * method reads the model afresh. Many methods catch exceptions and return null, false or a partial
 * result instead of throwing, so callers must check what they get back.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;

#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// Stateless holder of static helpers. Nothing is cached, so each call runs its
    /// FilteredElementCollector queries again.
    /// </summary>
    public class DocumentManager
    {
        /// <summary>
        /// Treats two documents as the same when their PathName strings are equal. The active UI
        /// document is read from the application on every call.
        /// </summary>
        public static bool IsActiveUIDocument(UIApplication application, Document document)
        {
            return document.PathName == application.ActiveUIDocument.Document.PathName;
        }

        /// <summary>
        /// Compares the PathName of the child with the PathName of the main document, so two
        /// different Document objects for the same saved file count as a match.
        /// </summary>
        public static bool IsActiveUIDocument(Document documentMain, Document documentChild)
        {
            return documentChild.PathName == documentMain.PathName;
        }

        /// <summary>
        /// Builds the list of linked documents by name. Every link instance in the host contributes
        /// the Name of its ElementType, and then every document open in the application whose Title
        /// appears among those names is returned. A link type named "Structure" matches an open
        /// document titled "Structure". A link whose document is not open in the application is
        /// left out.
        /// </summary>
        public static List<Document> GetLinkedDocuments(Document document)
        {
            List<string> linkedNames = new List<string>();

            foreach (var instance in GetLinkedDocumentsInstances(document))
            {
                var typeID = instance.GetTypeId();
                // Only instances that report a type id get looked up. A failed lookup or cast here
                // is not caught in this method.
                if (typeID != null)
                {
                    var type = ElementInfoCS.GetElement(document, typeID) as ElementType;

                    linkedNames.Add(type.Name);
                }
            }

            List<Document> linkedDocuments = new List<Document>();

            // Application.Documents holds every open document, so the result follows what is open.
            // The result keeps the order of that collection, not the order of the link instances.
            foreach (Document doc in document.Application.Documents)
            {
                if (linkedNames.Contains(doc.Title))
                {
                    linkedDocuments.Add(doc);
                }
            }

            return linkedDocuments;
        }

        /// <summary>
        /// Maps each link type name to the first link instance found with that name. The overload
        /// below then pairs every open document whose Title matches with that single instance. A
        /// document that is linked more than once therefore gets one entry here.
        /// </summary>
        public static List<LinkedDocumentInformation> GetLinkedDocumentsInformation(Document document)
        {
            Dictionary<string, Instance> linkedNames = new Dictionary<string, Instance>();

            foreach (var instance in GetLinkedDocumentsInstances(document))
            {
                var typeID = instance.GetTypeId();
                if (typeID != null)
                {
                    var type = ElementInfoCS.GetElement(document, typeID) as ElementType;

                    // A failure for one instance, for example when the looked-up element is not an
                    // ElementType, is swallowed so the remaining links are still processed.
                    try
                    {

                        // The first instance wins. Later instances of the same link type are
                        // skipped, not overwritten.
                        if (!linkedNames.ContainsKey(type.Name))
                        {
                            linkedNames.Add(type.Name, instance as Instance);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return GetLinkedDocumentsInformation(document, linkedNames);
        }

        /// <summary>
        /// Creates one LinkedDocumentInformation for each open document whose Title is a key in
        /// linkedInstances, paired with the instance stored under that key. Keys with no open
        /// document produce nothing.
        /// </summary>
        public static List<LinkedDocumentInformation> GetLinkedDocumentsInformation(Document document, Dictionary<string, Instance> linkedInstances)
        {
            List<LinkedDocumentInformation> linkedInfos = new List<LinkedDocumentInformation>();

            foreach (Document doc in document.Application.Documents)
            {
                if (linkedInstances.ContainsKey(doc.Title))
                {
                    linkedInfos.Add(new LinkedDocumentInformation(doc, linkedInstances[doc.Title]));
                }
            }

            return linkedInfos;
        }

        /// <summary>
        /// Works like the overload above, but adds one entry for each instance in the list under a
        /// matching Title. A document placed three times therefore yields three entries that share
        /// the same Document.
        /// </summary>
        public static List<LinkedDocumentInformation> GetLinkedDocumentsInformation(Document document, Dictionary<string, List<Instance>> linkedInstances)
        {
            List<LinkedDocumentInformation> linkedInfos = new List<LinkedDocumentInformation>();

            foreach (Document doc in document.Application.Documents)
            {
                if (linkedInstances.ContainsKey(doc.Title))
                {
                    foreach (Instance instance in linkedInstances[doc.Title])
                    {
                        linkedInfos.Add(new LinkedDocumentInformation(doc, instance));
                    }
                }
            }

            return linkedInfos;
        }

        /// <summary>
        /// Groups link instances by the name of their link type, so repeated placements of one link
        /// end up in one list. Null elements, elements without a category, elements outside the
        /// Revit-links category and elements that are not Instance objects are skipped. A null
        /// input list gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, List<Instance>> GetLinkedDocumentsFromLinkElements(IList<Element> linkElements, Document currentDocument)
        {
            Dictionary<string, List<Instance>> linkedNames = new Dictionary<string, List<Instance>>();

            if (linkElements != null)
            {
                foreach (var element in linkElements)
                {
                    if (element != null && element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RvtLinks)
                    {
                        var linkInstance = element as Instance;

                        if (linkInstance != null)
                        {
                            var typeID = linkInstance.GetTypeId();
                            if (typeID != null)
                            {
                                // The type is looked up in currentDocument, so linkElements are
                                // expected to belong to that document.
                                var type = ElementInfoCS.GetElement(currentDocument, typeID) as ElementType;

                                try
                                {
                                    if (!linkedNames.ContainsKey(type.Name))
                                    {
                                        linkedNames.Add(type.Name, new List<Instance>() { linkInstance });
                                    }
                                    else
                                    {
                                        var list = linkedNames[type.Name];
                                        // An instance whose Id is already in the list is not added
                                        // again, so passing the same element twice does not
                                        // duplicate it.
                                        if (!list.Any(x => x.Id == linkInstance.Id))
                                        {
                                            linkedNames[type.Name].Add(linkInstance);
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
            }

            return linkedNames;
        }

        /// <summary>
        /// Returns the linked-document entries followed by one entry for the host itself. The host
        /// entry has a null instance, which is how later lookups such as GetLinkedDocument tell it
        /// apart. Any failure is logged and null is returned.
        /// </summary>
        public static List<LinkedDocumentInformation> GetAllDocumentsInformation(Document document)
        {
            try
            {
                List<LinkedDocumentInformation> linkedInfos = GetLinkedDocumentsInformation(document);
                linkedInfos.Add(new LinkedDocumentInformation(document, null));

                return linkedInfos;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetAllDocumentsInformation(Document document)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the open linked documents with the host appended as the last item.
        /// </summary>
        public static List<Document> GetAllDocuments(Document document)
        {
            List<Document> linkedDocuments = GetLinkedDocuments(document);
            linkedDocuments.Add(document);
            return linkedDocuments;
        }

        /// <summary>
        /// Same as GetAllDocuments(Document), except that curentDocFirst = true puts the host at
        /// index 0 instead of at the end.
        /// </summary>
        public static List<Document> GetAllDocuments(Document document, bool curentDocFirst)
        {
            List<Document> linkedDocuments = GetLinkedDocuments(document);
            if (curentDocFirst)
            {
                linkedDocuments.Insert(0, document);
            }
            else
            {
                linkedDocuments.Add(document);
            }
            return linkedDocuments;
        }

        /// <summary>
        /// Searches the host and its open linked documents for the first one whose PathName equals
        /// documentPathName, and returns null when none matches.
        /// </summary>
        public static Document GetDocument(Document document, string documentPathName)
        {
            List<Document> documents = GetAllDocuments(document);

            foreach (var doc in documents)
            {
                if (doc.PathName == documentPathName)
                {
                    return doc;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every element in the Revit-links category whose class is Instance. These are
        /// the placed links that the name-matching methods above start from.
        /// </summary>
        public static List<Element> GetLinkedDocumentsInstances(Document document)
        {
            FilteredElementCollector linksCollector = new FilteredElementCollector(document);
            linksCollector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance));

            return linksCollector.ToElements().ToList();
        }

        /// <summary>
        /// Collects category names from element instances that are not view-specific. An element
        /// qualifies when it has a category and at least one parameter, and either its category has
        /// material quantities or it has a creation phase. justInActiveDocument limits the search
        /// to the given document; otherwise the host and its open links are searched.
        /// </summary>
        public static Dictionary<string, Category> GetAllCategories(Document document, bool justInActiveDocument)
        {
            try
            {
                Dictionary<string, Category> categoriesToAdd = new Dictionary<string, Category>();

                List<Document> documents = new List<Document>();

                if (justInActiveDocument)
                {
                    documents.Add(document);
                }
                else
                {
                    documents = GetAllDocuments(document);
                }

                foreach (var doc in documents)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    var elements = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                    foreach (var elem in elements)
                    {
                        if (elem.Category != null && 0 < elem.Parameters.Size)
                        {
                            if (elem.Category.HasMaterialQuantities || elem.PhaseCreated != null)
                            {
                                // Categories are keyed by Name, so the first category met with a
                                // given name is kept and later ones with the same name are
                                // ignored.
                                if (!categoriesToAdd.ContainsKey(elem.Category.Name))
                                {
                                    categoriesToAdd.Add(elem.Category.Name, elem.Category);
                                }
                            }
                        }
                    }
                }

                // The dictionary is built from the entries sorted by category name with the
                // default string comparer. Any exception during collection leads to a null return.
                return categoriesToAdd.OrderBy(kv => kv.Key)
                                      .ToDictionary(k => k.Key, k => k.Value);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Collects the elements that pass the same category test as GetAllCategories. It also
        /// takes elements that fail that test but have a LocationPoint or LocationCurve. An element
        /// with some other Location type, or with no Location, is left out.
        /// </summary>
        public static HashSet<Element> GetAllElementFromModel(Document document, bool justInActiveDocument)
        {
            try
            {
                HashSet<Element> elementsToAdd = new HashSet<Element>();

                List<Document> documents = new List<Document>();

                if (justInActiveDocument)
                {
                    documents.Add(document);
                }
                else
                {
                    documents = GetAllDocuments(document);
                }

                foreach (var doc in documents)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    var elements = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();

                    foreach (var elem in elements)
                    {
                        if (elem.Category != null && 0 < elem.Parameters.Size)
                        {
                            if (elem.Category.HasMaterialQuantities || elem.PhaseCreated != null)
                            {
                                elementsToAdd.Add(elem);
                                // An element accepted by the category test skips the location
                                // checks below.
                                continue;
                            }
                        }

                        if (elem.Location != null)
                        {
                            LocationPoint locationPoint = null;
                            LocationCurve locationCurve = null;

                            // Each cast sits in its own try, so a failure in one cast does not
                            // prevent the other from being tried.
                            try
                            {
                                locationPoint = elem.Location as LocationPoint;
                            }
                            catch
                            {
                            }

                            try
                            {
                                locationCurve = elem.Location as LocationCurve;
                            }
                            catch
                            {
                            }

                            if (locationCurve != null || locationPoint != null)
                            {
                                elementsToAdd.Add(elem);
                            }
                        }
                    }
                }

                return elementsToAdd;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Shortcut that always searches the host plus its open links and discards the collected
        /// elements.
        /// </summary>
        public static Dictionary<string, Category> GetAllCategories(HashSet<int> categories, Document document, bool isElementType)
        {
            List<Element> elements = new List<Element>();
            return GetAllCategories(categories, document, false, isElementType, ref elements);
        }

        /// <summary>
        /// Returns the categories found among elements whose category id is in the categories set,
        /// keyed by category name. The elements ref parameter is replaced with a new list and
        /// filled with every matching element from every document searched. isElementType chooses
        /// whether element types or element instances are collected. On an exception null is
        /// returned, and elements keeps whatever was added before the failure.
        /// </summary>
        public static Dictionary<string, Category> GetAllCategories(HashSet<int> categories, Document document, bool justInActiveDocument, bool isElementType, ref List<Element> elements)
        {
            try
            {
                List<Document> documents = new List<Document>();

                if (justInActiveDocument)
                {
                    documents.Add(document);
                }
                else
                {
                    documents = GetAllDocuments(document);
                }

                Dictionary<string, Category> categoriesToAdd = new Dictionary<string, Category>();
                elements = new List<Element>();

                foreach (var doc in documents)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    IList<Element> elementsInDoc = null;
                    if (isElementType == false)
                    {
                        elementsInDoc = collector.WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElements();
                    }
                    else
                    {
                        elementsInDoc = collector.WhereElementIsElementType().WhereElementIsViewIndependent().ToElements();
                    }

                    foreach (var elem in elementsInDoc)
                    {
                        if (elem != null && elem.Category != null && categories.Contains(elem.Category.Id.IntegerValue))
                        {
                            if (!categoriesToAdd.ContainsKey(elem.Category.Name))
                            {
                                categoriesToAdd.Add(elem.Category.Name, elem.Category);
                            }
                            // Elements are added for every match, even when their category name
                            // was already recorded.
                            elements.Add(elem);
                        }
                    }
                }

                return categoriesToAdd;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Runs GetCategoryElementInfoCSPartial for each document in turn, appending to the same
        /// list in document order.
        /// </summary>
        public static void GetCategoryPartialElementInfoCS(List<Document> documents, Category category, ref List<ElementInfoCS> list, ElementInfoCS.ElementFieldGroups agregatedGroup)
        {
            foreach (var doc in documents)
            {
                GetCategoryElementInfoCSPartial(doc, category, ref list, agregatedGroup);
            }
        }

        /// <summary>
        /// For every non-type element of the category in one document, creates an ElementInfoCS
        /// with false as its second argument. It then fills the fields for agregatedGroup, passing
        /// a list that holds only this document. Each element is wrapped in its own try, so one
        /// failing element is logged and skipped while the rest are still added.
        /// </summary>
        public static void GetCategoryElementInfoCSPartial(Document document, Category category, ref List<ElementInfoCS> list, ElementInfoCS.ElementFieldGroups agregatedGroup)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfCategoryId(category.Id).WhereElementIsNotElementType();

            foreach (var element in collector)
            {
                try
                {
                    var elementCS = new ElementInfoCS(element, false);

                    List<Document> curDocuments = new List<Document>();
                    curDocuments.Add(document);

                    ElementInfoCS.ElementFieldGroups m_includeBeforeLoading = ElementInfoCS.ElementFieldGroups.None;
                    m_includeBeforeLoading |= ElementInfoCS.ElementFieldGroups.Mechanical;

                    elementCS.InitalizeFieldsByGroups(element, curDocuments, false, agregatedGroup);
                    list.Add(elementCS);
                }
                catch (Exception ex)
                {
                    Utilities.DebugUtilities.WriteLine(" GetCategoryElementInfoCS(Document document, Category category) ", ex);
                }
            }
        }

        /// <summary>
        /// Runs the single-document overload for each document, appending every result to the same
        /// list.
        /// </summary>
        public static void GetCategoryElementInfoCS(List<Document> documents, Category category, ref List<ElementInfoCS> list)
        {
            foreach (var doc in documents)
            {
                GetCategoryElementInfoCS(doc, category, ref list);
            }
        }

        /// <summary>
        /// Adds one ElementInfoCS, created with true as its second argument, for each non-type
        /// element of the category in the document. An element whose construction throws is logged
        /// and left out.
        /// </summary>
        public static void GetCategoryElementInfoCS(Document document, Category category, ref List<ElementInfoCS> list)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfCategoryId(category.Id).WhereElementIsNotElementType();

            foreach (var element in collector)
            {
                try
                {
                    var elementCS = new ElementInfoCS(element, true);
                    list.Add(elementCS);
                }
                catch (Exception ex)
                {
                    Utilities.DebugUtilities.WriteLine(" GetCategoryElementInfoCS(Document document, Category category) ", ex);
                }
            }
        }

        /// <summary>
        /// Turns an integer id into a BuiltInCategory and asks the document's category settings for
        /// it. Any exception from either step gives null.
        /// </summary>
        public static Category GetCategory(Document document, int categoryId)
        {
            try
            {
                BuiltInCategory builtInCategory = GetBuiltInCategory(categoryId);
                return document.Settings.Categories.get_Item(builtInCategory);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Scans every BuiltInCategory value for one whose integer equals the given id, and returns
        /// INVALID when none does. The scan is linear over the whole enum on each call.
        /// </summary>
        public static BuiltInCategory GetBuiltInCategory(int BuiltInCategoryId)
        {
            Array builtInCategories = Enum.GetValues(typeof(BuiltInCategory));

            foreach (BuiltInCategory category in builtInCategories)
            {
                if (BuiltInCategoryId == (int)category)
                {
                    return category;
                }
            }
            return BuiltInCategory.INVALID;
        }

        /// <summary>
        /// Returns the elements owned by the view, which are the ones passing an
        /// ElementOwnerViewFilter for its id, and null on failure.
        /// </summary>
        public static List<Element> GetViewElements(View view)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(view.Document);
                ElementOwnerViewFilter viewFilter = new ElementOwnerViewFilter(view.Id);
                return collector.WherePasses(viewFilter).ToList();
            }
            catch
            {
            }

            return null;
        }

        #region rad sa Nacrtima / Placed Views

        /// <summary>
        /// Finds the viewport that shows placedView on the sheet and moves it so that the centre of
        /// its bounding box on the sheet lands on desiredLocation. This needs GetViewport to find a
        /// match, because the element is used without a null check.
        /// </summary>
        public static void CorrectPosition(UV desiredLocation, View placedView, ViewSheet sheet)
        {
            Element Viewport = GetViewport(placedView, sheet);
            CorrectPosition(desiredLocation, Viewport, sheet);
        }

        /// <summary>
        /// Reads the centre of the element's bounding box in the view and moves the element by the
        /// difference in X and Y, with Z unchanged. For example, a box from (1,2) to (3,6) has its
        /// centre at (2,4), so desiredLocation (5,5) gives a move of (3,1,0).
        /// </summary>
        public static void CorrectPosition(UV desiredLocation, Element placedElement, View view)
        {
            UV oldLocation = GetCenterPoint(placedElement.get_BoundingBox(view));
            placedElement.Location.Move(new XYZ(desiredLocation.U - oldLocation.U, desiredLocation.V - oldLocation.V, 0.0));
        }

        /// <summary>
        /// Midpoint of the box in X and Y, ignoring Z: Min.X = 1 and Max.X = 3 give (3 - 1)/2 + 1 =
        /// 2.
        /// </summary>
        public static UV GetCenterPoint(BoundingBoxXYZ box)
        {
            return new UV((box.Max.X - box.Min.X) / 2.0 + box.Min.X, (box.Max.Y - box.Min.Y) / 2.0 + box.Min.Y);
        }

        /// <summary>
        /// Collects the elements owned by the sheet and returns the first viewport whose view-name
        /// parameter equals the view's own view-name parameter and whose sheet-number parameter
        /// equals the sheet's number. Returns null when no viewport qualifies.
        /// </summary>
        public static Element GetViewport(View view, ViewSheet sheet)
        {
            Element viewport = null;
            FilteredElementCollector collector = new FilteredElementCollector(sheet.Document, sheet.Id);
            collector.OwnedByView(sheet.Id);

            IList<Element> allElements = collector.ToElements();
            Parameter cmpVProPara = view.get_Parameter(BuiltInParameter.VIEWPORT_VIEW_NAME);

            foreach (Element ele in allElements)
            {
                // Only viewports are compared. Other sheet annotations are skipped before their
                // parameters are read.
                if (ele.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Viewports)
                {
                    Parameter cmpTitlePara = ele.get_Parameter(BuiltInParameter.VIEWPORT_SHEET_NUMBER);
                    Parameter cmpViewPara = ele.get_Parameter(BuiltInParameter.VIEWPORT_VIEW_NAME);

                    // The sheet-number parameter is compared with the sheet's number. The match
                    // therefore depends on what that parameter returns for a viewport.
                    if (cmpVProPara.AsString() == cmpViewPara.AsString() && cmpTitlePara.AsString() == sheet.SheetNumber)
                    {
                        viewport = ele;
                        break;
                    }
                }

            }
            return viewport;
        }

        #endregion
        #region Array Of Element / Niz elementa

        /// <summary>
        /// Moves the element by the translation through ElementTransformUtils. Returns true on
        /// success; on any exception it logs and returns false.
        /// </summary>
        public static bool Move(Document document, Element elementToMove, XYZ translation)
        {
            try
            {
                ElementTransformUtils.MoveElement(document, elementToMove.Id, translation);
                return true;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" Move(Document document, Element elementToMove, XYZ translation)  ", ex);
            }
            return false;

        }

        /// <summary>
        /// Copy elemets and put them on the same place
        /// </summary>
        /// <param name="document">document</param>
        /// <param name="elements">Elements to move</param>
        /// <param name="number">Number of copies</param>
        /// <param name="moveToLast">Move elements</param>
        /// <param name="moveVec">Translation</param>
        /// <param name="view">View to set</param>
        /// <returns></returns>
        public static ElementSet ArrayWithoutAssociate(Document document, ElementSet elements, int number, bool moveToLast, XYZ moveVec, View view)
        {
            // The call forwards to MyElement.ArrayWithoutAssociate with the arguments reordered as
            // that method expects them. Any exception is logged and null is returned.
            try
            {
                ElementSet resultSet = null;
                resultSet = MyElement.ArrayWithoutAssociate(elements, document, view, moveToLast, moveVec, number);

                return resultSet;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ArrayWithoutAssociate(Document document, ElementSet elements, int number, bool moveToLast, XYZ moveVec, View view)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Same as the overload above, but takes the document from view.Document.
        /// </summary>
        public static ElementSet ArrayWithoutAssociate(View view, ElementSet elements, int number, bool moveToLast, XYZ moveVec)
        {
            try
            {
                ElementSet resultSet = null;
                resultSet = MyElement.ArrayWithoutAssociate(elements, view.Document, view, moveToLast, moveVec, number);

                return resultSet;
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ArrayWithoutAssociate(View view, ElementSet elements, int number, bool moveToLast, XYZ moveVec)  ", ex);
            }

            return null;
        }

        #endregion

        #region Document Extentions

        /// <summary>
        /// Regenerates the document and logs any exception instead of throwing, so callers carry on
        /// even when regeneration did not happen.
        /// </summary>
        public static void RegenerateDocument(Document document)
        {
            try
            {
                document.Regenerate();
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" RegenerateDocument(Document document)  ", ex);
            }
        }

        /// <summary>
        /// Regenerates the document of the active UI document in the command's application.
        /// </summary>
        public static void RegenerateDocument(ExternalCommandData commandData)
        {
            RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
        }

        /// <summary>
        /// Regenerates first and then refreshes the active view. A regeneration failure is already
        /// swallowed inside RegenerateDocument, so the refresh still runs.
        /// </summary>
        public static void RegenerateWithRefreshActiveView(UIDocument document)
        {
            try
            {
                RegenerateDocument(document.Document);
                document.RefreshActiveView();
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" RegenerateWithRefreshActiveView(UIDocument document)  ", ex);
            }
        }

        /// <summary>
        /// Returns the name from ProjectInformation. When that object is null, or reading it
        /// throws, the localized string for the key globalCaptionDocument is returned instead.
        /// </summary>
        public static string GetProjectInformationName(Document document)
        {
            try
            {
                if (document.ProjectInformation != null)
                {
                    return document.ProjectInformation.Name;
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" RegenerateDocument(Document document)  ", ex);
            }
            return Ac.Mui.Localization.GetString("globalCaptionDocument");
        }

        /// <summary>
        /// Returns true when ProjectInformation is present. When it is null, returns false and, if
        /// showMessage is true, shows the localized message first. An exception is logged and also
        /// gives false.
        /// </summary>
        public static bool IsProjectInformationAccesibile(Document document, bool showMessage)
        {
            try
            {
                if (document.ProjectInformation == null)
                {
                    if (showMessage)
                    {
                        Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageProjectInfoDataNotAccessible"));
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" RegenerateDocument(Document document)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Applies regenerate-and-refresh to the active UI document of the command.
        /// </summary>
        public static void RegenerateWithRefreshActiveView(ExternalCommandData commandData)
        {
            UIDocument document = commandData.Application.ActiveUIDocument;
            RegenerateWithRefreshActiveView(document);
        }

        /// <summary>
        /// Wraps the document in a new UIDocument so the UIDocument overload can regenerate it and
        /// refresh its active view.
        /// </summary>
        public static void RegenerateWithRefreshActiveView(Document document)
        {
            try
            {
                UIDocument uiDoc = new UIDocument(document);
                RegenerateWithRefreshActiveView(uiDoc);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" RegenerateWithRefreshActiveView(Document _document)  ", ex);
            }
        }

        /// <summary>
        /// Asks the UI to show the given elements and logs any failure.
        /// </summary>
        public static void ShowElements(UIDocument document, ElementSet elementSet)
        {
            try
            {
                document.ShowElements(elementSet);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ShowElements(UIDocument document)  ", ex);
            }
        }

        /// <summary>
        /// Does nothing for a null or empty list. Otherwise it builds one ElementSet from all the
        /// elements and shows it through a UIDocument made for the first element's document, so the
        /// elements are expected to share that document.
        /// </summary>
        public static void ShowElements(List<Element> elements)
        {
            try
            {
                if (elements == null || elements.Count == 0)
                {
                    return;
                }

                Document document = elements[0].Document;

                UIDocument uiDoc = new UIDocument(document);
                ElementSet el = new ElementSet();

                foreach (Element element in elements)
                {
                    el.Insert(element);
                }

                uiDoc.ShowElements(el);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ShowElements(UIDocument document)  ", ex);
            }
        }

        /// <summary>
        /// Shows the elements and then selects them through SelectionUtils with true as the last
        /// argument. With a null or empty list, ShowElements returns quietly, but elements[0] then
        /// throws; the catch logs it and nothing is selected.
        /// </summary>
        public static void ShowAndSelectElements(List<Element> elements)
        {
            try
            {
                ShowElements(elements);
                UIDocument uiDoc = new UIDocument(elements[0].Document);
                Utilities.SelectionUtils.SelectElements(uiDoc, elements, true);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ShowAndSelectElement(Element element)  ", ex);
            }
        }

        /// <summary>
        /// Gets the elements at the point through GetElementsByPointContains, then shows and
        /// selects them. When nothing is found, the elements[0] access throws and the catch logs
        /// it.
        /// </summary>
        public static void ShowAndSelectElements(Document document, XYZ point)
        {
            try
            {
                List<Element> elements = Utilities.FilteredElementCollectorUtilities.GetElementsByPointContains(document, point);
                ShowElements(elements);

                UIDocument uiDoc = new UIDocument(elements[0].Document);
                Utilities.SelectionUtils.SelectElements(uiDoc, elements, true);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ShowAndSelectElements(Document document, XYZ point)  ", ex);
            }
        }

        /// <summary>
        /// Shows the element, then clears the current selection and adds only this element, so
        /// earlier selections are replaced.
        /// </summary>
        public static void ShowAndSelectElement(Element element)
        {
            try
            {
                ShowElement(element);
                UIDocument uiDoc = new UIDocument(element.Document);
                uiDoc.Selection.Elements.Clear();
                uiDoc.Selection.Elements.Add(element);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ShowAndSelectElement(Element element)  ", ex);
            }
        }

        /// <summary>
        /// Returns at once for null. Otherwise it shows the single element through the ElementSet
        /// overload of ShowElements.
        /// </summary>
        public static void ShowElement(Element element)
        {
            try
            {
                if (element == null)
                {
                    return;
                }

                UIDocument uiDoc = new UIDocument(element.Document);
                ElementSet elementSet = new ElementSet();

                elementSet.Insert(element);

                ShowElements(uiDoc, elementSet);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ShowElements(UIDocument document)  ", ex);
            }
        }

        /// <summary>
        /// Returns the first entry that has an instance and whose document PathName equals that of
        /// elementDocument. Because the host entry carries a null instance, it is never returned.
        /// Null input, no match or an exception gives null.
        /// </summary>
        public static LinkedDocumentInformation GetLinkedDocument(List<LinkedDocumentInformation> linkedDocuments, Document elementDocument)
        {
            try
            {
                if (linkedDocuments == null)
                {
                    return null;
                }

                if (elementDocument == null)
                {
                    return null;
                }

                foreach (var linkedDocument in linkedDocuments)
                {
                    if (linkedDocument.instance != null && linkedDocument.document.PathName == elementDocument.PathName)
                    {
                        return linkedDocument;
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetLinkedDocuments(List<LinkedDocumentInformation> linkedDocuments)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Get all linked documents - a document can be linked multiple times (event when using Collaboration)
        /// </summary>
        /// <param name="linkedDocuments"></param>
        /// <param name="elementDocument"></param>
        /// <returns></returns>
        public static List<LinkedDocumentInformation> GetLinkedDocumentEPP(List<LinkedDocumentInformation> linkedDocuments, Document elementDocument)
        {
            List<LinkedDocumentInformation> linkedDocumentsResult = new List<LinkedDocumentInformation>();
            try
            {
                if (linkedDocuments == null)
                {
                    return null;
                }

                if (elementDocument == null)
                {
                    return null;
                }

                foreach (var linkedDocument in linkedDocuments)
                {
                    if (linkedDocument.instance != null && linkedDocument.document.PathName == elementDocument.PathName)
                    {
                        linkedDocumentsResult.Add(linkedDocument);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetLinkedDocuments(List<LinkedDocumentInformation> linkedDocuments)  ", ex);
            }

            return linkedDocumentsResult;
        }

        /// <summary>
        /// Looks up entries by the document that owns the element.
        /// </summary>
        public static List<LinkedDocumentInformation> GetLinkedDocumentEPP(List<LinkedDocumentInformation> linkedDocuments, Element element)
        {
            return GetLinkedDocumentEPP(linkedDocuments, element.Document);
        }

        /// <summary>
        /// Returns the first linked entry for the document that owns the element.
        /// </summary>
        public static LinkedDocumentInformation GetLinkedDocument(List<LinkedDocumentInformation> linkedDocuments, Element element)
        {
            return GetLinkedDocument(linkedDocuments, element.Document);
        }

        /// <summary>
        /// Finds the entry whose link instance has the given UniqueId. Entries without an instance,
        /// such as the host entry, are passed over. Returns null when nothing matches.
        /// </summary>
        internal static LinkedDocumentInformation GetLinkedDocument(List<LinkedDocumentInformation> linkedDocuments, string instanceUniqueId)
        {
            try
            {
                if (linkedDocuments == null)
                {
                    return null;
                }

                foreach (var linkedDocument in linkedDocuments)
                {
                    if (linkedDocument.instance != null)
                    {
                        if (linkedDocument.instance != null)
                        {
                            if (linkedDocument.instance.UniqueId == instanceUniqueId)
                            {
                                return linkedDocument;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" GetLinkedDocuments(List<LinkedDocumentInformation> linkedDocuments)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the link information from scratch, with every placement grouped by link type
        /// name, and returns the first instance whose linked document has the same PathName as
        /// elementDoc. When the document is placed several times, the first placement in that order
        /// wins. Null is returned when nothing is found or on any failure.
        /// </summary>
        internal static Instance GetDocumentInstance(Document currentDoc, Document elementDoc)
        {
            try
            {
                List<LinkedDocumentInformation> linkedDocuments = GetLinkedDocumentsInformation(currentDoc, GetLinkedDocumentsFromLinkElements(GetLinkedDocumentsInstances(currentDoc), currentDoc));

                if (linkedDocuments != null && linkedDocuments.Count > 0)
                {
                    List<LinkedDocumentInformation> linkedDocInfo = GetLinkedDocumentEPP(linkedDocuments, elementDoc);
                    if (linkedDocInfo != null && linkedDocInfo.Count > 0)
                    {
                        return linkedDocInfo[0].instance;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the plan views whose ViewType is FloorPlan, leaving out other plan kinds that
        /// share the ViewPlan class, such as ceiling plans.
        /// </summary>
        public static List<ViewPlan> GetFloorPlanViewsFromDocument(Document document)
        {
            FilteredElementCollector levelCollector = new FilteredElementCollector(document);
            IList<Element> viewElements = levelCollector.OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(ViewPlan)).ToElements();
            List<ViewPlan> viewList = new List<ViewPlan>();

            if (viewElements != null && viewElements.Count > 0)
            {
                foreach (Element e in viewElements)
                {
                    if (e != null)
                    {
                        if (e is ViewPlan)
                        {
                            if (((ViewPlan)e).ViewType == ViewType.FloorPlan)
                            {
                                ViewPlan viewPlan = e as ViewPlan;
                                if (viewPlan != null)
                                {
                                    try
                                    {
                                        viewList.Add(viewPlan);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return viewList;
        }

        /// <summary>
        /// Returns all levels in the document sorted by ascending elevation, or null if the
        /// collection fails.
        /// </summary>
        public static List<Level> GetLevelsFromDocument(Document document)
        {
            try
            {
                FilteredElementCollector levelCollector = new FilteredElementCollector(document);
                IList<Element> levelElements = levelCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
                List<Level> levelList = new List<Level>();

                foreach (Element e in levelElements)
                {
                    if (e != null)
                    {
                        Level level = e as Level;
                        if (level != null)
                        {
                            try
                            {
                                levelList.Add(level);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                if (levelList != null && levelList.Count > 0)
                {
                    levelList = levelList.OrderBy(level => level.Elevation).ToList<Level>();
                }

                return levelList;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Considers only levels strictly above startLevelElevation and picks the one whose height
        /// above the start is closest to offset. For example, a start of 0, an offset of 10 and
        /// levels at 3, 9 and 12 give differences 7, 1 and 2, so 9 is chosen. Ties go to the lower
        /// level because of the strict comparison. Returns null when no level lies above the start.
        /// </summary>
        public static Level GetNearestLevel(double startLevelElevation, double offset, Document document)
        {
            try
            {
                Level nearestLevel = null;

                FilteredElementCollector levelCollector = new FilteredElementCollector(document);
                IList<Element> levelElements = levelCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
                List<Level> levelList = new List<Level>();

                foreach (Element e in levelElements)
                {
                    if (e != null)
                    {
                        Level level = e as Level;
                        if (level != null)
                        {
                            try
                            {
                                levelList.Add(level);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                if (levelList != null && levelList.Count > 0)
                {
                    levelList = levelList.OrderBy(level => level.Elevation).ToList<Level>();
                    levelList = levelList.Where(l => l.Elevation > startLevelElevation).ToList<Level>();

                    double podaljsanjeUToleranceMax = Double.MaxValue;

                    if (levelList != null && levelList.Count > 0)
                    {
                        foreach (var lvl in levelList)
                        {
                            double podaljsanje1 = lvl.Elevation - startLevelElevation;
                            double podaljsanjeUToleranceMax1 = Math.Abs(offset - podaljsanje1);

                            if (podaljsanjeUToleranceMax1 < podaljsanjeUToleranceMax)
                            {
                                nearestLevel = lvl;
                                podaljsanjeUToleranceMax = podaljsanjeUToleranceMax1;
                            }
                        }
                    }
                }

                return nearestLevel;
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// First looks for a level within 0.001 of elevation. Since the loop does not stop, the
        /// highest such level in sorted order wins. If none is found and lookForNearest is true, it
        /// takes the level with the smallest absolute difference, with ties going to the lower one.
        /// Otherwise it returns null.
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool lookForNearest, Document document)
        {
            try
            {
                FilteredElementCollector levelCollector = new FilteredElementCollector(document);
                IList<Element> levelElements = levelCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
                List<Level> levelList = new List<Level>();

                foreach (Element e in levelElements)
                {
                    if (e != null)
                    {
                        Level level = e as Level;
                        if (level != null)
                        {
                            try
                            {
                                levelList.Add(level);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                if (levelList != null && levelList.Count > 0)
                {
                    levelList = levelList.OrderBy(levele => levele.Elevation).ToList<Level>();
                }

                Level levelResult = null;

                foreach (Level level in levelList)
                {
                    if (level != null)
                    {
                        if (Math.Abs(elevation - level.Elevation) < 0.001)
                        {
                            levelResult = level;
                        }
                    }
                }

                if (levelResult == null && lookForNearest)
                {
                    double minDiff = Double.MaxValue;

                    foreach (Level level in levelList)
                    {
                        if (level != null)
                        {
                            double tempDiff = Math.Abs(elevation - level.Elevation);
                            if (tempDiff < minDiff)
                            {
                                minDiff = tempDiff;
                                levelResult = level;
                            }
                        }
                    }
                }

                return levelResult;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Finds the level whose band holds point.Z, where a band runs from a level up to, but not
        /// including, the next level. Sorted levels at 0, 3 and 6 give level 3 for Z = 4 and level
        /// 6 for Z = 6. A Z above the top level returns the top level.
        /// </summary>
        public static Level GetLevelFromStartPoint(XYZ point, Document document)
        {
            try
            {
                double startLevelElevation = point.Z;

                FilteredElementCollector levelCollector = new FilteredElementCollector(document);
                IList<Element> levelElements = levelCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
                List<Level> levelList = new List<Level>();

                foreach (Element e in levelElements)
                {
                    if (e != null)
                    {
                        Level level = e as Level;
                        if (level != null)
                        {
                            try
                            {
                                levelList.Add(level);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                if (levelList != null && levelList.Count > 0)
                {
                    levelList = levelList.OrderBy(level => level.Elevation).ToList<Level>();
                }

                Level previousLevel = null;

                foreach (var level in levelList)
                {
                    if (level != null)
                    {
                        // The lowest level only sets up the first band; comparisons start with the
                        // second level.
                        if (previousLevel == null)
                        {
                            previousLevel = level;
                            continue;
                        }

                        if (startLevelElevation >= previousLevel.Elevation && startLevelElevation < level.Elevation)
                        {
                            return previousLevel;
                        }
                        else if (Math.Abs(startLevelElevation - level.Elevation) < 0.0001)
                        {
                            return level;
                        }
                        else if (Math.Abs(startLevelElevation - previousLevel.Elevation) < 0.0001)
                        {
                            return previousLevel;
                        }
                        else
                        {
                            previousLevel = level;
                        }
                    }
                }

                // Reached when no band matched, at which point previousLevel is the highest level.
                // A Z above it returns it, and anything else, such as a Z below the lowest level,
                // gives null.
                if (previousLevel != null)
                {
                    if (startLevelElevation > previousLevel.Elevation)
                    {
                        return previousLevel;
                    }
                    return null;
                }

                return previousLevel;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Collects the MEP spaces from the host and its open linked documents. The spaces argument
        /// is replaced with a new list at once, so the caller's list is neither read nor filled;
        /// use the return value. Returns null on failure.
        /// </summary>
        public static List<Element> ExtractExistingSpaces(Document document, List<Element> spaces)
        {
            try
            {
                spaces = new List<Element>();
                List<Document> documents = GetAllDocuments(document);

                foreach (var freememberDocument in documents)
                {
                    if (freememberDocument != null)
                    {
                        FilteredElementCollector collector = new FilteredElementCollector(freememberDocument);
                        List<Element> spacesAll = collector.OfCategory(BuiltInCategory.OST_MEPSpaces).ToList();

                        if (spacesAll != null && spacesAll.Count > 0)
                        {
                            foreach (var item in spacesAll)
                            {
                                // An element counts only when its category is MEP spaces and it
                                // casts to Space.
                                if (item != null && item.Category != null && item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MEPSpaces)
                                {
                                    Autodesk.Revit.DB.Mechanical.Space space = item as Autodesk.Revit.DB.Mechanical.Space;
                                    if (space != null)
                                    {
                                        spaces.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }

                return spaces;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Collects elements of class type from the host and its open links, keeping those that are
        /// also of T, so type can be a base class for the collector while T narrows the result.
        /// When checkArea is set, rooms and spaces with an area under 0.0001 are skipped. Returns
        /// null when nothing matched or on failure, never an empty list.
        /// </summary>
        public static List<Element> GetElementsFromDocument<T>(Document doc, Type type, bool checkArea = false)
        {
            List<Element> elements = null;
            try
            {
                List<Document> documents = GetAllDocuments(doc);

                if (documents == null)
                {
                    documents = new List<Document>();
                    documents.Add(doc);
                }
                if (documents != null && documents.Count > 0)
                {
                    foreach (var freememberDocument in documents)
                    {
                        if (freememberDocument != null)
                        {
                            // A failing document is skipped, so the result can hold elements from
                            // the other documents.
                            try
                            {
                                FilteredElementCollector collector = new FilteredElementCollector(freememberDocument);
                                List<Element> roomsAll = collector.OfClass(type).ToList();
                                List<int> roomsElementsAll = new List<int>();

                                if (roomsAll != null && roomsAll.Count > 0)
                                {
                                    foreach (var item in roomsAll)
                                    {
                                        if (item != null && item is T && !roomsElementsAll.Contains(item.Id.IntegerValue))
                                        {
                                            // The list is created only on the first match, which
                                            // is why callers see null rather than an empty list.
                                            if (elements == null)
                                            {
                                                elements = new List<Element>();
                                            }

                                            if (checkArea && item is SpatialElement)
                                            {
                                                if (item is Autodesk.Revit.DB.Architecture.Room)
                                                {
                                                    var room = item as Autodesk.Revit.DB.Architecture.Room;
                                                    if (room != null && room.Area < 0.0001)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                else if (item is Autodesk.Revit.DB.Mechanical.Space)
                                                {
                                                    var space = item as Autodesk.Revit.DB.Mechanical.Space;
                                                    if (space != null && space.Area < 0.0001)
                                                    {
                                                        continue;
                                                    }
                                                }
                                            }

                                            elements.Add(item);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                return elements;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Goes through every schedule view in the document and collects the elements of class type
        /// that a collector scoped to that view returns and that are also of T. An element that
        /// appears in several schedules can be added more than once. Returns null when nothing
        /// matched or on failure.
        /// </summary>
        public static List<Element> GetElementsFromScheduleViews<T>(Document doc, Type type)
        {
            List<Element> elements = null;
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                List<Element> viewsAll = collector.OfClass(typeof(Autodesk.Revit.DB.View)).ToList();
                List<int> viewsElementsAll = new List<int>();

                List<View> viewAllScedule = new List<View>();
                if (viewsAll != null && viewsAll.Count > 0)
                {
                    foreach (var item in viewsAll)
                    {
                        if (item != null)
                        {
                            View view = item as View;
                            if (view != null)
                            {
                                if (view.ViewType == ViewType.Schedule)
                                {
                                    viewAllScedule.Add(view);
                                }
                            }
                        }
                    }
                }

                if (viewAllScedule != null && viewAllScedule.Count > 0)
                {
                    foreach (var view in viewAllScedule)
                    {
                        if (view != null && view.Id != null)
                        {
                            try
                            {
                                // The collector is scoped to the schedule's id, so it yields the
                                // elements visible in that schedule, not the whole model.
                                FilteredElementCollector collector1 = new FilteredElementCollector(doc, view.Id);
                                List<Element> elementAll = collector1.OfClass(type).ToList();

                                if (elementAll != null && elementAll.Count > 0)
                                {
                                    foreach (var item in elementAll)
                                    {
                                        if (item != null && item is T && !viewsElementsAll.Contains(item.Id.IntegerValue))
                                        {
                                            if (elements == null)
                                            {
                                                elements = new List<Element>();
                                            }

                                            elements.Add(item);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                return elements;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the document behind a link instance by rebuilding the link information of the
        /// instance's own document and matching UniqueId. Since that information keeps only the
        /// first instance per link type name, later placements of the same link do not match and
        /// give null.
        /// </summary>
        public static Document GetLinkedDocument(Instance inst)
        {
            try
            {
                List<LinkedDocumentInformation> linkedInfo = GetLinkedDocumentsInformation(inst.Document);
                string instUid = inst.UniqueId;

                foreach (LinkedDocumentInformation linkedDocInfo in linkedInfo)
                {
                    if (linkedDocInfo.instance.UniqueId == instUid)
                    {
                        return linkedDocInfo.document;
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// For a FamilySymbol the instances of its category are narrowed with a
        /// FamilyInstanceFilter. For any other type, instances are
        /// matched by type id.
        /// </summary>
        public static List<Element> GetAllModelElementsByElementType(Element elementType, Document doc)
        {
            // elementType.Category supplies the category filter in both branches below. An
            // exception in either branch results in null.
            List<Element> elementsAll = null;
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);

                if (elementType is FamilySymbol)
                {
                    FamilyInstanceFilter familySymbolFilter = new FamilyInstanceFilter(doc, elementType.Id);
                    IList<Element> elementsList = collector.WhereElementIsNotElementType().OfCategoryId(elementType.Category.Id).WherePasses(familySymbolFilter).ToElements();
                    if (elementsList != null)
                    {
                        elementsAll = new List<Element>();
                        elementsAll.AddRange(elementsList);
                    }
                }
                else
                {
                    IList<Element> elementsList = collector.WhereElementIsNotElementType().OfCategoryId(elementType.Category.Id).ToElements();

                    if (elementsList != null)
                    {
                        elementsAll = new List<Element>();

                        foreach (var item in elementsList)
                        {
                            if (item != null)
                            {
                                var itemTypeId = item.GetTypeId();
                                if (itemTypeId != null)
                                {
                                    // Ids are compared as integers, so an element is kept only
                                    // when its type id equals the id of elementType.
                                    if (itemTypeId.IntegerValue == elementType.Id.IntegerValue)
                                    {
                                        elementsAll.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                elementsAll = null;
            }

            return elementsAll;
        }

        /// <summary>
        /// Returns the first Family whose Name equals familyName exactly, with a case-sensitive
        /// comparison. No match or an exception gives null.
        /// </summary>
        public static Family GetFamilyByName(Document document, string familyName)
        {
            try
            {
                Family family = null;
                FilteredElementCollector collector = new FilteredElementCollector(document);
                List<Family> families = collector.OfClass(typeof(Family)).Cast<Family>().ToList<Family>();
                var familyInstances = families.Where(f => f.Name == familyName);

                if (familyInstances != null && familyInstances.Count() > 0)
                {
                    family = familyInstances.FirstOrDefault<Family>();
                }

                return family;
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// Returns the family's symbols sorted by name. Null is returned when the family is null,
        /// has no symbols, or reading them fails.
        /// </summary>
        public static List<FamilySymbol> GetFamilySymbols(Family family)
        {
            try
            {
                List<FamilySymbol> familySymbols = null;
                if (family != null && family.Symbols != null && family.Symbols.Size > 0)
                {
                    familySymbols = new List<FamilySymbol>();
                    foreach (FamilySymbol fs in family.Symbols)
                    {
                        if (fs != null)
                        {
                            familySymbols.Add(fs);
                        }
                    }
                    if (familySymbols != null && familySymbols.Count > 0)
                    {
                        familySymbols = familySymbols.OrderBy(x => x.Name).ToList<FamilySymbol>();
                    }
                }
                return familySymbols;
            }
            catch
            {
            }
            return null;
        }

        #endregion
    }
}
