/*
 * Decides whether the area recalculation command should be enabled for a set of Revit elements,
 * and gathers what that command needs from a DataGridView selection: one category, a list of
 * elements and the name of an Area parameter. The two menu predicates walk a list of elements.
 * They accept it only when it is non-empty, every element belongs to the active UI document and
 * every element falls into an accepted category. The data-gathering method writes its results
 * through ref arguments and picks a branch by the shape of the grid selection; its boolean result
 * tells the caller whether those values can be used. When the selected column cannot serve as the
 * area parameter, the name is replaced by one returned from
 * InstaceTextParametersGetter.GetParameter for the category.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Stateless helper: every member is static and no fields are shared between calls.
    /// </summary>
    public class CalculateAreas
    {
        /// <summary>
        /// Активирует кнопку пересчета площадей.
        /// <para>Функция меняется</para>
        /// </summary>
        /// <param name="elements">ElementInfoCS</param>
        /// <returns></returns>
        public static  bool SetCalculateAreasMenu2(List<ElementInfoCS> elements, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            // Counts elements in accepted categories; at the end it is compared with the list
            // size.
            int counter = 0;
            foreach (ElementInfoCS element in elements)
            {
                // One element outside the active UI document rejects the whole list at once,
                // before its category is even looked at.
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Element.Document))
                {
                    return false;
                }

                // An element without a category cannot be classified, so the whole list is
                // rejected rather than the element being skipped.
                if (element.Element.Category == null)
                    return false;

                // Categories are compared by the integer value of the category id against
                // BuiltInCategory; windows, doors and generic models are accepted.
                if (element.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows
                    || element.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors
                    || element.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    counter++;
                }
            }

            // True only when every element was counted and the list is not empty. For example, two
            // doors and one wall give counter 2 against Count 3, so the result is false; an empty
            // list gives 0 and is false as well.
            return (counter == elements.Count && counter !=0); 
        }





        /// <summary>
        /// Активирует кнопку пересчета площадей.
        /// <para>Функция используется в коде Временный 2017.</para>
        /// </summary>
        /// <param name="elements">Element</param>
        /// <returns></returns>
        public static bool SetCalculateAreasMenu(List<Element> elements, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            // Same procedure as SetCalculateAreasMenu2, but on plain Element objects and with a
            // narrower set of accepted categories.
            int counter = 0;
            foreach (Element element in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, element.Document))
                {
                    return false;
                }

                if (element.Category == null)
                    return false;

                // Only windows and doors count here, so a generic model makes the result false.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows
                   || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    counter++;
                }
            }

            return (counter == elements.Count && counter != 0);
        }


        /// <summary>
        /// Функция  агрегации данных из DataGridView
        /// для кнопки "Пересчитать Площади".
        /// </summary>
        /// <returns></returns>
        public static bool CalculateAreasGetDataFromDataGrid(ref Category category, ref String parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            // Passed unchanged to every GetParameter lookup below.
            String assemblyName = ConfigAppDomain.GetComponentName();

            try
            {
                // Branch for exactly one selected cell: the column of that cell is the candidate
                // parameter.
                if (dg.SelectedCells.Count == 1)
                {

                    bool selectedParameterIsReadOnly = false;
                    Element selectedElem = null;
                    elements = new List<Element>();

                    // The grid column's Name is used directly as the Revit parameter name looked
                    // up on the element.
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    DataGridViewRow selectedDataGridVieqRow = dg.Rows[dg.SelectedCells[0].RowIndex];

                    // Maps the grid row back to its Revit element; a row that maps to nothing ends
                    // the method with false.
                    selectedElem = Utils.GetElementFromDataGridRow(dg, selectedDataGridVieqRow, doc);

                    if (selectedElem == null)
                        return false;
                    
                    // category is a ref argument and is not cleared on entry. When the element has
                    // no category, the caller's incoming value stays and is used by the checks
                    // below.
                    if (selectedElem.Category != null)
                        category = selectedElem.Category; 

                    StorageType paramStorageType = StorageType.None;

                    if (selectedElem != null)
                    {
                        // If the element has no parameter with the column's name, nothing is
                        // added, so elements stays empty and the flag is set further down.
                        Parameter paramTarget = selectedElem.get_Parameter(parameterName);
                        if (paramTarget != null)
                        {
                            // A parameter that is not of Area type cannot be the target, so it is
                            // treated like a read-only one, which later triggers a substitute
                            // name.
                            if (paramTarget.Definition.ParameterType != ParameterType.Area)
                                selectedParameterIsReadOnly = true;

                            if (paramStorageType == StorageType.None)
                                paramStorageType = paramTarget.StorageType;

                            if (paramTarget.StorageType != paramStorageType)
                                selectedParameterIsReadOnly = true;

                            // The element is kept either way; only the flag differs. A read-only
                            // column still yields the element, but with a replacement parameter
                            // name.
                            if (!paramTarget.IsReadOnly)
                            {
                                category = selectedElem.Category;
                                elements.Add(selectedElem);
                            }
                            else
                            {
                                elements.Add(selectedElem);
                                selectedParameterIsReadOnly = true;
                            }
                        }
                    }


                    // Without a category no substitute parameter can be looked up, so the
                    // selection is refused.
                    if (category != null)
                    {
                        if (elements.Count == 0)
                        {
                            selectedParameterIsReadOnly = true;
                        }

                       

                        // A flagged selection gets parameterName replaced by an Area parameter for
                        // the category; otherwise the column name stays. Both paths return true.
                        if (selectedParameterIsReadOnly)
                        {
                            parameterName = InstaceTextParametersGetter.GetParameter(doc, category, assemblyName, ParameterType.Area, "", 0, 0);
                            return true;

                        }
                        else
                        {
                            return true;
                        }



                    }
                    else
                    {
                        return false;
                    }

                }

                //выделены строки целиком
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow( dg.SelectedCells))
                {

                    // Branch for one whole row or several cells on one row. The column carries no
                    // meaning here, so the parameter name always comes from the lookup.
                    Element selectedElem = null;
                 
                    elements = new List<Element>();

                    // The row of the first selected cell stands for the whole selection.
                    DataGridViewRow selectedDataGridVieqRow = dg.Rows[dg.SelectedCells[0].RowIndex];

                    selectedElem = Utils.GetElementFromDataGridRow(dg, selectedDataGridVieqRow, doc);

                    if (selectedElem == null)
                        return false;

                    if (selectedElem.Category != null)
                           category = selectedElem.Category;

                    if (category != null)
                    {
                        // This branch always returns exactly one element.
                        elements.Add(selectedElem);

                        parameterName = InstaceTextParametersGetter.GetParameter(doc, category, assemblyName, ParameterType.Area, "", 0, 0);
                        return true;

                    }
                    else
                    {
                        return false;
                    }

                }

                //выделены ячейки одного столбца
                if (DataGridViewUtilities.IsSelectedCellsOnSameColumn( dg.SelectedCells))
                {

                    // Branch for several cells in one column. Each row's element is checked
                    // against the column's parameter. The flag accumulates across rows, so one
                    // unsuitable row makes the whole selection use the substitute name.
                    Element selectedElem = null;
                    bool selectedParameterIsReadOnly = false;
                    elements = new List<Element>();

                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    // Rows are gathered from the selection by
                    // DataGridViewUtilities.GetSelectedRows, giving one element per row.
                    List<DataGridViewRow> selectedDataGridVieqRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow selectedDataGridVieqRow in selectedDataGridVieqRows)
                    {

                        // Rows that map to no element are skipped silently rather than failing the
                        // call.
                        selectedElem = Utils.GetElementFromDataGridRow(dg, selectedDataGridVieqRow, doc);

                        if (selectedElem != null)
                        {
                            if (selectedElem.Category != null)
                            {
                                // The first categorized element fixes the category. A later
                                // element from another category aborts with false, leaving
                                // elements partly filled.
                                if (category == null)
                                    category = selectedElem.Category;
                                else
                                    if (category.Id != selectedElem.Category.Id)
                                    return false;
                            }

                            StorageType paramStorageType = StorageType.None;

                            if (selectedElem != null)
                            {
                                // An element without this parameter is not added, yet it does not
                                // set the flag; if no row has the parameter, the empty list sets
                                // the flag below.
                                Parameter paramTarget = selectedElem.get_Parameter(parameterName);
                                if (paramTarget != null)
                                {
                                    if (paramTarget.Definition.ParameterType != ParameterType.Area)
                                        selectedParameterIsReadOnly = true;

                                    if (paramStorageType == StorageType.None)
                                        paramStorageType = paramTarget.StorageType;

                                    if (paramTarget.StorageType != paramStorageType)
                                        selectedParameterIsReadOnly = true;

                                    // As in the single-cell branch, a read-only parameter still
                                    // adds the element but flags the selection.
                                    if (!paramTarget.IsReadOnly)
                                    {
                                        category = selectedElem.Category;
                                        elements.Add(selectedElem);
                                    }
                                    else
                                    {
                                        elements.Add(selectedElem);
                                        selectedParameterIsReadOnly = true;
                                    }
                                }
                            }

                        }



                    }

                    // Example: three door rows selected in a writable Area-typed column keep the
                    // column name. If one of them has that parameter read-only, all three are
                    // still returned, but parameterName comes from the lookup.
                    if (category != null)
                    {
                        if (elements.Count == 0)
                        {
                            selectedParameterIsReadOnly = true;
                        }

                        if (selectedParameterIsReadOnly)
                        {
                            parameterName = InstaceTextParametersGetter.GetParameter(doc, category, assemblyName, ParameterType.Area, "", 0, 0);
                            return true;

                        }
                        else
                        {
                            return true;
                        }



                    }
                    else
                    {
                        return false;
                    }

                }

                //отработка случая, когда выделена любая комбинация ячеек
                if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow (dg.SelectedCells))
                {
                    // Branch for any other mix of cells across several rows or columns. No single
                    // column is meaningful, so only the category is checked.
                    Element selectedElem = null;
                    elements = new List<Element>();

                    List<DataGridViewRow> selectedDataGridVieqRows = DataGridViewUtilities.GetSelectedRows(dg);

                    foreach (DataGridViewRow selectedDataGridVieqRow in selectedDataGridVieqRows)
                    {
                        selectedElem = Utils.GetElementFromDataGridRow(dg, selectedDataGridVieqRow, doc);

                        if (selectedElem != null)
                        {
                           
                            // Only elements with a category are collected. That category must
                            // match across all of them, or the method returns false.
                            if (selectedElem.Category != null)
                            {
                                elements.Add(selectedElem);

                                if (category == null)
                                    category = selectedElem.Category;
                                else
                                    if (category.Id != selectedElem.Category.Id)
                                    return false;
                            }
                        }
                       
                    }

                    if (category != null)
                    {
                        // The parameter name here always comes from the lookup, never from a
                        // column.
                        parameterName = InstaceTextParametersGetter.GetParameter(doc, category, assemblyName, ParameterType.Area, "", 0, 0);
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
            }


            catch
            {
                // Any exception ends with false; the ref arguments keep whatever was written
                // before the failure.
                return false;
            }


            // Reached only when none of the selection-shape branches matched.
            return false;
        }
    }
}
