/*
 * Lists elements in a bound `DataTable` and narrows the view with the stored filters; the user can
 * then pick rows. On Load, or when new settings arrive after Load, `RefreshData` rebuilds the
 * table. It adds hidden columns holding each row's `ElementInfoCS` and `Element`, plus one text
 * column per filtering field and a level-section column. `ApplyFilters` joins the row filters of
 * all stored filters into the view's `RowFilter`. The add, remove and clear buttons change
 * `_settings.FilterSettings.dataFilters` and reapply that filter. OK gathers the rows'
 * `ElementInfoCS` objects and saves the settings to `_settingsPath`.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.ElementsFilter
{
    /// <summary>
    /// Element filter dialog: lists the elements of the active document by the chosen fields and
    /// shows those matching any of the filters; an element spanning several levels has a row per
    /// level section. A filter is made from a selected row (the row's values of all fields and its
    /// level section). On OK the selected rows, or all shown rows when none is selected,
    /// are the result, and the settings are saved to the file they were loaded from.
    /// </summary>
    public partial class FormElementFiltering : System.Windows.Forms.Form
    {
        public enum ElementInfoTypeEnum
        {
            FromExtentions
        }

        /// <summary>
        /// What the dialog keeps between runs.
        /// </summary>
        public class ElementFilterFormSettings
        {
            /// <summary>
            /// A deserialized file without this value leaves it null. The `Settings` setter then
            /// restores the default.
            /// </summary>
            public zaltezaChoosedCategories FilterSettings = zaltezaChoosedCategories.DefaultValue;
            public List<string> ExpandedTreePaths;
        }

        /// <summary>
        /// These two columns hold objects rather than text and are hidden once the grid is bound.
        /// </summary>
        private const string ElementInfoColumn = "ElementInfo";
        private const string ElementObjectColumn = "ElementObject";
        private const string LevelSectionColumn = "LevelSection";

        private readonly UIApplication _application;
        /// <summary>
        /// Null means every categorized, non-type element of the active document is listed.
        /// </summary>
        private readonly IList<Element> _elements;
        private readonly List<ElementFilterInfo> _documentsData;
        private readonly List<string> _documentsGroupList;
        private readonly bool _multiSelect;
        private readonly ElementInfoTypeEnum _elementInfoType;
        private ElementFilterFormSettings _settings = new ElementFilterFormSettings();
        /// <summary>
        /// Set only by `LoadSettings`. OK saves the settings only when it is set.
        /// </summary>
        private string _settingsPath;
        private DataTable _table;

        /// <summary>
        /// Filled on OK. It stays empty when the dialog is cancelled.
        /// </summary>
        public List<ElementInfoCS> SelectedElementsInfo = new List<ElementInfoCS>();

        /// <summary>
        /// The command's data, for the level sections of the rows.
        /// </summary>
        public ExternalCommandData CommandData;

        /// <summary>
        /// elements: the elements to list, or null for all elements of the active document.
        /// </summary>
        public FormElementFiltering(UIApplication application, IList<Element> elements, List<ElementFilterInfo> availableDocumentsDataList,
            List<string> documentsGroupList, bool multiSelect, ElementInfoTypeEnum elementInfoType)
        {
            InitializeComponent();
            _application = application;
            _elements = elements;
            _documentsData = availableDocumentsDataList;
            _documentsGroupList = documentsGroupList;
            _multiSelect = multiSelect;
            _elementInfoType = elementInfoType;
            dataGridViewElements.MultiSelect = multiSelect;
        }

        public ElementFilterFormSettings Settings
        {
            get { return _settings; }
            set
            {
                // A null value becomes default settings. The table is rebuilt only once Load has
                // created it; before that, Load builds it from these settings.
                _settings = value ?? new ElementFilterFormSettings();
                if (_settings.FilterSettings == null)
                    _settings.FilterSettings = zaltezaChoosedCategories.DefaultValue;
                if (_table != null)
                    RefreshData();
            }
        }

        /// <summary>
        /// The filters of the current settings.
        /// </summary>
        public IEnumerable<ElementFilterInfo> Filter
        {
            get { return _settings.FilterSettings != null ? _settings.FilterSettings.dataFilters : null; }
        }

        public void LoadSettings(string path)
        {
            _settingsPath = path;
            // When the result is not settings, the current settings stay, but the path is still
            // kept, so OK writes them to it.
            var loaded = ApplicationData.DeserializeXmlFromPath(typeof(ElementFilterFormSettings), path) as ElementFilterFormSettings;
            if (loaded != null)
                Settings = loaded;
        }

        private List<string> FieldNames()
        {
            // Empty and repeated names are dropped, because each name becomes a table column and
            // adding a column name twice throws. For example, "Name", "" and "Name" give one
            // column.
            return _settings.FilterSettings.FilteringFields.Select(f => f.FieldName).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
        }

        private IEnumerable<Element> GetElements()
        {
            if (_elements != null)
                return _elements;
            Document document = _application.ActiveUIDocument.Document;
            // `WhereElementIsNotElementType` drops element types, and elements without a category
            // are left out.
            return new FilteredElementCollector(document).WhereElementIsNotElementType().ToElements()
                .Where(e => e.Category != null);
        }

        private void FormElementFiltering_Load(object sender, EventArgs e)
        {
            RefreshData();
        }

        private void RefreshData()
        {
            _table = new DataTable();
            _table.Columns.Add(ElementInfoColumn, typeof(object));
            _table.Columns.Add(ElementObjectColumn, typeof(object));
            List<string> fields = FieldNames();
            foreach (string field in fields)
                _table.Columns.Add(field, typeof(string));
            // A filtering field may already be called "LevelSection". The column is added only
            // when missing, so `Add` cannot throw on a duplicate.
            if (!_table.Columns.Contains(LevelSectionColumn))
                _table.Columns.Add(LevelSectionColumn, typeof(string));
            // The elements on a level come first: each gets one row per level section it spans.
            List<Element> elements = GetElements().ToList();
            // A null view asks for the model bounding box. Elements without a level or without a
            // box are treated as not on a level.
            List<Element> onLevels = elements.Where(e => e.Level != null && e.get_BoundingBox(null) != null).ToList();
            foreach (Element element in onLevels)
                AddRow(element, fields);
            // Only on-level rows exist at this call, and the table is passed by reference, so the
            // call may replace `_table`. Level-section rows are added only when `CommandData` is
            // set.
            if (CommandData != null)
                LevelSectionRowAddition.LevelSectionRowAddition.AddLevelSelectionRows(ref _table, CommandData);
            foreach (Element element in elements.Except(onLevels))
                AddRow(element, fields);
            // Binding the `DefaultView` lets the `RowFilter` set in `ApplyFilters` decide which
            // rows the grid shows.
            dataGridViewElements.DataSource = _table.DefaultView;
            foreach (string column in new[] { ElementInfoColumn, ElementObjectColumn })
                if (dataGridViewElements.Columns.Contains(column))
                    dataGridViewElements.Columns[column].Visible = false;
            ApplyFilters();
        }

        private void AddRow(Element element, List<string> fields)
        {
            var info = new ElementInfoCS(element, true);
            DataRow row = _table.NewRow();
            row[ElementInfoColumn] = info;
            row[ElementObjectColumn] = element;
            foreach (string field in fields)
            {
                string value = ElementFilter.GetValue(info, field);
                // Empty values are stored as `DBNull`, so row filters see them as missing values.
                row[field] = string.IsNullOrEmpty(value) ? DBNull.Value : value;
            }
            _table.Rows.Add(row);
        }

        private void ApplyFilters()
        {
            listBoxFilters.Items.Clear();
            var parts = new List<string>();
            // Filters whose row filter is empty are left out of both the list box and the
            // expression, so list box index i maps to the i-th filter with a non-empty row filter.
            foreach (ElementFilterInfo filter in _settings.FilterSettings.dataFilters)
            {
                string rowFilter = filter.GetRowFilter(_table);
                if (string.IsNullOrEmpty(rowFilter))
                    continue;
                listBoxFilters.Items.Add(rowFilter);
                parts.Add("(" + rowFilter + ")");
            }
            try
            {
                // Each filter is wrapped in parentheses and joined with OR, for example "(A) OR
                // (B)". With no filters the expression is empty and every row shows.
                _table.DefaultView.RowFilter = string.Join(" OR ", parts);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" FormElementFiltering.ApplyFilters ", ex);
                // An expression the `DataView` rejects is logged, and the filter is cleared, so
                // every row is shown rather than none.
                _table.DefaultView.RowFilter = "";
            }
            // Shows rows passing the filter out of all rows, for example "12 / 40".
            labelCount.Text = _table.DefaultView.Count + " / " + _table.Rows.Count;
        }

        private IEnumerable<ElementInfoCS> RowsInfo(IEnumerable<DataGridViewRow> rows)
        {
            foreach (DataGridViewRow row in rows)
            {
                var view = row.DataBoundItem as DataRowView;
                // Rows not bound to a `DataRowView`, or whose info cell holds no `ElementInfoCS`,
                // give nothing.
                if (view != null && view[ElementInfoColumn] is ElementInfoCS)
                    yield return (ElementInfoCS)view[ElementInfoColumn];
            }
        }

        private void buttonAddFilter_Click(object sender, EventArgs e)
        {
            List<string> fields = FieldNames();
            var selected = dataGridViewElements.SelectedRows.Cast<DataGridViewRow>().ToList();
            // With no selected rows, the row holding the current cell is used instead.
            if (selected.Count == 0 && dataGridViewElements.CurrentRow != null)
                selected = new List<DataGridViewRow> { dataGridViewElements.CurrentRow };
            foreach (DataGridViewRow selectedRow in selected)
            {
                var view = selectedRow.DataBoundItem as DataRowView;
                if (view == null || !(view[ElementInfoColumn] is ElementInfoCS))
                    continue;
                // The filter takes the row's values of every current field. Empty values become
                // the empty-data marker.
                ElementFilterInfo filter = ElementFilter.GetElementFilterFromElementInfo((ElementInfoCS)view[ElementInfoColumn], fields);
                // The level section is the row's own.
                filter.LevelSection = view[LevelSectionColumn] as string;
                // A filter already in the list, as judged by `ElementFilterInfo`'s equality, is
                // not added again.
                if (!_settings.FilterSettings.dataFilters.Contains(filter))
                    _settings.FilterSettings.dataFilters.Add(filter);
            }
            ApplyFilters();
        }

        private void buttonRemoveFilter_Click(object sender, EventArgs e)
        {
            int index = listBoxFilters.SelectedIndex;
            if (index < 0)
                return;
            // Rebuilds the list box's list with the same test as `ApplyFilters`, so the selected
            // index points at the matching filter.
            var shown = _settings.FilterSettings.dataFilters.Where(f => !string.IsNullOrEmpty(f.GetRowFilter(_table))).ToList();
            _settings.FilterSettings.dataFilters.Remove(shown[index]);
            ApplyFilters();
        }

        private void buttonClearFilters_Click(object sender, EventArgs e)
        {
            _settings.FilterSettings.dataFilters.Clear();
            ApplyFilters();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The grid is bound to the filtered view, so "all rows" means only the rows passing
            // the filters.
            var rows = dataGridViewElements.SelectedRows.Count > 0
                ? dataGridViewElements.SelectedRows.Cast<DataGridViewRow>()
                : dataGridViewElements.Rows.Cast<DataGridViewRow>();
            SelectedElementsInfo = RowsInfo(rows).ToList();
            if (!string.IsNullOrEmpty(_settingsPath))
            {
                try
                {
                    // A failed save is only logged, and the dialog still closes with OK.
                    ApplicationData.SerializeXmlWithPath(_settings, _settingsPath);
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" FormElementFiltering save settings ", ex);
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
