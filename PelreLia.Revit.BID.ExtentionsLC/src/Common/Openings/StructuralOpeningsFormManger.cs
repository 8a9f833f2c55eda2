/*
 * Works out, from the current Revit selection, which linked documents or window/door openings the
 * opening tools should work on, then gathers the matching data and opens or refreshes the modeless
 * editing form. RecheckWithLikedFile reads the selection through GetLinkedFilesAndOrWindowsDoors,
 * prompting for one pick if nothing fitting is selected. Selected link instances win over selected
 * windows or doors. The linked document information either branch builds is stored in
 * SelectedLinkedDocumentInformationData. RecheckWithLikedFileRefresh later reuses that stored
 * value to rebuild the same comparison data and reinitialise the form's element browser, so it
 * depends on an earlier RecheckWithLikedFile call on the same instance.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Ac.Mui;
using Elem = Autodesk.Revit.DB.Element;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    /// <summary>
    /// One instance is tied to the document that was active when it was built. It carries the
    /// linked document selection from RecheckWithLikedFile to later RecheckWithLikedFileRefresh
    /// calls.
    /// </summary>
    public class StructuralOpeningsFormManger
    {
        #region Variables

        ExternalCommandData _commandData;
        public Document _currentDocument;
        UIDocument _uiDocument;
        /// <summary>
        /// Handed unchanged to ModifyElementsModless as its parameter XML file name.
        /// </summary>
        string categorySelectedParameterXmlFile = "Openings.xml";
        /// <summary>
        /// Null means no linked document filter: RecheckWithLikedFileRefresh then reads all stored
        /// opening info. The sleeve branch sets it to null when it finds nothing, so an empty
        /// result is never stored as an empty list.
        /// </summary>
        public List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData; // sort etter Active view element

        #endregion Variables

        /// <summary>
        /// The document and UI document are captured once here, so later calls keep working on this
        /// document even if the user switches the active view to another one.
        /// </summary>
        public StructuralOpeningsFormManger(ExternalCommandData commandData)
        {
            _commandData = commandData;
            _currentDocument = commandData.Application.ActiveUIDocument.Document;
            _uiDocument = commandData.Application.ActiveUIDocument;
        }

        /// <summary>
        /// Metoden kjøres når vi har trykket på open linked file
        /// Fører til en sjekk på om noe har endret seg i filen. Viste den endrer
        /// seg kjøres koden i Opening Form Manager.
        /// Input: Element selectert av revit
        /// Output: Resultat av koden som er kjørt i Opening Form Manager. 
        /// </summary>
        public Result RecheckWithLikedFile(ModlessInsertUpdate modless, out HashSet<ElementInfoCS> selectedElements, bool showOpeningHost = false)
        {
            // For Modless Process.
            selectedElements = new HashSet<ElementInfoCS>();
            List<Elem> selectedLinkedFiles;
            List<Elem> selectedWindowsDoors;
            // Both lists are read from the current selection. When both are empty, the user is
            // prompted for a single element and the lists are read again.
            GetLinkedFilesAndOrWindowsDoors(_uiDocument, out selectedLinkedFiles, out selectedWindowsDoors);
            // Any selected link instance sends control here, and selected windows or doors are
            // then ignored entirely.
            if (selectedLinkedFiles.Count > 0)
            {
                SelectedLinkedDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(_currentDocument, DocumentManager.GetLinkedDocumentsFromLinkElements(selectedLinkedFiles, _currentDocument));

                // The progress window is hidden before the modeless hand-off or in the catch block
                // below.
                Ac.Gui.Forms.Progress.Show(Localization.GetString("menuItemProccessTree"), true);
                Ac.Gui.Forms.Progress.SetStatus("Refreshing Data..");
                if (SelectedLinkedDocumentInformationData != null)
                {
                    try
                    {
                        #region structural Opening

                        OpeningsManagerWALL WallManger = new OpeningsManagerWALL(_currentDocument);
                        List<OpeningInfo> startToDelete = new List<OpeningInfo>();
                        System.Data.DataTable startTableResult = new System.Data.DataTable();
                        System.Data.DataTable startTableResult1 = new System.Data.DataTable();
                        // Compares recorded openings against the chosen linked documents. It
                        // yields element/row pairs, the openings marked for deletion and two
                        // result tables, all of which are passed straight on to the form.
                        List<Tuple<ElementInfoCS, DataRow>> startResult = WallManger.CollectInitailDataComareWithReal(SelectedLinkedDocumentInformationData, out startToDelete, out startTableResult, out startTableResult1);
                        List<Document> documents = DocumentManager.GetAllDocuments(_currentDocument);

                        // This set stays empty in the link branch, so the caller and
                        // ModifyElementsModless receive no preselected windows or doors.
                        selectedElements = new HashSet<ElementInfoCS>();

                        List<ElementInfoCS> selectedOpeningsCS = new List<ElementInfoCS>();
                        OpeningsProjectInfoPersistence oppip = OpeningsProjectInfoPersistence.Init(_currentDocument, true);
                        // Only opening info belonging to the selected linked documents is read
                        // here, unlike the sleeve branch, which reads all of it.
                        List<OpeningInfo> openingInfo = oppip.GetAllOpeningInfo(SelectedLinkedDocumentInformationData);
                        foreach (OpeningInfo opInfo in openingInfo)
                        {
                            Elem opening = null;
                            Elem window = null;
                            Instance linkedInstance = null;
                            // Each record can resolve to an opening element, a window element, or
                            // both. Either may be null when it no longer exists in the model.
                            oppip.GetElements(opInfo, out window, out opening, out linkedInstance);
                            if (opening != null)
                            {
                                // Any() makes the de-duplication by integer id a linear scan per
                                // record. The same element referenced by several records is listed
                                // once.
                                if (!selectedOpeningsCS.Any(x => x.Id == opening.Id.IntegerValue))
                                {
                                    selectedOpeningsCS.Add(new ElementInfoCS(opening, true));
                                }
                            }
                            if (window != null)
                            {
                                if (!selectedOpeningsCS.Any(x => x.Id == window.Id.IntegerValue))
                                {
                                    selectedOpeningsCS.Add(new ElementInfoCS(window, true));
                                }
                            }
                        }
                        // An empty comparison result only shows a notice; the form is still opened
                        // with the empty data.
                        if (startResult.Count == 0)
                        {
                            Utilities.MessageBoxUtilities.ShowMessage1(Localization.GetString("messageStructuralOpeningsNotFound"), MessageBoxIcon.Asterisk);
                        }

                        Ac.Gui.Forms.Progress.Hide();

                        // The method's result is whatever the modeless form hand-off returns, so
                        // success here does not mean the user finished editing.
                        return modless.ModifyElementsModless(startResult, documents, selectedOpeningsCS, selectedElements, categorySelectedParameterXmlFile
                         , SelectedLinkedDocumentInformationData, startToDelete, startTableResult, startTableResult1, null, showOpeningHost);

                        #endregion structural Opening
                    }
                    catch (Exception e)
                    {
                        // Any exception in the gathering steps ends the command as Failed after
                        // hiding progress and showing the exception message.
                        Ac.Gui.Forms.Progress.Hide();
                        Utilities.MessageBoxUtilities.ShowMessage1(e.Message, MessageBoxIcon.Error);
                        return Result.Failed;
                    }
                }
            }
            else
            {
                // With no link selected, selected windows or doors are matched against stored
                // opening records to find the linked instances their sleeves came from.
                if (selectedWindowsDoors.Count > 0)
                {
                    #region Select From Sleeves
                    try
                    {
                        OpeningsManagerWALL WallManger = new OpeningsManagerWALL(_currentDocument);
                        List<OpeningInfo> allOpenings = WallManger.OpeningsPersistance.GetAllOpeningInfo();
                        List<Elem> listelements = new List<Elem>();
                        List<OpeningInfo> infos = new List<OpeningInfo>();
                        foreach (OpeningInfo opInfo in allOpenings)
                        {
                            // A selected element belongs to a record when its UniqueId equals the
                            // record's openingUID. Elements with no record are dropped.
                            var element = selectedWindowsDoors.Find(x => (x.UniqueId == opInfo.openingUID));
                            if (element != null)
                            {
                                listelements.Add(element);
                                infos.Add(opInfo);
                            }
                        }
                        // Groups the linked instances by the name of their element type, with no
                        // duplicate instance ids per group. For example, two records pointing at
                        // the same link instance of one type give one key holding one instance.
                        Dictionary<string, List<Instance>> sleeveOpeningsInstances = new Dictionary<string, List<Instance>>();
                        foreach (OpeningInfo opinfo in infos)
                        {
                            // linkedInstancesUID is looked up in the current document, so records
                            // whose instance was removed are skipped here.
                            var elem = ElementInfoCS.GetElement(_currentDocument, opinfo.linkedInstancesUID);
                            if (elem != null)
                            {
                                if (elem is Instance)
                                {
                                    var instance = elem as Instance;
                                    if (instance != null)
                                    {
                                        var instanceTypeId = instance.GetTypeId();
                                        if (instanceTypeId != null)
                                        {
                                            // If the type lookup does not yield an ElementType,
                                            // reading Name below throws. The empty catch then
                                            // skips just this instance and the loop carries on.
                                            var instanceType = ElementInfoCS.GetElement(_currentDocument, instanceTypeId) as ElementType;
                                            try
                                            {
                                                if (!sleeveOpeningsInstances.ContainsKey(instanceType.Name))
                                                {
                                                    sleeveOpeningsInstances.Add(instanceType.Name, new List<Instance>() { instance });
                                                }
                                                else if (!sleeveOpeningsInstances[instanceType.Name].Any(x => x.Id == instance.Id))
                                                {
                                                    sleeveOpeningsInstances[instanceType.Name].Add(instance);
                                                }
                                            }
                                            catch (System.Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Turns the grouped link instances into the same linked document
                        // information the link branch builds from selected link elements.
                        SelectedLinkedDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(_currentDocument, sleeveOpeningsInstances);
                        if (SelectedLinkedDocumentInformationData.Count == 0)
                        {
                            SelectedLinkedDocumentInformationData = null;
                        }

                        #region structural Opening

                        List<OpeningInfo> startToDelete = new List<OpeningInfo>();
                        System.Data.DataTable startTableResult = new System.Data.DataTable();
                        System.Data.DataTable startTableResult1 = new System.Data.DataTable();
                        // May run with null linked information when no sleeve instance was found,
                        // so the comparison is then not limited to particular linked documents.
                        List<Tuple<ElementInfoCS, DataRow>> startResult = WallManger.CollectInitailDataComareWithReal(SelectedLinkedDocumentInformationData, out startToDelete, out startTableResult, out startTableResult1);
                        List<Document> documents = DocumentManager.GetAllDocuments(_currentDocument);

                        selectedElements = new HashSet<ElementInfoCS>();
                        // Unlike the link branch, each selected window or door is returned to the
                        // caller through the out set.
                        foreach (Elem select in selectedWindowsDoors)
                        {
                            selectedElements.Add(new ElementInfoCS(select, true));
                        }

                        // A separate set with the same items is handed to the form, so the
                        // caller's set and the form's set are different objects.
                        HashSet<ElementInfoCS> selectedElementsGlobal = new HashSet<ElementInfoCS>();
                        foreach (ElementInfoCS el in selectedElements)
                        {
                            selectedElementsGlobal.Add(el);
                        }

                        List<ElementInfoCS> selectedOpeningsCS = new List<ElementInfoCS>();
                        OpeningsProjectInfoPersistence oppip = OpeningsProjectInfoPersistence.Init(_currentDocument, true);
                        // No linked document filter is applied here, so every stored opening
                        // record is considered.
                        List<OpeningInfo> openingInfo = oppip.GetAllOpeningInfo();
                        foreach (OpeningInfo opInfo in openingInfo)
                        {
                            Elem opening = null;
                            Elem window = null;
                            Instance linkedInstance = null;
                            oppip.GetElements(opInfo, out window, out opening, out linkedInstance);
                            if (opening != null)
                            {
                                if (!selectedOpeningsCS.Any(x => x.Id == opening.Id.IntegerValue))
                                {
                                    selectedOpeningsCS.Add(new ElementInfoCS(opening, true));
                                }
                            }
                            if (window != null)
                            {
                                if (!selectedOpeningsCS.Any(x => x.Id == window.Id.IntegerValue))
                                {
                                    selectedOpeningsCS.Add(new ElementInfoCS(window, true));
                                }
                            }
                        }
                        if (startResult.Count == 0)
                        {
                            Utilities.MessageBoxUtilities.ShowMessage1(Localization.GetString("messageStructuralOpeningsNotFound"), MessageBoxIcon.Asterisk);
                        }

                        Ac.Gui.Forms.Progress.Hide();

                        // As in the link branch, the command result is the result of the modeless
                        // hand-off.
                        return modless.ModifyElementsModless(startResult, documents, selectedOpeningsCS, selectedElementsGlobal, categorySelectedParameterXmlFile
                         , SelectedLinkedDocumentInformationData, startToDelete, startTableResult, startTableResult1, null, showOpeningHost);

                        #endregion structural Opening
                    }
                    catch (Exception e)
                    {
                        Ac.Gui.Forms.Progress.Hide();
                        Utilities.MessageBoxUtilities.ShowMessage1(e.Message, MessageBoxIcon.Error);
                        return Result.Failed;
                    }
                }

                #endregion Select From Sleeves
            }
            // Reached when nothing fitting was selected or picked, or when no linked document
            // information was built from selected links; nothing is shown in those cases.
            return Result.Succeeded;
        }

        /// <summary>
        /// Rebuilds the comparison and opening lists from current model data and pushes them into
        /// the already open form. It has no selection step, so it relies on
        /// SelectedLinkedDocumentInformationData from an earlier RecheckWithLikedFile.
        /// </summary>
        public void RecheckWithLikedFileRefresh(ModlessInsertUpdate modless)
        {
            // The branch only differs in whether opening info is read for the stored linked
            // documents or for all of them.
            if (SelectedLinkedDocumentInformationData != null)
            {
                OpeningsManagerWALL WallManger = new OpeningsManagerWALL(_currentDocument);
                List<OpeningInfo> startToDelete = new List<OpeningInfo>();
                System.Data.DataTable startTableResult = new System.Data.DataTable();
                System.Data.DataTable startTableResult1 = new System.Data.DataTable();
                // Re-running the comparison picks up model changes made since the form was opened.
                List<Tuple<ElementInfoCS, DataRow>> startResult = WallManger.CollectInitailDataComareWithReal(SelectedLinkedDocumentInformationData, out startToDelete, out startTableResult, out startTableResult1);
                List<Document> documents = DocumentManager.GetAllDocuments(_currentDocument);
                // The browser is reinitialised with no preselected elements on refresh.
                HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
                List<ElementInfoCS> selectedOpeningsCS = new List<ElementInfoCS>();
                OpeningsProjectInfoPersistence oppip = OpeningsProjectInfoPersistence.Init(_currentDocument, true);
                List<OpeningInfo> openingInfo = oppip.GetAllOpeningInfo(SelectedLinkedDocumentInformationData);
                foreach (OpeningInfo opInfo in openingInfo)
                {
                    Elem opening = null;
                    Elem window = null;
                    Instance linkedInstance = null;
                    oppip.GetElements(opInfo, out window, out opening, out linkedInstance);
                    if (opening != null)
                    {
                        if (!selectedOpeningsCS.Any(x => x.Id == opening.Id.IntegerValue))
                        {
                            selectedOpeningsCS.Add(new ElementInfoCS(opening, true));
                        }
                    }
                    if (window != null)
                    {
                        if (!selectedOpeningsCS.Any(x => x.Id == window.Id.IntegerValue))
                        {
                            selectedOpeningsCS.Add(new ElementInfoCS(window, true));
                        }
                    }
                }

                // With no form there is nothing to update; the data gathered above is then
                // discarded.
                if (modless != null)
                {
                    string messageFirma = "";
                    // messageFirma is passed by reference, but its value is not read afterwards
                    // here.
                    modless.modifyFormModless.elementBrowser.InitOpenings2(_commandData, documents, selectedOpeningsCS, selectedElements, null, startResult, ref messageFirma
                     , SelectedLinkedDocumentInformationData, startToDelete, startTableResult, startTableResult1, false);
                }
            }
            else
            {
                OpeningsManagerWALL WallManger = new OpeningsManagerWALL(_currentDocument);
                List<OpeningInfo> startToDelete = new List<OpeningInfo>();
                System.Data.DataTable startTableResult = new System.Data.DataTable();
                System.Data.DataTable startTableResult1 = new System.Data.DataTable();
                // The stored linked information is null in this branch, so the comparison runs
                // without a linked document filter.
                List<Tuple<ElementInfoCS, DataRow>> startResult = WallManger.CollectInitailDataComareWithReal(SelectedLinkedDocumentInformationData, out startToDelete, out startTableResult, out startTableResult1);
                List<Document> documents = DocumentManager.GetAllDocuments(_currentDocument);
                HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();
                List<ElementInfoCS> selectedOpeningsCS = new List<ElementInfoCS>();
                OpeningsProjectInfoPersistence oppip = OpeningsProjectInfoPersistence.Init(_currentDocument, true);
                // Without stored linked documents, every stored opening record is used to list
                // openings and windows.
                List<OpeningInfo> openingInfo = oppip.GetAllOpeningInfo();
                foreach (OpeningInfo opInfo in openingInfo)
                {
                    Elem opening = null;
                    Elem window = null;
                    Instance linkedInstance = null;
                    oppip.GetElements(opInfo, out window, out opening, out linkedInstance);
                    if (opening != null)
                    {
                        if (!selectedOpeningsCS.Any(x => x.Id == opening.Id.IntegerValue))
                        {
                            selectedOpeningsCS.Add(new ElementInfoCS(opening, true));
                        }
                    }
                    if (window != null)
                    {
                        if (!selectedOpeningsCS.Any(x => x.Id == window.Id.IntegerValue))
                        {
                            selectedOpeningsCS.Add(new ElementInfoCS(window, true));
                        }
                    }
                }

                if (modless != null)
                {
                    string messageFirma = "";
                    // Same reinitialisation as the other branch; only the unfiltered inputs
                    // differ.
                    modless.modifyFormModless.elementBrowser.InitOpenings2(_commandData, documents, selectedOpeningsCS, selectedElements, null, startResult, ref messageFirma
                     , SelectedLinkedDocumentInformationData, startToDelete, startTableResult, startTableResult1, false);
                }
            }
        }

        /// <summary>
        /// Ser etter filer og eventuelt vindu og dører som er selektert i Revit.
        /// </summary>
        private void GetLinkedFilesAndOrWindowsDoors(UIDocument uiDocument, out List<Elem> selectedLinkedFiles, out List<Elem> selectedWindowsDoors)
        {
            UIDocument currentUIDocument = uiDocument;
            // Category filters are passed as integer BuiltInCategory values. Link instances are
            // read separately from windows and doors so the caller can give links precedence.
            selectedLinkedFiles = SelectionUtils.GetElementsFromSelection(currentUIDocument, new List<int>() { (int)BuiltInCategory.OST_RvtLinks });
            selectedWindowsDoors = SelectionUtils.GetElementsFromSelection(uiDocument, new List<int>() { (int)BuiltInCategory.OST_Windows, (int)BuiltInCategory.OST_Doors });
            // The prompt only appears when the selection holds neither links nor windows/doors, so
            // any fitting preselection skips it.
            if (selectedLinkedFiles.Count == 0 && selectedWindowsDoors.Count == 0)
            {
                ISelectionFilter selFilter = new LinkedFileDoorWindowSelectionFilter();
                // The filter limits the single pick to linked files, doors and windows. A null
                // result (no pick) leaves both lists empty.
                Elem select = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, selFilter, Localization.GetString("messageSelectFileOrElements"), true);
                if (select != null)
                {
                    // The picked element is added to the UI selection and both lists are re-read
                    // from it, so a picked link fills selectedLinkedFiles and a picked window or
                    // door fills selectedWindowsDoors.
                    uiDocument.Selection.Elements.Add(select);
                    selectedLinkedFiles = SelectionUtils.GetElementsFromSelection(uiDocument, new List<int>() { (int)BuiltInCategory.OST_RvtLinks });
                    selectedWindowsDoors = SelectionUtils.GetElementsFromSelection(uiDocument, new List<int>() { (int)BuiltInCategory.OST_Windows, (int)BuiltInCategory.OST_Doors });
                }
            }
        }
    }
}
