using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Device description of one slave, read from the Device node of its ESI (ETG.2000) or from the
    /// engine's own configuration, which uses the same element names.
    /// </summary>
    public class EcInfoSlave
    {
        public enum CurrentTypes
        {
            ESwRegulator,
            ELdo,
            EResistor
        }

        public enum EMdpSupportType
        {
            ENone,
            EDefault,
            EAnyWithAny
        }

        /// <summary>
        /// A port of the ESI Info section.
        /// </summary>
        public class Port
        {
            public string Type { get; set; }
            public string Connection { get; set; }
            public string Label { get; set; }
        }

        /// <summary>
        /// A device of the ESI SubDevice list.
        /// </summary>
        public class SubDevice
        {
            public uint? ProductCode { get; set; }
            public uint? RevisionNo { get; set; }
            public uint? PreviousDevice { get; set; }
            public uint? PreviousPortNo { get; set; }
        }

        /// <summary>
        /// These timeouts apply when the Info element lacks them. The mailbox timeouts stay 0
        /// unless an Info element is read, which sets them to 100 and 2000.
        /// </summary>
        public EcInfoSlave(EcConfigSlave configuration)
        {
            Configuration = configuration;
            InputPdos = new List<EcInfoPdo>();
            OutputPdos = new List<EcInfoPdo>();
            SyncManagers = new List<EcInfoSyncManager>();
            // A default sync unit exists until DeserializeXml replaces the whole list.
            SyncUnits = new List<EcInfoSyncUnit> { EcInfoSyncUnit.CreateDefaultSu(this) };
            Fmmus = new List<EcInfoFmmu>();
            Profiles = new List<EcInfoProfile>();
            Ports = new List<Port>();
            SubDevices = new List<SubDevice>();
            Modules = new List<EcInfoModule>();
            PreopTimeout = 2000;
            SafeopOpTimeout = 9000;
            BackToInitTimeout = 5000;
            BackToSafeopTimeout = 200;
            CheckProductCode = true;
            CheckRevisionNo = EcVersionCheckType.ENone;
            Physics = "";
        }

        /// <summary>
        /// Slave configuration this description belongs to.
        /// </summary>
        public EcConfigSlave Configuration { get; internal set; }

        public string Name { get; set; }
        public string Type { get; set; }
        public uint ProductCode { get; set; }
        public uint? RevisionNo { get; set; }
        public uint SerialNo { get; set; }
        public string Physics { get; set; }
        public bool CheckProductCode { get; set; }
        internal EcVersionCheckType CheckRevisionNo { get; set; }
        public bool CheckSerialNo { get; set; }
        public bool UseLrdLwr { get; set; }
        public bool Invisible { get; set; }

        public uint PreopTimeout { get; set; }
        public uint SafeopOpTimeout { get; set; }
        public uint BackToInitTimeout { get; set; }
        public uint BackToSafeopTimeout { get; set; }
        public uint MailboxRequestTimeout { get; set; }
        public uint MailboxResponseTimeout { get; set; }

        public uint? WatchdogMultiplier { get; set; }
        public uint? PdiWatchdog { get; set; }
        public uint? SmWatchdog { get; set; }

        public ushort IdentificationAdo { get; set; }
        public ushort IdentificationValueRegister { get; set; }
        public bool IdentificationReg134 { get; set; }
        public object IdentValue { get; set; }
        public bool IdentificationActive { get; set; }
        public int? EbusCurrent { get; set; }

        public bool EtherCatpSupported { get; set; }
        public double UserVoltageUs { get; set; }
        public double UserVoltageUp { get; set; }
        public string WireGauge { get; set; }
        public double WireLength { get; set; }
        public bool PowerSupplyUs { get; set; }
        public bool PowerSupplyUp { get; set; }
        public double MinVoltageUs { get; set; }
        public double MinVoltageUp { get; set; }
        public double CurrentUs { get; set; }
        public double CurrentUp { get; set; }
        public CurrentTypes CurrentTypeUs { get; set; }
        public CurrentTypes CurrentTypeUp { get; set; }
        public double MaxCurrentUs { get; set; }
        public double MaxCurrentUp { get; set; }
        public double LoadUs { get; set; }
        public double LoadUp { get; set; }
        public bool UsLoadEnable { get; set; }
        public bool UpLoadEnable { get; set; }

        public List<EcInfoPdo> InputPdos { get; private set; }
        public List<EcInfoPdo> OutputPdos { get; private set; }
        public List<EcInfoSyncManager> SyncManagers { get; private set; }
        public List<EcInfoSyncUnit> SyncUnits { get; private set; }
        public List<EcInfoFmmu> Fmmus { get; private set; }
        public List<EcInfoProfile> Profiles { get; private set; }
        public List<Port> Ports { get; private set; }
        public List<SubDevice> SubDevices { get; private set; }
        public EcInfoMailbox Mailbox { get; set; }
        public EcInfoDc Dc { get; set; }
        public EcInfoEeprom Eeprom { get; set; }
        public EcInfoSlotList Slots { get; set; }
        public List<EcInfoModule> Modules { get; private set; }
        public XmlDocument VendorSpecific { get; set; }

        public EcInfoProfile FirstProfile
        {
            // Null when the device has no profile.
            get { return Profiles.FirstOrDefault(); }
        }

        public bool MailboxSupported
        {
            // A Mailbox element alone is not enough; a mailbox-out sync manager is also required.
            get { return Mailbox != null && SyncManagers.Any(sm => sm.Type == EcSyncManagerType.EMboxOut); }
        }

        public bool DcSupported
        {
            get { return Dc != null && Dc.OpModes.Count > 0; }
        }

        /// <summary>
        /// Oversampling is offered when an operation mode assigns a PDO with an oversampling factor.
        /// </summary>
        public bool DcWithOversampling
        {
            // Only the PDOs assigned through the operation modes' sync managers are checked.
            get { return DcSupported && Dc.OpModes.Any(o => o.SmList.Any(sm => sm.Pdos.Any(p => p.OsFac.HasValue))); }
        }

        public bool MdpSupported
        {
            get { return Slots != null && Slots.Count > 0; }
        }

        public EMdpSupportType MdpSupportType
        {
            get
            {
                if (!MdpSupported)
                    return EMdpSupportType.ENone;
                // One slot that accepts any module is enough for EAnyWithAny.
                return Slots.Any(s => s.AnyModule) ? EMdpSupportType.EAnyWithAny : EMdpSupportType.EDefault;
            }
        }

        /// <summary>
        /// A PDO of type safety parameter mapping (FSoE parameters of modules).
        /// </summary>
        public bool HasSafetyParaMapping
        {
            // Input and output PDOs are both searched.
            get { return InputPdos.Concat(OutputPdos).Any(p => p.Type == EcPdoType.ESafetyParaMapping); }
        }

        /// <summary>
        /// True once the description of the ESI device has been read.
        /// </summary>
        public bool InfoLoaded()
        {
            // A description with neither a Type nor sync managers counts as not loaded.
            return !string.IsNullOrEmpty(Type) || SyncManagers.Count > 0;
        }

        /// <summary>
        /// Sync unit index that the FMMU of the sync manager assigns, null if no FMMU names one.
        /// </summary>
        public uint? GetSyncUnitForSm(uint sm)
        {
            // FMMUs without Su are skipped, so a later FMMU of the same sync manager that has a Su
            // can still answer.
            var fmmu = Fmmus.FirstOrDefault(f => f.Sm == sm && f.Su.HasValue);
            return fmmu == null ? null : fmmu.Su;
        }

        /// <summary>
        /// Reads the Device node of an ESI or of the engine's configuration.
        /// </summary>
        internal void DeserializeXml(EcSerializationInfo serInfo, XPathNavigator deviceNode, EcDeviceData deviceData = null)
        {
            // Without a Type element, the identity and check fields keep their current values.
            var typeNode = deviceNode.SelectSingleNode("Type");
            if (typeNode != null)
            {
                Type = typeNode.Value;
                ProductCode = EcXmlUtility.GetUint(typeNode, "@ProductCode") ?? 0;
                RevisionNo = EcXmlUtility.GetUint(typeNode, "@RevisionNo");
                // Any value other than "NONE", including a missing attribute, enables the product
                // code check.
                CheckProductCode = typeNode.GetAttribute("CheckProductCode", "") != "NONE";
                CheckRevisionNo = EcVersionCheckTypeHelper.Parse(EcVersionCheckType.ENone, typeNode.GetAttribute("CheckRevisionNo", ""));
                CheckSerialNo = EcXmlUtility.GetBool(typeNode, "@CheckSerialNo") ?? false;
                SerialNo = EcXmlUtility.GetUint(typeNode, "@SerialNo") ?? 0;
            }
            // Name and Physics are always overwritten. A missing Physics attribute gives "",
            // because GetAttribute returns an empty string when the attribute is absent.
            Name = ReadName(deviceNode, serInfo == null ? null : serInfo.LanguageTag);
            Physics = deviceNode.GetAttribute("Physics", "");
            UseLrdLwr = EcXmlUtility.GetBool(deviceNode, "@UseLrdLwr") ?? false;
            Invisible = EcXmlUtility.GetBool(deviceNode, "@Invisible") ?? false;

            var info = deviceNode.SelectSingleNode("Info");
            if (info != null)
            {
                // State machine timeouts fall back to their current values. The mailbox timeouts
                // below fall back to 100 and 2000, whatever they held before.
                PreopTimeout = EcXmlUtility.GetUint(info, "StateMachine/Timeout/PreopTimeout") ?? PreopTimeout;
                SafeopOpTimeout = EcXmlUtility.GetUint(info, "StateMachine/Timeout/SafeopOpTimeout") ?? SafeopOpTimeout;
                BackToInitTimeout = EcXmlUtility.GetUint(info, "StateMachine/Timeout/BackToInitTimeout") ?? BackToInitTimeout;
                BackToSafeopTimeout = EcXmlUtility.GetUint(info, "StateMachine/Timeout/BackToSafeopTimeout") ?? BackToSafeopTimeout;
                MailboxRequestTimeout = EcXmlUtility.GetUint(info, "Mailbox/Timeout/RequestTimeout") ?? 100;
                MailboxResponseTimeout = EcXmlUtility.GetUint(info, "Mailbox/Timeout/ResponseTimeout") ?? 2000;
                WatchdogMultiplier = EcXmlUtility.GetUint(info, "Watchdog/Multiplier");
                PdiWatchdog = EcXmlUtility.GetUint(info, "Watchdog/PdiWatchdog");
                SmWatchdog = EcXmlUtility.GetUint(info, "Watchdog/SmWatchdog");
                // The cast keeps only the low 16 bits of larger values.
                IdentificationAdo = (ushort)(EcXmlUtility.GetUint(info, "IdentificationAdo") ?? 0);
                IdentificationValueRegister = (ushort)(EcXmlUtility.GetUint(info, "IdentificationValueRegister") ?? 0);
                IdentificationReg134 = EcXmlUtility.GetBool(info, "IdentificationReg134") ?? false;
                EbusCurrent = EcXmlUtility.GetInt(info, "Electrical/EBusCurrent");
                // Without an EtherCATP element, EtherCatpSupported stays false.
                ReadEtherCatP(info.SelectSingleNode("EtherCATP"));
                var portIt = info.Select("Port");
                while (portIt.MoveNext())
                {
                    Ports.Add(new Port
                    {
                        Type = EcXmlUtility.GetText(portIt.Current, "Type"),
                        Connection = EcXmlUtility.GetText(portIt.Current, "Connection"),
                        Label = EcXmlUtility.GetText(portIt.Current, "Label")
                    });
                }
            }

            // Lists are appended to, not cleared, so reading twice into one instance doubles their
            // entries.
            var it = deviceNode.Select("SubDevice");
            while (it.MoveNext())
            {
                SubDevices.Add(new SubDevice
                {
                    ProductCode = EcXmlUtility.GetUint(it.Current, "@ProductCode"),
                    RevisionNo = EcXmlUtility.GetUint(it.Current, "@RevisionNo"),
                    PreviousDevice = EcXmlUtility.GetUint(it.Current, "@PreviousDevice"),
                    PreviousPortNo = EcXmlUtility.GetUint(it.Current, "@PreviousPortNo")
                });
            }

            it = deviceNode.Select("Profile");
            while (it.MoveNext())
                Profiles.Add(EcInfoProfile.DeserializeXml(serInfo, it.Current, deviceData));

            it = deviceNode.Select("Fmmu");
            while (it.MoveNext())
                Fmmus.Add(EcInfoFmmu.DeserializeXml(it.Current));

            it = deviceNode.Select("Sm");
            while (it.MoveNext())
                SyncManagers.Add(EcInfoSyncManager.DeserializeXml(it.Current));

            // This replaces the whole list, including the default sync unit from the constructor.
            SyncUnits = EcInfoSyncUnit.DeserializeXml(serInfo, deviceNode.Select("Su"), this);

            it = deviceNode.Select("RxPdo");
            // RxPdo elements become output PDOs and TxPdo elements input PDOs.
            while (it.MoveNext())
                OutputPdos.Add(EcInfoPdo.DeserializeXml(serInfo, it.Current, EcPdoType.EOutput));
            it = deviceNode.Select("TxPdo");
            while (it.MoveNext())
                InputPdos.Add(EcInfoPdo.DeserializeXml(serInfo, it.Current, EcPdoType.EInput));

            var node = deviceNode.SelectSingleNode("Mailbox");
            if (node != null)
                Mailbox = EcInfoMailbox.DeserializeXml(serInfo, node, this);

            node = deviceNode.SelectSingleNode("Dc");
            if (node != null)
                Dc = EcInfoDc.DeserializeXml(serInfo, node, this);

            node = deviceNode.SelectSingleNode("Slots");
            if (node != null)
                Slots = EcInfoSlotList.DeserializeXml(serInfo, node, this);

            // Modules of a modular device: stored with the device, or in the Modules sections of
            // the ESI and of the files it references.
            it = deviceNode.Select("Modules/Module");
            while (it.MoveNext())
                Modules.Add(EcInfoModule.DeserializeXml(serInfo, it.Current, deviceData));
            // Referenced module files are read only when the device has no inline modules, has
            // slots, and deviceData is given.
            if (Modules.Count == 0 && Slots != null && deviceData != null)
            {
                foreach (var reference in deviceData.ModulesReferences.Where(r => r.XmlNode != null))
                {
                    var moduleIt = reference.XmlNode.Select("Module");
                    while (moduleIt.MoveNext())
                        Modules.Add(EcInfoModule.DeserializeXml(serInfo, moduleIt.Current, deviceData));
                }
            }

            node = deviceNode.SelectSingleNode("Eeprom");
            if (node != null)
                Eeprom = EcInfoEeprom.DeserializeXml(node);

            node = deviceNode.SelectSingleNode("VendorSpecific");
            if (node != null)
            {
                VendorSpecific = new XmlDocument();
                // OuterXml keeps the VendorSpecific element itself as the document element, and
                // SerializeToXml writes that element back.
                VendorSpecific.LoadXml(node.OuterXml);
            }
        }

        void ReadEtherCatP(XPathNavigator node)
        {
            if (node == null)
                return;
            EtherCatpSupported = true;
            UserVoltageUs = EcXmlUtility.GetDouble(node, "Us/Voltage") ?? 0;
            UserVoltageUp = EcXmlUtility.GetDouble(node, "Up/Voltage") ?? 0;
            PowerSupplyUs = EcXmlUtility.GetBool(node, "Us/@PowerSupply") ?? false;
            PowerSupplyUp = EcXmlUtility.GetBool(node, "Up/@PowerSupply") ?? false;
            MinVoltageUs = EcXmlUtility.GetDouble(node, "Us/MinVoltage") ?? 0;
            MinVoltageUp = EcXmlUtility.GetDouble(node, "Up/MinVoltage") ?? 0;
            CurrentUs = EcXmlUtility.GetDouble(node, "Us/Current") ?? 0;
            CurrentUp = EcXmlUtility.GetDouble(node, "Up/Current") ?? 0;
            MaxCurrentUs = EcXmlUtility.GetDouble(node, "Us/MaxCurrent") ?? 0;
            MaxCurrentUp = EcXmlUtility.GetDouble(node, "Up/MaxCurrent") ?? 0;
            CurrentTypeUs = ParseCurrentType(EcXmlUtility.GetText(node, "Us/CurrentType"));
            CurrentTypeUp = ParseCurrentType(EcXmlUtility.GetText(node, "Up/CurrentType"));
            LoadUs = EcXmlUtility.GetDouble(node, "Us/Load") ?? 0;
            LoadUp = EcXmlUtility.GetDouble(node, "Up/Load") ?? 0;
            UsLoadEnable = EcXmlUtility.GetBool(node, "Us/@LoadEnable") ?? false;
            UpLoadEnable = EcXmlUtility.GetBool(node, "Up/@LoadEnable") ?? false;
            WireGauge = EcXmlUtility.GetText(node, "WireGauge");
            WireLength = EcXmlUtility.GetDouble(node, "WireLength") ?? 0;
        }

        /// <summary>
        /// A missing or unknown CurrentType gives ESwRegulator, which WriteSupply writes back as
        /// "SwRegulator".
        /// </summary>
        static CurrentTypes ParseCurrentType(string text)
        {
            switch (text)
            {
                case "LDO":
                    return CurrentTypes.ELdo;
                case "Resistor":
                    return CurrentTypes.EResistor;
                default:
                    return CurrentTypes.ESwRegulator;
            }
        }

        /// <summary>
        /// Name in the language of the tag (LcId), else the first one.
        /// </summary>
        internal static string ReadName(XPathNavigator node, string languageTag)
        {
            XPathNavigator first = null;
            var it = node.Select("Name");
            while (it.MoveNext())
            {
                if (first == null)
                    first = it.Current.Clone();
                if (languageTag != null && it.Current.GetAttribute("LcId", "") == languageTag)
                    return it.Current.Value;
            }
            // Null when the node has no Name element.
            return first == null ? null : first.Value;
        }

        /// <summary>
        /// Writes the description with the element names of the ESI Device node.
        /// </summary>
        internal void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Device");
            // Attributes must come before any child element or text, or XmlWriter throws.
            EcXmlUtility.WriteAttr(writer, "Physics", Physics);
            if (UseLrdLwr)
                EcXmlUtility.WriteAttr(writer, "UseLrdLwr", true);
            if (Invisible)
                EcXmlUtility.WriteAttr(writer, "Invisible", true);

            writer.WriteStartElement("Type");
            // ProductCode is always written as 8 hex digits, even when 0.
            writer.WriteAttributeString("ProductCode", EcXmlUtility.ToHex(ProductCode, 8));
            if (RevisionNo.HasValue)
                writer.WriteAttributeString("RevisionNo", EcXmlUtility.ToHex(RevisionNo.Value, 8));
            // Written only when the check is disabled, matching the reading rule.
            if (!CheckProductCode)
                writer.WriteAttributeString("CheckProductCode", "NONE");
            if (CheckRevisionNo != EcVersionCheckType.ENone)
                writer.WriteAttributeString("CheckRevisionNo", EcVersionCheckTypeHelper.GetName(CheckRevisionNo));
            if (CheckSerialNo)
                EcXmlUtility.WriteAttr(writer, "CheckSerialNo", true);
            if (SerialNo != 0)
                EcXmlUtility.WriteAttr(writer, "SerialNo", SerialNo);
            // The Type text follows its attributes, because XmlWriter does not accept attributes
            // after content.
            writer.WriteString(Type ?? "");
            writer.WriteEndElement();
            EcXmlUtility.WriteElement(writer, "Name", Name);

            // Info is always written, so reading back takes the mailbox timeouts from here rather
            // than from the defaults.
            writer.WriteStartElement("Info");
            writer.WriteStartElement("StateMachine");
            writer.WriteStartElement("Timeout");
            EcXmlUtility.WriteElement(writer, "PreopTimeout", PreopTimeout);
            EcXmlUtility.WriteElement(writer, "SafeopOpTimeout", SafeopOpTimeout);
            EcXmlUtility.WriteElement(writer, "BackToInitTimeout", BackToInitTimeout);
            EcXmlUtility.WriteElement(writer, "BackToSafeopTimeout", BackToSafeopTimeout);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Mailbox");
            writer.WriteStartElement("Timeout");
            EcXmlUtility.WriteElement(writer, "RequestTimeout", MailboxRequestTimeout);
            EcXmlUtility.WriteElement(writer, "ResponseTimeout", MailboxResponseTimeout);
            writer.WriteEndElement();
            writer.WriteEndElement();
            // Watchdog is written only when a value is set, so unset values read back as null.
            if (WatchdogMultiplier.HasValue || PdiWatchdog.HasValue || SmWatchdog.HasValue)
            {
                writer.WriteStartElement("Watchdog");
                EcXmlUtility.WriteElement(writer, "Multiplier", WatchdogMultiplier);
                EcXmlUtility.WriteElement(writer, "PdiWatchdog", PdiWatchdog);
                EcXmlUtility.WriteElement(writer, "SmWatchdog", SmWatchdog);
                writer.WriteEndElement();
            }
            if (EbusCurrent.HasValue)
            {
                writer.WriteStartElement("Electrical");
                EcXmlUtility.WriteElement(writer, "EBusCurrent", EbusCurrent);
                writer.WriteEndElement();
            }
            if (IdentificationAdo != 0)
                EcXmlUtility.WriteElement(writer, "IdentificationAdo", IdentificationAdo);
            if (IdentificationValueRegister != 0)
                EcXmlUtility.WriteElement(writer, "IdentificationValueRegister", IdentificationValueRegister);
            if (IdentificationReg134)
                EcXmlUtility.WriteElement(writer, "IdentificationReg134", true);
            // The element is written only when supported, because its presence alone sets
            // EtherCatpSupported on reading.
            if (EtherCatpSupported)
                WriteEtherCatP(writer);
            foreach (var port in Ports)
            {
                writer.WriteStartElement("Port");
                EcXmlUtility.WriteElement(writer, "Type", port.Type);
                EcXmlUtility.WriteElement(writer, "Connection", port.Connection);
                EcXmlUtility.WriteElement(writer, "Label", port.Label);
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // Info

            foreach (var sub in SubDevices)
            {
                writer.WriteStartElement("SubDevice");
                if (sub.ProductCode.HasValue)
                    writer.WriteAttributeString("ProductCode", EcXmlUtility.ToHex(sub.ProductCode.Value, 8));
                if (sub.RevisionNo.HasValue)
                    writer.WriteAttributeString("RevisionNo", EcXmlUtility.ToHex(sub.RevisionNo.Value, 8));
                EcXmlUtility.WriteAttr(writer, "PreviousDevice", sub.PreviousDevice);
                EcXmlUtility.WriteAttr(writer, "PreviousPortNo", sub.PreviousPortNo);
                writer.WriteEndElement();
            }
            foreach (var profile in Profiles)
                profile.SerializeToXml(writer);
            foreach (var fmmu in Fmmus)
                fmmu.SerializeToXml(writer);
            foreach (var sm in SyncManagers)
                sm.SerializeToXml(writer);
            EcInfoSyncUnit.SerializeToXml(writer, SyncUnits);
            foreach (var pdo in OutputPdos)
                pdo.SerializeToXml(writer);
            foreach (var pdo in InputPdos)
                pdo.SerializeToXml(writer);
            if (Mailbox != null)
                Mailbox.SerializeToXml(writer);
            if (Dc != null)
                Dc.SerializeToXml(writer);
            if (Slots != null)
                Slots.SerializeToXml(writer);
            // The Modules wrapper is left out when there are no modules.
            if (Modules.Count > 0)
            {
                writer.WriteStartElement("Modules");
                foreach (var module in Modules)
                    module.SerializeToXml(writer);
                writer.WriteEndElement();
            }
            if (Eeprom != null)
                Eeprom.SerializeToXml(writer);
            // The stored element is written whole, with its own name and content.
            if (VendorSpecific != null && VendorSpecific.DocumentElement != null)
                VendorSpecific.DocumentElement.WriteTo(writer);
            writer.WriteEndElement();
        }

        void WriteEtherCatP(XmlWriter writer)
        {
            writer.WriteStartElement("EtherCATP");
            WriteSupply(writer, "Us", PowerSupplyUs, UsLoadEnable, UserVoltageUs, MinVoltageUs, CurrentUs, MaxCurrentUs, CurrentTypeUs, LoadUs);
            WriteSupply(writer, "Up", PowerSupplyUp, UpLoadEnable, UserVoltageUp, MinVoltageUp, CurrentUp, MaxCurrentUp, CurrentTypeUp, LoadUp);
            EcXmlUtility.WriteElement(writer, "WireGauge", WireGauge);
            EcXmlUtility.WriteElement(writer, "WireLength", WireLength);
            writer.WriteEndElement();
        }

        static void WriteSupply(XmlWriter writer, string name, bool powerSupply, bool loadEnable, double voltage, double minVoltage,
            double current, double maxCurrent, CurrentTypes type, double load)
        {
            writer.WriteStartElement(name);
            // Both flags are always written, even when false.
            EcXmlUtility.WriteAttr(writer, "PowerSupply", powerSupply);
            EcXmlUtility.WriteAttr(writer, "LoadEnable", loadEnable);
            EcXmlUtility.WriteElement(writer, "Voltage", voltage);
            EcXmlUtility.WriteElement(writer, "MinVoltage", minVoltage);
            EcXmlUtility.WriteElement(writer, "Current", current);
            EcXmlUtility.WriteElement(writer, "MaxCurrent", maxCurrent);
            // This mirrors ParseCurrentType, so the current type survives a round trip.
            EcXmlUtility.WriteElement(writer, "CurrentType", type == CurrentTypes.ELdo ? "LDO" : type == CurrentTypes.EResistor ? "Resistor" : "SwRegulator");
            EcXmlUtility.WriteElement(writer, "Load", load);
            writer.WriteEndElement();
        }
    }
}
