using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// An entry of a PDO (mapped object). An entry without data type is a gap in the mapping.
    /// </summary>
    public class EcInfoPdoEntry
    {
        public uint Index { get; set; }
        public uint? Subindex { get; set; }
        public uint BitLen { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Datatype { get; set; }
        public string CustomProcessVariableName { get; set; }
        internal EcPdoEntrySwapDataType SwapData { get; set; }
        public string RootVarName { get; set; }
        public uint SortingOrder { get; set; }
        public bool DependOnSlot { get; set; }
        public bool DependOnSlotGroup { get; set; }

        /// <summary>
        /// Place of this entry in the process image, set by the last layout.
        /// </summary>
        public EcDependencyPdoEntry Dependency { get; internal set; }

        /// <summary>
        /// MemberwiseClone is enough for the value and string fields; Dependency is shared with the
        /// original.
        /// </summary>
        internal EcInfoPdoEntry Clone(uint indexIncrement = 0)
        {
            var entry = (EcInfoPdoEntry)MemberwiseClone();
            // Index 0 marks a gap or an index that failed to parse, and it is never moved. For
            // example, 0x6000 with increment 0x10 becomes 0x6010.
            if (entry.Index != 0)
                entry.Index += indexIncrement;
            return entry;
        }

        internal static EcInfoPdoEntry DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node)
        {
            var entry = new EcInfoPdoEntry();
            var indexNode = node.SelectSingleNode("Index");
            entry.Index = EcXmlUtility.ParseHexInt(serInfo, indexNode);
            // uint.MaxValue means the parse failed. The error is reported and index 0 is kept,
            // which makes the entry look like a gap.
            if (entry.Index == uint.MaxValue)
            {
                EcXmlUtility.ReportEsiError(serInfo, indexNode ?? node, "Pdo.Entry.Index");
                entry.Index = 0;
            }
            entry.DependOnSlot = EcXmlUtility.GetBool(indexNode, "@DependOnSlot") ?? false;
            entry.DependOnSlotGroup = EcXmlUtility.GetBool(indexNode, "@DependOnSlotGroup") ?? false;
            entry.Subindex = EcXmlUtility.GetUint(node, "SubIndex");
            // A missing BitLen gives 0, which adds nothing to the PDO's BitLen.
            entry.BitLen = EcXmlUtility.GetUint(node, "BitLen") ?? 0;
            entry.Name = EcInfoSlave.ReadName(node, serInfo == null ? null : serInfo.LanguageTag);
            entry.Comment = EcXmlUtility.GetText(node, "Comment");
            entry.Datatype = EcXmlUtility.GetText(node, "DataType");
            entry.CustomProcessVariableName = EcXmlUtility.GetText(node, "CustomName");
            entry.RootVarName = EcXmlUtility.GetText(node, "RootVarName");
            entry.SortingOrder = EcXmlUtility.GetUint(node, "SortingOrder") ?? 0;
            // A missing SwapData gives 0. Other numbers are cast to the enum without a range
            // check.
            entry.SwapData = (EcPdoEntrySwapDataType)(EcXmlUtility.GetUint(node, "@SwapData") ?? 0);
            return entry;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Entry");
            // A SwapData of 0 is omitted and reads back as 0.
            if (SwapData != 0)
                EcXmlUtility.WriteAttr(writer, "SwapData", (int)SwapData);
            writer.WriteStartElement("Index");
            if (DependOnSlot)
                EcXmlUtility.WriteAttr(writer, "DependOnSlot", true);
            if (DependOnSlotGroup)
                EcXmlUtility.WriteAttr(writer, "DependOnSlotGroup", true);
            writer.WriteString(EcXmlUtility.ToHex(Index, 4));
            writer.WriteEndElement();
            EcXmlUtility.WriteElement(writer, "SubIndex", Subindex);
            EcXmlUtility.WriteElement(writer, "BitLen", BitLen);
            EcXmlUtility.WriteElement(writer, "Name", Name);
            EcXmlUtility.WriteElement(writer, "Comment", Comment);
            EcXmlUtility.WriteElement(writer, "DataType", Datatype);
            EcXmlUtility.WriteElement(writer, "CustomName", CustomProcessVariableName);
            EcXmlUtility.WriteElement(writer, "RootVarName", RootVarName);
            // A SortingOrder of 0 is omitted because reading defaults it to 0.
            if (SortingOrder != 0)
                EcXmlUtility.WriteElement(writer, "SortingOrder", SortingOrder);
            writer.WriteEndElement();
        }
    }
}
