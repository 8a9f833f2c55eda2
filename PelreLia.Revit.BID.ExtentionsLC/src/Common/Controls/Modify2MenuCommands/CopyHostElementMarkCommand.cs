using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Copies the Mark of each element's host (a door's or window's wall) into a text parameter
    /// of the element, and reads from the browser grid what such grid commands work on.
    /// </summary>
    public static class CopyHostElementMarkCommand
    {
        /// <summary>
        /// The command is offered when hosted family instances of the active document are
        /// selected.
        /// </summary>
        public static bool SetCopyHostElementMarkMenu(List<Element> selectedElements, ExternalCommandData commandData)
        {
            if (selectedElements == null)
                return false;
            Document document = commandData.Application.ActiveUIDocument.Document;
            return selectedElements.Any(e => e is FamilyInstance && ((FamilyInstance)e).Host != null && e.Document == document);
        }

        /// <summary>
        /// Writes each element's host Mark into the element's parameter of that name; true when at
        /// least one element got a value.
        /// </summary>
        public static bool CopyHostElementMark(string parameterName, List<Element> elements)
        {
            bool written = false;
            foreach (Element element in elements)
            {
                try
                {
                    Element host = ElementInfoCS.GetHostElement(element);
                    Parameter parameter = element.get_Parameter(parameterName);
                    if (host == null || parameter == null || parameter.IsReadOnly || parameter.StorageType != StorageType.String)
                        continue;
                    Parameter hostMark = host.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    parameter.Set(hostMark != null ? hostMark.AsString() ?? "" : "");
                    written = true;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" CopyHostElementMark ", ex);
                }
            }
            return written;
        }

        /// <summary>
        /// Reads the grid selection: the category of the selected rows' elements (one category
        /// only, else false), the elements, and as parameterName the column of the current cell.
        /// askForParameter is true when that column is no writable instance parameter of the
        /// wanted storage type, so the caller has to ask for one.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool askForParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dataGridView, Document document, StorageType storageType)
        {
            return GetDataFromDataGrid(out askForParameter, ref category, ref parameterName, ref elements, dataGridView,
                p => p.StorageType == storageType);
        }

        /// <summary>
        /// The same for a writable text parameter; the flag is always set by the callers.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool askForParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dataGridView, Document document, bool textParameter)
        {
            return GetDataFromDataGrid(out askForParameter, ref category, ref parameterName, ref elements, dataGridView,
                p => !textParameter || p.StorageType == StorageType.String);
        }

        /// <summary>
        /// The same for a writable parameter of the given parameter type (e.g. Length).
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool askForParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dataGridView, Document document, ParameterType parameterType, bool checkParameterType)
        {
            return GetDataFromDataGrid(out askForParameter, ref category, ref parameterName, ref elements, dataGridView,
                p => !checkParameterType || p.Definition.ParameterType == parameterType);
        }

        private static bool GetDataFromDataGrid(out bool askForParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, DataGridView dataGridView, Func<Parameter, bool> fits)
        {
            askForParameter = true;
            elements = new List<Element>();
            if (dataGridView == null)
                return false;

            var rows = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
                rows.Add(row);
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                if (!rows.Contains(cell.OwningRow))
                    rows.Add(cell.OwningRow);

            foreach (DataGridViewRow row in rows)
            {
                Element element = GetElement(row);
                if (element == null || element.Category == null)
                    continue;
                if (category == null)
                    category = element.Category;
                else if (category.Id.IntegerValue != element.Category.Id.IntegerValue)
                    return false;
                elements.Add(element);
            }
            if (category == null)
                return false;

            DataGridViewColumn column = dataGridView.CurrentCell != null ? dataGridView.Columns[dataGridView.CurrentCell.ColumnIndex] : null;
            if (column != null && elements.Count > 0)
            {
                string name = string.IsNullOrEmpty(column.DataPropertyName) ? column.Name : column.DataPropertyName;
                Parameter parameter = elements[0].get_Parameter(name);
                if (parameter != null && !parameter.IsReadOnly && fits(parameter))
                {
                    parameterName = name;
                    askForParameter = false;
                }
            }
            return true;
        }

        private static Element GetElement(DataGridViewRow row)
        {
            if (!row.DataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                return null;
            object value = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
            if (value is ElementInfoCS)
                return ((ElementInfoCS)value).Element;
            return value as Element;
        }
    }
}
