/*
 * Runs a two-grid picker. The left grid lists parameters from allParameters, or from
 * commonParameters when the checkbox is ticked, leaving out any already chosen. The right grid
 * lists the chosen parameters in their chosen order. Both grids are bound to DataTables with the
 * same six columns, so a row moves between them by copying its values column by column. The
 * parameterized constructor stores its inputs and calls InitDataSources, which fills both tables
 * and then DisplayAvailableList. Load sets the move-button states, the window position and the
 * column widths. OK rebuilds selectedParameters from the right grid's row order, which callers
 * read through SelectedParameters.
 */
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
#region

    public partial class SelectElementsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Backing table for dgAvailable. DisplayAvailableList refills it and the add and remove
        /// handlers edit it.
        /// </summary>
        protected System.Data.DataTable available;
        /// <summary>
        /// Backing table for dgSelected. Its row order is the order that OK writes back into
        /// selectedParameters.
        /// </summary>
        protected System.Data.DataTable selected;

        #region .ctor(s)

        /// <summary>
        /// Both constructors run this body. The localized texts are skipped in the designer, and a
        /// failed lookup for the Add and Remove labels leaves the designer's texts in place.
        /// </summary>
        public SelectElementsForm() {
            InitializeComponent();

            if (!DesignMode) {
                Ac.Mui.Localization.SetControlsText(this);

                try {
                    buttonAdd.Text = Ac.Mui.Localization.GetString("SMMarkConfigurator_ButtonAdd");
                    buttonRemove.Text = Ac.Mui.Localization.GetString("SMMarkConfigurator_ButtonRemove");
                } catch {
                }
            }
        }

        /// <summary>
        /// selectedParameters may be null, which gives an empty right grid. allParameters and
        /// commonParameters are used without null checks by the listing and gray-marking code.
        /// </summary>
        public SelectElementsForm(System.Collections.Generic.Dictionary<string, ParameterInfo> allParameters,
                                  System.Collections.Generic.Dictionary<string, ParameterInfo> commonParameters,
                                  System.Collections.Generic.List<ParameterInfo> selectedParameters)
            : this() {
            // The available list is shown in key order. If building the sorted copy throws, the
            // caller's dictionary is used as given.
            try {
                this.allParameters = allParameters
                    .OrderBy(kv => kv.Key)
                    .ToDictionary(k => k.Key, k => k.Value);
            } catch {
                this.allParameters = allParameters;
            }
            this.commonParameters = commonParameters;
            this.selectedParameters = selectedParameters;
            // The grids' handles are made before their data is bound: a grid bound without a
            // handle is bound again when its handle is made, which drops the column settings.
            System.IntPtr handle = dgSelected.Handle;
            handle = dgAvailable.Handle;
            // The grids must have handles before this call, and it must come before Load so that
            // the columns exist when SetResizebleColumnsByMaxCellWidth sizes them.
            InitDataSources();
        }

        #endregion

        /// <summary>
        /// Fills both tables and binds them. Grid columns are generated from the DataTable columns
        /// when binding, so the sort modes, visibility and headers below can only be set after
        /// DataSource is assigned.
        /// </summary>
        private void InitDataSources() {
            available = new System.Data.DataTable();
            selected = new System.Data.DataTable();

            available.Columns.Add("ParameterInfo", typeof(ParameterInfo));
            available.Columns.Add("Description", typeof(string));
            available.Columns.Add("Name", typeof(string));
            available.Columns.Add("Group", typeof(string));
            available.Columns.Add("Type", typeof(string));
            available.Columns.Add("Gray", typeof(bool));

            selected.Columns.Add("ParameterInfo", typeof(ParameterInfo));
            selected.Columns.Add("Description", typeof(string));
            selected.Columns.Add("Name", typeof(string));
            selected.Columns.Add("Group", typeof(string));
            selected.Columns.Add("Type", typeof(string));
            selected.Columns.Add("Gray", typeof(bool));

            // Each chosen parameter gets one row. The Description column holds the localized text
            // when mlCode is set, otherwise the raw Name. For example, a type parameter with no
            // mlCode shows its Name and "Type".
            if (selectedParameters != null) {
                foreach (var param in selectedParameters) {
                    var row = selected.NewRow();
                    row["ParameterInfo"] = param;
                    if (string.IsNullOrEmpty(param.mlCode)) {
                        row["Description"] = param.Name;
                    } else {
                        row["Description"] = Ac.Mui.Localization.GetString(param.mlCode);
                    }
                    row["Name"] = param.Name;
                    row["Group"] = param.Group;
                    if (param.Instance) {
                        row["Type"] = "Instance";
                    } else {
                        row["Type"] = "Type";
                    }

                    // This is a default only. The loop below sets the real flag once the grid
                    // exists.
                    row["Gray"] = false;

                    selected.Rows.Add(row);
                }
            }
            dgSelected.DataSource = selected;

            //параметры классификатор аттрибутов в серый цвет
            foreach (System.Windows.Forms.DataGridViewRow row in dgSelected.Rows) {
                // A chosen parameter whose Name is not a key of allParameters gets Gray = true,
                // which makes dgSelected_CellFormatting paint its row light gray. Writing the cell
                // updates the bound row's Gray value.
                var name = (string)row.Cells["Name"].Value;
                if (allParameters.Keys.Contains(name)) {
                    row.Cells["Gray"].Value = false;
                } else {
                    row.Cells["Gray"].Value = true;
                }
            }

            // Called after dgSelected is filled, because DisplayAvailableList hides parameters
            // whose names are in selectedParameters.
            DisplayAvailableList();

            // With Programmatic sort mode, clicking a header does not reorder the rows, so the
            // user's Move Up and Move Down order is kept.
            dgSelected.Columns["Name"].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            dgSelected.Columns["Group"].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            dgSelected.Columns["Type"].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // Gray, Name and ParameterInfo stay in the tables for lookup and row copying but are
            // hidden. The user sees Description, Group and Type.
            dgSelected.Columns["Gray"].Visible = false;
            dgSelected.Columns["Description"].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            dgSelected.Columns["Name"].Visible = false;
            dgSelected.Columns["ParameterInfo"].Visible = false;

            dgAvailable.Columns["Name"].Visible = false;
            dgAvailable.Columns["ParameterInfo"].Visible = false;
            SetMultilanguage();
        }

        /// <summary>
        /// Gives the visible columns of both grids the same localized headers.
        /// </summary>
        private void SetMultilanguage() {
            SetColumnMultilanguage("Description", "globalCaptionName");
            SetColumnMultilanguage("Group", "globalCaptionGroup");
            SetColumnMultilanguage("Type", "globalCaptionType");
        }

        /// <summary>
        /// The same text goes to both grids. A failed lookup or a missing column is logged and
        /// leaves the existing headers unchanged.
        /// </summary>
        private void SetColumnMultilanguage(string columnName, string mlCode) {
            try {
                var colText = Ac.Mui.Localization.GetString(mlCode);
                dgAvailable.Columns[columnName].HeaderText = colText;
                dgSelected.Columns[columnName].HeaderText = colText;
            } catch (System.Exception exc) {
                Utilities.DebugUtilities.WriteLine(" SetColumnMultilanguage(string columnName, string mlCode)  ", exc);
            }
        }

        /// <summary>
        /// Rebuilds the available table from scratch. Call it after selectedParameters is current,
        /// or parameters the user just moved will show on both sides.
        /// </summary>
        private void DisplayAvailableList() {
            available.Clear();

            System.Collections.Generic.IEnumerable<ParameterInfo> parameters;
            if (checkBoxCommonParameters.Checked) {
                parameters = commonParameters.Values;
            } else {
                parameters = allParameters.Values;
            }

            foreach (var param in parameters) {
                // The match is by Name, so a parameter is hidden here if any chosen parameter has
                // the same Name, even when it is a different ParameterInfo object.
                var canAdd = true;

                if (selectedParameters != null) {
                    foreach (var selectedParam in selectedParameters) {
                        if (selectedParam.Name == param.Name) {
                            canAdd = false;
                            break;
                        }
                    }
                }

                if (canAdd) {
                    var drRow = available.NewRow();
                    drRow["ParameterInfo"] = param;
                    if (string.IsNullOrEmpty(param.mlCode)) {
                        drRow["Description"] = param.Name;
                    } else {
                        drRow["Description"] = Ac.Mui.Localization.GetString(param.mlCode);
                    }
                    drRow["Name"] = param.Name;
                    drRow["Group"] = param.Group;
                    if (param.Instance) {
                        drRow["Type"] = "Instance";
                    } else {
                        drRow["Type"] = "Type";
                    }
                    drRow["Gray"] = false;

                    available.Rows.Add(drRow);
                }
            }
            // Keeps the user's current sort order. On the first call DataSource is still null, so
            // the cast throws, the exception is swallowed, and sort stays empty.
            var sort = string.Empty;
            try {
                sort = ((System.Data.DataTable)dgAvailable.DataSource).DefaultView.Sort;
            } catch {
            }

            dgAvailable.DataSource = available;
            dgAvailable.Columns["Gray"].Visible = false;

            // The default order is by Description, ascending. A saved user sort, if any, is then
            // applied over it.
            dgAvailable.Sort(dgAvailable.Columns["Description"], System.ComponentModel.ListSortDirection.Ascending);

            try {
                if (!string.IsNullOrWhiteSpace(sort)) {
                    ((System.Data.DataTable)dgAvailable.DataSource).DefaultView.Sort = sort;
                }
                // Puts the cursor on the first row. When the list is empty, Rows[0] throws and the
                // catch leaves nothing selected.
                dgAvailable.ClearSelection();

                dgAvailable.Rows[0].Selected = true;
                dgAvailable.CurrentCell = dgAvailable.Rows[0].Cells["Description"];
            } catch {
            }
        }

        //попытка растянуть столбцы по содержимому ячеек
        private void SetResizebleColumnsByMaxCellWidth() {
            // Measures each available column under AllCells sizing and then switches sizing off,
            // so the widths are fixed and the user can resize them. The same widths are copied to
            // dgSelected by index. This works because both tables have the same columns in the
            // same order.
            var columnsWidth = new System.Collections.Generic.List<int>();
            dgAvailable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dgAvailable.AutoResizeColumns(System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells);

            for (var i = 0; i < available.Columns.Count; i++) {
                dgAvailable.AutoResizeColumn(i);
                columnsWidth.Add(dgAvailable.Columns[i].Width);
            }
            dgAvailable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.None;
            for (var i = 0; i < available.Columns.Count; i++) {
                dgAvailable.Columns[i].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
                dgAvailable.Columns[i].Width = columnsWidth[i];
            }
            dgSelected.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.None;
            for (var i = 0; i < selected.Columns.Count; i++) {
                if (i < columnsWidth.Count) {
                    dgSelected.Columns[i].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
                    dgSelected.Columns[i].Width = columnsWidth[i];
                }
            }
        }

        /// <summary>
        /// Copies only the columns that both rows' tables share, matched by name. Any other columns
        /// in newRow keep their defaults.
        /// </summary>
        protected void InitRowData(ref System.Data.DataRow newRow, ref System.Data.DataRow oldRow) {
            foreach (System.Data.DataColumn dc in newRow.Table.Columns) {
                if (oldRow.Table.Columns.Contains(dc.ColumnName)) {
                    newRow[dc.ColumnName] = oldRow[dc.ColumnName];
                }
            }
        }

        /// <summary>
        /// True only when something is selected and no selected row is already at the top (index
        /// 0). For example, selecting rows 0 and 3 gives false.
        /// </summary>
        protected virtual bool CanMoveUp() {
            var result = false;

            if (dgSelected.SelectedRows.Count == 0) {
                result = false;
            } else {
                foreach (System.Windows.Forms.DataGridViewRow row in dgSelected.SelectedRows) {
                    if (row.Index == 0) {
                        result = false;
                        break;
                    }

                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// The same rule as CanMoveUp, checked against the last row, which is RowCount - 1.
        /// </summary>
        protected virtual bool CanMoveDown() {
            var result = false;

            if (dgSelected.SelectedRows.Count == 0) {
                result = false;
            } else {
                foreach (System.Windows.Forms.DataGridViewRow row in dgSelected.SelectedRows) {
                    if (row.Index == dgSelected.RowCount - 1) {
                        result = false;
                        break;
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Each selected row is moved up one place by copying it, deleting the original and
        /// inserting the copy one index higher up.
        /// </summary>
        protected virtual void btMoveUp_Click(object sender, System.EventArgs e) {
            if (CanMoveUp()) {
                var minIndex = dgSelected.SelectedRows[0].Index;
                for (var i = 0; i < dgSelected.SelectedRows.Count; i++) {
                    if (minIndex > dgSelected.SelectedRows[i].Index) {
                        minIndex = dgSelected.SelectedRows[i].Index;
                    }
                }
                var indexes = new System.Collections.Generic.List<int>();
                foreach (System.Windows.Forms.DataGridViewRow row in dgSelected.SelectedRows) {
                    indexes.Add(row.Index);
                }
                // Indexes are processed in ascending order, so each row lands above its neighbour
                // before the next row moves. For example, rows 2 and 3 go to 1 and then to 2, and
                // the block keeps its internal order.
                indexes.Sort();

                foreach (var index in indexes) {
                    var oldRow = selected.Rows[index];
                    var newRow = selected.NewRow();
                    foreach (System.Data.DataColumn dc in oldRow.Table.Columns) {
                        newRow[dc.ColumnName] = oldRow[dc.ColumnName];
                    }
                    oldRow.Delete();
                    selected.Rows.InsertAt(newRow, index - 1);
                }

                // The selection is set again at the new positions so that pressing Move Up again
                // moves the same rows.
                dgSelected.ClearSelection();
                foreach (var index in indexes) {
                    dgSelected.Rows[index - 1].Selected = true;
                }

                dgSelected.FirstDisplayedScrollingRowIndex = minIndex - 1;
            }
        }

        /// <summary>
        /// Mirrors btMoveUp_Click, inserting each copy one index lower down.
        /// </summary>
        protected virtual void btMoveDown_Click(object sender, System.EventArgs e) {
            if (CanMoveDown()) {
                var maxIndex = dgSelected.SelectedRows[0].Index;
                for (var i = 0; i < dgSelected.SelectedRows.Count; i++) {
                    if (maxIndex > dgSelected.SelectedRows[i].Index) {
                        maxIndex = dgSelected.SelectedRows[i].Index;
                    }
                }

                var indexes = new System.Collections.Generic.List<int>();
                foreach (System.Windows.Forms.DataGridViewRow row in dgSelected.SelectedRows) {
                    indexes.Add(row.Index);
                }

                // Rows are moved bottom-first. For example, rows 4 and 5 go to 6 and then to 5, so
                // a moved row never lands on one that has not moved yet.
                indexes = indexes.OrderByDescending(x => x).ToList();

                foreach (var index in indexes) {
                    var oldRow = selected.Rows[index];
                    var newRow = selected.NewRow();
                    foreach (System.Data.DataColumn dc in oldRow.Table.Columns) {
                        newRow[dc.ColumnName] = oldRow[dc.ColumnName];
                    }
                    oldRow.Delete();
                    selected.Rows.InsertAt(newRow, index + 1);
                }

                dgSelected.ClearSelection();
                foreach (var index in indexes) {
                    dgSelected.Rows[index + 1].Selected = true;
                }

                dgSelected.FirstDisplayedScrollingRowIndex = maxIndex + 1;
            }
        }

        /// <summary>
        /// Keeps the move buttons in step with the current selection. It also runs on Load and
        /// after each Add.
        /// </summary>
        protected void dgSelected_SelectionChanged(object sender, System.EventArgs e) {
            if (CanMoveUp()) {
                buttonMoveUp.Enabled = true;
            } else {
                buttonMoveUp.Enabled = false;
            }
            if (CanMoveDown()) {
                buttonMoveDown.Enabled = true;
            } else {
                buttonMoveDown.Enabled = false;
            }
        }

        private void SelectElementsForm_Load(object sender, System.EventArgs e) {
            dgSelected_SelectionChanged(sender, e); //активация-дезактивация кнопок вврех-вниз
            SetPosition();

            // Runs on Load, after the tables are bound and filled, so the widths come from real
            // cell contents.
            SetResizebleColumnsByMaxCellWidth();
        }

        /// <summary>
        /// Reads rows from the grid, not the table, so the list follows the displayed order that
        /// the user set with Move Up and Move Down.
        /// </summary>
        private void UpdateSelectedParameters() {
            selectedParameters = new System.Collections.Generic.List<ParameterInfo>();
            var pNames = new System.Collections.Generic.HashSet<string>();
            foreach (System.Windows.Forms.DataGridViewRow row in dgSelected.Rows) {
                var dataRow = ((System.Data.DataRowView)row.DataBoundItem).Row;
                if (!pNames.Contains((string)dataRow["Name"])) {
                    selectedParameters.Add(dataRow["ParameterInfo"] as ParameterInfo);
                } else {
                    pNames.Add((string)dataRow["Name"]);
                }
            }
        }

        /// <summary>
        /// The list is rebuilt before the dialog closes, so callers read the final order through
        /// SelectedParameters.
        /// </summary>
        private void btOK_Click(object sender, System.EventArgs e) {
            UpdateSelectedParameters();
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, System.EventArgs e) {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// selectedParameters must be refreshed first, because DisplayAvailableList uses it to
        /// leave out chosen parameters when switching between the common and the full list.
        /// </summary>
        private void cbCommon_Click(object sender, System.EventArgs e) {
            UpdateSelectedParameters();
            DisplayAvailableList();
        }

        /// <summary>
        /// Both grids send their CellFormatting events here. The event fires for every cell, and
        /// the whole row turns gray when its hidden Gray value is true.
        /// </summary>
        protected virtual void dgSelected_CellFormatting(object sender, System.Windows.Forms.DataGridViewCellFormattingEventArgs e) {
            var grid = (System.Windows.Forms.DataGridView)sender;
            // While the grid rebinds (its columns removed and generated again) Gray may be gone.
            if (!grid.Columns.Contains("Gray")) {
                return;
            }
            var value = (bool)grid.Rows[e.RowIndex].Cells["Gray"].Value;
            if (value) {
                e.CellStyle.BackColor = System.Drawing.Color.LightGray;
            }
        }

        /// <summary>
        /// locationX of 0 is treated as no saved position. The first form opens at (100, 100) with
        /// its designer size. Later forms reuse the static position and size saved by FormClosing.
        /// </summary>
        private void SetPosition() {
            if (locationX != 0) {
                Location = new System.Drawing.Point(locationX, locationY);
                Size = new System.Drawing.Size(width, height);
            } else {
                Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// The position and size are kept in static fields, so they last beyond this instance and
        /// are reused by the next form's SetPosition.
        /// </summary>
        private void SelectElementsForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            locationX = Location.X;
            locationY = Location.Y;
            height = Height;
            width = Width;
        }

        /// <summary>
        /// Left empty here. It is virtual so that derived forms can react to edits in dgSelected.
        /// </summary>
        protected virtual void dgSelected_CellBeginEdit(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e) {
        }

        protected virtual void dgSelected_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e) {
        }

        /// <summary>
        /// Clicking Add and double-clicking a row of dgAvailable lead to the same method.
        /// </summary>
        protected virtual void btAdd_Click(object sender, System.EventArgs e) {
            AddAvailableParameterToSelectedParameters(sender, e);
        }

        private void dgAvailable_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e) {
            AddAvailableParameterToSelectedParameters(sender, e);
        }

        /// <summary>
        /// Clicking Remove and double-clicking a row of dgSelected lead to the same method.
        /// </summary>
        protected virtual void btRemove_Click(object sender, System.EventArgs e) {
            RemoveParameterFromSelectedParameters();
        }

        private void dgSelected_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e) {
            RemoveParameterFromSelectedParameters();
        }
    }

    #endregion
}
