/*
 * Shows an SMMark as grid rows, one per part, and writes edits back into that same SMMark object.
 * Setting Mark, AllParameters or UsedParameters rebuilds the grid through RefreshGrid, and each
 * committed cell edit runs SaveGrid, which clears the mark and rebuilds it from the rows. The
 * _loading flag stops SaveGrid from running while RefreshGrid rewrites the rows. UsedParameters
 * fills the parameter drop-down and supplies the parameter for new parts, while AllParameters
 * serves only as a fallback when a name is looked up. UsedParameters adds a first part to an empty
 * mark, so setting Mark afterwards replaces that part.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls
{
    /// <summary>
    /// Edits the parts of the mark (prefix, parameter value, suffix, padding, start number,
    /// letters). The mark given in is edited in place.
    /// </summary>
    public partial class SMMarkConfigurator : UserControl
    {
        /// <summary>
        /// After Mark is set, this holds the caller's own object; SaveGrid clears and refills it,
        /// so the caller sees every edit without reading Mark again.
        /// </summary>
        private SMMark _mark = new SMMark();
        private SMParameter _parameter;
        private SMParameters _allParameters = new SMParameters();
        private SMParameters _usedParameters = new SMParameters();
        /// <summary>
        /// True while RefreshGrid rewrites rows; any grid event raised then makes SaveGrid return
        /// at once instead of rebuilding _mark from a partly filled grid.
        /// </summary>
        private bool _loading;

        public SMMarkConfigurator()
        {
            InitializeComponent();
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMMark Mark
        {
            get { return _mark; }
            set
            {
                // A null value becomes an empty mark, so the loops over _mark never meet null.
                _mark = value ?? new SMMark();
                RefreshGrid();
            }
        }

        /// <summary>
        /// The parameter the mark is written to.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameter Parameter
        {
            get { return _parameter; }
            set
            {
                _parameter = value;
                labelParameterValue.Text = value != null ? value.InternalName : "";
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters AllParameters
        {
            get { return _allParameters; }
            set
            {
                _allParameters = value ?? new SMParameters();
                RefreshGrid();
            }
        }

        /// <summary>
        /// The parameters a mark part may show: the number, the sub-number and the criteria in use.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters UsedParameters
        {
            get { return _usedParameters; }
            set
            {
                // A null value becomes an empty collection; a mark that is still empty then gets
                // one part using the first used parameter, with no padding, a start of 1, and no
                // prefix, suffix or letters.
                _usedParameters = value ?? new SMParameters();
                // A new mark starts with the running number.
                if (_mark.Count == 0 && _usedParameters.Count > 0)
                    _mark.Add(new SMMarkPart(_usedParameters[0], 0, 1, "", "", false));
                RefreshGrid();
            }
        }

        /// <summary>
        /// Matches on DisplayName, searching the used parameters first and then all parameters. The
        /// first match wins, so a name present in both lists resolves to the used one; no match
        /// gives null.
        /// </summary>
        private SMParameter FindParameter(string displayName)
        {
            foreach (SMParameter p in _usedParameters)
                if (p != null && p.DisplayName == displayName)
                    return p;
            foreach (SMParameter p in _allParameters)
                if (p != null && p.DisplayName == displayName)
                    return p;
            return null;
        }

        /// <summary>
        /// The drop-down gets the used names plus any names that parts already hold, without
        /// duplicates, so every row's value is in Items; a DataGridViewComboBoxColumn raises
        /// DataError for a value outside them.
        /// </summary>
        private void RefreshGrid()
        {
            _loading = true;
            try
            {
                ColumnParameter.Items.Clear();
                foreach (SMParameter p in _usedParameters)
                    if (p != null && !ColumnParameter.Items.Contains(p.DisplayName))
                        ColumnParameter.Items.Add(p.DisplayName);
                foreach (SMMarkPart part in _mark)
                    if (part.Parameter != null && !ColumnParameter.Items.Contains(part.Parameter.DisplayName))
                        ColumnParameter.Items.Add(part.Parameter.DisplayName);

                dataGridViewParts.Rows.Clear();
                // Row values follow the column order (prefix, parameter name, suffix, digits,
                // start, letters), so row i shows part i, which buttonRemove_Click relies on.
                foreach (SMMarkPart part in _mark)
                    dataGridViewParts.Rows.Add(part.Prefix, part.Parameter != null ? part.Parameter.DisplayName : null, part.Suffix, part.Spaces, part.StartNr, part.Letters);
            }
            finally
            {
                // Reset in finally, so an exception while filling the grid cannot leave SaveGrid
                // switched off.
                _loading = false;
            }
        }

        /// <summary>
        /// Rebuilds the mark from the grid rows; rows without a parameter are left out.
        /// </summary>
        private void SaveGrid()
        {
            if (_loading)
                return;
            // Rebuilt from scratch, so parts come back in row order, and a row whose parameter
            // name matches nothing drops out of the mark.
            _mark.Clear();
            foreach (DataGridViewRow row in dataGridViewParts.Rows)
            {
                if (row.IsNewRow)
                    continue;
                SMParameter parameter = FindParameter(Convert.ToString(row.Cells[ColumnParameter.Index].Value));
                if (parameter == null)
                    continue;
                int spaces, startNr;
                // A digits cell that does not parse, such as "abc" or an empty cell, gives 0,
                // because TryParse sets the out value to 0 when it fails.
                int.TryParse(Convert.ToString(row.Cells[ColumnSpaces.Index].Value), out spaces);
                // A start cell that does not parse falls back to 1, so "" gives 1 and "5" gives 5.
                if (!int.TryParse(Convert.ToString(row.Cells[ColumnStartNr.Index].Value), out startNr))
                    startNr = 1;
                // Only a boxed true counts; a null cell in a fresh row reads as false.
                bool letters = row.Cells[ColumnLetters.Index].Value is bool && (bool)row.Cells[ColumnLetters.Index].Value;
                _mark.Add(new SMMarkPart(parameter, spaces, startNr,
                    Convert.ToString(row.Cells[ColumnPrefix.Index].Value) ?? "",
                    Convert.ToString(row.Cells[ColumnSuffix.Index].Value) ?? "", letters));
            }
        }

        private void dataGridViewParts_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            SaveGrid();
        }

        /// <summary>
        /// Commits as soon as a cell turns dirty, so a checkbox or drop-down change raises
        /// CellValueChanged and reaches SaveGrid at once rather than when the cell loses focus.
        /// </summary>
        private void dataGridViewParts_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridViewParts.IsCurrentCellDirty)
                dataGridViewParts.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // A new part takes the first used parameter with the same defaults that UsedParameters
            // uses; when there are no used parameters, or the first one is null, nothing is added.
            SMParameter parameter = _usedParameters.Count > 0 ? _usedParameters[0] : null;
            if (parameter == null)
                return;
            _mark.Add(new SMMarkPart(parameter, 0, 1, "", "", false));
            RefreshGrid();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // The row index is used as the part index; the check returns when there is no current
            // row or it lies past the last part.
            if (dataGridViewParts.CurrentRow == null || dataGridViewParts.CurrentRow.Index >= _mark.Count)
                return;
            _mark.RemoveAt(dataGridViewParts.CurrentRow.Index);
            RefreshGrid();
        }
    }
}
