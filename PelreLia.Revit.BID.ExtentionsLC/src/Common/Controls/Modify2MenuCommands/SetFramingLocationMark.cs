/*
 * Decides whether the beam-marking menu applies to a set of Revit elements and, from a
 * DataGridView selection, works out the category, the parameter to write and the elements to mark.
 * SetSetFramingLocationMarkMenu only inspects the element list it is given.
 * SetFramingLocationMarkGetDataFromDataGrid returns its three results through ref arguments and
 * reports success as a bool. When the picked column cannot be used for marking, the parameter name
 * falls back to a text parameter found by InstaceTextParametersGetter with the "BID" key.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// установка параметров Location Mark, Start Location Mark, End Location Mark
    /// </summary>
    public class SetFramingLocationMark
    {
        /// <summary>
        /// Returns true only if every element has all three parameters: Location Mark, Start
        /// Location Mark and End Location Mark. The first element missing any one of them ends the
        /// loop with false, and an empty list gives true.
        /// </summary>
        private bool CheckSetFramingLocationMark(List<Element> elems)
        {
            foreach (Element e in elems)
            {
                var lmParam = e.get_Parameter("Location Mark");
                var slmParam = e.get_Parameter("Start Location Mark");
                var elmParam = e.get_Parameter("End Location Mark");
                if (lmParam == null | slmParam == null | elmParam == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// Модификация элементов: Меню Маркировка -> Маркировка балок
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static bool SetSetFramingLocationMarkMenu(List<Element> elements, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            // Counts the elements whose category is Structural Framing or Walls; the selection
            // qualifies only if that count equals the list size.
            int allCount = 0;
            // Выбранные элементы - элементы Стен (2000011) или элементы Каркаса (2001320)

            foreach (Element element in elements)
            {
                // An element from a document other than the active UI document rejects the whole
                // selection at once, and so does an element with no category.
                if (DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) == false)
                    return false;
                if (element.Category == null)
                    return false;
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                {
                    allCount = allCount + 1;
                }
            }
            // Example: three elements made of two beams and one door give allCount 2, not 3, so
            // the result is false. An empty list gives 0 and is also rejected.
            if (allCount == elements.Count && allCount != 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// при вызове маркировки, получить данные из DataGrid
        /// </summary>
        /// <param name="category"></param>
        /// <param name="parameterName"></param>
        /// <param name="elements"></param>
        /// <param name="dg"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static bool SetFramingLocationMarkGetDataFromDataGrid(ref Autodesk.Revit.DB.Category category, ref string parameterName, ref List<Element> elements, ref System.Windows.Forms.DataGridView dg, Autodesk.Revit.DB.Document doc)
        {
            // Branches are tried in order: one cell, then one row or cells on one row, then cells
            // in one column, then several rows. The single-cell test must come first because one
            // cell also lies on one row. Any exception, such as an Id cell whose value is not a
            // boxed int, is caught and yields false.
            try
            {
                // из DataGrid
                if (dg.SelectedCells.Count == 1)
                {
                    bool readOnlyCell = false;
                    Element tempElement = null;
                    elements = new List<Element>();
                    // The picked column's Name is taken as the name of the parameter to write.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // Each grid row is mapped back to its element through the value in its Id
                    // column.
                    tempElement = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    // category is a ref argument, so when the element has no category the caller's
                    // incoming value stays in place and decides the result below.
                    if (tempElement.Category != null)
                    {
                        category = tempElement.Category;
                    }

                    StorageType prevParamStorage = StorageType.None;
                    if (tempElement != null)
                    {
                        Parameter param = tempElement.get_Parameter(parameterName);
                        if (param != null)
                        {
                            // Any storage type other than String marks the column as unusable for
                            // marking text.
                            if (param.StorageType != StorageType.String)
                                readOnlyCell = true;

                            if (prevParamStorage == StorageType.None)
                                prevParamStorage = param.StorageType;

                            if (param.StorageType != prevParamStorage)
                                readOnlyCell = true;

                            // The element is added whether or not the parameter is writable; a
                            // read-only parameter only flags the column.
                            if (param.IsReadOnly == false)
                            {
                                category = tempElement.Category;
                                elements.Add(tempElement);
                            }
                            else
                            {
                                elements.Add(tempElement);
                                readOnlyCell = true;
                            }
                        }
                    }
                    // If the element lacks the named parameter, elements stays empty and the
                    // fallback text parameter is used instead. Success depends only on having a
                    // category.
                    if (category != null)
                    {
                        if (elements.Count == 0)
                        {
                            readOnlyCell = true;
                        }
                        if (readOnlyCell)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        }
                        return true;
                    }
                    return false;
                }
                // For a whole row no single column is meaningful, so in this branch elements is
                // returned empty and the parameter name comes from the BID text-parameter lookup.
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Element tempElement = null;
                    elements = new List<Element>();
                    tempElement = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (tempElement.Category != null)
                    {
                        category = tempElement.Category;
                    }
                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }
                    return false;
                }
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    Element tempElement = null;
                    bool readOnlyCell = false;
                    elements = new List<Element>();
                    // All selected cells share one column, so its name is the candidate parameter
                    // for every selected row.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<System.Windows.Forms.DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (System.Windows.Forms.DataGridViewRow row in selectedRows)
                    {
                        tempElement = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (tempElement.Category != null)
                        {
                            // The first categorised row sets the category unless the caller
                            // already passed one in. A row of any other category makes the whole
                            // selection fail.
                            if (category == null)
                            {
                                category = tempElement.Category;
                            }
                            else if (category.Id != tempElement.Category.Id)
                            {
                                return false;
                            }
                        }
                        StorageType prevParamStorage = StorageType.None;
                        if (tempElement != null)
                        {
                            Parameter param = tempElement.get_Parameter(parameterName);
                            if (param != null)
                            {
                                if (param.StorageType != StorageType.String)
                                    readOnlyCell = true;
                                if (prevParamStorage == StorageType.None)
                                    prevParamStorage = param.StorageType;
                                if (param.StorageType != prevParamStorage)
                                    readOnlyCell = true;
                                if (param.IsReadOnly == false)
                                {
                                    category = tempElement.Category;
                                    elements.Add(tempElement);
                                }
                                else
                                {
                                    elements.Add(tempElement);
                                    readOnlyCell = true;
                                }
                            }
                        }
                    }
                    // Example: three rows of one category, one of whose parameters is read-only,
                    // still return true with all three elements, but parameterName switches to the
                    // BID text parameter.
                    if (category != null)
                    {
                        if (elements.Count == 0)
                        {
                            readOnlyCell = true;
                        }
                        if (readOnlyCell)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        }
                        return true;
                    }
                    return false;
                }
                // Cells spread over several rows and columns: every categorised element is
                // collected, all must share one category, and the parameter is taken from the BID
                // lookup.
                if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Element tempElement = null;
                    elements = new List<Element>();
                    List<System.Windows.Forms.DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (System.Windows.Forms.DataGridViewRow row in selectedRows)
                    {
                        tempElement = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (tempElement.Category != null)
                        {
                            // Elements without a category are skipped rather than rejected.
                            elements.Add(tempElement);
                            if (category == null)
                            {
                                category = tempElement.Category;
                            }
                            else if (category.Id != tempElement.Category.Id)
                            {
                                return false;
                            }
                        }
                    }
                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "BID");
                        return true;
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
    }
}
