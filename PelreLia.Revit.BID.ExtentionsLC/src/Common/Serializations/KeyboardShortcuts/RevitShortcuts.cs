using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyboardShortcuts
{
    /// <summary>
    /// The user's keyboard shortcuts of the host, read from the KeyboardShortcuts.xml the host
    /// keeps in the user's application-data folder of its version.
    /// </summary>
    [XmlRoot("Shortcuts")]
    public class RevitShortcuts
    {
        [XmlElement("ShortcutItem")]
        public List<ShortcutItem> ShortcutItems = new List<ShortcutItem>();

        public RevitShortcuts() { }

        /// <summary>
        /// Null when the file is missing or cannot be read.
        /// </summary>
        public static RevitShortcuts Init(Autodesk.Revit.ApplicationServices.Application app)
        {
            try
            {
                string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Autodesk", "Revit", app.VersionName, "KeyboardShortcuts.xml");
                if (File.Exists(fileName))
                {
                    return Serializer.DeserializeXml(typeof(RevitShortcuts), fileName) as RevitShortcuts;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RevitShortcuts.Init(Application app)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// The shortcuts assigned to the command; the file separates several by '#'.
        /// </summary>
        public List<string> GetShortcuts(string commandId)
        {
            List<string> result = new List<string>();
            foreach (ShortcutItem item in ShortcutItems)
            {
                if (item.CommandId == commandId && !string.IsNullOrEmpty(item.Shortcuts))
                {
                    result.AddRange(item.Shortcuts.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            return result;
        }
    }
}
