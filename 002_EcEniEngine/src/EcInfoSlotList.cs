using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Slot types of a modular device (Slots element) with the default index increments.
    /// </summary>
    public class EcInfoSlotList : List<EcInfoSlot>
    {
        public bool DownloadModuleIdentList { get; set; }
        public uint SlotPdoIncrement { get; set; }
        public uint SlotIndexIncrement { get; set; }
        public uint SlotGroupPdoIncrement { get; set; }
        public uint SlotGroupIndexIncrement { get; set; }

        /// <summary>
        /// Missing attributes give 0, and false for DownloadModuleIdentList. Each slot receives
        /// this list so that it can inherit the increments, which is why the list is built before
        /// its slots are read.
        /// </summary>
        internal static EcInfoSlotList DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node, EcInfoSlave slave)
        {
            var list = new EcInfoSlotList
            {
                DownloadModuleIdentList = EcXmlUtility.GetBool(node, "@DownloadModuleIdentList") ?? false,
                SlotPdoIncrement = EcXmlUtility.GetUint(node, "@SlotPdoIncrement") ?? 0,
                SlotIndexIncrement = EcXmlUtility.GetUint(node, "@SlotIndexIncrement") ?? 0,
                SlotGroupPdoIncrement = EcXmlUtility.GetUint(node, "@SlotGroupPdoIncrement") ?? 0,
                SlotGroupIndexIncrement = EcXmlUtility.GetUint(node, "@SlotGroupIndexIncrement") ?? 0
            };
            var it = node.Select("Slot");
            while (it.MoveNext())
                list.Add(EcInfoSlot.DeserializeXml(it.Current, list));
            return list;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Slots");
            // DownloadModuleIdentList is always written, including when it is false.
            EcXmlUtility.WriteAttr(writer, "DownloadModuleIdentList", DownloadModuleIdentList);
            EcXmlUtility.WriteAttr(writer, "SlotPdoIncrement", SlotPdoIncrement);
            EcXmlUtility.WriteAttr(writer, "SlotIndexIncrement", SlotIndexIncrement);
            EcXmlUtility.WriteAttr(writer, "SlotGroupPdoIncrement", SlotGroupPdoIncrement);
            EcXmlUtility.WriteAttr(writer, "SlotGroupIndexIncrement", SlotGroupIndexIncrement);
            // Each slot writes all four increments itself, inherited or not.
            foreach (var slot in this)
                slot.SerializeToXml(writer);
            writer.WriteEndElement();
        }
    }
}
