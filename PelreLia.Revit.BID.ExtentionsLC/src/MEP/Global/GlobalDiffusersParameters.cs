/*
 * Exposes one public static, writable string for chart reader configuration.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Global
{
    public static class GlobalDiffusersParameters
    {
        public static string chartReaderConfiguration = "T4R_ChartReaderConfiguration";
    }
}
