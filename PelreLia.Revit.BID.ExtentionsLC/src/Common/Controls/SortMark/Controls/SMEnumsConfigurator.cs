/*
 * Provides a user control for editing the mark text assigned to each value of parameter-linked
 * enumerations. The left list shows one entry per SMEnum whose parameter is present and exists.
 * Selecting an entry fills the right grid with that enum's value names and marks through a
 * DataTable. Each finished cell edit writes every mark in the grid back into the selected
 * SMEnum.Marks. Assigning Params or Enums rebuilds the list, and both must be non-null for any
 * entry to appear.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.HellperClasses;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.VisualBasic.CompilerServices;
    using Ac.Mui;

    [DesignerGenerated]
    internal class SMEnumsConfigurator : UserControl
    {
        private IContainer components;
        internal TableLayoutPanel TableLayoutPanel2;
        internal Label LabelEnums;
        internal DataGridView DataGridViewEnumMarks;
        internal Label LabelEnumMarks;
        internal ListBox ListBoxEnums;
        internal DataGridViewTextBoxColumn DataGridViewTextBoxColumnEnumValue;
        internal DataGridViewTextBoxColumn DataGridViewTextBoxColumnEnumName;
        internal DataGridViewTextBoxColumn DataGridViewTextBoxColumnEnumMark;

        private SMParameters _params;
        private SMEnums _enums;
        /// <summary>
        /// Holds the list index of the enum currently bound to the grid. It stays -1 until LoadEnum
        /// first shows one, and SaveEnum does nothing while it is -1.
        /// </summary>
        private int _lastSelectedEnumIndex = -1;
        private bool _nonCompactNumbering;

        public SMEnumsConfigurator() : base()
        {
            this.InitializeComponent();
            base.Load += new EventHandler(this.SMEnumsConfigurator_Load);
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Lays out a two-column table with the enum list on the left and the marks grid on the
        /// right. The grid has a hidden value column, a read-only name column and an editable mark
        /// column, all bound by DataPropertyName. The label and header texts set here are replaced
        /// by localized strings when the control loads.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.TableLayoutPanel2 = new TableLayoutPanel();
            this.LabelEnums = new Label();
            this.DataGridViewEnumMarks = new DataGridView();
            this.DataGridViewTextBoxColumnEnumValue = new DataGridViewTextBoxColumn();
            this.DataGridViewTextBoxColumnEnumName = new DataGridViewTextBoxColumn();
            this.DataGridViewTextBoxColumnEnumMark = new DataGridViewTextBoxColumn();
            this.LabelEnumMarks = new Label();
            this.ListBoxEnums = new ListBox();
            this.TableLayoutPanel2.SuspendLayout();
            ((ISupportInitialize) this.DataGridViewEnumMarks).BeginInit();
            base.SuspendLayout();
            this.TableLayoutPanel2.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            this.TableLayoutPanel2.ColumnCount = 2;
            this.TableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.TableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.TableLayoutPanel2.Controls.Add(this.LabelEnums, 0, 0);
            this.TableLayoutPanel2.Controls.Add(this.DataGridViewEnumMarks, 1, 1);
            this.TableLayoutPanel2.Controls.Add(this.LabelEnumMarks, 1, 0);
            this.TableLayoutPanel2.Controls.Add(this.ListBoxEnums, 0, 1);
            this.TableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanel2.Name = "TableLayoutPanel2";
            this.TableLayoutPanel2.RowCount = 2;
            this.TableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.TableLayoutPanel2.Size = new System.Drawing.Size(0x18a, 0xc2);
            this.TableLayoutPanel2.TabIndex = 6;
            this.LabelEnums.AutoSize = true;
            this.LabelEnums.Location = new System.Drawing.Point(3, 0);
            this.LabelEnums.Name = "LabelEnums";
            this.LabelEnums.Size = new System.Drawing.Size(0x3f, 13);
            this.LabelEnums.TabIndex = 3;
            this.LabelEnums.Text = "Parameters:";
            this.DataGridViewEnumMarks.AllowUserToAddRows = false;
            this.DataGridViewEnumMarks.AllowUserToDeleteRows = false;
            this.DataGridViewEnumMarks.AllowUserToResizeRows = false;
            this.DataGridViewEnumMarks.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            this.DataGridViewEnumMarks.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.DataGridViewEnumMarks.BackgroundColor = SystemColors.Window;
            this.DataGridViewEnumMarks.ColumnHeadersHeight = 0x12;
            this.DataGridViewEnumMarks.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            DataGridViewColumnCollection parameters = this.DataGridViewEnumMarks.Columns;
            DataGridViewColumn[] array = new DataGridViewColumn[] { this.DataGridViewTextBoxColumnEnumValue, this.DataGridViewTextBoxColumnEnumName, this.DataGridViewTextBoxColumnEnumMark };
            parameters.AddRange(array);
            this.DataGridViewEnumMarks.EditMode = DataGridViewEditMode.EditOnEnter;
            this.DataGridViewEnumMarks.Location = new System.Drawing.Point(200, 0x10);
            this.DataGridViewEnumMarks.MultiSelect = false;
            this.DataGridViewEnumMarks.Name = "DataGridViewEnumMarks";
            this.DataGridViewEnumMarks.RowHeadersVisible = false;
            this.DataGridViewEnumMarks.RowTemplate.Height = 0x12;
            this.DataGridViewEnumMarks.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.DataGridViewEnumMarks.ShowCellToolTips = false;
            this.DataGridViewEnumMarks.Size = new System.Drawing.Size(0xbf, 0xaf);
            this.DataGridViewEnumMarks.TabIndex = 2;
            this.DataGridViewEnumMarks.CellEndEdit += new DataGridViewCellEventHandler(this.DataGridViewEnumMarks_CellEndEdit);
            this.DataGridViewTextBoxColumnEnumValue.DataPropertyName = "EnumValue";
            this.DataGridViewTextBoxColumnEnumValue.HeaderText = "ColumnEnumValue";
            this.DataGridViewTextBoxColumnEnumValue.Name = "DataGridViewTextBoxColumnEnumValue";
            this.DataGridViewTextBoxColumnEnumValue.Visible = false;
            this.DataGridViewTextBoxColumnEnumName.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.DataGridViewTextBoxColumnEnumName.DataPropertyName = "EnumName";
            this.DataGridViewTextBoxColumnEnumName.HeaderText = "Value";
            this.DataGridViewTextBoxColumnEnumName.Name = "DataGridViewTextBoxColumnEnumName";
            this.DataGridViewTextBoxColumnEnumName.ReadOnly = true;
            this.DataGridViewTextBoxColumnEnumName.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.DataGridViewTextBoxColumnEnumName.Width = 40;
            this.DataGridViewTextBoxColumnEnumMark.DataPropertyName = "EnumMark";
            this.DataGridViewTextBoxColumnEnumMark.HeaderText = "Mark";
            this.DataGridViewTextBoxColumnEnumMark.Name = "DataGridViewTextBoxColumnEnumMark";
            this.DataGridViewTextBoxColumnEnumMark.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.LabelEnumMarks.AutoSize = true;
            this.LabelEnumMarks.Location = new System.Drawing.Point(200, 0);
            this.LabelEnumMarks.Name = "LabelEnumMarks";
            this.LabelEnumMarks.Size = new System.Drawing.Size(0x27, 13);
            this.LabelEnumMarks.TabIndex = 4;
            this.LabelEnumMarks.Text = "Marks:";
            this.ListBoxEnums.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            this.ListBoxEnums.FormattingEnabled = true;
            this.ListBoxEnums.IntegralHeight = false;
            this.ListBoxEnums.Location = new System.Drawing.Point(3, 0x10);
            this.ListBoxEnums.Name = "ListBoxEnums";
            this.ListBoxEnums.Size = new System.Drawing.Size(0xbf, 0xaf);
            this.ListBoxEnums.TabIndex = 1;
            this.ListBoxEnums.SelectedIndexChanged += new EventHandler(this.ListBoxEnums_SelectedIndexChanged);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.TableLayoutPanel2);
            base.Name = "SMEnumsConfigurator";
            base.Size = new System.Drawing.Size(400, 200);
            base.Load += new EventHandler(this.SMEnumsConfigurator_Load);
            this.TableLayoutPanel2.ResumeLayout(false);
            this.TableLayoutPanel2.PerformLayout();
            ((ISupportInitialize) this.DataGridViewEnumMarks).EndInit();
            base.ResumeLayout(false);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters Params
        {
            get
            {
                return this._params;
            }
            set
            {
                // Setting this property rebuilds the list straight away. Params and Enums can be
                // assigned in either order, since the list is only filled once both are set.
                this._params = value;
                this.RefreshEnumsList();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMEnums Enums
        {
            get
            {
                return this._enums;
            }
            set
            {
                this._enums = value;
                this.RefreshEnumsList();
            }
        }

        public bool NonCompactNumbering
        {
            get { return _nonCompactNumbering; }
            set { _nonCompactNumbering = value; }
        }
        private void SMEnumsConfigurator_Load(object sender, EventArgs e)
        {
            SetMultiLanguage();
        }
        /// <summary>
        /// If either source is missing, the list is left as it is and only the grid is synced to
        /// the current selection.
        /// </summary>
        private void RefreshEnumsList()
        {
            if ((_enums == null) | (_params == null))
            {
                LoadEnum();
                return;
            }

            ListBoxEnums.Items.Clear();
            MyListBoxItems items = new MyListBoxItems();
            // Each list item's key is the SMEnum itself, and LoadEnum and SaveEnum cast it back.
            // The label is the matching parameter's DisplayName. Enums with no parameter for their
            // ID, or whose parameter does not exist, are skipped.
            foreach (KeyValuePair<SMParameterId, SMEnum> enums_loopVariable in _enums)
            {
                var enm_id = enums_loopVariable.Key;
                var enm = enums_loopVariable.Value;
                var param = _params.GetItem(enm_id);
                if (param!=null && param.Exists)
                {
                    items.Add(enm, param.DisplayName);
                }
            }

            items.ToListBoxItems(ListBoxEnums.Items);
            if (ListBoxEnums.Items.Count > 0)
            {
                // Selects the first enum so the grid is never blank while entries exist. When the
                // list is empty there is no selection, and the LoadEnum call below clears the
                // grid.
                ListBoxEnums.SelectedIndex = 0;
            }
            LoadEnum();
        }

        private void LoadEnum()
        {
            if (ListBoxEnums.SelectedItem == null)
            {
                DataGridViewEnumMarks.DataSource = null;
                return;
            }

            MyListBoxItem item = (MyListBoxItem)ListBoxEnums.SelectedItem;
            SMEnum enm = (SMEnum)item.Key;
            // Records which enum is bound, so that SaveEnum writes edits back to this enum even if
            // the list selection changes later.
            _lastSelectedEnumIndex = ListBoxEnums.SelectedIndex;

            // The column names match the grids' DataPropertyName values. The int key is stored as
            // a string in EnumValue, and SaveEnum parses it back. Each name is paired with the
            // Marks entry for the same key.
            DataTable dt = new DataTable("table");
            dt.Columns.Add("EnumValue", typeof(string));
            dt.Columns.Add("EnumName", typeof(string));
            dt.Columns.Add("EnumMark", typeof(string));

            foreach (KeyValuePair<int, string> kv in enm.Names)
            {
                DataRow dr = dt.NewRow();
                dr["EnumValue"] = kv.Key;
                dr["EnumName"] = kv.Value;
                dr["EnumMark"] = enm.Marks[kv.Key];

                dt.Rows.Add(dr);
            }

            // Turning off auto-generation stops the table's columns from being added a second
            // time, so only the three designer columns bind.
            DataGridViewEnumMarks.AutoGenerateColumns = false;
            DataGridViewEnumMarks.DataSource = dt;

            // Makes the selection colours of the read-only name column match the normal grid
            // colours, so a selected name cell shows no highlight.
            DataGridViewEnumMarks.Columns[DataGridViewTextBoxColumnEnumName.Name].DefaultCellStyle.SelectionBackColor = DataGridViewEnumMarks.BackgroundColor;
            DataGridViewEnumMarks.Columns[DataGridViewTextBoxColumnEnumName.Name].DefaultCellStyle.SelectionForeColor = DataGridViewEnumMarks.ForeColor;
        }

        /// <summary>
        /// Rewrites every mark of the bound enum from the grid's table, not only the edited cell.
        /// </summary>
        private void SaveEnum()
        {
            if (_lastSelectedEnumIndex < 0)
            {
                return;
            }

            MyListBoxItem item = (MyListBoxItem)ListBoxEnums.Items[_lastSelectedEnumIndex];
            SMEnum enm = (SMEnum)item.Key;
            DataTable dt = (DataTable)DataGridViewEnumMarks.DataSource;
            foreach (DataRow dr in dt.Rows)
            {
                int enumValue = int.Parse(dr["EnumValue"].ToString());
                // An empty cell holds DBNull, which `as string` turns into null and then into an
                // empty string. Trimming then stores a mark such as "  A " as "A".
                string enumMark = dr["EnumMark"] as string ?? string.Empty;
                enm.Marks[enumValue] = enumMark.Trim();
            }
        }

        private void ListBoxEnums_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadEnum();
        }

        private void DataGridViewEnumMarks_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            SaveEnum();
        }

        /// <summary>
        /// Replaces the designer texts with strings looked up by resource key. This runs on Load,
        /// after InitializeComponent.
        /// </summary>
        private void SetMultiLanguage()
        {
            LabelEnums.Text = Localization.GetString("SMEnumsConfigurator_LabelEnums");
            LabelEnumMarks.Text = Localization.GetString("SMEnumsConfigurator_LabelEnumMarks");
            DataGridViewTextBoxColumnEnumName.HeaderText = Localization.GetString("SMEnumsConfigurator_DataGridViewTextBoxColumnEnumName");
            DataGridViewTextBoxColumnEnumName.HeaderText = Localization.GetString("SMEnumsConfigurator_DataGridViewTextBoxColumnEnumName");
        }
    }
}
