namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3
{
    /// <summary>
    /// Names shared by the browser's pieces.
    /// </summary>
    public static class WellKnownStrings
    {
        public static class GridViewColumnNames
        {
            /// <summary>
            /// The grid column that holds each row's Revit element.
            /// </summary>
            public const string ElementColumnName = "Element";
        }
    }
}
