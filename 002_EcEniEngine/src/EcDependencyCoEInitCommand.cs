using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// A CoE init command as written to the ENI (SDO download or upload at a state transition).
    /// </summary>
    public class EcDependencyCoEInitCommand : IEcDependencyInitCommand
    {
        public EcDependencyCoEInitCommand(EcInfoCoEInitCommand info)
        {
            Information = info;
            // Copied once here; later changes to Information.Fixed are not seen by GenerateXml.
            Fixed = info.Fixed;
        }

        public EcInfoCoEInitCommand Information { get; set; }
        public bool Fixed { get; set; }
        public uint Timeout { get; set; }

        public IEcInfoInitCommand GetInformation()
        {
            return Information;
        }

        public void GenerateXml(XmlWriter writer)
        {
            writer.WriteStartElement("InitCmd");
            EcXmlUtility.WriteOptionalBoolAttr(writer, "Fixed", Fixed);
            EcXmlUtility.WriteOptionalBoolAttr(writer, "CompleteAccess", Information.CompleteAccess);
            foreach (var transition in Information.Transition)
                writer.WriteElementString("Transition", EcTransitionTypeHelper.GetName(transition));
            // An empty comment is omitted. A non-empty one goes into CDATA, so its text is kept as
            // written.
            if (!string.IsNullOrEmpty(Information.Comment))
            {
                writer.WriteStartElement("Comment");
                writer.WriteCData(Information.Comment);
                writer.WriteEndElement();
            }
            // Timeout is always written, as 0 when unset.
            writer.WriteElementString("Timeout", Timeout.ToString());
            writer.WriteElementString("Ccs", Information.Ccs.ToString());
            writer.WriteElementString("Index", Information.Index.ToString());
            writer.WriteElementString("SubIndex", Information.SubIndex.ToString());
            // Data is omitted when null.
            if (Information.Data != null)
                writer.WriteElementString("Data", EcXmlUtility.ToHexBinary(Information.Data));
            writer.WriteEndElement();
        }
    }
}
