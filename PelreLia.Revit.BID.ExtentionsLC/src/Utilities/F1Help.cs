using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// A form that opens the online help when the user presses F1 (its HelpRequested event).
    /// </summary>
    public interface F1Help
    {
        void OpenHelp(object sender, HelpEventArgs hlpevent);
    }
}
