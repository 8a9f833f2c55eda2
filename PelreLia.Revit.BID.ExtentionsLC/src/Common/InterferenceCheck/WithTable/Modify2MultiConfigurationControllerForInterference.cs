/*
 * Adapts the saved-configuration controller for the interference check. Choosing an entry in the
 * configuration combo box opens it by its value or, for a default row, by its full path, and then
 * refreshes the controls. Save As asks for a name and refuses names that already exist. It tags
 * the working grouping file with the name, copies the working parameter and grouping files to the
 * new location, saves the sort and filter settings, and reloads the browser.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.InterferenceCheck.WithTable
{
    public class Modify2MultiConfigurationControllerForInterference : MultiConfigurationController2
    {
        public Modify2MultiConfigurationControllerForInterference(string ConfigurationFolder) : base(ConfigurationFolder) { }

        /// <summary>
        /// Acts only once IsLoaded is true and SelectedValue is not a DataRowView; exceptions,
        /// including a null SelectedValue reaching ToString, are logged and not rethrown.
        /// </summary>
        public override void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.IsLoaded)
                {
                    if (!(_comboBoxSavedConfiguration.SelectedValue is System.Data.DataRowView))
                    {
                        if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                        {
                            this.OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                        }
                        else
                        {
                            // An empty value falls back to the selected row, and that row is
                            // opened only when its IsDefault column is true.
                            DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                            if (dataRowView != null)
                            {
                                if (DataSetUtilities.GetValueBool(dataRowView.Row, "IsDefault"))
                                {
                                    this.OpenConfigurationDefault(dataRowView["FullPath"].ToString());
                                }
                            }
                        }
                        // Runs after either branch, even when nothing was opened.
                        SetConfigurationControls();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Cancelling the dialog or entering an empty name leaves fileName null or empty, and
        /// nothing is saved.
        /// </summary>
        public override void SaveFileAs()
        {
            string fileName = null;
            FormGetValue form = new FormGetValue(_buttonSaveAs.Text, typeof(string), Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref form);
            if (form.ShowDialog() == DialogResult.OK)
            {
                fileName = form.ReturnValue;
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                string fullPath = null;
                string fullPathExtrenal = null;
                GetFiles(fileName, out fullPath, out fullPathExtrenal);

                // An existing target file stops the save with a message, so configurations are
                // never overwritten here.
                if (System.IO.File.Exists(fullPath))
                {
                    Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", fileName));
                    return;
                }

                string fullPathInternal = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string fullPathExtrenalLoad = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);

                // The name is written into the working grouping file before that file is copied,
                // so the copy includes it.
                ElementFilterSelected.SetConfigurationName(fullPathExtrenalLoad, fileName);
                PelreLia.Revit.BID.ExtentionsLC.Utilities.InputOutputUtilities.CopyFile(fullPathInternal, fullPath);
                PelreLia.Revit.BID.ExtentionsLC.Utilities.InputOutputUtilities.CopyFile(fullPathExtrenalLoad, fullPathExtrenal);

                this.SerializeSortFilterController(fileName);
                if (this.SortFilterController != null)
                {
                    this.SortFilterController.FromSelection = false;
                }

                this.CloseDataRefresh();
            }
        }
        /// <summary>
        /// Clears FromSelection before reloading, so the browser is rebuilt from the saved
        /// parameters and not from the current selection.
        /// </summary>
        public override void CloseDataRefresh()
        {
            if(SortFilterController!=null)
            {
                SortFilterController.FromSelection = false;
            }
            this._elementBrowser.ReloadSelectedParameterAndRefreshBidBrowser();
        }
    }
}
