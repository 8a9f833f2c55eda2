/*
 * Sorts ListViewFieldsOrderListClass items in ascending order of their defaultIndex field, for use
 * in sort calls that take a comparer.
 */
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class ListViewItemSorterForDefaultIndexes : IComparer<ListViewFieldsOrderListClass>
    {
        public int Compare(ListViewFieldsOrderListClass index1, ListViewFieldsOrderListClass index2)
        {
            return index1.defaultIndex.CompareTo(index2.defaultIndex);
        }
    }
}
