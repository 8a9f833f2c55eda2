using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    /// <summary>
    /// Sizes of a table to be drawn, as FindColumnsWidths works them out: column widths (text
    /// width, and cell width with padding) and row heights in internal units, the totals in
    /// millimetres for display, the font sizes, and the (possibly wrapped) cell texts.
    /// </summary>
    class TableDimensions
    {
        public double documentColumnWidth;
        public List<double> dimensionsWidthArray;
        public List<double> cellsWidthArray;
        public double documentHeight;
        public List<double> tableHeightArray;
        public List<double> tableHeightArray4Display;
        public double documentHeight4Display;
        public FontParameters fontParameters;
        public List<List<string>> data;

        public TableDimensions(double documentColumnWidth, List<double> columnWidths, List<double> columnWidthsWithPadding, double documentHeight,
            List<double> rowHeights, List<double> rowHeights4Display, double documentHeight4Display, FontParameters fontParameters, List<List<string>> data)
        {
            this.documentColumnWidth = documentColumnWidth;
            this.dimensionsWidthArray = columnWidths;
            this.cellsWidthArray = columnWidthsWithPadding;
            this.documentHeight = documentHeight;
            this.tableHeightArray = rowHeights;
            this.tableHeightArray4Display = rowHeights4Display;
            this.documentHeight4Display = documentHeight4Display;
            this.fontParameters = fontParameters;
            this.data = data;
        }
    }
}
