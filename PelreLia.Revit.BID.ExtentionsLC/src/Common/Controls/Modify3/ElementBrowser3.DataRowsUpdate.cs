/*
 * Keeps the element browser's grid in step with Revit documents. RefreshData re-collects every
 * instance of one category from all loaded documents and rebuilds the grid, while the add and
 * remove methods change single rows in the grid's bound DataTable without a full rebuild. Check
 * and GetSingleCategory both rely on GetAllElementsCategories to decide which categories the
 * browser covers. Exceptions are caught and written to the debug log instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3
{
    public partial class ElementBrowser3 : UserControl
    {
        /// <summary>
        /// Gives one name per column that holds at least one selected cell, because Distinct works
        /// on the owning columns; with no selection the list is empty.
        /// </summary>
        internal List<string> GetSelectedColumnsNames()
        {
            var selectedColumnNamesHashSet = new List<string>();
            
            var selectedColumns =
                bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningColumn)
                    .Distinct();
            foreach (var col in selectedColumns)
            {
                selectedColumnNamesHashSet.Add(col.Name);
            }
            return selectedColumnNamesHashSet;
        }

        public void RefreshData(Category category)
        {
            // Runs before _allElements is cleared, while the grid still shows the old element
            // list.
            GetCurrentGridViewRows();

            _allElements.Clear();
            foreach (Document doc in _allDocuments)
            {
                var fec = new FilteredElementCollector(doc);
                // Takes only element instances of the category, not their types, from each
                // document.
                foreach (Element element in fec.OfCategoryId(category.Id).WhereElementIsNotElementType())
                {
                    var ei = new ElementInfoCS(element, true);

                    // Elements from any document other than the active one, compared by PathName,
                    // are made read-only.
                    if (wrapedCommandData.commandData.Application.ActiveUIDocument.Document.PathName !=
                            doc.PathName)
                        ei.ReadOnly = true;
                    _allElements.Add(ei);
                }
            }

            RefreshDataHEAVY(true);
        }

        public void AddNewDataRowsToGrid(DataTable newDataTable)
        {
            try
            {
                DataTable gridDataSource = bidBrowser.dataGridView.DataSource as DataTable;
                // With no DataTable bound to the grid there is nothing to add to.
                if (gridDataSource == null || gridDataSource.Columns == null)
                    return;

                foreach (DataRow sourceRow in newDataTable.Rows)
                {
                    // Rows that fail the browser's current row filter are skipped, so new rows do
                    // not appear past an active filter.
                    if (bidBrowser.CheckRowFilter(sourceRow))
                    {
                        DataRow newRow = gridDataSource.NewRow();
                        // Only the grid's own columns are filled; the per-column catch means a
                        // column missing from the source leaves that cell at its default and the
                        // row is still added.
                        foreach (DataColumn sourceColumn in gridDataSource.Columns)
                            try
                            {
                                newRow[sourceColumn.ColumnName] = sourceRow[sourceColumn.ColumnName];
                            }
                            catch
                            {
                            }


                        gridDataSource.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" AddNewDataRowsToGrid(DataTable newDataTable)  ", e);
            }
        }

        public void RemoveDataRowsFromGrid(HashSet<int> elementIdsForRemove)
        {
            try
            {
                DataTable gridDataSource = bidBrowser.dataGridView.DataSource as DataTable;

                foreach (int elementIdInt in elementIdsForRemove)
                {
                    // Each id scans all rows looking for the ElementInfoCS held in the hidden
                    // column, so the cost is ids times rows.
                    foreach (DataRow gridDataRow in gridDataSource.Rows)
                    {
                        try
                        {
                            ElementInfoCS elementInfoFromGrid =
                                gridDataRow[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (elementInfoFromGrid != null)
                            {
                                if (elementIdInt == elementInfoFromGrid.Id)
                                {
                                    gridDataSource.Rows.Remove(gridDataRow);
                                    // The break is needed because removing a row changes the Rows
                                    // collection this foreach is enumerating.
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            DebugUtilities.WriteLine(" aaaa  ", e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }

        /// <summary>
        /// Returns true only when the element's category id is a key of GetAllElementsCategories; a
        /// null element, a missing category or an exception gives false.
        /// </summary>
        public bool Check(Element element)
        {
            try
            {
                if (element == null)
                    return false;
                if (element.Category == null)
                    return false;

                var cat = element.Category.Id.IntegerValue;

                Dictionary<int, Category> allElementsCategories =
                    GetAllElementsCategories();

                var found = false;
                // A linear scan over the keys, with the same result as a key lookup.
                foreach (KeyValuePair<int, Category> pair in allElementsCategories)
                {
                    if (cat == pair.Key)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    return false;
                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return false;
        }

        /// <summary>
        /// Returns the category only when exactly one is present; zero or several categories, or an
        /// exception, give null.
        /// </summary>
        public Category GetSingleCategory()
        {
            try
            {
                var t = GetAllElementsCategories();
                if (t.Count == 1)
                {
                    KeyValuePair<int, Category> f = t.FirstOrDefault();
                    return f.Value;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
    }
}
