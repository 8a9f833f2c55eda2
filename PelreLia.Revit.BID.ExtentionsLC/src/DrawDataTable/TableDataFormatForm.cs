/*
 * Lets the user format the rows currently shown in a Revit data grid and then draws them as a
 * table in a drafting view. The constructor fills the text-type and view lists from the active
 * document and adds one formatting row per visible grid column. On OK, the form reads those
 * formatting rows into settings and builds the table text from them. It then creates or picks the
 * view, measures the table with the grid's Graphics, and hands everything to the drawing code. The
 * formatting rows, `_columns` and the combo boxes must stay in the same order, because later steps
 * match them up by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    /// <summary>
    /// Draws the rows shown in a grid as a table of text notes and lines in a drafting view. The
    /// user sets, per visible column, the header text, the alignment of header and text, wrapping,
    /// a total in the footer row, rounding and whether the column is left out; and for the table
    /// the text types of header, rows and footer, the row height factor, the rows per table part
    /// and the drafting view (a new one, or an existing one whose table is redrawn).
    /// </summary>
    public partial class TableDataFormatForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set when the form is used from a modeless window: the drawing then opens its own
        /// transaction. Otherwise the caller holds one open.
        /// </summary>
        public bool initTransaction4Modless = false;

        /// <summary>
        /// The source grid. Its visible rows become the table body, and its column values are read
        /// by each column's `Index`.
        /// </summary>
        private readonly System.Windows.Forms.DataGridView _dataGridView;
        private readonly ExternalCommandData _commandData;
        /// <summary>
        /// Visible source columns in display order. Entry i matches row i of the formatting grid
        /// and entry i of every settings list.
        /// </summary>
        private readonly List<DataGridViewColumn> _columns;
        /// <summary>
        /// Sorted by name in the same order as the three type combo boxes, so a combo's
        /// `SelectedIndex` indexes this list directly.
        /// </summary>
        private readonly List<TextNoteType> _textNoteTypes;
        /// <summary>
        /// Non-template drafting views sorted by name. The view combo has an extra first entry, so
        /// view i sits at combo index i + 1.
        /// </summary>
        private readonly List<ViewDrafting> _draftingViews;

        public TableDataFormatForm(System.Windows.Forms.DataGridView dataGridView, ExternalCommandData commandData)
            : this(dataGridView, commandData, null)
        {
        }

        public TableDataFormatForm(System.Windows.Forms.DataGridView dataGridView, ExternalCommandData commandData, string caption)
        {
            InitializeComponent();
            // Localized texts are applied first, so an explicit caption set below replaces the
            // localized form title.
            Localization.SetControlsText(this);
            if (!string.IsNullOrEmpty(caption))
            {
                Text = caption;
            }
            _dataGridView = dataGridView;
            _commandData = commandData;
            Document document = commandData.Application.ActiveUIDocument.Document;

            _textNoteTypes = new FilteredElementCollector(document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().OrderBy(x => x.Name).ToList();
            foreach (TextNoteType textNoteType in _textNoteTypes)
            {
                comboBoxHeaderType.Items.Add(textNoteType.Name);
                comboBoxTextType.Items.Add(textNoteType.Name);
                comboBoxFooterType.Items.Add(textNoteType.Name);
            }
            if (_textNoteTypes.Count > 0)
            {
                comboBoxHeaderType.SelectedIndex = 0;
                comboBoxTextType.SelectedIndex = 0;
                comboBoxFooterType.SelectedIndex = 0;
            }

            _draftingViews = new FilteredElementCollector(document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().Where(x => !x.IsTemplate).OrderBy(x => x.Name).ToList();
            comboBoxDraftingView.Items.Add("<" + Localization.GetString("globalCaptionNewDraftingView") + ">");
            foreach (ViewDrafting view in _draftingViews)
            {
                comboBoxDraftingView.Items.Add(view.Name);
            }
            comboBoxDraftingView.SelectedIndex = 0;
            // The default name for a new drafting view is the form's title, which is the caption
            // when one was given.
            textBoxDraftingViewName.Text = Text;

            _columns = dataGridView.Columns.Cast<DataGridViewColumn>().Where(x => x.Visible).OrderBy(x => x.DisplayIndex).ToList();
            foreach (DataGridViewColumn column in _columns)
            {
                bool numeric = IsNumeric(column.ValueType);
                // Each visible column gets a formatting row with its header text, left alignments,
                // unchecked flags and 2 as the last value.
                int index = dataGridViewFormatting.Rows.Add(column.HeaderText, "Left", "Left", false, false, false, false, 2);
                // The total checkbox can only be edited for numeric columns.
                // `GetFormattingSettings` later reads `!ReadOnly` back as the column's numeric
                // flag.
                dataGridViewFormatting.Rows[index].Cells[ColumnTotal.Index].ReadOnly = !numeric;
            }
        }

        private static bool IsNumeric(Type type)
        {
            // Nullable types are unwrapped first, so `int?` counts as numeric just like `int`.
            // Only these six types count; for example, `byte` does not.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(double) || type == typeof(float) || type == typeof(decimal) || type == typeof(int) || type == typeof(long) || type == typeof(short);
        }

        private void comboBoxDraftingView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The name box is used only when the first entry, "new drafting view", is selected.
            // For an existing view its own name is kept.
            textBoxDraftingViewName.Enabled = comboBoxDraftingView.SelectedIndex == 0;
        }

        private List<DataFormattingSettings> GetFormattingSettings()
        {
            var settings = new List<DataFormattingSettings>();
            // Formatting row i is read for source column i. This relies on the constructor having
            // added the rows in `_columns` order.
            for (int i = 0; i < _columns.Count; i++)
            {
                DataGridViewRow row = dataGridViewFormatting.Rows[i];
                // Horizontal orientation is fixed for every column, and the hidden flag is kept in
                // the settings rather than filtering the list here.
                settings.Add(new DataFormattingSettings(
                    (bool)row.Cells[ColumnWrapHeader.Index].Value,
                    (bool)row.Cells[ColumnWrapText.Index].Value,
                    Convert.ToString(row.Cells[ColumnHeaderText.Index].Value),
                    "Horizontal",
                    Convert.ToString(row.Cells[ColumnAlignment.Index].Value),
                    Convert.ToString(row.Cells[ColumnTextAlignment.Index].Value),
                    (bool)row.Cells[ColumnTotal.Index].Value,
                    (bool)row.Cells[ColumnHidden.Index].Value,
                    !row.Cells[ColumnTotal.Index].ReadOnly,
                    Convert.ToInt32(row.Cells[ColumnRounding.Index].Value)));
            }
            return settings;
        }

        private static string FormatValue(object value, int rounding)
        {
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }
            // Only floating-point and decimal values are rounded, for example 3.14159 with
            // rounding 2 gives "3.14". Integers and text are converted as they are. `Math.Round`
            // throws when the number of digits is outside 0 to 15.
            if (value is double || value is float || value is decimal)
            {
                return Math.Round(Convert.ToDouble(value), rounding).ToString(CultureInfo.CurrentCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Header row, one row per visible grid row, and a footer row with the column totals; each
        /// row holds the columns that are not left out.
        /// </summary>
        private List<List<string>> GetTableData(List<DataFormattingSettings> settings)
        {
            var allRows = new List<List<string>>();
            // One running sum per source column. Only columns with `calculateTotal` set add to it.
            var totals = new double[_columns.Count];
            foreach (DataGridViewRow gridRow in _dataGridView.Rows)
            {
                // Rows hidden in the grid and the grid's empty new-row placeholder are not drawn.
                if (!gridRow.Visible || gridRow.IsNewRow)
                {
                    continue;
                }
                var values = new List<string>();
                for (int i = 0; i < _columns.Count; i++)
                {
                    object value = gridRow.Cells[_columns[i].Index].Value;
                    values.Add(FormatValue(value, settings[i].roundingNumber));
                    // Empty cells are skipped, so a column with values 2, empty and 3 totals 5.
                    if (settings[i].calculateTotal && value != null && value != DBNull.Value)
                    {
                        totals[i] += Convert.ToDouble(value);
                    }
                }
                allRows.Add(values);
            }
            var footer = new List<string>();
            for (int i = 0; i < _columns.Count; i++)
            {
                // The sum is rounded like the column's cells. Columns without a total get an empty
                // footer cell.
                footer.Add(settings[i].calculateTotal ? FormatValue(totals[i], settings[i].roundingNumber) : string.Empty);
            }
            allRows.Add(footer);

            var data = new List<List<string>>();
            // The header is built from the settings alone. Each body row and the footer are then
            // built by their index into `allRows`.
            data.Add(TextAndHeaderDataWrapProcessing.PopulateHeaderData(settings));
            for (int i = 0; i < allRows.Count; i++)
            {
                data.Add(TextAndHeaderDataWrapProcessing.PopulateTextData(allRows, i, settings));
            }
            return data;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            List<DataFormattingSettings> settings = GetFormattingSettings();
            List<DataFormattingSettings> shownSettings = settings.Where(x => !x.hidden).ToList();
            // Nothing is drawn when every column is left out, or when the document has no text
            // note types to pick.
            if (shownSettings.Count == 0 || _textNoteTypes.Count == 0)
            {
                MessageBox.Show(this, Localization.GetString("messageNothingToDraw"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            double rowHeightFactor;
            // The factor is parsed in the current culture and must be greater than zero. For
            // example, "1,5" is accepted where the comma is the decimal separator.
            if (!double.TryParse(textBoxRowHeightFactor.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out rowHeightFactor) || rowHeightFactor <= 0)
            {
                MessageBox.Show(this, Localization.GetString("messageValueNotValid"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxRowHeightFactor.Focus();
                return;
            }

            List<List<string>> data = GetTableData(settings);
            // A part holds the header and at most this many rows; the whole table fits in one part
            // when it is set to 0 or to more rows than there are.
            int rowsPerTable = (int)numericUpDownRowsPerTable.Value;
            // `data.Count - 1` counts the body rows plus the footer, without the header. For 10
            // grid rows that is 11, so both 0 and 20 become 11.
            if (rowsPerTable <= 0 || rowsPerTable > data.Count - 1)
            {
                rowsPerTable = data.Count - 1;
            }

            Document document = _commandData.Application.ActiveUIDocument.Document;
            // Each combo's index maps into `_textNoteTypes`, because the items were added in that
            // list's order.
            var tableTextTypes = new TableTextTypes(_textNoteTypes[comboBoxHeaderType.SelectedIndex],
                                                    _textNoteTypes[comboBoxTextType.SelectedIndex],
                                                    _textNoteTypes[comboBoxFooterType.SelectedIndex]);

            // Index 0 is the "new drafting view" entry, so any higher index selects the existing
            // view at index - 1.
            bool update = comboBoxDraftingView.SelectedIndex > 0;
            Autodesk.Revit.DB.View view;
            string draftingName;
            if (update)
            {
                view = _draftingViews[comboBoxDraftingView.SelectedIndex - 1];
                draftingName = view.Name;
            }
            else
            {
                draftingName = textBoxDraftingViewName.Text;
                // A transaction is opened here only for modeless use. Otherwise the view is
                // created inside the caller's open transaction.
                Transaction transaction = null;
                if (initTransaction4Modless)
                {
                    transaction = new Transaction(document, Text);
                    transaction.Start();
                }
                ViewDrafting viewDrafting = document.Create.NewViewDrafting();
                try
                {
                    viewDrafting.Name = draftingName;
                }
                catch (Exception)
                {
                    // The name is taken: the view keeps the name Revit gave it.
                }
                if (transaction != null)
                {
                    transaction.Commit();
                }
                view = viewDrafting;
            }

            TableDimensions tableDimensions;
            // The grid's Graphics is used to measure the text and is disposed as soon as the sizes
            // are computed.
            using (Graphics graphics = _dataGridView.CreateGraphics())
            {
                // The factor is passed as text, formatted in the same culture it was parsed in.
                // Only the settings of columns that are not left out are passed.
                tableDimensions = FindColumnsWidths.calculateTableDimmensions(document, graphics, data, tableTextTypes,
                    rowHeightFactor.ToString(CultureInfo.CurrentCulture), rowsPerTable, true, shownSettings);
            }

            // The alignment lists are built from all settings, while the sizes and the last
            // settings argument use only the columns shown.
            InitializeTable.DrawDataTable(_commandData, update, view, draftingName, data,
                PopulateAlignmentSettings.PopulateAlignmentSettingsForHeaders(settings),
                PopulateAlignmentSettings.PopulateAlignmentSettingsForText(settings),
                tableTextTypes, checkBoxWrap.Checked, rowHeightFactor, rowsPerTable, tableDimensions, shownSettings,
                initTransaction4Modless);

            // The form closes with OK only after the table has been drawn. Every earlier return
            // leaves it open.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
