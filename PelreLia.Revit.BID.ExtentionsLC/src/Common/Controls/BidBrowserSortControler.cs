/*
 * Turns the current state of a DataGridView into a filter description and a selection. The filter
 * lists the name and header text of each visible column, and the selection lists the distinct
 * column names of the selected cells. GetFilter needs the grid passed to the second constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class BidBrowserSortControler : ElementInfoControler
    {
        private DataGridView _dataGridView;
        public BidBrowserSortControler()
        {
        }

        public BidBrowserSortControler(DataGridView dataGridView)
        {
            _dataGridView = dataGridView;
        }

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            filter.SerializationName = "_BidBrowserSortControler.xml";
            foreach (DataGridViewColumn column in _dataGridView.Columns)
            {
                // Hidden columns are skipped, so the filter offers only the columns shown in the
                // grid.
                if (column.Visible)
                {
                    var f = new Field();
                    f.Name = column.Name;
                    f.Caption = column.HeaderText;
                    filter.Fields.Add(f);
                }
            }
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            // Groups is created but left empty here.
            filterSelected.Groups = new List<string>();
            foreach (DataGridViewCell cell in _dataGridView.SelectedCells)
            {
                var name = cell.OwningColumn.Name;
                // A column name is added once however many of its cells are selected. For example,
                // three selected cells in column A and one in column B give [A, B], in the order
                // SelectedCells yields them.
                if (!filterSelected.Fields.Contains(name))
                {
                    filterSelected.Fields.Add(name);
                }
            }
        }
    }
}
