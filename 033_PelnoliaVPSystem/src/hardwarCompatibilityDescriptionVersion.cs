using System.Xml.Serialization;


/// <remarks/>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class hardwarCompatibilityDescriptionVersion {

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("compatibilityItem", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public hardwarCompatibilityDescriptionVersionCompatibilityItem[] compatibilityItem { get; set; }
}
