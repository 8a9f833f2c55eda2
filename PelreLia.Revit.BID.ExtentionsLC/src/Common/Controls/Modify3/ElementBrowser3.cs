/*
 * A WinForms user control that puts a BidBrowser3 grid under a header strip holding a grouping
 * label and a row count. The Init overloads fill it: each one resets the parameter dictionaries
 * and collects the elements, showing a category prompt or dialog when the list comes in empty. It
 * then turns the elements into a DataTable with an ElementsToDataTable converter and hands that
 * table, selectedParameters and controler to bidBrowser.Init. The overloads share
 * wrapedCommandData, selectedElements, allParameters, commonParameters and _dataTable. Init
 * returns false when the user cancels or the table build returns null, and the grid is left
 * untouched in that case.
 */
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.ComponentModel;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using DataTable = System.Data.DataTable;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3
{
    public partial class ElementBrowser3 : UserControl
    {
        /// <summary>
        /// Disposed together with the control in Dispose, but only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        public BidBrowser3 bidBrowser;
        public System.Windows.Forms.Panel pnDynamicSection123;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public System.Windows.Forms.Label labelNumberOfRows;
        public System.Windows.Forms.Label labelNumberOfRowsValue;
        internal System.Windows.Forms.TableLayoutPanel tlpTop;
        internal System.Windows.Forms.Label labelElementGrouping;
        public System.Windows.Forms.Panel pnDynamicSection;

        public Modify2State _formState;

        /// <summary>
        /// Distinct category names of the loaded elements, rebuilt by Init; its count decides
        /// CategoryName and _isMultipleCategories.
        /// </summary>
        public HashSet<string> CategoryNames = new HashSet<string>();
        /// <summary>
        /// The set of actual selected categories
        /// </summary>
        public Dictionary<string, Category> selectedCategories = new Dictionary<string, Category>();
        /// <summary>
        /// Holds " - " plus the name when exactly one category is loaded and is empty when there
        /// are several; with no elements neither branch runs, so the previous value stays.
        /// </summary>
        public string CategoryName = string.Empty;
        public HashSet<ElementInfoCS> selectedElements;
        /// <summary>
        /// Recreated by every Init call and filled by BuildTable; the category overloads pass it by
        /// ref.
        /// </summary>
        public Dictionary<string, ParameterInfo> allParameters;
        public Dictionary<string, ParameterInfo> groupingParameters;

        public HashSet<string> hiddenColumns;
        public HashSet<string> HiddenParameters;
        /// <summary>
        /// Built from allParameters right after that dictionary is recreated empty, so it always
        /// starts empty and only BuildTable fills it.
        /// </summary>
        public Dictionary<string, ParameterInfo> commonParameters;

        /// <summary>
        /// Result of the last BuildTable call; a null result makes Init return false before the
        /// grid is touched.
        /// </summary>
        public System.Data.DataTable _dataTable;

        /// <summary>
        /// Column names handed to bidBrowser.Init; only the category overload assigns it, and the
        /// other overloads pass whatever it already holds.
        /// </summary>
        public List<string> selectedParameters;

        public BidBrowserElementManagerModify2 _bem;

        /// <summary>
        /// Each file name is built as prefix, then category name, then ".xml"; for category "Walls"
        /// this gives "sp_Walls.xml" and, with groupingFilePreffix in front,
        /// "grouping_sp_Walls.xml".
        /// </summary>
        public string selectedParametersFilePreffix = "sp_";
        public string groupingFilePreffix = "grouping_";

        public List<Category> assCategories;
        /// <summary>
        /// A list of selected parameters handled by commands
        /// </summary>
        public List<string> _addedSelectedParametersByCommans;

        /// <summary>
        /// Passed to PromptSelectCategory to allow choosing more than one category.
        /// </summary>
        public bool MultiSelect;

        public MultiConfigurationController2 FormMultiConfigurationController;


        private List<Zone> _zones = new List<Zone>();

        private System.Windows.Forms.ToolStripMenuItem menuItemShowGeneralParameterCreationForm;
        public bool _isMultipleCategories;
        public WrapedCommandData wrapedCommandData = new WrapedCommandData();

        public ElementInfoControler controler;

        /// <summary>
        /// Forwarded to BuildTable only by the overload that takes a SelectCategoryModify2 form.
        /// </summary>
        public bool AddBidGoupingParameters = true;

        public event EventHandler SelectedCategoriesChanged;
        /// <summary>
        /// A list of revit active documents
        /// </summary>
        public List<Document> _allDocuments;

        /// <summary>
        /// Keeps a reference to the caller's list, which the category overload then appends to, so
        /// the caller sees the collected elements.
        /// </summary>
        public List<ElementInfoCS> _allElements;

        /// <summary>
        /// holds the list of categories for the scheduled elements
        /// </summary>
        protected List<Category> _selectedCategories;

        protected List<ParameterInfo> _selectedParametersInfoList;
        /// <summary>
        /// the file name for the specified parameters
        /// </summary>
        public string _specifiedParametersFileName;
        protected bool ConfigureGroupingOK;

        private ToolStripMenuItem miCreateBluePrint;

        private HashSet<ElementInfoCS> selectedElementsForDefineConnection
        {
            get;
            set;
        }
        

        //simple declarations
        int minRowIndex = new int();
        /// <summary>
        /// new int() yields 0, so both indexes start at zero.
        /// </summary>
        int minColumnIndex = new int();

        private List<DataGridViewCell> cells = new List<DataGridViewCell>();
        private HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = new HashSet<ElementInfoCS>();

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the header panel in row 0 and bidBrowser in row 1 of a single-column table; the
        /// header holds the grouping label and tlpTop, which lays out the dynamic panel, the
        /// row-count caption and its value. Layout is suspended while the controls are configured
        /// and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.pnDynamicSection123 = new System.Windows.Forms.Panel();
            this.labelElementGrouping = new Label();
            this.tlpTop = new TableLayoutPanel();
            this.labelNumberOfRows = new Label();
            this.labelNumberOfRowsValue = new Label();
            this.pnDynamicSection = new System.Windows.Forms.Panel();
            this.bidBrowser = new BidBrowser3();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnDynamicSection123.SuspendLayout();
            this.tlpTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.pnDynamicSection123, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.bidBrowser, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(730, 308);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // pnDynamicSection123
            // 
            this.pnDynamicSection123.Controls.Add(this.labelElementGrouping);
            this.pnDynamicSection123.Controls.Add(this.tlpTop);
            this.pnDynamicSection123.Dock = DockStyle.Top;
            this.pnDynamicSection123.Location = new System.Drawing.Point(0, 0);
            this.pnDynamicSection123.MinimumSize = new System.Drawing.Size(10, 10);
            this.pnDynamicSection123.Name = "pnDynamicSection123";
            this.pnDynamicSection123.Size = new System.Drawing.Size(730, 25);
            this.pnDynamicSection123.TabIndex = 1;
            this.pnDynamicSection123.Margin = new Padding() { All = 0 };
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
            this.labelElementGrouping.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tlpTop
            // 
            this.tlpTop.AutoSize = true;
            this.tlpTop.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpTop.ColumnCount = 3;
            this.tlpTop.ColumnStyles.Add(new ColumnStyle());
            this.tlpTop.ColumnStyles.Add(new ColumnStyle());
            this.tlpTop.ColumnStyles.Add(new ColumnStyle());
            this.tlpTop.Controls.Add(this.labelNumberOfRows, 1, 0);
            this.tlpTop.Controls.Add(this.labelNumberOfRowsValue, 2, 0);
            this.tlpTop.Controls.Add(this.pnDynamicSection, 0, 0);
            this.tlpTop.Location = new System.Drawing.Point(183, 0);
            this.tlpTop.Name = "tlpTop";
            this.tlpTop.RowCount = 1;
            this.tlpTop.RowStyles.Add(new RowStyle());
            this.tlpTop.Size = new System.Drawing.Size(135, 13);
            this.tlpTop.TabIndex = 7;
            // 
            // labelNumberOfRows
            // 
            this.labelNumberOfRows.AutoSize = true;
            this.labelNumberOfRows.Location = new System.Drawing.Point(3, 0);
            this.labelNumberOfRows.Name = "labelNumberOfRows";
            this.labelNumberOfRows.Padding = new Padding() { Left = 10 };
            this.labelNumberOfRows.Size = new System.Drawing.Size(96, 13);
            this.labelNumberOfRows.TabIndex = 6;
            this.labelNumberOfRows.Text = "Number of Rows";
            this.labelNumberOfRows.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelNumberOfRowsValue
            // 
            this.labelNumberOfRowsValue.AutoSize = true;
            this.labelNumberOfRowsValue.Location = new System.Drawing.Point(105, 0);
            this.labelNumberOfRowsValue.Name = "labelNumberOfRowsValue";
            this.labelNumberOfRowsValue.Size = new System.Drawing.Size(27, 13);
            this.labelNumberOfRowsValue.TabIndex = 6;
            this.labelNumberOfRowsValue.Text = "N/A";
            this.labelNumberOfRowsValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pnDynamicSection
            // 
            this.pnDynamicSection.AutoSize = true;
            this.pnDynamicSection.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.pnDynamicSection.Location = new System.Drawing.Point(0, 0);
            this.pnDynamicSection.Name = "pnDynamicSection";
            this.pnDynamicSection.Size = new System.Drawing.Size(0, 0);
            this.pnDynamicSection.TabIndex = 7;
            this.pnDynamicSection.Margin = new Padding() { All = 0 };
            // 
            // bidBrowser
            // 
            this.bidBrowser.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right;
            this.bidBrowser.AutoSize = true;
            this.bidBrowser.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.bidBrowser.DataTable = null;
            this.bidBrowser.Location = new System.Drawing.Point(0, 25);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.Size = new System.Drawing.Size(730, 283);
            this.bidBrowser.TabIndex = 0;
            this.bidBrowser.Margin = new Padding() { All = 0 };


            // 
            // ElementBrowser3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new Padding() { All = 0 };
            this.Name = "ElementBrowser3";
            this.Size = new System.Drawing.Size(730, 308);


            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnDynamicSection123.ResumeLayout(false);
            this.pnDynamicSection123.PerformLayout();
            this.tlpTop.ResumeLayout(false);
            this.tlpTop.PerformLayout();
            this.ResumeLayout(false);
        }        

        public ElementBrowser3()
        {
            this.InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
                this.bidBrowser.RowCountChanged += SetRowsCountCallBack;
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the child controls exist before
        /// Init(string) runs.
        /// </summary>
        public ElementBrowser3(string specifiedParametersFileName)
            : this()
        {
            if (!DesignMode)
                Init(specifiedParametersFileName);
        }

        public BidBrowser3 BidBrowser
        {
            get { return bidBrowser; }
        }
        
        /// <summary>
        /// Passes a null form, so an empty element list makes the next overload create its own
        /// SelectCategoryModify2 dialog.
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData,
                                  List<Document> allDocuments,
                                  List<ElementInfoCS> elements,                                  
                                  HashSet<ElementInfoCS> selectedElements)
        {

            return Init(commandData, allDocuments, elements, selectedElements, null);
        }

        /// <summary>
        /// Never prompts for categories and leaves CategoryNames unchanged; the caller's dataTable
        /// and notReadOnlySpecificParameters go straight to ElementsToDataTableSpecific.
        /// </summary>
        public bool Init(ExternalCommandData commandData,
                          List<Document> allDocuments,
                          List<ElementInfoCS> elements,
                          HashSet<ElementInfoCS> selectedElements,
                          DataTable dataTable,
                          HashSet<string> notReadOnlySpecificParameters)
        {
            wrapedCommandData.commandData = commandData;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            var conv = new ElementsToDataTableSpecific(false);
            _dataTable = conv.BuildTable(elements, hiddenColumns, allParameters, commonParameters, allDocuments, dataTable, notReadOnlySpecificParameters);
            if (_dataTable == null)
            {
                return false;
            }

            // selectedParameters and controler are used as they stand; this overload sets neither
            // of them.
            this.bidBrowser.Init(commandData, _dataTable, this.selectedParameters, controler);
            return true;
        }


        /// <summary>
        /// Intialise the browser element form
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData,
                                  List<Document> allDocuments,
                                  List<ElementInfoCS> elements,
                                  HashSet<ElementInfoCS> selectedElements,
                                  SelectCategoryModify2 form)
        {
            wrapedCommandData.commandData = commandData;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            var conv = new ElementsToDataTable(false);
            // With no elements, a category dialog supplies them; cancelling returns false before
            // any table is built. On OK each element is also added to selectedElements, so that
            // set must not be null.
            if (elements.Count == 0)
            {
                if (form == null)
                    form = new SelectCategoryModify2(commandData);
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    elements = form.CategoryElements;
                    foreach (ElementInfoCS eInfo in elements)
                    {
                        selectedElements.Add(eInfo);
                    }
                }
                else
                    return false;
            }
            CategoryNames.Clear();
            // For example, elements in Walls, Walls and Doors give the set {Walls, Doors}, so the
            // count is 2, CategoryName becomes "" and _isMultipleCategories becomes true.
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt<string>(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }
            // Fills allParameters and commonParameters through the ref arguments.
            _dataTable = conv.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, AddBidGoupingParameters);
            if (_dataTable == null)
            {
                return false;
            }
            
            this.bidBrowser.Init(commandData, _dataTable, this.selectedParameters, controler);
            return true;
        }

        public virtual bool Init(ExternalCommandData commandData, List<Document> allDocuments, 
            List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool temp,
            ref string selectedCategory, bool useModlessBem = false)
        {
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            wrapedCommandData.commandData = commandData;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            var conv = new ElementsToDataTable(false);
            if (elements.Count == 0)
            {
                // The grid gets the current controller before the prompt, because controler may be
                // replaced further down.
                bidBrowser._controler = this.controler;
                // The progress window is hidden so the category prompt is not covered by it.
                if (Ac.Gui.Forms.Progress.IsShown)
                    Ac.Gui.Forms.Progress.Hide();
                List<Category> selectedCategories = null;
                bool promptOk = false;
                // With exactly one category id the prompt is skipped; the id is cast to
                // BuiltInCategory and looked up in the active document's categories.
                if (categoryIds != null
                    && categoryIds.Count == 1)
                {
                    var firstCategoryId = categoryIds.FirstOrDefault();
                    var cats = new List<Category>();
                    cats.Add(commandData.Application.ActiveUIDocument.Document.Settings.Categories[(BuiltInCategory)categoryIds.FirstOrDefault()]);
                    selectedCategories = cats;
                    promptOk = true;
                }
                else
                {
                    // Used when categoryIds is null or holds several ids.
                    promptOk = this.PromptSelectCategory(out selectedCategories, MultiSelect, categoryIds);

                }


                if (promptOk)
                {
                    // A single category supplies the name used in the settings file names. With
                    // several, selectedCategory becomes "", so the files are "sp_.xml" and
                    // "grouping_sp_.xml".
                    if (selectedCategories.Count == 1)
                    {
                        Category curSelectedCategory = selectedCategories.First();
                        selectedCategory = curSelectedCategory.Name;
                        _selectedCategories.Add(curSelectedCategory);
                    }
                    else
                    {
                        _selectedCategories = selectedCategories;
                        selectedCategory = "";
                    }

                    // With zero categories nothing is collected and elements stays empty, yet the
                    // method goes on and builds the table.
                    if (selectedCategories.Count > 0)
                    {
                        // An existing ElementInfoControlerModify2 is reinitialised with the new
                        // file names; any other controller, or none, is replaced by a new one.
                        var ctrModify2 = controler as ElementInfoControlerModify2;
                        if (ctrModify2 == null)
                        {
                            controler = new ElementInfoControlerModify2(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml", null);
                        }
                        else
                        {
                            ctrModify2.Init(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml");
                        }

                        bidBrowser._controler = controler;

                        // Collects every non-type element of each category from every document
                        // passed in. Elements from a document whose PathName differs from the
                        // active document's are marked ReadOnly.
                        foreach (Category curCat in selectedCategories)
                        {
                            foreach (Document curDoc in allDocuments)
                            {
                                FilteredElementCollector allCollectedElements = new FilteredElementCollector(curDoc);
                                foreach (Element curElem in allCollectedElements
                                    .OfCategoryId(curCat.Id)
                                    .WhereElementIsNotElementType()
                                )
                                {
                                    ElementInfoCS elemInfo = new ElementInfoCS(curElem,true);
                                    if (commandData.Application.ActiveUIDocument.Document.PathName != curDoc.PathName)
                                    {
                                        elemInfo.ReadOnly = true;
                                    }
                                    elements.Add(elemInfo);
                                }
                            }
                        }
                        // Runs before LoadSelectedParameters below, which then reads the parameter
                        // list for this category.
                        this.RefreshSelectedParameters(this.selectedParametersFilePreffix + selectedCategory + ".xml");

                        foreach (ElementInfoCS eInfo in elements)
                        {
                            selectedElements.Add(eInfo);
                        }
                    }

                    // Shows the progress window again once the prompt is done and the elements are
                    // collected.
                    Ac.Gui.Forms.Progress.Show(false);
                }
                else
                {
                    // Cancelling the prompt hides the progress window and returns false with no
                    // table built.
                    if (Ac.Gui.Forms.Progress.IsShown)
                        Ac.Gui.Forms.Progress.Hide();

                    return false;
                }
            }
            

            // When no saved list exists, the default columns are built and saved, so the next load
            // finds them; either way selectedParameters ends up holding the names.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (this._selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);
                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(p => p.Name));
            }

            this.AddSpecialColumns();

            // Rebuilt from the full element list, including any elements collected above, using
            // the same single-versus-multiple rule as the form overload.
            CategoryNames.Clear();
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt<string>(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }
            // This call also fills groupingParameters by ref, in addition to allParameters and
            // commonParameters.
            _dataTable = conv.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);
            if (_dataTable == null)
            {
                return false;
            }

            bidBrowser.Init(commandData, _dataTable, this.selectedParameters, controler);
            return true;
        }
    }
}
