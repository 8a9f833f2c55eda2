/*
 * Adds a strip of controls to an element browser for saving, opening, renaming and deleting named
 * configurations, and keeps those configurations as pairs of XML files on disk. Each pair has a
 * selected-parameters file (prefix "sp_") and a grouping file (prefix "sg_") in a folder named
 * after the browser's single category, or after "_MultiCategoryConfig" when it shows several.
 * Opening a configuration copies its pair over the working files that the browser's controller
 * names. Saving copies the working files back into the pair. When a SortFilterController is
 * attached, the grid's sort and filter state is stored beside each configuration. The IsLoaded
 * flag gates the combo box handler, so the code can repopulate or reselect items without opening a
 * configuration.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    using Common.Controls.DataSerializations;
    using Common.Forms;
    using Common.Interfaces;
    using Utilities;
    using Mui = Ac.Mui;


    /// <summary>
    /// MultiConfigurationController
    /// </summary>
    public class MultiConfigurationController2
    {
        /// <summary>
        /// Marks selected-parameters files. Only files whose name starts with this prefix are
        /// listed, and the prefix is cut from the shown name, so "sp_Walls.xml" is listed as
        /// "Walls".
        /// </summary>
        public string FilePrefix = "sp_";
        /// <summary>
        /// Prefix of the grouping file that pairs with each "sp_" file of the same name, for
        /// example "sg_Walls.xml" beside "sp_Walls.xml".
        /// </summary>
        public string FilePrefixGroup = "sg_";
        /// <summary>
        /// Folder and category key used when the browser holds elements of more than one category.
        /// CloseDataRefresh also compares singleCategory against it.
        /// </summary>
        public string _multiCategoryName = "_MultiCategoryConfig";
        /// <summary>
        /// While false, comboBoxSavedConfiguration_SelectedIndexChanged does nothing. Code that
        /// changes the selection itself clears it first, so that no configuration is opened and the
        /// browser is not refreshed.
        /// </summary>
        public bool IsLoaded;
        /// <summary>
        /// Base folder of the per-category configuration folders. It is combined with a category
        /// name and then resolved through ApplicationData.GetFileName.
        /// </summary>
        protected string _multiConfigurationFolder = "MC";
        /// <summary>
        /// Optional. Every use is guarded by a null check, and when it is null no sort or filter
        /// state is saved, applied, renamed or deleted.
        /// </summary>
        public SortFilterController2 SortFilterController;
        /// <summary>
        /// Working file names taken from the controller. Opening a configuration overwrites them,
        /// and saving copies them out.
        /// </summary>
        protected string _selectedParametersFileName;
        protected string _groupingFileName;
        /// <summary>
        /// Contents of the working grouping file. Its ConfigurationName decides which combo item is
        /// preselected after the list is filled or after a save or rename.
        /// </summary>
        public ElementFilterSelected _elementFilterSelected = null;
        protected ElementBrowserModify2 _elementBrowser;
        private ExternalCommandData _commandData;
        private Document _document;
        private Forms.FormShowData formShowData;
        /// <summary>
        /// MultiConfigurationController
        /// </summary>
        /// <param name="ConfigurationFolder"></param> 
        public MultiConfigurationController2(string ConfigurationFolder)
        {
            // Replaces the default "MC" base folder.
            _multiConfigurationFolder = ConfigurationFolder;
        }

        /// <summary>
        /// InitController
        /// </summary> 
        /// <param name="elementBrowser"></param> 
        /// <param name="full"></param> 
        public virtual void InitController(ref ElementBrowserModify2 elementBrowser, bool full = true)
        {
            #region Try

            // Stores a back-reference so that the browser can reach this controller.
            _elementBrowser = elementBrowser;
            _elementBrowser.FormMultiConfigurationController = this;
            // The rest of the setup runs only when the browser's controller is an
            // ElementInfoControlerModify2. Otherwise the file names, the document and
            // _elementFilterSelected stay unset.
            if ((_elementBrowser.controler as ElementInfoControlerModify2) != null)
            {
                _groupingFileName = ((ElementInfoControlerModify2)_elementBrowser.controler).groupingFileName;
                _selectedParametersFileName = ((ElementInfoControlerModify2)_elementBrowser.controler).selectedParametersFileName;
                _commandData = _elementBrowser.commandData;
                _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;
                // Reads the working grouping file to learn which configuration was loaded last.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as ElementFilterSelected;
                // singleCategory follows the same rule as GetSavedConfigurations. One category
                // gives its name, several give _multiCategoryName, and none leaves it null, which
                // skips sort-filter rename and delete.
                List<string> list = _elementBrowser.GetAllElementsCategoriesNames();
                if (list.Count == 1)
                {
                    singleCategory = list[0];
                }
                else if (list.Count > 1)
                {
                    singleCategory = _multiCategoryName;
                }
                // A full call builds the controls. A non-full call only refills and re-enables
                // controls that an earlier full call has already created.
                if (full)
                {

                    RefreshControls();
                    if (SortFilterController != null)
                    {

                        _elementBrowser.bidBrowser.SetRowFilterEvent += SortFilterController.SetRowFilter;
                        // For a browser opened from a selection, selecting index 0 picks the
                        // placeholder row. The catch covers an empty combo, where setting index 0
                        // throws.
                        if (SortFilterController.FromSelection)
                        {
                            try
                            {
                                _comboBoxSavedConfiguration.SelectedIndex = 0;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    SetSavedConfiguration();
                    SetConfigurationControls();
                }
            }
            #endregion

        }
        private TableLayoutPanel _tableLayoutPanelTopControls;
        protected TableLayoutPanel _tableLayoutPanelConfigurationControls;
        protected ComboBox _comboBoxSavedConfiguration;
        protected Button _buttonSaveAs;
        protected Button _buttonSave;
        protected Button _buttonRename;
        protected Button _buttonDelete;
        protected string _folder = null;
        protected string singleCategory = null;

        protected string panelTableLayoutControlName = "tlpPanel";

        /// <summary>
        /// RefreshControls
        /// </summary> 
        public virtual void RefreshControls()
        {
            #region Try

            try
            {
                // The strip is built only when the host exposes a panel with this name. If it does
                // not, IsLoaded is left unchanged and only the callback below runs.
                TableLayoutPanel tableLayoutPanel1 = _elementBrowser.GetControlByName("tableLayoutPanel1") as TableLayoutPanel;
                if (tableLayoutPanel1 != null)
                {
                    tableLayoutPanel1.Margin = new Padding(0, 0, 0, 0);
                    tableLayoutPanel1.Padding = new Padding(0, 0, 0, 0);
                    _elementBrowser.pnDynamicSection123.Visible = false;

                    _tableLayoutPanelConfigurationControls = new TableLayoutPanel();
                    // The name lets this panel be found by name elsewhere.
                    _tableLayoutPanelConfigurationControls.Name = panelTableLayoutControlName;
                    _tableLayoutPanelTopControls = new TableLayoutPanel();

                    _comboBoxSavedConfiguration = new ComboBox();

                    // Layout is suspended until all children are added and is resumed at the end
                    // of this block, so the panels are laid out once.
                    _tableLayoutPanelTopControls.SuspendLayout();
                    _tableLayoutPanelConfigurationControls.SuspendLayout();

                    _comboBoxSavedConfiguration.Dock = DockStyle.Fill;
                    _comboBoxSavedConfiguration.FormattingEnabled = true;
                    _comboBoxSavedConfiguration.Location = new System.Drawing.Point(0, 0);
                    _comboBoxSavedConfiguration.Name = "comboBoxSavedConfiguration";
                    _comboBoxSavedConfiguration.Size = new System.Drawing.Size(300, 23);
                    _comboBoxSavedConfiguration.TabIndex = 0;
                    _comboBoxSavedConfiguration.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                    // DropDownList blocks free typing, so the combo's Text is always the display
                    // text of a listed row. DeleteClick relies on this when it reads Text as the
                    // configuration name.
                    _comboBoxSavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
                    _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;

                    _buttonSaveAs = new Button();
                    _buttonSaveAs.Dock = DockStyle.Fill;
                    _buttonSaveAs.Location = new System.Drawing.Point(0, 0);
                    _buttonSaveAs.Name = "_buttonSaveAs";
                    _buttonSaveAs.Size = new System.Drawing.Size(64, 23);
                    _buttonSaveAs.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonSaveAs.TabIndex = 0;
                    _buttonSaveAs.Text = Mui.Localization.GetString("globalCaptionSaveAs");
                    _buttonSaveAs.UseVisualStyleBackColor = true;
                    _buttonSaveAs.AutoSize = true;
                    _buttonSaveAs.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonSaveAs.Click += buttonSaveAs_Click;

                    _buttonSave = new Button();
                    _buttonSave.Dock = DockStyle.Fill;
                    _buttonSave.Location = new System.Drawing.Point(0, 0);
                    _buttonSave.Name = "_buttonSave";
                    _buttonSave.Size = new System.Drawing.Size(64, 23);
                    _buttonSave.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonSave.TabIndex = 0;
                    _buttonSave.Text = Mui.Localization.GetString("globalCaptionSave");
                    _buttonSave.UseVisualStyleBackColor = true;
                    _buttonSave.AutoSize = true;
                    _buttonSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonSave.Click += buttonSave_Click;

                    _buttonRename = new Button();
                    _buttonRename.Dock = DockStyle.Fill;
                    _buttonRename.Location = new System.Drawing.Point(0, 0);
                    _buttonRename.Name = "_buttonRename";
                    _buttonRename.Size = new System.Drawing.Size(64, 23);
                    _buttonRename.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonRename.TabIndex = 0;
                    _buttonRename.Text = Mui.Localization.GetString("globalCaptionRename");
                    _buttonRename.UseVisualStyleBackColor = true;
                    _buttonRename.AutoSize = true;
                    _buttonRename.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonRename.Click += buttonRename_Click;

                    _buttonDelete = new Button();
                    _buttonDelete.Dock = DockStyle.Fill;
                    _buttonDelete.Location = new System.Drawing.Point(0, 0);
                    _buttonDelete.Name = "_buttonDelete";
                    _buttonDelete.Size = new System.Drawing.Size(64, 23);
                    _buttonDelete.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonDelete.TabIndex = 0;
                    _buttonDelete.Text = Mui.Localization.GetString("globalCaptionDelete");
                    _buttonDelete.UseVisualStyleBackColor = true;
                    _buttonDelete.AutoSize = true;
                    _buttonDelete.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonDelete.Click += buttonDelete_Click;

                    _tableLayoutPanelConfigurationControls.AutoSize = true;
                    _tableLayoutPanelConfigurationControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    // Five cells in one row: the combo box and then the Save As, Save, Rename and
                    // Delete buttons.
                    _tableLayoutPanelConfigurationControls.ColumnCount = 5;
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.Margin = new Padding(0, 0, 0, 0);
                    _tableLayoutPanelConfigurationControls.Padding = new Padding(0, 0, 0, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._comboBoxSavedConfiguration, 0, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSaveAs, 1, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSave, 2, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._buttonRename, 3, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(this._buttonDelete, 4, 0);

                    _tableLayoutPanelTopControls.AutoSize = true;
                    _tableLayoutPanelTopControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    // Six columns. Column 0 holds the configuration strip, column 2 the
                    // dynamic-section check box, and columns 3 and 4 the row-count labels.
                    _tableLayoutPanelTopControls.ColumnCount = 6;
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelTopControls.Controls.Add(this._tableLayoutPanelConfigurationControls, 0, 0);

                    // Adding an existing browser control to this panel takes it out of its current
                    // parent, so the check box moves into the new strip.
                    Control control = _elementBrowser.GetControlByName("checkBoxDynamicSectionBox");
                    if (control != null)
                    {
                        control.Dock = System.Windows.Forms.DockStyle.Fill;
                        _tableLayoutPanelTopControls.Controls.Add(control, 2, 0);
                    }

                    _elementBrowser.labelNumberOfRows.Dock = System.Windows.Forms.DockStyle.Fill;
                    _elementBrowser.labelNumberOfRowsValue.Dock = System.Windows.Forms.DockStyle.Fill;
                    _tableLayoutPanelTopControls.Controls.Add(_elementBrowser.labelNumberOfRows, 3, 0);
                    _tableLayoutPanelTopControls.Controls.Add(_elementBrowser.labelNumberOfRowsValue, 4, 0);

                    _tableLayoutPanelTopControls.Location = new System.Drawing.Point(0, 0);
                    _tableLayoutPanelTopControls.Name = "tableLayoutPanelTopControls";
                    _tableLayoutPanelTopControls.RowCount = 1;
                    _tableLayoutPanelTopControls.RowStyles.Add(new RowStyle());
                    _tableLayoutPanelTopControls.Size = new System.Drawing.Size(608, 29);
                    _tableLayoutPanelTopControls.TabIndex = 0;
                    tableLayoutPanel1.Controls.Add(this._tableLayoutPanelTopControls, 0, 0);

                    _tableLayoutPanelConfigurationControls.ResumeLayout(false);
                    _tableLayoutPanelConfigurationControls.PerformLayout();
                    _tableLayoutPanelTopControls.ResumeLayout(false);
                    _tableLayoutPanelTopControls.PerformLayout();
                    // Fills the list before IsLoaded becomes true, so the preselection made while
                    // filling does not open a configuration.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                    IsLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged, and the callback below still runs with whatever top panel
                // exists.
                DebugUtilities.WriteLine(@" RefreshControls()  ", ex);
            }
            #endregion

            #region Try
            try
            {
                // Lets outside code add its own controls to the top panel after each rebuild. Its
                // exceptions are swallowed.
                if (_refreshControls != null)
                {
                    _refreshControls(_tableLayoutPanelTopControls);
                }
            }
            catch
            {
            }
            #endregion
        }

        /// <summary>
        /// Sets SavedConfiguration
        /// </summary> 
        public void SetSavedConfiguration(ComboBox comboBox = null, Category category = null)
        {
            // Changing DataSource raises SelectedIndexChanged. The handler is turned off here, and
            // the earlier state is restored at the end even when an exception was logged.
            bool wasLoaded = IsLoaded;
            IsLoaded = false;
            #region Try

            try
            {
                #region Code

                // When another combo box is passed in, only that box is filled. The preselection
                // below is made only for this class's own combo.
                ComboBox cb = this._comboBoxSavedConfiguration;
                if (comboBox != null)
                {
                    cb = comboBox;
                }
                // A bound combo box's Items cannot be cleared, so the binding is removed first.
                cb.DataSource = null;
                cb.Items.Clear();
                DataTable dt = GetSavedConfigurations(FilePrefix, category);
                // A null table, which means no category or a failure, leaves the combo box empty.
                if (dt != null)
                {
                    cb.DataSource = dt.DefaultView;
                    // Rows show "Files" and yield "Value". The placeholder row's Value is DBNull,
                    // which the button and click logic check for.
                    cb.DisplayMember = "Files";
                    cb.ValueMember = "Value";
                }
                if (comboBox == null)
                {
                    SetSavedConfigurationItem();
                }
                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" SetSavedConfiguration()  ", ex);
            }
            #endregion
            IsLoaded = wasLoaded;

        }

        /// <summary>
        /// SetSavedConfigurationItem
        /// </summary> 
        private void SetSavedConfigurationItem(bool lockEvent = false)
        {
            #region Set IsLoaded = false
            // With the default false, the caller is in charge of IsLoaded. Selecting an item here
            // fires the handler unless IsLoaded is already false.
            if (lockEvent)
            {
                IsLoaded = false;
            }
            #endregion


            // Linear, case-sensitive match of each row's display text against the loaded
            // configuration name. With no match the selection stays as it was.
            for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
            {
                DataRowView item = _comboBoxSavedConfiguration.Items[i] as DataRowView;
                if (item[_comboBoxSavedConfiguration.DisplayMember].ToString().Equals(_elementFilterSelected.ConfigurationName))
                {
                    _comboBoxSavedConfiguration.SelectedIndex = i;
                    break;
                }
            }
            #region Set IsLoaded = true
            if (lockEvent)
            {
                IsLoaded = true;
            }
            #endregion

        }
        /// <summary>
        /// GetSavedConfigurations
        /// </summary> 
        /// <param name="filePrefix"></param> 
        public DataTable GetSavedConfigurations(string filePrefix, Category category = null)
        {
            #region Try

            try
            {
                string multipleCategory = null;
                List<string> list = null;
                #region Code
                // An explicit category overrides the browser's categories. Otherwise one category
                // gives its name, several give _multiCategoryName, and none returns null.
                if (category != null)
                {
                    multipleCategory = category.Name;
                }
                else
                {
                    list = _elementBrowser.GetAllElementsCategoriesNames();
                    if (list.Count == 1)
                    {
                        multipleCategory = list[0];
                    }
                    else if (list.Count > 1)
                    {
                        multipleCategory = _multiCategoryName;
                    }
                }

                if (multipleCategory == null)
                {
                    return null;
                }

                // Sets _folder as a side effect. CopyConfigurationFiles(string),
                // SetConfigurationUID and GetActiveConfigurationUID build their paths from it, so
                // this method must have run first.
                _folder = Path.Combine(_multiConfigurationFolder, multipleCategory);
                string folder = ApplicationData.GetFileName(_folder, ApplicationData.FileExistsAction.None);
                string[] stringColl = null;
                // A missing folder makes Directory.GetFiles throw. The exception is swallowed, and
                // the table then holds only the placeholder row and any default rows.
                try
                {
                    stringColl = Directory.GetFiles(folder);

                }
                catch
                {
                }
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("FullPath");
                dataTable.Columns.Add("Files");
                dataTable.Columns.Add("Value");
                dataTable.Columns.Add("IsDefault", typeof(bool));
                string pleaseSelectConfigurationString = Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration");

                // The placeholder row is always at index 0 and has null FullPath, Value and
                // IsDefault. DeleteClick, RenameClick and InitController rely on index 0 being
                // this row.
                dataTable.Rows.Add(null, pleaseSelectConfigurationString, null);

                if (_elementBrowser != null)
                {
                    ElementInfoControlerModify2 ElementInfoControlerModify = _elementBrowser.controler as ElementInfoControlerModify2;
                    if (ElementInfoControlerModify != null)
                    {

                        if (ElementInfoControlerModify.DefaultConfiguration != null)
                        {
                            // Default configurations follow the placeholder and come before the
                            // user files. The selection handler opens a row as a default only when
                            // its Value is empty and IsDefault is true.
                            ElementInfoControlerModify.DefaultConfiguration.AddDefaultConfigurations(ref dataTable);
                        }
                    }
                }
                if ((stringColl == null || stringColl.Length == 0) && dataTable.Rows.Count < 1)
                {
                    return null;
                }

                if (stringColl != null)
                {
                    // The prefix test is ordinal and case-sensitive. A name shorter than the
                    // prefix makes Substring throw, and that file is skipped. For example,
                    // "sp_Doors.xml" adds a row with FullPath set to the full path and "Doors" in
                    // both Files and Value, while "sg_Doors.xml" is skipped.
                    foreach (string ffn in stringColl)
                    {
                        try
                        {
                            var tempFileName = Path.GetFileName(ffn);
                            if (tempFileName.Substring(0, filePrefix.Length) == filePrefix)
                            {
                                string name = Path.GetFileNameWithoutExtension(tempFileName);
                                string value = name.Substring(filePrefix.Length);
                                dataTable.Rows.Add(ffn, value, value);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                GC.Collect();
                return dataTable;



                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" GetSavedConfigurations(string filePrefix)  ", ex);
            }
            #endregion

            return null;
        }

        /// <summary>
        /// Creates SetConfigurationControls
        /// </summary>  
        public void SetConfigurationControls()
        {
            #region Try

            try
            {
                #region Code  
                // The panel is enabled only for a single category. Nothing here disables it, so
                // with several categories it keeps its current Enabled state.
                List<string> list = _elementBrowser.GetAllElementsCategoriesNames();
                if (list.Count == 1)
                {
                    _tableLayoutPanelConfigurationControls.Enabled = true;
                }

                if (_comboBoxSavedConfiguration.SelectedItem is DataRowView)
                {
                    DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    if (drv != null)
                    {
                        // With the placeholder row (DBNull Value) selected, Delete, Rename and
                        // Save are disabled. Save As is never changed here.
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

                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" SetConfigurationControls()  ", ex);
            }
            #endregion

        }






        // Save/Rename/SaveAs

        /// <summary>
        /// miSave_Click
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void miSave_Click(object sender, EventArgs e)
        {
            SaveFileAs();
        }
        /// <summary>
        /// SaveFileAs
        /// </summary> 
        public virtual void SaveFileAs()
        {
            #region Code Section
            string configurationName = null;
            // The prompt is titled with the Save As caption and prefilled with the current
            // selection, if there is one.
            FormGetValue getValue = new FormGetValue(_buttonSaveAs.Text, typeof(string), Mui.Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref getValue);
            if (getValue.ShowDialog() == DialogResult.OK)
            {
                configurationName = getValue.ReturnValue;
            }

            // A cancelled dialog or an empty name does nothing.
            if (!string.IsNullOrEmpty(configurationName))
            {
                string dspFFN = null;
                string dsgFFN = null;
                GetFiles(configurationName, out dspFFN, out dsgFFN);
                // A name that is already used is refused. Only the parameters file is checked, so
                // a lone "sg_" file with the same name is overwritten.
                if (File.Exists(dspFFN))
                {
                    Utilities.ShowText(Mui.Localization.GetString("messageConfiguration001", configurationName));
                    return;
                }

                string sp = _selectedParametersFileName;
                string g = _groupingFileName;

                string sp1 = ApplicationData.GetFileName(sp, ApplicationData.FileExistsAction.None);
                string g1 = ApplicationData.GetFileName(g, ApplicationData.FileExistsAction.None);

                // The working grouping file gets the new name and a fresh GUID before copying, so
                // both the saved "sg_" file and the working file carry them.
                ElementFilterSelected.SetConfigurationName(g1, configurationName);
                ElementFilterSelected.SetConfigurationUID(g1, Guid.NewGuid().ToString());

                InputOutputUtilities.CopyFile(sp1, dspFFN);
                InputOutputUtilities.CopyFile(g1, dsgFFN);
                // Sort and filter state is stored under the name plus ".xml", the same key that
                // SetSortFilter reads.
                SerializeSortFilterController(configurationName);
                if (SortFilterController != null)
                {
                    SortFilterController.FromSelection = false;
                }

                // With the handler off, adding and selecting the new row does not reopen the
                // configuration, which would copy the files back and refresh the browser.
                IsLoaded = false;
                AddRow(dspFFN, configurationName);
                // Rereads the name just written, so that SetSavedConfigurationItem can find and
                // select the new row.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as ElementFilterSelected;
                SetSavedConfigurationItem();
                SetConfigurationControls();
                IsLoaded = true;
            }
            #endregion
        }

        /// <summary>
        /// SetSelectedValue
        /// </summary> 
        /// <param name="form"></param> 
        protected void SetSelectedValue(ref FormGetValue form)
        {
            // An empty value, such as the placeholder's DBNull text or the null returned on error,
            // leaves the dialog without a default.
            string value = GetSelectedValue();
            if (!string.IsNullOrEmpty(value))
            {
                form.SetDefaultValueString(value);
            }
        }

        /// <summary>
        /// GetSelectedValue
        /// </summary> 
        protected string GetSelectedValue()
        {
            #region Try

            try
            {
                #region Code Section 
                // With nothing selected, SelectedValue is null and ToString throws. The exception
                // is logged and null is returned.
                return _comboBoxSavedConfiguration.SelectedValue.ToString();
                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" aaaa  ", ex);
            }
            #endregion


            return null;
        }

        /// <summary>
        /// AddRow
        /// </summary> 
        /// <param name="FullPath"></param> 
        /// <param name="name"></param> 
        private void AddRow(string FullPath, string name)
        {
            #region Try

            try
            {
                #region Code Section 
                // The row is added to the table behind the bound view, so the combo box shows it
                // without being rebound. IsDefault stays DBNull.
                DataView dataView = _comboBoxSavedConfiguration.DataSource as DataView;

                DataTable dataTable = dataView.Table;

                DataRow row = dataTable.NewRow();

                row["FullPath"] = FullPath;
                row["Files"] = name;
                row["Value"] = name;

                dataTable.Rows.Add(row);
                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" aaaa  ", ex);
            }
            #endregion
        }

        /// <summary>
        /// GetFiles
        /// </summary> 
        /// <param name="configurationName"></param> 
        /// <param name="dspFFN"></param> 
        /// <param name="dsgFFN"></param> 
        protected void GetFiles(string configurationName, out string dspFFN, out string dsgFFN)
        {
            // Both outputs stay null when the browser has no category or an error is logged, and
            // callers pass those nulls on.
            dspFFN = null;
            dsgFFN = null;

            #region Try

            try
            {

                // Unlike CopyConfigurationFiles(string), the folder is worked out again from the
                // browser's current categories instead of being read from _folder.
                List<string> list = _elementBrowser.GetAllElementsCategoriesNames();
                string multipleCategory = null;
                if (list.Count == 1)
                {
                    multipleCategory = list[0];
                }
                else if (list.Count > 1)
                {
                    multipleCategory = _multiCategoryName;
                }

                if (multipleCategory == null)
                {
                    return;
                }

                string folder = Path.Combine(_multiConfigurationFolder, multipleCategory);
                // For example, with base folder "MC", the single category "Walls" and the name
                // "Typ A", the paths are "MC\Walls\sp_Typ A.xml" and "MC\Walls\sg_Typ A.xml"
                // before they are resolved.
                string dspFN = Path.Combine(folder, FilePrefix + configurationName + ".xml");
                string dsgFN = Path.Combine(folder, FilePrefixGroup + configurationName + ".xml");

                dspFFN = ApplicationData.GetFileName(dspFN, ApplicationData.FileExistsAction.None);
                dsgFFN = ApplicationData.GetFileName(dsgFN, ApplicationData.FileExistsAction.None);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" GetFiles(string configurationName, out string dspFFN, out string dsgFFN)  ", ex);
            }
            #endregion
        }








        /// <summary>
        /// miDeleteSelectedConfigurations_Click
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void miDeleteSelectedConfigurations_Click(object sender, EventArgs e)
        {
            #region Try

            try
            {
                if (formShowData == null)
                {
                    return;
                }
                HashSet<int> rowIndexesToDelete = new HashSet<int>();

                DataGridView dataGridView = formShowData.dataGrid;
                foreach (DataGridViewCell item in dataGridView.SelectedCells)
                {
                    try
                    {
                        string fullPath = item.OwningRow.Cells["FullPath"].Value.ToString();
                        File.Delete(fullPath);
                        rowIndexesToDelete.Add(item.OwningRow.Index);
                    }
                    catch
                    {
                    }
                }
                try
                {
                    foreach (var i in rowIndexesToDelete.OrderByDescending(i => i))
                    {
                        dataGridView.Rows.RemoveAt(i);
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" miDeleteSelectedConfigurations_Click(object sender, EventArgs e)  ", ex);
            }
            #endregion
        }
        /// <summary>
        /// comboBoxSavedConfiguration_SelectedIndexChanged
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        public virtual void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            #region Try

            try
            {
                // Ignores every change that the code makes while IsLoaded is false.
                if (IsLoaded)
                {
                    // Before ValueMember is set, SelectedValue is the whole row. Such events are
                    // ignored.
                    if ((_comboBoxSavedConfiguration.SelectedValue is DataRowView))
                    {
                        return;
                    }
                    // A named configuration is opened by name. The placeholder's DBNull value
                    // turns into an empty string and falls through to the default-row check.
                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                    else
                    {
                        DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (drv != null && DataSetUtilities.GetValueBool(drv.Row, "IsDefault"))
                        {
                            OpenConfigurationDefault(drv["FullPath"].ToString());
                        }
                    }
                    // Updates the buttons for the row that is now selected.
                    SetConfigurationControls();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
            #endregion
        }
        /// <summary>
        /// OpenConfiguration1
        /// </summary> 
        /// <param name="configurationName"></param> 
        protected void OpenConfiguration1(string configurationName)
        {
            // Copies the saved pair over the working files. Clearing FromSelection lets the saved
            // sort and filter be applied later.
            CopyConfigurationFiles(configurationName);
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }

            CloseDataRefresh();
        }

        public void CopyConfigurationFiles(string configurationName)
        {
            // Resolves against _folder, which is set by the most recent GetSavedConfigurations
            // call, not against the browser's current categories.
            string dspFN = Path.Combine(_folder, FilePrefix + configurationName + ".xml");
            string dsgFN = Path.Combine(_folder, FilePrefixGroup + configurationName + ".xml");
            string dspFFN = ApplicationData.GetFileName(dspFN, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(dsgFN, ApplicationData.FileExistsAction.None);
            // The targets are resolved with the Delete action and the sources with None.
            string sp2 = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            string g1 = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFFN, sp2);
            InputOutputUtilities.CopyFile(dsgFFN, g1);
        }

        /// <summary>
        /// Installs a configuration of any category into working files named after that category,
        /// not into this controller's working files. For example, category "Walls" writes to
        /// "sp_Walls.xml" and "grouping_sp_Walls.xml".
        /// </summary>
        public void CopyConfigurationFiles(string categoryName, string configurationName)
        {
            string folder = Path.Combine(_multiConfigurationFolder, categoryName);
            string dspFN = Path.Combine(folder, FilePrefix + configurationName + ".xml");
            string dsgFN = Path.Combine(folder, FilePrefixGroup + configurationName + ".xml");
            string dspFFN = ApplicationData.GetFileName(dspFN, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(dsgFN, ApplicationData.FileExistsAction.None);

            string fn = FilePrefix + categoryName + ".xml";
            string sp = ApplicationData.GetFileName(fn, ApplicationData.FileExistsAction.Delete);
            string g = ApplicationData.GetFileName("grouping_" + fn, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFFN, sp);
            InputOutputUtilities.CopyFile(dsgFFN, g);
        }

        /// <summary>
        /// OpenConfigurationDefault
        /// </summary> 
        /// <param name="fileName"></param> 
        protected void OpenConfigurationDefault(string fileName)
        {
            // A default configuration keeps its grouping file beside it under a "grouping_"
            // prefix. For example, "D\sp_X.xml" is paired with "D\grouping_sp_X.xml".
            string dspFN = fileName;
            string folder = Path.GetDirectoryName(fileName);
            string fspgName = "grouping_" + Path.GetFileName(fileName);
            string dsgFFN = Path.Combine(folder, fspgName);
            string sp2 = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            string g2 = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFN, sp2);
            InputOutputUtilities.CopyFile(dsgFFN, g2);
            CloseDataRefresh();
        }

        /// <summary>
        /// buttonSaveAs_Click
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            #region Try

            try
            {
                #region Code Section 
                SaveFileAs();
                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" buttonSaveAs_Click(object sender, EventArgs e)  ", ex);
            }
            #endregion
        }
        /// <summary>
        /// buttonDelete_Click
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DeleteClick();
        }
        public virtual void DeleteClick()
        {
            #region Try

            try
            {
                #region Code Section 

                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                // The placeholder cannot be deleted. With no selection, drv is null and the delete
                // goes ahead.
                if (drv != null && drv["Value"] is DBNull)
                {
                    return;
                }


                // Index and name are captured before the selection moves to the placeholder, so
                // that the row being deleted is no longer selected. Because IsLoaded stays true,
                // the move runs the selection handler, which updates the buttons.
                int index = _comboBoxSavedConfiguration.SelectedIndex;
                string configurationName = _comboBoxSavedConfiguration.Text;
                string dspFFN = null;
                string dsgFFN = null;
                GetFiles(configurationName, out dspFFN, out dsgFFN);
                _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(dspFFN);
                InputOutputUtilities.DeleteFile(dsgFFN);

                if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                {
                    // Also removes the sort and filter state saved under this name for the
                    // category.
                    SortFilterController.Delete(singleCategory, configurationName);
                }

                DataView dataView = _comboBoxSavedConfiguration.DataSource as DataView;
                // Deletes the row by the captured index. This relies on the unsorted default view
                // listing rows in the same order as the combo box.
                dataView.Delete(index);
                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }
            #endregion
        }
        /// <summary>
        /// buttonRename_Click
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void buttonRename_Click(object sender, EventArgs e)
        {
            RenameClick();
        }
        public virtual void RenameClick()
        {
            #region Try

            try
            {
                #region Code Section 

                // A single item can only be the placeholder row, so there is nothing to rename.
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    return;
                }
                string configurationName = null;

                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                // With no selection, drv is null and the exception is logged by the catch below.
                if (drv["Value"] is DBNull)
                {
                    return;
                }
                configurationName = drv["Value"].ToString();


                string configurationNewName = null;
                FormGetValue getValue = new FormGetValue(_buttonRename.Text, typeof(string), Mui.Localization.GetString("messageEnterConfigurationName"));

                SetSelectedValue(ref getValue);
                if (getValue.ShowDialog() == DialogResult.OK)
                {
                    configurationNewName = getValue.ReturnValue;
                }
                if (!string.IsNullOrEmpty(configurationNewName))
                {
                    string dspFFN = null;
                    string dsgFFN = null;
                    GetFiles(configurationNewName, out dspFFN, out dsgFFN);
                    // The conflict check is skipped when the new name differs only in letter case,
                    // so "walls" can become "Walls" without a clash message.
                    if (!string.Equals(configurationNewName, configurationName, StringComparison.OrdinalIgnoreCase) && File.Exists(dspFFN))
                    {
                        Utilities.ShowText(Mui.Localization.GetString("messageConfiguration001", configurationNewName));
                        return;
                    }
                    // The old saved pair is deleted first. The new pair is then copied from the
                    // working files, not from the old saved files.
                    GetFiles(configurationName, out dspFFN, out dsgFFN);
                    InputOutputUtilities.DeleteFile(dspFFN);
                    InputOutputUtilities.DeleteFile(dsgFFN);

                    string sp = _selectedParametersFileName;
                    string g = _groupingFileName;

                    string sp1 = ApplicationData.GetFileName(sp, ApplicationData.FileExistsAction.None);
                    string g1 = ApplicationData.GetFileName(g, ApplicationData.FileExistsAction.None);
                    // The working grouping file is stamped with the new name, so the renamed "sg_"
                    // file and the working file agree.
                    ElementFilterSelected.SetConfigurationName(g1, configurationNewName);
                    GetFiles(configurationNewName, out dspFFN, out dsgFFN);
                    InputOutputUtilities.CopyFile(sp1, dspFFN);
                    InputOutputUtilities.CopyFile(g1, dsgFFN);

                    if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                    {
                        // Carries the saved sort and filter state over to the new name.
                        SortFilterController.Rename(singleCategory, configurationName, configurationNewName);
                    }

                    _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as ElementFilterSelected;
                    // Updates the selected row in place with the name read back from the working
                    // grouping file and the new parameters path.
                    DataRowView x = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    x["Files"] = _elementFilterSelected.ConfigurationName;
                    x["Value"] = _elementFilterSelected.ConfigurationName;
                    x["FullPath"] = dspFFN;
                    // With the handler off, moving to index 0 and back to the renamed row
                    // refreshes the shown text without opening the configuration.
                    IsLoaded = false;
                    _comboBoxSavedConfiguration.SelectedIndex = 0;
                    SetSavedConfigurationItem();
                    IsLoaded = true;
                }
                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
            #endregion
        }

        /// <summary>
        /// buttonSave_Click
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveClick();
        }

        public virtual void SaveClick()
        {
            #region Try

            try
            {
                #region Code Section 

                // When only the placeholder exists, or the placeholder is selected, Save falls
                // back to Save As.
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs();
                    return;
                }

                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (drv != null)
                {
                    if (drv["Value"] is DBNull)
                    {
                        SaveFileAs();
                        return;
                    }
                    string configurationName = drv["Value"].ToString();
                    string dspFFN = null;
                    string dsgFFN = null;
                    // Overwrites the selected configuration by deleting its pair and copying the
                    // working files in its place.
                    GetFiles(configurationName, out dspFFN, out dsgFFN);
                    InputOutputUtilities.DeleteFile(dspFFN);
                    InputOutputUtilities.DeleteFile(dsgFFN);

                    string sp = _selectedParametersFileName;
                    string g = _groupingFileName;

                    string sp1 = ApplicationData.GetFileName(sp, ApplicationData.FileExistsAction.None);
                    string g1 = ApplicationData.GetFileName(g, ApplicationData.FileExistsAction.None);
                    // Only the name is written here. The UID already in the working grouping file
                    // is kept, unlike in Save As.
                    ElementFilterSelected.SetConfigurationName(g1, configurationName);
                    InputOutputUtilities.CopyFile(sp1, dspFFN);
                    InputOutputUtilities.CopyFile(g1, dsgFFN);
                    // SelectedValue here is the same name as configurationName, so the sort and
                    // filter key matches the one used by Save As.
                    SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
                }
                #endregion


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
            #endregion
        }








        /// <summary>
        /// SetSortFilter
        /// </summary>   
        public void SetSortFilter()
        {
            if (SortFilterController != null)
            {
                // While the browser shows data from a selection, saved sort and filter settings
                // are not applied.
                if (SortFilterController.FromSelection)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(singleCategory))
                {
                    try
                    {
                        // The key is the selected name plus ".xml", as in
                        // SerializeSortFilterController. For the placeholder it is just ".xml".
                        // The row-count label is then updated. Failures, such as no selection, are
                        // swallowed.
                        SortFilterController.SetSortAndFilter(ref _elementBrowser.bidBrowser, singleCategory, _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                        _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// SerializeSortFilterController
        /// </summary> 
        /// <param name="serializationName"></param> 
        protected void SerializeSortFilterController(string serializationName)
        {
            if (SortFilterController != null)
            {
                // Stores the grid's sort and filter state under the category and the given name
                // with ".xml" appended.
                SortFilterController.Serialize(singleCategory, serializationName + ".xml", _elementBrowser.bidBrowser);
            }
        }

        public virtual void CloseDataRefresh()
        {
            // Clears FromSelection so that saved sort and filter settings apply after the refresh.
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }
            // Nothing is selected and nothing is closed unless the form hosting the browser
            // implements IExitCodes.
            IExitCodes _formBrowser = _elementBrowser.FindForm() as IExitCodes;
            if (_formBrowser != null)
            {
                // In multi-category mode all elements are selected in Revit. Otherwise only the
                // elements in the grid view are selected.
                if (singleCategory == _multiCategoryName)
                {
                    _elementBrowser.SelectAllElementsInRevit();
                }
                else
                {
                    _elementBrowser.SelectGridViewElementsInRevit();
                }
                _formBrowser.CloseDataRefresh();
            }
        }
        public List<ElementInfoCS> AllElements;
        public HashSet<ElementInfoCS> SelectedElements;
        /// <summary>
        /// AllElements must be assigned first. Equal items fall into one entry of the set.
        /// </summary>
        public void InitSelectedElements()
        {
            SelectedElements = new HashSet<ElementInfoCS>();
            foreach (var item in AllElements)
            {
                SelectedElements.Add(item);
            }
        }

        /// <summary>
        /// Runs at the end of every RefreshControls call with the top panel, which is null if the
        /// host panel was never found.
        /// </summary>
        public Action<TableLayoutPanel> _refreshControls = null;

        public string GetActiveConfigurationName()
        {
            try
            {


                // Returns an empty string when not loaded, when the placeholder is selected (its
                // DBNull gives an empty string) or when there is no selection, where the logged
                // exception is caught.
                if (IsLoaded)
                {
                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        return _comboBoxSavedConfiguration.SelectedValue.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(@" string GetActiveConfigurationName()  ", ex);
            }
            return "";
        }

        /// <summary>
        /// Writes the UID into the saved "sg_" file of the active configuration, not into the
        /// working grouping file. A null _folder makes Path.Combine throw, and the exception is
        /// logged.
        /// </summary>
        public void SetConfigurationUID(string UID)
        {
            #region Try

            try
            {
                string configurationName = GetActiveConfigurationName();
                if (!string.IsNullOrWhiteSpace(configurationName))
                {
                    string g = Path.Combine(_folder, FilePrefixGroup + configurationName + ".xml");
                    string g1 = ApplicationData.GetFileName(g, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationUID(g1, UID);
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" SetConfigurationUID(string UID)  ", ex);
            }
            #endregion

        }

        /// <summary>
        /// Reads the UID from the saved "sg_" file of the active configuration under _folder.
        /// Returns an empty string when not loaded, when there is no active name, or when an error
        /// is logged.
        /// </summary>
        public string GetActiveConfigurationUID()
        {
            #region Try

            try
            {
                if (IsLoaded)
                {
                    var name = GetActiveConfigurationName();
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        string g = Path.Combine(_folder, FilePrefixGroup + name + ".xml");
                        string g1 = ApplicationData.GetFileName(g, ApplicationData.FileExistsAction.None);

                        return ElementFilterSelected.DeserializeXml(g1).UID;
                    }
                }


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(@" string GetActiveConfigurationScheduleUID()  ", ex);
            }
            #endregion
            return "";
        }
    }
}
