using System.Xml.Serialization;


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class hardwarCompatibilityDescriptionVersionCompatibilityItem {
    
    private hardwarCompatibilityDescriptionVersionCompatibilityItemDefinition[] definitionsField;
    
    private hardwarCompatibilityDescriptionVersionCompatibilityItemConfiguration[] configurationsField;
    
    private string baseTypeField;
    
    private string typeField;
    
    private string categoryField;
    
    private string groupField;
    
    private string sortField;
    
    private string nameField;

    /// <remarks/>
    [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.Xml.Serialization.XmlArrayItemAttribute("definition", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
    public hardwarCompatibilityDescriptionVersionCompatibilityItemDefinition[] definitions {
        get {
            return this.definitionsField;
        }
        set {
            this.definitionsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [System.Xml.Serialization.XmlArrayItemAttribute("configuration", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
    public hardwarCompatibilityDescriptionVersionCompatibilityItemConfiguration[] configurations {
        get {
            return this.configurationsField;
        }
        set {
            this.configurationsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string baseType {
        get {
            return this.baseTypeField;
        }
        set {
            this.baseTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string category {
        get {
            return this.categoryField;
        }
        set {
            this.categoryField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string group {
        get {
            return this.groupField;
        }
        set {
            this.groupField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string sort {
        get {
            return this.sortField;
        }
        set {
            this.sortField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute("name")]
    public string templateName {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
}
