namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    /// <summary>
    /// Names shared by the openings tools.
    /// </summary>
    public static class GlobalParametersOpenings
    {
        /// <summary>
        /// Column of the openings tables that holds each row's ElementChangeType.
        /// </summary>
        public static string ChangeTypeOpeningFiledName = "ChangeType";
    }
}
