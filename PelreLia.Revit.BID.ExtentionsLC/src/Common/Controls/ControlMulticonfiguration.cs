/*
 * Provides a WinForms strip for keeping several named copies of one working XML configuration
 * file: a combo lists saved copies, and Save As, Save, Rename and Delete buttons copy files
 * between the working file and a configuration folder. Init must run first. It stores the folder,
 * the working file name and the controller, fills the combo, and only then sets IsLoaded, so that
 * binding does not trigger a load. Choosing an entry copies the saved file over the working file.
 * Most operations end by asking the host form, through IExitCodes, to close and refresh.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.IO;
using PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Holds the working-file name and the controller that every button handler depends on; the
    /// handlers log exceptions through DebugUtilities instead of rethrowing them.
    /// </summary>
    public class ControlMulticonfiguration : UserControl
    {
        /// <summary>
        /// Guards the selection handler; it stays false while Init fills the combo, so selections
        /// made during binding do not copy files.
        /// </summary>
        public Boolean IsLoaded = false;
        public String MultiConfigurationFolder = "MC";
        /// <summary>
        /// Set by Init to SelectedItemPrefix + name + ".xml". For example, "Sel_" and "Doors" give
        /// "Sel_Doors.xml".
        /// </summary>
        public String SelectedItemFileName;
        /// <summary>
        /// Used when listing saved files and when Save As builds its target name.
        /// </summary>
        public String ConfigurationPrefix = "";
        public String SelectedItemPrefix = "";

        public IMulticonfigurationController MulticonfigurationController;

        /// <summary>
        /// Applied to the name dialog only when greater than 10, so the default 0 keeps the
        /// dialog's own size.
        /// </summary>
        public int FormGetValue_Width; 
        public int FormGetValue_tbValue_Width;

        private IContainer components = null;
        private TableLayoutPanel _tableLayoutPanelConfigurationControls;
        private TableLayoutPanel _tableLayoutPanelTopControls;
        private Button _buttonSaveAs;
        private Button _buttonSave;
        private Button _buttonRename;
        private Button _buttonDelete;
        public ComboBox _comboBoxSavedConfiguration;

        public ControlMulticonfiguration()
        {
            InitializeComponent();     
        }

        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileAs();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonSaveAs_Click(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Skips SelectedValue while it is still a DataRowView, which happens while the combo is
        /// bound before ValueMember is set. A non-empty Value opens a saved file by name. An empty
        /// one opens the row's FullPath, but only if the row is flagged IsDefault. The button
        /// states are refreshed afterwards.
        /// </summary>
        private void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (_comboBoxSavedConfiguration.SelectedValue is DataRowView) { return; }

                    // The placeholder row's Value is DBNull, whose ToString is empty, so it falls
                    // into the else branch.
                    if (!String.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    { 
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString()); 
                    }
                    else
                    {
                        if ((_comboBoxSavedConfiguration.SelectedItem as DataRowView) is DataRowView drv)
                        {
                            if (DataSetUtilities.GetValueBool(drv.Row, "IsDefault")) 
                            { 
                                OpenConfiguration(drv["FullPath"].ToString()); 
                            }
                        }
                    }
                    SetConfigurationControls();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }

        }
        void SetSavedConfiguration()
        {
            try
            {
                // DataSource must be cleared before Items.Clear, because WinForms refuses to
                // change Items while a data source is bound.
                _comboBoxSavedConfiguration.DataSource = null;
                _comboBoxSavedConfiguration.Items.Clear();

                DataTable table = GetSavedConfigurations(ConfigurationPrefix);
                if (table != null)
                {
                    _comboBoxSavedConfiguration.DataSource = table.DefaultView;
                    _comboBoxSavedConfiguration.DisplayMember = "Files";
                    _comboBoxSavedConfiguration.ValueMember = "Value";
                }

                // Reselects the entry whose display text equals the controller's current
                // configuration name. Without a match, the combo keeps the first row selected by
                // binding.
                if (MulticonfigurationController != null)
                {
                    String configurationName = MulticonfigurationController.GetConfigurationName();
                    for( int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++ )
                    {
                        if ((_comboBoxSavedConfiguration.Items[i] as DataRowView) is DataRowView drv)
                        {
                            if (drv[_comboBoxSavedConfiguration.DisplayMember].ToString() == configurationName)
                            {
                                _comboBoxSavedConfiguration.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetSavedConfiguration()  ", ex);
            }

        }
        /// <summary>
        /// Builds the combo rows. First comes a placeholder with null FullPath and Value, then the
        /// controller's default configurations, then one row per file in the folder whose name
        /// starts with filePrefix. A folder that cannot be read is treated as empty.
        /// </summary>
        DataTable GetSavedConfigurations(string filePrefix)
        {         
            try
            {
                string FFN = ApplicationData.GetFileName(MultiConfigurationFolder, ApplicationData.FileExistsAction.None);
                string[] fileList = null;
                try
                {
                    fileList = Directory.GetFiles(FFN);
                }
                catch {}

                DataTable tableRet = new DataTable();
                tableRet.Columns.Add("FullPath");
                tableRet.Columns.Add("Files");
                tableRet.Columns.Add("Value");
                tableRet.Columns.Add("IsDefault", typeof(Boolean));

                String sPleaseSelectConfiguration = Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration");
                // The row array gives three values for four columns, so IsDefault is left DBNull
                // in the placeholder.
                tableRet.Rows.Add(new object[] { null, sPleaseSelectConfiguration, null } );

                if (MulticonfigurationController != null && MulticonfigurationController.DefaultConfiguration != null)
                {
                    MulticonfigurationController.DefaultConfiguration.AddDefaultConfigurations(ref tableRet);
                }

                if ((fileList == null || fileList.Length == 0) && tableRet.Rows.Count < 1)
                { 
                    return null;
                }

                if (fileList != null)
                {
                    foreach (string fn in fileList)
                    {
                        try
                        {

                            string justFileName = System.IO.Path.GetFileName(fn);
                            // A file name shorter than the prefix makes Substring throw; the empty
                            // catch below skips only that file. Files are not filtered by
                            // extension.
                            if (justFileName.Substring(0, filePrefix.Length) == filePrefix)
                            {
                                // For example, prefix "Cfg_" and file "Cfg_Walls.xml" give the
                                // caption "Walls", which is used both as the display text and as
                                // the value.
                                String caption = System.IO.Path.GetFileNameWithoutExtension(justFileName).Substring(filePrefix.Length);
                                tableRet.Rows.Add(new object[] { fn, caption, caption });
                            }
                        }
                        catch { }
                    }
                }
                GC.Collect();
                return tableRet;

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSavedConfigurations(string filePrefix)  ", ex);
            }
            return null;

        }

        /// <summary>
        /// The order matters: the combo is filled and the buttons set before IsLoaded turns true.
        /// </summary>
        public void Init(String MultiConfigurationFolder, String SelectedItemPrefix, String SelectedItemName, IMulticonfigurationController MulticonfigurationController)
        {
            this.MultiConfigurationFolder = MultiConfigurationFolder;
            this.SelectedItemPrefix = SelectedItemPrefix;
            SelectedItemFileName = SelectedItemPrefix + SelectedItemName + ".xml";

            this.MulticonfigurationController = MulticonfigurationController;

            SetSavedConfiguration();
            SetConfigurationControls();
            IsLoaded = true;
        }
        /// <summary>
        /// Disables Delete, Rename and Save while the placeholder (DBNull Value) is selected; Save
        /// As is never disabled here.
        /// </summary>
        void SetConfigurationControls()
        {
            try
            {
                if ((_comboBoxSavedConfiguration.SelectedItem as DataRowView) is DataRowView drv)
                {
                    if (drv["Value"] is DBNull)
                    {
                        _buttonDelete.Enabled = false;
                        _buttonRename.Enabled = false;
                        _buttonSave.Enabled = false;
                    }
                    else
                    {
                        _buttonDelete.Enabled = true;
                        _buttonRename.Enabled = true;
                        _buttonSave.Enabled = true;
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetConfigurationControls()  ", ex);
            }

        }

        /// <summary>
        /// Does nothing without a controller, or when the dialog is cancelled. An invalid name
        /// shows a message. An existing target is never overwritten. The controller must accept the
        /// new name before the working file is copied to the target and the host is refreshed.
        /// </summary>
        void SaveFileAs()
        {
            if (MulticonfigurationController == null)
            { return; }

            String configurationName = null;
            FormGetValue form = new FormGetValue(_buttonSaveAs.Text, typeof(String), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref form);
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (InputOutputUtilities.ValidateFileName(form.ReturnValue))
                {
                    configurationName = form.ReturnValue;
                }
                else
                { 
                    Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageNotAllowedConfigurationNames")); 
                    return; 
                }
            }


            if (!String.IsNullOrEmpty(configurationName))
            {
                string dspFFN = null;
                GetFiles(configurationName, out dspFFN);
                if (File.Exists(dspFFN))
                {
                    Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", configurationName));
                    return;
                }

                if (!MulticonfigurationController.ChangeConfigurationName(configurationName)) { return; }
                
                string sourceFFN = ApplicationData.GetFileName(SelectedItemFileName, ApplicationData.FileExistsAction.None);
                InputOutputUtilities.CopyFile(sourceFFN, dspFFN);
    
                CloseDataRefresh();
            }

        }
        /// <summary>
        /// Builds the path as folder/ConfigurationPrefix + name + ".xml" and resolves it through
        /// ApplicationData; on an exception, dspFFN stays null.
        /// </summary>
        void GetFiles(string configurationName, out string dspFFN)
        {
            dspFFN = null;
            try
            {
                string path = MultiConfigurationFolder;
                string dspFileName = Path.Combine(path, ConfigurationPrefix + configurationName + ".xml");
                dspFFN = ApplicationData.GetFileName(dspFileName, ApplicationData.FileExistsAction.None);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFiles(string configurationName, out string dspFFN )  ", ex);
            }
        }
        /// <summary>
        /// Has no effect unless the containing form implements IExitCodes.
        /// </summary>
        public void CloseDataRefresh()
        {
            if (this.FindForm() is IExitCodes form)
            {
                form.CloseDataRefresh();
            }
        }

        /// <summary>
        /// Looks up the saved file by name inside the configuration folder and copies it over the
        /// working file. The local SelectedItemFileName shadows the field, which is read through
        /// this.
        /// </summary>
        void OpenConfiguration1(string configurationName)
        {
            string fileName = Path.Combine(MultiConfigurationFolder, configurationName + ".xml");
            string sfFName = ApplicationData.GetFileName(fileName, ApplicationData.FileExistsAction.None);
            string SelectedItemFileName = ApplicationData.GetFileName(this.SelectedItemFileName, ApplicationData.FileExistsAction.Delete);

            InputOutputUtilities.CopyFile(sfFName, SelectedItemFileName);

            CloseDataRefresh();
        }
        /// <summary>
        /// Used for default-configuration rows, which carry a full path instead of a name.
        /// </summary>
        void OpenConfiguration(string fullFileName)
        {
            string fileName = fullFileName;
            string sfFName = ApplicationData.GetFileName(fileName, ApplicationData.FileExistsAction.None);
            // The working file is resolved with the Delete action before the copy, just as in
            // OpenConfiguration1.
            string SelectedItemFileName = ApplicationData.GetFileName(this.SelectedItemFileName, ApplicationData.FileExistsAction.Delete);

            InputOutputUtilities.CopyFile(sfFName, SelectedItemFileName);

            CloseDataRefresh();
        }

        /// <summary>
        /// With an empty list or the placeholder selected, Save behaves as Save As. Otherwise it
        /// overwrites the selected saved file with the working file, after the controller accepts
        /// the name. No host refresh follows.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 1)
                {
                    SaveFileAs();
                    return;
                }
                if ((_comboBoxSavedConfiguration.SelectedItem as DataRowView) is DataRowView drv)
                {
                    if (drv["Value"] is DBNull)
                    {
                        SaveFileAs();
                        return;
                    }

                    if (MulticonfigurationController == null) { return; }

                    string configurationName = drv["Value"].ToString();
                    if (!MulticonfigurationController.ChangeConfigurationName(configurationName)) {return;}

                    string fileName = Path.Combine(MultiConfigurationFolder, configurationName + ".xml");

                    string dspFFN = ApplicationData.GetFileName(fileName, ApplicationData.FileExistsAction.None);
                    // The old copy is deleted first, then replaced by the working file.
                    InputOutputUtilities.DeleteFile(dspFFN);
                    string sfFName = ApplicationData.GetFileName(SelectedItemFileName, ApplicationData.FileExistsAction.None);
                    InputOutputUtilities.CopyFile(sfFName, dspFFN);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }

        }

        /// <summary>
        /// The renamed file receives the current working file's contents, not the old saved file's,
        /// and the old file is deleted. Cancelling the dialog or an empty name changes nothing.
        /// </summary>
        private void buttonRename_Click(object sender, EventArgs e)
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 1) { return; }

                String oldConfigurationName = null;

                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (drv["Value"] is DBNull) { return; }
                oldConfigurationName = drv["Value"].ToString();            

                String newConfigurationName = null;
                FormGetValue form = new FormGetValue(_buttonRename.Text, typeof(String), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
                SetSelectedValue(ref form);

                if (form.ShowDialog() == DialogResult.OK)
                { newConfigurationName = form.ReturnValue; }


                if (!String.IsNullOrEmpty(newConfigurationName))
                {
                    if (MulticonfigurationController == null) { return; }

                    if (!InputOutputUtilities.ValidateFileName(newConfigurationName))
                    {
                        Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageNotAllowedConfigurationNames"));
                        return;
                    }

                    string fileName = Path.Combine(MultiConfigurationFolder, newConfigurationName + ".xml");
                    string dspFFN = ApplicationData.GetFileName(fileName, ApplicationData.FileExistsAction.None);

                    // Another existing configuration is never overwritten by Rename.
                    if (!String.Equals(newConfigurationName, oldConfigurationName, StringComparison.OrdinalIgnoreCase) && File.Exists(dspFFN))
                    {
                        Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", newConfigurationName));
                        return;
                    }

                    if (!MulticonfigurationController.ChangeConfigurationName(newConfigurationName)) { return; }

                    string fileName1 = Path.Combine(MultiConfigurationFolder, oldConfigurationName + ".xml");
                    string dspFFN1 = ApplicationData.GetFileName(fileName1, ApplicationData.FileExistsAction.None);

                    InputOutputUtilities.DeleteFile(dspFFN1);
                    string sfFName = ApplicationData.GetFileName(SelectedItemFileName, ApplicationData.FileExistsAction.None);
                    
                    InputOutputUtilities.CopyFile(sfFName, dspFFN);

                    CloseDataRefresh();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }

        }

        /// <summary>
        /// Row 0 is selected before the file is deleted, so the selection handler runs for that row
        /// while the file still exists. The name comes from the combo's display text, which equals
        /// Value for rows read from the folder.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if ((_comboBoxSavedConfiguration.SelectedItem as DataRowView) is DataRowView drv)
                {
                    if (drv["Value"] is DBNull) { return; }
                }

                int n = _comboBoxSavedConfiguration.SelectedIndex;
                string configurationName = _comboBoxSavedConfiguration.Text;

                string fileName = Path.Combine(MultiConfigurationFolder, configurationName + ".xml");
                string dspFFN = ApplicationData.GetFileName(fileName, ApplicationData.FileExistsAction.None);

                _comboBoxSavedConfiguration.SelectedIndex = 0;

                InputOutputUtilities.DeleteFile(dspFFN);

                CloseDataRefresh();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }

        }



        /// <summary>
        /// Pre-fills the dialog with the selected entry's value; the placeholder's empty value
        /// leaves the dialog blank.
        /// </summary>
        protected void SetSelectedValue(ref FormGetValue form)
        {
            String configurationName = GetSelectedValue();
            if(!String.IsNullOrEmpty(configurationName))
                {
                    form.SetDefaultValueString(configurationName);
                }

            if (FormGetValue_Width > 10) { form.Width = FormGetValue_Width; }
            if (FormGetValue_tbValue_Width > 10) { form.tbValue.Width = FormGetValue_tbValue_Width; }
        }
        /// <summary>
        /// A null SelectedValue makes ToString throw; the exception is logged and null is returned.
        /// </summary>
        protected String GetSelectedValue()
        {
            try
            {
                return _comboBoxSavedConfiguration.SelectedValue.ToString();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The combo uses DropDownList, so names can only be chosen, never typed. Columns 1 to 4 of
        /// the inner table hold the four buttons in order.
        /// </summary>
        private void InitializeComponent()
        {
            this._tableLayoutPanelConfigurationControls = new System.Windows.Forms.TableLayoutPanel();
            this._comboBoxSavedConfiguration = new System.Windows.Forms.ComboBox();
            this._buttonSaveAs = new System.Windows.Forms.Button();
            this._buttonSave = new System.Windows.Forms.Button();
            this._buttonRename = new System.Windows.Forms.Button();
            this._buttonDelete = new System.Windows.Forms.Button();
            this._tableLayoutPanelTopControls = new System.Windows.Forms.TableLayoutPanel();
            this._tableLayoutPanelConfigurationControls.SuspendLayout();
            this._tableLayoutPanelTopControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanelConfigurationControls
            // 
            this._tableLayoutPanelConfigurationControls.AutoSize = true;
            this._tableLayoutPanelConfigurationControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._tableLayoutPanelConfigurationControls.ColumnCount = 5;
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._comboBoxSavedConfiguration, 0, 0);
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSaveAs, 1, 0);
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSave, 2, 0);
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonRename, 3, 0);
            this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonDelete, 4, 0);
            this._tableLayoutPanelConfigurationControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanelConfigurationControls.Location = new System.Drawing.Point(3, 3);
            this._tableLayoutPanelConfigurationControls.Name = "_tableLayoutPanelConfigurationControls";
            this._tableLayoutPanelConfigurationControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tableLayoutPanelConfigurationControls.Size = new System.Drawing.Size(536, 30);
            this._tableLayoutPanelConfigurationControls.TabIndex = 0;
            // 
            // _comboBoxSavedConfiguration
            // 
            this._comboBoxSavedConfiguration.Dock = System.Windows.Forms.DockStyle.Left;
            this._comboBoxSavedConfiguration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboBoxSavedConfiguration.FormattingEnabled = true;
            this._comboBoxSavedConfiguration.Location = new System.Drawing.Point(3, 3);
            this._comboBoxSavedConfiguration.Name = "_comboBoxSavedConfiguration";
            this._comboBoxSavedConfiguration.Size = new System.Drawing.Size(250, 21);
            this._comboBoxSavedConfiguration.TabIndex = 0;
            this._comboBoxSavedConfiguration.SelectedIndexChanged += new System.EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);
            // 
            // _buttonSaveAs
            // 
            this._buttonSaveAs.AutoSize = true;
            this._buttonSaveAs.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._buttonSaveAs.Dock = System.Windows.Forms.DockStyle.Left;
            this._buttonSaveAs.Location = new System.Drawing.Point(259, 3);
            this._buttonSaveAs.MinimumSize = new System.Drawing.Size(64, 23);
            this._buttonSaveAs.Name = "_buttonSaveAs";
            this._buttonSaveAs.Size = new System.Drawing.Size(64, 24);
            this._buttonSaveAs.TabIndex = 0;
            this._buttonSaveAs.Text = "Save As";
            this._buttonSaveAs.UseVisualStyleBackColor = true;
            this._buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // _buttonSave
            // 
            this._buttonSave.AutoSize = true;
            this._buttonSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._buttonSave.Dock = System.Windows.Forms.DockStyle.Left;
            this._buttonSave.Location = new System.Drawing.Point(329, 3);
            this._buttonSave.MinimumSize = new System.Drawing.Size(64, 23);
            this._buttonSave.Name = "_buttonSave";
            this._buttonSave.Size = new System.Drawing.Size(64, 24);
            this._buttonSave.TabIndex = 0;
            this._buttonSave.Text = "Save";
            this._buttonSave.UseVisualStyleBackColor = true;
            this._buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // _buttonRename
            // 
            this._buttonRename.AutoSize = true;
            this._buttonRename.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._buttonRename.Dock = System.Windows.Forms.DockStyle.Left;
            this._buttonRename.Location = new System.Drawing.Point(399, 3);
            this._buttonRename.MinimumSize = new System.Drawing.Size(64, 23);
            this._buttonRename.Name = "_buttonRename";
            this._buttonRename.Size = new System.Drawing.Size(64, 24);
            this._buttonRename.TabIndex = 0;
            this._buttonRename.Text = "Rename";
            this._buttonRename.UseVisualStyleBackColor = true;
            this._buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
            // 
            // _buttonDelete
            // 
            this._buttonDelete.AutoSize = true;
            this._buttonDelete.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._buttonDelete.Dock = System.Windows.Forms.DockStyle.Left;
            this._buttonDelete.Location = new System.Drawing.Point(469, 3);
            this._buttonDelete.MinimumSize = new System.Drawing.Size(64, 23);
            this._buttonDelete.Name = "_buttonDelete";
            this._buttonDelete.Size = new System.Drawing.Size(64, 24);
            this._buttonDelete.TabIndex = 0;
            this._buttonDelete.Text = "Delete";
            this._buttonDelete.UseVisualStyleBackColor = true;
            this._buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // _tableLayoutPanelTopControls
            // 
            this._tableLayoutPanelTopControls.AutoSize = true;
            this._tableLayoutPanelTopControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._tableLayoutPanelTopControls.ColumnCount = 5;
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanelTopControls.Controls.Add(this._tableLayoutPanelConfigurationControls, 0, 0);
            this._tableLayoutPanelTopControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanelTopControls.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanelTopControls.Name = "_tableLayoutPanelTopControls";
            this._tableLayoutPanelTopControls.RowCount = 1;
            this._tableLayoutPanelTopControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tableLayoutPanelTopControls.Size = new System.Drawing.Size(550, 36);
            this._tableLayoutPanelTopControls.TabIndex = 0;
            // 
            // ControlMulticonfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanelTopControls);
            this.Name = "ControlMulticonfiguration";
            this.Size = new System.Drawing.Size(550, 36);
            this._tableLayoutPanelConfigurationControls.ResumeLayout(false);
            this._tableLayoutPanelConfigurationControls.PerformLayout();
            this._tableLayoutPanelTopControls.ResumeLayout(false);
            this._tableLayoutPanelTopControls.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
