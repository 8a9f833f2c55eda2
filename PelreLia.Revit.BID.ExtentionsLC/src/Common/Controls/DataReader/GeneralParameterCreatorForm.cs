/*
 * Shows a form around a DataReaderControl whose grid holds rows read from a file, and writes one
 * grid row into Revit parameters, creating missing shared project parameters first. When the
 * grid's data source gets columns, SetColors takes a built-in category from the opened file name,
 * checks the columns against the shared parameter file and the first target element, marks the
 * headers of parameters still to be created and collects them in forCreationParamDefs. The Create
 * button creates those parameters and runs SetColors again. It then copies the selected row's
 * visible cells into matching parameters of every target element, or of the project information,
 * converting doubles to internal units. With AutoRun set, Load runs that step with no message
 * boxes and closes the form; otherwise the window's last position and size are restored from
 * static fields written on closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader.DataReaderForRooms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader
{
    /// <summary>
    /// Implements F1Help so that a help request on the form reaches OpenHelp. Setting DialogResult
    /// closes the form when it is shown modally, which is how a successful parameter run ends the
    /// dialog.
    /// </summary>
    public class GeneralParameterCreatorForm : System.Windows.Forms.Form, F1Help
  
  {
      private IContainer components;
      #region Private fields
      private TableLayoutPanel tableLayoutPanelSuper;
      /// <summary>
      /// Hosts the grid (bidBrowser) whose column names are parameter names and whose rows hold
      /// values. InitializeComponent also places this form's button panel inside the browser's own
      /// layout panel.
      /// </summary>
      public DataReaderControl dataReader;
      private Button buttonOK;
      private Button buttonCancel;
      private TableLayoutPanel tableLayoutPanel2;
      private Button buttonCreateProjectParameters;

      /// <summary>
      /// Gives the Create button access to the active document for the project information path and
      /// for ParameterDataManager.
      /// </summary>
      private ExternalCommandData _commandData;
      private Document _document;
      /// <summary>
      /// Path of the first opened file. It drives both the window title and the category lookup in
      /// SetColors.
      /// </summary>
      private string _fileName;

      /// <summary>
      /// Maps column name to parameter info (parameterType, unitType, displayUnitType). It is
      /// refreshed from dataReader each time the data source changes and has columns.
      /// </summary>
      private Dictionary<string, DataReaderParameterInfo> _dataReaderParameterInfo;
      /// <summary>
      /// Definitions that SetColors builds for columns that have a parameter type and are not
      /// already on the first target element. Keyed by column name and rebuilt on each SetColors
      /// run.
      /// </summary>
      private Dictionary<string, SharedParameters.Definition> paramDefs;
      /// <summary>
      /// The part of paramDefs that CheckSharedParameters reports as not created and that is a
      /// visible grid column outside GroupFields. The Create button creates exactly these.
      /// </summary>
      private Dictionary<string, SharedParameters.Definition> forCreationParamDefs;

      /// <summary>
      /// Set only when the file-name lookup succeeds. Otherwise it keeps its previous value.
      /// </summary>
      private BuiltInCategory _builtInCategory;
      /// <summary>
      /// Row whose cells the Create button writes. It is reset and chosen again on every click.
      /// </summary>
      public DataGridViewRow selectedRow;
      /// <summary>
      /// Target elements. They come from the current Revit selection, or from a list passed to a
      /// longer constructor, which replaces it. The field stays null when nothing is selected.
      /// </summary>
      public List<Element> _elementsList;
      private Room r;
      /// <summary>
      /// True by default. On Load it disposes several browser buttons.
      /// </summary>
      public bool DisableButtons;
      /// <summary>
      /// Read only inside DisableButtonsForForm, so it has effect only when DisableButtons is also
      /// true.
      /// </summary>
      public bool DisableOpenMenuItems;
      #endregion Private fields

      #region IF1Help Members
      /// <summary>
      /// Base window title. SetFormNameWithOpendFileName rebuilds the title from it each time.
      /// </summary>
      private string _formName;
      #endregion IF1Help Members

      #region Private fields

      /// <summary>
      /// Initial directory and file, also forwarded to dataReader by the constructors that take
      /// them.
      /// </summary>
      private string _initialDirectory;
      private string _initialFile;

      /// <summary>
      /// Set true after a Create run completes without an escaping exception, so callers can read
      /// it after the dialog closes.
      /// </summary>
      public bool CreateProjectParametersRun;
      /// <summary>
      /// When true, the Create run builds a ParameterDataManager, updates each written column's
      /// tooltip and serializes it at the end.
      /// </summary>
      public bool CreateParametersToolTips;
      /// <summary>
      /// When true, Load runs the Create step with messages suppressed and closes the form
      /// immediately.
      /// </summary>
      public bool AutoRun;
      #endregion Private fields

      #region Dispose
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        if (disposing && components != null)
        {
          components.Dispose();
        }
        base.Dispose(disposing);
      }
      #endregion Dispose

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
        this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
        this.dataReader = new DataReaderControl();
        this.buttonOK = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();

        this.buttonCreateProjectParameters = new System.Windows.Forms.Button();

        this.tableLayoutPanel2.SuspendLayout();

        this.tableLayoutPanelSuper.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelSuper
        // 
        this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
        this.tableLayoutPanelSuper.AutoSize = true;
        this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanelSuper.ColumnCount = 1;
        this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Percent, 100F));
        this.tableLayoutPanelSuper.Controls.Add(this.dataReader, 0, 0);
        this.tableLayoutPanelSuper.Location = new System.Drawing.Point(3, 3);
        this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
        this.tableLayoutPanelSuper.RowCount = 1;
        this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.Percent, 100F));
        this.tableLayoutPanelSuper.Size = new System.Drawing.Size(847, 427);
        this.tableLayoutPanelSuper.TabIndex = 9;
        // 
        // dataReader
        // 
        this.dataReader.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dataReader.Margin = new System.Windows.Forms.Padding(0);
        this.dataReader.Location = new System.Drawing.Point(0, 0);
        this.dataReader.bidBrowser.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel2, 4, 0);
        this.dataReader.Name = "dataReader";
        this.dataReader.Size = new System.Drawing.Size(845, 433);
        this.dataReader.TabIndex = 0;
        // 
        // buttonOK
        // 
        this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.buttonOK.AutoSize = true;
        this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonOK.Location = new System.Drawing.Point(149, 3);
        this.buttonOK.MinimumSize = new System.Drawing.Size(80, 23);
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.Size = new System.Drawing.Size(80, 23);
        this.buttonOK.TabIndex = 0;
        this.buttonOK.Text = "OK";
        this.buttonOK.UseVisualStyleBackColor = true;
        this.buttonOK.Click += new System.EventHandler(buttonOk_Click);
        // 
        // buttonCancel
        // 
        this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.buttonCancel.AutoSize = true;
        this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonCancel.Location = new System.Drawing.Point(235, 3);
        this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(80, 23);
        this.buttonCancel.TabIndex = 1;
        this.buttonCancel.Text = "Cancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        this.buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
        // 
        // tableLayoutPanel2
        // 
        this.tableLayoutPanel2.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this.tableLayoutPanel2.AutoSize = true;
        this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanel2.ColumnCount = 3;
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 2, 0);
        this.tableLayoutPanel2.Controls.Add(this.buttonOK, 1, 0);
        this.tableLayoutPanel2.Controls.Add(this.buttonCreateProjectParameters, 0, 0);
        this.tableLayoutPanel2.Location = new System.Drawing.Point(524, 397);
        this.tableLayoutPanel2.Name = "tableLayoutPanel2";
        this.tableLayoutPanel2.RowCount = 1;
        this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel2.Size = new System.Drawing.Size(318, 29);
        this.tableLayoutPanel2.TabIndex = 10;

        this.buttonCreateProjectParameters.Anchor = System.Windows.Forms.AnchorStyles.None;
        this.buttonCreateProjectParameters.AutoSize = true;
        this.buttonCreateProjectParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonCreateProjectParameters.Location = new System.Drawing.Point(3, 3);
        this.buttonCreateProjectParameters.MinimumSize = new System.Drawing.Size(80, 23);
        this.buttonCreateProjectParameters.Name = "buttonCreateProjectParameters";
        this.buttonCreateProjectParameters.Size = new System.Drawing.Size(140, 23);
        this.buttonCreateProjectParameters.TabIndex = 2;
        this.buttonCreateProjectParameters.Text = "Create Project Parameters";
        this.buttonCreateProjectParameters.UseVisualStyleBackColor = true;
        this.buttonCreateProjectParameters.Click += new System.EventHandler(buttonCreateProjectParameters_Click);

        // 
        // RoomsDataReaderForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(847, 427);
        this.Controls.Add(this.tableLayoutPanelSuper);
        this.Name = "RoomsDataReaderForm";
        this.ShowIcon = false;
        this.Text = "RoomsDataReaderForm";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(DataReaderForm_FormClosing);
        this.Load += new System.EventHandler(DataReaderForm_Load);
        this.tableLayoutPanel2.ResumeLayout(false);
        this.tableLayoutPanel2.PerformLayout();

        this.tableLayoutPanelSuper.ResumeLayout(false);
        this.tableLayoutPanelSuper.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
      }

      #endregion Windows Form Designer generated code

      /// <summary>
      /// Copied into dataReader by most of the constructors that take it.
      /// </summary>
      public bool InsertOnlyYellowFieldsToConfigure { get; set; }

      /// <summary>
      /// When null or empty, SetColors checks the group "General Parameters" and Create uses
      /// RoomSpaceGlobalParameters.ProjectSharedParametersGroupName. Otherwise this name is used
      /// for both.
      /// </summary>
      public string SharedParametersGroupName { get; set; }

      #region Constructors

      #region Default constructor

      /// <summary>
      /// Sets defaults before the controls exist. The DesignMode guard keeps localization and the
      /// help hook out of the designer.
      /// </summary>
      public GeneralParameterCreatorForm()
      {
        this._fileName = string.Empty;

        this.DisableButtons = true;

        this._initialDirectory = string.Empty;
        this._initialFile = string.Empty;

        // Creates dataReader and the buttons, so it must run before anything below or in chained
        // constructors touches them.
        InitializeComponent();

        if (!this.DesignMode)
        {
          Ac.Mui.Localization.SetControlsText(this);

          this.HelpRequested += new HelpEventHandler(OpenHelp);
        }
      }
      #endregion Default constructor

      #region Constructors with Revit.ExternalCommandData object
      /// <summary>
      /// Chains to the default constructor so the controls exist before dataReader is configured.
      /// </summary>
      public GeneralParameterCreatorForm(ExternalCommandData commandData)
        : this()
      {
        this._commandData = commandData;
        this._document = commandData.Application.ActiveUIDocument.Document;
        dataReader.CommandData = commandData;
        dataReader.MustContainWord = RoomSpaceGlobalParameters.wordOST;

        // Wraps the active document in a UIDocument only to read its current selection.
        UIDocument uiDoc = new UIDocument(commandData.Application.ActiveUIDocument.Document);
        Selection selection = uiDoc.Selection;

        // Null entries are skipped. If the selection is empty, _elementsList stays null, and
        // SetColors and Create then treat the run as having no target elements.
        foreach (Element elem in selection.Elements)
        {
          if (elem != null)
          {
            if (_elementsList == null)
              _elementsList = new List<Element>();

            if (_elementsList != null)
              _elementsList.Add(elem);
          }
        }

        // Localization is applied again here, this time also directly to the browser control.
        Ac.Mui.Localization.SetControlsText(this);
        Ac.Mui.Localization.SetControlText(dataReader.bidBrowser);
      }

      /// <summary>
      /// Every longer constructor chains through this one. Only the default and single-argument
      /// constructors therefore leave the grid's DataSourceChanged event unhooked from SetColors.
      /// </summary>
      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName)
        : this(commandData)
      {
        this.Text = FormName;
        _formName = FormName;
        this.buttonCreateProjectParameters.Text = Ac.Mui.Localization.GetString("buttonCreateUpdateProjectParameters");
        dataReader.bidBrowser.DataGridView.DataSourceChanged += new EventHandler(bidBrowser_DataSourceChanged);
      }

      /// <summary>
      /// Opacity is applied after the whole chain, including the InsertOnlyYellowFieldsToConfigure
      /// constructor, has run.
      /// </summary>
      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, bool InsertOnlyYellowFieldsToConfigure, double opacity)
        : this(commandData, FormName, InsertOnlyYellowFieldsToConfigure)
      {
        this.Opacity = opacity;
      }

      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, bool InsertOnlyYellowFieldsToConfigure)
        : this(commandData, FormName)
      {
        // Kept both on the form and on dataReader so the two stay in step.
        this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
      }

      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, string initialDirectory, string initialFile)
        : this(commandData, FormName)
      {
        // Stored locally and pushed to dataReader, which uses them as its starting location for
        // opening files.
        this._initialDirectory = initialDirectory;
        this._initialFile = initialFile;
        dataReader.InitialDirectoryPath = initialDirectory;
        dataReader.InitialFilePath = initialFile;
      }

      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, string initialDirectory, string initialFile, bool disableButtons)
        : this(commandData, FormName, initialDirectory, initialFile)
      {
        // Overrides the default of true set by the parameterless constructor.
        this.DisableButtons = disableButtons;
      }

      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, string initialDirectory, string initialFile, bool disableButtons, bool InsertOnlyYellowFieldsToConfigure)
        : this(commandData, FormName, initialDirectory, initialFile, disableButtons)
      {
        this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
      }

      #endregion Constructors with Revit.ExternalCommandData object

      #region Constructors with Revit.ExternalCommandData object And Revit.Element List

      /// <summary>
      /// Replaces the list built from the selection. Passing null leaves no target elements even
      /// when something is selected in Revit.
      /// </summary>
      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, List<Element> elements)
        : this(commandData, FormName)
      {
        this._elementsList = elements;
      }

      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, List<Element> elements, bool InsertOnlyYellowFieldsToConfigure)
        : this(commandData, FormName, elements)
      {
        this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
      }

      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, List<Element> elements, string initialDirectory, string initialFile)
        : this(commandData, FormName, elements)
      {
        this._initialDirectory = initialDirectory;
        this._initialFile = initialFile;
        dataReader.InitialDirectoryPath = initialDirectory;
        dataReader.InitialFilePath = initialFile;
      }

      /// <summary>
      /// disableOpenMenuItems defaults to false, so the template and save menu items stay visible
      /// unless a caller asks otherwise.
      /// </summary>
      public GeneralParameterCreatorForm(ExternalCommandData commandData, string FormName, List<Element> elements, string initialDirectory, string initialFile, bool disableButtons, bool InsertOnlyYellowFieldsToConfigure,
        bool disableOpenMenuItems = false)
        : this(commandData, FormName, elements, initialDirectory, initialFile)
      {
        this.DisableButtons = disableButtons;
        this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        this.DisableOpenMenuItems = disableOpenMenuItems;
      }

      #endregion Constructors with Revit.ExternalCommandData object And Revit.Element List
      #endregion Constructors

      /// <summary>
      /// Runs only when the new data source has at least one column, so clearing the grid leaves
      /// the previous colors and definitions in place.
      /// </summary>
      void bidBrowser_DataSourceChanged(object sender, EventArgs e)
      {
        if (dataReader.bidBrowser.dataGridView.Columns.Count > 0)
        {
          _dataReaderParameterInfo = dataReader.DataReaderParameterInfo;
          SetColors();
        }
      }

      /// <summary>
      ///  Takes the category from the opened file name, highlights ID columns
      ///  and marks the column headers of parameters that still have to be created.
      /// </summary>
      private void SetColors()
      {
        buttonCreateProjectParameters.Enabled = true;
        buttonCreateProjectParameters.Enabled = true;

        // With several open files, only the first one decides the category.
        if (dataReader != null && dataReader._openFiles != null && dataReader._openFiles.Count > 0)
        {
          _fileName = dataReader._openFiles[0];
        }

        SetFormNameWithOpendFileName();

        // _fileName starts as an empty string. Splitting that yields one part, which leads to the
        // file-name-format message below.
        if (_fileName != null)
        {
          string[] stringArray = _fileName.Split('.');

          if (stringArray.Length > 1)
          {
            // Looks up the part just before the last dot, that is, before the extension. For a
            // name ending in "A.B.xlsx" the lookup gets "B". A null result means no category
            // matched.
            object category = UnitTypeEnumerator.GetCategoryId(stringArray[stringArray.Length - 2]);

            if (category != null)
            {
              _builtInCategory = (BuiltInCategory)category;

              Autodesk.Revit.DB.Categories categories = _document.Settings.Categories;
              // The indexer yields null when the category does not exist in this document. The
              // else branch then reports it and disables the Create button.
              Autodesk.Revit.DB.Category category1 = categories[_builtInCategory];

              if (category1 != null)
              {
                // iepriekšējās dataGridView kolonnu iezīmēšanas atcelšana
                foreach (DataGridViewColumn col in this.dataReader.bidBrowser.DataGridView.Columns)
                {
                  // Headers are reset so that dark-gray marks from a previous file do not carry
                  // over. ID columns outside GroupFields are shown pink and made read-only.
                  col.HeaderCell.Style.BackColor = Control.DefaultBackColor;
                  if (col.Name.Contains(DataReaderGlobalParameters.header_ID))
                  {
                    if (!dataReader.bidBrowser.GroupFields.Contains(col.Name))
                    {
                      this.dataReader.bidBrowser.DataGridView.Columns[col.Name].DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                      this.dataReader.bidBrowser.DataGridView.Columns[col.Name].ReadOnly = true;
                    }
                  }
                }

                // Without parameter info no definitions are built, and forCreationParamDefs keeps
                // whatever the previous run left in it.
                if (_dataReaderParameterInfo != null && _dataReaderParameterInfo.Count > 0)
                {
                  List<string> dataTableColumnsList = new List<string>();
                  foreach (DataColumn col in this.dataReader.bidBrowser.DataTable.Columns)
                  {
                    dataTableColumnsList.Add(col.ColumnName);
                  }
                  List<string> alreadyExistingProjectParameters = new List<string>();

                  // Only the first element is inspected. Names it already has, either as instance
                  // parameters or on its family type, are excluded from creation for the whole
                  // list.
                  if (_elementsList != null && _elementsList.Count > 0)
                  {
                    // Errors while reading parameters are swallowed. Names found before the error
                    // still count as existing.
                    try
                    {
                      if (_elementsList[0] != null && _elementsList[0].Parameters != null && _elementsList[0].Parameters.Size > 0)
                      {
                        ParameterSet pset = _elementsList[0].Parameters;
                        foreach (Parameter item in pset)
                        {
                          if (item != null)
                          {
                            if (dataTableColumnsList.Contains(item.Definition.Name))
                            {
                              alreadyExistingProjectParameters.Add(item.Definition.Name);
                            }
                          }
                        }

                        if (_elementsList[0] is FamilyInstance && (_elementsList[0] as FamilyInstance).Symbol != null)
                        {
                          pset = (_elementsList[0] as FamilyInstance).Symbol.Parameters;
                          foreach (Parameter item in pset)
                          {
                            if (item != null)
                            {
                              if (dataTableColumnsList.Contains(item.Definition.Name))
                              {
                                alreadyExistingProjectParameters.Add(item.Definition.Name);
                              }
                            }
                          }
                        }
                      }
                    }
                    catch { }
                  }

                  foreach (DataColumn col in this.dataReader.bidBrowser.DataTable.Columns)
                  {
                    dataTableColumnsList.Add(col.ColumnName);
                  }

                  paramDefs = new Dictionary<string, SharedParameters.Definition>();
                  // The set holds only the file's category, so every definition built here binds
                  // to that one category.
                  Autodesk.Revit.DB.CategorySet set = new CategorySet();
                  set.Insert(categories[_builtInCategory]);

                  foreach (string parameterName in dataTableColumnsList)
                  {
                    // A column qualifies when there are no target elements or when the first
                    // element does not already have a parameter by that name.
                    if (_elementsList == null ||
                        alreadyExistingProjectParameters == null || alreadyExistingProjectParameters.Count <= 0 ||
                        !alreadyExistingProjectParameters.Contains(parameterName))
                    {
                      // Columns with no info or no parameterType never become creation candidates.
                      if (_dataReaderParameterInfo.ContainsKey(parameterName) && _dataReaderParameterInfo[parameterName].parameterType != null)
                      {
                        try
                        {
                          // When dataReader gives no parameter group, the definition uses
                          // BuiltInParameterGroup.INVALID.
                          if (dataReader.PG_ParameterGroup != null)
                            paramDefs[parameterName] = new SharedParameters.Definition(parameterName, (ParameterType)_dataReaderParameterInfo[parameterName].parameterType, set,
                                                              (BuiltInParameterGroup)dataReader.PG_ParameterGroup, true, false);
                          else
                            paramDefs[parameterName] = new SharedParameters.Definition(parameterName, (ParameterType)_dataReaderParameterInfo[parameterName].parameterType, set,
                                                              BuiltInParameterGroup.INVALID, true, false);
                        }
                        catch (Exception error)
                        {
                          // A definition that fails to build produces a warning, and the loop goes
                          // on with the next column.
                          MessageBox.Show(error.Message, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                      }
                    }
                  }

                  // The results are read from SharedParameters' static lists right after this
                  // call, so those lists must come from this call.
                  if(string.IsNullOrEmpty(SharedParametersGroupName))
                    SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile,
                                                         "General Parameters", paramDefs, false, true);
                  else
                    SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, 
                                                         SharedParametersGroupName, paramDefs, false, true);

                  List<string> existingParamDefs = SharedParameters.ExistingParametersList;
                  List<string> notCreatedParamDefs = SharedParameters.NotCreatedParameters;
                  forCreationParamDefs = new Dictionary<string, SharedParameters.Definition>();
                  // Only names that are still grid columns and not group fields are marked and
                  // queued, with the same definition built for them above.
                  foreach (string parameterName in notCreatedParamDefs)
                  {
                    if (this.dataReader.bidBrowser.dataGridView.Columns.Contains(parameterName))
                    {
                      if (!dataReader.bidBrowser.GroupFields.Contains(parameterName))
                      {
                        this.dataReader.bidBrowser.dataGridView.Columns[parameterName].HeaderCell.Style.BackColor = System.Drawing.Color.DarkGray;
                        forCreationParamDefs.Add(parameterName, paramDefs[parameterName]);
                      }
                    }
                  }
                }
              }
              else
              {
                // The Create button is disabled until a data source with a usable category sets it
                // enabled again.
                MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageCategoryFromFileNotFound"), _builtInCategory.ToString()), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                buttonCreateProjectParameters.Enabled = false;
              }
            }
            else
            {
              MessageBox.Show(Ac.Mui.Localization.GetString("messageBuiltInCategoryWasNotFound"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
              buttonCreateProjectParameters.Enabled = false;
            }
          }
          else
            MessageBox.Show(Ac.Mui.Localization.GetString("messageFileNameFormating"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
      }

      /// <summary>
      /// For example, title "Rooms" and file "C:\x\a.b.xlsx" give "Rooms - a.b.xlsx". With several
      /// open files, a localized text is appended instead of a file name.
      /// </summary>
      private void SetFormNameWithOpendFileName()
      {
        this.Text = _formName;

        if (!string.IsNullOrEmpty(_fileName))
        {
          if (dataReader._openFiles.Count > 1)
            this.Text += " - " + Ac.Mui.Localization.GetString("messageOpenedVariousFiles");
          else
          {
            // Splits on the backslash and keeps the last segment, which is the file name without
            // its directory.
            string[] items = _fileName.Split(new char[] { Convert.ToChar(@"\") });
            this.Text += " - " + items[items.Length - 1];
          }
        }
        else
          this.Text = _formName;
      }

      #region Event Handling

      /// <summary>
      /// OK Button click event handling
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void buttonOk_Click(object sender, EventArgs e)
      {
        // Closes a modal form with OK without writing any parameters.
        DialogResult = DialogResult.OK;
      }

      /// <summary>
      /// Project parametru izveides poga
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void buttonCreateProjectParameters_Click(object sender, EventArgs e)
      {
        // In AutoRun no message boxes are shown, so nothing waits for the user. Failures then only
        // show in CreateProjectParametersRun and DialogResult.
        bool showMessages = !this.AutoRun;

        // Gathered once and used below to skip elements whose document is a linked one.
        List<LinkedDocumentInformation> linkedDocumentsInformation = DocumentManager.GetLinkedDocumentsInformation(_document);

        // Every target element must belong to the file's category. The first mismatch aborts the
        // whole run before anything is created. Project information runs skip this check because
        // they write to the document's ProjectInformation instead.
        if (_elementsList != null && _elementsList.Count > 0 && _builtInCategory != BuiltInCategory.OST_ProjectInformation)
        {
          foreach (var element in _elementsList)
          {
            if (element != null && element.Category != null && element.Category.Id.IntegerValue != (int)_builtInCategory)
            {
              if (showMessages)
                MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageWrogFileCategory"), element.Category.Name), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
              return;
            }
          }
        }

        // A row is chosen when exactly one row is selected, or when the grid has exactly one row
        // and some cell is selected. For example, with three rows and two of them selected, no row
        // is chosen and the run stops with a message.
        selectedRow = null;
        if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
          selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
        else if (dataReader.bidBrowser.dataGridView.Rows.Count == 1 && dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
          selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
        if (selectedRow == null)
        {
          if (showMessages)
            MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneRow"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
          return;
        }

        // Stays true unless an exception escapes the block below. Only then does the form stay
        // open.
        bool result = true;

        try
        {
          #region Parametru izveide
          // Missing parameters are created in the project shared parameters file. The group name
          // falls back the same way as in SetColors.
          if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
          {
            if (string.IsNullOrEmpty(SharedParametersGroupName))
              DataReaderSharedParametersManager.CreateSharedParametersFromColumns(_document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile,
                                                           RoomSpaceGlobalParameters.ProjectSharedParametersGroupName, forCreationParamDefs, showMessages);
            else
              DataReaderSharedParametersManager.CreateSharedParametersFromColumns(_document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile,
                                                          SharedParametersGroupName, forCreationParamDefs, showMessages);
          }

          // Running SetColors again after creation updates the header marks and
          // forCreationParamDefs to the parameters that now exist.
          SetColors();

          ParameterDataManager parameterDataManager = null;
          if (CreateParametersToolTips)
          {
            parameterDataManager = ParameterDataManager.Init(_commandData);
          }

          #region Paarametra vērtības ierakstīšana

          // The Guid column, group fields and hidden columns are never written.
          foreach (DataGridViewColumn dgvCol in this.dataReader.bidBrowser.dataGridView.Columns)
          {
            if ((!dgvCol.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower())) &&
                !dataReader.bidBrowser.GroupFields.Contains(dgvCol.Name))
            {
              if (dgvCol.Visible)
              {
                // ienesam info par parametra vērtībām balonā(toopTip)
                if (parameterDataManager != null)
                  parameterDataManager.UpdateParameterToolTip(dgvCol, _builtInCategory);

                #region Main
                if (this._commandData != null)
                {
                  // For project information, values go to the document's ProjectInformation. A
                  // lookup that throws is treated as a missing parameter.
                  if (_builtInCategory == BuiltInCategory.OST_ProjectInformation)
                  {
                    Parameter param = null;
                    try
                    {
                      param = _commandData.Application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(dgvCol.Name);
                    }
                    catch
                    {
                      param = null;
                    }

                    if (param != null)
                    {
                      try
                      {
                        // A failing column is reported, and the loop continues with the next
                        // column.
                        SetParameterFromDataGridView(param, dgvCol.Name, selectedRow.Cells[dgvCol.Name].Value);
                      }
                      catch (Exception error)
                      {
                        if (showMessages)
                          MessageBox.Show(error.Message + "\n" + dgvCol.Name, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                      }
                    }
                  }
                  else
                    if (_elementsList != null && _elementsList.Count > 0)
                    {
                      // Every target element receives the same row's values.
                      foreach (var element in _elementsList)
                      {
                        if (element != null)
                        {
                          #region Check if element is from linked document
                          // Titles are compared case-insensitively. An element whose document
                          // title equals any linked document's title is skipped and left
                          // unchanged.
                          bool isFromLinkedDocument = false;
                          if (linkedDocumentsInformation != null && linkedDocumentsInformation.Count > 0)
                          {
                            for (int i = 0; i < linkedDocumentsInformation.Count; i++)
                            {
                              if (linkedDocumentsInformation[i].documentTitle.ToLower().Equals(element.Document.Title.ToLower()))
                              {
                                isFromLinkedDocument = true;
                                break;
                              }
                            }
                          }

                          #endregion Check if element is from linked document

                          if (!isFromLinkedDocument)
                          {
                            Parameter param = element.get_Parameter(dgvCol.Name);

                            if (param != null)
                            {
                              try
                              {
                                SetParameterFromDataGridView(param, dgvCol.Name, selectedRow.Cells[dgvCol.Name].Value);
                              }
                              catch (Exception error)
                              {
                                if (showMessages)
                                  MessageBox.Show(error.Message + "\n" + dgvCol.Name, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                              }
                            }
                          }
                        }
                      }
                    }
                }
                #endregion Main
              }
            }
          }
          #endregion Paarametra vērtības ierakstīšana
          // Tooltip data is saved once, after all columns have been processed.
          if (parameterDataManager != null)
            parameterDataManager.Serialize();
          this.CreateProjectParametersRun = true;
          #endregion Parametru izveide
        }
        catch (Exception error)
        {
          // An exception here stops the remaining columns. Values already set stay set, and
          // DialogResult is not changed.
          result = false;
          if (showMessages)
            MessageBox.Show(error.ToString(), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // Setting OK closes a modally shown form. In AutoRun, Load closes it anyway.
        if (result)
          DialogResult = DialogResult.OK;
      }

      /// <summary>
      /// Writes value only when the parameter is writable and its storage type matches the column's
      /// DataType. Any other combination silently writes nothing. p is the column name.
      /// </summary>
      void SetParameterFromDataGridView(Parameter param, string p, object value)
      {
        if (!param.IsReadOnly && param.StorageType == StorageType.Double)
        {
          // If unit info exists, conversion is tried first with the unit type and the document's
          // units, then with the display unit type. If both throw, the raw value is written. An
          // empty cell (DBNull) fails the cast, and the caller reports that exception.
          if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(double)))
          {
            if (_dataReaderParameterInfo.ContainsKey(p) && _dataReaderParameterInfo.ContainsKey(p) && _dataReaderParameterInfo[p].displayUnitType != null)
            {
              try
              {
                double ddd = 0;
                try
                {
                  ddd = MyUnit.CovertToAPI((double)value, _document, (UnitType)_dataReaderParameterInfo[p].unitType);
                }
                catch
                {
                  ddd = MyUnit.CovertToAPI((double)value, (DisplayUnitType)_dataReaderParameterInfo[p].displayUnitType);
                }
                value = ddd;
              }
              catch { }
            }

            param.Set((double)value);
          }
        }
        else
          if (!param.IsReadOnly && param.StorageType == StorageType.String)
          {
            if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(string)))
            {
              param.Set((string)value);
            }
          }
          else
            if (!param.IsReadOnly && param.StorageType == StorageType.Integer)
            {
              // Integer parameters accept int columns directly. Bool columns map to 1 for true and
              // 0 for false.
              if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(int)))
              {
                param.Set((int)value);
              }
              else if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(bool)))
              {
                if ((bool)value)
                  param.Set(1);
                else
                  param.Set(0);
              }
            }
      }

      /// <summary>
      /// Closes a modal form with Cancel, leaving CreateProjectParametersRun as it is.
      /// </summary>
      void buttonCancel_Click(object sender, EventArgs e)
      {
        DialogResult = DialogResult.Cancel;
      }
      #endregion Event Handling

      private void DataReaderForm_Load(object sender, EventArgs e)
      {
        // AutoRun runs the Create step with null arguments, which the handler does not use, and
        // closes without showing the window's controls.
        if(this.AutoRun)
        {
          this.buttonCreateProjectParameters_Click(null, null);
          this.Close();
        }
        else
        {
          // In normal use the OK button is hidden, so the Create button is the way to end with OK.
          SetPosition();
          buttonOK.Visible = false;
          if (this.DisableButtons)
            DisableButtonsForForm();
        }
      }

      /// <summary>
      /// Disposing a control removes it from its parent, so these browser buttons disappear from
      /// the form for good.
      /// </summary>
      private void DisableButtonsForForm()
      {
        if (dataReader.bidBrowser.buttonDrawTable != null)
          dataReader.bidBrowser.buttonDrawTable.Dispose();
        if (dataReader.bidBrowser.buttonExport2Excel != null)
          dataReader.bidBrowser.buttonExport2Excel.Dispose();
        if (dataReader.bidBrowser.btGeneric != null)
          dataReader.bidBrowser.btGeneric.Dispose();
        if (dataReader.bidBrowser.ConfigureGroupingButton != null)
          dataReader.bidBrowser.ConfigureGroupingButton.Dispose();

        if (this.DisableOpenMenuItems)
        {
          dataReader.menuItemOpenTemplateDirectory.Visible = false;
          dataReader.menuItemSave.Visible = false;
          dataReader.menuItemSaveView.Visible = false;
          dataReader.menuItemAdd.Visible = false;
        }
      }

      /// <summary>
      /// The window's position and size are stored in static fields, so the next instance in the
      /// same process reopens at the same place.
      /// </summary>
      private void DataReaderForm_FormClosing(object sender, FormClosingEventArgs e)
      {
        locationX = this.Location.X;
        locationY = this.Location.Y;
        height = this.Height;
        width = this.Width;
      }

      #region Form Position
      /// <summary>
      /// Shared by all instances. They stay zero until some instance closes.
      /// </summary>
      static int locationX;
      static int locationY;
      static int height;
      static int width;

      void SetPosition()
      {
        // X equal to zero counts as "never closed". A window closed at X = 0 therefore reopens at
        // 100,100 with its designer size.
        if (locationX != 0)
        {
          this.Location = new System.Drawing.Point(locationX, locationY);
          this.Size = new System.Drawing.Size(width, height);
        }
        else
          this.Location = new System.Drawing.Point(100, 100);
      }
      #endregion Form Position

      #region F1Help Members

      /// <summary>
      /// Wired to HelpRequested in the default constructor. Every help request shows the
      /// component's help, whatever control was focused.
      /// </summary>
      public void OpenHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
      {
        ConfigAppDomain.ShowHelp();
      }
      #endregion F1Help Members

  }
}
