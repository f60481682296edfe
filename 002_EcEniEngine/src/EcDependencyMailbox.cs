using System.Linq;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// Mailbox of a slave for the ENI: the mailbox sync managers and the init commands of each protocol.
    /// </summary>
    public class EcDependencyMailbox
    {
        readonly EcConfigSlave _slave;

        public EcDependencyMailbox(EcConfigSlave slave)
        {
            _slave = slave;
            CoE = new EcDependencyMailboxCoE(null);
            SoE = new EcDependencyMailboxSoE(null);
            EoE = new EcDependencyMailboxEoE(null);
            AoE = new EcDependencyMailboxAoE(null);
        }

        public EcDependencyMailboxCoE CoE { get; private set; }
        public EcDependencyMailboxSoE SoE { get; private set; }
        public EcDependencyMailboxEoE EoE { get; private set; }
        public EcDependencyMailboxAoE AoE { get; private set; }

        /// <summary>
        /// CoE and EoE clear their own commands when their information is null. SoE is only updated
        /// when it has information, and otherwise has its commands cleared here.
        /// </summary>
        internal void Update()
        {
            var mailbox = _slave.Information.Mailbox;
            CoE.Information = mailbox == null ? null : mailbox.CoE;
            // The commands of the modular device configuration are appended after the generated
            // CoE commands.
            CoE.Update(_slave, _slave.Dependency.ModularDeviceConfig.CoEInitCommands);
            EoE.Information = mailbox == null ? null : mailbox.EoE;
            EoE.Update(_slave);
            AoE.Information = mailbox == null ? null : mailbox.AoE;
            AoE.Update(_slave);
            SoE.Information = mailbox == null ? null : mailbox.SoE;
            if (SoE.Information != null)
                SoE.Update();
            else
                SoE.SoEInitCommands.Clear();
        }

        internal void GenerateXml(XmlWriter writer)
        {
            var mailbox = _slave.Information.Mailbox;
            var sms = _slave.Dependency.ProcessData.SyncManagers;
            var mboxOut = sms.FirstOrDefault(sm => sm.Type == EcSyncManagerType.EMboxOut);
            var mboxIn = sms.FirstOrDefault(sm => sm.Type == EcSyncManagerType.EMboxIn);
            // The Mailbox element is left out unless the slave describes a mailbox and has both a
            // MboxOut and a MboxIn sync manager.
            if (mailbox == null || mboxOut == null || mboxIn == null)
                return;

            writer.WriteStartElement("Mailbox");
            EcXmlUtility.WriteOptionalBoolAttr(writer, "DataLinkLayer", mailbox.DataLinkLayer);
            // Send is the MboxOut sync manager (master to slave) and Recv is MboxIn.
            writer.WriteStartElement("Send");
            EcXmlUtility.WriteElement(writer, "Start", mboxOut.StartAddress);
            EcXmlUtility.WriteElement(writer, "Length", mboxOut.Length);
            writer.WriteEndElement();
            writer.WriteStartElement("Recv");
            // MailboxStatusBitAddr is assigned when the process image commands are created, so
            // that has to run before this.
            var statusBit = _slave.Dependency.MailboxStatusBitAddr;
            if (statusBit.HasValue && _slave.Settings.MboxStateSupported)
                EcXmlUtility.WriteAttr(writer, "StatusBitAddr", statusBit.Value);
            EcXmlUtility.WriteElement(writer, "Start", mboxIn.StartAddress);
            EcXmlUtility.WriteElement(writer, "Length", mboxIn.Length);
            // A slave without a status bit is always polled, whatever its state mode is.
            if (_slave.Settings.MailboxStateMode == EcMboxStateModeType.EPolling || !statusBit.HasValue)
                EcXmlUtility.WriteElement(writer, "PollTime", _slave.Settings.MailboxPollPeriod);
            writer.WriteEndElement();
            // Protocols are listed in the fixed order AoE, EoE, CoE, FoE, SoE, VoE. AoE is left
            // out when the defaults disable it, even if the slave describes it.
            foreach (var protocol in new[] { mailbox.AoE != null && !EcEniEngineDefaults.DisableAoeInEni ? "AoE" : null, mailbox.EoE != null ? "EoE" : null, mailbox.CoE != null ? "CoE" : null,
                                             mailbox.FoE != null ? "FoE" : null, mailbox.SoE != null ? "SoE" : null, mailbox.VoE != null ? "VoE" : null })
            {
                if (protocol != null)
                    writer.WriteElementString("Protocol", protocol);
            }
            CoE.GenerateXml(writer);
            SoE.GenerateXml(writer);
            EoE.GenerateXml(writer);
            AoE.GenerateXml(writer, _slave.Settings.PhysAddr);
            writer.WriteEndElement();
        }
    }
}
