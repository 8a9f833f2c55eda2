/*
 * Holds one key entry for XML serialization: a key, a search string and a comment, each defaulting
 * to an empty string, plus a property list the constructor creates empty, so it is not null after
 * construction.
 */
using PelreLia.Revit.BID.ExtentionsLC.KeyNotes;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;


namespace PelreLia.Revit.BID.ExtentionsLC.KeyNotes
{
    public class KeyData
    {
        [XmlElement]
        public String Key = "";
        [XmlElement]
        public String SearcString = "";
        [XmlElement]
        public String Comment = "";
        public List<PropertyData> Properties;
        public KeyData()
        {
            Properties = new List<PropertyData>();
        }

    }
}
