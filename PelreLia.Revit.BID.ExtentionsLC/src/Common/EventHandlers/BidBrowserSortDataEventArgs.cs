/*
 * Bundles the data for a sort as event arguments. The constructor stores two DataTables, a list of
 * field names and a row-to-row dictionary in public fields, exactly as passed.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers
{
    public class BidBrowserSortDataEventArgs : EventArgs
    {
        public DataTable Main;
        public DataTable Temporary;
        public List<string> Fields;
        public Dictionary<DataRow, DataRow> NewOldRows;

        public BidBrowserSortDataEventArgs(DataTable main, DataTable temporary, List<string> fields,
            Dictionary<DataRow, DataRow> newOldRows)
        {
            Main = main;
            Temporary = temporary;
            Fields = fields;
            NewOldRows = newOldRows;
        }
    }
}
