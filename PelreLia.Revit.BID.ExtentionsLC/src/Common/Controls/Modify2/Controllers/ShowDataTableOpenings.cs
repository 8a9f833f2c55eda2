/*
 * Builds an empty column layout for openings data and binds a filtered table to a DataGridView.
 * GetTmpTable puts the grouping columns first as read-only, followed by the visible columns, and
 * skips any grouping field listed in InvisibleGroupingFields. ShowTmpTable binds a table the
 * caller has filled and hides rows not flagged visible when showHostRows is false. It then applies
 * tooltips, colours the grouping columns and restores saved widths before raising
 * DataSourceChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public class ShowDataTableOpenings : OpeningsTreeViewInvisbleGroupingFields, IDislapayDataTable
    {
        public bool showHostRows = true;

        /// <summary>
        /// Copies only column names and types, never rows. A name that appears in several lists is
        /// added once. When visibleColumns is null, every source column not in groupFields is
        /// added, in source order.
        /// </summary>
        public DataTable GetTmpTable(DataTable dataTable, List<string> groupFields, List<string> visibleColumns)
        {
            DataTable tmpDataTable = new DataTable();
            foreach (string groupingFiled in groupFields)
            {
                if (dataTable.Columns.Contains(groupingFiled) && !InvisibleGroupingFields.Contains(groupingFiled) && !tmpDataTable.Columns.Contains(groupingFiled))
                {
                    var dataColumn = tmpDataTable.Columns.Add(groupingFiled, dataTable.Columns[groupingFiled].DataType);
                    dataColumn.ReadOnly = true;
                }
            }
            if (visibleColumns != null)
            {
                foreach (string visibleColumn in visibleColumns)
                {
                    if (dataTable.Columns.Contains(visibleColumn) && !groupFields.Contains(visibleColumn) && !tmpDataTable.Columns.Contains(visibleColumn))
                    {
                        tmpDataTable.Columns.Add(visibleColumn, dataTable.Columns[visibleColumn].DataType);
                    }
                }
            }
            else
            {
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    if (!groupFields.Contains(dataColumn.ColumnName) && !tmpDataTable.Columns.Contains(dataColumn.ColumnName))
                    {
                        tmpDataTable.Columns.Add(dataColumn.ColumnName, dataColumn.DataType);
                    }
                }
            }

            return tmpDataTable;
        }

        /// <summary>
        /// Returns at once without touching the grid when RefreshDataNeeded is false.
        /// </summary>
        public void ShowTmpTable(DataTable t, bool RefreshDataNeeded, DataGridView dataGridView, List<string> _groupFields, DataTable _dataTable, ParameterDataManager ParameterData, System.EventHandler DataSourceChanged, Dictionary<string, int> _columnsWidths)
        {
            if (!RefreshDataNeeded)
            {
                RefreshDataNeeded = true;
                return;
            }
            // The grid is detached before rows are removed from t, so it does not react to each
            // removal.
            dataGridView.DataSource = null;
            GC.Collect();

            if (!showHostRows)
            {
                // Iterates backwards so that removing row i leaves the indexes of the rows not yet
                // visited unchanged.
                for (int i = t.Rows.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        bool ZALTEZARowVisible = (bool)t.Rows[i][GlobalConstantsBid.ZALTEZARowVisible_ParameterName];
                        if (!ZALTEZARowVisible)
                        {
                            t.Rows.Remove(t.Rows[i]);
                        }
                    }
                    catch
                    {
                        // A row whose visibility cell is missing or not a bool, such as DBNull, is
                        // removed as well.
                        t.Rows.Remove(t.Rows[i]);
                    }
                }
            }
            dataGridView.DataSource = t;

            if (ParameterData != null)
            {
                ParameterData.SetToolTips(ref dataGridView);
            }
            foreach (string groupingFiled in _groupFields)
            {
                if (_dataTable.Columns.Contains(groupingFiled) && !InvisibleGroupingFields.Contains(groupingFiled))
                {
                    // Grouping columns get a pale yellow background; which columns qualify is
                    // decided by _dataTable's columns, not the grid's.
                    dataGridView.Columns[groupingFiled].DefaultCellStyle.BackColor = Color.FromArgb(255, 255, 255, 128);
                }
            }

            foreach (var item in _columnsWidths.Keys)
            {
                // Saved widths are skipped for columns that are not in the grid.
                if (dataGridView.Columns.Contains(item))
                {
                    dataGridView.Columns[item].Width = _columnsWidths[item];
                }
            }
            // The grid is passed as the sender so handlers can read the newly bound columns.
            if (DataSourceChanged != null)
            { DataSourceChanged(dataGridView, new EventArgs()); }
        }
    }
}
