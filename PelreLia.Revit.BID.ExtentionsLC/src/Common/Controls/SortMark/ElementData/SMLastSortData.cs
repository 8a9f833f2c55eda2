/*
 * Stores the last sort state for one category and sort-mark parameter, and converts it to and from
 * XML text. GetName builds a file name from the two attribute fields, Serialize writes the object
 * as a string, and DeSerialize rebuilds an instance from that string.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.ElementData
{
    [Serializable]
    public class SMLastSortData
    {
        [XmlAttribute] public string CategoryName;
        public SMLastSortDataItems DataItems = new SMLastSortDataItems();

        [XmlAttribute] public string SortMarkParameterInternalName; //Это поля класса.

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances when
        /// deserializing.
        /// </summary>
        public SMLastSortData()
        {
        }


        public SMLastSortData(string categoryName, string parameterName) : this()
        {
            SortMarkParameterInternalName = parameterName;
            CategoryName = categoryName;
        }

        public string GetName()
        {
            return GetName(CategoryName, SortMarkParameterInternalName);
        }

        public static string GetName(string categoryName, string parameterName)
        {
            // A null part adds nothing, because string concatenation treats null as empty; for
            // example, Walls and Mark give a name ending in -Walls-Mark.xml.
            return "PelreLia.Revit.BID.SortMark.ElementData.SMLastSortData-" + categoryName + "-" +
                   parameterName + ".xml";
        }

        public static SMLastSortData DeSerialize(string content)
        {
            SMLastSortData result = null;
            var serializer = new XmlSerializer(typeof (SMLastSortData));
            var reader = new StringReader(content);
            // Ignore skips any DTD instead of rejecting it, and a null resolver stops external
            // references from being loaded.
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Ignore,
                XmlResolver = null
            };
            using (var xmlReader = XmlReader.Create(reader, settings))
            {
                result = (SMLastSortData) serializer.Deserialize(xmlReader);
            }

            return result;
        }

        //Сериализуем класс в строку
        public string Serialize()
        {
            string result = null;
            //Этот код крайне важный - Убирает лишние ПРОСТРАНСТВА Имен!
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the serializer from writing
            // its default xsi and xsd declarations.
            ns.Add("", "");
            var serializer = new XmlSerializer(typeof (SMLastSortData));
            var writer = new StringWriter();
            serializer.Serialize(writer, this, ns);

            result = writer.ToString();
            return result;
        }
    }
}
