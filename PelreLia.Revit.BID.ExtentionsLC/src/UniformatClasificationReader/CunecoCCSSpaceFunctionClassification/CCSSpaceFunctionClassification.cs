/*
 * These are XmlSerializer types for a document whose root element, CCSSpaceFunctionClassification,
 * is in no namespace. The root holds repeated ClassPrimary elements, and each of those holds
 * repeated ObjectClass elements. Unlike the Class/Subclass shape, descriptions come from
 * DescriptionDK attributes and each level carries an IFDGUID attribute. Synonyms sit inside one
 * Synonym wrapper as Concept items.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.CunecoCCSSpaceFunctionClassification {
    using System.Xml.Serialization;

    /// <summary>
    /// The CCS space-function classification as the Cuneco classification service delivers it:
    /// primary classes, their object classes and the synonyms of those.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class CCSSpaceFunctionClassification {

        /// <summary>
        /// Repeated ClassPrimary children sit directly under the root, without a wrapper. The array
        /// stays null when none appear.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ClassPrimary", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CCSSpaceFunctionClassificationClassPrimary[] ClassPrimary { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CCSSpaceFunctionClassificationClassPrimary {

        [System.Xml.Serialization.XmlElementAttribute("ObjectClass", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CCSSpaceFunctionClassificationClassPrimaryObjectClass[] ObjectClass { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code { get; set; }

        /// <summary>
        /// The description comes only from the DescriptionDK attribute; no plain Description
        /// attribute is mapped at this level.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DescriptionDK { get; set; }

        /// <summary>
        /// This is kept as plain text with no GUID format check, so a malformed value still
        /// deserializes.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IFDGUID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CCSSpaceFunctionClassificationClassPrimaryObjectClass {

        /// <summary>
        /// Synonyms are wrapped in one Synonym element, with one Concept element per item.
        /// IsNullable=false makes serialization omit null items instead of writing xsi:nil. A
        /// missing wrapper leaves the array null.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("Synonym", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Concept", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public CCSSpaceFunctionClassificationClassPrimaryObjectClassSynonymConcept[] Synonym { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DescriptionDK { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IFDGUID { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CCSSpaceFunctionClassificationClassPrimaryObjectClassSynonymConcept {

        /// <summary>
        /// The synonym text is the Description attribute of the Concept element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description { get; set; }
    }
}
