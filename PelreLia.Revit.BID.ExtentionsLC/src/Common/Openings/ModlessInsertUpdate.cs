/*
 * Runs a modeless grid form for inserting and updating structural openings.
 * InspectStructuralOpeningsChanges starts a recheck through the form manager, and
 * ModifyElementsModless builds and wires the form, then subscribes to Revit's Idling and
 * document-closing events. The Idling handler shows the form once when CanShowForm is set; it does
 * not show it directly. Once the form exists but is hidden or closed and CanShowForm is false, the
 * handler drops the form and removes every subscription. The modifyFormModless, CanShowForm and
 * selectedElements fields link these steps, and the grid is refreshed and coloured through the
 * browser's events.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Controllers;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;

using Color = System.Drawing.Color;
using Form = System.Windows.Forms.Form;
using ModifyModlessFormControls = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public class ModlessInsertUpdate
    {
        #region Variables 

        /// <summary>
        /// Kept for the whole session. The form, the recheck calls, the Idling cleanup and the
        /// updater registration all reach Revit through it.
        /// </summary>
        public ExternalCommandData _commandData;

        private UIApplication revitApp;
        private StructuralOpeningsFormManger sofm;
        /// <summary>
        /// While true, several categories may be selected. When false, ModifyElementsModless fails
        /// if more than one category is selected, and it disables the pick-categories button.
        /// </summary>
        private bool enableMultipleCategories = true;
        /// <summary>
        /// Set from the result of building the form. The Idling handler reads it to choose between
        /// showing the form once and tearing everything down.
        /// </summary>
        private bool CanShowForm = true;

        /// <summary>
        /// The checkbox of this control decides whether host rows appear in the openings grid. It
        /// is installed as the form's multi-configuration controller.
        /// </summary>
        private ShowOpeningHostControl browseControl = new ShowOpeningHostControl("OPNS01");

        public MODIFY2_TEST modifyFormModless;

        /// <summary>
        /// Makes sure the delete-completed flag is reset only before the first Show, not on later
        /// idle passes.
        /// </summary>
        private bool firstTimeShowing = true;

        /// <summary>
        /// Filled through the out parameter of the recheck in InspectStructuralOpeningsChanges. It
        /// is handed to the browser on the idle pass that shows the form, but only when it is not
        /// empty.
        /// </summary>
        private HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

        #endregion

        public ModlessInsertUpdate(ExternalCommandData commandData)
        {
            _commandData = commandData;
            sofm = new StructuralOpeningsFormManger(commandData);
        }

        /// <summary>
        /// Only one form may be open at a time. Any open WinForms form named "ModlessInsertUpdate",
        /// the name given in ModifyElementsModless, makes this return Succeeded without a recheck.
        /// </summary>
        public Result InspectStructuralOpeningsChanges(bool showOpeningHost = false)
        {
            foreach (Form f in System.Windows.Forms.Application.OpenForms)
            {
                if (f.Name.Equals("ModlessInsertUpdate")) { return Result.Succeeded; }
            }
            sofm.RecheckWithLikedFile(this, out selectedElements, showOpeningHost);
            // The form may not exist yet, or its display controller may not be a
            // ShowDataTableOpenings. In either case the exception is swallowed and the show-host
            // flag stays as it was.
            try
            {
                ((ShowDataTableOpenings)(modifyFormModless.elementBrowser.bidBrowser._displayDTController)).showHostRows = browseControl._checkBoxShowHideHost.Checked;
            }
            catch { }
            return Result.Succeeded;
        }

        protected void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            RefreshChanges(true);
        }

        /// <summary>
        /// Reruns the linked-file recheck, then rebuilds the tree. The tree view controller is read
        /// before the recheck and put back afterwards, so the earlier controller replaces whatever
        /// the recheck leaves there. If it could not be read, the property is left alone.
        /// </summary>
        public void RefreshChanges(bool temp)
        {
            ITreeViewController tv = null;
            try
            {
                tv = modifyFormModless.elementBrowser.bidBrowser.treeViewController;
            }
            catch { }
            sofm.RecheckWithLikedFileRefresh(this);
            try { ((ShowDataTableOpenings)(modifyFormModless.elementBrowser.bidBrowser._displayDTController)).showHostRows = browseControl._checkBoxShowHideHost.Checked; } catch { }
            if (tv != null)
            {
                modifyFormModless.elementBrowser.bidBrowser.treeViewController = tv;
            }
            // This call is outside any try block. It needs modifyFormModless and its browser to
            // exist.
            modifyFormModless.elementBrowser.bidBrowser.UpdateTree();
        }

        /// <summary>
        /// Runs when the user picks which parameters to show. It builds the column list with the
        /// helper columns first and the chosen parameters after them. It makes sure the same helper
        /// columns are hidden, then re-initialises the browser with that list and the existing data
        /// table.
        /// </summary>
        private void AfterSelectParameters(object sender, EventArgs e)
        {

            List<String> hp = new List<string>();
            if (!hp.Contains(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW))
            {
                hp.Add(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW);
            }
            if (!hp.Contains(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID))
            {
                hp.Add(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID);
            }

            if (!hp.Contains(GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                hp.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }

            if (!hp.Contains(GlobalConstantsBid.ZALTEZAElementHid_ParameterName))
            {
                hp.Add(GlobalConstantsBid.ZALTEZAElementHid_ParameterName);
            }
            if (!hp.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                hp.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);
            }
            if (!hp.Contains("OpeningInfo"))
            {
                hp.Add("OpeningInfo");
            }
            // The chosen parameters are added only when the list is non-null and non-empty.
            // Otherwise the browser gets only the helper columns.
            if (modifyFormModless.elementBrowser.selectedParameters != null && modifyFormModless.elementBrowser.selectedParameters.Count > 0)
            {
                hp.AddRange(modifyFormModless.elementBrowser.selectedParameters);
            }

            // A missing hidden-column set is created here, so the Contains and Add calls below
            // never run on null.
            if (modifyFormModless.elementBrowser.hiddenColumns == null)
            {
                modifyFormModless.elementBrowser.hiddenColumns = new HashSet<string>();
            }
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains("ZALTEZAElementHid"))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add("ZALTEZAElementHid");
            }

            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains("ZALTEZAElementHIDParameters"))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add("ZALTEZAElementHIDParameters");
            }

            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(modifyFormModless.elementBrowser.bidBrowser.UNIQUEID);
            }
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains("OpeningInfo"))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add("OpeningInfo");
            }

            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(modifyFormModless.elementBrowser.bidBrowser.VIRTUAL_ROW);
            }
            modifyFormModless.elementBrowser.bidBrowser.Init(_commandData, modifyFormModless.elementBrowser._dataTable, hp, modifyFormModless.elementBrowser.bidBrowser._controler);

        }

        /// <summary>
        /// Builds and configures the form and returns Succeeded once it is wired. The form is not
        /// shown here; the Idling handler shows it later. The selectedElements parameter hides the
        /// field of the same name, so this method does not change the field.
        /// </summary>
        public Result ModifyElementsModless(List<Tuple<ElementInfoCS, DataRow>> dTuples, List<Document> allDocuments,
          List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
          String categorySelectedParametersXmlFile,
          List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData,
          List<OpeningInfo> allOpenings,
          DataTable ElementRelations,
          DataTable AditionalInfo,
          Common.Controls.Modify2.Controllers.MultiConfigurationController2 controllerMC = null,
          bool showOpeningHost = false)
        {
            Ac.Gui.Forms.Progress.Hide();
            // This check comes before any form is created, so returning Failed leaves no form and
            // no event subscriptions behind.
            if ((!enableMultipleCategories) && (SelectionUtils.IsMultipleCategoriesSelected(_commandData)))
            {
                return Result.Failed;
            }

            this.modifyFormModless = new MODIFY2_TEST();

            modifyFormModless.Load += new System.EventHandler(this.MODIFY2_TEST_Load);
            // This is the name InspectStructuralOpeningsChanges looks for among open forms to
            // prevent a second instance.
            modifyFormModless.Name = "ModlessInsertUpdate";
            modifyFormModless.Size = new System.Drawing.Size(1090, 450);
            modifyFormModless.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;
            modifyFormModless.FormController = new Utilities.Modify2CommonCommandsForInterference();

            MenuCommandsController controller = new MenuCommandsController();
            // The menu controller gets this class's RefreshChanges, so its commands rebuild the
            // grid through the same recheck path.
            controller.RefreshChanges = RefreshChanges;
            modifyFormModless.FormController = controller;
            if (controllerMC != null)
            {
                modifyFormModless.FormMultiConfigurationController = controllerMC;
            }
            modifyFormModless.FormMultiConfigurationController = browseControl;
            // The checkbox starts in the state requested by the caller. Its change handler is
            // attached only later, so setting it here fires no refresh.
            browseControl._checkBoxShowHideHost.Checked = showOpeningHost;
            if (!enableMultipleCategories)
            {
                modifyFormModless.DissablePickCategoriesButton(false);
            }

            modifyFormModless.Text = "Insert/Update Structural Openings";
            modifyFormModless.elementBrowser.MultiSelect = enableMultipleCategories;
            modifyFormModless.MinimizeFormOnAdjustView = true;
            // Its boolean result decides, further down, whether the form is ever shown.
            bool foundItems = modifyFormModless.ShowDialogOPENINGS2MODLESS(_commandData, dTuples, allDocuments, elements, selectedElements, categorySelectedParametersXmlFile,
                SelectedLinkedDocumentInformationData, allOpenings, ElementRelations, AditionalInfo, RefreshChanges);

            // Handlers and layout are set up after the data is loaded. If any step throws, the
            // exception is logged and the steps after it are skipped.
            try
            {
                modifyFormModless.elementBrowser.bidBrowser.AfterDeletedAllOfSelected += bidBrowser_AfterDelete;
                modifyFormModless.elementBrowser.bidBrowser.initTransaction4Modless = true;
                modifyFormModless.buttonAdjustView.Visible = false;
                modifyFormModless.elementBrowser.AfterSelectParameters += AfterSelectParameters;
                modifyFormModless.elementBrowser.CellFormatting += DataGridView_CellFormattingITX;
                modifyFormModless.buttonCancel.Visible = false;
                // Columns 1 and 2 of the button layout are set to auto-size, since the adjust-view
                // and cancel buttons have just been hidden.
                modifyFormModless.tableLayoutPanel1.ColumnStyles[2] = new ColumnStyle(SizeType.AutoSize);
                modifyFormModless.tableLayoutPanel1.ColumnStyles[1] = new ColumnStyle(SizeType.AutoSize);
                browseControl._checkBoxShowHideHost.CheckStateChanged += CheckBoxShowHideHost_CheckedChanged;
                // The dynamic section box is ticked only when no value for it is stored for the
                // session yet.
                if (!modifyFormModless.elementBrowser._bem.IsDynamicSectionBoxSessionValueAvailable())
                {
                    modifyFormModless.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked = true;
                    modifyFormModless.elementBrowser._bem.CheckBoxDynamicSectionBox.Checked = true;
                }
            }
            catch (Exception exc) { DebugUtilities.WriteLine(" ModifyElementsModless - modifyFormModless.buttonAdjustView.Visible = false; ", exc); }

            revitApp = _commandData.Application;
            // The form is shown from Idling, not from here. The handler is removed later with a
            // new delegate instance, which works because delegates compare equal by target and
            // method.
            revitApp.Idling += new EventHandler<IdlingEventArgs>(revitApp_Idling);
            try
            {
                // Closing the form on either document event covers both closing paths. A failure
                // to subscribe is ignored.
                revitApp.Application.DocumentClosing += Application_DocumentClosing;
                revitApp.Application.DocumentClosed += Application_DocumentClosed;
            }
            catch { }
            // For example, if foundItems is false then CanShowForm becomes false. The first idle
            // pass then finds the hidden form, skips showing it and performs the full teardown.
            if (foundItems)
            {
                CanShowForm = true;
            }
            else
            {
                CanShowForm = false;
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Raised during the first Show in the Idling handler, after that handler has set the
        /// delete-completed flag to false. The flag therefore ends up true once the form has
        /// loaded.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            try
            {

                try
                {
                    modifyFormModless.elementBrowser._bem._deleteCompleted = true;
                }
                catch
                {


                }
            }
            catch { }
        }
        /// <summary>
        /// The form is closed when a document starts closing. The next idle pass then sees it as
        /// not visible with CanShowForm false and cleans up.
        /// </summary>
        private void Application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            try
            {
                if (modifyFormModless != null)
                {
                    modifyFormModless.Close();
                }
            }
            catch { }
        }
        /// <summary>
        /// Does the same as the closing handler, for the closed event. Closing an already closed
        /// form is guarded only by the null check and the empty catch.
        /// </summary>
        private void Application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            try
            {
                if (modifyFormModless != null)
                {
                    modifyFormModless.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the checkbox state into the openings display controller. The grid is refreshed
        /// only when the controller is a ShowDataTableOpenings and the data table has at least one
        /// row.
        /// </summary>
        private void CheckBoxShowHideHost_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null && modifyFormModless.elementBrowser.bidBrowser._displayDTController != null && modifyFormModless.elementBrowser.bidBrowser._displayDTController is ShowDataTableOpenings)
            {
                ((ShowDataTableOpenings)(modifyFormModless.elementBrowser.bidBrowser._displayDTController)).showHostRows = cb.Checked;
                if (modifyFormModless.elementBrowser._dataTable != null && modifyFormModless.elementBrowser._dataTable.Rows.Count > 0)
                {
                    modifyFormModless.elementBrowser.bidBrowser.Refresh();
                }
            }
        }
        /// <summary>buttonAdjustView_Click</summary>
        public void buttonAdjustView_Click(object sender, EventArgs e)
        {
            // Runs only the linked-file recheck. Unlike RefreshChanges, it does not restore the
            // tree view controller or call UpdateTree.
            sofm.RecheckWithLikedFileRefresh(this);
        }

        /// <summary>
        /// Acts only while the form exists but is not visible. The first such pass with CanShowForm
        /// true shows the form and clears the flag, so later hidden states, such as after closing,
        /// fall into the teardown branch.
        /// </summary>
        private void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            if (modifyFormModless != null && !modifyFormModless.Visible)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;
                    if (selectedElements.Count > 0)
                    {
                        // The tree-select handler is attached only when there is a selection to
                        // carry over, and the browser receives the stored selected elements.
                        BidBrowserModify2 browser = modifyFormModless.elementBrowser.bidBrowser; ;
                        browser.TreeAfterSelect += this.modifyFormModless.elementBrowser.bidBrowser_TreeAfterSelect;
                        this.modifyFormModless.elementBrowser.selectedElements = selectedElements;
                    }
                    
                    try
                    {
                        if (firstTimeShowing)
                        {
                            modifyFormModless.elementBrowser._bem._deleteCompleted = false;
                            firstTimeShowing = false;
                        }
                    }
                    catch
                    {
                    }

                    // The form is shown modeless with a FormWrapper owner, so Revit stays usable
                    // while it is open.
                    modifyFormModless.Show(new FormWrapper());
                }
                else
                {
                    // Teardown drops the form reference and removes the Idling and
                    // document-closing handlers. It also unregisters the opening updater for this
                    // add-in id, and any failure there is ignored.
                    modifyFormModless = null;
                    revitApp.Idling -= new EventHandler<IdlingEventArgs>(revitApp_Idling);
                    revitApp.Application.DocumentClosing -= Application_DocumentClosing;
                    revitApp.Application.DocumentClosed -= Application_DocumentClosed;
                    if (_commandData != null)
                    {
                        try
                        {
                            ModifyModlessFormControls.OpeningModlessTrigger.UnregisterUpdater(_commandData.Application.ActiveAddInId);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        private void RegisterUpdaterForModifyManyModlessForm()
        {
            if (_commandData != null)
            {
                try
                {
                    ModifyModlessFormControls.OpeningModlessTrigger updater = new ModifyModlessFormControls.OpeningModlessTrigger(_commandData.Application.ActiveAddInId);
                    updater._document = _commandData.Application.ActiveUIDocument.Document;
                    updater._commandData = _commandData;
                    updater.SetModifyForm(ref this.modifyFormModless);
                    updater.RegisterUpdater(updater);
                }
                catch { }
            }
        }
      
        /// <summary>
        /// Colours grid cells: cells the element does not expose, or cells of read-only elements,
        /// turn grey and read-only. Group columns turn yellow when the row is not visible, orange
        /// for virtual rows and green otherwise, and rows without PelreLiaHasWHParam are painted
        /// red.
        /// </summary>
        public void DataGridView_CellFormattingITX(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The outer catch means any uncaught failure below, such as a missing
            // PelreLiaHasWHParam cell, skips all remaining colouring for that cell.
            try
            {
                DataGridView grid = (DataGridView)sender;

                HashSet<String> exposedParameterNames;
                ElementInfoCS elementInfo;
                try
                {
                    // These hidden cells hold a HashSet of parameter names and the row's
                    // ElementInfoCS object. If either column is missing or the cast fails, the
                    // greying step is skipped.
                    exposedParameterNames = (HashSet<String>)grid.Rows[e.RowIndex].Cells["ZALTEZAElementHIDParameters"].Value;
                    elementInfo = (ElementInfoCS)grid.Rows[e.RowIndex].Cells["ZALTEZAElementHid"].Value;
                    if (!exposedParameterNames.Contains(grid.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
                    {
                        // Only a cell in an editable column is greyed and locked. Columns that are
                        // already read-only keep their style.
                        if (!grid.Columns[e.ColumnIndex].ReadOnly)
                        {
                            e.CellStyle.BackColor = Color.LightGray;
                            grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                        }
                    }
                }
                catch { }
                Form form = grid.FindForm();
                MODIFY2_TEST ModifyForm = null;
                if (form is MODIFY2_TEST)
                {
                    ModifyForm = form as MODIFY2_TEST;
                }
                Color c = Color.Red;
                // This cast is outside the inner try blocks. If the column is missing or holds no
                // bool, the outer catch ends formatting for the cell, red marking included.
                bool valid = (bool)grid.Rows[e.RowIndex].Cells["PelreLiaHasWHParam"].Value;
                try
                {
                    // Both flags default to false when their cell cannot be read. An unreadable
                    // visibility flag therefore counts as a hidden row and gets the hidden-row
                    // colour.
                    bool isVirtualRow = false;
                    try
                    {
                        isVirtualRow = (bool)grid.Rows[e.RowIndex].Cells[GlobalConstantsBid.VIRTUAL_ROW].Value;
                    }
                    catch { }

                    bool isRowVisible = false;
                    try
                    {
                        isRowVisible = (bool)grid.Rows[e.RowIndex].Cells[GlobalConstantsBid.ZALTEZARowVisible_ParameterName].Value;
                    }
                    catch { }
                    if (!isRowVisible)
                    {
                        // Only group-field columns are coloured by the row state. Other columns
                        // keep their default or greyed colour.
                        if (ModifyForm.elementBrowser.bidBrowser.GroupFields.Contains(grid.Columns[e.ColumnIndex].Name))
                        {
                            e.CellStyle.BackColor = Color.FromArgb(255, 255, 255, 128); 
                        }
                    }
                    else
                    {
                        if (isVirtualRow)
                        {
                            if (ModifyForm.elementBrowser.bidBrowser.GroupFields.Contains(grid.Columns[e.ColumnIndex].Name))
                            {
                                e.CellStyle.BackColor = Color.FromArgb(255, 243, 170, 11);
                            }
                        }
                        else
                        {
                            if (ModifyForm.elementBrowser.bidBrowser.GroupFields.Contains(grid.Columns[e.ColumnIndex].Name))
                            {
                                e.CellStyle.BackColor = Color.LightGreen;
                            }
                        }
                    }
                }
                catch { }
                // Red goes on the whole row's default style, not just on the current cell.
                if (!valid)
                {
                    grid.Rows[e.RowIndex].DefaultCellStyle.BackColor = c;
                }
            }
            catch { }
        }

    }
}
