namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using System.Windows.Forms;

    /// <summary>
    /// Interface for BidBrowserForm classes 
    /// </summary>
    public interface IBidBrowserForm
    {
        void SetRowFilter(TreeNode node);
    }
}
