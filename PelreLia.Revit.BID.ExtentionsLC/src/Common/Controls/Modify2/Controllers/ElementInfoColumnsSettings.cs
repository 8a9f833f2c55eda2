using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Fixed columns of the element browser's grid.
    /// </summary>
    public static class ElementInfoColumnsSettings
    {
        /// <summary>
        /// The hidden column whose cells hold each row's ElementInfoCS.
        /// </summary>
        public static readonly DataGridViewColumn COlumnElementHid = new DataGridViewTextBoxColumn() { Name = GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, Visible = false };
    }
}
