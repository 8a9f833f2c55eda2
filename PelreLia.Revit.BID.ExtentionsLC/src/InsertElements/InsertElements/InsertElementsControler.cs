/*
 * Keeps, for each component chosen for insertion, the rule that applies to it, and keeps the rules
 * grid in step with the selected-components grid. The form controls are protected fields assigned
 * elsewhere. SetControls1 must run before any selection handling, since it creates RulesSelection.
 * When the focused component changes, the rule table from its combo box is bound to the rules grid
 * and the stored rule, or the first one, is made current. A later selection in the rules grid
 * writes the chosen rule back. Static helpers read the library's category and rule lists from XML.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements;
using System.IO;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements
{
    public class InsertElementsControler
    {
        #region Поля

        // страйки для безопасного обращения к контролам Формы
        protected System.Windows.Forms.TreeView tvComponents;
        protected System.Windows.Forms.DataGridView _dataGridViewSelectedComponents;
        protected System.Windows.Forms.Label lbInsertedElements;
        protected System.Windows.Forms.Button btRemovePlus;
        protected System.Windows.Forms.DataGridView dgElements;
        protected DataTable dtElements;
        protected System.Windows.Forms.Label labelElementsInserted;
        protected System.Windows.Forms.DataGridView _dataGridViewRules;
        protected System.Windows.Forms.DataGridView _dataGridViewParameters;

        /// <summary>
        /// Caption given to the rules grid's Name column on every bind.
        /// </summary>
        protected string Rules_HeaderText;

        /// <summary>
        /// Настройка правил. ключ: id класса для вставки, значение: id правила. 
        /// </summary>
        public Dictionary<int, Guid> RulesSelection;

        public bool CloseForm;

        /// <summary>
        /// Reads RulesList.xml from the library folder; a missing or unreadable file is logged and
        /// gives null, which callers must check.
        /// </summary>
        public static RulesList GetRulesList(string libraryLocation)
        {
            try
            {
                string rulesListFileName = Path.Combine(libraryLocation, RulesList_FileName);
                return Serializer.DeserializeXml(typeof(RulesList), rulesListFileName) as RulesList;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("  GetCategoryList()  ", e);
            }

            return null;
        }


        /// <summary>
        /// Статический метод, которым можно получить список всех категорий библиотеки.
        /// </summary>
        /// <param name="libraryLocation">папка с rfa-файлами.</param>
        /// <returns>Возвращает список всех категорий библиотеки.</returns>
        public static CategoryList GetCategoryList(string libraryLocation)
        {
            try
            {
                // Follows the same pattern as GetRulesList: any failure is logged and null is
                // returned.
                string rulesListFileName = Path.Combine(libraryLocation, CategoryList_FileName);
                return Serializer.DeserializeXml(typeof(CategoryList), rulesListFileName) as CategoryList;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("  GetCategoryList()  ", e);
            }

            return null;
        }

        /// <summary>
        /// Must run after the grid fields are assigned and before any selection handler, because
        /// SetRulesSelection indexes RulesSelection and otherwise only logs a null reference.
        /// </summary>
        protected void SetControls1()
        {
            _dataGridViewSelectedComponents.CellValueChanged += new DataGridViewCellEventHandler(_dataGridViewSelectedComponents_CellValueChanged);

            RulesSelection = new Dictionary<int, Guid>();
        }

        protected static string CategoryList_FileName = "CategoryList.xml";
        protected static string RulesList_FileName = "RulesList.xml";
        protected bool _showDataError = true;

        /// <summary>
        /// Holds the ID of the component whose rules are shown, not a row index; -1 means none,
        /// which matches what GetDataGridViewSelectedComponentsRowID returns when there is no
        /// current cell.
        /// </summary>
        protected int currentRow = -1;
        /// <summary>
        /// Rebinds the rules grid to the given table, or clears both grids for null. The table
        /// needs Id, RulesConfigurationItem and Name columns; if one is missing, the exception is
        /// logged and the grid stays bound without that column setup.
        /// </summary>
        protected void SetRules(DataTable dataTable)
        {
            try
            {
                // Setting DataSource to null or rebinding it raises SelectionChanged on the rules
                // grid; the flag makes SetRulesSelection ignore those events so they do not write
                // into RulesSelection.
                _setsNull = true;
                _dataGridViewRules.DataSource = null;
                _dataGridViewParameters.DataSource = null;

                if (dataTable != null)
                {

                    _dataGridViewRules.DataSource = dataTable;
                    _dataGridViewRules.Columns["Id"].Visible = false;
                    _dataGridViewRules.Columns["RulesConfigurationItem"].Visible = false ;
                    _dataGridViewRules.Columns["Name"].HeaderText = Rules_HeaderText;
                    
                    // Cleared before restoring the selection so SetRulesSelection is not
                    // suppressed; events raised by the bind above have already been ignored.
                    _setsNull = false;
                    SetRulesSelection();
                }

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetRules(DataTable dataTable)  ", e);
            }
            finally
            {
                // Reset even on failure, otherwise every later rules selection would be ignored.
                _setsNull = false;
            }

        }

        private bool _setsNull;

        /// <summary>
        /// Keyed by the ID cell of the focused component row. With setValue, an existing entry
        /// takes the Id of the rules grid's current row. Without it, a stored rule is made current
        /// by searching the rows for its Guid. A component with no entry gets row 0 and that rule
        /// is stored; with an empty rules grid the index throws and is logged, so nothing is
        /// stored.
        /// </summary>
        private void SetRulesSelection(bool setValue = false)
        {
            try
            {
                if (_setsNull)
                    return;

                var currentCell = _dataGridViewSelectedComponents.CurrentCell;
                if (currentCell == null)
                    return;
                
                var row = currentCell.OwningRow;

                // The ID cell must hold an int; any other type throws and is logged.
                int insertingComponentId = (int)row.Cells["ID"].Value;

                if (RulesSelection.ContainsKey(insertingComponentId))
                {
                    if (setValue)
                    {
                        RulesSelection[insertingComponentId] = (Guid)_dataGridViewRules.CurrentCell.OwningRow.Cells["Id"].Value;
                        return;
                    }

                    Guid ruleId = RulesSelection[insertingComponentId];
                    for (int i = 0; i < _dataGridViewRules.Rows.Count; i++)
                    {
                        DataGridViewRow row2 = _dataGridViewRules.Rows[i];
                        Guid ruleId2 = (Guid)row2.Cells["Id"].Value;
                        if (ruleId2 == ruleId)
                        {
                            _dataGridViewRules.CurrentCell = _dataGridViewRules.Rows[i].Cells["Name"];
                            return;
                        }
                    }
                }

                _dataGridViewRules.CurrentCell = _dataGridViewRules.Rows[0].Cells["Name"];
                Guid firstRuleId = (Guid)_dataGridViewRules.CurrentCell.OwningRow.Cells["Id"].Value;
                RulesSelection.Add(insertingComponentId, firstRuleId);

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetRulesSelection()  ", e);
            }

        }

        protected void _dataGridViewSelectedComponents_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Rebinds rules only when a different component gets focus; with the same ID, currentRow
        /// is unchanged and the grid is left as is. The combo box must hold a DataTable whose Id
        /// column is Guid, otherwise nothing is rebound and currentRow keeps its old value. With no
        /// current cell, the rules and parameters grids are cleared.
        /// </summary>
        public void SelectedComponents_SelectionChanged()
        {
            try
            {
                DataGridViewCell cell = _dataGridViewSelectedComponents.CurrentCell;
                if (cell != null)
                {
                    int rowIndex = cell.RowIndex;
                    DataGridViewRow row = _dataGridViewSelectedComponents.Rows[rowIndex];

                    int rowID = GetDataGridViewSelectedComponentsRowID();

                    if ((currentRow != rowID) && (rowIndex >= 0))
                    {
                        DataGridViewComboBoxCell combobox = row.Cells["Rule"] as DataGridViewComboBoxCell;
                        if (combobox != null)
                        {
                            DataTable ruleDescriptors = combobox.DataSource as DataTable;

                            if ((ruleDescriptors != null) && (ruleDescriptors.Columns["Id"].DataType == typeof(Guid)))
                            {
                                currentRow = rowID;
                                SetRules(ruleDescriptors);
                            }
                        }
                    }
                }
                else
                {
                    currentRow = -1;

                    SetRules(null);
                }

                SetButtonsEnabled();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SelectedComponents_SelectionChanged()  ", e);
            }
        }

        /// <summary>
        /// Returns the focused row's ID, or -1 when nothing is focused or the cast fails, in which
        /// case the failure is logged.
        /// </summary>
        private int GetDataGridViewSelectedComponentsRowID()
        {
            try
            {
                DataGridViewCell cell = _dataGridViewSelectedComponents.CurrentCell;
                if (cell != null)
                    return (int)cell.OwningRow.Cells["ID"].Value;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

            return -1;
        }

        /// <summary>
        /// Enables the remove button exactly when any cell of the selected-components grid is
        /// selected, and sets _showDataError back to true.
        /// </summary>
        public void SetButtonsEnabled()
        {
            try
            {
                _showDataError = true;

                if (_dataGridViewSelectedComponents.SelectedCells.Count > 0)
                    btRemovePlus.Enabled = true;
                else
                    btRemovePlus.Enabled = false;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetButtonsEnabled()  ", e);
            }
        }

        public FamilySymbolsData SelectedFamilySymbolsData;
        #endregion Поля

        /// <summary>
        /// Writes a choice made in the rules grid to RulesSelection for the focused component,
        /// unless SetRules is rebinding.
        /// </summary>
        protected void _dataGridViewRules_SelectionChanged(object sender, EventArgs e)
        {
            SetRulesSelection(true);
        }

    }
}
