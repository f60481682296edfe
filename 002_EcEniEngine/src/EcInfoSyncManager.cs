using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A sync manager of the ESI (Sm element).
    /// </summary>
    public class EcInfoSyncManager
    {
        public EcSyncManagerType Type { get; set; }
        public uint StartAddress { get; set; }
        public byte ControlByte { get; set; }
        public uint? MinSize { get; set; }
        public uint? MaxSize { get; set; }
        public uint? DefaultSize { get; set; }
        public bool? Enable { get; set; }
        public bool? Virtual { get; set; }
        public bool OpOnly { get; set; }

        /// <summary>
        /// Index of the first sync manager of the type, -1 if there is none.
        /// </summary>
        public static int LookupFirstOf(List<EcInfoSyncManager> syncManagers, EcSyncManagerType type)
        {
            // Sync managers count in list order, so the result is a position in the list and not a
            // start address.
            return syncManagers.FindIndex(sm => sm.Type == type);
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. Any other text gives EUndefined.
        /// </summary>
        internal static EcSyncManagerType ParseType(string text)
        {
            switch (text)
            {
                case "MBoxOut":
                    return EcSyncManagerType.EMboxOut;
                case "MBoxIn":
                    return EcSyncManagerType.EMboxIn;
                case "Outputs":
                    return EcSyncManagerType.EOutputs;
                case "Inputs":
                    return EcSyncManagerType.EInputs;
                default:
                    return EcSyncManagerType.EUndefined;
            }
        }

        /// <summary>
        /// EUndefined gives empty text. Reading that text back gives EUndefined again.
        /// </summary>
        internal static string GetTypeName(EcSyncManagerType type)
        {
            switch (type)
            {
                case EcSyncManagerType.EMboxOut:
                    return "MBoxOut";
                case EcSyncManagerType.EMboxIn:
                    return "MBoxIn";
                case EcSyncManagerType.EOutputs:
                    return "Outputs";
                case EcSyncManagerType.EInputs:
                    return "Inputs";
                default:
                    return "";
            }
        }

        internal static EcInfoSyncManager DeserializeXml(XPathNavigator node)
        {
            return new EcInfoSyncManager
            {
                Type = ParseType(node.Value),
                StartAddress = EcXmlUtility.GetUint(node, "@StartAddress") ?? 0,
                ControlByte = (byte)(EcXmlUtility.GetUint(node, "@ControlByte") ?? 0),
                MinSize = EcXmlUtility.GetUint(node, "@MinSize"),
                MaxSize = EcXmlUtility.GetUint(node, "@MaxSize"),
                DefaultSize = EcXmlUtility.GetUint(node, "@DefaultSize"),
                Enable = EcXmlUtility.GetBool(node, "@Enable"),
                Virtual = EcXmlUtility.GetBool(node, "@Virtual"),
                OpOnly = EcXmlUtility.GetBool(node, "@OpOnly") ?? false
            };
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Sm");
            EcXmlUtility.WriteAttr(writer, "MinSize", MinSize);
            EcXmlUtility.WriteAttr(writer, "MaxSize", MaxSize);
            EcXmlUtility.WriteAttr(writer, "DefaultSize", DefaultSize);
            // Four hex digits, e.g. 4096 becomes "#x1000". The control byte uses two digits, e.g.
            // 38 becomes "#x26".
            writer.WriteAttributeString("StartAddress", EcXmlUtility.ToHex(StartAddress, 4));
            writer.WriteAttributeString("ControlByte", EcXmlUtility.ToHex(ControlByte, 2));
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Enable", Enable);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Virtual", Virtual);
            if (OpOnly)
                EcXmlUtility.WriteAttr(writer, "OpOnly", true);
            // The type text goes after all attributes, since XmlWriter accepts no attribute after
            // content.
            writer.WriteString(GetTypeName(Type));
            writer.WriteEndElement();
        }
    }
}
