namespace PelreLia.Revit.BID.ExtentionsLC.Resources.ML
{
    /// <summary>
    /// Multi-language texts: a text of the ML resources, translated through the localization
    /// tables when they hold it, else returned as it stands.
    /// </summary>
    internal static class ml
    {
        public static string GetString(string text)
        {
            return Ac.Mui.Localization.GetString(text);
        }
    }
}
