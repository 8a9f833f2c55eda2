using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controls
{
    /// <summary>
    /// The row of saved sort-mark configurations: the list and its Save, Save As, Rename and
    /// Delete buttons. The form that hosts it handles their events.
    /// </summary>
    public partial class SMConfigurationControl : UserControl
    {
        public SMConfigurationControl()
        {
            InitializeComponent();
        }
    }
}
