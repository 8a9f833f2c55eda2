/*
 * Lets the user pick one Uniformat code from a tab-separated file, shown as a tree and grid in a
 * Bidbrowser2Uniformat control with a category filter above it. Once the form is first shown it
 * reads the file and keeps only lines of exactly four fields: code, text, level and category
 * number. ReadLines walks those lines with a shared cursor to build a parent–child tree of
 * UniformatEntry objects and one DataTable row per line, while SetCategoryName turns each category
 * number into a Revit category name for the row and the filter list. Callers set isFlat,
 * LevelTitleString and optionally SelectedElementCategoryName before showing the form, and read
 * codeValue and SelectedRowCodes after it closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.BidBrowserController;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Forms
{
    /// <summary>
    /// A DialogResult of OK means codeValue and SelectedRowCodes hold the chosen row; Cancel leaves
    /// SelectedRowCodes null.
    /// </summary>
    public class UniformatClassificationForm : Form
    {
        private IContainer components;

        private TableLayoutPanel tableLayoutPanelSuper;

        private Bidbrowser2Uniformat bidBrowser;

        private TableLayoutPanel tableLayoutPanelOKCancel;

        private Button buttonOK;

        private Button buttonCancel;

        private ComboBox comboBoxCategoryFilter;

        /// <summary>
        /// When true, every level shares one Title column and level column names are not collected,
        /// but the level field still decides how entries nest.
        /// </summary>
        public bool isFlat { get; set; }

        /// <summary>
        /// Passed with a level number to GlobalParameters.GetLevelNameTitle to name each level's
        /// column, so it must be set before the form is shown.
        /// </summary>
        public string LevelTitleString { get; set; }

        /// <summary>
        /// Revit categories met while reading, keyed by built-in category number; each number is
        /// added only once.
        /// </summary>
        public Dictionary<int, Category> OpenedFileCategories = new Dictionary<int, Category>();

        private ExternalCommandData _commandData;

        private string _libraryLocationPath;

        private Categories _categories;

        /// <summary>
        /// Name of the code column in the table, and the key for the code in SelectedRowCodes.
        /// </summary>
        public string Column_Code = GlobalParameters.Column_Code;

        public string codeValue;

        /// <summary>
        /// Null until OK succeeds with a row; then maps each level column title to that row's cell
        /// text, plus Column_Code to the code.
        /// </summary>
        public Dictionary<string, string> SelectedRowCodes;

        /// <summary>
        /// May be set by the caller to open already filtered on that category name; after loading
        /// it holds the category in effect, or All_CategoryName.
        /// </summary>
        public string SelectedElementCategoryName;

        /// <summary>
        /// Distinct category names found in the file, rebuilt on each load and sorted for the combo
        /// box.
        /// </summary>
        public List<string> FileCategoryNames;

        /// <summary>
        /// Becomes true during loading only when a line's category matches
        /// SelectedElementCategoryName, and on any later combo box choice.
        /// </summary>
        public bool FilterDataByCategories;

        /// <summary>
        /// False while ReadKeyNotes fills the combo box, so its SelectedItem assignments don't run
        /// the filter handler.
        /// </summary>
        private bool _isLoaded;

        private string _fileName;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Row 0 of the outer panel holds the category combo box at its natural height and row 1
        /// gives the browser all remaining space; the OK/Cancel pair is placed inside the browser's
        /// own button panel at column 5.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.bidBrowser = new PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.BidBrowserController.Bidbrowser2Uniformat();
            this.tableLayoutPanelOKCancel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.comboBoxCategoryFilter = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanelSuper.SuspendLayout();
            this.tableLayoutPanelOKCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelSuper
            // 
            this.tableLayoutPanelSuper.AutoSize = true;
            this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Controls.Add(this.comboBoxCategoryFilter, 0, 0);
            this.tableLayoutPanelSuper.Controls.Add(this.bidBrowser, 0, 1);
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.RowCount = 2;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Size = new System.Drawing.Size(764, 405);
            this.tableLayoutPanelSuper.TabIndex = 0;
            this.comboBoxCategoryFilter.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.comboBoxCategoryFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCategoryFilter.FormattingEnabled = true;
            this.comboBoxCategoryFilter.Name = "comboBoxCategoryFilter";
            this.comboBoxCategoryFilter.Size = new System.Drawing.Size(200, 21);
            this.comboBoxCategoryFilter.TabIndex = 2;
            this.comboBoxCategoryFilter.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.comboBoxCategoryFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxCategoryFilter_SelectedIndexChanged);
            // 
            // bidBrowser
            // 
            this.bidBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bidBrowser.DataTable = null;
            this.bidBrowser.Location = new System.Drawing.Point(3, 3);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.Size = new System.Drawing.Size(758, 399);
            this.bidBrowser.TabIndex = 0;
            this.bidBrowser.tableLayoutPanelButtons.Controls.Add(this.tableLayoutPanelOKCancel, 5, 0);
            // 
            // tableLayoutPanelOKCancel
            // 
            this.tableLayoutPanelOKCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanelOKCancel.AutoSize = true;
            this.tableLayoutPanelOKCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOKCancel.ColumnCount = 2;
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(585, 371);
            this.tableLayoutPanelOKCancel.Name = "tableLayoutPanelOKCancel";
            this.tableLayoutPanelOKCancel.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.tableLayoutPanelOKCancel.RowCount = 1;
            this.tableLayoutPanelOKCancel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(172, 29);
            this.tableLayoutPanelOKCancel.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(89, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // UniformatClassificationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(764, 405);
            this.Controls.Add(this.tableLayoutPanelSuper);
            this.Name = "UniformatClassificationForm";
            this.ShowIcon = false;
            this.Text = "Uniformat Classifications";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UniformatClassificationForm_FormClosing);
            this.Load += new System.EventHandler(this.UniformatClassificationForm_Load);
            this.Shown += new System.EventHandler(this.UniformatClassificationForm_Shown);
            this.tableLayoutPanelSuper.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public UniformatClassificationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes the category set from the active document, so an active UI document must exist.
        /// The file read later is libraryLocationPath combined with fileName; with the
        /// parameterless constructor _commandData stays null and no file is read.
        /// </summary>
        public UniformatClassificationForm(ExternalCommandData commandData, string libraryLocationPath, string fileName)
            : this()
        {
            _commandData = commandData;
            _categories = commandData.Application.ActiveUIDocument.Document.Settings.Categories;
            _libraryLocationPath = libraryLocationPath;
            _fileName = fileName;
        }

        /// <summary>
        /// Hides the browser's change-value and delete-rows menu items and their separators so the
        /// grid is only used to pick, places the form at the mouse, sets localized texts and
        /// restores the last stored size.
        /// </summary>
        private void UniformatClassificationForm_Load(object sender, EventArgs e)
        {
            bidBrowser.menuItemChangeValue.Visible = false;
            bidBrowser.menuItemDeleteRows.Visible = false;
            bidBrowser.toolStripSeparator1.Visible = false;
            bidBrowser.toolStripSeparator3.Visible = false;

            MyGUI.SetFormLocationByMouse(this);

            Localization.SetControlsText(this);
            SetPosition();
        }

        private void UniformatClassificationForm_Shown(object sender, EventArgs e)
        {
            // Reading happens here, after the form is first displayed, not in Load. With
            // commandData but no file at the combined path, a warning names the full path and the
            // form closes.
            if (_commandData != null && !string.IsNullOrEmpty(_libraryLocationPath))
            {
                var pathFileCodes = Path.Combine(_libraryLocationPath, _fileName);
                if (File.Exists(pathFileCodes))
                {
                    ReadKeyNotes(pathFileCodes);
                }
                else
                {
                    MessageBox.Show(string.Format(Localization.GetString("messageFileNotFoud"), pathFileCodes), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Close();
                }
            }
            // An empty library path closes the form with a warning naming only the file name,
            // whether or not commandData was given.
            if (string.IsNullOrEmpty(_libraryLocationPath))
            {
                MessageBox.Show(string.Format(Localization.GetString("messageFileNotFoud"), _fileName), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Close();
            }
        }

        /// <summary>
        /// Reads the file only while the cached lines are empty, then rebuilds the table, the tree
        /// and the filter from the cache, so a second call reuses the first read.
        /// </summary>
        private void ReadKeyNotes(string path)
        {
            i = 1;
            if (lines == null || (lines != null && lines.Count == 0))
            {
                using (var sr = new StreamReader(path))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        var parts = line.Split('\t');
                        int level = 1;
                        // Level names come from any line with at least three fields, even one
                        // dropped later for not having exactly four; each level number gets one
                        // column title.
                        if (!isFlat && parts.Length > 2 && int.TryParse(parts[2].Trim(), out level))
                        {
                            if (!LevelNameDic.ContainsKey(level))
                            {
                                LevelNameDic.Add(level, GlobalParameters.GetLevelNameTitle(LevelTitleString, level));
                            }
                        }
                        // Keeping only four-field lines is what lets later code index parts[2] and
                        // parts[3] without a length check.
                        if (parts.Length == 4)
                        {
                            lines.Add(line);
                        }
                    }
                }
            }
            if (lines != null && lines.Count > 0)
            {
                // Reset before SetCategoryName runs, which can set it true again on a matching
                // category.
                _isLoaded = false;
                FilterDataByCategories = false;
                bidBrowser.treeView.Nodes.Clear();
                uniformatEntries = new List<UniformatEntry>();
                FileCategoryNames = new List<string>();
                _dt = new DataTable();
                // One column per level number in LevelNameDic, in the order the dictionary
                // enumerates; the category and code columns come after them.
                if (!isFlat)
                {
                    foreach (var kvp in LevelNameDic)
                    {
                        _dt.Columns.Add(kvp.Value, typeof(string));
                    }
                }
                else
                {
                    _dt.Columns.Add(GlobalParameters.Column_Title, typeof(string));
                }
                _dt.Columns.Add(GlobalParameters.Column_Category, typeof(string));
                _dt.Columns.Add(Column_Code, typeof(string));
                var line0 = lines[0];
                var parts0 = line0.Split('\t');
                var level0 = 1;
                int.TryParse(parts0[2].Trim(), out level0);
                // The first kept line always starts a root entry whatever its level, and ReadLines
                // compares the lines after it against that level.
                var entry0 = new UniformatEntry(parts0[0], parts0[1], level0, parts0[3], lines[0], null);
                uniformatEntries.Add(entry0);
                var dr = _dt.NewRow();
                SetCategoryName(dr, parts0[3]);
                dr[Column_Code] = parts0[0];
                if (isFlat)
                {
                    dr[GlobalParameters.Column_Title] = parts0[0] + " - " + parts0[1];
                }
                else
                {
                    // A row fills only its own level's column with "code - text"; a level-2 line
                    // A10 writes only into the column titled for level 2.
                    dr[GlobalParameters.GetLevelNameTitle(LevelTitleString, level0)] = parts0[0] + " - " + parts0[1];
                }
                _dt.Rows.Add(dr);
                ReadLines(entry0, 1);
                if (uniformatEntries != null && uniformatEntries.Count > 0)
                {
                    // With no match for a preselected category, the browser is told to show all
                    // categories.
                    if (!FilterDataByCategories)
                    {
                        SelectedElementCategoryName = GlobalParameters.All_CategoryName;
                    }
                    bidBrowser.SelectedCategoryForFilter = SelectedElementCategoryName;
                    bidBrowser.FilterDataByCategories = FilterDataByCategories;
                    bidBrowser.UniformatReader = true;
                    bidBrowser.UniformatEntries = uniformatEntries;
                    bidBrowser.isFlat = isFlat;
                    bidBrowser.LevelTitle = LevelTitleString;
                    if (!isFlat)
                    {
                        bidBrowser.Column_Code = Column_Code;
                    }
                    bidBrowser.Init(_commandData, _dt, new BidBrowserControler());
                }

                // The combo box is filled only on the first load and later loads keep its items:
                // All_CategoryName first, then the sorted names; with no names it holds only All
                // and is disabled.
                if (comboBoxCategoryFilter.Items.Count == 0)
                {
                    if (FileCategoryNames != null && FileCategoryNames.Count > 0)
                    {
                        FileCategoryNames = FileCategoryNames.OrderBy(x => x).ToList();
                        comboBoxCategoryFilter.Items.Add(GlobalParameters.All_CategoryName);
                        foreach (var name in FileCategoryNames)
                        {
                            comboBoxCategoryFilter.Items.Add(name);
                        }
                        if (FilterDataByCategories)
                        {
                            comboBoxCategoryFilter.SelectedItem = SelectedElementCategoryName;
                        }
                        else
                        {
                            comboBoxCategoryFilter.SelectedItem = GlobalParameters.All_CategoryName;
                        }
                    }
                    else
                    {
                        comboBoxCategoryFilter.Enabled = false;
                        comboBoxCategoryFilter.Items.Add(GlobalParameters.All_CategoryName);
                        comboBoxCategoryFilter.SelectedItem = GlobalParameters.All_CategoryName;
                    }
                }

                // From here on a change in the combo box filters the browser.
                _isLoaded = true;
            }
        }

        /// <summary>
        /// Depth-first walk that starts at the shared cursor i, which every added line advances. A
        /// call returns on a line whose level is below entry's, and stops on an equal level unless
        /// that level is 1.
        /// </summary>
        private void ReadLines(UniformatEntry entry, int level)
        {
            for (int b = i; b < lines.Count; b++)
            {
                // A nested call may have consumed lines, so the loop index jumps to the shared
                // cursor instead of revisiting them.
                if (i != b)
                {
                    b = i;
                }

                if (b < lines.Count)
                {
                    var line = lines[b];
                    var parts = line.Split('\t');
                    var levelB = 1;
                    // A level field that is not a number makes TryParse set levelB to 0, which is
                    // below any parent of level 1 or more and so ends that call.
                    int.TryParse(parts[2].Trim(), out levelB);
                    // With levels A 1, A10 2, A1010 3, A20 2, B 1: A10 and A1010 nest in turn; at
                    // A20 the level-3 call returns and the level-2 call stops on the equal level;
                    // A's loop jumps to A20 and adds it as a child, and A20's call returns at B,
                    // which A's loop then takes as a new root.
                    if (levelB > entry.Level)
                    {
                        var entryB = new UniformatEntry(parts[0], parts[1], levelB, parts[3], lines[b], entry);
                        var drB = _dt.NewRow();
                        SetCategoryName(drB, parts[3]);
                        drB[Column_Code] = parts[0];
                        if (isFlat)
                        {
                            drB[GlobalParameters.Column_Title] = parts[0] + " - " + parts[1];
                        }
                        else
                        {
                            drB[GlobalParameters.GetLevelNameTitle(LevelTitleString, levelB)] = parts[0] + " - " + parts[1];
                        }
                        _dt.Rows.Add(drB);
                        // The child is attached before recursing, so its own children are read
                        // from the next line onward.
                        entry.Childs.Add(entryB);
                        i++;
                        ReadLines(entryB, levelB);
                    }
                    else if (levelB == entry.Level)
                    {
                        // Another level-1 line becomes a new root and is read by a nested call, so
                        // successive roots go one recursion level deeper instead of returning to
                        // the caller.
                        if (levelB == 1)
                        {
                            var entryX1 = new UniformatEntry(parts[0], parts[1], levelB, parts[3], lines[b], null);
                            uniformatEntries.Add(entryX1);
                            var drX = _dt.NewRow();
                            SetCategoryName(drX, parts[3]);
                            drX[Column_Code] = parts[0];
                            if (isFlat)
                            {
                                drX[GlobalParameters.Column_Title] = parts[0] + " - " + parts[1];
                            }
                            else
                            {
                                drX[GlobalParameters.GetLevelNameTitle(LevelTitleString, levelB)] = parts[0] + " - " + parts[1];
                            }
                            _dt.Rows.Add(drX);
                            i++;
                            ReadLines(entryX1, levelB);
                        }
                        else
                        {
                            // A same-level line below level 1 ends this call; the parent's loop
                            // then jumps to i and takes that line as its own child.
                            break;
                        }
                    }
                    else if (levelB < entry.Level)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the name of the built-in category numbered in the fourth field into the row, and
        /// offers it in the category filter.
        /// </summary>
        private void SetCategoryName(DataRow row, string categoryField)
        {
            if (!string.IsNullOrEmpty(categoryField))
            {
                try
                {
                    int builtInCategory = 0;
                    // Only a numeric field is looked up; any other value leaves the row's category
                    // cell empty.
                    if (int.TryParse(categoryField, out builtInCategory))
                    {
                        Category curentCategory = null;
                        try
                        {
                            // If the lookup throws, the category counts as missing and the line is
                            // still loaded.
                            curentCategory = _categories.get_Item((BuiltInCategory) builtInCategory);
                        }
                        catch
                        {
                            curentCategory = null;
                        }
                        if (curentCategory != null && !OpenedFileCategories.ContainsKey(builtInCategory))
                        {
                            OpenedFileCategories.Add(builtInCategory, curentCategory);
                        }
                        if (curentCategory != null)
                        {
                            try
                            {
                                // Filtering turns on only when the caller preselected a real
                                // category name and this line carries it, so a preselection absent
                                // from the file leaves all categories shown.
                                if (!string.IsNullOrEmpty(SelectedElementCategoryName) &&
                                    !SelectedElementCategoryName.Equals(GlobalParameters.All_CategoryName) &&
                                    !FilterDataByCategories &&
                                    !string.IsNullOrEmpty(curentCategory.Name) &&
                                    SelectedElementCategoryName.Equals(curentCategory.Name))
                                {
                                    FilterDataByCategories = true;
                                }
                            }
                            catch
                            {
                            }
                            row[GlobalParameters.Column_Category] = curentCategory.Name;

                            if (!FileCategoryNames.Contains(curentCategory.Name))
                            {
                                FileCategoryNames.Add(curentCategory.Name);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Any selection, All_CategoryName included, sets FilterDataByCategories true and hands the
        /// name to the browser, which rebuilds its tree; errors are swallowed.
        /// </summary>
        private void comboBoxCategoryFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isLoaded)
            {
                try
                {
                    if (comboBoxCategoryFilter != null && comboBoxCategoryFilter.Items != null && comboBoxCategoryFilter.Items.Count > 0 && !string.IsNullOrEmpty(comboBoxCategoryFilter.SelectedItem.ToString()))
                    {
                        SelectedElementCategoryName = comboBoxCategoryFilter.SelectedItem.ToString();
                        bidBrowser.SelectedCategoryForFilter = SelectedElementCategoryName;
                        FilterDataByCategories = true;
                        bidBrowser.FilterDataByCategories = FilterDataByCategories;
                        bidBrowser.UpdateTree();
                    }
                }
                catch
                {
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            SelectedRowCodes = null;
            DataGridViewRow dgvr = null;
            // A single full-row selection wins, otherwise a single selected cell stands for its
            // row. Any other selection asks the user: OK returns and keeps the dialog open to
            // choose again, Cancel ends it with DialogResult.Cancel.
            if (bidBrowser.dataGridView.SelectedRows.Count == 1)
            {
                dgvr = bidBrowser.dataGridView.SelectedRows[0];
            }
            else if (bidBrowser.dataGridView.SelectedCells.Count == 1)
            {
                dgvr = bidBrowser.dataGridView.SelectedCells[0].OwningRow;
            }
            else
            {
                switch (MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneRow"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Information))
                {
                    case DialogResult.OK:
                        return;
                    default:
                        DialogResult = DialogResult.Cancel;
                        break;
                }
            }
            if (dgvr != null)
            {
                var row = dgvr;
                codeValue = row.Cells[Column_Code].Value.ToString();
                SelectedRowCodes = new Dictionary<string, string>();
                // In flat mode ReadKeyNotes adds no level names, so only the code is stored.
                if (LevelNameDic != null && LevelNameDic.Count > 0)
                {
                    foreach (var kvp in LevelNameDic)
                    {
                        try
                        {
                            if (!SelectedRowCodes.ContainsKey(kvp.Value))
                            {
                                // A cell that fails to read is logged and skipped, so the
                                // dictionary can lack some levels.
                                SelectedRowCodes.Add(kvp.Value, row.Cells[kvp.Value].Value.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine("Uniformat Classification form values dictionary creation", ex);
                        }
                    }
                }
                try
                {
                    // If a level title equals Column_Code, this Add throws on the duplicate key
                    // and is logged instead.
                    SelectedRowCodes.Add(Column_Code, row.Cells[Column_Code].Value.ToString());
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine("Uniformat Classification form values dictionary creation", ex);
                }
                // Setting DialogResult closes a form shown with ShowDialog.
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Static, so the size is shared by every instance in the process: each close stores it and
        /// the next Load restores it.
        /// </summary>
        private static int height;
        private static int width;

        private void UniformatClassificationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            height = this.Height;
            width = this.Width;
        }

        private void SetPosition()
        {
            // Zero means no form has closed yet, so the designer size stays.
            if (width != 0 && height != 0)
            {
                Size = new Size(width, height);
            }
        }



        /// <summary>
        /// Maps level number to its column title; it is never cleared, so it carries over between
        /// reloads of the same form.
        /// </summary>
        public Dictionary<int, string> LevelNameDic = new Dictionary<int, string>();
        /// <summary>
        /// Root entries only; deeper entries hang off each entry's Childs.
        /// </summary>
        private List<UniformatEntry> uniformatEntries = new List<UniformatEntry>();
        /// <summary>
        /// Cached four-field lines; ReadKeyNotes reads the file only while this is empty.
        /// </summary>
        private List<string> lines = new List<string>();
        /// <summary>
        /// Shared read cursor for ReadLines: index of the next line not yet turned into an entry.
        /// </summary>
        private  int i = 1;
        /// <summary>
        /// Table handed to the browser, with one row per kept line.
        /// </summary>
        private DataTable _dt;
    }
}
