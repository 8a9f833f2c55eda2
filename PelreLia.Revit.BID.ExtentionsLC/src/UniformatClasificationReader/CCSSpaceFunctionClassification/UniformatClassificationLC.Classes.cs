/*
 * These are XmlSerializer types for a three-level XML shape. Class elements hold repeated Subclass
 * elements, and those hold repeated Synonym elements. ID, Code and Description are read from
 * attributes, not from element text. Element names come from the XmlElement attributes, because
 * the types are anonymous.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.CCSSpaceFunctionClassification {
    using System.Xml.Serialization;

    /// <summary>
    /// A main class of the CCS space-function classification file, with its subclasses.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CCSSpaceFunctionClassificationClass {

        /// <summary>
        /// Each Subclass child element with an unqualified name becomes one array item, with no
        /// wrapper element. The array stays null when no Subclass appears.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Subclass", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CCSSpaceFunctionClassificationClassSubclass[] Subclass { get; set; }

        /// <summary>
        /// This is read from the ID attribute of the Class element; a missing attribute leaves it
        /// null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description { get; set; }
    }

    /// <summary>
    /// A subclass (space function) of a main class, with its synonyms.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CCSSpaceFunctionClassificationClassSubclass {

        /// <summary>
        /// Each Synonym child element becomes one array item, with no wrapper element. The array
        /// stays null when the subclass has no synonyms.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Synonym", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CCSSpaceFunctionClassificationClassSubclassSynonym[] Synonym { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description { get; set; }
    }

    /// <summary>
    /// Another name for a subclass.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CCSSpaceFunctionClassificationClassSubclassSynonym {

        /// <summary>
        /// The other name is held in the Concept attribute, not in the element's text.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Concept { get; set; }
    }
}
