using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// The browser's own helpers that its other pieces call: the saved column list, the special
    /// hidden columns, the rows and elements of the grid, and the Revit selection.
    /// </summary>
    public partial class ElementBrowserModify2
    {
        // Handlers behind AfterSelectParameters and CellFormatting.
        private EventHandler _afterSelectParameters;
        private DataGridViewCellFormattingEventHandler _cellFormatting;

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
            {
                list = new List<ParameterInfo>();
            }
            if (!list.Any(x => x.Name == "Category"))
            {
                list.Add(new ParameterInfo("Category", StorageType.String, "globalCaptionCategory"));
            }
            if (!list.Any(x => x.Name == "Family"))
            {
                list.Add(new ParameterInfo("Family", StorageType.String, "globalCaptionFamily"));
            }
            ParameterInfo typeParameterInfo = GlobalValuesBID.GetTypeParameterInfo();
            if (!list.Any(x => x.Name == typeParameterInfo.Name))
            {
                list.Add(typeParameterInfo);
            }
            return list;
        }

        /// <summary>
        /// The element and its hidden parameters travel with each grid row; the grid hides them.
        /// </summary>
        protected void AddSpecialColumns()
        {
            if (selectedParameters == null)
            {
                selectedParameters = new List<string>();
            }
            foreach (string column in new string[] { "ZALTEZAElementHid", "ZALTEZAElementHIDParameters" })
            {
                if (!selectedParameters.Contains(column))
                {
                    selectedParameters.Add(column);
                }
            }
        }

        /// <summary>
        /// Called with the category name ("" for several categories) once the settings file of
        /// the chosen categories is loaded.
        /// </summary>
        private void tabControlPropertyGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedCategoriesChanged != null)
            {
                SelectedCategoriesChanged(sender, e ?? EventArgs.Empty);
            }
        }

        #endregion

        #region Rows and elements

        public List<DataGridViewRow> GetSelectedRows()
        {
            return DataGridViewUtilities.GetSelectedRows(bidBrowser.dataGridView);
        }

        public List<DataGridViewColumn> GetSelectedColumns()
        {
            return bidBrowser.GetSelectedColumns();
        }

        public List<DataGridViewRow> GetAllRows()
        {
            return bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().ToList();
        }

        private static ElementInfoCS GetRowElementInfo(DataGridViewRow row)
        {
            if (!row.DataGridView.Columns.Contains("ZALTEZAElementHid"))
            {
                return null;
            }
            return row.Cells["ZALTEZAElementHid"].Value as ElementInfoCS;
        }

        /// <summary>
        /// The elements of the rows now shown in the grid.
        /// </summary>
        public HashSet<ElementInfoCS> GetCurrentGridViewRows()
        {
            HashSet<ElementInfoCS> result = new HashSet<ElementInfoCS>();
            foreach (DataGridViewRow row in GetAllRows())
            {
                ElementInfoCS info = GetRowElementInfo(row);
                if (info != null)
                {
                    result.Add(info);
                }
            }
            return result;
        }

        public HashSet<ElementInfoCS> GetSelectedElementInfoCSs()
        {
            HashSet<ElementInfoCS> result = new HashSet<ElementInfoCS>();
            foreach (DataGridViewRow row in GetSelectedRows())
            {
                ElementInfoCS info = GetRowElementInfo(row);
                if (info != null)
                {
                    result.Add(info);
                }
            }
            return result;
        }

        public List<ElementInfoCS> GetSelectedElementInfoCSList()
        {
            return GetSelectedElementInfoCSs().ToList();
        }

        public List<Element> GetSelectedElements()
        {
            return GetSelectedElementInfoCSs().Where(x => x.Element != null).Select(x => x.Element).ToList();
        }

        public List<Element> GetGridViewElements()
        {
            return GetCurrentGridViewRows().Where(x => x.Element != null).Select(x => x.Element).ToList();
        }

        public List<ElementInfoCS> GetAllElements()
        {
            return _allElements;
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
                    {
                        categories.Add(info.Element.Category.Id.IntegerValue, info.Element.Category);
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Reads the elements again into a new table and shows it; the interference view rebuilds
        /// its tree instead.
        /// </summary>
        public void RefreshAllData(bool reselectTreeNode)
        {
            if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
            {
                RegenerateTree(reselectTreeNode);
                return;
            }
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            if (groupingParameters == null)
            {
                groupingParameters = new Dictionary<string, ParameterInfo>();
            }
            InitData();
        }

        /// <summary>
        /// Shows the row count; sender is the count.
        /// </summary>
        public void SetRowsCountCallBack(object sender, EventArgs e)
        {
            labelNumberOfRowsValue.Text = Convert.ToString(sender);
        }

        public Control GetControlByName(string controlName)
        {
            return FormsUtilities.GetControlByName(this, controlName);
        }

        #endregion

        #region Revit selection

        public virtual void SelectAllElementsInRevit()
        {
            SelectElementsInRevit(_allElements);
        }

        public virtual void SelectGridViewElementsInRevit()
        {
            SelectElementsInRevit(GetCurrentGridViewRows());
        }

        /// <summary>
        /// Elements of linked documents cannot be selected and are left out.
        /// </summary>
        private void SelectElementsInRevit(IEnumerable<ElementInfoCS> elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            uidoc.Selection.Elements.Clear();
            if (elements == null)
            {
                return;
            }
            foreach (ElementInfoCS info in elements)
            {
                if (info.Element != null && !ElementInfoCS.IsElementLinked(info.Element, uidoc))
                {
                    uidoc.Selection.Elements.Add(info.Element);
                }
            }
        }

        #endregion

        #region Grid helpers

        /// <summary>
        /// Column headers are shown in the user's language where the column's parameter has a
        /// text code.
        /// </summary>
        private void SetGridMultiLanguage()
        {
            if (allParameters == null)
            {
                return;
            }
            foreach (DataGridViewColumn column in bidBrowser.DataGridView.Columns)
            {
                ParameterInfo parameterInfo;
                if (allParameters.TryGetValue(column.Name, out parameterInfo) && parameterInfo != null && !string.IsNullOrEmpty(parameterInfo.mlCode))
                {
                    column.HeaderText = Ac.Mui.Localization.GetString(parameterInfo.mlCode);
                }
            }
        }

        /// <summary>
        /// One row per parameter: its name and the parameter itself.
        /// </summary>
        private DataTable PrepareDataTable(List<KeyValuePair<string, object>> parameters)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Parameter Name", typeof(string));
            dataTable.Columns.Add("Parameter", typeof(object));
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                dataTable.Rows.Add(parameter.Key, parameter.Value);
            }
            dataTable.DefaultView.Sort = "Parameter Name";
            return dataTable;
        }

        /// <summary>
        /// Define Connections is offered for walls only.
        /// </summary>
        private bool ManageDefineConnectionActivation(HashSet<ElementInfoCS> selectedElements)
        {
            bool enabled = selectedElements != null && selectedElements.Count > 0 && selectedElements.All(x => x.Element is Wall);
            miDefineConnections.Enabled = enabled;
            return enabled;
        }

        #endregion
    }
}
