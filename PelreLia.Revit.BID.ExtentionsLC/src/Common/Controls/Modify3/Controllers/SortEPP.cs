/*
 * Holds the sort and row-filter settings of a browser through IBidBrowserSort: one list of sort
 * entries and two lists of KeyValue filters. Each list starts empty, so a reader gets an empty
 * list rather than null unless a setter assigns null.
 */
using System.Windows.Forms;
using System.Collections.Generic;

using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Controllers
{
    /// <summary>
    /// Each property is a simple get/set over its backing list; a setter replaces the list instead
    /// of copying it.
    /// </summary>
    public class SortEPP : IBidBrowserSort
    {
        private List<string> sort = new List<string>();
        public List<string> Sort
        {
            get { return sort; }
            set { sort = value; }
        }

        private List<KeyValue> rowFilter = new List<KeyValue>();
        public List<KeyValue> RowFilter
        {
            get { return rowFilter; }
            set { rowFilter = value; }
        }

        private List<KeyValue> rowFilterGrid = new List<KeyValue>();
        public List<KeyValue> RowFilterGrid
        {
            get { return rowFilterGrid; }
            set { rowFilterGrid = value; }
        }
    }
}
