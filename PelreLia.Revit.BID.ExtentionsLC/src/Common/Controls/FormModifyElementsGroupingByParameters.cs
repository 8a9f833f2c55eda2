/*
 * A modal dialog that shows elements in a grouped browser grid so their parameters can be edited,
 * and reports how it was closed. The constructor that takes command data and a controller must run
 * before the data-taking ShowDialog overloads: it sets up the browser and replaces its cell
 * formatting with this form's rule. ShowDialog loads the data either through the controller or
 * through the browser itself, hides some context menu items, lets a grouping controller finish
 * setup and then shows the form. Window settings are restored on Load and saved on FormClosed.
 */
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class FormModifyElementsGroupingByParameters : System.Windows.Forms.Form, F1Help
    {
        /// <summary>
        /// Set to true only after the data overload of ShowDialog has loaded the browser, just
        /// before the form is shown.
        /// </summary>
        public bool IsLoaded;
        /// <summary>
        /// Set to AdjustView by the Adjust View button; the other buttons leave it unchanged.
        /// </summary>
        public FormExitCodes ExitCode;
        private ExternalCommandData _commandData;

        public FormModifyElementsGroupingByParameters()
        {
            InitializeComponent();
            // Localization and the F1 help handler are only attached outside the designer.
            if (!DesignMode)
            {                
                Localization.SetControlsText(this);
                Localization.SetControlsText(elementBrowser.bidBrowser);
                HelpRequested += OpenHelp;
            }
        }
        public FormModifyElementsGroupingByParameters(ExternalCommandData commandData, string caption, ElementInfoControler4SelectedParameters controller) : this()
        {
            this._commandData = commandData;
            this.elementBrowser.controler = controller;
            // The browser is initialized with the controller's parameters file, so the controller
            // must be assigned first.
            this.elementBrowser.Init(controller.ParametersFileName);
            var dataGridView = elementBrowser.bidBrowser.DataGridView;
            // The browser's own formatting handler is removed so that only this form's rule colors
            // and locks cells.
            dataGridView.CellFormatting -= elementBrowser.DataGridView_CellFormatting;
            elementBrowser.bidBrowser.DataGridView.CellFormatting += DataGridView_CellFormatting;
            elementBrowser.bidBrowser.GenericButton1.Visible = false;
            Text = caption;
        }
        /// <summary>
        /// Name of the view name parameter, found on first formatting and then reused.
        /// </summary>
        string _viewName;

        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Rows are scanned until one element has a VIEW_NAME parameter; any row that throws,
            // such as one without element info, is skipped. If none is found the scan repeats on
            // each later call.
            if (_viewName == null)
            {
                foreach (DataRow r in elementBrowser.GetDataTable().Rows)
                {
                    try
                    {

                        ElementInfoCS ei = r["ZALTEZAElementHid"] as ElementInfoCS;
                        Parameter p = ElementInfoCS.GetParameter(ei.Element, BuiltInParameter.VIEW_NAME);
                        if (p != null)
                        {
                            _viewName = p.Definition.Name;
                            break;
                        }
                    }
                    catch { }
                }
            }
            if (_viewName == null)
                return;
            var dgv = (DataGridView)sender;
            HashSet<string> hs = (HashSet<string>)dgv.Rows[e.RowIndex].Cells["ZALTEZAElementHIDParameters"].Value;
            ElementInfoCS eiCS = (ElementInfoCS)dgv.Rows[e.RowIndex].Cells["ZALTEZAElementHid"].Value;

            // Since && binds before ||, a cell is locked when its column is editable but the row
            // does not list that parameter or the element is read-only, or when it is the view
            // name column. For example, a "Comments" column missing from the row's set turns gray
            // and read-only.
            if ((!hs.Contains(dgv.Columns[e.ColumnIndex].Name) || eiCS.ReadOnly) && !dgv.Columns[e.ColumnIndex].ReadOnly || dgv.Columns[e.ColumnIndex].Name == _viewName)
            {
                e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
            }
        }

        private void btOK_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Only sets the browser's refresh flag and shows the form, without loading new data.
        /// </summary>
        public DialogResult ShowDialog(bool RefreshDataNeeded)
        {
            this.elementBrowser.bidBrowser.RefreshDataNeeded = RefreshDataNeeded;
            return ShowDialog();
        }


        public DialogResult ShowDialog(List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, bool sortTreeView)
        {
            // The sort flag is set before delegating so it is in place when the data is loaded.
            this.elementBrowser.bidBrowser.SortTreeView = sortTreeView;
            return ShowDialog(allDocuments, elements, selectedElements);
        }


        public DialogResult ShowDialog(List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            if (!(elementBrowser.controler is IElementBrowserDataProceeder iebdp))
            {
                // Without a data-providing controller the browser loads the data itself; a failed
                // load cancels without showing the form.
                if (!elementBrowser.Init(this, _commandData, allDocuments, elements, selectedElements))
                    return DialogResult.Cancel;
            }
            else
            {
                // A local of type ElementBrowser is needed because a ref argument must match the
                // parameter type exactly; a replacement assigned by the callee does not reach the
                // elementBrowser field.
                ElementBrowser browser = elementBrowser;
                if (!iebdp.InitElementBrowserData(this, _commandData, allDocuments, elements, selectedElements, ref browser))
                    return DialogResult.Cancel;
            }

            // Context menu items are found by name, so these names must match the browser's menu.
            this.elementBrowser.bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Visible = false;
            this.elementBrowser.bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Visible = false;
            this.elementBrowser.bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Visible = false;
            this.elementBrowser.bidBrowser.GridContextMenu.Items["menuItemSeparator"].Visible = false;
            this.elementBrowser.pnDynamicSection.Visible = false;

            // A controller that also handles grouping gets its setup call only after the data is
            // loaded.
            if (elementBrowser.controler is IFormModifyElementsGroupingByParametersController groupingController)
            {
                ElementBrowser browser = elementBrowser;
                groupingController.InitController(ref browser);
            }
            IsLoaded = true;

            return ShowDialog();

        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonAdjustView_Click(object sender, System.EventArgs e)
        {
            //set ExitCode
            ExitCode = FormExitCodes.AdjustView;
            // Adjust View closes with Cancel, so callers tell it apart from a plain cancel through
            // ExitCode.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public ElementBrowserGroupingByParameters GetElementBrowser()
        {
            return elementBrowser;
        }

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        private void FormModifyElementsGroupingByParameters_Load(object sender, System.EventArgs e)
        {
            FormSettingsManager.LoadFormData(this);
        }

        private void FormModifyElementsGroupingByParameters_FormClosed(object sender, FormClosedEventArgs e)
        {
            FormSettingsManager.SaveFormData(this);
        }
    }
}
