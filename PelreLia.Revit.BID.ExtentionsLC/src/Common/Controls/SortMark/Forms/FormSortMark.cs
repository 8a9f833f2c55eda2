/*
 * Lets the user edit one sort-and-mark configuration across tabs for grouping, numbering,
 * subnumbering, sorting, marks and the sort mark, and pick among saved configurations. The
 * constructor builds the controls, calls Initalize to store the parameter set, config, mode and
 * element count and to drop tabs the config disables, then wires the configuration combo box and
 * buttons inside smConfigurationControl1. On Load, texts are localized and OnLoad pushes the
 * config into each child control. Selection changes and the configuration buttons are re-raised as
 * this form's events, and their handlers answer by calling LoadConfigurations, LoadConfiguration
 * or SetConfiguration. Check boxes write straight into config, OK raises SaveConfiguration before
 * closing, and closing raises SetDefaultConfiguration and saves the form's settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Forms
{
    partial class FormSortMark : ConfigurationFiles.IConfigurationView<ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig>>, F1Help
    {
        /// <summary>
        /// Copied onto every configuration passed to LoadConfiguration, replacing the item's own
        /// value.
        /// </summary>
        public Config.SMPredefinedParameters PredefinedParameters = new Config.SMPredefinedParameters();
        /// <summary>
        /// This flag and the two below are pushed into each configuration in LoadConfiguration; the
        /// config given to the constructor keeps its own EnableEnums and EnableSubNumbering values.
        /// </summary>
        public bool setSortByLines;
        public bool EnableSubNumbering;
        public bool EnableEnums;

        #region ConfigurationChanged
        /// <summary>
        /// Handed to SetData of each configuration loaded through LoadConfiguration; stays null
        /// unless the caller assigns it.
        /// </summary>
        public Autodesk.Revit.UI.ExternalCommandData _commandData = null;

        /// <summary>
        /// Raised from comboBoxConfigurations_SelectedValueChanged with the combo box as sender;
        /// handlers usually read SelectedConfiguration.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        public event EventHandler NewConfiguration;

        public event EventHandler SaveConfiguration;

        public event EventHandler DeleteConfiguration;

        public event EventHandler RenameConfiguration;

        public event EventHandler SetDefaultConfiguration;

        /// <summary>
        /// Returns the Element column of the selected DataRowView; null when nothing is selected,
        /// the item is not a DataRowView, or reading the row throws.
        /// </summary>
        public ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig> SelectedConfiguration
        {
            get
            {
                try
                {
                    DataRowView row = this.smConfigurationControl1.comboBoxConfigurations.SelectedItem as DataRowView;
                    if (row != null)
                        return row.Row["Element"] as ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig>;
                }
                catch { }
                return null;
            }
            set
            {
                this.smConfigurationControl1.comboBoxConfigurations.SelectedItem = value;
            }
        }

        /// <summary>
        /// Binds the combo box to the table from PrepareDataTableScheduleFileds, showing the Name
        /// column and keeping the configuration object in Element; any exception leaves the
        /// previous binding in place.
        /// </summary>
        public void LoadConfigurations(IEnumerable<ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig>> configurations)
        {
            System.Windows.Forms.BindingSource bindingSource1 = new System.Windows.Forms.BindingSource();
            bindingSource1.DataSource = configurations;
            try
            {
                this.smConfigurationControl1.comboBoxConfigurations.DataSource = PrepareDataTableScheduleFileds(configurations);
                this.smConfigurationControl1.comboBoxConfigurations.DisplayMember = "Name";
                this.smConfigurationControl1.comboBoxConfigurations.ValueMember = "Element";
            }
            catch { }
        }

        /// <summary>
        /// Does nothing for null. Otherwise the form-level flags, command data and predefined
        /// parameters are applied to the item, then the item becomes this.config through Initalize
        /// and OnLoad refills every control from it.
        /// </summary>
        public void LoadConfiguration(ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig> configuration)
        {
            try
            {
                if (configuration != null)
                {
                    try
                    {
                        configuration.Item.SetData(_commandData);
                        configuration.Item.EnableEnums = this.EnableEnums;
                        configuration.Item.EnableSubNumbering = this.EnableSubNumbering;
                        configuration.Item.SetSortByLines(this.setSortByLines);
                        // Uses the parameter set stored by the constructor, so parameters the item
                        // names but that set lacks are fixed or dropped before the controls read
                        // them.
                        configuration.Item.FixAndRemoveNonAvailableParams(@params);
                        configuration.Item.PredefinedParameters = this.PredefinedParameters;
                    }
                    catch { }
                    // Keeps @params, globalMode and elementCount from construction; only the
                    // config changes.
                    Initalize(@params,
                        configuration.Item,
                        this.globalMode, this.elementCount);
                    OnLoad();
                    try
                    {
                        // A configuration whose ConfigurationGUID is "-1" gets Delete, Rename and
                        // Save disabled, while Save As stays usable.
                        EnableDisableConfigurationButtons(configuration.Item.ConfigurationGUID != "-1");
                    }
                    catch { }
                }
            }
            catch
            { }
        }

        private void EnableDisableConfigurationButtons(bool enable)
        {
            this.smConfigurationControl1.buttonDelete.Enabled = enable;
            this.smConfigurationControl1.buttonRename.Enabled = enable;
            this.smConfigurationControl1.buttonSave.Enabled = enable;
        }

        /// <summary>
        /// Builds a two-column table: Name holds ConfigurationName, Element holds the whole
        /// configuration object. Sorting DefaultView by Name makes the bound combo list
        /// alphabetical. A null or failing input returns null.
        /// </summary>
        private static DataTable PrepareDataTableScheduleFileds(IEnumerable<ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig>> configurations)
        {
            try
            {
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("Element", typeof(ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig>));
                foreach (var item in configurations)
                    dataTable.Rows.Add(item.Item.ConfigurationName, item);
                dataTable.DefaultView.Sort = "Name";
                return dataTable;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// This handler and the three below re-raise the matching form event with the original
        /// sender, and do nothing when no handler is attached.
        /// </summary>
        private void comboBoxConfigurations_SelectedValueChanged(object sender, EventArgs e)
        {
            if (this.ConfigurationChanged != null)
                this.ConfigurationChanged(sender, e);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (this.DeleteConfiguration != null)
                this.DeleteConfiguration(sender, e);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (this.SaveConfiguration != null)
                this.SaveConfiguration(sender, e);
        }

        /// <summary>
        /// Save As is surfaced as NewConfiguration, not SaveConfiguration.
        /// </summary>
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            if (this.NewConfiguration != null)
                this.NewConfiguration(sender, e);
        }

        private void buttonRename_Click(object sender, EventArgs e)
        {
            if (this.RenameConfiguration != null)
                this.RenameConfiguration(sender, e);
        }

        /// <summary>
        /// Selects the combo row whose configuration has the same ConfigurationGUID as item. If
        /// several rows match, the last one stays selected; rows that fail to cast are skipped;
        /// with no match or a null item the selection is unchanged.
        /// </summary>
        public void SetConfiguration(ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig> item)
        {
            try
            {
                if (item != null)
                {
                    foreach (DataRowView row in this.smConfigurationControl1.comboBoxConfigurations.Items)
                        try
                        {
                            if ((row.Row["Element"] as ConfigurationFiles.DeserializedObjectFromFile<Config.SMConfig>).Item.ConfigurationGUID == item.Item.ConfigurationGUID)
                                this.smConfigurationControl1.comboBoxConfigurations.SelectedItem = row;
                        }
                        catch { }
                }
            }
            catch { }
        }
        #endregion ConfigurationChanged

        #region initial

        /// <summary>
        /// SMConfig is a reference type, so the stored config is the caller's object and edits made
        /// in the form are visible to the caller after it closes.
        /// </summary>
        public FormSortMark(Config.SMParameters @params, ref Config.SMConfig config, bool globalMode, int elementCount)
        {
            InitializeComponent();

            Initalize(@params, config, globalMode, elementCount);
            #region ConfigurationChanged
            // Subscribed after Initalize, so changes made during initialization do not reach these
            // handlers.
            this.smConfigurationControl1.comboBoxConfigurations.SelectedValueChanged += this.comboBoxConfigurations_SelectedValueChanged;
            this.smConfigurationControl1.buttonDelete.Click += this.buttonDelete_Click;
            this.smConfigurationControl1.buttonSave.Click += this.buttonSave_Click;
            this.smConfigurationControl1.buttonSaveAs.Click += this.buttonSaveAs_Click;
            this.smConfigurationControl1.buttonRename.Click += this.buttonRename_Click;
            #endregion ConfigurationChanged
        }

        /// <summary>
        /// Removes the Marks tab when EnableEnums is false and the SubNumbering tab when
        /// EnableSubNumbering is false; tabs are only ever removed here, never re-added.
        /// </summary>
        private void Initalize(Config.SMParameters @params, Config.SMConfig config, bool globalMode, int elementCount)
        {
            this.@params = @params;
            this.config = config;
            this.globalMode = globalMode;
            this.elementCount = elementCount;

            if (!this.config.EnableEnums)
                this.TabControl1.TabPages.Remove(this.TabPageMarks);
            if (!this.config.EnableSubNumbering)
                this.TabControl1.TabPages.Remove(this.TabPageSubNumbering);
        }

        /// <summary>
        /// Set before the form is shown; when true the form is placed at the mouse and stored form
        /// settings are not loaded.
        /// </summary>
        public bool SetFormLocationByMouse = false;
        /// <summary>
        /// Localizes first, then fills controls from config, then places the form, and finally
        /// marks it as loaded.
        /// </summary>
        private void FormSortAndMark_Load(object sender, System.EventArgs e)
        {
            SetMultiLanguage();
            OnLoad();
            if (SetFormLocationByMouse)
                MyGUI.SetFormLocationByMouse(this);
            else
                Common.FormSettings.FormSettingsManager.LoadFormData(this);
            this.isLoaded = true;
        }

        public bool isLoaded = false;

        public Config.SMConfig config = null;
        private Config.SMParameters @params = null;
        /// <summary>
        /// Chooses the element label text in OnLoad: the localized "all" string when true,
        /// otherwise elementCount, e.g. 12 shows "12".
        /// </summary>
        private bool globalMode = true;
        private int elementCount = 0;

        /// <summary>
        /// Each parameter collector gets the list that is valid for its role, then the config's
        /// current selection. SubNumbering uses the same candidates as Numbering. The sort
        /// collector gets HaveToleration before its lists, and SetTolerationText fills its
        /// tolerance box.
        /// </summary>
        private void OnLoad()
        {
            this.LabelSortMarkCategory.Text = this.config.CategoryName;
            this.LabelSortMarkParameter.Text = this.config.PredefinedParameters.ParameterSortMark.InternalName;
            this.LabelSortMarkElements.Text = globalMode ? Ac.Mui.Localization.GetString("FormSortMark_LabelSortMarkElements_All") : this.elementCount.ToString();
            //Grouping
            this.SmParameterCollectorGroupBy.AllParameters = this.config.AvailableParametersForGroupBy(this.@params);
            this.SmParameterCollectorGroupBy.SelectedParameters = this.config.ParamsGroupBy;
            //Numbering
            this.SmParameterCollectorNumberBy.AllParameters = this.config.AvailableParametersForNumberBy(this.@params);
            this.SmParameterCollectorNumberBy.SelectedParameters = this.config.ParamsNumberBy;
            //SubNumbering
            this.SmParameterCollectorSubNumberBy.AllParameters = this.config.AvailableParametersForNumberBy(this.@params);
            this.SmParameterCollectorSubNumberBy.SelectedParameters = this.config.ParamsSubNumberBy;
            //Sorting
            this.SmParameterCollectorSortBy.HaveToleration = true;
            this.SmParameterCollectorSortBy.AllParameters = this.config.AvailableParametersForSortBy(this.@params);
            this.SmParameterCollectorSortBy.SelectedParameters = this.config.ParamsSortBy;
            this.config.SetTolerationText(ref this.SmParameterCollectorSortBy);
            //Marks
            this.SmEnumsConfiguratorMarks.Params = this.config.GetBuildInParameters();
            this.SmEnumsConfiguratorMarks.Enums = this.config.Enums;
            //SortMark
            this.SmMarkConfiguratorSortMark.Mark = this.config.Mark;
            this.SmMarkConfiguratorSortMark.Parameter = this.config.PredefinedParameters.ParameterSortMark;
            this.SmMarkConfiguratorSortMark.AllParameters = this.config.AvailableParametersForMark(this.@params, false);

            //Options
            this.CheckBoxDoNotNumberTheOnlyItemInGroup.Checked = this.config.DoNotNumberTheOnlyItemInGroup;
            this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.Checked = this.config.DoNotSubNumberTheOnlyItemInGroup;

            // Runs after all collectors are filled, so the sort mark configurator sees the current
            // selections.
            RefreshSMParameters();

            this.CheckBoxNonCompact.Checked = this.config.NonCompactSorting;
            // Called explicitly because setting Checked to an unchanged value raises no
            // CheckedChanged, which would leave enable states unset.
            RefreshNonCompact();

            this.isLoaded = true;
        }

        /// <summary>
        /// Raised on every close, OK or Cancel, before the form's size and position are stored.
        /// </summary>
        private void FormSortAndMark_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.SetDefaultConfiguration != null)
                this.SetDefaultConfiguration(sender, e);
            Common.FormSettings.FormSettingsManager.SaveFormData(this);
        }
        #endregion initial

        #region Methods

        /// <summary>
        /// Passing true asks the config for the parameters currently in use, which the sort mark
        /// configurator receives as UsedParameters.
        /// </summary>
        public void RefreshSMParameters()
        {
            this.SmMarkConfiguratorSortMark.UsedParameters = this.config.AvailableParametersForMark(this.@params, true);
        }

        /// <summary>
        /// While NonCompactSorting is true, the four parameter collectors, the marks configurator
        /// and both single-item check boxes are disabled; the sort mark configurator and
        /// configuration controls stay enabled.
        /// </summary>
        private void RefreshNonCompact()
        {
            this.SmParameterCollectorGroupBy.Enabled = !this.config.NonCompactSorting;
            this.SmParameterCollectorNumberBy.Enabled = !this.config.NonCompactSorting;
            this.SmParameterCollectorSubNumberBy.Enabled = !this.config.NonCompactSorting;
            this.SmParameterCollectorSortBy.Enabled = !this.config.NonCompactSorting;
            this.SmEnumsConfiguratorMarks.Enabled = !this.config.NonCompactSorting;
            this.CheckBoxDoNotNumberTheOnlyItemInGroup.Enabled = !this.config.NonCompactSorting;
            this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.Enabled = !this.config.NonCompactSorting;
        }
        #endregion Methods

        #region Events

        /// <summary>
        /// The tolerance text is copied into config before SaveConfiguration is raised, so save
        /// handlers see it; Close then triggers FormSortAndMark_FormClosed.
        /// </summary>
        private void OK_Button_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.config.SetToleration(this.SmParameterCollectorSortBy.tbTolerance);
            if (this.SaveConfiguration != null)
                this.SaveConfiguration(sender, e);
            this.Close();
        }

        /// <summary>
        /// Check box changes were already written into config; this handler only sets the result
        /// and closes.
        /// </summary>
        private void Cancel_Button_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }


        /// <summary>
        /// All four collector change handlers just refresh the sort mark configurator's used
        /// parameters.
        /// </summary>
        private void SMParameterCollectorNumberBy_ParametersChanged()
        {
            this.RefreshSMParameters();
        }

        private void SmParameterCollectorGroupBy_ParametersChanged()
        {
            this.RefreshSMParameters();
        }

        private void SmParameterCollectorSubNumberBy_ParametersChanged()
        {
            this.RefreshSMParameters();
        }

        private void SmParameterCollectorSortBy_ParametersChanged()
        {
            this.RefreshSMParameters();
        }

        #endregion Events

        #region MultiLanguage
        /// <summary>
        /// Replaces designer texts with localized strings looked up by key; the three value labels
        /// are left for OnLoad to fill.
        /// </summary>
        private void SetMultiLanguage()
        {
            this.Text = Ac.Mui.Localization.GetString("FormSortMark");
            LabelCategory.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelCategory");
            LabelParameter.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelParameter");
            LabelElements.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelElements");
            TabPageGrouping.Text = Ac.Mui.Localization.GetString("FormSortMark_TabPageGrouping");
            TabPageNumbering.Text = Ac.Mui.Localization.GetString("FormSortMark_TabPageNumbering");
            TabPageSubNumbering.Text = Ac.Mui.Localization.GetString("FormSortMark_TabPageSubNumbering");
            TabPageSorting.Text = Ac.Mui.Localization.GetString("FormSortMark_TabPageSorting");
            TabPageMarks.Text = Ac.Mui.Localization.GetString("FormSortMark_TabPageMarks");
            TabPageSortMark.Text = Ac.Mui.Localization.GetString("FormSortMark_TabPageSortMark");
            GroupBoxGrouping.Text = Ac.Mui.Localization.GetString("FormSortMark_GroupBoxGrouping");
            GroupBoxNumbering.Text = Ac.Mui.Localization.GetString("FormSortMark_GroupBoxNumbering");
            GroupBoxSubNumbering.Text = Ac.Mui.Localization.GetString("FormSortMark_GroupBoxSubNumbering");
            GroupBoxSorting.Text = Ac.Mui.Localization.GetString("FormSortMark_GroupBoxSorting");
            GroupBoxMarks.Text = Ac.Mui.Localization.GetString("FormSortMark_GroupBoxMarks");
            GroupBoxSortMark.Text = Ac.Mui.Localization.GetString("FormSortMark_GroupBoxSortMark");
            LabelDescGrouping.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelDescGrouping");
            LabelDescNumbering.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelDescNumbering");
            LabelDescSubNumbering.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelDescSubNumbering");
            LabelDescSorting.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelDescSorting");
            LabelDescMarks.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelDescMarks");
            LabelDescSortMark.Text = Ac.Mui.Localization.GetString("FormSortMark_LabelDescSortMark");
            ButtonOK.Text = Ac.Mui.Localization.GetString("buttonOK");
            ButtonCancel.Text = Ac.Mui.Localization.GetString("buttonCancel");
            CheckBoxNonCompact.Text = Ac.Mui.Localization.GetString("FormSortMark_checkBoxNonCompact");
            CheckBoxDoNotNumberTheOnlyItemInGroup.Text = Ac.Mui.Localization.GetString("FormSortMark_CheckBoxDoNotNumberTheOnlyItemInGroup");
            CheckBoxDoNotSubNumberTheOnlyItemInGroup.Text = Ac.Mui.Localization.GetString("FormSortMark_CheckBoxDoNotSubNumberTheOnlyItemInGroup");
        }
        #endregion MultiLanguage

        #region Check Boxes
        /// <summary>
        /// Each check box handler writes its state into config at once, not on OK.
        /// </summary>
        private void CheckBoxDoNotNumberTheOnlyItemInGroup_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            this.config.DoNotNumberTheOnlyItemInGroup = this.CheckBoxDoNotNumberTheOnlyItemInGroup.Checked;
        }

        private void CheckBoxDoNotSubNumberTheOnlyItemInGroup_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            this.config.DoNotSubNumberTheOnlyItemInGroup = this.CheckBoxDoNotSubNumberTheOnlyItemInGroup.Checked;
        }

        /// <summary>
        /// Toggling also refreshes which controls are enabled.
        /// </summary>
        private void CheckBoxNonCompact_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            this.config.NonCompactSorting = this.CheckBoxNonCompact.Checked;
            RefreshNonCompact();
        }
        #endregion Check Boxes

        #region HelpF1
        /// <summary>
        /// Bound to HelpRequested, so F1 opens help without using sender or the event arguments.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }
        #endregion HelpF1
    }
}
