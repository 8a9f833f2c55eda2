/*
 * Opens a modeless browser window listing the active document's element types and keeps it in step
 * with Revit's documents. ShowModlesProjecBrowser builds and configures the form, gathers the type
 * ids and their categories, subscribes to Idling, view activation and document close and save-as
 * events, then sets CanShowForm; the form itself is shown on the next Idling call. Document events
 * add, rename or remove entries in the form's document list, keyed by the document's hash code,
 * and close the form once no documents are open. When Idling later finds the form hidden, it drops
 * the form and unsubscribes every handler.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms.Moddles
{
    public class ModlessElementTypeBrowserManager
    {
        private ExternalCommandData _commandData;
        private MElementTypeBrowserForm catBrowserForm;
        /// <summary>
        /// True only between ShowModlesProjecBrowser and the first Idling call that shows the form;
        /// while false, a hidden form means it was closed.
        /// </summary>
        private bool CanShowForm = false;
        private UIApplication revitApp;
        public ModlessElementTypeBrowserManager(ExternalCommandData commandData)
        {
            this._commandData = commandData;
            this.revitApp = _commandData.Application;
        }

        public void ShowModlesProjecBrowser()
        {
            catBrowserForm = new MElementTypeBrowserForm();
            catBrowserForm.EnableDragDropWithSymbolPlace = true;
            catBrowserForm.EnableMultiSelction();
            catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
            catBrowserForm.ReplaceKeepOdlDimensionsWithDocumentCombobox();
            catBrowserForm.buttonEditFamilySetVisible(true);
            catBrowserForm.buttonCloseVisible(true);
            catBrowserForm.buttonOkVisible(false);
            HashSet<ElementId> categories;
            HashSet<ElementId> elTypesHash;
            // Fills both sets from the active document, so a document must be active when the
            // browser opens.
            RefreshElementTypes(out categories, out elTypesHash);
            catBrowserForm.InitializeForSpecifiedFamilies(_commandData, elTypesHash, categories);
            catBrowserForm.Text = Localization.GetString("formProjectFamilyBrowser");
            revitApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
            revitApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(revitApp_ViewActivated);
            revitApp.Application.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(Application_DocumentClosing);
            revitApp.Application.DocumentClosed += new EventHandler<DocumentClosedEventArgs>(Application_DocumentClosed);
            revitApp.Application.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(Application_DocumentSavedAs);
            // Set last, after all subscriptions, so the next Idling call shows the form instead of
            // treating its hidden state as a close.
            CanShowForm = true;
        }
        private void RefreshElementTypes(out HashSet<ElementId> categories, out HashSet<ElementId> elTypesHash)
        {
            FilteredElementCollector fecElementTypes = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);

            IList<Element> elementCollectorTypes = fecElementTypes.OfClass(typeof(Autodesk.Revit.DB.ElementType)).ToElements();
            categories = new HashSet<ElementId>();
            elTypesHash = new HashSet<ElementId>();
            foreach (Element el in elementCollectorTypes)
            {
                // Skips elements without a category and every FamilySymbol; each kept type adds
                // its own id, and its category id is added once.
                if (el != null && el.Category != null && !(el is FamilySymbol))
                {
                    if (!categories.Contains(el.Category.Id))
                    {
                        categories.Add(el.Category.Id);
                    }
                    elTypesHash.Add(el.Id);
                }
            }
        }

        void Application_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            // With no documents left the form is closed; otherwise its document entry is renamed
            // to the new title, found by the same hash code used when it was added.
            if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
            {
                catBrowserForm.Close();
                return;
            }
            if (catBrowserForm != null)
            {
                catBrowserForm.RenameDocumentInDTApplicationDocumentsTable(e.Document.Title, e.Document.GetHashCode());
            }
        }

        void Application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            try
            {
                if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
                {
                    catBrowserForm.Close();
                    return;
                }
            }
            catch { }
        }

        void Application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            try
            {
                // Closing the form here leaves it hidden, and the next Idling call then
                // unsubscribes the handlers.
                if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
                {
                    catBrowserForm.Close();
                    return;
                }
                int hashCode = e.Document.GetHashCode();
                if (catBrowserForm != null)
                {
                    catBrowserForm.RemoveDocumentFromComboBoxDocuments(e.Document.Title, hashCode);
                }
            }
            catch { }
        }

        void revitApp_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            View viewActivNew = e.PreviousActiveView;
            View viewActivatedCurrent = e.CurrentActiveView;

            // A document is added only when both previous and current views exist, so an
            // activation with no previous view adds nothing.
            if (viewActivNew != null && viewActivatedCurrent != null)
            {
                int hashCode = viewActivatedCurrent.Document.GetHashCode();
                if (catBrowserForm != null)
                {
                    try
                    {
                        catBrowserForm.AddNewDocumentToComboxDocuments(viewActivatedCurrent.Document.Title, hashCode);
                    }
                    catch { }
                }
            }
        }

        void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (catBrowserForm != null && catBrowserForm.Visible == false)
            {
                if (CanShowForm)
                {
                    // Cleared before Show so that the next time the form is found hidden, the else
                    // branch treats it as closed.
                    CanShowForm = false;
                    catBrowserForm.Show(new FormWrapper());
                }
                else
                {
                    catBrowserForm = null;
                    // Removing with a new delegate instance works because delegates compare equal
                    // when they share the same target object and method.
                    revitApp.ViewActivated -= new EventHandler<ViewActivatedEventArgs>(revitApp_ViewActivated);
                    revitApp.Application.DocumentClosing -= new EventHandler<DocumentClosingEventArgs>(Application_DocumentClosing);
                    revitApp.Application.DocumentClosed -= new EventHandler<DocumentClosedEventArgs>(Application_DocumentClosed);
                    revitApp.Application.DocumentSavedAs -= new EventHandler<DocumentSavedAsEventArgs>(Application_DocumentSavedAs);
                    revitApp.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
                }
            }
        }
    }
}
