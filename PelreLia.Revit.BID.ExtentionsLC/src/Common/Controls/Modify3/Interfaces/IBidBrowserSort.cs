/*
 * Holds two KeyValue filter lists, one general and one taken from the grid, and a list of sort
 * entries as strings.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
    using System.Collections.Generic;

    public interface IBidBrowserSort
    {
        List<KeyValue> RowFilter { get; set; }

        /// <summary>
        /// Stores filter from grid
        /// </summary>
        List<KeyValue> RowFilterGrid { get; set; }

        List<string> Sort { get; set; }
    }
}
