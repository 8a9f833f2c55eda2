/*
 * Measures text in a WinForms DataGridView to widen its columns, and adds helpers that inspect the
 * current cell selection and turn off column sorting. SetAutoColumnWidths asks
 * GetColumnWidthsForDataGridView for the widest rendered text in each column, header included, and
 * then applies padded widths. The selection helpers only read the SelectedCells collection and
 * leave the grid unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class DataGridViewUtilities
    {
        /// <summary>
        /// Any failure is swallowed, so the grid keeps its current widths. This covers a null
        /// result from measuring or a column name that cannot be found.
        /// </summary>
        public static void SetAutoColumnWidths(DataGridView dataGridView)
        {            
            try
            {
                if (dataGridView != null)
                {
                    Dictionary<string, double> colWidths = GetColumnWidthsForDataGridView(dataGridView);
                    if (colWidths != null && colWidths.Count > 0)
                    {
                         foreach(var colWidth in colWidths)
                        {
                            if(colWidth.Key != null)
                            {
                                if(colWidth.Value != 0)
                                {
                                    // Only columns whose measured text is wider than 99 pixels are
                                    // changed, and narrower ones keep their width. For a measured
                                    // 150.4 the column is set to 150 + 25 = 175 pixels, because
                                    // the cast drops the fraction.
                                    if (colWidth.Value > 99)
                                    {
                                        dataGridView.Columns[colWidth.Key].Width = (int)colWidth.Value + 25;
                                    }                                    
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns null rather than an empty dictionary when the grid is null, has no rows or no
        /// columns, or when measuring throws. A repeated column name, for instance, makes Add
        /// throw. Widths come from Graphics.MeasureString with the grid's font, so they are in
        /// pixels and depend on the screen's drawing context.
        /// </summary>
        public static Dictionary<string, double> GetColumnWidthsForDataGridView(DataGridView dataGridView)
        {
            Dictionary<string, double> storeColWidth = new Dictionary<string, double>();
            if(dataGridView != null)
            {
                if(dataGridView.Rows.Count > 0)
                {
                    if(dataGridView.Columns.Count > 0)
                    {
                        try
                        {
                            System.Drawing.Graphics graphics = dataGridView.CreateGraphics();
                            foreach (DataGridViewColumn column in dataGridView.Columns)
                            {
                                System.Drawing.SizeF sizeH = graphics.MeasureString(column.HeaderText, dataGridView.Font);
                                double maxWidth = Convert.ToDouble(sizeH.Width);
                                // The header width seeds each entry, so a column whose cells are
                                // all null or DBNull still gets a width. Cell text replaces that
                                // width only when it is wider.
                                storeColWidth.Add(column.Name, maxWidth);
                                
                                foreach (DataGridViewRow row in dataGridView.Rows)
                                {
                                    // Null and DBNull cells are skipped because they show no text
                                    // to measure.
                                    if (row.Cells[column.Name].Value != null && row.Cells[column.Name].Value != DBNull.Value)
                                    {
                                        System.Drawing.SizeF sizeC = graphics.MeasureString(row.Cells[column.Name].Value.ToString(), dataGridView.Font);
                                        double colWidth = Convert.ToDouble(sizeC.Width);
                                        if (maxWidth < colWidth)
                                        {
                                            maxWidth = colWidth;
                                            storeColWidth[column.Name] = maxWidth;
                                        }
                                    }
                                }
                            }
                            return storeColWidth;
                        }
                        catch
                        { 
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// An empty selection, or a single cell, counts as one column. The first cell's index is
        /// the reference that every later cell must match, and the scan stops at the first
        /// mismatch.
        /// </summary>
        public static bool IsSelectedCellsOnSameColumn(this DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int columnIndex = -1;
            foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
            {
                if(columnIndex == -1)
                {
                    columnIndex = cell.ColumnIndex;
                }
                else
                {
                    if (cell.ColumnIndex != columnIndex)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the same rule as the column check to RowIndex, so an empty or single-cell
        /// selection returns true.
        /// </summary>
        public static bool IsSelectedCellsOnSameRow(this DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int rowIndex = -1;
            foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
            {
                if (rowIndex == -1)
                {
                    rowIndex = cell.RowIndex;
                }
                else
                {
                    if (cell.RowIndex != rowIndex)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects the owning row of every selected cell, so a row with just one selected cell
        /// counts as selected even when full-row selection is off. Distinct removes rows reached
        /// through several cells and keeps them in first-seen order.
        /// </summary>
        public static List<DataGridViewRow> GetSelectedRows(this DataGridView dg)
        {
            var selectedRows = from DataGridViewCell cell in dg.SelectedCells
                               select cell.OwningRow;

            return selectedRows.Distinct().ToList();
        }

        /// <summary>
        /// Sets every column to NotSortable, so clicking a header no longer reorders rows. A null
        /// grid throws inside the try and is ignored.
        /// </summary>
        public static void DisableSort(DataGridView dataGridView)
        {
            try
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            catch
            {
            }
        }
    }
}
