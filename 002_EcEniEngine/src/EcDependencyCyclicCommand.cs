using System.Collections.Generic;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// A datagram the master sends every cycle (ENI Cyclic/Frame/Cmd).
    /// </summary>
    public class EcDependencyCyclicCommand
    {
        public EcDependencyCyclicCommand()
        {
            States = new List<EcStateType>();
            CopyInfos = new List<EcDependencyCopyInfo>();
        }

        public ECmdId CmdId { get; set; }
        public List<EcStateType> States { get; private set; }
        public string Comment { get; set; }
        public EcCommandType Cmd { get; set; }

        /// <summary>
        /// Logical address (LRD, LWR, LRW).
        /// </summary>
        public uint? Addr { get; set; }
        public uint? Adp { get; set; }
        public uint? Ado { get; set; }
        public uint DataLength { get; set; }

        /// <summary>
        /// Expected working counter.
        /// </summary>
        public uint Cnt { get; set; }

        /// <summary>
        /// Byte offsets of the datagram data in the input and output process image.
        /// </summary>
        public uint InputOffs { get; set; }
        public uint OutputOffs { get; set; }

        public List<EcDependencyCopyInfo> CopyInfos { get; private set; }

        /// <summary>
        /// Bytes of the datagram in the frame: header (10), data and working counter (2).
        /// </summary>
        public uint FrameLength
        {
            // A datagram with DataLength 100 takes 112 bytes of the frame.
            get { return 10 + DataLength + 2; }
        }

        internal void GenerateXml(XmlWriter writer)
        {
            writer.WriteStartElement("Cmd");
            foreach (var state in States)
                writer.WriteElementString("State", state == EcStateType.EPreop ? "PREOP" : state == EcStateType.ESafeop ? "SAFEOP" : state == EcStateType.EOp ? "OP" : "INIT");
            if (!string.IsNullOrEmpty(Comment))
            {
                writer.WriteStartElement("Comment");
                writer.WriteCData(Comment);
                writer.WriteEndElement();
            }
            // The command type is written as its numeric enum value.
            writer.WriteElementString("Cmd", ((int)Cmd).ToString());
            // With a logical address, Adp and Ado are never written. Without one, each is written,
            // as 0 when null.
            if (Addr.HasValue)
            {
                EcXmlUtility.WriteElement(writer, "Addr", Addr.Value);
            }
            else
            {
                EcXmlUtility.WriteElement(writer, "Adp", Adp ?? 0);
                EcXmlUtility.WriteElement(writer, "Ado", Ado ?? 0);
            }
            EcXmlUtility.WriteElement(writer, "DataLength", DataLength);
            EcXmlUtility.WriteElement(writer, "Cnt", Cnt);
            EcXmlUtility.WriteElement(writer, "InputOffs", InputOffs);
            EcXmlUtility.WriteElement(writer, "OutputOffs", OutputOffs);
            // The CopyInfos element is left out when the list is empty.
            if (CopyInfos.Count > 0)
            {
                writer.WriteStartElement("CopyInfos");
                foreach (var copy in CopyInfos)
                {
                    writer.WriteStartElement("CopyInfo");
                    EcXmlUtility.WriteElement(writer, "SrcBitOffs", copy.SrcBitOffs);
                    EcXmlUtility.WriteElement(writer, "DstBitOffs", copy.DstBitOffs);
                    EcXmlUtility.WriteElement(writer, "BitSize", copy.BitSize);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
