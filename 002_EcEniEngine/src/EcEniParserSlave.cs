/*
 * Reads one slave element of an EtherCAT network description through XPath into read-only
 * properties. The data read are identity values, PDO lists, optional process-data bit ranges, CoE
 * and SoE init commands, the previous-port connection, hot-connect settings and a
 * distributed-clock flag. Optional elements that are absent leave their property null, or false
 * for HasDcEnabled. Nested types parse the sub-elements: ProcessDataInfo reads bit ranges,
 * HotConnectSettings reads group data and the identification value, CopyInfo reads copy offsets.
 * SlaveLink pairs a source slave with a destination and its copy infos. The constructor only
 * creates the empty link list; Parse does not fill it.
 */
using System.Collections.Generic;
using System.Xml.XPath;

namespace EcEniEngine
{
    class EcEniParserSlave
    {
        /// <summary>
        /// Filled from Info/Name by Parse.
        /// </summary>
        public string Name { get; private set; }
        public uint PhysAddr { get; private set; }
        public uint VendorId { get; private set; }
        public uint ProductCode { get; private set; }
        public uint RevisionNo { get; private set; }
        /// <summary>
        /// Null unless the element has a PreviousPort/Port child.
        /// </summary>
        public EcConfigPortConnection PreviousPort { get; private set; }
        public List<EcInfoPdo> OutputPdoList { get; private set; }
        public List<EcInfoPdo> InputPdoList { get; private set; }
        /// <summary>
        /// Bit range from ProcessData/Recv; null when that element is absent.
        /// </summary>
        public ProcessDataInfo Recv { get; private set; }
        public ProcessDataInfo Send { get; private set; }
        public List<EcInfoCoEInitCommand> CoEInitCommands { get; private set; }
        public List<EcInfoSoEInitCommand> SoEInitCommands { get; private set; }
        /// <summary>
        /// Stays false unless a DC element exists with a ReferenceClock or CycleTime0 child.
        /// </summary>
        public bool HasDcEnabled { get; private set; }
        public HotConnectSettings HotConnect { get; private set; }

        /// <summary>
        /// Created empty here so callers can add links without a null check.
        /// </summary>
        public List<SlaveLink> SlaveToSlaveCopyLinks { get; private set; }

        public EcEniParserSlave()
        {
            SlaveToSlaveCopyLinks = new List<SlaveLink>();
        }

