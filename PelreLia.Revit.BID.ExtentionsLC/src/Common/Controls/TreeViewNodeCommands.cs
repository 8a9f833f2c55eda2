namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Tag of a browser tree node whose rows the hosting form fills itself
    /// (ITreeViewNodeCommandsProceeder) instead of the browser's row filter.
    /// </summary>
    public class TreeViewNodeCommands
    {
    }
}
