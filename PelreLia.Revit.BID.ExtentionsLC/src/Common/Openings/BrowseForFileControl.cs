/*
 * Adds a file-browse row (label, path text box, Browse button, face-based opening checkbox) and a
 * host-visibility checkbox to the top table layout panel of an element browser. InitController
 * stores the browser, registers this object as its multiconfiguration controller and calls
 * RefreshControls, which builds the controls, places them according to ShowBrowseForFile and then
 * restores configuration state. Clicking Browse gets a path from PromptToOpenFile, through the
 * promptForFile callback or an XML open dialog, and passes any non-blank path to
 * buttonBrowseClick. CloseDataRefresh resets FromSelection, calls refreshCallback and reapplies
 * the sort filter, swallowing any exception.
 */
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public class BrowseForFileControl : Modless_MulticonfigurationController
    {
        #region Constructor...
        /// <summary>
        /// Replaced by a new instance on every RefreshControls call, so a reference taken before a
        /// refresh points to a checkbox that is no longer shown.
        /// </summary>
        public CheckBox _checkBoxFaceBasedOpening = new CheckBox();
        /// <summary>
        /// Unlike the other controls, this checkbox is created once and reused across refreshes;
        /// InitalizeBrowseControls only resets its properties.
        /// </summary>
        public CheckBox _checkBoxShowHideHost = new CheckBox();

        /// <summary>
        /// Read only by RefreshControls, so it must be set before InitController to affect the
        /// layout.
        /// </summary>
        public bool ShowBrowseForFile = true;

        public BrowseForFileControl(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
            try
            {
                // Accessing SortFilterController inside try means a null controller, which would
                // throw NullReferenceException, is silently ignored.
                this.SortFilterController.FromSelection = false;
            }
            catch { }
        }
        #endregion

        #region Private Properties

        TableLayoutPanel _tlpBrowseForFile;
        Label _lblBrowse;
        public Button _buttonBrowse;
        public TextBox _tbBrowse;

        #endregion

        #region Public Properties: CALLBACK FUNCTIONS

        /// <summary>
        /// Invoked by buttonBrowse_Click with the chosen path and false; the returned bool is
        /// ignored.
        /// </summary>
        public System.Func<string, bool, bool> buttonBrowseClick;
        /// <summary>
        /// Invoked with an empty string from CloseDataRefresh; the returned bool is ignored.
        /// </summary>
        public System.Func<string, bool> refreshCallback;
        /// <summary>
        /// When set, replaces the built-in XML dialog; a null or whitespace result is treated like
        /// a cancelled dialog.
        /// </summary>
        public System.Func<string> promptForFile;

        #endregion

        /// <summary>
        /// Must run before RefreshControls can find anything, because it sets _elementBrowser; the
        /// ref argument is only read, never reassigned.
        /// </summary>
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            try
            {
                this.SortFilterController.FromSelection = false;
            }
            catch { }

            // Registering this instance is what lets CloseDataRefresh find a controller on the
            // browser and reapply its sort filter.
            _elementBrowser.FormMultiConfigurationController = this;
            RefreshControls();
        }

        #region Save Last Configurations

        public override void CloseDataRefresh()
        {
            if (this.SortFilterController != null)
            {
                this.SortFilterController.FromSelection = false;
            }

            try
            {
                if (refreshCallback != null)
                {
                    refreshCallback("");
                }
                // After InitController this is normally this same instance, so SetSortFilter
                // reapplies this controller's own filter.
                if (_elementBrowser.FormMultiConfigurationController != null &&
                    _elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                {
                    _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                }
                
            }
            catch { }
        }

        #endregion

        #region MultiConfiguration Control Functionality

        public override void RefreshControls()
        {
            base.RefreshControls();

            try
            {
                // Both panels are looked up by name; if the top panel is missing nothing is built
                // and IsLoaded is left unchanged.
                var tableLayoutControl = FormsUtilities.GetControlByName(_elementBrowser, "tableLayoutPanelTopControls") as TableLayoutPanel;
                var panelTableLayout = FormsUtilities.GetControlByName(_elementBrowser, panelTableLayoutControlName) as TableLayoutPanel;
                if (panelTableLayout != null)
                {
                    panelTableLayout.Visible = false;
                }

                if (tableLayoutControl != null)
                {
                    tableLayoutControl.Margin = new Padding(0, 0, 0, 0);
                    tableLayoutControl.Padding = new Padding(0, 0, 0, 0);
                    // Two rows are reserved: with ShowBrowseForFile the browse row takes row 0 and
                    // the host checkbox flows into the next free cell.
                    tableLayoutControl.RowCount = 2;

                    _tlpBrowseForFile = new TableLayoutPanel();

                    //get all controls
                    _tlpBrowseForFile = new TableLayoutPanel();
                    _lblBrowse = new Label();
                    _tbBrowse = new TextBox();
                    _buttonBrowse = new Button();
                    this._checkBoxFaceBasedOpening = new CheckBox();

                    // Layout is suspended while the row is filled and resumed after placement, so
                    // the panel lays out once instead of per added control.
                    _tlpBrowseForFile.SuspendLayout();

                    InitalizeBrowseControls();

                    //
                    // _tlpBrowseForFile
                    // 
                    this._tlpBrowseForFile.AutoSize = true;
                    this._tlpBrowseForFile.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    // Seven auto-sized columns are declared but only columns 0 to 3 receive
                    // controls; the rest stay empty.
                    this._tlpBrowseForFile.ColumnCount = 7;
                    this._tlpBrowseForFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tlpBrowseForFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tlpBrowseForFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tlpBrowseForFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tlpBrowseForFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tlpBrowseForFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tlpBrowseForFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    this._tlpBrowseForFile.Controls.Add(this._lblBrowse, 0, 0);
                    this._tlpBrowseForFile.Controls.Add(this._tbBrowse, 1, 0);
                    this._tlpBrowseForFile.Controls.Add(this._buttonBrowse, 2, 0);
                    this._tlpBrowseForFile.Controls.Add(this._checkBoxFaceBasedOpening, 3, 0);
                    this._tlpBrowseForFile.Location = new System.Drawing.Point(12, 12);
                    this._tlpBrowseForFile.Name = "_tlpBrowseForFile";
                    this._tlpBrowseForFile.RowCount = 1;
                    this._tlpBrowseForFile.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
                    this._tlpBrowseForFile.Size = new System.Drawing.Size(749, 29);
                    this._tlpBrowseForFile.TabIndex = 0;

                    if (ShowBrowseForFile)
                    {
                        // Spanning every column of the top panel gives the browse row the full
                        // width of row 0.
                        tableLayoutControl.Controls.Add(this._tlpBrowseForFile, 0, 0); //row 0, column 0
                        tableLayoutControl.SetColumnSpan(this._tlpBrowseForFile, tableLayoutControl.ColumnCount);

                        // Added without a cell position, so the table places it in the next free
                        // cell after the spanned row.
                        tableLayoutControl.Controls.Add(this._checkBoxShowHideHost);
                    }
                    else
                    {
                        this._checkBoxShowHideHost.Margin = new Padding(35, this._checkBoxShowHideHost.Margin.Top,
                                                                            this._checkBoxShowHideHost.Margin.Right,
                                                                            this._checkBoxShowHideHost.Margin.Bottom);
                        // Without the browse row the host checkbox sits in column 5 of row 0, with
                        // a 35-pixel left margin.
                        tableLayoutControl.Controls.Add(this._checkBoxShowHideHost, 5, 0);
                    }


                    _tlpBrowseForFile.ResumeLayout(false);
                    _tlpBrowseForFile.PerformLayout();

                    tableLayoutControl.ResumeLayout(false);
                    tableLayoutControl.PerformLayout();
                    
                    // Called only after the new controls are in place, so configuration values are
                    // applied to the controls now shown.
                    SetSavedConfiguration(null, null);

                    SetConfigurationControls();

                    // Reached only when the top panel was found and every step above completed
                    // without throwing.
                    IsLoaded = true;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs on freshly created controls each refresh, so each new Browse button gets exactly
        /// one Click handler.
        /// </summary>
        void InitalizeBrowseControls()
        {
            // 
            // _lblBrowse
            // 
            this._lblBrowse.Anchor = AnchorStyles.Left;
            this._lblBrowse.AutoSize = true;
            this._lblBrowse.Location = new System.Drawing.Point(3, 8);
            this._lblBrowse.Name = "_lblBrowse";
            this._lblBrowse.Size = new System.Drawing.Size(26, 13);
            this._lblBrowse.TabIndex = 0;
            this._lblBrowse.Text = "File:";
            // 
            // _tbBrowse
            // 
            this._tbBrowse.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._tbBrowse.Location = new System.Drawing.Point(35, 6);
            this._tbBrowse.Name = "_tbBrowse";
            this._tbBrowse.Size = new System.Drawing.Size(258, 20);
            this._tbBrowse.TabIndex = 1;
            // 
            // _buttonBrowse
            // 
            this._buttonBrowse.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._buttonBrowse.Location = new System.Drawing.Point(299, 3);
            this._buttonBrowse.Name = "_buttonBrowse";
            this._buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this._buttonBrowse.TabIndex = 2;
            this._buttonBrowse.Text = "Browse...";
            this._buttonBrowse.UseVisualStyleBackColor = true;
            this._buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // checkBoxFaceBasedOpening
            // 
            this._checkBoxFaceBasedOpening.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._checkBoxFaceBasedOpening.AutoSize = true;
            this._checkBoxFaceBasedOpening.Location = new System.Drawing.Point(486, 9);
            this._checkBoxFaceBasedOpening.Name = "checkBoxFaceBasedOpening";
            this._checkBoxFaceBasedOpening.Size = new System.Drawing.Size(126, 17);
            this._checkBoxFaceBasedOpening.TabIndex = 3;
            this._checkBoxFaceBasedOpening.Text = "Face Based Opening";
            this._checkBoxFaceBasedOpening.UseVisualStyleBackColor = true;

            // 
            // checkBoxShowHideHost
            // 
            this._checkBoxShowHideHost.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._checkBoxShowHideHost.AutoSize = true;
            this._checkBoxShowHideHost.Location = new System.Drawing.Point(618, 9);
            this._checkBoxShowHideHost.Name = "checkBoxShowHideHost";
            this._checkBoxShowHideHost.Size = new System.Drawing.Size(128, 17);
            this._checkBoxShowHideHost.TabIndex = 4;
            this._checkBoxShowHideHost.Text = "Show Opening's Host";
            this._checkBoxShowHideHost.UseVisualStyleBackColor = true;
            // Only the left margin changes to 35; top, right and bottom keep their current values.
            this._checkBoxShowHideHost.Margin = new Padding(35, this._checkBoxShowHideHost.Margin.Top,
                                                            this._checkBoxShowHideHost.Margin.Right,
                                                            this._checkBoxShowHideHost.Margin.Bottom);
        }

        /// <summary>
        /// Returns an empty string when the dialog is cancelled; with promptForFile set, that
        /// callback's result is returned unchanged.
        /// </summary>
        public string PromptToOpenFile()
        {
            if (promptForFile == null)
            {
                string fileName = "";

                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                // Only XML files are offered in the dialog.
                openFileDialog.Filter = "XML Files (*.xml)|*.xml";
                var result = openFileDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    fileName = openFileDialog.FileName;
                }

                return fileName;
            }
            else
            {
                return promptForFile();
            }
        }

        private void buttonBrowse_Click(object sender, System.EventArgs e)
        {
            var fileName = PromptToOpenFile();
            // A cancelled dialog or blank callback result stops here, so buttonBrowseClick never
            // receives an empty path.
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                if (buttonBrowseClick != null)
                {
                    buttonBrowseClick(fileName, false);
                }
            }
        }

        #endregion
    }
}
