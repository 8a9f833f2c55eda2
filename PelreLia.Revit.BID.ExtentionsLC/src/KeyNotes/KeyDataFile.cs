using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.KeyNotes
{
    /// <summary>
    /// Contents of KeyNotesConfig.xml: the rules that give elements a keynote.
    /// </summary>
    [XmlRoot("KeyDataFile")]
    public class KeyDataFile
    {
        [XmlElement("KeyData")]
        public List<KeyData> KeyDatas = new List<KeyData>();
    }
}
