namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark
{
    /// <summary>
    /// Names shared by the sort-mark tool.
    /// </summary>
    public static class SortMarkGlobalParameters
    {
        /// <summary>
        /// Group of the shared parameter file under which the sort-mark parameters are created.
        /// </summary>
        public static string SortMarkSharedParameterGroup = "SortMark";
    }
}
