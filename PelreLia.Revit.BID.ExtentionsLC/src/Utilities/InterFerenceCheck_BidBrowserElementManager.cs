/*
 * Isolates, restores and frames Revit elements for an interference-check browser: it hides every
 * other hideable element in a view, unhides them again, and turns on, fits or resets a dynamic
 * section box as tree nodes or elements are selected. Each handler opens a Transaction in the
 * shared trIsolate field under _transactionName, does its work, commits, and rolls back if its
 * outer try fails. The base-class set _hiddenElements and the view _hiddenElementsView record what
 * was hidden and where, so UnhideHiddenElements can undo it later. Closing the form restores
 * hidden elements and resets the section box unless the dialog ended with OK while the section box
 * checkbox was checked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Panel = System.Windows.Forms.Panel;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Overrides the base browser manager's view and selection handlers so that each one wraps its
    /// model changes in a transaction named by _transactionName.
    /// </summary>
    public class InterFerenceCheck_BidBrowserElementManager : BidBrowserElementManagerModify2
    {
        /// <summary>
        /// Set to null after every commit or rollback; UnhideHiddenElements treats a non-null value
        /// as an already open outer transaction and opens its own only when this is null.
        /// </summary>
        public Transaction trIsolate;

        /// <summary>
        /// Raised only around the lines that uncheck the section box checkbox from code;
        /// CreateDynamicSectionBox does nothing while it is true.
        /// </summary>
        public bool _changing = false;

        /// <summary>
        /// Default name from the localization key; the constructor replaces it only when given a
        /// non-blank name.
        /// </summary>
        public string _transactionName = Localization.GetString("commandInterferenceCheck");

        public InterFerenceCheck_BidBrowserElementManager(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel, string transactionName)
           : base(formBidBrowser, elementObjectColumnName, commandData, panel)
        {
            // A null, empty or whitespace-only name keeps the localized default.
            if (!String.IsNullOrWhiteSpace(transactionName))
            {
                _transactionName = transactionName;
            }
        }

        /// <summary>
        /// Hides, in one transaction, every non-type element of the view that is not in
        /// elementsToIsolate, can be hidden and is not already hidden, and records those in
        /// _hiddenElements.
        /// </summary>
        public override void IsolateElements(ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
        {
            trIsolate = null;

            try
              {
                trIsolate = new Transaction(_document);
                trIsolate.Start(_transactionName);

                // Undoes any earlier isolation first; since trIsolate is open here,
                // UnhideHiddenElements runs inside this transaction rather than opening and
                // committing its own.
                if (_hiddenElements.Size > 0)
                  {
                    UnhideHiddenElements(_hiddenElements);
                  }
                // Stored before hiding so a later unhide acts on this view even if the active view
                // changes.
                _hiddenElementsView = view;

                // A collector scoped to the view id returns only elements visible in that view,
                // and WhereElementIsNotElementType drops types, so only placed elements are
                // considered.
                FilteredElementCollector elementCollector = new FilteredElementCollector(view.Document, view.Id);

                ICollection<Element> elements = elementCollector.WhereElementIsNotElementType().ToElements();                

                foreach (Element element in elements)
                  {
                    // Elements already hidden are not inserted, so a later unhide will not reveal
                    // elements that were hidden before isolation.
                    if (!elementsToIsolate.Contains(element))
                    {
                        if (element.CanBeHidden(view))
                        {
                            if (!element.IsHidden(view))
                            {
                              _hiddenElements.Insert(element);
                            }
                        }
                    }
                  }

                // A failure while hiding is shown in a message box and does not stop the method;
                // the transaction still goes on to commit.
                try
                  {
                    VisibilityUtilities.HideElements(view, _hiddenElements);
                  }
                catch (Exception e)
                  {
                    System.Windows.Forms.MessageBox.Show("ERROR: " + e.Message);
                  }

                // Iterates over a copied list because the set is modified in the loop; any element
                // still visible is dropped so _hiddenElements holds only what was actually hidden.
                foreach (Element e in _hiddenElements.Cast<Element>().ToList())
                  {
                    if (!e.IsHidden(view))
                      {
                        _hiddenElements.Erase(e);
                      }
                  }

                // Changes the caller's set in place: every non-null member still visible in the
                // view is erased, leaving only members that are hidden in the view.
                foreach (Element e in elementsToIsolate.Cast<Element>().ToList())
                  {
                    if (e != null && !e.IsHidden(view))
                      {
                        elementsToIsolate.Erase(e);
                      }
                  }

                // Regenerates and refreshes before committing so the view shows the new visibility
                // as soon as the transaction ends.
                _document.Regenerate();
                _uidoc.RefreshActiveView();

                trIsolate.Commit();
                trIsolate = null;
              }
            catch
              {
                // Only a transaction still in the Started state is rolled back, which undoes the
                // hides made in this call.
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                  {
                    trIsolate.RollBack();
                    trIsolate = null;
                  }
              }
          }

        /// <summary>
        /// Unhides the given elements in the view they were hidden in and then empties the set. It works inside
        /// trIsolate when that is open; otherwise it opens its own transaction and commits it.
        /// </summary>
        public override void UnhideHiddenElements(ElementSet elements)
        {
            // Declared outside the try so the catch block can roll back a sub-transaction that
            // started before the failure.
            SubTransaction subTransaction = null;
            // True only when this call opened trIsolate, so only then is it committed here; a
            // transaction opened by IsolateElements or _form_FormClosed is left open for that
            // caller to commit.
            bool trIsolateStarted = false;

            try
              {
                // An empty set returns at once without opening any transaction.
                if (elements.Size > 0)
                  {
                    if (trIsolate == null)
                    {
                        trIsolate = new Transaction(_document);
                        trIsolate.Start(_transactionName);
                        trIsolateStarted = true;
                    }


                    // A SubTransaction needs an open transaction on the document, which the block
                    // above guarantees.
                    subTransaction = new SubTransaction(_document);

                    if (subTransaction.Start() == TransactionStatus.Started)
                      {
                        foreach (Element e in elements)
                          {
                            // Unhides in _hiddenElementsView, not the active view, one element per
                            // call; elements no longer hidden there are skipped.
                            if (e != null && e.IsHidden(_hiddenElementsView))
                              {
                                ElementSet set = new ElementSet();
                                set.Insert(e);
                                VisibilityUtilities.UnHideElements(_hiddenElementsView, set);
                              }
                          }

                        // The set is cleared only after the sub-transaction started and the loop
                        // finished; if Start does not report Started, the set keeps its contents.
                        elements.Clear();
                        subTransaction.Commit();
                        _document.Regenerate();
                        _uidoc.RefreshActiveView();

                        if (trIsolateStarted && trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                        {
                            trIsolate.Commit();
                            trIsolate = null;
                        }
                      }
                  }
              }
            catch
              {
                if(subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                  {
                    subTransaction.RollBack();
                  }

                if (trIsolateStarted && trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }
            }
        }

        /// <summary>
        /// Fills _selectedElements through the base RetrieveSelectedRows and asks Revit to show
        /// them; when _linkedFile is true no element is added, so ShowElements receives an empty
        /// set, and any exception is ignored.
        /// </summary>
        public override void ShowElement()
        {
            try
              {
                base.RetrieveSelectedRows();

                ElementSet elementSet = new ElementSet();
                foreach (Element element in _selectedElements)
                  {
                    if (element != null && !_linkedFile)
                      {
                        elementSet.Insert(element);
                      }
                  }

                _commandData.Application.ActiveUIDocument.ShowElements(elementSet);

              }
            catch
              {
                 
              }
        }

        /// <summary>
        /// Turns the dynamic section box on when its checkbox is checked and resets it when
        /// unchecked, keeping _dynamicSectionBoxStatus in step; nothing happens while _changing is
        /// true.
        /// </summary>
        public override void CreateDynamicSectionBox()
        {
            try
              {
                if (!_changing)
                  {
                    trIsolate = null;

                    trIsolate = new Transaction(_document);

                    try
                      {
                        // A failed Start is ignored; the commit at the end then runs only if the
                        // status is Started.
                        trIsolate.Start(_transactionName);
                      }
                    catch
                      {

                      }


                    if (_checkBoxDynamicSectionBox != null)
                    {
                        if (_checkBoxDynamicSectionBox.Checked)
                        {


                            // A new creator is built for the current UI document each time the box
                            // is checked.
                            _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);

                            // When the creator reports it cannot create a box, the checkbox is
                            // unchecked with _changing raised so this method does not act on that
                            // change.
                            if (_dynamicSectionBox.cantCreate == true)
                            {
                                _changing = true;
                                _checkBoxDynamicSectionBox.Checked = false;
                                _changing = false;
                            }



                            try
                            {
                                // An empty tree also unchecks the checkbox; each link of the chain
                                // is tested for null, and any exception from it is ignored.
                                if (_bidBrowser != null && _bidBrowser.TreeView != null && _bidBrowser.TreeView.Nodes != null && _bidBrowser.TreeView.Nodes.Count == 0)
                                {
                                    _changing = true;
                                    _checkBoxDynamicSectionBox.Checked = false;
                                    _changing = false;
                                }
                            }
                            catch
                            {

                            }



                            _dynamicSectionBoxStatus = true;
                        }
                        else
                        {
                            // Unchecking restores the view's section box and refreshes before the
                            // status flag is cleared.
                            _dynamicSectionBox.ResetSectionBox();
                            _uidoc.RefreshActiveView();

                            _dynamicSectionBoxStatus = false;
                        }
                    }


                    if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.Commit();
                        trIsolate = null;
                    }
                  }
              }
            catch
              {
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                  {
                    trIsolate.RollBack();
                    trIsolate = null;
                  }
              }
        }

        /// <summary>
        /// On a tree selection, fits the section box to the grid rows through _objectColumnName
        /// when the box is on and _deleteCompleted is true, or resets it when the box is off.
        /// </summary>
        public override void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            trIsolate = null;

            try
              {
                trIsolate = new Transaction(_document);
                trIsolate.Start(_transactionName);


                if (_dynamicSectionBoxStatus)
                  {
                    if (_deleteCompleted)
                      {
                        _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
                      }
                  }
                else
                  {
                    if (_dynamicSectionBox != null)
                      {
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                      }
                  }


                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                  {
                    trIsolate.Commit();
                    trIsolate = null;
                  }

              }
            catch
              {
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                  {
                    trIsolate.RollBack();
                    trIsolate = null;
                  }
              }
        }

        /// <summary>
        /// On an element selection, fits the section box around the given elements when the box is
        /// on, or resets it when it is off.
        /// </summary>
        public override void _bidBrowser_ElementAfterSelect(List<Element> elements)
             {
             trIsolate = null;

             try
                 {
                 trIsolate = new Transaction(_document);
                 trIsolate.Start(_transactionName);
                  

                     try
                     {
                         if (_dynamicSectionBoxStatus)
                         {
                             try
                             {
                                 // Changes the caller's list in place, removing linked elements
                                 // before fitting; if the check throws, the list is used as it
                                 // stands.
                                 elements.RemoveAll(x => ElementInfoCS.IsElementLinked(x, _uidoc));
                             }
                             catch
                             {

                             }

                             // Any failure from fitting or resetting is swallowed by the inner
                             // catch, so the transaction still commits what succeeded.
                             _dynamicSectionBox.BoxLevelsWithSelectedElement222(elements, _document);
                         }
                         else
                         {
                             if (_dynamicSectionBox != null)
                             {
                                 _dynamicSectionBox.ResetSectionBox();
                                 _uidoc.RefreshActiveView();
                             }
                         }
                     }
                     catch
                     {
                             
                     }


                 if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                 {
                     trIsolate.Commit();
                     trIsolate = null;
                 }
             }
             catch
             {
                 if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                 {
                     trIsolate.RollBack();
                     trIsolate = null;
                 }
             }

         }

        /// <summary>
        /// Fits the section box around the linked element together with its host and the given
        /// point when the box is on, or resets it when it is off; errors inside are ignored.
        /// </summary>
        public override void _bidBrowser_ElementAfterSelectCutOpeningLinked(Element linkedElement, Element host, XYZ point, Level level = null)

        {

            trIsolate = null;

            try
              {
                trIsolate = new Transaction(_document);
                trIsolate.Start(_transactionName);


                try
                  {
                    if (_dynamicSectionBoxStatus)
                      {
                        _dynamicSectionBox.BoxLevelsAndPointWithSelectedElement(new List<Element> { linkedElement }, host, point, _document);
                      }
                    else
                      {
                        if (_dynamicSectionBox != null)
                          {
                            _dynamicSectionBox.ResetSectionBox();
                            _uidoc.RefreshActiveView();
                          }
                      }
                  }
                catch
                  {
                  }

                

                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                  {
                    trIsolate.Commit();
                    trIsolate = null;
                  }

              }
            catch
              {
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                  {
                    trIsolate.RollBack();
                    trIsolate = null;
                  }
              }
        }

        /// <summary>
        /// Decides on close whether to undo isolation and the section box, then commits that in
        /// trIsolate.
        /// </summary>
        public override void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stays true unless the dialog ended with OK and the section box checkbox is checked,
            // so only that case keeps hidden elements and the section box after closing.
            bool is_true = true;

            try
              {
                // A sender that is not a Form throws here; the catch leaves is_true true, so
                // cleanup still runs.
                if ((sender as Form).DialogResult == DialogResult.OK)
                  {
                    try
                      {
                            // The session value is saved before the checkbox is read; a failure to
                            // save does not stop the close.
                            SetDynamicSectionBoxSessionValue();                          
                      }
                    catch 
                      {

                      }

                      is_true = !CheckBoxDynamicSectionBox.Checked;

                  }
              }
            catch
              {

              }

            // Opens trIsolate only when none is open, so UnhideHiddenElements below works inside
            // it rather than opening its own; a failed Start is ignored.
            if (trIsolate == null)
            {
                try
                {
                    trIsolate = new Transaction(_document);
                    trIsolate.Start(_transactionName);
                }
                catch
                {

                }
            }
           
            


            try
              {
                if(is_true)
                  {
                    UnhideHiddenElements(_hiddenElements);

                    if (_dynamicSectionBox != null)
                      {
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                      }
                  }


                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                  {
                    trIsolate.Commit();
                    trIsolate = null;
                  }
              }
            catch
              {
                if (trIsolate != null && trIsolate.GetStatus() == TransactionStatus.Started)
                  {
                    trIsolate.RollBack();
                    trIsolate = null;
                  }
              }
        }

        /// <summary>
        /// Calls the base row retrieval and then refreshes the active view, ignoring any failure to
        /// refresh.
        /// </summary>
        public override void RetrieveSelectedRows()
            {
                base.RetrieveSelectedRows();

                try
                {
                _uidoc.RefreshActiveView();
                }
                 catch { }
            }

      }
}
