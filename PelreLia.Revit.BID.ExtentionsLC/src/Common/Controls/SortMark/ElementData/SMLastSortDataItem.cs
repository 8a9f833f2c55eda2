/*
 * Serializable key and value pair whose two strings are written as XML attributes instead of child
 * elements.
 */
using System;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.ElementData
{
    [Serializable]
    public class SMLastSortDataItem
    {
        [XmlAttribute]
        public string Key;

        [XmlAttribute]
        public string Value;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to rebuild items when reading.
        /// </summary>
        public SMLastSortDataItem()
        {
        }

        public SMLastSortDataItem(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
