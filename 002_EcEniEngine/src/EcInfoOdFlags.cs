using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Flags of an object dictionary entry: access, category, PDO mapping, backup and setting.
    /// </summary>
    public class EcInfoOdFlags
    {
        public EcInfoOdFlags()
        {
            // An object without an Access element keeps this default access.
            Access = new EcInfoOdAccess();
        }

        public EcInfoOdAccess Access { get; set; }
        public EcInfoOdCategory Category { get; set; }
        public EcInfoOdPdoMapping PdoMapping { get; set; }
        public bool? Backup { get; set; }
        public bool? Setting { get; set; }

        internal static EcInfoOdFlags DeserializeXml(XPathNavigator node)
        {
            var flags = new EcInfoOdFlags();
            var access = node.SelectSingleNode("Access");
            if (access != null)
                flags.Access = EcInfoOdAccess.DeserializeXml(access);
            // Category is case-sensitive. Only "m" and "c" are recognised; anything else,
            // including a missing value, is optional.
            switch (EcXmlUtility.GetText(node, "Category"))
            {
                case "m":
                    flags.Category = EcInfoOdCategory.EMandatory;
                    break;
                case "c":
                    flags.Category = EcInfoOdCategory.EConditional;
                    break;
                default:
                    flags.Category = EcInfoOdCategory.EOptional;
                    break;
            }
            // PdoMapping is matched case-insensitively. "TR" and "RT" both mean either direction,
            // and a missing value means none.
            switch ((EcXmlUtility.GetText(node, "PdoMapping") ?? "").ToUpperInvariant())
            {
                case "T":
                    flags.PdoMapping = EcInfoOdPdoMapping.ETxPdo;
                    break;
                case "R":
                    flags.PdoMapping = EcInfoOdPdoMapping.ERxPdo;
                    break;
                case "TR":
                case "RT":
                    flags.PdoMapping = EcInfoOdPdoMapping.ETxOrRxPdo;
                    break;
                default:
                    flags.PdoMapping = EcInfoOdPdoMapping.ENone;
                    break;
            }
            // Stays null when the element is absent, so absence is kept apart from false.
            flags.Backup = EcXmlUtility.GetBool(node, "Backup");
            flags.Setting = EcXmlUtility.GetBool(node, "Setting");
            return flags;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Flags");
            if (Access != null)
                Access.SerializeToXml(writer);
            writer.WriteElementString("Category", Category == EcInfoOdCategory.EMandatory ? "m" : Category == EcInfoOdCategory.EConditional ? "c" : "o");
            // Nothing is written for ENone, which reads back as ENone. Either direction is always
            // written as "TR".
            if (PdoMapping != EcInfoOdPdoMapping.ENone)
                writer.WriteElementString("PdoMapping", PdoMapping == EcInfoOdPdoMapping.ETxPdo ? "T" : PdoMapping == EcInfoOdPdoMapping.ERxPdo ? "R" : "TR");
            // Backup and Setting are written as 1 or 0, and only when a value is present.
            if (Backup.HasValue)
                EcXmlUtility.WriteElement(writer, "Backup", Backup.Value ? 1 : 0);
            if (Setting.HasValue)
                EcXmlUtility.WriteElement(writer, "Setting", Setting.Value ? 1 : 0);
            writer.WriteEndElement();
        }
    }
}
