using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Имя файла XML сохранения настроек окна поиска семейств Revit. Общее для всех версий.
    /// </summary>
    public static class XMLFamilySearchContolFileName
    {
        /// <summary>
        /// Only a file name with no folder; callers decide the directory. The setter changes it for
        /// every caller in the process, since the field is static.
        /// </summary>
        private static string _xmlFileName = "FamilySearchContolSettings.xml";
        public static string XmlFileName
        {
            get { return _xmlFileName; }
            set { _xmlFileName = value; }
        }
    }

    /// <summary>
    /// Имя файла XML сохранения настроек окна поиска семейств и сборок Revit. Общее для всех версий.
    /// </summary>
    public static class XMLFamilyAssemblySearchContolFileName
    {
        /// <summary>
        /// Kept separate from the family-only search file so the two windows save their settings
        /// independently; the setter is shared process-wide like the one above.
        /// </summary>
        private static string _xmlFileName = "FamilySearchAssemblyContolSettings.xml";
        public static string XmlFileName
        {
            get { return _xmlFileName; }
            set { _xmlFileName = value; }
        }
    }

}
