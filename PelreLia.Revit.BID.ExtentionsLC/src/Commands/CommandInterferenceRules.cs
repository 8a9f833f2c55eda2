/*
 * Builds a modal dialog around a rules grid control and fills that control through an
 * interference-check controller. The controller is given the command data, the control and the
 * library location before the form exists, so a failed start ends the command before any window
 * appears. After the dialog closes with OK, the grid is written back through the same controller.
 * Cancel, Escape or closing the window returns Cancelled and writes nothing.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.RulesConfiguration;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Controllers;

namespace PelreLia.Revit.BID.ExtentionsLC.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandInterferenceRules : IExternalCommand
    {
        /// <summary>
        /// Edits the rules of the interference check (category, related category, clearance shape,
        /// insert type and its parameters), starting from the library's copy the first time; the
        /// rules are saved on OK.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ConfigureRulesControl rulesControl = new ConfigureRulesControl();
            rulesControl.Dock = DockStyle.Fill;
            InterferenceCheckController controller = new InterferenceCheckController();
            // On false, the localized text goes back to Revit through message and the command ends
            // with Failed.
            if (!controller.Init(commandData, rulesControl, App.LibraryLocation))
            {
                message = Ac.Mui.Localization.GetString("messageCannotLoadConfigurationData");
                return Result.Failed;
            }

            using (Form form = new Form())
            {
                FlowLayoutPanel buttons = new FlowLayoutPanel();
                buttons.Dock = DockStyle.Bottom;
                buttons.AutoSize = true;
                // Right-to-left flow puts the first button added, Cancel, at the right edge, with
                // OK placed to its left.
                buttons.FlowDirection = FlowDirection.RightToLeft;
                Button buttonCancel = new Button();
                buttonCancel.Text = Ac.Mui.Localization.GetString("buttonCancel");
                buttonCancel.DialogResult = DialogResult.Cancel;
                Button buttonOK = new Button();
                buttonOK.Text = Ac.Mui.Localization.GetString("buttonOK");
                buttonOK.DialogResult = DialogResult.OK;
                buttons.Controls.Add(buttonCancel);
                buttons.Controls.Add(buttonOK);

                form.Text = Ac.Mui.Localization.GetString("CommandInterferenceRules");
                form.ClientSize = new System.Drawing.Size(800, 500);
                form.StartPosition = FormStartPosition.CenterScreen;
                // Enter presses OK and Escape presses Cancel. Each button's DialogResult value
                // closes the modal form, so no click handlers are needed.
                form.AcceptButton = buttonOK;
                form.CancelButton = buttonCancel;
                // The fill control is added before the bottom-docked strip. WinForms lays out
                // docked controls starting from the last one added, so the strip takes the bottom
                // edge first and the grid fills what is left. In the reverse order, the grid would
                // run under the buttons.
                form.Controls.Add(rulesControl);
                form.Controls.Add(buttons);
                if (form.ShowDialog() != DialogResult.OK)
                    return Result.Cancelled;
                // Saved before the form (and the grid with it) is disposed.
                controller.Serialize(rulesControl.dgData);
            }
            return Result.Succeeded;
        }
    }
}
