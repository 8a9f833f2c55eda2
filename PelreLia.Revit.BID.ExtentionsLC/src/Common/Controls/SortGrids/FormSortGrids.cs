/*
 * Shows a dialog listing grid rows from the supplied dtGridData table, lets the user narrow and
 * order them through the table's DefaultView by orientation or curve type, and fills their NewName
 * cells with a running sequence of marks built from a typed start symbol. Per-filter choices
 * (start mark, arc and diagonal visibility, change-last-symbol) and the global auto-sort flag live
 * in one xmlSettings object that Load reads from an XML file and the OK button writes back.
 * dtGridData must be set before Load, which binds it, adds localized columns and hides the raw
 * ones. Results are exposed through dtGridData, MarkNeed and triggerEnabled.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids
{
    public class FormSortGrids : System.Windows.Forms.Form, Utilities.F1Help
    {
        /// <summary>
        /// File name handed to both DeserializeXml on Load and SerializeXml on OK, so both read and
        /// write the same settings file.
        /// </summary>
        public static string XmlFileName = "SortGridsSettings.xml";

        /// <summary>
        /// Character classes returned by GetSymbolType; Undefined is the fallback value.
        /// </summary>
        public enum SymbolType
        {
            Undefined = 0,
            Numeric = 1,
            Lower = 2,
            Upper = 3
        }

        private System.Windows.Forms.DataGridView dgvData;
        internal System.Windows.Forms.ComboBox cbFilter;
        internal System.Windows.Forms.CheckBox checkBoxShowArcs;
        internal System.Windows.Forms.CheckBox checkBoxShowDiagonals;
        internal System.Windows.Forms.Button buttonMark;
        private System.Windows.Forms.TextBox tbtbMarkSymbol;
        private System.Windows.Forms.Label labelFilter;
        private System.Windows.Forms.Label labelMarkSymbol;
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel2;
        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel3;
        internal System.Windows.Forms.Button buttonOK;
        internal System.Windows.Forms.Button buttonCancel;
        internal System.Windows.Forms.CheckBox checkBoxChangeLastSymbol;
        public System.Windows.Forms.CheckBox checkBoxAutoSortGrids;

        private ExternalCommandData oCommandData;
        /// <summary>
        /// Source for the filter combo box, built on Load: a ValueMember code (A, H, V, D or C) and
        /// a localized DisplayMember caption per row.
        /// </summary>
        private DataTable dtSortingByData;
        /// <summary>
        /// Default start mark per filter code, used only when no saved settings can be loaded; its
        /// being non-null also tells the filter handler that Load has reached the settings stage.
        /// </summary>
        private Dictionary<string, string> defaultMarkSymbols;

        private string softwareName;
        /// <summary>
        /// Per-code settings plus the global auto-sort flag and the last selected code. The
        /// checkbox and text handlers write into it at once, but it reaches the file only through
        /// SerializeSettings on OK.
        /// </summary>
        private SortGridsXmlObject xmlSettings;

        /// <summary>
        /// Filled by AutoSortGrids.GetMarkAlgorithm in btMark_Click: prefixIndex is used as the
        /// prefix length when above 0 and is -2 when the mark text is rejected; postfix and prefix
        /// are cleared at the start of each click.
        /// </summary>
        int prefixIndex = -1;
        string postfix = "";
        string prefix = "";

        public DataTable dtGridData;
        /// <summary>
        /// Set to true only by the OK handler, together with triggerEnabled, which mirrors the
        /// auto-sort checkbox; Cancel leaves both at their previous values.
        /// </summary>
        public bool MarkNeed;
        public bool triggerEnabled;
        public bool temporallyTurnOfTrigger;

        /// <summary>
        /// Static, so the last closed position and size carry over to the next instance within the
        /// same process; written in FormClosing and read by SetPosition.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int formHeight;
        private static int formWidth;
        /// <summary>
        /// When not empty, replaces the window title on Load.
        /// </summary>
        public string Caption;
        /// <summary>
        /// When true, Load forces the auto-sort setting off before the checkbox is filled from it.
        /// </summary>
        public bool HideTriger;

        /// <summary>
        /// Releases designer components only when disposing is true; base.Dispose sits in finally
        /// so it runs even if a component throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the layout: a filter and mark row on top, a 10-pixel spacer row, the grid filling
        /// the remaining height, and the auto-sort checkbox with OK and Cancel at the bottom right.
        /// It wires the handlers for load, closing, the filter, the checkboxes, the text box and
        /// the buttons. Cancel carries DialogResult.Cancel, while OK closes from its own handler.
        /// The change-last-symbol checkbox starts checked and disabled, the same state
        /// SetChangeLastSymbolCheckboxVisibility applies to a mark shorter than two characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvData = new System.Windows.Forms.DataGridView();
            this.cbFilter = new System.Windows.Forms.ComboBox();
            this.labelFilter = new System.Windows.Forms.Label();
            this.checkBoxShowArcs = new System.Windows.Forms.CheckBox();
            this.checkBoxShowDiagonals = new System.Windows.Forms.CheckBox();
            this.tbtbMarkSymbol = new System.Windows.Forms.TextBox();
            this.buttonMark = new System.Windows.Forms.Button();
            this.labelMarkSymbol = new System.Windows.Forms.Label();
            this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxChangeLastSymbol = new System.Windows.Forms.CheckBox();
            this.TableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.checkBoxAutoSortGrids = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).BeginInit();
            this.TableLayoutPanel1.SuspendLayout();
            this.TableLayoutPanel2.SuspendLayout();
            this.TableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvData
            // 
            this.dgvData.AllowUserToAddRows = false;
            this.dgvData.AllowUserToDeleteRows = false;
            this.dgvData.AllowUserToResizeRows = false;
            this.dgvData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvData.Location = new System.Drawing.Point(3, 69);
            this.dgvData.Name = "dgvData";
            this.dgvData.Size = new System.Drawing.Size(512, 392);
            this.dgvData.TabIndex = 0;
            // 
            // cbFilter
            // 
            this.cbFilter.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.TableLayoutPanel2.SetColumnSpan(this.cbFilter, 2);
            this.cbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFilter.FormattingEnabled = true;
            this.cbFilter.Location = new System.Drawing.Point(38, 3);
            this.cbFilter.Name = "cbFilter";
            this.cbFilter.Size = new System.Drawing.Size(186, 21);
            this.cbFilter.TabIndex = 1;
            this.cbFilter.SelectedIndexChanged += new System.EventHandler(this.cbFilter_SelectedIndexChanged);
            // 
            // labelFilter
            // 
            this.labelFilter.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelFilter.AutoSize = true;
            this.labelFilter.Location = new System.Drawing.Point(3, 7);
            this.labelFilter.Name = "labelFilter";
            this.labelFilter.Size = new System.Drawing.Size(29, 13);
            this.labelFilter.TabIndex = 2;
            this.labelFilter.Text = "Filter";
            // 
            // checkBoxShowArcs
            // 
            this.checkBoxShowArcs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxShowArcs.AutoSize = true;
            this.checkBoxShowArcs.Location = new System.Drawing.Point(38, 30);
            this.checkBoxShowArcs.Name = "checkBoxShowArcs";
            this.checkBoxShowArcs.Size = new System.Drawing.Size(77, 17);
            this.checkBoxShowArcs.TabIndex = 3;
            this.checkBoxShowArcs.Text = "Show Arcs";
            this.checkBoxShowArcs.UseVisualStyleBackColor = true;
            this.checkBoxShowArcs.CheckedChanged += new System.EventHandler(this.cbShowArcs_CheckedChanged);
            // 
            // checkBoxShowDiagonals
            // 
            this.checkBoxShowDiagonals.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxShowDiagonals.AutoSize = true;
            this.checkBoxShowDiagonals.Location = new System.Drawing.Point(121, 30);
            this.checkBoxShowDiagonals.Name = "checkBoxShowDiagonals";
            this.checkBoxShowDiagonals.Size = new System.Drawing.Size(103, 17);
            this.checkBoxShowDiagonals.TabIndex = 3;
            this.checkBoxShowDiagonals.Text = "Show Diagonals";
            this.checkBoxShowDiagonals.UseVisualStyleBackColor = true;
            this.checkBoxShowDiagonals.CheckedChanged += new System.EventHandler(this.cbShowDiagonals_CheckedChanged);
            // 
            // tbtbMarkSymbol
            // 
            this.tbtbMarkSymbol.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tbtbMarkSymbol.Location = new System.Drawing.Point(324, 3);
            this.tbtbMarkSymbol.Name = "tbtbMarkSymbol";
            this.tbtbMarkSymbol.Size = new System.Drawing.Size(44, 20);
            this.tbtbMarkSymbol.TabIndex = 5;
            this.tbtbMarkSymbol.TextChanged += new System.EventHandler(this.tbtbMarkSymbol_TextChanged);
            // 
            // buttonMark
            // 
            this.buttonMark.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonMark.Location = new System.Drawing.Point(399, 3);
            this.buttonMark.Name = "buttonMark";
            this.buttonMark.Size = new System.Drawing.Size(72, 21);
            this.buttonMark.TabIndex = 4;
            this.buttonMark.Text = "Mark";
            this.buttonMark.UseVisualStyleBackColor = true;
            this.buttonMark.Click += new System.EventHandler(this.btMark_Click);
            // 
            // labelMarkSymbol
            // 
            this.labelMarkSymbol.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelMarkSymbol.AutoSize = true;
            this.labelMarkSymbol.Location = new System.Drawing.Point(250, 7);
            this.labelMarkSymbol.Name = "labelMarkSymbol";
            this.labelMarkSymbol.Size = new System.Drawing.Size(68, 13);
            this.labelMarkSymbol.TabIndex = 2;
            this.labelMarkSymbol.Text = "Mark Symbol";
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.TableLayoutPanel1.ColumnCount = 1;
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel1.Controls.Add(this.TableLayoutPanel2, 0, 0);
            this.TableLayoutPanel1.Controls.Add(this.dgvData, 0, 2);
            this.TableLayoutPanel1.Controls.Add(this.TableLayoutPanel3, 0, 3);
            this.TableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 4;
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel1.Size = new System.Drawing.Size(518, 499);
            this.TableLayoutPanel1.TabIndex = 5;
            // 
            // TableLayoutPanel2
            // 
            this.TableLayoutPanel2.AutoSize = true;
            this.TableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TableLayoutPanel2.ColumnCount = 8;
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel2.Controls.Add(this.tbtbMarkSymbol, 5, 0);
            this.TableLayoutPanel2.Controls.Add(this.buttonMark, 7, 0);
            this.TableLayoutPanel2.Controls.Add(this.labelFilter, 0, 0);
            this.TableLayoutPanel2.Controls.Add(this.cbFilter, 1, 0);
            this.TableLayoutPanel2.Controls.Add(this.checkBoxShowArcs, 1, 1);
            this.TableLayoutPanel2.Controls.Add(this.labelMarkSymbol, 4, 0);
            this.TableLayoutPanel2.Controls.Add(this.checkBoxShowDiagonals, 2, 1);
            this.TableLayoutPanel2.Controls.Add(this.checkBoxChangeLastSymbol, 4, 1);
            this.TableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanel2.Name = "TableLayoutPanel2";
            this.TableLayoutPanel2.RowCount = 2;
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.Size = new System.Drawing.Size(474, 50);
            this.TableLayoutPanel2.TabIndex = 6;
            // 
            // checkBoxChangeLastSymbol
            // 
            this.checkBoxChangeLastSymbol.AutoSize = true;
            this.checkBoxChangeLastSymbol.Checked = true;
            this.checkBoxChangeLastSymbol.CheckState = System.Windows.Forms.CheckState.Checked;
            this.TableLayoutPanel2.SetColumnSpan(this.checkBoxChangeLastSymbol, 2);
            this.checkBoxChangeLastSymbol.Enabled = false;
            this.checkBoxChangeLastSymbol.Location = new System.Drawing.Point(250, 30);
            this.checkBoxChangeLastSymbol.Name = "checkBoxChangeLastSymbol";
            this.checkBoxChangeLastSymbol.Size = new System.Drawing.Size(123, 17);
            this.checkBoxChangeLastSymbol.TabIndex = 6;
            this.checkBoxChangeLastSymbol.Text = "Change Last Symbol";
            this.checkBoxChangeLastSymbol.UseVisualStyleBackColor = true;
            this.checkBoxChangeLastSymbol.CheckedChanged += new System.EventHandler(this.checkBoxChangeLastSymbol_CheckedChanged);
            // 
            // TableLayoutPanel3
            // 
            this.TableLayoutPanel3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.TableLayoutPanel3.AutoSize = true;
            this.TableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TableLayoutPanel3.ColumnCount = 3;
            this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel3.Controls.Add(this.buttonCancel, 2, 0);
            this.TableLayoutPanel3.Controls.Add(this.buttonOK, 1, 0);
            this.TableLayoutPanel3.Controls.Add(this.checkBoxAutoSortGrids, 0, 0);
            this.TableLayoutPanel3.Location = new System.Drawing.Point(246, 467);
            this.TableLayoutPanel3.Name = "TableLayoutPanel3";
            this.TableLayoutPanel3.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.TableLayoutPanel3.RowCount = 1;
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel3.Size = new System.Drawing.Size(269, 29);
            this.TableLayoutPanel3.TabIndex = 7;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(209, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(57, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOK.Location = new System.Drawing.Point(146, 3);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(57, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // checkBoxAutoSortGrids
            // 
            this.checkBoxAutoSortGrids.AutoSize = true;
            this.checkBoxAutoSortGrids.Location = new System.Drawing.Point(3, 3);
            this.checkBoxAutoSortGrids.Name = "checkBoxAutoSortGrids";
            this.checkBoxAutoSortGrids.Size = new System.Drawing.Size(137, 17);
            this.checkBoxAutoSortGrids.TabIndex = 2;
            this.checkBoxAutoSortGrids.Text = "Automatically Sort Grids";
            this.checkBoxAutoSortGrids.UseVisualStyleBackColor = true;
            this.checkBoxAutoSortGrids.CheckedChanged += new System.EventHandler(this.checkBoxAutoSortGrids_CheckedChanged);
            // 
            // FormSortGrids
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(542, 523);
            this.Controls.Add(this.TableLayoutPanel1);
            this.Name = "FormSortGrids";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sort Grids";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSortGrids_FormClosing);
            this.Load += new System.EventHandler(this.FormSortGrids_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).EndInit();
            this.TableLayoutPanel1.ResumeLayout(false);
            this.TableLayoutPanel1.PerformLayout();
            this.TableLayoutPanel2.ResumeLayout(false);
            this.TableLayoutPanel2.PerformLayout();
            this.TableLayoutPanel3.ResumeLayout(false);
            this.TableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
        }

        #region Инициализация
        /// <summary>
        /// Builds the controls and hooks F1 help; the grid data arrives through the DataSet
        /// overload or the public dtGridData field, and Load needs it.
        /// </summary>
        public FormSortGrids()
        {
            InitializeComponent();
            // The grid's handle first: Mono's grid makes its columns from the data source only once it has one (read on Load).
            IntPtr gridHandle = dgvData.Handle;
            // Help is hooked only at run time, so the designer host does not route F1 requests to
            // OpenHelp.
            if (this.DesignMode == false)
            {
                this.HelpRequested += OpenHelp;
            }
        }

        /// <summary>
        /// Takes the table named dtGridData from the set; the DataTableCollection indexer returns
        /// null for a missing name, and Load then cannot bind the grid.
        /// </summary>
        public FormSortGrids(DataSet oDataSet)
            : this()
        {
            dtGridData = oDataSet.Tables["dtGridData"];
        }

        private void FormSortGrids_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// A saved X of zero counts as no saved position, so the form goes to (100, 100) at its
        /// designer size; otherwise both the last location and the last size are restored.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(formWidth, formHeight);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Order matters: the grid is bound before SetMultiLanguage adds its columns and before
        /// columns are hidden by name, and defaultMarkSymbols must exist before DeserializeSettings
        /// because the default settings are built from it.
        /// </summary>
        private void FormSortGrids_Load(object sender, EventArgs e)
        {
            dtSortingByData = new DataTable("dtSortingByData");
            dtSortingByData.Columns.Add("ValueMember");
            dtSortingByData.Columns.Add("DisplayMember");
            this.dgvData.DataSource = this.dtGridData;
            // These five codes are the keys of defaultMarkSymbols, of xmlSettings.settings and of
            // the cases in RefreshForm; a code added here needs an entry in each, or lookups by
            // cbFilter.SelectedValue fail.
            dtSortingByData.Rows.Add(new object[] { "A", Ac.Mui.Localization.GetString("globalCaptionAll") });
            dtSortingByData.Rows.Add(new object[] { "H", Ac.Mui.Localization.GetString("globalCaptionHorizontal") });
            dtSortingByData.Rows.Add(new object[] { "V", Ac.Mui.Localization.GetString("globalCaptionVertical") });
            dtSortingByData.Rows.Add(new object[] { "D", Ac.Mui.Localization.GetString("globalCaptionDiagonal") });
            dtSortingByData.Rows.Add(new object[] { "C", Ac.Mui.Localization.GetString("globalCaptionArc") });
            SetMultiLanguage();
            // Each named column must exist in dtGridData: the column indexer returns null for an
            // unknown name and the property set then throws. CurveType and Orientation are hidden
            // because their localized copies are shown instead.
            this.dgvData.Columns["Id"].Visible = false;
            this.dgvData.Columns["X0"].Visible = false;
            this.dgvData.Columns["Y0"].Visible = false;
            this.dgvData.Columns["X1"].Visible = false;
            this.dgvData.Columns["Y1"].Visible = false;
            this.dgvData.Columns["CurveType"].Visible = false;
            this.dgvData.Columns["Orientation"].Visible = false;

            this.dgvData.Columns["Name"].ReadOnly = true;
            this.dgvData.Columns["CurveType"].ReadOnly = true;
            this.dgvData.Columns["Orientation"].ReadOnly = true;

            defaultMarkSymbols = new Dictionary<string, string>();
            defaultMarkSymbols["A"] = "1";
            defaultMarkSymbols["H"] = "A";
            defaultMarkSymbols["V"] = "1";
            defaultMarkSymbols["D"] = "1";
            defaultMarkSymbols["C"] = "1";

            // Loads or creates xmlSettings; after this it is never null, which the lines and
            // handlers that follow rely on.
            DeserializeSettings();
            try
            {
                if (HideTriger)
                {
                    xmlSettings.automaticallySortGrids = false;
                }
            }
            catch
            {
            }
            // Setting DataSource before ValueMember raises SelectedIndexChanged while
            // SelectedValue is still the DataRowView itself; the filter handler and RefreshForm
            // skip that value by its type name.
            this.cbFilter.DataSource = this.dtSortingByData;
            this.cbFilter.ValueMember = "ValueMember";
            this.cbFilter.DisplayMember = "DisplayMember";
            // Selecting the saved code raises SelectedIndexChanged, which loads that code's
            // settings and applies its filter. The next lines set the mark text and
            // change-last-symbol state directly, because binding already selects A and no event
            // fires when the saved code is A.
            cbFilter.SelectedValue = xmlSettings.previouslySelectedSettings;
            this.tbtbMarkSymbol.Text = xmlSettings.settings[xmlSettings.previouslySelectedSettings].startMarkValue;
            this.checkBoxAutoSortGrids.Checked = xmlSettings.automaticallySortGrids;
            this.checkBoxChangeLastSymbol.Checked = xmlSettings.settings[xmlSettings.previouslySelectedSettings].changeLastSymbol;
            if (!String.IsNullOrEmpty(this.Caption))
            {
                this.Text = this.Caption;
            }
            MyGUI.SetFormLocationByMouse(this);
        }

        /// <summary>
        /// The as cast yields null both when nothing could be read and when the file holds another
        /// type, and either way the built-in defaults are used.
        /// </summary>
        private void DeserializeSettings()
        {
            xmlSettings = Utilities.ApplicationData.DeserializeXml(typeof(SortGridsXmlObject), FormSortGrids.XmlFileName, true) as SortGridsXmlObject;
            if (xmlSettings == null)
            {
                InitalizeDefaultSettings();
            }
        }

        /// <summary>
        /// Creates one settings entry per filter code, seeded with that code's default start mark,
        /// and selects filter A.
        /// </summary>
        private void InitalizeDefaultSettings()
        {
            xmlSettings = new SortGridsXmlObject();
            foreach (var item in defaultMarkSymbols)
            {
                xmlSettings.Add(item.Key, new SortGridsSettings(item.Key, item.Value, false, false, true));
            }
            xmlSettings.previouslySelectedSettings = "A";
        }

        /// <summary>
        /// Maps the selected filter code to its Show method; the DataRowView case is the transient
        /// value seen while the combo box is being bound, and any code not listed throws.
        /// </summary>
        private void RefreshForm()
        {
            switch (cbFilter.SelectedValue.ToString())
            {
                case "System.Data.DataRowView":
                    break;

                case "A":
                    this.ShowAll();
                    break;

                case "H":
                    this.ShowHorizontal();
                    break;

                case "V":
                    this.ShowVertical();
                    break;

                case "D":
                    this.ShowDiagonal();
                    break;

                case "C":
                    this.ShowArc();
                    break;

                default:
                    throw new NotImplementedException("zalteza.revit.elementTest.fGridData.refreshForm()");
            }
        }

        /// <summary>
        /// Clears filter and sort so every row appears in table order, and disables both extra
        /// checkboxes since arcs and diagonals are already included.
        /// </summary>
        private void ShowAll()
        {
            this.dtGridData.DefaultView.RowFilter = "";
            this.dtGridData.DefaultView.Sort = "";
            this.checkBoxShowArcs.Enabled = false;
            this.checkBoxShowDiagonals.Enabled = false;
        }

        /// <summary>
        /// Builds a DataView row filter joined with OR and sorts by Y0; with both boxes checked the
        /// filter is Orientation='Horizontal' OR Orientation='Diagonal' OR CurveType='Arc'. The
        /// grid is bound to the table, so this DefaultView decides which rows it shows and in what
        /// order.
        /// </summary>
        private void ShowHorizontal()
        {
            string filter = "Orientation='Horizontal'";
            if (checkBoxShowDiagonals.Checked)
            {
                filter += " OR Orientation='Diagonal'";
            }
            if (checkBoxShowArcs.Checked)
            {
                filter += " OR CurveType='Arc'";
            }
            this.dtGridData.DefaultView.RowFilter = filter;
            this.dtGridData.DefaultView.Sort = "Y0";
            this.checkBoxShowArcs.Enabled = true;
            this.checkBoxShowDiagonals.Enabled = true;
        }

        /// <summary>
        /// Same as ShowHorizontal, but keeps vertical rows and sorts by X0.
        /// </summary>
        private void ShowVertical()
        {
            string filter = "Orientation='Vertical'";
            if (checkBoxShowDiagonals.Checked)
            {
                filter += " OR Orientation='Diagonal'";
            }
            if (checkBoxShowArcs.Checked)
            {
                filter += " OR CurveType='Arc'";
            }
            this.dtGridData.DefaultView.RowFilter = filter;
            this.dtGridData.DefaultView.Sort = "X0";
            this.checkBoxShowArcs.Enabled = true;
            this.checkBoxShowDiagonals.Enabled = true;
        }

        /// <summary>
        /// Diagonal rows are the base set, so the diagonal checkbox is disabled and only arcs can
        /// be added; rows sort by X0.
        /// </summary>
        private void ShowDiagonal()
        {
            string filter = "Orientation='Diagonal'";
            if (checkBoxShowArcs.Checked)
            {
                filter += " OR CurveType='Arc'";
            }
            this.dtGridData.DefaultView.RowFilter = filter;
            this.dtGridData.DefaultView.Sort = "X0";
            this.checkBoxShowArcs.Enabled = true;
            this.checkBoxShowDiagonals.Enabled = false;
        }

        /// <summary>
        /// Arc rows are the base set, so only diagonals can be added and the arc checkbox is
        /// disabled; rows sort by X0.
        /// </summary>
        private void ShowArc()
        {
            string filter = "CurveType='Arc'";
            if (checkBoxShowDiagonals.Checked)
            {
                filter += " OR Orientation='Diagonal'";
            }
            this.dtGridData.DefaultView.RowFilter = filter;
            this.dtGridData.DefaultView.Sort = "X0";
            this.checkBoxShowArcs.Enabled = false;
            this.checkBoxShowDiagonals.Enabled = true;
        }
        #endregion

        /// <summary>
        /// Handles marks made of one repeated letter, such as AA or bbb: each marked row gets the
        /// next letter repeated to the same length, each position keeping the case of the typed
        /// character there. The caller guarantees at least two characters, as Text[0] is read.
        /// Returns false without writing any cell when the text is not a repeated letter, the
        /// conversion throws or too many rows are selected.
        /// </summary>
        private bool CheckAndMarkAASituations()
        {
            if (IsAllSymbolsEqualAndLetters(tbtbMarkSymbol.Text))
            {
                char firstSimbol = tbtbMarkSymbol.Text[0];
                char firstSimbolUpper = Char.ToUpper(firstSimbol);
                // firstSmbolMark comes from the upper-case letter and bounds how many rows fit,
                // while nextMarkNumber comes from the letter in its typed case and is the first
                // value written.
                int firstSmbolMark = MyFunc.LetterToNumber(firstSimbolUpper.ToString());
                int nextMarkNumber = 0;
                try
                {
                    if (char.IsUpper(firstSimbol))
                    {
                        nextMarkNumber = MyFunc.LetterToNumber(firstSimbol.ToString());
                    }
                    else
                    {
                        nextMarkNumber = MyFunc.LetterToNumberLower(firstSimbol.ToString());
                    }
                }
                catch (Exception)
                {
                    ShowTooLongMarkMessage();
                    return false;
                }


                // The selected row count may not exceed 27 minus the first letter's number; if the
                // letter converts to 3, at most 24 rows are marked here, and with more the method
                // returns false so the caller's general path runs.
                if (dgvData.SelectedRows.Count <= (27 - firstSmbolMark))
                {
                    // Walks SelectedRows from its last index to its first, so the entry at the
                    // highest index receives the start letter and each following one the next.
                    for (int i = dgvData.SelectedRows.Count - 1; i >= 0; i--)
                    {
                        string markEnding = "";
                        for (int j = 0; j <= tbtbMarkSymbol.Text.Length - 1; j++)
                        {
                            if (char.IsUpper(tbtbMarkSymbol.Text[j]))
                            {
                                markEnding += MyFunc.NumberToLetter(nextMarkNumber);
                            }
                            else
                            {
                                markEnding += MyFunc.NumberToLetterLower(nextMarkNumber);
                            }
                        }
                        dgvData.SelectedRows[i].Cells["NewName"].Value = markEnding;
                        nextMarkNumber++;
                    }
                    return true;
                }

            }
            return false;
        }



        /// <summary>
        /// Clears the mark text before warning, which through the TextChanged handler also resets
        /// the change-last-symbol checkbox and the stored start mark.
        /// </summary>
        void ShowTooLongMarkMessage()
        {
            tbtbMarkSymbol.Text = "";
            string message = Ac.Mui.Localization.GetString("messageWrongDataType");
            string title = Ac.Mui.Localization.GetString("messageBoxCaptionMessage");
            var res = System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
        }


        /// <summary>
        /// Fills NewName for the selected rows, or for every visible row when none are selected,
        /// starting at the typed mark. A repeated-letter mark with change-last-symbol unchecked
        /// goes to CheckAndMarkAASituations; any other mark is split into prefix, counting part and
        /// postfix and numbered as an integer or as letters.
        /// </summary>
        private void btMark_Click(object sender, EventArgs e)
        {
            postfix = "";
            prefix = "";
            if (String.IsNullOrEmpty(this.tbtbMarkSymbol.Text))
            {
                string message = Ac.Mui.Localization.GetString("messageWrongDataType");
                string title = Ac.Mui.Localization.GetString("messageBoxCaptionMessage");
                System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                tbtbMarkSymbol.Focus();
            }
            else
            {
                // With no selection every row is selected and marked; marking only some of the
                // rows switches automatic sorting off, in the checkbox and in the settings.
                if (dgvData.SelectedRows.Count == 0)
                {
                    dgvData.SelectAll();
                }
                else
                {
                    if (dgvData.SelectedRows.Count != dgvData.Rows.Count)
                    {
                        checkBoxAutoSortGrids.Checked = false;
                        xmlSettings.automaticallySortGrids = false;
                    }
                }
                // The single & evaluates both the length and checkbox tests;
                // CheckAndMarkAASituations runs only when both hold, and when it returns false the
                // general path below still runs.
                if (tbtbMarkSymbol.Text.Length >= 2 & !checkBoxChangeLastSymbol.Checked && CheckAndMarkAASituations())
                {
                    xmlSettings.settings[cbFilter.SelectedValue.ToString()].startMarkValue = tbtbMarkSymbol.Text;
                    return;
                }
                else
                {
                    AutoSortGrids.GetMarkAlgorithm(tbtbMarkSymbol.Text, ref prefixIndex, ref postfix);
                    // -2 is the rejection value from GetMarkAlgorithm; nothing is marked and focus
                    // returns to the text box.
                    if (prefixIndex == -2)
                    {
                        string errotMessage = Ac.Mui.Localization.GetString("messageWrongDataType");
                        Utilities.MessageBoxUtilities.ShowMessage1(errotMessage, MessageBoxIcon.Warning);
                        tbtbMarkSymbol.Focus();
                        return;
                    }
                    else
                    {
                        string markNumber = tbtbMarkSymbol.Text;
                        // For text GR5-N with prefixIndex 2 and postfix -N, prefix becomes GR and
                        // markNumber 5-N, which is then cut at the first -N to 5.
                        if (prefixIndex > 0)
                        {
                            prefix = tbtbMarkSymbol.Text.Substring(0, prefixIndex);
                            markNumber = tbtbMarkSymbol.Text.Substring(prefixIndex);
                        }

                        if (!String.IsNullOrEmpty(postfix))
                        {
                            int z = markNumber.IndexOf(postfix);

                            markNumber = markNumber.Substring(0, z);
                        }


                        // isUpper is true when any character changes on lower-casing, so a mixed
                        // mark such as aB counts as upper case and becomes AB; digits leave it
                        // false.
                        bool isUpper = (markNumber != markNumber.ToLower());

                        if (isUpper)
                        {
                            markNumber = markNumber.ToUpper();
                        }
                        else
                        {
                            markNumber = markNumber.ToLower();
                        }


                        string simbol = markNumber;
                        int markInteger = 0;
                        bool isNumber = false;

                        // Only a FormatException marks the text as non-numeric; a parsed value
                        // drops leading zeros, so 05 numbers rows 5, 6, 7.
                        try
                        {
                            markInteger = Convert.ToInt32(simbol);
                            isNumber = true;
                        }
                        catch (FormatException)
                        {

                        }
                        // These three go by ref into the letter-to-number call and then into
                        // NumberToLetter, so both directions use the same base and modulus.
                        int a = 65;
                        int lowera = 97;
                        int modMax = 26;
                        try
                        {
                            if (!isNumber)
                            {
                                if (isUpper)
                                {

                                    markInteger = MyFunc.LetterToNumber(simbol, ref a, ref modMax);
                                }
                                else
                                {
                                    markInteger = MyFunc.LetterToNumberLower(simbol, ref lowera, ref modMax);
                                }
                            }

                        }
                        catch (Exception)
                        {
                            // On a failed conversion the text is cleared and markInteger stays 0,
                            // so the loop below still numbers from 1.
                            ShowTooLongMarkMessage();
                        }
                        int nextMarkNumber = markInteger;
                        // Values below 1, such as 0 or a parsed negative number, are raised to 1.
                        if (nextMarkNumber < 1)
                        {
                            nextMarkNumber = 1;
                        }
                        // Same highest-index-first order as CheckAndMarkAASituations; with GR5-N
                        // split as above, three rows get GR5-N, GR6-N and GR7-N.
                        for (int i = dgvData.SelectedRows.Count - 1; i >= 0; i--)
                        {
                            if (isNumber)
                            {
                                dgvData.SelectedRows[i].Cells["NewName"].Value = prefix + nextMarkNumber.ToString() + postfix;
                            }
                            else
                            {
                                if (isUpper == true)
                                {
                                    dgvData.SelectedRows[i].Cells["NewName"].Value = prefix + MyFunc.NumberToLetter(nextMarkNumber, a, modMax) + postfix;
                                }
                                else
                                {
                                    dgvData.SelectedRows[i].Cells["NewName"].Value = prefix + MyFunc.NumberToLetterLower(nextMarkNumber, lowera, modMax) + postfix;
                                }
                            }
                            nextMarkNumber++;
                        }
                        // Stored for the current filter code so it reappears when that code is
                        // chosen again; the grid is then repainted so the new names show at once.
                        xmlSettings.settings[cbFilter.SelectedValue.ToString()].startMarkValue = tbtbMarkSymbol.Text;
                        this.dgvData.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Numeric characters give Numeric; a character that changes when lower-cased gives Upper;
        /// everything else, including punctuation and spaces, gives Lower.
        /// </summary>
        private SymbolType GetSymbolType(char character)
        {
            SymbolType symbolType = SymbolType.Undefined;
            try
            {
                if (Char.IsNumber(character))
                {
                    return SymbolType.Numeric;
                }
                if (character != Char.ToLower(character))
                {
                    return SymbolType.Upper;
                }
                else
                {
                    return SymbolType.Lower;
                }
            }
            catch (Exception)
            {
            }

            return symbolType;
        }

        /// <summary>
        /// Loads the stored mark, arc, diagonal and change-last-symbol values of the new code into
        /// the controls, then applies its filter. Setting the checkboxes raises their own handlers,
        /// which also refresh the view, so one selection change may refresh it several times.
        /// </summary>
        private void cbFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (defaultMarkSymbols != null && cbFilter.SelectedValue.ToString() != "System.Data.DataRowView")
            {
                tbtbMarkSymbol.Text = xmlSettings.settings[cbFilter.SelectedValue.ToString()].startMarkValue;
                checkBoxShowArcs.Checked = xmlSettings.settings[cbFilter.SelectedValue.ToString()].showArc;
                checkBoxShowDiagonals.Checked = xmlSettings.settings[cbFilter.SelectedValue.ToString()].showDiagonal;
                checkBoxChangeLastSymbol.Checked = xmlSettings.settings[cbFilter.SelectedValue.ToString()].changeLastSymbol;
            }
            RefreshForm();
        }

        /// <summary>
        /// Stores the arc choice for the current code before refreshing, so the saved state and the
        /// view agree.
        /// </summary>
        private void cbShowArcs_CheckedChanged(object sender, EventArgs e)
        {
            SetArcOnlyForOneSetting();
            RefreshForm();
        }

        /// <summary>
        /// Checking keeps showArc true for the current code and clears it for every other code, so
        /// at most one code has arcs on; unchecking clears just the current code. Checking under H
        /// leaves H true and A, V, D, C false.
        /// </summary>
        private void SetArcOnlyForOneSetting()
        {
            if (checkBoxShowArcs.Checked)
            {
                foreach (var item in xmlSettings.settings)
                {
                    if (item.Key != cbFilter.SelectedValue.ToString())
                    {
                        item.Value.showArc = false;
                    }
                    else
                    {
                        item.Value.showArc = true;
                    }
                }
            }
            else
            {
                foreach (var item in xmlSettings.settings)
                {
                    if (item.Key == cbFilter.SelectedValue.ToString())
                    {
                        item.Value.showArc = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as SetArcOnlyForOneSetting, applied to showDiagonal.
        /// </summary>
        private void SetDiagonalOnlyForOneSetting()
        {
            if (checkBoxShowDiagonals.Checked)
            {
                foreach (var item in xmlSettings.settings)
                {
                    if (item.Key != cbFilter.SelectedValue.ToString())
                    {
                        item.Value.showDiagonal = false;
                    }
                    else
                    {
                        item.Value.showDiagonal = true;
                    }
                }
            }
            else
            {
                foreach (var item in xmlSettings.settings)
                {
                    if (item.Key == cbFilter.SelectedValue.ToString())
                    {
                        item.Value.showDiagonal = false;
                        break;
                    }
                }
            }
        }

        private void cbShowDiagonals_CheckedChanged(object sender, EventArgs e)
        {
            SetDiagonalOnlyForOneSetting();
            RefreshForm();
        }


        /// <summary>
        /// Writes settings to the file and reports through triggerEnabled and MarkNeed. Cancel
        /// closes without writing, so setting changes from this session are dropped when the next
        /// Load reads the file.
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            xmlSettings.automaticallySortGrids = checkBoxAutoSortGrids.Checked;
            SerializeSettings();
            this.triggerEnabled = checkBoxAutoSortGrids.Checked;
            this.MarkNeed = true;
            this.Close();
        }

        /// <summary>
        /// Records the current filter code so the next Load reopens on it.
        /// </summary>
        private void SerializeSettings()
        {
            xmlSettings.previouslySelectedSettings = cbFilter.SelectedValue.ToString();
            Utilities.ApplicationData.SerializeXml(xmlSettings, FormSortGrids.XmlFileName);
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Adds localized copies of CurveType and Orientation as new columns, looking up
        /// globalCaption plus the raw value and passing the raw value as second argument.
        /// Columns.Add rejects a name already present, so the table must not hold these columns
        /// yet. Rows with a DBNull Orientation leave OrientationML empty.
        /// </summary>
        private void SetMultiLanguage()
        {
            Ac.Mui.Localization.SetControlsText(this);
            this.dtGridData.Columns.Add("CurveTypeML");
            this.dtGridData.Columns.Add("OrientationML");
            foreach (DataRow row in dtGridData.Rows)
            {
                row["CurveTypeML"] = Ac.Mui.Localization.GetString("globalCaption" + row["CurveType"].ToString(), row["CurveType"].ToString());
                if (!(row["Orientation"] is DBNull))
                {
                    row["OrientationML"] = Ac.Mui.Localization.GetString("globalCaption" + row["Orientation"].ToString(), row["Orientation"].ToString());
                }
            }
            // Bound again so the grid shows the two new columns (Mono's grid does not add them by itself).
            this.dgvData.DataSource = null;
            this.dgvData.DataSource = this.dtGridData;
            // Header texts are set after rebinding, since the rebind generates the grid columns
            // anew.
            this.dgvData.Columns["NewName"].HeaderText = Ac.Mui.Localization.GetString("globalCaptionNewName");
            this.dgvData.Columns["Name"].HeaderText = Ac.Mui.Localization.GetString("globalCaptionName");
            this.dgvData.Columns["CurveTypeML"].HeaderText = Ac.Mui.Localization.GetString("globalCaptionCurveType");
            this.dgvData.Columns["OrientationML"].HeaderText = Ac.Mui.Localization.GetString("globalCaptionOrientation");
        }

        /// <summary>
        /// Re-evaluates the change-last-symbol checkbox and stores the text as the current code's
        /// start mark; any exception thrown here is ignored.
        /// </summary>
        private void tbtbMarkSymbol_TextChanged(object sender, EventArgs e)
        {
            try
            {
                this.SetChangeLastSymbolCheckboxVisibility();
                xmlSettings.settings[cbFilter.SelectedValue.ToString()].startMarkValue = tbtbMarkSymbol.Text;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only two or more copies of one letter, compared case-insensitively, can enable the
        /// checkbox; shorter text, a leading non-letter or mixed characters force it checked and
        /// disabled. For a repeated letter the selected rows, or all rows when none are selected,
        /// are compared with 27 minus the letter's number: if they fit the box is enabled with its
        /// checked state kept, otherwise its state is left as it was.
        /// </summary>
        private void SetChangeLastSymbolCheckboxVisibility()
        {
            if (tbtbMarkSymbol.Text.Length > 1)
            {
                string text = tbtbMarkSymbol.Text.ToUpper();
                char firstChar = text[0];
                if (!Char.IsLetter(firstChar))
                {
                    this.checkBoxChangeLastSymbol.Checked = true;
                    this.checkBoxChangeLastSymbol.Enabled = false;
                    return;
                }
                // Compares the upper-cased text, so aA counts as one repeated letter while a1
                // disables the checkbox here.
                for (int i = 0; i <= text.Length - 1; i++)
                {
                    if (firstChar != text[i])
                    {
                        this.checkBoxChangeLastSymbol.Checked = true;
                        this.checkBoxChangeLastSymbol.Enabled = false;
                        return;
                    }
                }

                int firstSmbolMark;
                char firstSimbol = Char.ToUpper(text[0]);
                firstSmbolMark = MyFunc.LetterToNumber(firstSimbol.ToString());
                if (dgvData.SelectedRows.Count == 0)
                {

                    if (dgvData.RowCount > (27 - firstSmbolMark))
                    {
                        return;
                    }
                    else
                    {
                        checkBoxChangeLastSymbol.Enabled = true;
                        return;
                    }
                }
                else
                {
                    if (dgvData.SelectedRows.Count > (27 - firstSmbolMark))
                    {
                        return;
                    }
                    else
                    {
                        checkBoxChangeLastSymbol.Enabled = true;
                        return;
                    }

                }
            }
            else
            {
                checkBoxChangeLastSymbol.Checked = true;
                checkBoxChangeLastSymbol.Enabled = false;
                return;
            }
        }


        /// <summary>
        /// Case-insensitive check that every character equals the first; strings of length 0 or 1
        /// count as equal, so aA gives true and ab false.
        /// </summary>
        private bool IsAllSymbolsEqual(string text)
        {
            if (text.Length > 1)
            {
                text = text.ToUpper();
                char firstChar = text[0];

                for (int i = 0; i <= text.Length - 1; i++)
                {
                    if (firstChar != text[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Like IsAllSymbolsEqual, but each character must also be a letter; a one-character string
        /// returns true with no letter test, so 5 passes while 55 fails.
        /// </summary>
        private bool IsAllSymbolsEqualAndLetters(string text)
        {
            if (text.Length > 1)
            {
                text = text.ToUpper();
                char firstChar = text[0];

                for (int i = 0; i <= text.Length - 1; i++)
                {
                    if (Char.IsLetter(text[i]))
                    {
                        if (firstChar != text[i])
                        {
                            return false;
                        }
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stored per filter code, so each code keeps its own choice.
        /// </summary>
        private void checkBoxChangeLastSymbol_CheckedChanged(object sender, EventArgs e)
        {
            xmlSettings.settings[cbFilter.SelectedValue.ToString()].changeLastSymbol = checkBoxChangeLastSymbol.Checked;
        }

        /// <summary>
        /// One global flag, shared by all filter codes.
        /// </summary>
        private void checkBoxAutoSortGrids_CheckedChanged(object sender, EventArgs e)
        {
            xmlSettings.automaticallySortGrids = checkBoxAutoSortGrids.Checked;
        }

        /// <summary>
        /// Saves position and size into the static fields for SetPosition on a later instance.
        /// </summary>
        private void FormSortGrids_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = this.Location.X;
            locationY = this.Location.Y;
            formHeight = this.Height;
            formWidth = this.Width;
        }



        /// <summary>
        /// Handler for HelpRequested, attached in the constructor; it ignores the event arguments
        /// and calls ConfigAppDomain.ShowHelp.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {

            ConfigAppDomain.ShowHelp();

        }
    }
}
