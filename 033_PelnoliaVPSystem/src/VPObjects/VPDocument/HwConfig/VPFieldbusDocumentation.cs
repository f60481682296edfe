/*
 * Builds an XML description of one fieldbus: the bus, its master device and interface, and the
 * slave devices hung below them. It then stores that description in the configuration of an item
 * looked up by id. The constructor creates the bus element with one master device and one master
 * interface. AddSlave takes an interface handed out earlier and attaches a new slave device with
 * its own interface, which can in turn be passed to AddSlave to nest deeper. Save adds an image,
 * merges this bus into the topology XML already stored on the item and writes the result back,
 * while the remaining classes fix the XML shape through XmlSerializer attributes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig
{
    public class VPFieldbusDocumentation
    {
        private readonly IVPCpuDevice _ownerCpuDevice;
        /// <summary>
        /// Root of this bus's subtree. The master device and each slave added later hang off it,
        /// and Save serializes it as one fieldBus entry, so slaves added after a Save appear only
        /// in the next one.
        /// </summary>
        private readonly VPFieldBusXml _fieldbusDescription;
        private readonly VPTopologyXml _printData = new VPTopologyXml();
        private readonly List<VPInterfaceXml> _masterDescriptions = new List<VPInterfaceXml>();
        /// <summary>
        /// Interfaces created by AddSlave, kept so that a slave's interface can serve as the parent
        /// of further slaves.
        /// </summary>
        private readonly List<VPInterfaceXml> _slaveDescriptions = new List<VPInterfaceXml>();

        private readonly IVPFieldbusConfiguration _fieldbusConfiguration;

        public VPFieldbusDocumentation(IVPCpuDevice ownerCpuDevice, IVPFieldbusConfiguration fieldbusConfiguration)
        {
            _ownerCpuDevice = ownerCpuDevice;
            _fieldbusConfiguration = fieldbusConfiguration;

            // String interpolation stores the ToString text of the fieldbus type, and BusSystemId
            // likewise turns the bus number into text.
            _fieldbusDescription = new VPFieldBusXml
            {
                FieldBusObjectData = new VPFieldBusObjectDataXml
                {
                    FieldbusType = $"{fieldbusConfiguration.FieldbusType}",
                    Name = fieldbusConfiguration.Subnet.NameOfBussystem,
                    BusSystemId = $"{fieldbusConfiguration.Subnet.NumberOfBussystem}"
                }
            };

            _printData.FieldBusItems.Add(_fieldbusDescription);

            VPInterfaceXml masterDescription = new VPInterfaceXml();
            // The master device is named after the item two ItemOwner steps above the master
            // element, not after the element itself.
            _fieldbusDescription.MasterDevices.Add(new VPTopologyDeviceXml()
            {
                DeviceObjectData = new VPTopologyDeviceObjectDataXml()
                {
                    Name = fieldbusConfiguration.MasterElement.ItemOwner.ItemOwner.Name,
                    Description = string.Empty,
                },
                Interfaces = new List<VPInterfaceXml>() { masterDescription }
            });

            masterDescription.Type = "master";
            // Master interfaces are registered here and slave interfaces in AddSlave. AddSlave looks
            // callers' interfaces up in these lists.
            _masterDescriptions.Add(masterDescription);
        }

        /// <summary>
        /// Returns the object that Save serializes, not a copy.
        /// </summary>
        public IVPFieldbusDescription FieldbusDescription => _fieldbusDescription.FieldBusObjectData;

        /// <summary>
        /// Exposes the list itself. It holds exactly the one interface created in the constructor,
        /// which is the starting point for AddSlave.
        /// </summary>
        public IEnumerable<IVPInterfaceDescription> MasterDescription => _masterDescriptions;

        public IVPInterfaceDescription AddSlave(IVPInterfaceDescription masterDescription, IVPDevice slave)
        {
            // The device is built before the parent lookup, but nothing is stored until the lookup
            // succeeds. A rejected interface therefore leaves the tree and both lists unchanged.
            VPTopologyDeviceXml device = new VPTopologyDeviceXml();
            device.DeviceObjectData = new VPTopologyDeviceObjectDataXml()
            {
                Name = slave.Name,
                Description = string.Empty
            };

            // Matches by reference, so only an object obtained from MasterDescription or an earlier
            // AddSlave is accepted. Any other object makes First throw InvalidOperationException.
            VPInterfaceXml vpMasterDescription = _masterDescriptions.Concat(_slaveDescriptions).First(e => e == masterDescription);

            VPInterfaceXml slaveDescription = new VPInterfaceXml();
            device.Interfaces.Add(slaveDescription);
            slaveDescription.Type = "slave";
            _slaveDescriptions.Add(slaveDescription);

            vpMasterDescription.Devices.Add(device);

            // Returned so the caller can pass it back to AddSlave and attach devices behind this
            // slave.
            return slaveDescription;
        }

        /// <summary>
        /// Returns true whenever it returns; a failed lookup or unreadable stored XML surfaces as
        /// an exception instead. Each call adds another image entry with Index 0 and appends this
        /// bus again to the stored topology.
        /// </summary>
        public bool Save(IVPItemDataObject target)
        {
            // The item is found by the data GUID of the master element's owning project, not by
            // the CPU device passed to the constructor.
            IVPItemDataObject cpuDevice = target.FindObjectDataById(_fieldbusConfiguration.MasterElement.OwnerProject.ItemData.DataGuid);

            _fieldbusDescription.Image.Entries.Add(new VPImageEntry() { Index = 0, ImageData = GetImageDataForConnection() });

            const string tagOfDocumentItemXMLData = "TOPOLOGY_DOCUMENTATION";
            // The stored document lives in the 'x_value' entry under TOPOLOGY_DOCUMENTATION; a
            // null or empty value starts a fresh topology.
            string deviceDescription = cpuDevice.Configurations.GetValue(tagOfDocumentItemXMLData, "x_value");

            VPTopologyXml printTopology;

            if (!string.IsNullOrEmpty(deviceDescription))
            {
                using (StringReader textReader = new StringReader(deviceDescription))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(VPTopologyXml));
                    // XmlSerializer throws InvalidOperationException if the stored text is not a
                    // valid topology document.
                    printTopology = (VPTopologyXml)xmlSerializer.Deserialize(textReader);
                }
            }
            else
            {
                printTopology = new VPTopologyXml();
            }

            // Appended, not replaced: buses already stored for this item stay, so the document
            // gains one fieldBus entry per save.
            printTopology.FieldBusItems.Add(_fieldbusDescription);

            using (StringWriter textWriter = new StringWriter())
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(VPTopologyXml));
                xmlSerializer.Serialize(textWriter, printTopology);

                cpuDevice.Configurations.SetValue(tagOfDocumentItemXMLData, "x_value", textWriter.ToString());
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string when no WPF Application exists. Otherwise Dispatcher.Invoke runs
        /// the handler registered under that key on the UI thread, blocking the caller until it
        /// finishes, and Base64-encodes the bytes it returns. The handler receives the CPU device
        /// and the master element. A null byte array makes Convert.ToBase64String throw
        /// ArgumentNullException.
        /// </summary>
        private string GetImageDataForConnection()
        {
            if (Application.Current == null)
            {
                return string.Empty;
            }

            return Application.Current.Dispatcher.Invoke(() =>
            {
                return System.Convert.ToBase64String(VPDynamicEventManager.Instance.InvokeHandler<byte[]>(VPBindingManager.Instance,
                    "{7195C59C-78B1-4553-A357-A0C2749566C9}", new object[] { _ownerCpuDevice, _fieldbusConfiguration.MasterElement }));
            });
        }
    }

    /// <summary>
    /// Serialized as an imageEntry element with an Index attribute and the Base64 image as its
    /// text.
    /// </summary>
    public class VPImageEntry
    {
        [XmlAttribute("Index")]
        public int Index { get; set; }
        [XmlText]
        public string ImageData { get; set; }
    }

    public class VPImage
    {
        public VPImage()
        {
            Entries = new List<VPImageEntry>();
        }

        internal const string XmlTagImage = "image";

        [XmlAttribute("format")]
        public string Format { get; set; } = "png";

        /// <summary>
        /// Each entry is written as a sibling imageEntry element directly under image, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("imageEntry")]
        public List<VPImageEntry> Entries { get; set; }
    }

    [XmlRoot("topology")]
    public class VPTopologyXml
    {
        /// <summary>
        /// XmlSerializer calls this constructor when reading, so FieldBusItems is a list even when
        /// the stored document has no fieldBus elements.
        /// </summary>
        public VPTopologyXml()
        {
            FieldBusItems = new List<VPFieldBusXml>();
        }

        internal const string XmlTagTopology = "topology";

        [XmlElement("fieldBus")]
        public List<VPFieldBusXml> FieldBusItems { get; set; }
    }

    public class VPFieldBusXml
    {
        public VPFieldBusXml()
        {
            MasterDevices = new List<VPTopologyDeviceXml>();
            Image = new VPImage();
        }

        internal const string XmlTagFieldBus = "fieldBus";
        private const string XmlTagMasterDevices = "masterDevices";

        [XmlElement("objectData")]
        public VPFieldBusObjectDataXml FieldBusObjectData { get; set; }

        [XmlArray("masterDevices"), XmlArrayItem("device")]
        public List<VPTopologyDeviceXml> MasterDevices { get; set; }

        [XmlElement("image")]
        public VPImage Image { get; set; }
    }

    public class VPFieldBusObjectDataXml : IVPFieldbusDescription
    {
        internal const string XmlTagObjectData = "objectData";
        private const string XmlAttributeName = "name";
        private const string XmlAttributeFieldbusType = "fieldbusType";
        private const string XmlAttributeNetMask = "netMask";
        private const string XmlAttributeBusSystemId = "busSystemId";

        [XmlAttribute(XmlAttributeName)]
        public string Name { get; set; }

        [XmlAttribute(XmlAttributeFieldbusType)]
        public string FieldbusType { get; set; }

        /// <summary>
        /// XmlSerializer omits attributes whose string is null, so netMask appears only once
        /// something assigns it.
        /// </summary>
        [XmlAttribute(XmlAttributeNetMask)]
        public string NetMask { get; set; }

        [XmlAttribute(XmlAttributeBusSystemId)]
        public string BusSystemId { get; set; }
    }

    public class VPTopologyDeviceXml
    {
        public VPTopologyDeviceXml()
        {
            Interfaces = new List<VPInterfaceXml>();
        }

        internal const string XmlTagDevice = "device";
        private const string XmlTagInterfaces = "interfaces";

        [XmlElement("objectData")]
        public VPTopologyDeviceObjectDataXml DeviceObjectData { get; set; }

        [XmlArray("interfaces"), XmlArrayItem("interface")]
        public List<VPInterfaceXml> Interfaces { get; set; }
    }

    public class VPTopologyDeviceObjectDataXml
    {
        internal const string XmlTagObjectData = "objectData";
        private const string XmlAttributeName = "name";
        private const string XmlAttributeDescription = "description";

        [XmlAttribute(XmlAttributeName)]
        public string Name { get; set; }

        [XmlAttribute(XmlAttributeDescription)]
        public string Description { get; set; }
    }

    public class VPInterfaceXml : IVPInterfaceDescription
    {
        public VPInterfaceXml()
        {
            Devices = new List<VPTopologyDeviceXml>();
        }

        internal const string XmlTagInterface = "interface";
        private const string XmlAttributeType = "type";
        private const string XmlAttributeInterfaceDesignation = "interfaceDesignation";
        private const string XmlAttributeDevicesFieldBusName = "devicesFieldBusName";
        private const string XmlAttributeDeviceId = "deviceId";
        private const string XmlAttributeFieldBusAddress = "fieldBusAddress";
        private const string XmlAttributeFieldBusMask = "fieldBusMask";
        private const string XmlTagDevices = "devices";

        /// <summary>
        /// Only Type is set here ('master' or 'slave'). The other attributes are written only once
        /// assigned, since null strings are omitted.
        /// </summary>
        [XmlAttribute(XmlAttributeType)]
        public string Type { get; set; }

        [XmlAttribute(XmlAttributeInterfaceDesignation)]
        public string InterfaceDesignation { get; set; }

        [XmlAttribute(XmlAttributeDevicesFieldBusName)]
        public string DevicesFieldBusName { get; set; }

        [XmlAttribute(XmlAttributeDeviceId)]
        public string DeviceId { get; set; }

        [XmlAttribute(XmlAttributeFieldBusAddress)]
        public string FieldBusAddress { get; set; }

        [XmlAttribute(XmlAttributeFieldBusMask)]
        public string FieldBusMask { get; set; }

        /// <summary>
        /// Child devices attached by AddSlave, wrapped in devices with one device element each.
        /// Because a device again holds interfaces, the tree nests recursively.
        /// </summary>
        [XmlArray(XmlTagDevices), XmlArrayItem("device")]
        public List<VPTopologyDeviceXml> Devices { get; set; }
    }
}
