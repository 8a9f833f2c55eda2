using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    /// <summary>
    /// Enumerated parameters (structural material, structural usage) with the mark text the user
    /// gives each of their values; the reader puts that text in place of the stored number.
    /// </summary>
    public class SMEnum
    {
        public Dictionary<int, string> Names = new Dictionary<int, string>();
        public Dictionary<int, string> Marks = new Dictionary<int, string>();

        public SMEnum()
        {
        }

        /// <summary>
        /// One entry per value of the enum; each mark starts as the value's name.
        /// </summary>
        public SMEnum(Type enumType) : this()
        {
            foreach (object value in Enum.GetValues(enumType))
            {
                int key = Convert.ToInt32(value);
                Names[key] = value.ToString();
                Marks[key] = value.ToString();
            }
        }
    }

    /// <summary>
    /// The enumerated parameters of a configuration, keyed by parameter ID. Only the marks are
    /// stored in the configuration file; the values come from the host's enums.
    /// </summary>
    public class SMEnums : Dictionary<SMParameterId, SMEnum>, IXmlSerializable
    {
        private SMConfig _config;

        public SMEnums()
        {
            var predefined = new SMPredefinedParameters();
            this[predefined.ParameterStructuralMaterialType.ID()] = new SMEnum(typeof(Autodesk.Revit.DB.Structure.StructuralMaterialType));
            this[predefined.ParameterStructuralUsage.ID()] = new SMEnum(typeof(Autodesk.Revit.DB.Structure.StructuralInstanceUsage));
        }

        public SMEnums(SMConfig config) : this()
        {
            _config = config;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (reader.Name == "Mark")
                {
                    var id = new SMParameterId(reader.GetAttribute("Parameter"));
                    int value = int.Parse(reader.GetAttribute("Value"));
                    string text = reader.ReadElementContentAsString();
                    if (ContainsKey(id))
                        this[id].Marks[value] = text;
                }
                else
                    reader.Skip();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<SMParameterId, SMEnum> item in this)
                foreach (KeyValuePair<int, string> mark in item.Value.Marks)
                {
                    writer.WriteStartElement("Mark");
                    writer.WriteAttributeString("Parameter", item.Key.Value);
                    writer.WriteAttributeString("Value", mark.Key.ToString());
                    writer.WriteString(mark.Value ?? "");
                    writer.WriteEndElement();
                }
        }
    }
}
