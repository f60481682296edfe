/*
 * Describes the XML document written for one device: a device root holding an objectData element,
 * a components list, a dataBlocks list and an image element. XmlSerializer takes every tag and
 * attribute name from the attributes on the properties, mostly through private constants, so those
 * constants fix the format. The constructor creates empty lists and an image, so a new device
 * serializes empty components and dataBlocks wrappers instead of omitting them. objectData stays
 * null until it is assigned, and every address, length and time value is text formatted by whoever
 * fills it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig
{
    [XmlRoot("device")]
    public class VPDeviceXml
    {
        private const string XmlTagComponents = "components";
        private const string XmlTagDataBlocks = "dataBlocks";

        /// <summary>
        /// Like the other internal tag constants, this one is not used by the XmlRoot above, which
        /// spells out "device" directly.
        /// </summary>
        internal const string XmlTagDevice = "device";

        [XmlElement("objectData")]
        public VPDeviceObjectDataXml DeviceObjectData { get; set; }

        /// <summary>
        /// Each entry is wrapped as a component element inside components. List order becomes
        /// document order, which VPDeviceDocumentation sets by slot.
        /// </summary>
        [XmlArray(XmlTagComponents)]
        [XmlArrayItem("component")]
        public List<VPComponentXml> Components { get; set; }

        [XmlArray(XmlTagDataBlocks)]
        [XmlArrayItem("dataBlock")]
        public List<VPDataBlockXml> DataBlocks { get; set; }

        [XmlElement("image")]
        public VPImage Image { get; set; }

        public VPDeviceXml()
        {
            Components = new List<VPComponentXml>();
            DataBlocks = new List<VPDataBlockXml>();
            Image = new VPImage();
        }
    }

    /// <summary>
    /// Header attributes of the device. Null properties are left out of the XML, so an empty string
    /// is needed to force an attribute to appear.
    /// </summary>
    public class VPDeviceObjectDataXml
    {
        internal const string XmlTagObjectData = "objectData";

        private const string XmlAttributeName = "name";
        private const string XmlAttributeType = "type";
        private const string XmlAttributeOrder = "order";
        private const string XmlAttributeVersion = "version";
        private const string XmlAttributeDescription = "description";

        [XmlAttribute(XmlAttributeName)]
        public string Name { get; set; }

        [XmlAttribute(XmlAttributeType)]
        public string Type { get; set; }

        [XmlAttribute(XmlAttributeOrder)]
        public string Order { get; set; }

        [XmlAttribute(XmlAttributeVersion)]
        public string Version { get; set; }

        [XmlAttribute(XmlAttributeDescription)]
        public string Description { get; set; }
    }

    public class VPComponentXml
    {
        internal const string XmlTagComponent = "component";

        private const string XmlAttributeSlot = "slotDesignation";
        private const string XmlAttributeName = "name";
        private const string XmlAttributeOrder = "order";

        /// <summary>
        /// Marked Obsolete but still applied to InputAddress and OutputAddress, so both attributes
        /// keep appearing next to the start/end pairs.
        /// </summary>
        [Obsolete]
        private const string XmlAttributeInputAddress = "inputAddress";

        [Obsolete]
        private const string XmlAttributeOutputAddress = "outputAddress";
        private const string XmlAttributeInputStartAddress = "inputStartAddress";
        private const string XmlAttributeOutputStartAddress = "outputStartAddress";
        private const string XmlAttributeInputEndAddress = "inputEndAddress";
        private const string XmlAttributeOutputEndAddress = "outputEndAddress";

        private const string XmlAttributeIsDiagnosticAddress = "isDiagnosticAddress";
        private const string XmlAttributeInterfaceAddressInfo = "interfaceAddressInfo";
        private const string XmlAttributeDescription = "description";

        [XmlAttribute(XmlAttributeSlot)]
        public string Slot { get; set; }

        [XmlAttribute(XmlAttributeName)]
        public string Name { get; set; }

        [XmlAttribute(XmlAttributeOrder)]
        public string Order { get; set; }

        /// <summary>
        /// Holds the preformatted display range such as "100 - 103" or "500*", while the start/end
        /// attributes hold the raw numbers.
        /// </summary>
        [XmlAttribute(XmlAttributeInputAddress)]
        public string InputAddress { get; set; }

        [XmlAttribute(XmlAttributeOutputAddress)]
        public string OutputAddress { get; set; }

        [XmlAttribute(XmlAttributeInputStartAddress)]
        public string InputStartAddress { get; set; }

        [XmlAttribute(XmlAttributeOutputStartAddress)]
        public string OutputStartAddress { get; set; }

        [XmlAttribute(XmlAttributeInputEndAddress)]
        public string InputEndAddress { get; set; }

        [XmlAttribute(XmlAttributeOutputEndAddress)]
        public string OutputEndAddress { get; set; }

        [XmlAttribute(XmlAttributeInterfaceAddressInfo)]
        public string InterfaceAddressInfo { get; set; }

        /// <summary>
        /// A bool, so it is written as true or false on every component.
        /// </summary>
        [XmlAttribute(XmlAttributeIsDiagnosticAddress)]
        public bool IsDiagnosticAddress { get; set; }

        [XmlAttribute(XmlAttributeDescription)]
        public string Description { get; set; }
    }

    /// <summary>
    /// VPDeviceDocumentation never adds to DataBlocks, so in its output this list is written as an
    /// empty element.
    /// </summary>
    public class VPDataBlockXml
    {
        internal const string XmlTagDataBlock = "dataBlock";

        private const string XmlAttributeName = "name";
        /// <summary>
        /// Tag names differ from the property names here: Length maps to sizeInByte and Comment
        /// maps to description.
        /// </summary>
        private const string XmlAttributeLength = "sizeInByte";
        private const string XmlAttributeModificationTime = "modificationTime";
        private const string XmlAttributeComment = "description";

        [XmlAttribute(XmlAttributeName)]
        public string Name { get; set; }

        [XmlAttribute(XmlAttributeLength)]
        public string Length { get; set; }

        [XmlAttribute(XmlAttributeModificationTime)]
        public string ModificationTime { get; set; }

        [XmlAttribute(XmlAttributeComment)]
        public string Comment { get; set; }
    }
}
