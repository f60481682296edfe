using System.Collections.Generic;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// An EtherCAT command that the master sends to a slave at state transitions (ENI Slave/InitCmds):
    /// e.g. station address, sync manager and FMMU registers.
    /// </summary>
    public class EcDependencyInitCommand
    {
        public EcDependencyInitCommand()
        {
            Transition = new List<EcTransitionType>();
        }

        public List<EcTransitionType> Transition { get; set; }
        public string Comment { get; set; }
        public EcRequiresType Requires { get; set; }
        public EcCommandType Cmd { get; set; }
        public uint? Adp { get; set; }
        public uint? Ado { get; set; }
        public uint Addr { get; set; }
        public byte[] Data { get; set; }
        public uint DataLength { get; set; }
        public uint? Cnt { get; set; }
        public uint? Retries { get; set; }
        public uint? Timeout { get; set; }

        internal void GenerateXml(XmlWriter writer)
        {
            // Child elements go out in a fixed order: Transition, Comment, Requires, Cmd, address,
            // Data or DataLength, Cnt, Retries, Timeout.
            writer.WriteStartElement("InitCmd");
            foreach (var transition in Transition)
                writer.WriteElementString("Transition", EcTransitionTypeHelper.GetName(transition));
            if (!string.IsNullOrEmpty(Comment))
            {
                writer.WriteStartElement("Comment");
                writer.WriteCData(Comment);
                writer.WriteEndElement();
            }
            // Any value other than EUndefined or EFrame is written as "cycle".
            if (Requires != EcRequiresType.EUndefined)
                writer.WriteElementString("Requires", Requires == EcRequiresType.EFrame ? "frame" : "cycle");
            writer.WriteElementString("Cmd", ((int)Cmd).ToString());
            // When either Adp or Ado is set, both are written and the missing one is written as 0.
            // Addr is written only when neither is set.
            if (Adp.HasValue || Ado.HasValue)
            {
                EcXmlUtility.WriteElement(writer, "Adp", Adp ?? 0);
                EcXmlUtility.WriteElement(writer, "Ado", Ado ?? 0);
            }
            else
            {
                EcXmlUtility.WriteElement(writer, "Addr", Addr);
            }
            // An empty Data array counts as no data, so DataLength is written instead.
            if (Data != null && Data.Length > 0)
                writer.WriteElementString("Data", EcXmlUtility.ToHexBinary(Data));
            else
                EcXmlUtility.WriteElement(writer, "DataLength", DataLength);
            EcXmlUtility.WriteElement(writer, "Cnt", Cnt);
            EcXmlUtility.WriteElement(writer, "Retries", Retries);
            EcXmlUtility.WriteElement(writer, "Timeout", Timeout);
            writer.WriteEndElement();
        }
    }
}
