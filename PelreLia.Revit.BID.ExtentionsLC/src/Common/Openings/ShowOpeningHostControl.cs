/*
 * Extends the multi-configuration controller of the modeless Modify Openings browser with a "Show
 * Opening's Host" check box. InitController stores the element browser and registers this
 * controller as its configuration controller. It then calls RefreshControls, which hides the
 * builder panel, places the check box in the top panel and loads the saved configuration.
 * CloseDataRefresh runs when data is refreshed after closing: it clears the from-selection flag,
 * calls the optional callback and reapplies sorting and filtering to the browser grid.
 */
using System;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Drawing;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    /// <summary>
    /// Configuration controller for Modify Openings that adds the "Show Opening's Host" option.
    /// </summary>
    public class ShowOpeningHostControl : Modless_MulticonfigurationController
    {
        /// <summary>
        /// Optional hook called with an empty string in CloseDataRefresh; its bool result is not
        /// used.
        /// </summary>
        public Func<string, bool> refreshCallback = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowOpeningHostControl"/> class.
        /// </summary>
        /// <param name="ConfigurationFolder">Configuration folder.</param>
        public ShowOpeningHostControl(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
            try
            {
                // Any exception while clearing the flag is ignored, so construction never fails
                // here.
                this.SortFilterController.FromSelection = false;
            }
            catch { }
        }

        /// <summary>
        /// One check box instance is created with the controller and reused every time
        /// RefreshControls places it.
        /// </summary>
        public CheckBox _checkBoxShowHideHost = new CheckBox();

        /// <summary>
        /// Used in CloseDataRefresh only when the registered controller has no SortFilterController
        /// of its own.
        /// </summary>
        SortFilterControllerOpenings sortFilter = new SortFilterControllerOpenings("BEMC01\\_SFS");

        /// <summary>
        /// Must be called before RefreshControls or CloseDataRefresh can reach the browser, since
        /// both go through _elementBrowser. Registering this instance means CloseDataRefresh finds
        /// this controller as the browser's FormMultiConfigurationController.
        /// </summary>
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            try
            {
                this.SortFilterController.FromSelection = false;
            }
            catch { }
            _elementBrowser.FormMultiConfigurationController = this;

            RefreshControls();
        }

        /// <summary>
        /// Refreshes the controls.
        /// </summary>
        public override void RefreshControls()
        {
            // The base class builds its controls first; the lookups below search the browser for
            // controls by name.
            base.RefreshControls();
            try
            {
                var tableLayoutPanelTopControls = FormsUtilities.GetControlByName(_elementBrowser, "tableLayoutPanelTopControls") as TableLayoutPanel;
                var panelBuilder = FormsUtilities.GetControlByName(_elementBrowser, panelTableLayoutControlName) as TableLayoutPanel;
                // The builder panel is hidden whenever it is found.
                if (panelBuilder != null)
                {
                    panelBuilder.Visible = false;
                }
                // Everything below, including loading the saved configuration and setting
                // IsLoaded, happens only when the top panel exists; otherwise IsLoaded is left
                // unchanged.
                if (tableLayoutPanelTopControls != null)
                {
                    //
                    // _checkBoxShowHideHost
                    // 
                    this._checkBoxShowHideHost.Dock = System.Windows.Forms.DockStyle.Fill;
                    this._checkBoxShowHideHost.AutoSize = true;
                    this._checkBoxShowHideHost.Location = new System.Drawing.Point(618, 9);
                    this._checkBoxShowHideHost.Name = "checkBoxShowHideHost";
                    this._checkBoxShowHideHost.Size = new System.Drawing.Size(128, 17);
                    this._checkBoxShowHideHost.TabIndex = 4;
                    this._checkBoxShowHideHost.Text = "Show Opening's Host";
                    this._checkBoxShowHideHost.UseVisualStyleBackColor = true;
                    // Only the left margin is changed, to 35, which sets the box apart from the
                    // controls before it; the other sides keep their current values.
                    this._checkBoxShowHideHost.Margin = new Padding(35, this._checkBoxShowHideHost.Margin.Top, this._checkBoxShowHideHost.Margin.Right, this._checkBoxShowHideHost.Margin.Bottom);

                    // The box goes into column 5, row 0 of the top panel.
                    tableLayoutPanelTopControls.Controls.Add(this._checkBoxShowHideHost, 5, 0);

                    tableLayoutPanelTopControls.ResumeLayout(false);
                    tableLayoutPanelTopControls.PerformLayout();
                    // The saved configuration is applied before SetConfigurationControls, and
                    // IsLoaded is set last, once both have run.
                    SetSavedConfiguration(null, null);
                    SetConfigurationControls();
                    IsLoaded = true;
                }
            }
            catch { }
        }
        /// <summary>
        /// Clears the from-selection flag, notifies refreshCallback and reapplies sorting and
        /// filtering. When the registered controller has a SortFilterController, its SetSortFilter
        /// is used. Otherwise the local sortFilter is applied, but only when it is not in
        /// from-selection mode and a single category is set. Any exception in the refresh is
        /// swallowed.
        /// </summary>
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
                if (_elementBrowser.FormMultiConfigurationController != null)
                {
                    if (_elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                    {
                        _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                    }
                    else if (sortFilter != null)
                    {
                        if (!sortFilter.FromSelection)
                        {
                            if (!string.IsNullOrEmpty(this.singleCategory))
                            {
                                try
                                {
                                    // The sort and filter file name is the selected saved
                                    // configuration plus ".xml"; for a selection "Default" the
                                    // file is "Default.xml".
                                    sortFilter.SetSortAndFilter(ref _elementBrowser.bidBrowser, this.singleCategory, this._comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                                    // After the filter runs, the browser's row count display is
                                    // updated from the grid's new row count.
                                    _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