         /// <summary>
         /// Identity values are read as hex; Recv, Send, PreviousPort, HotConnect and DC are
         /// optional.
         /// </summary>
         public void Parse(EcSerializationInfo serInfo, XPathNavigator slaveNode)
         {
             XPathNavigator node = slaveNode.SelectSingleNode("Info/Name");
             Name = node.Value;
             node = slaveNode.SelectSingleNode("Info/PhysAddr");
             PhysAddr = EcXmlUtility.ParseHexInt(serInfo, node);
             node = slaveNode.SelectSingleNode("Info/VendorId");
             VendorId = EcXmlUtility.ParseHexInt(serInfo, node);
             node = slaveNode.SelectSingleNode("Info/ProductCode");
             ProductCode = EcXmlUtility.ParseHexInt(serInfo, node);
             node = slaveNode.SelectSingleNode("Info/RevisionNo");
             RevisionNo = EcXmlUtility.ParseHexInt(serInfo, node);
             // RxPdo elements become the output PDO list and TxPdo elements the input list.
             XPathNodeIterator iter = slaveNode.Select("ProcessData/RxPdo");
             OutputPdoList = EcInfoPdo.DeserializeXml(serInfo, EcPdoType.EOutput, iter);
             iter = slaveNode.Select("ProcessData/TxPdo");
             InputPdoList = EcInfoPdo.DeserializeXml(serInfo, EcPdoType.EInput, iter);
             node = slaveNode.SelectSingleNode("ProcessData/Recv");
             if(node != null)
             {
                 Recv = new ProcessDataInfo();
                 Recv.Parse(serInfo, node);
             }
             node = slaveNode.SelectSingleNode("ProcessData/Send");
             if(node != null)
             {
                 Send = new ProcessDataInfo();
                 Send.Parse(serInfo, node);
             }
             XPathNodeIterator coeInitCmdIter = slaveNode.Select("Mailbox/CoE/InitCmds/InitCmd");
             // The lists are created fresh on each Parse and then filled by the static
             // deserializers.
             CoEInitCommands = new List <EcInfoCoEInitCommand>();
             EcInfoCoEInitCommand.DeserializeXml(serInfo, CoEInitCommands, coeInitCmdIter);
             XPathNodeIterator soeInitCmdIter = slaveNode.Select("Mailbox/SoE/InitCmds/InitCmd");
             SoEInitCommands = new List<EcInfoSoEInitCommand>();
             EcInfoSoEInitCommand.DeserializeXml(serInfo, SoEInitCommands, soeInitCmdIter);
             node = slaveNode.SelectSingleNode("PreviousPort/Port");
             if (node != null)
             {
                 PreviousPort = new EcConfigPortConnection();
                 // The current default Port value is handed to the helper together with the
                 // element text.
                 PreviousPort.Port = EcPortNumberHelper.Parse(PreviousPort.Port, node.Value);
                 node = slaveNode.SelectSingleNode("PreviousPort/PhysAddr");
                 if (node != null)
                     PreviousPort.PhysAddr = EcXmlUtility.ParseUint(serInfo, node);
             }
             node = slaveNode.SelectSingleNode("HotConnect");
             if (node != null)
             {
                 HotConnect = new HotConnectSettings();
                 HotConnect.Parse(serInfo, node);
             }
             node = slaveNode.SelectSingleNode("DC");
             if(node != null)
             {
                 bool hasRefClock = node.SelectSingleNode("ReferenceClock") != null;
                 bool hasCycTime0 = node.SelectSingleNode("CycleTime0") != null;
                 // Either child alone is enough to mark distributed clocks as enabled.
                 if (hasRefClock || hasCycTime0)
                     HasDcEnabled = true;
             }
        }

        public override string ToString()
        {
            // Vendor and product are padded to at least four hex digits, e.g. "1001: 001F/03C4/5
            // (Name)".
            return PhysAddr + ": " + VendorId.ToString("X4") + "/" + ProductCode.ToString("X4") + "/" + RevisionNo + " (" + Name + ")";
        }

        #region SlavenCopyInfo...
        /// <summary>
        /// Fills the base class's bit offsets and size, each parsed as hex.
        /// </summary>
        public class CopyInfo : EcDependencyCopyInfo
        {
            internal void Parse(EcSerializationInfo serInfo, XPathNavigator copyInfoNode)
            {
                 XPathNavigator node = copyInfoNode.SelectSingleNode("SrcBitOffs");
                 SrcBitOffs = EcXmlUtility.ParseHexInt(serInfo, node);
                 node = copyInfoNode.SelectSingleNode("DstBitOffs");
                 DstBitOffs = EcXmlUtility.ParseHexInt(serInfo, node);
                 node = copyInfoNode.SelectSingleNode("BitSize");
                 BitSize = EcXmlUtility.ParseHexInt(serInfo, node);
            }
        }
        #endregion

        #region SlaveLink...
        /// <summary>
        /// Src is fixed at construction; Dst and both copy infos are set later from within the
        /// assembly.
        /// </summary>
        public class SlaveLink
        {
            public EcEniParserSlave Dst { get; internal set; }
            public EcEniParserSlave Src { get; private set; }
            public CopyInfo EniCopyInfo { get; internal set; }
            public CopyInfo RelocatedCopyInfo { get; internal set; }

            public SlaveLink(EcEniParserSlave srcLink)
            {
                Src = srcLink;
            }

