/*
 * Keeps sort-grid settings keyed by string codes, along with the code of the previously selected
 * settings and an automatic-sort flag. It uses public fields and a parameterless constructor, the
 * shape XmlSerializer needs to save and load it.
 */
using System.Xml.Serialization;

using PelreLia.Revit.BID.ExtentionsLC;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;

using System.Windows.Forms;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids
{
    public class SortGridsXmlObject
    {
        public string previouslySelectedSettings;
        /// <summary>
        /// Initialized here, so Add can be called on a freshly constructed object without null
        /// checks.
        /// </summary>
        public SerializableDictionary<string, SortGridsSettings> settings = new SerializableDictionary<string, SortGridsSettings>();
        public bool automaticallySortGrids = false;
            
        public SortGridsXmlObject()
        { }


        /// <summary>
        /// Works as an upsert: a new code is added, and a repeated code replaces the settings
        /// stored before.
        /// </summary>
        public void Add(string settingsCode,SortGridsSettings sortGridsettings)
        {
            if (!settings.ContainsKey(settingsCode))
            {
                settings.Add(settingsCode, sortGridsettings);
            }
            else
            {
                settings[settingsCode] = sortGridsettings;
            }
        }
    }

}
