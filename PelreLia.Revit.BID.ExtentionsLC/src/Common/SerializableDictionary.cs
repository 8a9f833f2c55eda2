/*
 * Reads and writes the dictionary as one item element per entry, each holding a key element and a
 * value element. WriteXml serializes each value with a serializer built for its runtime type and
 * names that type in an attribute. ReadXml starts on the dictionary element, uses that attribute
 * to pick the serializer again, and leaves the reader after the dictionary's end tag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: one &lt;item&gt; per entry with its
    /// &lt;key&gt; and &lt;value&gt;. The value's own type is written with it, so a dictionary of
    /// object values keeps each value's type.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty dictionary element has no end tag, so reading past it and returning adds
            // nothing and keeps any entries already present.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
            {
                return;
            }
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Whitespace or other non-element nodes between items are skipped so that
                // ReadStartElement("item") lands on an element.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                // The attribute must be read before ReadStartElement moves off the value element;
                // a missing or unresolvable type falls back to TValue.
                string typeName = reader.GetAttribute("type");
                Type valueType = string.IsNullOrEmpty(typeName) ? typeof(TValue) : Type.GetType(typeName) ?? typeof(TValue);
                // An empty value element has no inner element and no end tag, so the entry gets
                // default(TValue).
                bool emptyValue = reader.IsEmptyElement;
                reader.ReadStartElement("value");
                TValue value = default(TValue);
                if (!emptyValue)
                {
                    value = (TValue)new XmlSerializer(valueType).Deserialize(reader);
                    reader.ReadEndElement();
                }

                // The indexer lets a repeated key overwrite the earlier value instead of throwing.
                this[key] = value;
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // One key serializer serves every entry; values get a serializer per entry because
            // their runtime types can differ.
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            foreach (KeyValuePair<TKey, TValue> item in this)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, item.Key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                // A null value is written as an empty value element without a type attribute.
                if (item.Value != null)
                {
                    Type valueType = item.Value.GetType();
                    writer.WriteAttributeString("type", valueType.AssemblyQualifiedName);
                    new XmlSerializer(valueType).Serialize(writer, item.Value);
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
