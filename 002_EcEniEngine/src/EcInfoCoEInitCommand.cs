using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A CoE init command (SDO download at a state transition).
    /// </summary>
    public class EcInfoCoEInitCommand : EcInfoInitCommand
    {
        /// <summary>
        /// Ccs starts as 1 (download), the same default used when reading and the value that is
        /// left out on write.
        /// </summary>
        public EcInfoCoEInitCommand()
        {
            Ccs = 1;
        }

        public uint Index { get; set; }
        public uint SubIndex { get; set; }
        public bool CompleteAccess { get; set; }

        /// <summary>
        /// Client command specifier: 1 download (write), 2 upload (read).
        /// </summary>
        public uint Ccs { get; set; }

        public uint Timeout { get; set; }
        public bool DependOnSlot { get; set; }
        public bool DependOnSlotGroup { get; set; }

        public override string Type
        {
            get { return "CoE"; }
        }

        public override string DisplayName
        {
            // With Index 0x1C12 and SubIndex 1 and no comment, this gives "0x1C12:01".
            get { return string.IsNullOrEmpty(Comment) ? string.Format("0x{0:X4}:{1:D2}", Index, SubIndex) : Comment; }
        }

        /// <summary>
        /// MemberwiseClone shares the reference fields, so CopyCommon gives the clone its own
        /// Transition list and Data array. The increment shifts the index, for example 0x1600 with
        /// 1 gives 0x1601.
        /// </summary>
        internal EcInfoCoEInitCommand Clone(uint indexIncrement = 0)
        {
            var cmd = (EcInfoCoEInitCommand)MemberwiseClone();
            CopyCommon(cmd);
            cmd.Index += indexIncrement;
            return cmd;
        }

        public static void DeserializeXml(EcSerializationInfo serInfo, List<EcInfoCoEInitCommand> list, XPathNodeIterator it)
        {
            while (it.MoveNext())
                list.Add(DeserializeXml(serInfo, it.Current));
        }

        internal static EcInfoCoEInitCommand DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node)
        {
            var cmd = new EcInfoCoEInitCommand();
            cmd.ReadCommon(node);
            cmd.CompleteAccess = EcXmlUtility.GetBool(node, "@CompleteAccess") ?? false;
            var indexNode = node.SelectSingleNode("Index");
            cmd.Index = EcXmlUtility.ParseHexInt(serInfo, indexNode);
            // uint.MaxValue marks an Index that could not be parsed. It is reported and replaced
            // by 0, so the command still loads.
            if (cmd.Index == uint.MaxValue)
            {
                // Without an Index element, the error points at the InitCmd node itself.
                EcXmlUtility.ReportEsiError(serInfo, indexNode ?? node, "CoE.InitCmd.Index");
                cmd.Index = 0;
            }
            // The slot dependency flags are attributes of the Index element, not of InitCmd.
            cmd.DependOnSlot = EcXmlUtility.GetBool(indexNode, "@DependOnSlot") ?? false;
            cmd.DependOnSlotGroup = EcXmlUtility.GetBool(indexNode, "@DependOnSlotGroup") ?? false;
            cmd.SubIndex = EcXmlUtility.GetUint(node, "SubIndex") ?? 0;
            cmd.Ccs = EcXmlUtility.GetUint(node, "Ccs") ?? 1;
            cmd.Timeout = EcXmlUtility.GetUint(node, "Timeout") ?? 0;
            return cmd;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("InitCmd");
            if (Fixed)
                EcXmlUtility.WriteAttr(writer, "Fixed", true);
            if (CompleteAccess)
                EcXmlUtility.WriteAttr(writer, "CompleteAccess", true);
            WriteTransitionsAndComment(writer);
            writer.WriteStartElement("Index");
            if (DependOnSlot)
                EcXmlUtility.WriteAttr(writer, "DependOnSlot", true);
            if (DependOnSlotGroup)
                EcXmlUtility.WriteAttr(writer, "DependOnSlotGroup", true);
            // Index is always written as 4 hex digits.
            writer.WriteString(EcXmlUtility.ToHex(Index, 4));
            writer.WriteEndElement();
            EcXmlUtility.WriteElement(writer, "SubIndex", SubIndex);
            // Ccs 1 is what reading assumes when the element is absent, so only other values need
            // to be written.
            if (Ccs != 1)
                EcXmlUtility.WriteElement(writer, "Ccs", Ccs);
            EcXmlUtility.WriteElement(writer, "Data", Data);
            writer.WriteEndElement();
        }
    }
}