            public override string ToString()
            {
                // A link without a destination displays as "-".
                if (Dst == null)
                    return "-";
                else
                    return Dst.ToString();
            }
        }
        #endregion

        #region ProcessDataInfo...
        /// <summary>
        /// Start and length in bits of a process-data area.
        /// </summary>
        public class ProcessDataInfo
        {
            public uint BitStart { get; internal set; }
            public uint BitLength { get; internal set; }

            #region operations...
            internal void Parse(EcSerializationInfo serInfo, XPathNavigator infoNode)
            {
                 XPathNavigator node = infoNode.SelectSingleNode("BitStart");
                 BitStart = EcXmlUtility.ParseUint(serInfo, node);
                 node = infoNode.SelectSingleNode("BitLength");
                 BitLength = EcXmlUtility.ParseUint(serInfo, node);
            }

            public override string ToString()
            {
                // Renders e.g. "16 +8" for BitStart 16 and BitLength 8.
                return BitStart+" +"+BitLength;
            }
            #endregion
        }
        #endregion

        #region HotConnectSettings...
        public class HotConnectSettings
        {
            public uint GroupMemberCnt { get; internal set; }
            public ushort IdentificationAdo { get; internal set; }
            public ushort IdentificationValue { get; internal set; }
            public string GroupName { get; internal set; }

            /// <summary>
            /// Returns false when GroupMemberCnt is missing, but GroupName may already have been
            /// set by then.
            /// </summary>
            public bool Parse(EcSerializationInfo serInfo, XPathNavigator hcNode)
            {
                XPathNavigator node = hcNode.SelectSingleNode("GroupName");
                if (node != null)
                {
                    // XPathNavigator.ToString returns the node's string value.
                    GroupName = node.ToString();
                }
                node = hcNode.SelectSingleNode("GroupMemberCnt");
                if (node == null)
                    return false;
                GroupMemberCnt = EcXmlUtility.ParseUint(serInfo, node);
                XPathNodeIterator iter = hcNode.Select("IdentifyCmd");
                // Only IdentifyCmd entries with Cmd 1, an Ado and Validate/Data count. Each valid
                // one overwrites the previous, so the last one wins.
                while (iter.MoveNext())
                {
                    node = iter.Current.SelectSingleNode("Cmd");
                    if (node != null)
                    {
                        uint cmd = EcXmlUtility.ParseUint(serInfo, node);
                        if (cmd == 1)
                        {
                            node = iter.Current.SelectSingleNode("Ado");
                            if (node != null)
                            {
                                ushort ado = (ushort)EcXmlUtility.ParseUint(serInfo, node);
                                node = iter.Current.SelectSingleNode("Validate/Data");
                                if (node != null)
                                {
                                    byte[] hexDataBytes = EcXmlUtility.ParseHexBinary(node.Value);
                                    // For Ado 0x0130 the data must be exactly 6 bytes and bytes 4
                                    // and 5 form the value; otherwise exactly 2 bytes are
                                    // required.
                                    if (ado == 0x0130)
                                    {
                                        if (hexDataBytes == null || hexDataBytes.Length != 6)
                                            continue;
                                        // Little-endian: bytes 0x34 at index 4 and 0x12 at index 5
                                        // give 0x1234.
                                        IdentificationValue = (ushort)(hexDataBytes[5] << 8 | hexDataBytes[4]);
                                    }
                                    else
                                    {
                                        if (hexDataBytes == null || hexDataBytes.Length != 2)
                                            continue;
                                        IdentificationValue = (ushort)(hexDataBytes[1] << 8 | hexDataBytes[0]);
                                    }
                                    // The address is stored only together with a successfully read
                                    // value, so entries with wrong data lengths change neither
                                    // property.
                                    IdentificationAdo = ado;
                                }
                            }

                        }
                    }
                }
                return true;
            }

        }
        #endregion
    }
}
