/// <summary>
/// A named value handed to the activation commands of a feature (for example ownerComponentSlotNumber).
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class ParametersTypeParameter {

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Value { get; set; }
}
