/*
 * Holds one name-value pair that XML serialization writes as two attributes. Both fields default
 * to empty strings.
 */
#region Namespaces

using System.Windows.Forms;
using System.Drawing.Printing;
using System.Xml;
using System.Xml.Serialization;
using System.Data.OleDb;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;



#endregion // Namespaces


namespace PelreLia.Revit.BID.ExtentionsLC.KeyNotes
{
    public class PropertyData
    {

        [XmlAttribute()]
        public string PropertyName = "";
        [XmlAttribute()]
        public string PropertyValue = "";

        public PropertyData(string PropertyName, string PropertyValue)
        {
            this.PropertyName = PropertyName;
            this.PropertyValue = PropertyValue;
        }
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild objects when reading
        /// XML.
        /// </summary>
        public PropertyData()
        { 
        }
    }
}
