/*
 * Holds the formatting choices for one data-table column: header text and wrapping, heading
 * orientation, alignment, whether a total is calculated and whether its checkbox is enabled,
 * whether the column is hidden, and a rounding number.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    class DataFormattingSettings
    {
        public bool wrapHeaderName;
        public bool wrapText;
        public string columnHeaderName;
        public string headingOrientation;
        public string alignment;
        public string alignmentText;
        public bool calculateTotal;
        public bool hidden;
        public bool calculateTotalCheckBoxEnabled;
        public int roundingNumber;
        /// <summary>
        /// Copies each argument into the public field of the same name, with no checks or
        /// conversion, so callers set every option at construction.
        /// </summary>
        public DataFormattingSettings(bool wrapHeaderName, bool wrapText, string columnHeaderName, string headingOrientation, string alignment, string alignmentText,
                                        bool calculateTotal, bool hidden, bool calculateTotalCheckBoxEnabled, int roundingNumber)
        {
            this.wrapHeaderName = wrapHeaderName;
            this.wrapText = wrapText;
            this.columnHeaderName = columnHeaderName;
            this.headingOrientation = headingOrientation;
            this.alignment = alignment;
            this.alignmentText = alignmentText;
            this.calculateTotal = calculateTotal;
            this.hidden = hidden;
            this.calculateTotalCheckBoxEnabled = calculateTotalCheckBoxEnabled;
            this.roundingNumber = roundingNumber;
        }

    }
}
