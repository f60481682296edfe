using System;
using System.Xml.Serialization;

namespace Pelnolia.ToolJunction.DataProvider.Tci.SerializationData.TCI
{
    /// <summary>
    /// One subsystem of the hand-over file with the devices it holds.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.profibus.com/TCI/2006/03/TPF")]
    public class VPTciSubSystemItem
    {
        [XmlArrayItem("DeviceItem", IsNullable = false)]
        public VPTciDeviceItem[] DeviceList { get; set; }

        [XmlAttribute()]
        public string Name { get; set; }
    }
}
