/*
 * Shows a TableDataFormatForm for a grid and the Revit command data as a modal dialog, either with
 * a caption or with initTransaction4Modless set first.
 */
using PelreLia.Revit.BID.ExtentionsLC.DrawDataTable;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.BidInterface
{
    public class BidInterface
    {
        public static void DrawTable(DataGridView dgData, ExternalCommandData commandData, bool initTransaction4Modless)
        {
            var drawTable = new TableDataFormatForm(dgData, commandData);
            // Assigned before ShowDialog, which blocks until the dialog is closed.
            drawTable.initTransaction4Modless = initTransaction4Modless;
            drawTable.ShowDialog();
        }

        public static void DrawTable(DataGridView dgData, ExternalCommandData commandData, string caption)
        {
            var drawTable = new TableDataFormatForm(dgData, commandData, caption);
            drawTable.ShowDialog();
        }
    }
}
