using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Distributed clock description of a slave (Dc element): its operation modes and the one in use.
    /// </summary>
    public class EcInfoDc
    {
        public EcInfoDc(EcInfoSlave slave)
        {
            InformationSlave = slave;
            OpModes = new List<EcInfoDcOpMode>();
        }

        internal EcInfoSlave InformationSlave { get; private set; }

        public List<EcInfoDcOpMode> OpModes { get; private set; }

        public EcInfoDcOpMode SelectedOpMode { get; set; }

        /// <summary>
        /// The slave may be used as reference clock (null: no statement of the ESI).
        /// </summary>
        public bool? PotentialRefClock { get; set; }

        public bool ActivatedAsPotentialRefClock { get; set; }

        /// <summary>
        /// DC is in use when the selected operation mode activates a sync signal.
        /// </summary>
        public bool DcEnabled()
        {
            return SelectedOpMode != null && (SelectedOpMode.Sync0Enabled || SelectedOpMode.Sync1Enabled);
        }

        /// <summary>
        /// Brings the DC part of the slave's configuration in line after a change of an operation mode.
        /// </summary>
        public void Update()
        {
            var config = InformationSlave == null ? null : InformationSlave.Configuration;
            if (config != null && config.Dependency != null && config.Dependency.Dc != null)
                config.Dependency.Dc.Update();
        }

        internal static EcInfoDc DeserializeXml(EcSerializationInfo serInfo, XPathNavigator node, EcInfoSlave slave)
        {
            var dc = new EcInfoDc(slave)
            {
                PotentialRefClock = EcXmlUtility.GetBool(node, "@PotentialReferenceClock"),
                ActivatedAsPotentialRefClock = EcXmlUtility.GetBool(node, "@ActivatedAsPotentialRefClock") ?? false
            };
            var it = node.Select("OpMode");
            while (it.MoveNext())
                dc.OpModes.Add(EcInfoDcOpMode.DeserializeXml(serInfo, it.Current, dc));
            var selected = node.GetAttribute("SelectedOpMode", "");
            dc.SelectedOpMode = dc.OpModes.FirstOrDefault(o => o.Name == selected) ?? dc.OpModes.FirstOrDefault();
            return dc;
        }

        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Dc");
            EcXmlUtility.WriteOptionalBoolAttr(writer, "PotentialReferenceClock", PotentialRefClock);
            if (ActivatedAsPotentialRefClock)
                EcXmlUtility.WriteAttr(writer, "ActivatedAsPotentialRefClock", true);
            if (SelectedOpMode != null)
                writer.WriteAttributeString("SelectedOpMode", SelectedOpMode.Name);
            foreach (var opMode in OpModes)
                opMode.SerializeToXml(writer);
            writer.WriteEndElement();
        }
    }
}
