/*
 * A WinForms user control that lists Revit elements in an embedded BidBrowserModify2 grid, under a
 * header strip with a grouping label and a row-count readout. Each Init overload clears the
 * parameter dictionaries and the hidden-column set. It then turns the element list into a
 * DataTable with a table builder and passes that table, with the current selectedParameters and
 * controler, to bidBrowser.Init. A null table makes Init return false. Init reads
 * selectedParameters and controler but never sets them, so callers must assign them first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Enums;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public partial class  ElementBrowserModify2 : UserControl
    {
        #region events

        /// <summary>
        /// Subscribers are kept in the private _afterSelectParameters delegate, so the event has to
        /// be raised through that field.
        /// </summary>
        public event EventHandler AfterSelectParameters { add { _afterSelectParameters += value; } remove { _afterSelectParameters -= value; } }
        /// <summary>
        /// Same forwarding pattern as AfterSelectParameters, using the _cellFormatting delegate.
        /// </summary>
        public event DataGridViewCellFormattingEventHandler CellFormatting { add { _cellFormatting += value; } remove { _cellFormatting -= value; } }
        public event EventHandler SelectedCategoriesChanged;
        #endregion
        #region foelds

        private System.ComponentModel.IContainer components;

        public BidBrowserModify2 bidBrowser;

        public System.Windows.Forms.Panel pnDynamicSection123;

        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        public System.Windows.Forms.Label labelNumberOfRows;

        public System.Windows.Forms.Label labelNumberOfRowsValue;

        public System.Windows.Forms.TableLayoutPanel tlpTop;

        public System.Windows.Forms.Label labelElementGrouping;

        public System.Windows.Forms.Panel pnDynamicSection;

        public Modify2State _formState;

        /// <summary>
        /// Set to an empty set at construction and never cleared by Init, so category names from
        /// repeated Init calls build up in it.
        /// </summary>
        public HashSet<string> CategoryNames = new HashSet<string>();

        public Dictionary<string, Category> selectedCategories = new Dictionary<string, Category>();

        private List<ElementInfoCS> allElements;

        public string CategoryName = string.Empty;

        public HashSet<ElementInfoCS> selectedElements;

        public Dictionary<string, ParameterInfo> allParameters;

        public Dictionary<string, ParameterInfo> groupingParameters;

        public HashSet<String> hiddenColumns;
        public List<String> hiddenColumns4BimTree;

        public HashSet<string> HiddenParameters;

        public Dictionary<string, ParameterInfo> commonParameters;

        public DataTable _dataTable;

        public List<string> selectedParameters;

        public BidBrowserElementManagerModify2 _bem;

        public string selectedParametersFilePreffix = "sp_";

        public string groupingFilePreffix = "grouping_";
        public List<Category> assCategories;
        public List<string> _addedSelectedParametersByCommans;

        /// <summary>
        /// Static, so every instance of the control shares this one flag.
        /// </summary>
        public static bool dynamicCheckboxCheckedSessionVar=false;

        public string BidLibraryLocation;

        public bool MultiSelect;

        public MultiConfigurationController2 FormMultiConfigurationController;

        public Modify2LoadOptions LoadOptions;

        ToolStripMenuItem menuItemShowGeneralParameterCreationForm;

        /// <summary>
        /// Created empty so it can be used before any Init call.
        /// </summary>
        List<Zone> _zones = new List<Zone>();

        public bool _isMultipleCategories;

        public ExternalCommandData commandData;

        public ElementInfoControler controler;

        public bool AddBidGoupingParameters = true;

        public List<Autodesk.Revit.DB.Document> _allDocuments;

        public List<ElementInfoCS> _allElements;

        protected List<Category> _selectedCategories;

        private List<ParameterInfo> _selectedParametersInfoList;

        public string _specifiedParametersFileName;

        protected bool ConfigureGroupingOK;

        private ToolStripMenuItem miCreateBluePrint;

        private int minRowIndex;

        private int minColumnIndex;

        private List<DataGridViewCell> cells;

        protected HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;

        protected ToolStripMenuItem miCopy;

        protected ToolStripMenuItem miPaste;

        protected ToolStripMenuItem miDefineConnections;

        public ToolStripMenuItem miCalculateValue;

        public ToolStripMenuItem menuItemCopyValue;

        #endregion

        /// <summary>
        /// Read-only, but it hands back the list itself, so callers can change its contents.
        /// </summary>
        public List<Category> SelectedCategories
        {
            get { return _selectedCategories; }
        }

        public List<ParameterInfo> SelectedParametersInfoList
        {
            get { return _selectedParametersInfoList; }
            set { _selectedParametersInfoList = value; }
        }

        private HashSet<ElementInfoCS> selectedElementsForDefineConnection { get; set; }

        public BidBrowserModify2 BidBrowser
        {
            get {return bidBrowser; }}

        #region properties

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a single-column, two-row layout. Row 0 holds a top-docked panel with the grouping
        /// label and tlpTop, which has three columns: pnDynamicSection, "Number of Rows" and its
        /// value, starting at "N/A". Row 1 holds bidBrowser, which fills the rest. SuspendLayout
        /// and ResumeLayout bracket the setup so layout is worked out once, after all controls are
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.bidBrowser = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.BidBrowserModify2();
            this.bidBrowser.SortTreeView = true;
            this.pnDynamicSection123 = new System.Windows.Forms.Panel();
            this.labelElementGrouping = new System.Windows.Forms.Label();
            this.tlpTop = new System.Windows.Forms.TableLayoutPanel();
            this.labelNumberOfRows = new System.Windows.Forms.Label();
            this.labelNumberOfRowsValue = new System.Windows.Forms.Label();
            this.pnDynamicSection = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnDynamicSection123.SuspendLayout();
            this.tlpTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.bidBrowser, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.pnDynamicSection123, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(730, 308);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // bidBrowser
            // 
            this.bidBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bidBrowser.AutoSize = true;
            this.bidBrowser.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.bidBrowser.DataTable = null;
            this.bidBrowser.Location = new System.Drawing.Point(0, 25);
            this.bidBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.Size = new System.Drawing.Size(730, 283);
            this.bidBrowser.TabIndex = 0;
            this.pnDynamicSection123.Controls.Add(this.labelElementGrouping);
            this.pnDynamicSection123.Controls.Add(this.tlpTop);
            this.pnDynamicSection123.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnDynamicSection123.Location = new System.Drawing.Point(0, 0);
            this.pnDynamicSection123.Margin = new System.Windows.Forms.Padding(0);
            this.pnDynamicSection123.MinimumSize = new System.Drawing.Size(10, 10);
            this.pnDynamicSection123.Name = "pnDynamicSection123";
            this.pnDynamicSection123.Size = new System.Drawing.Size(730, 25);
            this.pnDynamicSection123.TabIndex = 1;
            // 
            // labelElementGrouping
            // 
            this.labelElementGrouping.AutoSize = true;
            this.labelElementGrouping.Dock = DockStyle.Fill;
            this.labelElementGrouping.Location = new System.Drawing.Point(0, 0);
            this.labelElementGrouping.Name = "labelElementGrouping";
            this.labelElementGrouping.Size = new System.Drawing.Size(79, 13);
            this.labelElementGrouping.TabIndex = 8;
            this.labelElementGrouping.Text = "aaaaaaaaaaaa";
            this.labelElementGrouping.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tlpTop
            // 
            this.tlpTop.AutoSize = true;
            this.tlpTop.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpTop.ColumnCount = 3;
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.Controls.Add(this.labelNumberOfRows, 1, 0);
            this.tlpTop.Controls.Add(this.labelNumberOfRowsValue, 2, 0);
            this.tlpTop.Controls.Add(this.pnDynamicSection, 0, 0);
            this.tlpTop.Location = new System.Drawing.Point(183, 0);
            this.tlpTop.Name = "tlpTop";
            this.tlpTop.RowCount = 1;
            this.tlpTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTop.Size = new System.Drawing.Size(135, 13);
            this.tlpTop.TabIndex = 7;
            // 
            // labelNumberOfRows
            // 
            this.labelNumberOfRows.AutoSize = true;
            this.labelNumberOfRows.Location = new System.Drawing.Point(3, 0);
            this.labelNumberOfRows.Name = "labelNumberOfRows";
            this.labelNumberOfRows.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.labelNumberOfRows.Size = new System.Drawing.Size(96, 13);
            this.labelNumberOfRows.TabIndex = 6;
            this.labelNumberOfRows.Text = "Number of Rows";
            this.labelNumberOfRows.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelNumberOfRowsValue
            // 
            this.labelNumberOfRowsValue.AutoSize = true;
            this.labelNumberOfRowsValue.Location = new System.Drawing.Point(105, 0);
            this.labelNumberOfRowsValue.Name = "labelNumberOfRowsValue";
            this.labelNumberOfRowsValue.Size = new System.Drawing.Size(27, 13);
            this.labelNumberOfRowsValue.TabIndex = 6;
            this.labelNumberOfRowsValue.Text = "N/A";
            this.labelNumberOfRowsValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnDynamicSection
            // 
            this.pnDynamicSection.AutoSize = true;
            this.pnDynamicSection.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnDynamicSection.Location = new System.Drawing.Point(0, 0);
            this.pnDynamicSection.Margin = new System.Windows.Forms.Padding(0);
            this.pnDynamicSection.Name = "pnDynamicSection";
            this.pnDynamicSection.Size = new System.Drawing.Size(0, 0);
            this.pnDynamicSection.TabIndex = 7;
            // 
            // ElementBrowserModify2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ElementBrowserModify2";
            this.Size = new System.Drawing.Size(10, 10);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnDynamicSection123.ResumeLayout(false);
            this.pnDynamicSection123.PerformLayout();
            this.tlpTop.ResumeLayout(false);
            this.tlpTop.PerformLayout();
            this.ResumeLayout(false);
        }
        public ElementBrowserModify2()
        {
            InitializeComponent();

            // Localisation and the row-count subscription are skipped in the designer.
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
                // Every RowCountChanged raised by bidBrowser runs SetRowsCountCallBack.
                bidBrowser.RowCountChanged += new EventHandler(SetRowsCountCallBack);
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the child controls exist before Init runs
        /// with the given file name.
        /// </summary>
        public ElementBrowserModify2(string specifiedParametersFileName)
            :this()
        {
            if (!DesignMode)
            {
                Init(specifiedParametersFileName);
            }
        }

        public virtual bool Init(ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS>elements, HashSet<ElementInfoCS> selectedElements)
        {
         // A null form picks the five-argument overload below, which creates its own category
         // dialog if elements is empty.
         return Init(commandData,allDocuments,elements,selectedElements,null);
        }

        public bool Init(ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, DataTable dataTable,HashSet<string> notReadOnlySpecificParameters)
        {
            this.commandData = commandData;

            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();

            hiddenColumns = new HashSet<string>();

            // Copies allParameters while it is still empty, so commonParameters starts empty and
            // is a separate dictionary.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            ElementsToDataTableSpecific sw = new ElementsToDataTableSpecific(false);
            // The table builder receives the fresh collections to fill. If it returns null,
            // nothing is passed to bidBrowser.
            _dataTable = sw.BuildTable(elements, hiddenColumns, allParameters, commonParameters, allDocuments, dataTable,notReadOnlySpecificParameters);
            if (_dataTable == null)
            {
                return false;
            }

            // Passes selectedParameters and controler exactly as they stand; this method never
            // assigns either.
            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            return true;
        }

        public bool Init(ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, DataTable dataTable, HashSet<string> notReadOnlySpecificParameters,List<ParameterInfo> defaultParameters)
        {
            this.commandData = commandData;

            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();

            hiddenColumns = new HashSet<string>();

            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            ElementsToDataTableSpecific sw = new ElementsToDataTableSpecific(false);
            _dataTable = sw.BuildTable(elements, hiddenColumns, allParameters, commonParameters, allDocuments, dataTable, notReadOnlySpecificParameters);
            if (_dataTable == null)
            {
                return false;
            }

            // The defaults are merged in only when selectedParameters holds exactly two names. For
            // example, ["A","B"] with a loaded list of C and D becomes ["A","B","C","D"]. Any
            // other count, or a null selectedParameters, leaves the list as it is.
            if( (selectedParameters != null) && (selectedParameters.Count == 2))
            {
                // Saving comes before loading, so the names appended below come from whatever
                // LoadSelectedParameters returns after the defaults are saved.
                SaveSelectedParameters(defaultParameters);
                List<ParameterInfo> lst = LoadSelectedParameters();
                List<string> names = new List<string>();
                // A null result from loading leaves selectedParameters unchanged.
                if (lst != null)
                {
                    names = new List<string>(lst.Select(x => x.Name));
                    selectedParameters.AddRange(names);
                }
            }
            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            return true;
        }

        public virtual bool Init(ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, PelreLia.Revit.BID.ExtentionsLC.Common.Forms.SelectCategoryModify2 form)
        {
            this.commandData = commandData;

            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();

            hiddenColumns = new HashSet<string>();

            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            // Unlike the other overloads, this one uses ElementsToDataTable. It fills the
            // dictionaries through ref and honours AddBidGoupingParameters.
            ElementsToDataTable sw = new ElementsToDataTable(false);
            // With no elements, the user picks categories in a modal dialog. Closing it with
            // anything other than OK aborts Init with false.
            if (elements.Count == 0)
            {
                if (form == null)
                {
                    form = new  PelreLia.Revit.BID.ExtentionsLC.Common.Forms.SelectCategoryModify2(commandData);
                }
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    elements = form.CategoryElements;
                    foreach (ElementInfoCS elem in elements)
                    {
                        // Every element chosen in the dialog is also marked as selected, so
                        // selectedElements must not be null on this path.
                        selectedElements.Add(elem);
                    }
                }
                else
                {
                    return false;
                }
            }
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
            // For example, elements in "Walls" and "Walls" give one name, so CategoryName becomes
            // " - Walls" and the single-category flag is set. Adding one in "Doors" gives an empty
            // CategoryName and sets _isMultipleCategories. With no names at all, both fields keep
            // their earlier values.
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;

            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }
            _dataTable = sw.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, AddBidGoupingParameters);
            if (_dataTable == null)
            {
                return false;
            }

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            return true;
        }
        #endregion
    }
}
