using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// An EtherCAT frame of a cyclic task and the datagrams it carries.
    /// </summary>
    public class EcDependencyFrame
    {
        /// <summary>
        /// Room for datagrams in an Ethernet frame: 1500 bytes payload less the EtherCAT header.
        /// </summary>
        public const uint MaxDatagramBytes = 1498;

        public EcDependencyFrame()
        {
            Commands = new List<EcDependencyCyclicCommand>();
        }

        public List<EcDependencyCyclicCommand> Commands { get; private set; }

        /// <summary>
        /// Bytes of all datagrams of the frame.
        /// </summary>
        public uint Length
        {
            get { return (uint)Commands.Sum(c => (long)c.FrameLength); }
        }

        internal void GenerateXml(XmlWriter writer)
        {
            writer.WriteStartElement("Frame");
            foreach (var cmd in Commands)
                cmd.GenerateXml(writer);
            writer.WriteEndElement();
        }
    }
}
