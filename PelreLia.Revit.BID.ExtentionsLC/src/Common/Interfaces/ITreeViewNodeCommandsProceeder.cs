/*
 * Declares a handler run after a tree node is selected.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Interfaces
{
    using System.Windows.Forms;

    public interface ITreeViewNodeCommandsProceeder
    {
        void AfterSelect(ref DataGridView dataGridView, TreeNode node);
    }
}
