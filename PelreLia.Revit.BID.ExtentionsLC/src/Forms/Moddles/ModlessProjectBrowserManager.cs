/*
 * Shows a modeless category browser form over Revit and keeps the form's document list in step
 * with Revit while it is open. ShowModlesProjecBrowser builds and configures the form, then
 * subscribes handlers to Idling, ViewActivated, DocumentClosing, DocumentClosed and
 * DocumentSavedAs. The form is not shown there; the next Idling call shows it, guarded by
 * CanShowForm. The document handlers add, rename or remove entries by title and hash code, and
 * close the form once no documents remain. When a later Idling call finds the form hidden, the
 * manager drops the form, unsubscribes every handler and reports the end through the stored
 * callback.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.UI.Events;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms.Moddles
{
    public class ModlessProjectBrowserManager
    {
        /// <summary>
        /// Taken from the command data and used to subscribe and unsubscribe Idling and
        /// ViewActivated, and, through its Application property, the document events.
        /// </summary>
        private UIApplication revitApp;
        private ExternalCommandData _commandData;
        /// <summary>
        /// The live form. It is null before ShowModlesProjecBrowser runs and again after the Idling
        /// handler ends the session, so every handler checks it first.
        /// </summary>
        private MCategoryBrowserForm catBrowserForm;
        private Action<string> _onModlessEnd;
        /// <summary>
        /// One-shot flag. ShowModlesProjecBrowser sets it at its end, and the first Idling call
        /// that shows the form clears it; while it is false, a hidden form means the user closed
        /// it.
        /// </summary>
        private bool CanShowForm = false;


        public ModlessProjectBrowserManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
            revitApp = _commandData.Application;
        }

        public void ShowModlesProjecBrowser(Action<string> onModlessStart = null, Action<string> onModlessEnd = null)
        {
            _onModlessEnd = onModlessEnd;
            catBrowserForm = new MCategoryBrowserForm();
            catBrowserForm.EnableDragDropWithSymbolPlace = true;
            catBrowserForm.EnableMultiSelction();
            catBrowserForm.ShowKeepOldDimensionsCheckBox(false);
            catBrowserForm.ReplaceKeepOdlDimensionsWithDocumentCombobox();
            catBrowserForm.buttonEditFamilySetVisible(true);
            catBrowserForm.buttonCloseVisible(true);
            catBrowserForm.buttonOkVisible(false);
            
            
            HashSet<ElementId> categories = null;
            
            // categories starts as null and is passed by ref, so FillCategories supplies the set
            // handed to Initialize, taken from the document active at call time.
            MCategoryBrowserForm.FillCategories(_commandData.Application.ActiveUIDocument.Document, ref categories);

            catBrowserForm.Initialize(_commandData, categories);
            catBrowserForm.Text = Localization.GetString("formProjectFamilyBrowser");
            // This name goes to onModlessStart, and the same literal goes to the end callback in
            // revitApp_Idling. Changing one without the other breaks the pairing by name.
            catBrowserForm.Name = "MCategoryBrowserFormElementType";
            // The form is not shown in this method; an Idling call after it returns sees
            // CanShowForm true and shows it.
            revitApp.Idling += new EventHandler<IdlingEventArgs>(revitApp_Idling);

            if (onModlessStart != null)
                onModlessStart(catBrowserForm.Name);


            revitApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(revitApp_ViewActivated);
            revitApp.Application.DocumentClosing += new EventHandler<Autodesk.Revit.DB.Events.DocumentClosingEventArgs>(Application_DocumentClosing);
            revitApp.Application.DocumentClosed += new EventHandler<Autodesk.Revit.DB.Events.DocumentClosedEventArgs>(Application_DocumentClosed);

            revitApp.Application.DocumentSavedAs += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavedAsEventArgs>(Application_DocumentSavedAs);
            CanShowForm = true;
        }

        void Application_DocumentSavedAs(object sender, Autodesk.Revit.DB.Events.DocumentSavedAsEventArgs e)
        {
            // When no documents remain open, the form is closed instead of updated; the next
            // Idling call then finds it hidden and ends the session.
            if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
            {
                catBrowserForm.Close();
                return;
            }

            if (catBrowserForm != null)
            {
                // The document's hash code identifies the entry, and the new title after Save As
                // is passed alongside it.
                catBrowserForm.RenameDocumentInDTApplicationDocumentsTable(e.Document.Title, e.Document.GetHashCode());
            }
        }

        void Application_DocumentClosed(object sender, Autodesk.Revit.DB.Events.DocumentClosedEventArgs e)
        {
            try
            {
                if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
                {
                    catBrowserForm.Close();
                }
            }
            catch 
            { 
            }
        }

        void Application_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            try
            {
                // Any exception here is swallowed, so it does not propagate into Revit's
                // document-closing event.
                if (catBrowserForm != null && _commandData.Application.Application.Documents.Size == 0)
                {
                    catBrowserForm.Close();
                }
                else
                {
                    // The closing document is removed from the form's combo box by title and hash
                    // code, the same pair used when view activation added it.
                    int docHash = e.Document.GetHashCode();
                    if (catBrowserForm != null)
                    {
                        catBrowserForm.RemoveDocumentFromComboBoxDocuments(e.Document.Title, docHash);
                    }
                }

            }
            catch { }
        }

        void revitApp_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            Autodesk.Revit.DB.View previousActiveView = e.PreviousActiveView;
            Autodesk.Revit.DB.View currentActiveView = e.CurrentActiveView;
            // при закрытии доходит до этой точки PreviousActiveView == null или CurrentActiveView == null
            if (previousActiveView != null && currentActiveView != null)
            {
                // Each view activation offers the active document to the form's combo box, keyed
                // by title and hash code; exceptions from the form are ignored.
                int currentDocHashCode = currentActiveView.Document.GetHashCode();
                if (catBrowserForm != null)
                {
                    try
                    {
                        catBrowserForm.AddNewDocumentToComboxDocuments(currentActiveView.Document.Title, currentDocHashCode);
                    }
                    catch { }
                }
            }
        }

        void revitApp_Idling(object sender, IdlingEventArgs e)
        {//Проверяем видимость формы. При каждом запуске создаем новую
            // Visible is false both before the first Show and after the user closes the form;
            // CanShowForm tells the two cases apart.
            if (catBrowserForm != null && !catBrowserForm.Visible)
            {
                //Выставляем показ один раз, после Show переключается на не показ
                if (CanShowForm)
                {
                    CanShowForm = false;
                    // FormWrapper is passed as the owner window of the modeless form.
                    catBrowserForm.Show(new FormWrapper());
                }
                else
                {
                    // Unsubscribing with new delegate instances still removes the handlers,
                    // because delegates compare equal by target and method.
                    catBrowserForm = null;
                    revitApp.ViewActivated -= new EventHandler<ViewActivatedEventArgs>(revitApp_ViewActivated);
                    revitApp.Application.DocumentClosing -= new EventHandler<Autodesk.Revit.DB.Events.DocumentClosingEventArgs>(Application_DocumentClosing);
                    revitApp.Application.DocumentClosed -= new EventHandler<Autodesk.Revit.DB.Events.DocumentClosedEventArgs>(Application_DocumentClosed);
                    revitApp.Application.DocumentSavedAs -= new EventHandler<Autodesk.Revit.DB.Events.DocumentSavedAsEventArgs>(Application_DocumentSavedAs);
                    revitApp.Idling -= new EventHandler<IdlingEventArgs>(revitApp_Idling);

                    if (_onModlessEnd != null)
                        _onModlessEnd("MCategoryBrowserFormElementType");
                }
            }
        }
    }
}
