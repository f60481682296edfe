using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// The Eeprom element of the ESI: size, configuration area, bootstrap mailbox and extra categories.
    /// </summary>
    public class EcInfoEeprom
    {
        /// <summary>
        /// One extra EEPROM category: its number and data in any of several forms, all read and all
        /// written back.
        /// </summary>
        public class Category
        {
            public uint CatNo { get; set; }
            public byte[] Data { get; set; }
            public string DataString { get; set; }
            public ushort? DataUint { get; set; }
            public uint? DataUdint { get; set; }
        }

        public EcInfoEeprom()
        {
            Categories = new List<Category>();
        }

        /// <summary>
        /// A missing ByteSize reads as 0.
        /// </summary>
        public uint ByteSize { get; set; }
        public byte[] ConfigData { get; set; }
        public byte[] BootStrap { get; set; }
        public bool AssignToPdi { get; set; }
        public bool DeviceEmulation { get; set; }
        public List<Category> Categories { get; private set; }

        internal static EcInfoEeprom DeserializeXml(XPathNavigator node)
        {
            var eeprom = new EcInfoEeprom
            {
                ByteSize = EcXmlUtility.GetUint(node, "ByteSize") ?? 0,
                ConfigData = EcXmlUtility.ParseHexBinary(EcXmlUtility.GetText(node, "ConfigData")),
                BootStrap = EcXmlUtility.ParseHexBinary(EcXmlUtility.GetText(node, "BootStrap")),
                AssignToPdi = EcXmlUtility.GetBool(node, "@AssignToPdi") ?? false,
                DeviceEmulation = EcXmlUtility.GetBool(node, "../Info/DeviceEmulation") ?? EcXmlUtility.GetBool(node, "@DeviceEmulation") ?? false
            };
            var it = node.Select("Category");
            while (it.MoveNext())
            {
                var category = new Category { CatNo = EcXmlUtility.GetUint(it.Current, "CatNo") ?? 0 };
                var data = EcXmlUtility.GetText(it.Current, "Data");
                // Data stays null when the element is absent.
                if (data != null)
                    category.Data = EcXmlUtility.ParseHexBinary(data);
                category.DataString = EcXmlUtility.GetText(it.Current, "DataString");
                var dataUint = EcXmlUtility.GetUint(it.Current, "DataUINT");
                if (dataUint.HasValue)
                    category.DataUint = (ushort)dataUint.Value;
                // DataUDINT stays null when absent, as do DataString and Data.
                category.DataUdint = EcXmlUtility.GetUint(it.Current, "DataUDINT");
                eeprom.Categories.Add(category);
            }
            return eeprom;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Eeprom");
            if (AssignToPdi)
                EcXmlUtility.WriteAttr(writer, "AssignToPdi", true);
            if (DeviceEmulation)
                EcXmlUtility.WriteAttr(writer, "DeviceEmulation", true);
            EcXmlUtility.WriteElement(writer, "ByteSize", ByteSize);
            EcXmlUtility.WriteElement(writer, "ConfigData", ConfigData);
            EcXmlUtility.WriteElement(writer, "BootStrap", BootStrap);
            foreach (var category in Categories)
            {
                writer.WriteStartElement("Category");
                EcXmlUtility.WriteElement(writer, "CatNo", category.CatNo);
                EcXmlUtility.WriteElement(writer, "Data", category.Data);
                EcXmlUtility.WriteElement(writer, "DataString", category.DataString);
                EcXmlUtility.WriteElement(writer, "DataUINT", category.DataUint);
                EcXmlUtility.WriteElement(writer, "DataUDINT", category.DataUdint);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
