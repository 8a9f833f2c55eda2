/*
 * Builds a library folder path from a base location and the document's display unit system. Metric
 * documents get "Metric Library" and imperial ones "Imperial Library", and the result ends with a
 * backslash.
 */
using Autodesk.Revit.DB;

using System.IO;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class LibraryUtilities
    {
        public static string GetLibraryPath(Document doc, string libraryLocaton)
        {
            string libraryPath = string.Empty;
            string libraryFolderName = GetLibraryFolderName(doc);
            libraryPath = Path.Combine(libraryLocaton, libraryFolderName)+"\\";
            return libraryPath;
        }
        public static string GetLibraryFolderName(Document doc)
        {
            string libraryPath = string.Empty;
            // Any other unit system yields no folder name.
            if (doc.DisplayUnitSystem==DisplayUnit.METRIC)
                libraryPath = "Metric Library";
            else if (doc.DisplayUnitSystem == DisplayUnit.IMPERIAL)
                    libraryPath = "Imperial Library";
            return libraryPath;
        }
    }
}
