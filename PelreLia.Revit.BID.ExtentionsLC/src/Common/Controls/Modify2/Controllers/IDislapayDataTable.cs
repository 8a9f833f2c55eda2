/*
 * Declares building a temporary DataTable from a source table, grouping fields and visible
 * columns, and showing such a table in a DataGridView.
 */
using System.Collections.Generic;
using System.Data;
using System;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public interface IDislapayDataTable
    {
        System.Data.DataTable GetTmpTable(DataTable dataTable, List<string> groupFields, List<string> visibleColumns);
        /// <summary>
        /// Also receives the source table, parameter data, a DataSourceChanged handler and saved
        /// column widths.
        /// </summary>
        void ShowTmpTable(DataTable t, bool RefreshDataNeeded, DataGridView dataGridView, List<string> _groupFields, DataTable _dataTable, ParameterDataManager ParameterData, EventHandler DataSourceChanged, Dictionary<string, int> _columnsWidths);
    }
}
