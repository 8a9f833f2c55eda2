using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandCreateParameters : IExternalCommand
    {
        /// <summary>
        /// Reads a data file (one column per parameter, its name, unit type and display unit in the
        /// header), creates the project parameters it names that are missing, and writes the chosen
        /// row into the selected elements. The changes stay when the dialog ends with OK.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string caption = Ac.Mui.Localization.GetString("commandCreateParametes");
            GeneralParameterCreatorForm form = new GeneralParameterCreatorForm(commandData, caption);
            Transaction transaction = TransactionUtilities.Start(commandData.Application.ActiveUIDocument.Document, caption);
            if (form.ShowDialog() == DialogResult.OK)
            {
                TransactionUtilities.Commit(transaction);
                return Result.Succeeded;
            }
            TransactionUtilities.RollBack(transaction);
            return Result.Cancelled;
        }
    }
}
