using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Values of an object dictionary object or sub item (Info element): default, minimum,
    /// maximum and the infos of the sub items.
    /// </summary>
    public class EcInfoOdObjectInfo
    {
        /// <summary>
        /// SubItems starts empty, never null, so callers may iterate it without a check.
        /// </summary>
        public EcInfoOdObjectInfo()
        {
            SubItems = new List<EcInfoOdSubItem>();
        }

        public byte[] DefaultData { get; set; }
        public byte[] MinData { get; set; }
        public byte[] MaxData { get; set; }
        public string DefaultString { get; set; }
        /// <summary>
        /// Unit of the value (ETG.1004 encoding: prefix, numerator and denominator).
        /// </summary>
        public uint? Unit { get; set; }
        public List<EcInfoOdSubItem> SubItems { get; private set; }

        internal static EcInfoOdObjectInfo DeserializeXml(XPathNavigator node)
        {
            var info = new EcInfoOdObjectInfo
            {
                DefaultData = EcXmlUtility.ParseHexBinary(EcXmlUtility.GetText(node, "DefaultData")),
                MinData = EcXmlUtility.ParseHexBinary(EcXmlUtility.GetText(node, "MinData")),
                MaxData = EcXmlUtility.ParseHexBinary(EcXmlUtility.GetText(node, "MaxData")),
                DefaultString = EcXmlUtility.GetText(node, "DefaultString"),
                Unit = EcXmlUtility.GetUint(node, "Unit")
            };
            var it = node.Select("SubItem");
            while (it.MoveNext())
            {
                var item = new EcInfoOdSubItem(info) { Name = EcXmlUtility.GetText(it.Current, "Name") };
                var itemInfo = it.Current.SelectSingleNode("Info");
                // A SubItem without an Info element still gets an empty info. After reading, Info
                // is never null, and each nested Info level is read by recursion.
                item.Info = itemInfo == null ? new EcInfoOdObjectInfo() : DeserializeXml(itemInfo);
                info.SubItems.Add(item);
            }
            return info;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Info");
            // The order written here need not match the read order, because DeserializeXml looks
            // each element up by name.
            EcXmlUtility.WriteElement(writer, "DefaultString", DefaultString);
            EcXmlUtility.WriteElement(writer, "DefaultData", DefaultData);
            EcXmlUtility.WriteElement(writer, "MinData", MinData);
            EcXmlUtility.WriteElement(writer, "MaxData", MaxData);
            EcXmlUtility.WriteElement(writer, "Unit", Unit);
            foreach (var item in SubItems)
            {
                writer.WriteStartElement("SubItem");
                // Name is always written, as an empty element when null.
                writer.WriteElementString("Name", item.Name ?? "");
                // Info can be null when it was set in code. The SubItem is then written with its
                // Name only.
                if (item.Info != null)
                    item.Info.SerializeToXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
