/*
 * Works out, from a DataGridView selection, the Revit category, parameter name and elements that a
 * value-copy command should act on, returning them through ref arguments and a success flag. Four
 * selection shapes are tried in order: one cell, one row, several rows in one column, and cells
 * spread over several rows and columns. Elements are looked up from each row's "Id" cell. Whenever
 * no writable parameter of the chosen name is available, or a whole row is involved, parameterName
 * is replaced by the string from InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters
 * for the category.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class CopyValue
    {
        /// <summary>
        /// category is not reset on entry, so a non-null value passed in acts as the starting
        /// category and is compared against in the multi-row branches. Every row's "Id" cell must
        /// hold a boxed int, since the cast throws otherwise and the catch returns false.
        /// </summary>
        public static bool CopyValueGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            try
            {
                if (dg.SelectedCells.Count == 1)
                {
                    bool allParametersReadOnly = false;
                    Element element = null;
                    elements = new List<Element>();


                    // The parameter name is the column's Name, not its header text, so the lookup
                    // by name below only finds a parameter when the column is named after it.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    element = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);

                    if (element.Category != null)
                    {
                        category = element.Category;
                    }

                    if (element != null)
                    {

                        // A writable parameter keeps the column name and adds the element; a
                        // read-only one adds the element but sets the flag; a missing one leaves
                        // elements empty.
                        Parameter parameter = element.get_Parameter(parameterName);

                        if (parameter != null)
                        {
                            if (!parameter.IsReadOnly)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                allParametersReadOnly = true;
                            }
                        }
                    }

                    if (category != null)
                    {
                        // An empty list means the column's parameter is absent from the element,
                        // and this is handled like the read-only case: the name is replaced by the
                        // getter's result.
                        if (elements.Count == 0)
                        {
                            allParametersReadOnly = true;
                        }
                        if (allParametersReadOnly)
                        {
                            parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }

                    return false;
                }
                else
                {
                    // A whole row, or several cells on one row: only the first selected cell's row
                    // is used, elements stays empty, and the name always comes from the getter.
                    if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                    {
                        Element element = null;
                        elements = new List<Element>();

                        element = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);

                        if (element.Category != null)
                        {
                            category = element.Category;
                        }

                        if (category != null)
                        {
                            parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                            return true;
                        }

                        return false;
                    }
                    else
                    {
                        // Cells from several rows in one column: all rows must share one category,
                        // and the column name is kept only if no row's parameter is read-only.
                        if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                        {
                            Element el = null;
                            bool allParametersReadOnly = false;

                            elements = new List<Element>();

                            parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                            List<DataGridViewRow> l = DataGridViewUtilities.GetSelectedRows(dg);


                            foreach (DataGridViewRow r in l)
                            {
                                el = ElementInfoCS.GetElement(doc, (int)r.Cells["Id"].Value);

                                if (el.Category != null)
                                {
                                    if (category == null)
                                    {
                                        category = el.Category;
                                    }
                                    else
                                    {
                                        // Differing category ids end the call with false at once
                                        // and leave elements partly filled, as when a wall row and
                                        // a door row are selected together.
                                        if (category.Id != el.Category.Id)//разные категории
                                        {
                                            return false;
                                        }

                                    }
                                }

                                if (el != null)
                                {

                                    // One read-only parameter anywhere sets the flag for the whole
                                    // selection, so the name is replaced even if other rows are
                                    // writable; elements keeps both kinds.
                                    Parameter parameter = el.get_Parameter(parameterName);

                                    if (parameter != null)
                                    {
                                        if (!parameter.IsReadOnly)
                                        {
                                            category = el.Category;
                                            elements.Add(el);
                                        }
                                        else
                                        {
                                            elements.Add(el);
                                            allParametersReadOnly = true;
                                        }
                                    }
                                }
                            }

                            if (category != null)
                            {
                                if (elements.Count == 0)
                                {
                                    allParametersReadOnly = true;
                                }
                                if (allParametersReadOnly)
                                {
                                    parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                                    return true;
                                }
                                else
                                {
                                    return true;
                                }
                            }

                            return false;

                        }
                        else
                        {
                            // Cells across several rows and columns: every element with a category
                            // is collected, the categories must match, and the name always comes
                            // from the getter.
                            if (dg.SelectedRows.Count > 1|| !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                            {
                                Element el = null;
                                elements = new List<Element>();


                                List<DataGridViewRow> l = DataGridViewUtilities.GetSelectedRows(dg);


                                foreach (DataGridViewRow r in l)
                                {
                                    el = ElementInfoCS.GetElement(doc, (int)r.Cells["Id"].Value);

                                    if (el.Category != null)
                                    {
                                        elements.Add(el);
                                        if (category == null)
                                        {
                                            category = el.Category;
                                        }
                                        else
                                        {
                                            if (category.Id != el.Category.Id)//разные категории
                                            {
                                                return false;
                                            }

                                        }
                                    }

                                }

                                if (category != null)
                                {
                                    parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID", ParameterType.Text, "");
                                    return true;
                                }

                                return false;


                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception returns false, and the ref arguments may already have been changed
                // by the steps before it.
                return false;
            }

            return false;
        }
                        
        
    }
}
