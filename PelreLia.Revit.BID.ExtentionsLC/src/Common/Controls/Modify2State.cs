using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// The browser's view state kept across a refresh: the rows shown, the sort and filters, and
    /// the grid's position.
    /// </summary>
    public class Modify2State
    {
        public DataGridViewState dgState;
        public List<KeyValue> RowFilter;
        public List<KeyValue> RowFilterGrid;
        public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;
        public List<string> Sort;
    }
}
