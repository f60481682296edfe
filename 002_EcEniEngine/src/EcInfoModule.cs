using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A module of a modular device (Modules/Module): identity, PDOs, init commands and profile.
    /// </summary>
    public class EcInfoModule
    {
        public EcInfoModule()
        {
            RxPdo = new List<EcInfoPdo>();
            TxPdo = new List<EcInfoPdo>();
            SafetyParaMapping = new List<EcInfoPdo>();
            CoEInitCommands = new List<EcInfoCoEInitCommand>();
        }

        public string Type { get; set; }
        public uint ModuleIdent { get; set; }
        public string ModuleClass { get; set; }
        public string Name { get; set; }
        public byte[] ImageData { get; set; }
        public List<EcInfoPdo> RxPdo { get; private set; }
        public List<EcInfoPdo> TxPdo { get; private set; }
        public List<EcInfoPdo> SafetyParaMapping { get; private set; }
        public List<EcInfoCoEInitCommand> CoEInitCommands { get; private set; }
        public EcInfoProfile Profile { get; set; }

        internal static EcInfoModule DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node, EcDeviceData deviceData)
        {
            // Without serialization info the name is read with no language tag.
            var languageTag = serInfo == null ? null : serInfo.LanguageTag;
            var module = new EcInfoModule
            {
                Type = EcXmlUtility.GetText(node, "Type"),
                ModuleIdent = EcXmlUtility.GetUint(node, "Type/@ModuleIdent") ?? 0,
                ModuleClass = EcXmlUtility.GetText(node, "Type/@ModuleClass"),
                Name = EcInfoSlave.ReadName(node, languageTag),
                ImageData = EcXmlUtility.EncodeImage(EcXmlUtility.GetText(node, "ImageData16x14"))
            };
            // RxPdo entries are outputs and TxPdo entries are inputs.
            module.RxPdo.AddRange(EcInfoPdo.DeserializeXml(serInfo, EcPdoType.EOutput, node.Select("RxPdo")));
            module.TxPdo.AddRange(EcInfoPdo.DeserializeXml(serInfo, EcPdoType.EInput, node.Select("TxPdo")));
            // Each safety parameter mapping is marked ESafetyParaMapping before it is stored.
            foreach (var pdo in EcInfoPdo.DeserializeXml(serInfo, EcPdoType.ESafetyParaMapping, node.Select("SafetyParaMapping")))
            {
                pdo.Type = EcPdoType.ESafetyParaMapping;
                module.SafetyParaMapping.Add(pdo);
            }
            // Init commands sit under Mailbox/CoE. Without that element the list stays empty.
            EcInfoCoEInitCommand.DeserializeXml(serInfo, module.CoEInitCommands, node.Select("Mailbox/CoE/InitCmd"));
            var profile = node.SelectSingleNode("Profile");
            if (profile != null)
                module.Profile = EcInfoProfile.DeserializeXml(serInfo, profile, deviceData);
            return module;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Module");
            writer.WriteStartElement("Type");
            // ModuleIdent is written as an eight-digit hex value.
            writer.WriteAttributeString("ModuleIdent", EcXmlUtility.ToHex(ModuleIdent, 8));
            if (ModuleClass != null)
                writer.WriteAttributeString("ModuleClass", ModuleClass);
            writer.WriteString(Type ?? "");
            writer.WriteEndElement();
            writer.WriteElementString("Name", Name ?? "");
            // RxPdo entries are written before TxPdo entries.
            foreach (var pdo in RxPdo.Concat(TxPdo))
                pdo.SerializeToXml(writer);
            // The Mailbox/CoE wrapper is written only when there are init commands, and an absent
            // wrapper reads back as the same empty list.
            if (CoEInitCommands.Count > 0)
            {
                writer.WriteStartElement("Mailbox");
                writer.WriteStartElement("CoE");
                foreach (var cmd in CoEInitCommands)
                    cmd.SerializeToXml(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            if (Profile != null)
                Profile.SerializeToXml(writer);
            EcXmlUtility.WriteElement(writer, "ImageData16x14", ImageData);
            writer.WriteEndElement();
        }
    }
}
