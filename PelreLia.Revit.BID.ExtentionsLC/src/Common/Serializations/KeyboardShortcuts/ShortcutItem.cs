/*
 * Holds one command's keyboard shortcuts, which XmlSerializer writes as the CommandId and
 * Shortcuts attributes.
 */
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyboardShortcuts
{
    public class ShortcutItem
    {
        [XmlAttribute("CommandId")]
        public string CommandId;

        [XmlAttribute("Shortcuts")]
        public string Shortcuts;

        public ShortcutItem() { }
    }
}
