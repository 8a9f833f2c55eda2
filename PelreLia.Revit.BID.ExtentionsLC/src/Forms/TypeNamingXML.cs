namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// Files (read and written through ApplicationData) that keep the naming of new window and
    /// door types between runs.
    /// </summary>
    public static class TypeNamingXML
    {
        public static string WindowsTypeNamingFile = "WindowsTypeNaming.xml";
        public static string DoorsTypeNamingFile = "DoorsTypeNaming.xml";

        /// <summary>
        /// Stored as name, separator and suffix when no custom naming is set.
        /// </summary>
        public static string DefaultString = "Default";
    }
}
