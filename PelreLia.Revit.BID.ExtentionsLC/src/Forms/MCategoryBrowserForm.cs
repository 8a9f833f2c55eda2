/*
 * Keeps a table of open documents (title and hash code) bound to the documents box, and shows the
 * family types of one document in the embedded type browser. Initialize must run first, because it
 * stores the command data and document that FillDocumentsTable, ShowDocument and the handlers
 * read. Picking a document in the box, or removing the shown one, goes through ShowDocument, which
 * finds the open document by hash code and reloads the browser. Dragging a type out of the browser
 * places it in the active document, and the edit button opens the selected type's family for
 * editing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// The modeless project family browser: the family types of one open document (chosen in the
    /// documents box, which the manager keeps in step with the open documents, keyed by each
    /// document's hash code). Dragging a type of the active document starts placing it.
    /// </summary>
    public partial class MCategoryBrowserForm : Form
    {
        /// <summary>
        /// Set by Initialize; it is the source of the open documents list and of the active UI
        /// document.
        /// </summary>
        protected ExternalCommandData _commandData;
        /// <summary>
        /// The document whose types the browser shows; it changes when another document is shown,
        /// and it is compared by hash code with the active document before any placement.
        /// </summary>
        protected Document _document;
        /// <summary>
        /// Rows of title and hash code, bound to the documents box as its data source.
        /// </summary>
        private DataTable _documentsTable;

        /// <summary>
        /// When false, dragging a type out of the browser does nothing.
        /// </summary>
        public bool EnableDragDropWithSymbolPlace { get; set; }

        public MCategoryBrowserForm()
        {
            InitializeComponent();
            if (!this.DesignMode) Ac.Mui.Localization.SetControlsText(this);
            elementTypeBrowserControl.DragDropEvent += elementTypeBrowserControl_DragDropEvent;
            _documentsTable = new DataTable();
            // The hash code column is typed int, so FindDocumentRow and
            // RemoveDocumentFromComboBoxDocuments can cast its values straight to int.
            _documentsTable.Columns.Add(MCategoryBrowserConstants.ColumnName_Title, typeof(string));
            _documentsTable.Columns.Add(MCategoryBrowserConstants.ColumnName_HashCode, typeof(int));
        }

        /// <summary>
        /// Fills categories (created when null) with the categories that hold family types in the
        /// document.
        /// </summary>
        public static void FillCategories(Document doc, ref HashSet<ElementId> categories)
        {
            CategoryBrowserForm.FillCategories(doc, ref categories, null, null);
        }

        /// <summary>
        /// Shows the family types of the given categories of the active document.
        /// </summary>
        public void Initialize(ExternalCommandData commandData, HashSet<ElementId> categories)
        {
            _commandData = commandData;
            // Initialize always starts on the active document; another document is shown only when
            // it is picked in the box later.
            _document = commandData.Application.ActiveUIDocument.Document;
            FillDocumentsTable();
            elementTypeBrowserControl.Init(commandData, categories, _document);
        }

        public void EnableMultiSelction()
        {
            elementTypeBrowserControl.ListViewImages.MultiSelect = true;
        }

        public void ShowKeepOldDimensionsCheckBox(bool visible)
        {
            checkBoxKeepOldDimensions.Visible = visible;
        }

        /// <summary>
        /// Puts the open documents box where the keep-old-dimensions box stands.
        /// </summary>
        public void ReplaceKeepOdlDimensionsWithDocumentCombobox()
        {
            checkBoxKeepOldDimensions.Visible = false;
            comboBoxDocuments.Visible = true;
        }

        public void buttonEditFamilySetVisible(bool visible)
        {
            buttonEditFamily.Visible = visible;
        }

        public void buttonCloseVisible(bool visible)
        {
            buttonClose.Visible = visible;
        }

        public void buttonOkVisible(bool visible)
        {
            buttonOK.Visible = visible;
        }

        public void AddNewDocumentToComboxDocuments(string title, int hashCode)
        {
            // A hash code already in the table is not added again, so repeated notices for one
            // document leave a single row.
            if (FindDocumentRow(hashCode) == null)
                _documentsTable.Rows.Add(title, hashCode);
        }

        public void RemoveDocumentFromComboBoxDocuments(string title, int hashCode)
        {
            DataRow row = FindDocumentRow(hashCode);
            if (row == null)
                return;
            // The browser switches to another document only when the removed document is the one
            // on show.
            bool wasShown = _document != null && _document.GetHashCode() == hashCode;
            _documentsTable.Rows.Remove(row);
            if (wasShown && _documentsTable.Rows.Count > 0)
            {
                // Setting the index in code does not raise SelectionChangeCommitted, which fires
                // only on a user's choice, so the first remaining document is shown by the
                // explicit call below.
                comboBoxDocuments.SelectedIndex = 0;
                ShowDocument((int)_documentsTable.Rows[0][MCategoryBrowserConstants.ColumnName_HashCode]);
            }
        }

        public void RenameDocumentInDTApplicationDocumentsTable(string title, int hashCode)
        {
            DataRow row = FindDocumentRow(hashCode);
            // An unknown hash code is ignored.
            if (row != null)
                row[MCategoryBrowserConstants.ColumnName_Title] = title;
        }

        private DataRow FindDocumentRow(int hashCode)
        {
            foreach (DataRow row in _documentsTable.Rows)
            {
                if ((int)row[MCategoryBrowserConstants.ColumnName_HashCode] == hashCode)
                    return row;
            }
            // Null means the document is not in the table; callers use this to skip adds, removes
            // and renames.
            return null;
        }

        protected void FillDocumentsTable()
        {
            // The table is rebuilt from the open documents on each call, so repeated calls leave
            // no stale rows.
            _documentsTable.Rows.Clear();
            foreach (Document doc in _commandData.Application.Application.Documents)
            {
                _documentsTable.Rows.Add(doc.Title, doc.GetHashCode());
            }
            comboBoxDocuments.DataSource = _documentsTable;
            comboBoxDocuments.DisplayMember = MCategoryBrowserConstants.ColumnName_Title;
            comboBoxDocuments.ValueMember = MCategoryBrowserConstants.ColumnName_HashCode;
            // Needs _document set beforehand, and selects that document's row. Like the index set
            // in RemoveDocumentFromComboBoxDocuments, this does not raise
            // SelectionChangeCommitted, so no reload follows.
            comboBoxDocuments.SelectedValue = _document.GetHashCode();
        }

        /// <summary>
        /// Shows the types of the open document with the given hash code.
        /// </summary>
        protected virtual void ShowDocument(int hashCode)
        {
            // When no open document has the hash code, nothing changes and the previous document
            // stays shown.
            foreach (Document doc in _commandData.Application.Application.Documents)
            {
                if (doc.GetHashCode() == hashCode)
                {
                    _document = doc;
                    // Passed as null so that FillCategories creates the set, filled with the
                    // categories that hold family types in that document.
                    HashSet<ElementId> categories = null;
                    FillCategories(doc, ref categories);
                    elementTypeBrowserControl.Init(_commandData, categories, doc);
                    return;
                }
            }
        }

        private void comboBoxDocuments_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The value is tested for int before the cast, so any other SelectedValue, such as
            // null, is ignored.
            if (comboBoxDocuments.SelectedValue is int)
                ShowDocument((int)comboBoxDocuments.SelectedValue);
        }

        private void elementTypeBrowserControl_DragDropEvent(object sender, EventArgs e)
        {
            if (!EnableDragDropWithSymbolPlace)
                return;
            // Only an item drag whose list view item is tagged with an element id is handled;
            // anything else returns quietly.
            ItemDragEventArgs dragArgs = e as ItemDragEventArgs;
            ListViewItem item = dragArgs != null ? dragArgs.Item as ListViewItem : null;
            if (item == null || !(item.Tag is ElementId))
                return;
            UIDocument uidoc = _commandData.Application.ActiveUIDocument;
            // Only a type of the active document can be placed there.
            if (_document == null || _document.GetHashCode() != uidoc.Document.GetHashCode())
            {
                MessageBoxUtilities.ShowMessage("messageSelectTypeOfActiveDocument", MessageBoxIcon.Information);
                return;
            }
            // A tag that does not resolve to an element type ends the drag without a message.
            ElementType type = ElementInfoCS.GetElement(_document, (ElementId)item.Tag) as ElementType;
            if (type == null)
                return;
            // Cancelling the placement raises OperationCanceledException, which is swallowed so
            // that leaving placement is not reported as an error.
            try
            {
                // A system type (wall, pipe, duct ...) is placed through the host's type placement.
                if (type is FamilySymbol)
                    uidoc.PromptForFamilyInstancePlacement((FamilySymbol)type);
                else
                    uidoc.PostRequestForElementTypePlacement(type);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
        }

        private void buttonEditFamily_Click(object sender, EventArgs e)
        {
            ListView list = elementTypeBrowserControl.ListViewImages;
            FamilySymbol fs = null;
            // Only the first selected item counts; a system type, or an empty selection, leaves fs
            // null and shows the select message.
            if (list.SelectedItems.Count > 0 && list.SelectedItems[0].Tag is ElementId)
                fs = ElementInfoCS.GetElement(_document, (ElementId)list.SelectedItems[0].Tag) as FamilySymbol;
            if (fs == null)
            {
                MessageBoxUtilities.ShowMessage("messageSelectFamilyType", MessageBoxIcon.Information);
                return;
            }
            try
            {
                // Any exception from EditFamily is shown as its message instead of being thrown.
                _document.EditFamily(fs.Family);
            }
            catch (Exception ex)
            {
                MessageBoxUtilities.ShowMessage1(ex.Message);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before Close lets a caller that showed the form as a dialog
            // read OK; buttonClose_Click closes without setting it.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
