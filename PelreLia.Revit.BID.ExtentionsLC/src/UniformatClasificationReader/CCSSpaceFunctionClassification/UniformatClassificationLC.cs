namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.CCSSpaceFunctionClassification {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class CCSSpaceFunctionClassification {
        
        private CCSSpaceFunctionClassificationHeader[] headerField;

       
        private CCSSpaceFunctionClassificationClass[] classField;

       
        private string idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Header", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CCSSpaceFunctionClassificationHeader[] Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Class", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CCSSpaceFunctionClassificationClass[] Class {
            get {
                return this.classField;
            }
            set {
                this.classField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CCSSpaceFunctionClassificationHeader {
        
        private string tableNameField;

        
        private string tableVersionField;

        
        private string tableIDField;

        
        private string createdDateField;

       
        private string createdByUserNameField;

       
        private string createdBySystemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TableName {
            get {
                return this.tableNameField;
            }
            set {
                this.tableNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TableVersion {
            get {
                return this.tableVersionField;
            }
            set {
                this.tableVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TableID {
            get {
                return this.tableIDField;
            }
            set {
                this.tableIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CreatedDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CreatedByUserName {
            get {
                return this.createdByUserNameField;
            }
            set {
                this.createdByUserNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CreatedBySystem {
            get {
                return this.createdBySystemField;
            }
            set {
                this.createdBySystemField = value;
            }
        }
    }
}
