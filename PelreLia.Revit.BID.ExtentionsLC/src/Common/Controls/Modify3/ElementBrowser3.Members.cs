using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3
{
    /// <summary>
    /// The browser's own helpers that its other pieces call: the saved column list, the special
    /// hidden columns, the grid's event handlers, and the rows and elements of the grid.
    /// </summary>
    public partial class ElementBrowser3
    {
        #region Selected parameters

        /// <summary>
        /// The saved column list of the current settings file, or null when none is saved.
        /// </summary>
        public List<ParameterInfo> LoadSelectedParameters()
        {
            return ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _specifiedParametersFileName) as List<ParameterInfo>;
        }

        public void SaveSelectedParameters(List<ParameterInfo> selectedParametersInfoList)
        {
            ApplicationData.SerializeXml(selectedParametersInfoList, _specifiedParametersFileName);
        }

        /// <summary>
        /// The columns shown when nothing is saved yet: Category, Family and Type.
        /// </summary>
        public virtual List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            if (list == null)
                list = new List<ParameterInfo>();
            if (!list.Any(x => x.Name == "Category"))
                list.Add(new ParameterInfo("Category", StorageType.String, "globalCaptionCategory"));
            if (!list.Any(x => x.Name == "Family"))
                list.Add(new ParameterInfo("Family", StorageType.String, "globalCaptionFamily"));
            ParameterInfo typeParameterInfo = GlobalValuesBID.GetTypeParameterInfo();
            if (!list.Any(x => x.Name == typeParameterInfo.Name))
                list.Add(typeParameterInfo);
            return list;
        }

        /// <summary>
        /// The element and its own parameter names travel with each grid row; the grid hides them.
        /// </summary>
        protected void AddSpecialColumns()
        {
            if (selectedParameters == null)
                selectedParameters = new List<string>();
            foreach (string column in new string[] { "ZALTEZAElementHid", "ZALTEZAElementHIDParameters" })
            {
                if (!selectedParameters.Contains(column))
                    selectedParameters.Add(column);
            }
        }

        #endregion

        #region Grid events

        protected virtual void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            foreach (DataGridViewColumn column in ((DataGridView)sender).Columns)
                column.Visible = !hiddenColumns.Contains(column.Name);
        }

        /// <summary>
        /// Shows only the rows of the elements selected when the browser opened, on the first tree
        /// selection only.
        /// </summary>
        public virtual void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            bidBrowser.FilterRows(row => selectedElements.Contains((ElementInfoCS)((DataRow)row)["ZALTEZAElementHid"]));
            bidBrowser.TreeAfterSelect -= bidBrowser_TreeAfterSelect;
            selectedElements.Clear();
        }

        /// <summary>
        /// Deleting a grid row deletes its element from the active document.
        /// </summary>
        void bidBrowser_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            ElementInfoCS elementInfo = (ElementInfoCS)e.Row["ZALTEZAElementHid"];
            ElementInfoCS.DeleteElement(wrapedCommandData.commandData.Application.ActiveUIDocument.Document, elementInfo.Element);
        }

        /// <summary>
        /// A cell is editable only when its column is one of the row element's own parameters and
        /// the element is not read-only.
        /// </summary>
        private bool IsCellReadOnly(DataGridView dataGridView, int rowIndex, int columnIndex)
        {
            HashSet<string> elementParameters = (HashSet<string>)dataGridView.Rows[rowIndex].Cells["ZALTEZAElementHIDParameters"].Value;
            ElementInfoCS elementInfo = (ElementInfoCS)dataGridView.Rows[rowIndex].Cells["ZALTEZAElementHid"].Value;
            return !elementParameters.Contains(dataGridView.Columns[columnIndex].Name) || elementInfo.ReadOnly;
        }

        public void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (IsCellReadOnly((DataGridView)sender, e.RowIndex, e.ColumnIndex))
                e.Cancel = true;
        }

        public virtual void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                DataGridView dataGridView = (DataGridView)sender;
                if (!dataGridView.Columns[e.ColumnIndex].ReadOnly && IsCellReadOnly(dataGridView, e.RowIndex, e.ColumnIndex))
                {
                    e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                    dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
            }
            catch
            {
            }
        }

        private void DataGridView_DataEror(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Writes an edited cell to the parameter of the same name of the row's element; an empty
        /// cell clears it.
        /// </summary>
        public void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            DataGridViewRow row = bidBrowser.DataGridView.Rows[e.RowIndex];
            ElementInfoCS elementInfo = row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS;
            if (elementInfo == null || elementInfo.ReadOnly || elementInfo.Element == null)
                return;
            object value = row.Cells[e.ColumnIndex].Value;
            ElementInfoCS.SetParameterValueString(elementInfo.Element, bidBrowser.DataGridView.Columns[e.ColumnIndex].Name, value is DBNull ? "" : Convert.ToString(value));
        }

        #endregion

        #region Rows and elements

        public List<DataGridViewRow> GetSelectedRows()
        {
            return DataGridViewUtilities.GetSelectedRows(bidBrowser.dataGridView);
        }

        public List<DataGridViewRow> GetAllRows()
        {
            return bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().ToList();
        }

        /// <summary>
        /// Grid rows are bound to a DataRow or to a DataRowView; other bound items give null.
        /// </summary>
        public DataRow GetBoundRow(DataGridViewRow row)
        {
            if (row.DataBoundItem is DataRowView)
                return ((DataRowView)row.DataBoundItem).Row;
            return row.DataBoundItem as DataRow;
        }

        private static ElementInfoCS GetRowElementInfo(DataGridViewRow row)
        {
            if (!row.DataGridView.Columns.Contains("ZALTEZAElementHid"))
                return null;
            return row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS;
        }

        /// <summary>
        /// The elements of the rows now shown in the grid.
        /// </summary>
        public HashSet<ElementInfoCS> GetCurrentGridViewRows()
        {
            return new HashSet<ElementInfoCS>(GetAllRows().Select(GetRowElementInfo).Where(x => x != null));
        }

        public HashSet<ElementInfoCS> GetSelectedElementInfoCSs()
        {
            return new HashSet<ElementInfoCS>(GetSelectedRows().Select(GetRowElementInfo).Where(x => x != null));
        }

        public List<ElementInfoCS> GetSelectedElementInfoCSList()
        {
            return GetSelectedElementInfoCSs().ToList();
        }

        public List<Element> GetSelectedElements()
        {
            return GetSelectedElementInfoCSs().Where(x => x.Element != null).Select(x => x.Element).ToList();
        }

        /// <summary>
        /// The categories of all elements, keyed by category id.
        /// </summary>
        public Dictionary<int, Category> GetAllElementsCategories()
        {
            Dictionary<int, Category> categories = new Dictionary<int, Category>();
            if (_allElements != null)
            {
                foreach (ElementInfoCS info in _allElements)
                {
                    if (info.Element != null && info.Element.Category != null && !categories.ContainsKey(info.Element.Category.Id.IntegerValue))
                        categories.Add(info.Element.Category.Id.IntegerValue, info.Element.Category);
                }
            }
            return categories;
        }

        /// <summary>
        /// Reads the elements again into a new table and shows it.
        /// </summary>
        public void RefreshAllData(bool reselectTreeNode)
        {
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            if (groupingParameters == null)
                groupingParameters = new Dictionary<string, ParameterInfo>();
            InitData();
        }

        /// <summary>
        /// Shows the row count; sender is the count.
        /// </summary>
        public void SetRowsCountCallBack(object sender, EventArgs e)
        {
            labelNumberOfRowsValue.Text = Convert.ToString(sender);
        }

        #endregion
    }
}
