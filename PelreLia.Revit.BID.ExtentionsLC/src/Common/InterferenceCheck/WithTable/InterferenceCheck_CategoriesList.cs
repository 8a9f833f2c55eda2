/*
 * Turns per-space, per-category element tables into a flat selection with an element-to-space map,
 * and drives the Revit view for interference-check results. StandartInterferenceElementFillManager
 * keeps category lists holding more than one element and re-queries the space for the rest.
 * InterFerenceCheck_BidBrowserElementManager isolates elements by hiding everything else in a
 * view, unhides them, and fits or resets a dynamic section box, each inside a Transaction kept in
 * the shared trIsolate field. UnhideHiddenElements joins that transaction when it is open. Hidden
 * elements are tracked in _hiddenElements with _hiddenElementsView and restored on the next
 * isolation or when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    /// <summary>
    /// Класс для переопределения (если ранее элементы в списке были найдены по - другому)
    ///  метода FillSpatialElementCategoriesList в объекте I_InterferenceElementFillManager
    /// </summary>
    public class StandartInterferenceElementFillManager : I_InterferenceElementFillManager
    {
        public StandartInterferenceElementFillManager()
        {

        }

        /// <summary>
        /// Заполнение selectedElements и elementSpaceDictionary по категориям спейса.
        /// </summary>
        /// <param name="spatialCategoryElements">
        /// таблица по категориям спейса (Id спейса, (Id категории, списки элементов).
        /// </param>
        /// <param name="spatialElementsDictionary">
        /// таблица (Id спейса, спейс)
        /// </param>
        /// <param name="selectedElements">
        /// таблица выбранных элементов.
        /// </param>
        /// <param name="elementSpaceDictionary">
        /// таблица (Id элемента, Id спейса).
        /// </param>
        /// <param name="doc"></param>
        public void FillSpatialElementCategoriesList
            (Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
            Dictionary<int, SpatialElement> spatialElementsDictionary,
            ref List<Element> selectedElements,
            ref Dictionary<int, int> elementSpaceDictionary,
            Document doc = null,
            bool searchOnlyForElementsWithSameType = false)
        {
            // A null map is replaced by a new one, which reaches the caller through ref.
            if (elementSpaceDictionary == null)
            {
                elementSpaceDictionary = new Dictionary<int, int>();
            }


            // The outer key is the space id, stored as the value of every mapping made in this
            // loop. It must also be a key of spatialElementsDictionary whenever the query below
            // runs, since that lookup sits outside any try and a missing key throws.
            foreach (KeyValuePair<int, Dictionary<int, List<Element>>> spaceCategoryes
                in spatialCategoryElements)  //по спейсам.
            {
                if (null != spaceCategoryes.Value)
                {
                    foreach (KeyValuePair<int, List<Element>> idElements in
                        spaceCategoryes.Value) //по категориям.
                    {
                        // A list of two or more elements is taken as it stands; a null, empty or
                        // one-element list goes to the else branch instead. Example: in space 5,
                        // category A holding [e1, e2] maps e1 and e2 to 5 directly, while category
                        // B holding only [e3] is replaced by whatever elements of B the query
                        // finds in space 5.
                        if (idElements.Value != null && idElements.Value.Count > 1)
                        {
                            foreach (Element e in idElements.Value)
                            {
                                // Dictionary.Add throws on an id that is already mapped, as for an
                                // element reached through two spaces. The empty catch swallows it,
                                // so the first space seen stays in the map.
                                try
                                {
                                    selectedElements.Add(e);
                                    elementSpaceDictionary.Add(e.Id.IntegerValue, spaceCategoryes.Key);
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            // The one category id is the only filter given to the query, so other
                            // categories in the space are not returned.
                            List<Int32> allowedCategoryId = new List<Int32>() { idElements.Key };
                           

                            // получаем все элементы этой категории в спейсе
                            List<Element> elList = SpatialElementUtilities.GetAllElementsInSpatialElements(
                                    spatialElementsDictionary[spaceCategoryes.Key], allowedCategoryId, true);
                            if (elList != null && elList.Count > 0)
                            {
                                foreach (Element e in elList)
                                {
                                    try
                                    {
                                        selectedElements.Add(e);
                                        elementSpaceDictionary.Add(e.Id.IntegerValue, spaceCategoryes.Key);
                                    }
                                    catch { }

                                }
                            }
                        }
                    }
                }
            }


        }
    }




    #region // InterFerenceCheck_BidBrowserElementManager

    /// <summary>
    /// Объект, управляющий правой частью формы InterferenceCheck.
    /// </summary>
    public class InterFerenceCheck_BidBrowserElementManager : BidBrowserElementManagerModify2
    {

        /// <summary>
        /// Shared by the view-changing methods. Entry points set it to a new Transaction, and
        /// UnhideHiddenElements reads it to decide whether to open and commit its own. After a
        /// commit or rollback it is set back to null.
        /// </summary>
        Transaction trIsolate;


        public InterFerenceCheck_BidBrowserElementManager(
            BidBrowserModify2 formBidBrowser,
            string elementObjectColumnName,
            Autodesk.Revit.UI.ExternalCommandData commandData,
            System.Windows.Forms.Panel panel)
            : base(formBidBrowser, elementObjectColumnName, commandData, panel)
        {

        }

       

 
        /// <summary>
        /// Изолировать элементы в текущей view.
        /// </summary>
        /// <param name="elementsToIsolate">элменты для изоляции.</param>
        /// <param name="view">Текущая 3Д view.</param>
        public override void IsolateElements(ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(Ac.Mui.Localization.GetString("commandInterferenceCheck"));
                // Elements hidden by an earlier isolation are restored first. Because trIsolate is
                // already open, UnhideHiddenElements works in a subtransaction and leaves the
                // commit to this method.
                if (_hiddenElements.Size > 0)
                {
                    UnhideHiddenElements(_hiddenElements);
                }
                _hiddenElementsView = view;

                FilteredElementCollector collector =
                    new FilteredElementCollector(view.Document, view.Id);
                ICollection<Element> viewElements =
                    collector.WhereElementIsNotElementType().ToElements();
                // Candidates are non-type elements of the view that are outside the isolate set,
                // can be hidden there and are not hidden yet. Elements that were already hidden
                // are left out, so a later unhide never reveals them.
                foreach (Element e in viewElements)
                {
                    if (!elementsToIsolate.Contains(e) && e.CanBeHidden(view)
                        && !e.IsHidden(view))
                    {
                        _hiddenElements.Insert(e);
                    }
                }
                try
                {
                    VisibilityUtilities.HideElements(view, _hiddenElements);

                }
                catch (Exception ex)
                {
                    // A hiding failure is shown in a message box but does not stop the method.
                    MessageBox.Show("ERROR: " + ex.Message);
                }
                // Iterates over a copy because Erase changes the set. Afterwards _hiddenElements
                // holds only what this call actually hid, so a later unhide restores just those.
                foreach (Element e in _hiddenElements.Cast<Element>().ToList())
                {
                    if (!e.IsHidden(view))
                    {
                        _hiddenElements.Erase(e);
                    }
                }
                foreach (Element e in elementsToIsolate.Cast<Element>().ToList())
                {
                    if (e != null && !e.IsHidden(view))
                    {
                        elementsToIsolate.Erase(e);
                    }
                }
                _document.Regenerate();
                _uidoc.RefreshActiveView();
                trIsolate.Commit();
                trIsolate = null;
            }
            catch 
            {
                // Any exception rolls back the whole isolation if the transaction had started;
                // nothing is reported to the user.
                if ((trIsolate != null) && (trIsolate.GetStatus() ==
                       TransactionStatus.Started))
                {
                    trIsolate.RollBack();
                    trIsolate = null;
                }
            }
        }


        public override void UnhideHiddenElements(ElementSet elements)
        {
            SubTransaction subTrans = null;
            // start records whether this call opened trIsolate. Only then does it commit the outer
            // transaction; one opened by a caller such as IsolateElements or _form_FormClosed is
            // left for that caller to finish.
            bool start = false;
            try
            {
                if (elements.Size > 0)
                {
                    if (trIsolate == null)
                    {
                        trIsolate = new Transaction(_document);
                        trIsolate.Start(Ac.Mui.Localization.GetString("commandInterferenceCheck"));
                        start = true;
                    }
                    // The unhide work runs in a subtransaction, so the catch can roll it back
                    // without ending the outer transaction.
                    subTrans = new SubTransaction(_document);

                    if (subTrans.Start() == TransactionStatus.Started)
                    {
                        foreach (Element e in elements)
                        {
                            // Null elements and elements no longer hidden in that view are
                            // skipped; each remaining one is unhidden through its own one-element
                            // set.
                            if (e != null && e.IsHidden(_hiddenElementsView))
                            {
                                ElementSet onlyOneElement = new ElementSet();
                                onlyOneElement.Insert(e);
                                VisibilityUtilities.UnHideElements(_hiddenElementsView, onlyOneElement);
                            }

                        }
                        elements.Clear();

                        subTrans.Commit();
                        _document.Regenerate();
                        _uidoc.RefreshActiveView();

                        if ((start) && (trIsolate != null) && (trIsolate.GetStatus() ==
                               TransactionStatus.Started))
                        {
                            trIsolate.Commit();
                            trIsolate = null;
                        }
                    }
                }
            }
            catch
            {
                // On failure only the subtransaction is rolled back; an outer transaction opened
                // by this call is still committed.
                if (subTrans != null && subTrans.GetStatus() == TransactionStatus.Started)
                {
                    subTrans.RollBack();
                }

                if ((start) && (trIsolate != null) && (trIsolate.GetStatus() ==
                               TransactionStatus.Started))
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }
            }
        }

        /// <summary>
        /// Показать выбранный элемент/элементы.
        /// </summary>
        public override void ShowElement()
        {
            try
            {
                // Calls the base implementation directly, so the active-view refresh added by this
                // class's RetrieveSelectedRows override does not run here.
                base.RetrieveSelectedRows();
                ElementSet elements = new ElementSet();
                // When _linkedFile is true nothing is inserted and an empty set is passed to
                // ShowElements. Any exception is swallowed.
                foreach (Element e in _selectedElements)
                {
                    // инит собственно объекта.
                    if (e != null && !_linkedFile)
                    {
                        elements.Insert(e);
                    }
                }

                _commandData.Application.ActiveUIDocument.ShowElements(elements);
            }
            catch { }
        }




        /// <summary>
        /// Создать Волшебную рамку.
        /// </summary>
        public override void CreateDynamicSectionBox()
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(Ac.Mui.Localization.GetString("commandInterferenceCheck"));
                if (_checkBoxDynamicSectionBox != null)
                {
                    // A new section box creator replaces any previous one. The checkbox is cleared
                    // again when the creator reports cantCreate or the browser tree has no nodes.
                    if (_checkBoxDynamicSectionBox.Checked)
                    {
                        _dynamicSectionBox = new Controls.BidBrowserDynamicSectionBoxCreator(_uidoc);
                        if (_dynamicSectionBox.cantCreate)
                        {
                            _checkBoxDynamicSectionBox.Checked = false;
                        }
                        try
                        {
                            if (_bidBrowser != null && _bidBrowser.TreeView != null &&
                                    _bidBrowser.TreeView.Nodes != null &&
                                    _bidBrowser.TreeView.Nodes.Count == 0)
                            {
                                _checkBoxDynamicSectionBox.Checked = false;
                            }
                        }
                        catch { }
                        _dynamicSectionBoxStatus = true;
                    }
                    else
                    {
                        // If _dynamicSectionBox is null here, the exception ends in the catch
                        // below and the transaction is rolled back.
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                        _dynamicSectionBoxStatus = false;
                    }
                }
                if ((trIsolate != null) && (trIsolate.GetStatus() ==
                       TransactionStatus.Started))
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }
            }
            catch 
            {
                if ((trIsolate != null) && (trIsolate.GetStatus() ==
                       TransactionStatus.Started))
                {
                    trIsolate.RollBack();
                    trIsolate = null;
                }
            }
        }

        /// <summary>
        /// Обработчик события AfterSelect на дереве.
        /// </summary>
        public override void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(Ac.Mui.Localization.GetString("commandInterferenceCheck"));

                // While section box mode is on, the box is fitted to the levels of the elements
                // selected in the browser grid, found through the object column; otherwise an
                // existing box is reset.
                if (_dynamicSectionBoxStatus)
                {
                    _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView,
                                _objectColumnName, _document);
                }
                else if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }
                if ((trIsolate != null) && (trIsolate.GetStatus() ==
                       TransactionStatus.Started))
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }
            }
            catch 
            {
                if ((trIsolate != null) && (trIsolate.GetStatus() ==
                       TransactionStatus.Started))
                {
                    trIsolate.RollBack();
                    trIsolate = null;
                }
            }
        }
        
  

        /// <summary>
        /// Закрытие формы BidBrouser - unhide elements.
        /// </summary>
        public override void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A transaction is opened only when none is referenced. A failure to start is
            // swallowed, and the rest still runs.
            if (trIsolate == null)
            {
                try
                {
                    trIsolate = new Transaction(_document);
                    trIsolate.Start(Ac.Mui.Localization.GetString("commandInterferenceCheck"));
                }
                catch { }
            }
            try
            {
                // Because trIsolate is set, UnhideHiddenElements works in a subtransaction, and
                // the single commit below covers both the unhiding and the section box reset.
                UnhideHiddenElements(_hiddenElements);

                if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }
                if ((trIsolate != null) && (trIsolate.GetStatus() ==
                       TransactionStatus.Started))
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }
            }
            catch 
            {
                if ((trIsolate != null) && (trIsolate.GetStatus() ==
                       TransactionStatus.Started))
                {
                    trIsolate.RollBack();
                    trIsolate = null;
                }
            }
            
        }

        public override void RetrieveSelectedRows()
        {
            base.RetrieveSelectedRows();
            try
            {
                _uidoc.RefreshActiveView();
            }
            catch 
            { 
                // у пользователя не открыта ни 1 вьюха.
            }
        }

    }

    #endregion
}
