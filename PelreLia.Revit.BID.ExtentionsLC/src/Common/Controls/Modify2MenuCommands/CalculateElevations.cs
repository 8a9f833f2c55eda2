/*
 * Writes computed elevations into a length parameter of Revit elements, and works out from a grid
 * selection which elements and which parameter to write. CalculateElevationsGetDataFromDataGrid
 * fills its ref arguments from the selected cells or rows. When the selected column cannot be used
 * directly, it uses a parameter picked through InstaceTextParametersGetter.GetParameter instead.
 * CalculateElevationss or RecalculateElevations then evaluate one of four elevation codes per
 * element through a CalculateCoordinates instance and set the parameter.
 * SetCalculateElevationsMenu reports whether every element belongs to the active UI document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.Attributes;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class CalculateElevations
    {
        public static void CalculateElevationss(string code, List<Element> elements, string parameterName, ExternalCommandData commandData)
        {
            // ProgressInit is sized to the full element count because ProgressNext runs before the
            // skip test, so skipped elements still advance the bar.
            Ac.Gui.Forms.Progress.ProgressInit(elements.Count);
            var calc = new CalculateCoordinates(commandData, false);
            foreach (Element element in elements)
            {
                Ac.Gui.Forms.Progress.ProgressNext();
                var parameter = element.get_Parameter(parameterName);
                // Null, read-only or non-Length parameters are skipped silently. For example, an
                // element whose named parameter is a text parameter is left untouched.
                if (parameter == null || parameter.IsReadOnly ||
                    parameter.Definition.ParameterType != ParameterType.Length) continue;
                var value = 0.0;
                // B and T give shared elevations and PB and PT give project elevations, each as
                // bottom or top. Any other code falls through with value still 0.0, and that zero
                // is written.
                switch (code)
                {
                    case "B":
                        value = calc.CalculateSharedElevationBottom(element);
                        break;
                    case "T":
                        value = calc.CalculateSharedElevationTop(element);
                        break;
                    case "PB":
                        value = calc.CalculateProjectElevationBottom(element);
                        break;
                    case "PT":
                        value = calc.CalculateProjectElevationTop(element);
                        break;
                }
                // Set changes the model, which the Revit API permits only inside an open
                // transaction, so callers must have started one.
                parameter.Set(value);
            }
            Ac.Gui.Forms.Progress.ProgressMargue();
        }

        /// <summary>
        /// Returns true for an empty list, and false as soon as one element's document fails
        /// DocumentManager.IsActiveUIDocument.
        /// </summary>
        public static bool SetCalculateElevationsMenu(List<Element> elements, ExternalCommandData commandData)
        {
            foreach (Element e in elements)
            {
                if (!DocumentManager.IsActiveUIDocument(commandData.Application, e.Document))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the same calculation as CalculateElevationss but without progress reporting and
        /// without the IsReadOnly skip, so read-only Length parameters are passed to Set as well.
        /// </summary>
        public static void RecalculateElevations(string code, List<Element> elements, string parameterName, ExternalCommandData commandData)
        {
            var calc = new CalculateCoordinates(commandData, false);
            foreach (Element element in elements)
            {
                var parameter = element.get_Parameter(parameterName);
                if (parameter == null || parameter.Definition.ParameterType != ParameterType.Length) continue;
                var value = 0.0;
                switch (code)
                {
                    case "B":
                        value = calc.CalculateSharedElevationBottom(element);
                        break;
                    case "T":
                        value = calc.CalculateSharedElevationTop(element);
                        break;
                    case "PB":
                        value = calc.CalculateProjectElevationBottom(element);
                        break;
                    case "PT":
                        value = calc.CalculateProjectElevationTop(element);
                        break;
                }
                parameter.Set(value);
            }
        }
        /// <summary>
        /// Returns true with parameterName, elements and category filled for the current selection.
        /// It returns false when no category can be settled, when rows differ in category, or when
        /// anything throws, and the ref arguments may already be changed by then. category is only
        /// overwritten by a non-null element category, so a category passed in survives when the
        /// element has none, and the multi-row branches compare the rows against it.
        /// </summary>
        public static bool CalculateElevationsGetDataFromDataGrid(ref Autodesk.Revit.DB.Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            // Passed to GetParameter as its category name argument in every branch.
            const string categoryName = "BID";
            try
            {
                // For a single cell, its column name is the candidate parameter and its row gives
                // the element.
                if (dg.SelectedCells.Count == 1)
                {
                    bool different = false;
                    Element element = null;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    // Each row must carry an "Id" cell holding a boxed int. Any other value, such
                    // as DBNull or a long, makes the unboxing cast throw, and the catch turns that
                    // into false.
                    element = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    if (element.Category != null)
                        category = element.Category;
                    StorageType storageType = StorageType.None;
                    if (element != null)
                    {
                        Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(parameterName);
                        if (parameter != null)
                        {
                            // check for parameter type
                            if (parameter.Definition.ParameterType != ParameterType.Length)
                            {
                                different = true;
                            }
                            // storageType starts at None here, so it takes this parameter's own
                            // storage type and the next comparison cannot flag a single cell.
                            if (storageType == StorageType.None)
                                storageType = parameter.StorageType;
                            if (parameter.StorageType != storageType)
                            {
                                different = true;
                            }
                            // A read-only parameter still puts the element in the list but marks
                            // the column unusable.
                            if (!parameter.IsReadOnly)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                different = true;
                            }
                        }
                    }
                    if (category != null)
                    {
                        // No element has the named parameter, so the column cannot be used either.
                        if (elements.Count == 0)
                        {
                            different = true;
                        }
                        // Example: a selected cell in a text column fails the Length test, so
                        // parameterName is replaced by the GetParameter result, while a writable
                        // Length column keeps the column name. Both paths return true.
                        if (different)
                        {
                            parameterName = SortMark.InstaceTextParametersGetter.GetParameter(doc, category, categoryName, ParameterType.Length, "", 0, 0);
                            return true;
                        }
                        return true;
                    }
                    else
                        return false;
                }
                // One row, or cells on one row: no column is taken, so the parameter always comes
                // from GetParameter and elements holds that row's element.
                if (dg.SelectedRows.Count == 1 || DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Element element = null;
                    elements = new List<Element>();
                    element = ElementInfoCS.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                    elements.Add(element);
                    if (element.Category != null)
                        category = element.Category;
                    if (category != null)
                    {
                        parameterName = SortMark.InstaceTextParametersGetter.GetParameter(doc, category, categoryName, ParameterType.Length, "", 0, 0);
                        return true;
                    }
                    else
                        return false;

                }
                else if (DataGridViewUtilities.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    // When all cells are in one column, the column name is tested on every
                    // selected row's element, and all elements must share one category.
                    Element element = null;
                    bool different = false;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        element = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else if (category.Id != element.Category.Id)
                            {
                                // A row from a second category ends the call with false and leaves
                                // elements partly filled.
                                return false;
                            }
                        }
                        StorageType storageType = StorageType.None;
                        if (element != null)
                        {
                            // Elements without the parameter are left out of elements. One
                            // non-Length or read-only occurrence is enough to switch to
                            // GetParameter.
                            Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(parameterName);
                            if (parameter != null)
                            {
                                // check for parameter type
                                if (parameter.Definition.ParameterType != ParameterType.Length)
                                {
                                    different = true;
                                }
                                if (storageType == StorageType.None)
                                    storageType = parameter.StorageType;
                                if (parameter.StorageType != storageType)
                                {
                                    different = true;
                                }
                                if (!parameter.IsReadOnly)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    different = true;
                                }
                            }
                        }
                    }
                    if (category != null)
                    {
                        if (elements.Count == 0)
                        {
                            different = true;
                        }
                        if (different)
                        {
                            parameterName = SortMark.InstaceTextParametersGetter.GetParameter(doc, category, categoryName, ParameterType.Length, "", 0, 0);
                            return true;
                        }
                        return true;
                    }
                    else
                        return false;
                }
                else if (dg.SelectedRows.Count > 1 || !DataGridViewUtilities.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    // For cells spread over several rows and columns, no column is taken. Elements
                    // with a null category are dropped, the rest must share one category, and the
                    // parameter always comes from GetParameter.
                    Element element = null;
                    elements = new List<Element>();
                    List<DataGridViewRow> selectedRows = DataGridViewUtilities.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        element = ElementInfoCS.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            elements.Add(element);
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            else if (category.Id != element.Category.Id)
                            {
                                return false;
                            }
                        }
                    }
                    if (category != null)
                    {
                        parameterName = SortMark.InstaceTextParametersGetter.GetParameter(doc, category, categoryName, ParameterType.Length, "", 0, 0);
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch
            {
                // Any exception, such as one from a missing "Id" column, yields false.
                return false;
            }
            return false;
        }
    }
}
