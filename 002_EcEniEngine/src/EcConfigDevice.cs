using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// Configuration of one EtherCAT device (master and its slaves) from which the ENI
    /// (EtherCATConfig, ETG.2100) is generated.
    /// </summary>
    public class EcConfigDevice
    {
        internal EcConfigDevice(EcEniEngineApp eniEngine)
        {
            EniEngine = eniEngine;
            Settings = new EcConfigDeviceSettings();
            Slaves = new List<EcConfigSlave>();
            Dependency = new EcConfigDeviceDependency(this);
            Description = "Network";
        }

        public EcEniEngineApp EniEngine { get; private set; }
        public EcConfigDeviceSettings Settings { get; private set; }
        public EcConfigDeviceDependency Dependency { get; private set; }

        /// <summary>
        /// Slaves of the ENI in bus order.
        /// </summary>
        public List<EcConfigSlave> Slaves { get; private set; }

        public string Description { get; set; }

        /// <summary>
        /// Source MAC address of the master frames; null for the default.
        /// </summary>
        public byte[] SourceMacAddress { get; set; }

        /// <summary>
        /// Set for the rebuild before the final ENI: the AL status is read by the last command.
        /// </summary>
        public bool IsFinalRebuild { get; set; }

        /// <summary>
        /// Derives the slaves' ENI data and the process image from the current configuration.
        /// </summary>
        public void UpdateDependencies()
        {
            Dependency.Update();
        }

        /// <summary>
        /// Writes the ENI; errors are reported to the engine.
        /// </summary>
        public bool WriteEni(Stream outStream)
        {
            try
            {
                // UTF8Encoding(false) writes no byte order mark. CloseOutput false leaves the
                // caller's stream open once the writer is disposed.
                var xmlSettings = new XmlWriterSettings { Indent = EcEniEngineDefaults.IndentXmlFiles, IndentChars = "  ", Encoding = new UTF8Encoding(false), CloseOutput = false };
                using (var writer = XmlWriter.Create(outStream, xmlSettings))
                {
                    writer.WriteStartDocument();
                    if (EcEniEngineDefaults.WriteVersionStringToEni)
                        writer.WriteComment(" EcEniEngine " + EcEniEngineDefaults.AssemblyVersionString + " ");
                    writer.WriteStartElement("EtherCATConfig");
                    writer.WriteAttributeString("Version", "1.3");
                    writer.WriteStartElement("Config");
                    WriteMaster(writer);
                    // Each slave gets the one written before it. The first slave gets null and so
                    // writes no PreviousPort.
                    EcConfigSlave previous = null;
                    // The reference clock is the first DC-enabled slave. It is matched by
                    // reference, so only that exact slave object gets referenceClock true.
                    var reference = Dependency.FirstDcEnabledSlave == null ? null : Dependency.FirstDcEnabledSlave.Configuration;
                    foreach (var slave in Slaves)
                    {
                        slave.Dependency.GenerateXml(writer, ReferenceEquals(slave, reference), previous);
                        previous = slave;
                    }
                    // Before a layout the image is null, and the ENI then has neither cyclic tasks
                    // nor a process image.
                    var image = Dependency.ProcessImage;
                    if (image != null)
                    {
                        foreach (var task in image.CyclicTasks)
                            task.GenerateXml(writer);
                        image.GenerateXml(writer, Slaves, Dependency.TraceVariables);
                    }
                    // Closes Config, then EtherCATConfig.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception is reported with its message and turns into false. The stream may
                // already hold part of the document.
                EniEngine.Notify(EcEniEngineCode.EErrWritingEniFileFailed, e.Message);
                return false;
            }
        }

        void WriteMaster(XmlWriter writer)
        {
            writer.WriteStartElement("Master");
            writer.WriteStartElement("Info");
            writer.WriteElementString("Name", Description ?? "");
            // All-ones broadcast destination.
            writer.WriteElementString("Destination", "FFFFFFFFFFFF");
            // With no source MAC set, the all-zero address is written.
            writer.WriteElementString("Source", SourceMacAddress == null ? "000000000000" : EcXmlUtility.ToHexBinary(SourceMacAddress));
            // 0800 when the frames go over UDP, otherwise the EtherCAT EtherType 88A4.
            writer.WriteElementString("EtherType", Settings.EtherTypeUdp ? "0800" : "88A4");
            writer.WriteEndElement();

            // Every slave with a mailbox state bit address is counted. All of them share the one
            // logical start address.
            var mailboxSlaves = Slaves.Count(s => s.Dependency.MailboxStatusBitAddr.HasValue);
            if (mailboxSlaves > 0)
            {
                writer.WriteStartElement("MailboxStates");
                EcXmlUtility.WriteElement(writer, "StartAddr", EcDependencyProcessImage.MailboxStateLogicalAddress);
                EcXmlUtility.WriteElement(writer, "Count", mailboxSlaves);
                writer.WriteEndElement();
            }

            // The Properties element is left out when there are none.
            if (Settings.Properties != null && Settings.Properties.Properties.Count > 0)
            {
                writer.WriteStartElement("Properties");
                foreach (var property in Settings.Properties.Properties)
                {
                    writer.WriteStartElement("Property");
                    writer.WriteElementString("Name", property.Name ?? "");
                    writer.WriteElementString("Value", property.Value ?? "");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // The master latches the receive times of all ports before it measures the
            // propagation delays for the distributed clocks.
            if (Dependency.FirstDcEnabledSlave != null && Settings.Dc.DcSupported)
            {
                writer.WriteStartElement("InitCmds");
                // One byte, broadcast, in INIT to PREOP only.
                WriteMasterInitCmd(writer, "latch DC receive times", EcCommandType.EBwr, 0x0900, 1, new[] { EcTransitionType.EIp });
                writer.WriteEndElement();
            }
            // Same condition as the InitCmds block above, so the latch command and the DC element
            // are always written together.
            if (Dependency.FirstDcEnabledSlave != null && Settings.Dc.DcSupported)
            {
                writer.WriteStartElement("DC");
                // The reference clock is named by the station address of the first DC-enabled
                // slave.
                writer.WriteElementString("ReferenceClock", Dependency.FirstDcEnabledSlave.Configuration.Settings.PhysAddr.ToString());
                // Any mode other than MasterShift or ExternalSync is written as BusShift.
                writer.WriteElementString("Mode", Settings.Dc.DcMode == EcConfigDeviceDcSettings.EDcMode.EDcModeMasterShift ? "MasterShift"
                                                  : Settings.Dc.DcMode == EcConfigDeviceDcSettings.EDcMode.EDcModeExternalSync ? "ExternalSync" : "BusShift");
                EcXmlUtility.WriteElement(writer, "ContinuousRunTimeMeasuring", Settings.Dc.ContinuousRunTimeMeasuring);
                EcXmlUtility.WriteElement(writer, "SyncWindowMonitoring", Settings.Dc.SyncWindowMonitoring);
                EcXmlUtility.WriteElement(writer, "SystemTime64Bit", Settings.Dc.SystemTime64Bit);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Master commands always use Adp 0 and no data.
        /// </summary>
        void WriteMasterInitCmd(XmlWriter writer, string comment, EcCommandType cmd, uint ado, uint length, IEnumerable<EcTransitionType> transitions)
        {
            var initCmd = new EcDependencyInitCommand
            {
                Comment = comment,
                Cmd = cmd,
                Adp = 0,
                Ado = ado,
                DataLength = length,
                Retries = Settings.InitCmdsRetries,
                Requires = EcRequiresType.ECycle
            };
            initCmd.Transition.AddRange(transitions);
            initCmd.GenerateXml(writer);
        }
    }
}
