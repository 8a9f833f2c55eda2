/*
 * Hosts a data-reader grid beside a list of files and walks the user through those files one at a
 * time, writing the values of one chosen grid row into Revit parameters. Selecting a file in the
 * list opens it in the reader. The reader's data source change then runs SetColors, which takes a
 * category from the file name, prepares shared-parameter definitions and marks the columns whose
 * parameters do not exist yet. Depending on HideCreateUpdateButton, either OK and Next or the
 * create button call CreateSelectedParametersFromGrid, which creates the missing parameters and
 * writes the selected row into the target elements or into project information. The file list row
 * keeps the values written, so ColorCreatedParameters can tint the matching data row when that
 * file is shown again.
 */
using Autodesk.Revit.DB;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader.DataReaderForRooms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    public partial class GeneralParameterCreatorFormWithWizzard : Form, F1Help
    {
        /// <summary>
        /// Set only by the constructors that take command data; the parameterless constructor
        /// leaves this and _document null, while SetColors reads categories from _document and the
        /// write pass checks this field before setting any value.
        /// </summary>
        private ExternalCommandData _commandData = null;
        private Document _document;
        /// <summary>
        /// Per-column type and unit information, copied from the reader each time its data source
        /// changes; looked up by column name when definitions are built and when double values are
        /// converted for writing or comparing.
        /// </summary>
        private Dictionary<String, DataReaderParameterInfo> _dataReaderParameterInfo = null;
        /// <summary>
        /// Shared-parameter definitions built by SetColors for each eligible column, keyed by
        /// column name; the dictionary is replaced on every SetColors run.
        /// </summary>
        private Dictionary<String, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition> paramDefs = null;
        /// <summary>
        /// Subset of paramDefs whose parameters the shared-parameter check reported as not created
        /// and that are data columns; CreateSelectedParametersFromGrid creates these before writing
        /// values.
        /// </summary>
        private Dictionary<String, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition> forCreationParamDefs = null;
        private Dictionary<String, DataGridViewRow> fileCreatedParameters = new Dictionary<string, DataGridViewRow>();
        private Autodesk.Revit.DB.Architecture.Room r;
        private string _fileName = string.Empty;
        /// <summary>
        /// Category parsed from the open file's name; it is the category for new parameters and the
        /// category that every element in _elementsList must have before values are written.
        /// </summary>
        private BuiltInCategory _builtInCategory;
        /// <summary>
        /// The data row whose values are written; the OK and Next handlers, or
        /// CreateSelectedParametersFromGrid itself in the visible-button workflow, choose it right
        /// before the write reads it.
        /// </summary>
        public DataGridViewRow selectedRow = null;
        /// <summary>
        /// Elements that receive the row values: the Revit selection gathered at construction, or a
        /// list passed to a constructor, which replaces that selection; stays null when nothing was
        /// selected.
        /// </summary>
        public List<Element> _elementsList;
        public bool InsertOnlyYellowFieldsToConfigure { get; set; }

        public String SharedParametersGroupName { get; set; }

        /// <summary>
        /// When true, Load disables the reader's draw, export and generic buttons.
        /// </summary>
        public bool DisableButtons = true;
        /// <summary>
        /// Base window title; SetFormNameWithOpendFileName appends the open file's name to it.
        /// </summary>
        private string _formName = null;
        /// <summary>
        /// Kept next to the same paths handed to the reader as its initial directory and file.
        /// </summary>
        private string _initialDirectory = string.Empty;
        private string _initialFile = string.Empty;

        /// <summary>
        /// Whether the file list accepts clicks; Load sets it from AllowOneClick, and a click on
        /// the list or a Next or Previous step turns it off and disables the list.
        /// </summary>
        public bool SelectionEnabled = false;
        /// <summary>
        /// Set once the file table is bound; SelectionChanged and ColorCreatedParameters do nothing
        /// until then.
        /// </summary>
        bool _dataWasSet = false;
        /// <summary>
        /// The constructor reads this before any caller can change it, so at that point it always
        /// holds its initializer value true and the file list's Click handler is always attached.
        /// </summary>
        public Boolean AllowOneClick = true;
        /// <summary>
        /// Chooses the workflow: while true, OK and Next write the selected row; while false, only
        /// the create button writes. The constructor sees its initial value true, so the create
        /// button starts hidden.
        /// </summary>
        public Boolean HideCreateUpdateButton = true;
        /// <summary>
        /// Lets DataBindingComplete widen wide reader columns after each bind.
        /// </summary>
        public Boolean CalculateWidthForColumns = true;
        /// <summary>
        /// Set after a write pass completes without an exception escaping it, so a caller can tell
        /// that parameters were created or updated.
        /// </summary>
        public Boolean CreateProjectParametersRun;
        /// <summary>
        /// When true, Load places the form by the mouse instead of at the remembered location.
        /// </summary>
        public bool CenterForm;
        /// <summary>
        /// Set when SetColors closes the form after a shared-parameter error, so any later
        /// SetColors call returns at once.
        /// </summary>
        private bool IsClosing = false;

        #region CONSTRUCTORS

        public GeneralParameterCreatorFormWithWizzard()
        {
            this.InitializeComponent();
            // Disposing the reader's menu strip also removes it from the embedded control, so its
            // menu is not offered inside this form.
            dataReader.menuStrip.Dispose();
            if (HideCreateUpdateButton)
            {
                buttonCreateProjectParameters.Visible = false; 
            }

            // The Sorted handler is empty; the DataBindingComplete handler resizes reader columns
            // after each bind.
            dataReader.bidBrowser.DataGridView.Sorted += new EventHandler(DataGridView_Sorted);
            dataReader.bidBrowser.dataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(dataGridView_DataBindingComplete);
            if (AllowOneClick)
            {
                dataGridViewFileList.Click += new EventHandler(dataGridViewFileList_Click);
            }
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
                // F1 raises HelpRequested, which OpenHelp answers by opening the application help.
                HelpRequested += new HelpEventHandler(OpenHelp);
            }
        }

        /// <summary>
        /// Widens each reader column whose measured width is over 99 by 25 pixels, e.g. a measured
        /// 120 sets the width to 145 while 80 leaves the column as it is. The keys must be reader
        /// column names; any exception, such as a name missing from the grid, is swallowed so
        /// binding is never interrupted here.
        /// </summary>
        private void dataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            try
            {
                if (CalculateWidthForColumns && dataReader.bidBrowser.dataGridView != null)
                {
                    Dictionary<string, double> dict = DataGridViewUtilities.GetColumnWidthsForDataGridView(dataReader.bidBrowser.dataGridView);
                    if (dict != null && dict.Count > 0)
                    {
                        foreach (var pair in dict)
                        {
                            if (pair.Key != null && pair.Value != null)
                            {
                                if (pair.Value > 99)
                                {
                                    dataReader.bidBrowser.dataGridView.Columns[pair.Key].Width = (int)pair.Value + 25;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Locks the file list after its first click: the list is disabled, so from then on files
        /// change only through Next and Previous.
        /// </summary>
        private void dataGridViewFileList_Click(object sender, EventArgs e)
        {
            if (AllowOneClick)
            {
                SelectionEnabled = false;
                if (!SelectionEnabled)
                {
                    dataGridViewFileList.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Keeps the active document, hands the command data to the reader and collects the current
        /// Revit selection as the elements that will receive values.
        /// </summary>
        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData) : this()
        {
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
            dataReader.CommandData = commandData;
            dataReader.MustContainWord = RoomSpaceGlobalParameters.wordOST;
            // The selection is read through a new UIDocument over the active document; only
            // non-null elements are kept, and the list is created on the first one, so an empty
            // selection leaves _elementsList null.
            UIDocument uidoc = new UIDocument(commandData.Application.ActiveUIDocument.Document);
            Autodesk.Revit.UI.Selection.Selection selection = uidoc.Selection;
            foreach (Element element in selection.Elements)
            {
                if (element != null)
                {
                    if (this._elementsList == null)
                    {
                        this._elementsList = new List<Element>();
                    }
                    if (this._elementsList != null)
                    {
                        this._elementsList.Add(element);
                    }
                }
            }
            // Localizes again now that the reader has its command data, this time including the
            // reader's browser control.
            Ac.Mui.Localization.SetControlsText(this);
            Ac.Mui.Localization.SetControlText(dataReader.bidBrowser);
        }

        /// <summary>
        /// Sets the window title and subscribes to the reader's data source changes, which is what
        /// runs SetColors when a file is opened; the parameterless and command-data-only
        /// constructors do not subscribe.
        /// </summary>
        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName) : this(commandData)
        {
            this.Text = FormName;
            this._formName = FormName;
            this.buttonCreateProjectParameters.Text = Ac.Mui.Localization.GetString("buttonCreateUpdateProjectParameters");
            dataReader.bidBrowser.DataGridView.DataSourceChanged += new EventHandler(this.bidBrowser_DataSourceChanged);
        }

        /// <summary>
        /// Like the form-name constructor, plus the table of files to step through;
        /// FillListBoxFiles expects that table to carry Files, FullPath and WizzardStep columns.
        /// </summary>
        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, DataTable dtFiles) : this(commandData)
        {
            this.Text = FormName;
            this._formName = FormName;
            this.buttonCreateProjectParameters.Text = Ac.Mui.Localization.GetString("buttonCreateUpdateProjectParameters");
            dataReader.bidBrowser.DataGridView.DataSourceChanged += new EventHandler(this.bidBrowser_DataSourceChanged);
            this.DataTableFiles = dtFiles;
        }

        /// <summary>
        /// Passes the yellow-fields setting to the reader as well as keeping it on the form.
        /// </summary>
        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, bool InsertOnlyYellowFieldsToConfigure) : this(commandData, FormName)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }

        /// <summary>
        /// Hands the reader the starting directory and file paths after the form-name setup has
        /// run.
        /// </summary>
        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, String initialDirectory, String initialFile) : this(commandData, FormName)
        {
            this._initialDirectory = initialDirectory;
            this._initialFile = initialFile;
            dataReader.InitialDirectoryPath = initialDirectory;
            dataReader.InitialFilePath = initialFile;
        }

        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, String initialDirectory, String initialFile, bool disableButtons)
            : this(commandData, FormName, initialDirectory, initialFile)
        {
            this.DisableButtons = disableButtons;
        }

        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, String initialDirectory, String initialFile, bool disableButtons, bool InsertOnlyYellowFieldsToConfigure) : this(commandData, FormName, initialDirectory, initialFile, disableButtons)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }

        /// <summary>
        /// Uses the given elements as targets in place of the Revit selection collected by the
        /// chained constructor.
        /// </summary>
        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, List<Element> elements) : this(commandData, FormName)
        {
            this._elementsList = elements;
        }

        /// <summary>
        /// Given elements replace the collected selection, and the file table is kept for Load to
        /// bind.
        /// </summary>
        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, List<Element> elements, DataTable dtFiles) : this(commandData, FormName)
        {
            this._elementsList = elements;
            this.DataTableFiles = dtFiles;
        }

        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, List<Element> elements, bool InsertOnlyYellowFieldsToConfigure) : this(commandData, FormName, elements)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }

        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, List<Element> elements, String initialDirectory, String initialFile) : this(commandData, FormName, elements)
        {
            this._initialDirectory = initialDirectory;
            this._initialFile = initialFile;
            dataReader.InitialDirectoryPath = initialDirectory;
            dataReader.InitialFilePath = initialFile;
        }

        /// <summary>
        /// Sets the form's flags; the chained constructors have already passed the paths to the
        /// reader.
        /// </summary>
        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, String FormName, List<Element> elements, String initialDirectory, String initialFile, bool disableButtons, bool InsertOnlyYellowFieldsToConfigure) : this(commandData, FormName, elements, initialDirectory, initialFile)
      {
        this.DisableButtons = disableButtons;
        this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
      }

        #endregion CONSTRUCTORS

        #region EVENTS

        /// <summary>
        /// Runs after the reader's grid gets a new source. A source with no columns, as when the
        /// grid is cleared, is ignored; otherwise the reader's current parameter info is taken
        /// before SetColors uses it.
        /// </summary>
        private void bidBrowser_DataSourceChanged(object sender, EventArgs e)
        {
            if (dataReader.bidBrowser.dataGridView.Columns.Count > 0)
            {
                _dataReaderParameterInfo = dataReader.DataReaderParameterInfo;
                SetColors();
            }
        }

        /// <summary>
        /// Rebuilds per-file state after a file is opened or parameters are created: takes the
        /// category from the file name, marks ID columns pink and read-only, defines a shared
        /// parameter for each typed column not already on the first target element, checks those
        /// definitions against the shared parameter file and grays the headers of the ones still to
        /// be created.
        /// </summary>
        private void SetColors()
        {
            if (IsClosing)
            {
                return;
            }
            buttonCreateProjectParameters.Enabled = true;
            buttonCreateProjectParameters.Enabled = true;
            // getting name of the current file
            if (dataReader != null && dataReader._openFiles != null && dataReader._openFiles.Count > 0)
            {
                // Only the first open file names the category, even when several files are open.
                _fileName = dataReader._openFiles[0];
            }
            SetFormNameWithOpendFileName();
            if (_fileName != null)
            {
                // The category token is the segment before the last dot: "dir\name.Token.ext"
                // splits into {"dir\name", "Token", "ext"} and p[1] is "Token". Dots in directory
                // names add segments, which is why the token is counted from the end.
                String[] p = _fileName.Split('.');
                if (p.Length > 0)
                {
                    // getting category id
                    Object catId = UnitTypeEnumerator.GetCategoryId(p[p.Length - 2]);
                    // A null id means the token names no known category; the create button is then
                    // disabled and no columns are marked.
                    if (catId != null)
                    {
                        // The lookup result is unboxed to Int32 before the enum cast, so it must
                        // hold a boxed Int32 exactly.
                        _builtInCategory = (BuiltInCategory)(Int32)catId;
                        Categories categories = _document.Settings.Categories;
                        // A category absent from this document's settings also disables the create
                        // button and skips all marking.
                        Category c = categories[_builtInCategory];
                        if (c != null)
                        {
                            // making ID columns pink, open file from Revit is started
                            foreach (DataGridViewColumn column in dataReader.bidBrowser.DataGridView.Columns)
                            {
                                // Every header is reset first, so gray marks left by a previously
                                // opened file do not carry over.
                                column.HeaderCell.Style.BackColor = Control.DefaultBackColor;
                                // Columns whose names contain the ID marker, other than group
                                // fields, are shown pink and locked so their values cannot be
                                // edited.
                                if (column.Name.Contains(DataReaderGlobalParameters.header_ID) &&
                                    !dataReader.bidBrowser.GroupFields.Contains(column.Name))
                                {
                                    dataReader.bidBrowser.DataGridView.Columns[column.Name].DefaultCellStyle.BackColor = Color.LightPink;
                                    dataReader.bidBrowser.DataGridView.Columns[column.Name].ReadOnly = true;
                                }
                            }

                            // Without parameter info there is nothing to define, so processing
                            // stops after the ID columns.
                            if (_dataReaderParameterInfo != null && _dataReaderParameterInfo.Count > 0)
                            {
                                // get data grid columns
                                List<String> columns = new List<string>();
                                foreach (DataColumn dc in dataReader.bidBrowser.DataTable.Columns)
                                {
                                    columns.Add(dc.ColumnName);
                                }
                                // get desired HVAC parameters into a list!
                                List<String> desireHVACParameterToNotCreateList = new List<string>();
                                // Only the first element is inspected: its instance parameters
                                // and, for a family instance, its type's parameters. Matching
                                // column names are kept out of the new definitions; a read error
                                // is ignored and keeps the names found so far.
                                if (_elementsList != null && _elementsList.Count > 0)
                                {
                                    try
                                    {
                                        if (_elementsList[0] != null && _elementsList[0].Parameters != null && _elementsList[0].Parameters.Size > 0)
                                        {
                                            ParameterSet pSet = _elementsList[0].Parameters;
                                            foreach (Parameter par in pSet)
                                            {
                                                if (par != null && columns.Contains(par.Definition.Name))
                                                {
                                                    desireHVACParameterToNotCreateList.Add(par.Definition.Name);
                                                }
                                            }
                                            if (_elementsList[0] is FamilyInstance && ((FamilyInstance)_elementsList[0]).Symbol != null)
                                            {
                                                ParameterSet pSet2 = ((FamilyInstance)_elementsList[0]).Symbol.Parameters;
                                                foreach (Parameter par in pSet2)
                                                {
                                                    if (par != null && columns.Contains(par.Definition.Name))
                                                    {
                                                        desireHVACParameterToNotCreateList.Add(par.Definition.Name);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                                foreach (DataColumn dc in dataReader.bidBrowser.DataTable.Columns)
                                {
                                    columns.Add(dc.ColumnName);
                                }
                                // define parameterDefinitions
                                paramDefs = new Dictionary<String, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition>();
                                Autodesk.Revit.DB.CategorySet cats = new Autodesk.Revit.DB.CategorySet();
                                cats.Insert(categories[_builtInCategory]);
                                // Definitions are stored by index, so a name met twice replaces
                                // its earlier definition instead of throwing.
                                foreach (String name in columns)
                                {
                                    // A column gets a definition when there are no target elements
                                    // or its name is not among the first element's parameters.
                                    if (_elementsList == null ||
                                        desireHVACParameterToNotCreateList == null ||
                                        desireHVACParameterToNotCreateList.Count <= 0 ||
                                        !desireHVACParameterToNotCreateList.Contains(name))
                                    {
                                        // Only columns with a known parameter type are defined;
                                        // the reader's parameter group is used when it has one,
                                        // otherwise the invalid group is passed.
                                        if (_dataReaderParameterInfo.ContainsKey(name) &&
                                            _dataReaderParameterInfo[name].parameterType != null)
                                        {
                                            try
                                            {
                                                if (dataReader.PG_ParameterGroup != null)
                                                {
                                                    paramDefs[name] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition(name,
                                                        (ParameterType)_dataReaderParameterInfo[name].parameterType, cats, (BuiltInParameterGroup)dataReader.PG_ParameterGroup, true, false);
                                                }
                                                else
                                                {
                                                    paramDefs[name] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition(name,
                                                        (ParameterType)_dataReaderParameterInfo[name].parameterType, cats, BuiltInParameterGroup.INVALID, true, false);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A definition that fails to build is reported, and
                                                // the loop continues with the next column.
                                                MessageBox.Show(ex.Message, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            }
                                        }
                                    }

                                }
                                // create Shared Parameters (if there are any)

                                if (String.IsNullOrEmpty(SharedParametersGroupName))
                                {
                                    // The check fills SharedParameters' error message and its
                                    // created and not-created lists, which the lines below read
                                    // straight away; a group name set on the form replaces the
                                    // default group.
                                    SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, "General Parameters", paramDefs, false, true);
                                }
                                else
                                {
                                    SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, SharedParametersGroupName, paramDefs, false, true);
                                }
                                // A shared-parameter error ends the form: the message is shown,
                                // IsClosing makes later SetColors calls return, and the form
                                // closes.
                                if (!String.IsNullOrEmpty(SharedParameters.ErrorMessage))
                                {
                                    PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.ShowText(SharedParameters.ErrorMessage);
                                    this.IsClosing = true;
                                    Close();
                                    return;
                                }
                                List<String> createdParameters = SharedParameters.ExistingParametersList;
                                List<String> notCreatedParameters = SharedParameters.NotCreatedParameters;
                                // determine forCreation
                                forCreationParamDefs = new Dictionary<String, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition>();
                                // Each not-created name that is a grid column and not a group
                                // field gets a dark gray header and is queued for creation, using
                                // its definition from paramDefs.
                                foreach (String s in notCreatedParameters)
                                {
                                    if (dataReader.bidBrowser.dataGridView.Columns.Contains(s) && !dataReader.bidBrowser.GroupFields.Contains(s))
                                    {
                                        dataReader.bidBrowser.dataGridView.Columns[s].HeaderCell.Style.BackColor = Color.DarkGray;
                                        forCreationParamDefs.Add(s, paramDefs[s]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageCategoryFromFileNotFound"), _builtInCategory.ToString()), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            buttonCreateProjectParameters.Enabled = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(Ac.Mui.Localization.GetString("messageBuiltInCategoryWasNotFound"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        buttonCreateProjectParameters.Enabled = false;
                    }
                }
                else
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messageFileNameFormating"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// The title is the form name plus the text after the last backslash of the open file, e.g.
        /// "C:\data\a.xlsx" gives "Title - a.xlsx". With several open files a localized note
        /// replaces the file name, and with no file only the form name is shown.
        /// </summary>
        private void SetFormNameWithOpendFileName()
        {
            this.Text = this._formName;
            if (!String.IsNullOrEmpty(_fileName))
            {
                if (dataReader._openFiles.Count > 1)
                {
                    this.Text = this.Text + " - " + Ac.Mui.Localization.GetString("messageOpenedVariousFiles");
                }
                else
                {
                    String[] parts = _fileName.Split('\\');
                    this.Text = this.Text + " - " + parts[parts.Length - 1];
                }
            }
            else
            {
                this.Text = this._formName;
            }
        }

        /// <summary>
        /// In the hide-button workflow, writes the selected data row before closing; when the grid
        /// has exactly one row, a selected cell is enough. With no row found nothing is written,
        /// and exceptions are swallowed. The dialog result is set to OK in every case, which closes
        /// a modal form.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (HideCreateUpdateButton)
            {
                if (dataReader.bidBrowser.dataGridView.Rows.Count > 0)
                {
                    try
                    {
                        this.selectedRow = null;
                        if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
                        {
                            this.selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
                        }
                        else
                        {
                            if (dataReader.bidBrowser.dataGridView.Rows.Count == 1)
                            {
                                if (dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
                                {
                                    this.selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
                                }
                            }
                        }
                        if (this.selectedRow != null)
                        {
                            this.CreateSelectedParametersFromGrid();
                        }
                    }
                    catch
                    {

                    }
                }
            }
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Acts only in the visible-button workflow; row choice and checks happen inside
        /// CreateSelectedParametersFromGrid.
        /// </summary>
        private void buttonCreateProjectParameters_Click(object sender, EventArgs e)
        {
            if (!HideCreateUpdateButton)
            {
                CreateSelectedParametersFromGrid();
            }
        }

        /// <summary>
        /// Writes selectedRow into Revit. It marks the current file step as done, checks the target
        /// elements' category, chooses the row when needed, and records the row's values on the
        /// file entry. It then creates the queued shared parameters and sets each visible column's
        /// value on project information or on every non-linked target element, saving tooltip data
        /// at the end.
        /// </summary>
        private void CreateSelectedParametersFromGrid()
        {
            if (dataGridViewFileList != null && dataGridViewFileList.DataSource != null && dataGridViewFileList.Rows.Count > 0
                && dataGridViewFileList.SelectedRows.Count > 0)
            {
                // The green-yellow tint on the WizzardStep cell marks this file as processed;
                // ColorCreatedParameters uses the same ARGB value for a matching data row.
                this.dataGridViewFileList.SelectedRows[0].Cells["WizzardStep"].Style.BackColor = Color.FromArgb(255, 220, 231, 163);
            }

            //checking if all elements belongs to the same category
            List<LinkedDocumentInformation> linkedDocs = DocumentManager.GetLinkedDocumentsInformation(this._document);
            // Project information gets no category check. For any other category, the first
            // element whose category id differs from the file's category stops the whole write
            // with a message.
            if (_elementsList != null && _elementsList.Count > 0 && _builtInCategory != BuiltInCategory.OST_ProjectInformation)
            {
                foreach (Element element in _elementsList)
                {
                    if (element != null && element.Category != null && element.Category.Id.IntegerValue != (Int32)this._builtInCategory)
                    {
                        MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageWrogFileCategory"), element.Category.Name), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
            }
            // In the visible-button workflow the row is chosen here; in the other workflow the OK
            // or Next handler has set selectedRow before calling.
            if (!HideCreateUpdateButton)
            {
                selectedRow = null;
                // A row counts as chosen when exactly one full row is selected, or when the grid
                // has one row and any of its cells is selected; e.g. two rows with only a cell
                // selected give no row and a message.
                if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
                {
                    selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
                }
                else
                {
                    if (dataReader.bidBrowser.dataGridView.Rows.Count == 1)
                    {
                        if (dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
                        {
                            selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
                        }
                    }
                }

                if (selectedRow == null)
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneRow"),
                                    Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }

            // on command, create project parameters
            SetCreatedParametersCellValue();
            bool result = true;
            // Queued parameters are created first, then SetColors runs again so definitions and
            // gray headers are rebuilt against the parameters that now exist, and only after that
            // are values written.
            try
            {
                // creating not created shared parameters
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {
                    // Missing parameters go into the project shared parameter file, under the
                    // project group unless the form has its own group name.
                    if (String.IsNullOrEmpty(this.SharedParametersGroupName))
                    {
                        DataReaderSharedParametersManager.CreateSharedParametersFromColumns
                        (this._document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile,
                                                                RoomSpaceGlobalParameters.ProjectSharedParametersGroupName,  forCreationParamDefs, false);
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(this.SharedParametersGroupName))
                        {
                            DataReaderSharedParametersManager.CreateSharedParametersFromColumns
                                      (this._document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile,
                            this.SharedParametersGroupName, forCreationParamDefs, false);
                        }
                    }
                }
                // and then update infromation
                SetColors();
                // insert values
                ParameterDataManager parameterDataManager = ParameterDataManager.Init(_commandData);
                    // Guid, group-field and hidden columns are never written; every other column's
                    // tooltip is updated even when no element receives a value.
                    foreach (DataGridViewColumn column in dataReader.bidBrowser.dataGridView.Columns)
                    {
                        if (!column.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) &&
                            ! dataReader.bidBrowser.GroupFields.Contains(column.Name) && column.Visible)
                        {
                            // update parameter tooltips
                            parameterDataManager.UpdateParameterToolTip(column, _builtInCategory);

                            if (_commandData != null)
                            {
                                // For project information the value goes only to the document's
                                // ProjectInformation element, and the element loop is skipped for
                                // that column.
                                if (_builtInCategory == BuiltInCategory.OST_ProjectInformation)
                                {
                                    Parameter param = null;
                                    try
                                    {
                                        param = _commandData.Application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(column.Name);
                                    }
                                    catch
                                    {
                                        param = null;
                                    }
                                    if (param != null)
                                    {
                                        try
                                        {
                                            // A failing set is reported with the column name, and
                                            // processing continues with the next column.
                                            SetParameterFromDataGridView(param, column.Name, selectedRow.Cells[column.Name].Value);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.Message + '\n' + column.Name, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }
                                    continue;
                                }
                                if (_elementsList != null && _elementsList.Count > 0)
                                {
                                    foreach (Element e in _elementsList)
                                    {
                                        if (e != null)
                                        {
                                            bool case1 = false;
                                            // An element whose document title matches a linked
                                            // document's title, ignoring case, is treated as
                                            // linked and gets no value.
                                            if (linkedDocs != null && linkedDocs.Count > 0)
                                            {
                                                for (int i = 0; i < linkedDocs.Count; i++)
                                                {
                                                    if (linkedDocs[i].documentTitle.ToLower().Equals(e.Document.Title.ToLower()))
                                                    {
                                                        //document is linked
                                                        case1 = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (!case1)
                                            {
                                                // An element without a parameter of that name is
                                                // skipped silently; every element gets the same row
                                                // value.
                                                Parameter param = e.get_Parameter(column.Name);
                                                if (param != null)
                                                {
                                                    try
                                                    {
                                                        SetParameterFromDataGridView(param, column.Name, selectedRow.Cells[column.Name].Value);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        MessageBox.Show(ex.Message + '\n' + column.Name, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                // Tooltip changes are saved once, after all columns, and only when no exception
                // escaped the loop.
                parameterDataManager.Serialize();
                this.CreateProjectParametersRun = true;
            }
            catch (Exception ex)
            {
                result = false;
                // Any failure outside the per-value catches ends the pass with the full exception
                // text and leaves CreateProjectParametersRun unchanged.
                MessageBox.Show(ex.ToString(), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stores the selected row on the current file entry as a map from lowercased column name
        /// to lowercased cell text, e.g. column "Area" with value "12.5" becomes "area" → "12.5",
        /// and then recolors. A null cell, two names differing only by case, or no selected file
        /// row throws, and the catch leaves the entry as it was.
        /// </summary>
        private void SetCreatedParametersCellValue()
        {
            try
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                foreach (DataGridViewColumn column in dataReader.bidBrowser.dataGridView.Columns)
                {
                    if (!column.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) &&
                          column.Visible)
                    {
                        d.Add(column.Name.ToLower(), selectedRow.Cells[column.Name].Value.ToString().ToLower());
                    }
                }
                this.dataGridViewFileList.SelectedRows[0].Cells["createdParameters"].Value = d;
                ColorCreatedParameters();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes value into param only when the parameter is writable and the data column's type
        /// matches its storage: Double to Double, String to String, and Int32 or Boolean to
        /// Integer, with true as 1 and false as 0. Any other pairing, including ElementId storage,
        /// writes nothing and raises no error.
        /// </summary>
        private void SetParameterFromDataGridView(Parameter param, String p, object value)
        {
            // param is not read only
            if (!param.IsReadOnly)
            {
                // set parameters
                if (param.StorageType == StorageType.Double)
                {
                    // Doubles are converted from the file's units to internal units only when the
                    // column has display-unit info.
                    if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(Double)))
                    {
                        // convert to api
                        if (_dataReaderParameterInfo.ContainsKey(p) && _dataReaderParameterInfo.ContainsKey(p) && _dataReaderParameterInfo[p].displayUnitType != null)
                        {
                            // calculation depends on the version of revit
                            try
                            {
                                double v = 0;
                                // The conversion first uses the document's units for the column's
                                // unit type; if that throws, it uses the column's display unit,
                                // and if both throw the unconverted number is written.
                                try
                                {
                                    v = MyUnit.CovertToAPI((double)value, _document, (UnitType)_dataReaderParameterInfo[p].unitType);
                                }
                                catch
                                {
                                    v = MyUnit.CovertToAPI((double)value, (DisplayUnitType)_dataReaderParameterInfo[p].displayUnitType);
                                }
                                value = v;
                            }
                            catch
                            {

                            }
                        }
                        // The cast needs a boxed double, which a Double-typed data column
                        // supplies.
                        param.Set((Double)value);
                    }
                }
                else if (param.StorageType == StorageType.String)
                {
                    if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(String)))
                    {
                        param.Set((String)value);
                    }
                }
                else if (param.StorageType == StorageType.Integer)
                {
                    if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(Int32)))
                    {
                        param.Set((Int32)value);
                    }
                    else if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(Boolean)))
                    {
                        if ((Boolean)value)
                        {
                            param.Set(1);
                        }
                        else
                        {
                            param.Set(0);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Produces the text that SetParameterFromDataGridView would write, using the same unit
        /// conversion, so ColorCreatedParameters can compare it with the value already in the
        /// project. Read-only parameters, ElementId storage and mismatched column types give an
        /// empty string.
        /// </summary>
        private String GetParameterValueConverted(Parameter param, String name, object value)
        {
            // param is not read only
            if (!param.IsReadOnly)
            {
                // set parameters
                if (param.StorageType == StorageType.Double)
                {
                    if (dataReader.bidBrowser.DataTable.Columns[name].DataType.Equals(typeof(Double)))
                    {
                        // convert to api
                        if (_dataReaderParameterInfo.ContainsKey(name) && _dataReaderParameterInfo.ContainsKey(name) && _dataReaderParameterInfo[name].displayUnitType != null)
                        {
                            // calculation depends on the version of revit
                            try
                            {
                                double v = 0;
                                try
                                {
                                    v = MyUnit.CovertToAPI((double)value, _document, (UnitType)_dataReaderParameterInfo[name].unitType);
                                }
                                catch
                                {
                                    v = MyUnit.CovertToAPI((double)value, (DisplayUnitType)_dataReaderParameterInfo[name].displayUnitType);
                                }
                                value = v;
                            }
                            catch
                            {

                            }
                        }
                        return value.ToString();
                    }
                }
                else if (param.StorageType == StorageType.String)
                {
                    if (dataReader.bidBrowser.DataTable.Columns[name].DataType.Equals(typeof(String)))
                    {
                        return value.ToString();
                    }
                }
                else if (param.StorageType == StorageType.Integer)
                {
                    if (dataReader.bidBrowser.DataTable.Columns[name].DataType.Equals(typeof(Int32)))
                    {
                        return value.ToString();
                    }
                    else if (dataReader.bidBrowser.DataTable.Columns[name].DataType.Equals(typeof(Boolean)))
                    {
                        if ((Boolean)value)
                        {
                            // Booleans become "1" or "0" to match the values the Integer parameter
                            // receives when writing.
                            return 1.ToString();
                        }
                        else
                        {
                            return 0.ToString();
                        }
                    }
                }
                else if (param.StorageType == StorageType.ElementId)
                {
                    return "";
                }
            }
            return "";
        }


        /// <summary>
        /// Only sets the result, which closes a modal form; nothing is written.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Prepares the form when it is shown: enables the file list for its single click, binds
        /// the files and selects the first one, places the window, relabels the create button and
        /// disables reader buttons. With fewer than two files both step buttons are disabled.
        /// </summary>
        private void DataReaderForm_Load(object sender, EventArgs e)
        {
            if (AllowOneClick)
            {
                SelectionEnabled = true;
            }
            if (!SelectionEnabled)
            {
                dataGridViewFileList.Enabled = false;
            }
            if (DataTableFiles != null)
            {
                FillListBoxFiles(this.DataTableFiles);
            }
            if (this.CenterForm)
            {
                MyGUI.SetFormLocationByMouse(this);
            }
            else
            {
              SetPosition();
            }

            // Replaces the text set by the form-name constructors with a different localized key.
            this.buttonCreateProjectParameters.Text = Ac.Mui.Localization.GetString("buttonCreateUpdateProjectParameters_OLD");
            if (DisableButtons)
            {
                DisableButtonsForForm();
            }
            // Zero or one file leaves nowhere to step to.
            if (dataGridViewFileList != null && dataGridViewFileList.Rows.Count < 2)
            {
                this.buttonNext.Enabled = false;
                this.buttonPreviuos.Enabled = false;
            }
        }

        private DataTable _dataTableFiles;
        /// <summary>
        /// Table listing the files to step through; Load binds it only if it was set before the
        /// form is shown.
        /// </summary>
        public DataTable DataTableFiles
        {
            set
            {
                _dataTableFiles = value;
            }
            get
            {
                return _dataTableFiles;
            }
        }

        /// <summary>
        /// Binds the file table to the list after adding an object column that later holds each
        /// file's written values. Only WizzardStep stays visible and no column can be sorted by the
        /// user, which keeps grid row i matching table row i as OpenSelectedItemFromListBox
        /// assumes. The table must have Files, FullPath and WizzardStep columns and no
        /// createdParameters column yet; any failure is swallowed, leaving the list as far as it
        /// got.
        /// </summary>
        private void FillListBoxFiles(DataTable dataTableFiles)
        {
            try
            {
                if (dataGridViewFileList != null && dataTableFiles != null && dataTableFiles.Rows.Count > 0)
                {
                    this.DataTableFiles.Columns.Add("createdParameters", typeof(Object));
                    dataGridViewFileList.DataSource = this.DataTableFiles;
                    // From here on the selection handlers react, so selecting the first row below
                    // opens that file.
                    this._dataWasSet = true;
                    dataGridViewFileList.Columns["Files"].Visible = false;
                    dataGridViewFileList.Columns["FullPath"].Visible = false;
                    dataGridViewFileList.Columns["createdParameters"].Visible = false;

                    dataGridViewFileList.Columns["WizzardStep"].HeaderText = Ac.Mui.Localization.GetString("globalCaptionWizzardStep");

                    dataGridViewFileList.Columns["Files"].ReadOnly = true;
                    dataGridViewFileList.Columns["FullPath"].ReadOnly = true;
                    dataGridViewFileList.Columns["WizzardStep"].ReadOnly = true;
                    dataGridViewFileList.Columns["createdParameters"].ReadOnly = true;
                    dataGridViewFileList.Columns["Files"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    dataGridViewFileList.Columns["FullPath"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    dataGridViewFileList.Columns["WizzardStep"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    dataGridViewFileList.Columns["createdParameters"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    if (dataGridViewFileList != null && dataGridViewFileList.Rows.Count > 0)
                    {
                        dataGridViewFileList.Rows[0].Selected = true;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applied in Load when DisableButtons is true; this form never re-enables these buttons.
        /// </summary>
        private void DisableButtonsForForm()
        {
            this.dataReader.bidBrowser.buttonDrawTable.Enabled = false;
            this.dataReader.bidBrowser.buttonExport2Excel.Enabled = false;
            this.dataReader.bidBrowser.btGeneric.Enabled = false;
        }

        /// <summary>
        /// Remembers position and size in static fields shared by every instance, so the next form
        /// opens where the last one closed.
        /// </summary>
        private void DataReaderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = Location.X;
            locationY = Location.Y;
            height = this.Height;
            width = this.Width;
        }

        static private int locationX = 0;
        static private int locationY = 0;
        /// <summary>
        /// Restores the remembered bounds. X = 0 counts as nothing remembered, so a form last
        /// closed at X 0 opens at (100, 100) with its design size.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new Size(width, height);
            }
            else
            {
                Location = new System.Drawing.Point(100, 100);
            }
        }


        static private int height = 0;
        static private int width = 0;
        /// <summary>
        /// F1 handler; opens the application help whichever control raised the request.
        /// </summary>
        public void OpenHelp(Object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }


        /// <summary>
        /// In the hide-button workflow, requires exactly one chosen row when the data grid has
        /// rows, writes it, and then moves to the next file; an empty data grid moves on without
        /// writing. E.g. with 3 files and index 1 selected, index 2 is selected, opened and
        /// recolored; at index 2 nothing moves.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (HideCreateUpdateButton)
            {
                if (dataReader.bidBrowser.dataGridView.Rows.Count > 0)
                {
                    selectedRow = null;
                    if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
                    {
                        selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
                    }
                    else
                    {
                        if (dataReader.bidBrowser.dataGridView.Rows.Count == 1)
                        {
                            if (dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
                            {
                                selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
                            }
                        }
                    }

                    if (selectedRow == null)
                    {
                        MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneRow"),
                                        Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                    CreateSelectedParametersFromGrid();
                }
            }

            if (dataGridViewFileList != null && dataGridViewFileList.Rows.Count > 1)
            {
                // Stepping locks the file list, so from the first step on, files change only
                // through the step buttons.
                DisableFileDataGridView();
                if (dataGridViewFileList.SelectedRows[0].Index < dataGridViewFileList.Rows.Count - 1)
                {
                    dataGridViewFileList.Rows[dataGridViewFileList.SelectedRows[0].Index + 1].Selected = true;
                    OpenSelectedItemFromListBox();
                    ColorCreatedParameters();
                }
            }
        }

        /// <summary>
        /// Only the first call changes anything; later calls find the list already disabled.
        /// </summary>
        private void DisableFileDataGridView()
        {
            if (SelectionEnabled && dataGridViewFileList.Enabled)
            {
                SelectionEnabled = false;
                this.dataGridViewFileList.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the file of the selected list row in the reader, using the grid row index as the
        /// table row index; any failure, such as no selected row, is ignored.
        /// </summary>
        private void OpenSelectedItemFromListBox()
        {
            try
            {
                dataReader.OpenFileFromString(this.DataTableFiles.Rows[dataGridViewFileList.SelectedRows[0].Index]["FullPath"].ToString());
            }
            catch
            {

            }
        }

        /// <summary>
        /// Moves back one file without writing anything, e.g. from index 2 to 1, and does nothing
        /// at index 0; it also clears selectedRow when the data grid has rows.
        /// </summary>
        private void buttonPreviuos_Click(object sender, EventArgs e)
        {
            if (this.HideCreateUpdateButton && dataReader.bidBrowser.dataGridView.Rows.Count > 0)
            {
                selectedRow = null;
            }
            if (dataGridViewFileList != null && dataGridViewFileList.Rows.Count > 1)
            {
                DisableFileDataGridView();
                if (dataGridViewFileList.SelectedRows[0].Index > 0)
                {
                    dataGridViewFileList.Rows[dataGridViewFileList.SelectedRows[0].Index - 1].Selected = true;
                    OpenSelectedItemFromListBox();
                    ColorCreatedParameters();
                }
            }
        }

        private void dataGridViewFileList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void DataGridView_Sorted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Errors from opening or coloring are swallowed, so a change of selection in the list
        /// never throws.
        /// </summary>
        private void dataGridViewFileList_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                SelectionChanged();
                ColorCreatedParameters();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Tints the first data row that matches the values recorded for the current file or, when
        /// nothing is recorded, the first row whose values all equal the current project
        /// information values. Group fields and the HVAC id column keep their color. Runs only
        /// after binding, with a selected file and data rows; errors are swallowed.
        /// </summary>
        private void ColorCreatedParameters()
        {
            try
            {
                if (this._dataWasSet)
                {
                    if (dataGridViewFileList.SelectedRows.Count > 0)
                    {
                        // A stored value that is not a string dictionary, such as the empty value
                        // of a file not yet written, casts to null and takes the
                        // project-information branch below.
                        if (dataReader != null && dataReader.bidBrowser != null && dataReader.bidBrowser.dataGridView != null && dataReader.bidBrowser.dataGridView.Rows.Count > 0 && dataGridViewFileList.SelectedRows[0].Cells["createdParameters"].Value != null)
                        {
                            Dictionary<string, string> createdParameters = dataGridViewFileList.SelectedRows[0].Cells["createdParameters"].Value as Dictionary<string, string>;
                            if (createdParameters != null)
                            {
                                foreach (DataGridViewRow row in dataReader.bidBrowser.dataGridView.Rows)
                                {
                                    // A row matches when every visible non-Guid column named in
                                    // the map has the same lowercased text; map entries with no
                                    // matching column are ignored. E.g. the map {"area": "12.5"}
                                    // matches a row whose Area cell reads "12.5".
                                    bool valueIsTheSame = true;
                                    foreach (DataGridViewColumn column in dataReader.bidBrowser.dataGridView.Columns)
                                    {
                                        if (!column.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) &&
                                             column.Visible &&
                                            createdParameters.Keys.Contains(column.Name.ToLower()) && !createdParameters[column.Name.ToLower()].Equals(row.Cells[column.Name].Value.ToString().ToLower()))
                                        {
                                            valueIsTheSame = false;
                                            break;
                                        }
                                    }
                                    if (valueIsTheSame)
                                    {
                                        // value is the same
                                        foreach (DataGridViewCell cell in row.Cells)
                                        {
                                            if (!dataReader.bidBrowser.GroupFields.Contains(cell.OwningColumn.Name) &&
                                                !cell.OwningColumn.Name.ToLower().Equals(RoomSpaceGlobalParameters.parameterName_HVACId.ToLower()))
                                                cell.Style.BackColor = Color.FromArgb(255, 220, 231, 163);
                                        }
                                        // Only the first matching row is tinted.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // find out if all parameters are created, but not set in grid data source
                                Dictionary<string, string> createdDict = new Dictionary<string, string>();
                                // cpIndex counts the eligible columns, while createdDict gets an
                                // entry only for the columns found on project information.
                                int cpIndex = 0;
                                foreach (DataGridViewColumn column in dataReader.bidBrowser.dataGridView.Columns)
                                {
                                    if (!column.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) &&
                                        !dataReader.bidBrowser.GroupFields.Contains(column.Name) &&
                                        column.Visible)
                                    {
                                        cpIndex++;
                                        Parameter param = null;
                                        try
                                        {
                                            param = _commandData.Application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(column.Name);
                                        }
                                        catch
                                        {
                                            param = null;
                                        }
                                        if (param != null)
                                        {
                                            // define value
                                            object val = ElementInfoCS.GetParameterValue(param);
                                            createdDict.Add(column.Name, val.ToString());
                                        }
                                    }
                                }
                                // Rows are compared only when every eligible column exists on
                                // project information, e.g. 4 eligible columns with 3 found gives
                                // 4 against 3 and nothing is tinted.
                                if (cpIndex == createdDict.Count)
                                {
                                    foreach (DataGridViewRow row in dataReader.bidBrowser.dataGridView.Rows)
                                    {
                                        bool valueIsTheSame = true;
                                        foreach (DataGridViewColumn column in dataReader.bidBrowser.dataGridView.Columns)
                                        {
                                            if (!column.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) &&
                                                !dataReader.bidBrowser.GroupFields.Contains(column.Name) &&
                                                column.Visible)
                                            {
                                                Parameter param = null;
                                                try
                                                {
                                                    param = _commandData.Application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(column.Name);
                                                }
                                                catch
                                                {
                                                    param = null;
                                                }
                                                if (param != null)
                                                {
                                                    // define value
                                                    String zstr = GetParameterValueConverted(param, column.Name, row.Cells[column.Name].Value);
                                                    // Both texts are trimmed and compared ignoring case;
                                                    // the row side goes through the same conversion as
                                                    // writing, so it is compared as the text that would
                                                    // be stored.
                                                    String zstr2 = createdDict[column.Name];
                                                    zstr = zstr.Trim();
                                                    zstr2 = zstr2.Trim();
                                                    if (zstr.ToLower().Equals(zstr2.ToLower()))
                                                    {
                                                        continue;
                                                    }
                                                    valueIsTheSame = false;
                                                    break;
                                                }
                                                else
                                                {
                                                    valueIsTheSame = false;
                                                    break;
                                                }
                                            }
                                        }
                                        if (valueIsTheSame)
                                        {
                                            // value is the same
                                            foreach (DataGridViewCell cell in row.Cells)
                                            {
                                                if (!dataReader.bidBrowser.GroupFields.Contains(cell.OwningColumn.Name) &&
                                                    !cell.OwningColumn.Name.ToLower().Equals(RoomSpaceGlobalParameters.parameterName_HVACId.ToLower()))
                                                    cell.Style.BackColor = Color.FromArgb(255, 220, 231, 163);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Widens a cell selection to its whole row, updates the step buttons for the new position
        /// and opens that file. E.g. with 3 files, index 0 disables Previous, index 2 disables Next
        /// and index 1 enables both. Does nothing before the table is bound or when no cell is
        /// selected.
        /// </summary>
        private void SelectionChanged()
        {
            if (_dataWasSet && dataGridViewFileList.SelectedCells.Count > 0)
            {
                this.dataGridViewFileList.Rows[dataGridViewFileList.SelectedCells[0].OwningRow.Index].Selected = true;
                if (dataGridViewFileList.SelectedRows[0].Index == 0)
                {
                    this.buttonPreviuos.Enabled = false;
                }
                else
                {
                    this.buttonPreviuos.Enabled = true;
                }
                if (dataGridViewFileList.SelectedRows[0].Index == this.dataGridViewFileList.Rows.Count - 1)
                {
                    this.buttonNext.Enabled = false;
                }
                else
                {
                    this.buttonNext.Enabled = true;
                }
                OpenSelectedItemFromListBox();
            }
        }

        #endregion EVENTS
    }
}
