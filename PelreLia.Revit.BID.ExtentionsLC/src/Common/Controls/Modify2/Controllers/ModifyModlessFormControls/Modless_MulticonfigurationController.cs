/*
 * Manages named configurations for a modeless element browser: saving, saving under a new name,
 * renaming and deleting them. Each configuration is a pair of files, a configuration file and a
 * grouping file, whose paths GetFiles resolves from the name. Each write copies the current
 * working files (_selectedParametersFileName and _groupingFileName) onto that pair after the
 * configuration name is stamped into the grouping file, and the sort/filter state is stored
 * separately under the same name. When the set of saved names changes, the combo box handler is
 * detached while the list and controls are rebuilt, then attached again. Save, rename and delete
 * catch every exception and only write it to the debug log.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class Modless_MulticonfigurationController : MultiConfigurationController2
    {
        public Modless_MulticonfigurationController(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
        }


        /// <summary>
        /// Reloads the browser's configuration, then reapplies the sort filter only when both the
        /// form's multi-configuration controller and its SortFilterController exist, so a browser
        /// without either is refreshed without a null dereference.
        /// </summary>
        public override void CloseDataRefresh()
        {
            _elementBrowser.RefreshConfiguration();

            if (_elementBrowser.FormMultiConfigurationController != null)
            {
                if (_elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                {
                    _elementBrowser.FormMultiConfigurationController.SetSortFilter();
                }
            }
        }
        /// <summary>
        /// Prompts for a name. A cancelled dialog or an empty entry leaves newConfigurationName
        /// null, and nothing is written.
        /// </summary>
        public override void SaveFileAs()
        {
            string newConfigurationName = null;

            var form = new FormGetValue(this._buttonSaveAs.Text, typeof(string), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
            this.SetSelectedValue(ref form);
            if (form.ShowDialog() == DialogResult.OK)
            {
                newConfigurationName = form.ReturnValue;
            }

            if (!string.IsNullOrEmpty(newConfigurationName))
            {
                string configurationFileName = null;
                string groupingFileName = null;
                this.GetFiles(newConfigurationName, out configurationFileName, out groupingFileName);

                // Only the configuration file is tested. An existing name is reported to the user
                // and never overwritten, so SaveFileAs cannot replace a saved configuration.
                if (System.IO.File.Exists(configurationFileName))
                {
                    Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", newConfigurationName));
                }
                else
                {
                    string newFileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string newGroupingFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    // The new name is written into the working grouping file before it is copied,
                    // so the saved grouping file carries the name it is stored under.
                    ElementFilterSelected.SetConfigurationName(newGroupingFileName, newConfigurationName);
                    // Keeps the in-memory filter's name in step with the files just written.
                    this._elementFilterSelected.ConfigurationName = newConfigurationName;

                    InputOutputUtilities.CopyFile(newFileName, configurationFileName);
                    InputOutputUtilities.CopyFile(newGroupingFileName, groupingFileName);
                    // Sort/filter settings are persisted apart from the two copied files, keyed by
                    // the configuration name.
                    this.SerializeSortFilterController(newConfigurationName);

                    if (this.SortFilterController != null)
                    {
                        this.SortFilterController.FromSelection = false;
                    }

                    // Detaching first lets SetSavedConfiguration and SetConfigurationControls
                    // change the list and selection without running
                    // comboBoxSavedConfiguration_SelectedIndexChanged.
                    _comboBoxSavedConfiguration.SelectedIndexChanged -= new EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);
                    SetSavedConfiguration(null, null);

                    this.SetConfigurationControls();

                    // Reattaching afterwards restores the handler for later user selections.
                    // Skipping this would leave selection changes ignored.
                    _comboBoxSavedConfiguration.SelectedIndexChanged += new EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);
                }
            }
        }
        /// <summary>
        /// Overwrites the selected configuration in place, reusing its name. If the list has fewer
        /// than two entries, or the selected row's Value is DBNull, it falls back to SaveFileAs.
        /// For example, a blank DBNull entry prompts for a name, while selecting "Walls" rewrites
        /// the files of Walls.
        /// </summary>
        public override void SaveClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    this.SaveFileAs();
                    return;
                }

                var dataRow = _comboBoxSavedConfiguration.SelectedItem as System.Data.DataRowView;
                if (((dataRow != null) && (dataRow["Value"] is System.DBNull)))
                {
                    this.SaveFileAs();
                    return;
                }
                // If no row is selected, or the selection is not a DataRowView, nothing is saved.
                if (dataRow == null)
                {
                    return;
                }

                var configurationName = dataRow["Value"].ToString();
                string configurationFileName = null;
                string groupingFileName = null;
                this.GetFiles(configurationName, out configurationFileName, out groupingFileName);

                // The old pair is removed before copying, so the copies recreate them from the
                // current working files.
                InputOutputUtilities.DeleteFile(configurationFileName);
                InputOutputUtilities.DeleteFile(groupingFileName);

                string newFileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string newGroupingFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                ElementFilterSelected.SetConfigurationName(newGroupingFileName, configurationName);
                InputOutputUtilities.CopyFile(newFileName, configurationFileName);
                InputOutputUtilities.CopyFile(newGroupingFileName, groupingFileName);

                // The sort/filter state is keyed by the combo box's SelectedValue rather than by
                // the configurationName local.
                this.SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, file errors included, is only logged and never shown to the user.
                DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
        }
        /// <summary>
        /// Renames by removing the old file pair and writing the current working files under the
        /// new name. With fewer than two list entries, or a DBNull Value, nothing happens.
        /// </summary>
        public override void RenameClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2) { return; }

                string oldConfigurationName = null;
                var dataRow = _comboBoxSavedConfiguration.SelectedItem as System.Data.DataRowView;
                if (dataRow["Value"] is System.DBNull) { return; }

                oldConfigurationName = dataRow["Value"].ToString();
                string newConfigurationName = null;

                var form = new FormGetValue(this._buttonRename.Text, typeof(string), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
                this.SetSelectedValue(ref form);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    newConfigurationName = form.ReturnValue;
                }

                if (!string.IsNullOrEmpty(newConfigurationName))
                {

                    string configurationFileName = null;
                    string groupingFileName = null;
                    // The existence check runs only when the names differ ignoring case. Renaming
                    // "walls" to "Walls" targets the same files and is therefore not rejected.
                    if (!string.Equals(newConfigurationName, oldConfigurationName, StringComparison.OrdinalIgnoreCase))
                    {
                        this.GetFiles(newConfigurationName, out configurationFileName, out groupingFileName);
                        if (System.IO.File.Exists(configurationFileName))
                        {
                            Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", newConfigurationName));
                            return;
                        }
                    }

                    // The old pair must be resolved and deleted before the new paths overwrite the
                    // out variables.
                    this.GetFiles(oldConfigurationName, out configurationFileName, out groupingFileName);

                    InputOutputUtilities.DeleteFile(configurationFileName);
                    InputOutputUtilities.DeleteFile(groupingFileName);

                    string newFileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string newGroupingFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(newGroupingFileName, newConfigurationName);

                    this.GetFiles(newConfigurationName, out configurationFileName, out groupingFileName);
                    InputOutputUtilities.CopyFile(newFileName, configurationFileName);
                    InputOutputUtilities.CopyFile(newGroupingFileName, groupingFileName);

                    if (this.SortFilterController != null)
                    {
                        if (!string.IsNullOrEmpty(this.singleCategory))
                        {
                            // Stored sort/filter settings are renamed only when a single category
                            // is set. Otherwise they stay under the old name.
                            this.SortFilterController.Rename(this.singleCategory, oldConfigurationName, newConfigurationName);
                        }
                    }

                    this._elementFilterSelected.ConfigurationName = newConfigurationName;

                    // As in SaveFileAs, the handler is detached while the list is rebuilt and then
                    // reattached.
                    _comboBoxSavedConfiguration.SelectedIndexChanged -= new EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);
                    SetSavedConfiguration(null, null);

                    SetConfigurationControls();

                    _comboBoxSavedConfiguration.SelectedIndexChanged += new EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
        }
        /// <summary>
        /// Deletes the selected configuration's files and any sort/filter settings stored for it,
        /// then resets the controls and refreshes the browser. A DBNull entry is ignored.
        /// </summary>
        public override void DeleteClick()
        {
            try
            {
                var dataRow = _comboBoxSavedConfiguration.SelectedItem as System.Data.DataRowView;
                if (((dataRow != null) && (dataRow["Value"] is System.DBNull)))
                {
                    return;
                }

                // The name is taken from the combo box's displayed text, not from the row's Value.
                var configurationName = _comboBoxSavedConfiguration.Text;
                string configurationFileName = null;
                string groupingFileName = null;
                this.GetFiles(configurationName, out configurationFileName, out groupingFileName);
                // Selection moves to the first entry before the files are removed. The handler is
                // not detached here, so this change goes through
                // comboBoxSavedConfiguration_SelectedIndexChanged.
                _comboBoxSavedConfiguration.SelectedIndex = 0;

                InputOutputUtilities.DeleteFile(configurationFileName);
                InputOutputUtilities.DeleteFile(groupingFileName);


                if (this.SortFilterController != null)
                {
                    if (!string.IsNullOrEmpty(this.singleCategory))
                    {
                        // Stored sort/filter settings are deleted only when a single category is
                        // set.
                        this.SortFilterController.Delete(this.singleCategory, configurationName);
                    }
                }
                SetSavedConfiguration(null, null);
                SetConfigurationControls();


               
                // The refresh runs last so the browser and sort filter reflect the removal.
                this.CloseDataRefresh();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }
        }
    }
}
