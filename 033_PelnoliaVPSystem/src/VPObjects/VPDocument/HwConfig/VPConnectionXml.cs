/*
 * Defines the XML shape of a connection between two devices. The connection element carries its
 * name, type, partner identity, locale and an active flag as attributes. It also holds two child
 * settings elements, one for the local side and one for the partner side, plus an image element.
 * XmlSerializer maps each property to the attribute or element named by the constant in its
 * attribute, so editing a constant changes the XML format, while renaming a property does not.
 */
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig
{
    public class VPConnectionXml
    {
        /// <summary>
        /// Internal, unlike the attribute-name constants, so other types in the assembly can use
        /// the element name; nothing in this class applies it.
        /// </summary>
        internal const string XmlTagConnection = "connection";

        private const string XmlAttributeName = "name";
        private const string XmlAttributeType = "type";
        private const string XmlAttributePartnerDevice = "partnerDevice";
        private const string XmlAttributePartnerOrderNumber = "partnerOrderNumber";
        private const string XmlAttributePartnerId = "partnerId";
        private const string XmlAttributeLocaleId = "localeId";
        private const string XmlAttributeIsActive = "isActive";

        private const string XmlTagLocalSettings = "localSettings";
        private const string XmlTagPartnerSettings = "partnerSettings";

        [XmlAttribute(XmlAttributeName)]
        public string Name { get; set; }

        [XmlAttribute(XmlAttributeType)]
        public string Type { get; set; }

        [XmlAttribute(XmlAttributePartnerDevice)]
        public string PartnerDevice { get; set; }

        [XmlAttribute(XmlAttributePartnerOrderNumber)]
        public string PartnerOrderNumber { get; set; }

        [XmlAttribute(XmlAttributePartnerId)]
        public string PartnerId { get; set; }

        [XmlAttribute(XmlAttributeLocaleId)]
        public string LocaleId { get; set; }

        /// <summary>
        /// As a bool, this attribute is written on every serialization as true or false, even when
        /// the connection is inactive.
        /// </summary>
        [XmlAttribute(XmlAttributeIsActive)]
        public bool IsActive { get; set; }

        /// <summary>
        /// This property stays null until it is assigned, and XmlSerializer then omits the
        /// localSettings element entirely.
        /// </summary>
        [XmlElement(XmlTagLocalSettings)]
        public VPSettingsXml LocalSettings { get; set; }

        [XmlElement(XmlTagPartnerSettings)]
        public VPSettingsXml PartnerSettings { get; set; }

        [XmlElement("image")]
        public VPImage Image { get; set; }

        /// <summary>
        /// Only Image is created up front, so callers can add entries to it directly; both settings
        /// objects stay null.
        /// </summary>
        public VPConnectionXml()
        {
            Image = new VPImage();
        }
    }

    /// <summary>
    /// Shared shape for the local and partner side of a connection. Every value is a plain string,
    /// so no number or address format is checked when reading or writing.
    /// </summary>
    public class VPSettingsXml
    {
        private const string XmlAttributeEndPoint = "endPoint";
        private const string XmlAttributeName = "name";
        private const string XmlAttributeInterface = "interface";
        private const string XmlAttributeAddress = "address";
        private const string XmlAttributeS7LoadAddress = "s7loadAddress";
        private const string XmlAttributeTsap = "tsap";
        private const string XmlAttributeInterfaceRack = "interfaceRack";
        private const string XmlAttributeInterfaceSlot = "interfaceSlot";

        [XmlAttribute(XmlAttributeEndPoint)]
        public string EndPoint { get; set; }

        [XmlAttribute(XmlAttributeName)]
        public string Name { get; set; }

        [XmlAttribute(XmlAttributeInterface)]
        public string Interface { get; set; }

        [XmlAttribute(XmlAttributeAddress)]
        public string Address { get; set; }

        /// <summary>
        /// Tsap, rack and slot are kept as text exactly as given, with no parsing on either side.
        /// </summary>
        [XmlAttribute(XmlAttributeTsap)]
        public string Tsap { get; set; }

        [XmlAttribute(XmlAttributeInterfaceRack)]
        public string InterfaceRack { get; set; }

        [XmlAttribute(XmlAttributeInterfaceSlot)]
        public string InterfaceSlot { get; set; }

        [XmlAttribute(XmlAttributeS7LoadAddress)]
        public string S7LoadAddress { get; set; }
    }
}
