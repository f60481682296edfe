using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// An SoE init command (IDN write of a drive channel at a state transition).
    /// </summary>
    public class EcInfoSoEInitCommand : EcInfoInitCommand
    {
        public uint Idn { get; set; }

        /// <summary>
        /// Drive channel (DriveNo).
        /// </summary>
        public uint Chn { get; set; }

        public override string Type
        {
            get { return "SoE"; }
        }

        public override string DisplayName
        {
            // Without a comment the name is built from IDN and channel, e.g. IDN 32 on channel 1
            // gives "IDN 32 (1)".
            get { return string.IsNullOrEmpty(Comment) ? string.Format("IDN {0} ({1})", Idn, Chn) : Comment; }
        }

        public static void DeserializeXml(EcSerializationInfo serInfo, List<EcInfoSoEInitCommand> list, XPathNodeIterator it)
        {
            while (it.MoveNext())
                list.Add(DeserializeXml(serInfo, it.Current));
        }

        internal static EcInfoSoEInitCommand DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node)
        {
            var cmd = new EcInfoSoEInitCommand();
            cmd.ReadCommon(node);
            cmd.Idn = EcXmlUtility.GetUint(node, "IDN") ?? 0;
            // The DriveNo element takes precedence over the Chn attribute. If both are missing the
            // channel is 0.
            cmd.Chn = EcXmlUtility.GetUint(node, "DriveNo") ?? EcXmlUtility.GetUint(node, "@Chn") ?? 0;
            return cmd;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("InitCmd");
            // Fixed is written only when set. Reading treats it as absent otherwise.
            if (Fixed)
                EcXmlUtility.WriteAttr(writer, "Fixed", true);
            WriteTransitionsAndComment(writer);
            // IDN and DriveNo are written as decimal, which the reader accepts alongside hex.
            EcXmlUtility.WriteElement(writer, "IDN", Idn);
            EcXmlUtility.WriteElement(writer, "DriveNo", Chn);
            // A null Data writes no element.
            EcXmlUtility.WriteElement(writer, "Data", Data);
            writer.WriteEndElement();
        }
    }
}
