/*
 * Wraps one configured bus slave of an EcDevice. Each slave keeps its own private EcEniFile, whose
 * ENI slave supplies identity, ports and feature support. Init builds the per-feature
 * configuration objects (settings, DC, MDP, CoE, EoE, SoE, AoE, PDOs, variables and optionally
 * XML), and OnUpdateDependency reads current values back into them. Serialize and Deserialize
 * carry a slave through a ConfigSlave record, and every copy path reuses that round trip to clone
 * slaves before relinking the clones in the device tree or process image. Topology edits usually
 * bracket their work with SetCaching and end with UpdateDependencies. Online actions reach the
 * device's master unit through the slave's station address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using EcMasterDotNet;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore {
    /// <summary>
    /// Inherits UniqueId from EcTreeDevice. Groups and copy links store that id as a number, while
    /// device tree entries point at the slave objects themselves, which is why the copy code keeps
    /// an old-to-new object mapping as well as assigning fresh ids.
    /// </summary>
    public class EcSlave : EcTreeDevice {

        #region Public

        #region Properties

        /// <summary>
        /// Assigned only by the CreateEniSlave overloads and by UpdateEniSlave(EcEniSlave). Most
        /// identity properties below read straight through it without a null check, so they throw a
        /// NullReferenceException while it is null; IsSupportedByEniSlave is the null-safe
        /// exception.
        /// </summary>
        public EcEniSlave EniSlave {
            get;
            private set;
        }

        /// <summary>
        /// Assigned in the constructor before the private ENI file is built, because that step
        /// needs Device.Configuration.AppInstance, and later CreateEniSlave needs
        /// Device.AppInstance and Device.RootSlave. It also supplies unique ids, station addresses,
        /// the process image and the notifier.
        /// </summary>
        public EcDevice Device {
            get;
            set;
        }

        public EcCustomPropertyList CustomProperties {
            get;
            protected set;
        }

        /// <summary>
        /// Looks the slave up in the device's process image rather than using EniSlave, so the
        /// value reflects the slave's placement in the built image. A slave that has no
        /// process-image entry yet reads false. The three properties that follow use the same
        /// lookup and fallback.
        /// </summary>
        public bool LinkedCopyLinkSlave {
            get {
                var eniSlave = Device.ProcessImage.GetSlave(this);
                if (eniSlave == null) {
                    return false;
                }
                return eniSlave.LinkedCopyLinkSlave;
            }
        }

        public bool IsSubDevice {
            get {
                var eniSlave = Device.ProcessImage.GetSlave(this);
                if (eniSlave == null) {
                    return false;
                }
                return eniSlave.IsSubDevice;
            }
        }

        public bool IsMainSubDevice {
            get {
                var eniSlave = Device.ProcessImage.GetSlave(this);
                if (eniSlave == null) {
                    return false;
                }
                return eniSlave.IsMainSubDevice;
            }
        }

        /// <summary>
        /// Returns 0 when the process image has no entry for this slave, so a caller cannot tell a
        /// missing entry from a stored value of 0.
        /// </summary>
        public uint MainSubDevice {
            get {
                var eniSlave = Device.ProcessImage.GetSlave(this);
                if (eniSlave == null) {
                    return 0;
                }
                return eniSlave.MainSubDevice;
            }
        }

        /// <summary>
        /// When true, Init stops right after creating the configuration objects and skips
        /// OnUpdateDependency, so those objects are not filled from the ENI slave.
        /// </summary>
        public bool IsRootSlave {
            get;
            set;
        }

        /// <summary>
        /// Holds online feature flags added by UpdateFromMasterOd and SetSupported. Neither method
        /// checks for duplicates, and IsSupported only tests whether a flag is present, so repeated
        /// entries change nothing for readers.
        /// </summary>
        List<EFeature> Features { get; set; }

        /// <summary>
        /// All nine configuration properties from here to VariablesData are reassigned together by
        /// Init, which runs on every UpdateEniSlave. A reference taken before such an update
        /// therefore points to an earlier object than the property returns afterwards.
        /// </summary>
        public EcSlaveCfgDc DcData {
            get;
            private set;
        }

        public EcSlaveCfgMdp MdpData {
            get;
            private set;
        }

        public EcSlaveCfgCoe CoeData {
            get;
            private set;
        }

        public EcSlaveCfgEoe EoeData {
            get;
            private set;
        }

        public EcSlaveCfgSoe SoeData {
            get;
            private set;
        }

        public EcSlaveCfgAoe AoeData {
            get;
            private set;
        }

        public EcSlaveCfgSettings SettingsData {
            get;
            private set;
        }

        public EcSlaveCfgPdo PdosData {
            get;
            private set;
        }

        public EcSlaveCfgVariables VariablesData {
            get;
            private set;
        }

        /// <summary>
        /// Assigned only when EcEniEngineDefaults.EnableXmlSlaveSupport is set. Serialize,
        /// Deserialize and OnUpdateDependency all test that flag before they touch it.
        /// </summary>
        public EcSlaveCfgXml XmlSlaveData {
            get;
            private set;
        }

        /// <summary>
        /// Invisible slaves show only their name. All others show the name, the address padded to
        /// four digits and the type, so name "Drive", address 7 and type "T1" give "Drive (0007)
        /// [T1]".
        /// </summary>
        public string DisplayName {
            get {
                if (SettingsData.Settings.Invisible) {
                    return String.Format("{0}", Name);
                }
                return String.Format("{0} ({1:D4}) [{2}]", Name, Address, Type);
            }
        }

        /// <summary>
        /// The setter acts only when the value differs. SetName then marks the tree for an update,
        /// sends a name-changed notification and runs the full dependency refresh.
        /// </summary>
        public string Name {
            get {
                return EniSlave.Name;
            }
            set {
                if (EniSlave.Name != value) {
                    SetName(value);
                }
            }
        }

        public string Description {
            get {
                return EniSlave.Description;
            }
        }

        public string Type {
            get {
                return EniSlave.Type;
            }
        }

        /// <summary>
        /// The setter goes through SetAddress, which can leave the old address in place without any
        /// error when another slave of the device already uses the new one. Callers that need the
        /// change to take effect should read Address back afterwards.
        /// </summary>
        public uint Address {
            get {
                return EniSlave.Address;
            }
            set {
                if (EniSlave.Address != value) {
                    SetAddress(value);
                }
            }
        }

        /// <summary>
        /// On a change the ENI slave reparses the port description and dependencies are refreshed
        /// first. Ports is then rebuilt from the ENI ports, and the casts carry each name and type
        /// across by numeric value, so the two pairs of enums must keep the same numbering.
        /// </summary>
        public string PortPhysics {
            get {
                return EniSlave.PortPhysics;
            }
            set {
                if (EniSlave.PortPhysics != value) {
                    EniSlave.ParsePortPhysics(value);
                    UpdateSlaveDependencies(false);

                    // Repeats the port copy from Init but leaves the configuration objects alone,
                    // because only the port physics changed here.
                    Ports.Clear();
                    foreach (var p in EniSlave.Ports) {
                        var port = new SlavePort();
                        port.Index = p.Index;
                        port.IsOutput = p.IsOutput;
                        port.Name = (EcSlave.SlavePort.PortName)p.Name;
                        port.Type = (EcSlave.SlavePort.PortType)p.Type;
                        Ports.Add(port);
                    }
                }
            }
        }

        public uint VendorId {
            get {
                return EniSlave.VendorId;
            }
        }

        public string VendorName {
            get {
                return EniSlave.VendorName;
            }
        }

        public string EsiFileName {
            get {
                return EniSlave.EsiFileName;
            }
        }

        public uint ProductCode {
            get {
                return EniSlave.ProductCode;
            }
        }

        public uint RevisionNo {
            get {
                return EniSlave.RevisionNo;
            }
        }

        public ushort IdentificationValueRegister {
            get {
                return EniSlave.IdentificationValueRegister;
            }
        }

        public bool IsImportedSafetySlave {
            get {
                return EniSlave.IsImportedSafetySlave;
            }
        }

        /// <summary>
        /// Local mirror of the ENI slave's ports. It is rebuilt only by Init and the PortPhysics
        /// setter, and GetPortPhysics, HasEbusOutputPorts and CanAppendSlaves3 all read from it.
        /// </summary>
        private List<SlavePort> _ports;
        public List<SlavePort> Ports {
            get {
                return _ports;
            }
            private set {
                _ports = value;
            }
        }

        /// <summary>
        /// Tests the type of every port, inputs as well as outputs, despite the property's name.
        /// </summary>
        public bool HasEbusOutputPorts {
            get {
                return Ports.Any(p => p.Type == SlavePort.PortType.EEbus);
            }
        }

        /// <summary>
        /// A linear reference search of the device's DisabledSlaves2 list. A copied slave that
        /// shares this slave's address is therefore not treated as disabled.
        /// </summary>
        public bool IsDisabled {
            get {
                return Device.DisabledSlaves2.Any(s => s == this);
            }
        }

        public bool IsLineCrossed {
            get;
            set;
        }

        /// <summary>
        /// Like IsDisabled, this is a reference search, here in the device's UnconnectedSlaves
        /// list.
        /// </summary>
        public bool IsDisconnected {
            get {
                return Device.UnconnectedSlaves.Any(s => s == this);
            }
        }

        /// <summary>
        /// Each slave gets its own ENI file, created in the constructor. UpdateEniSlave adds the
        /// ENI slave to this file's Device. Its EsiSlaveCache is what Serialize stores as bytes and
        /// what Deserialize and CopyEniSlave load back.
        /// </summary>
        internal EcEniFile EniFile {
            get;
            set;
        }

        #endregion Properties

        #region StaticMethods

        /// <summary>
        /// A null device takes the guarded early return and yields null instead of reaching the
        /// constructor.
        /// </summary>
        public static EcSlave CreateSlave(EcDevice device, uint vendorId, uint productCode, uint revisionNo) {

            if (Logger.InternalError.AssertArgument(device != null, "CreateSlave: device is null!")) {
                return null;
            }

            return new EcSlave(device, vendorId, productCode, revisionNo);
        }

        /// <summary>
        /// A null eniSlave produces a slave with all-zero ids. Because vendor id 0 makes
        /// CreateEniSlave pick the device's RootSlave, the copy paths use this as a placeholder and
        /// then rebuild it with Deserialize.
        /// </summary>
        public static EcSlave CreateSlave(EcDevice device, EcEniSlave eniSlave) {

            if (Logger.InternalError.AssertArgument(device != null, "CreateSlave: device is null!")) {
                return null;
            }

            if (eniSlave == null) {
                return new EcSlave(device, 0, 0, 0);
            } else {
                return new EcSlave(device, eniSlave.VendorId, eniSlave.ProductCode, eniSlave.RevisionNo);
            }
        }

        #endregion StaticMethods

        #region Methods

        /// <summary>
        /// Order matters here. Device and the private EniFile must exist before CreateEniSlave
        /// runs, because that method reads Device.AppInstance, EniFile and EniFile.Device. The new
        /// file takes its language tag from the application's main ENI file.
        /// </summary>
        public EcSlave(EcDevice device, uint vendorId, uint productCode, uint revisionNo) {

            if (Logger.InternalError.AssertArgument(device != null, "EcSlave: device is null.")) {
                return;
            }

            CustomProperties = new EcCustomPropertyList();
            Device = device;
            // Serialize writes this id and Deserialize restores it, so every copy path assigns
            // NextUniqueId again after Deserialize to keep a clone from carrying its source's id.
            UniqueId = device.NextUniqueId; // this unique id is handed over when the slave becomes part of a device
            Features = new List<EFeature>();
            Ports = new List<SlavePort>();

            EcAppInstance appInstance = device.Configuration.AppInstance;
            EniFile = new EcEniFile(appInstance, null) { LanguageTag = appInstance.EniFile.LanguageTag, HideErrors = true };

            CreateEniSlave(vendorId, productCode, revisionNo);
        }

        /// <summary>
        /// Uses the same format as ConfigSlave.ToString, so type "T1" at address 1001 gives "T1
        /// [1001]".
        /// </summary>
        public override string ToString() {
            return Type + " [" + Address + "]";
        }

        /// <summary>
        /// The tree name is "S" followed by the decimal address, so address 1001 gives "S1001".
        /// </summary>
        public override string ToTreeName() {
            return "S" + Address.ToString();
        }

        /// <summary>
        /// Builds a ConfigSlave snapshot. The AoE, SoE and CoE sections are filled only when the
        /// ENI slave reports the matching feature, and the EoE section follows the EFoe check;
        /// otherwise they stay null and Deserialize skips them. EsiCache holds the private ESI
        /// cache as bytes so Deserialize can rebuild the ENI slave from it.
        /// </summary>
        public override object Serialize() {
            var customProperties = new List<EcConfiguration.KeyValue<string, string>>();
            CustomProperties.SerializeToXml(customProperties);
            var data = new ConfigSlave() {
                UniqueId = UniqueId,
                Name = Name,
                Type = Type,
                Address = Address,
                VendorId = VendorId,
                ProductCode = ProductCode,
                RevisionNo = RevisionNo,
                Settings = SettingsData.Settings,
                // DcSettings should remain null
                DcSettings2 = DcData.Settings2,
                MdpSettings = MdpData.Settings,
                SlotModulePairs = MdpData.SlotModulePairs,
                Variables = VariablesData.ConfigVariables,
                AliasVariables = VariablesData.ConfigAliasList,
                EoeSettings = IsSupportedByEniSlave(EcEniSlave.EFeature.EFoe) ? EoeData.Settings : null, // dangerous -> can corrupt eni/esi!
                AoeSettings = IsSupportedByEniSlave(EcEniSlave.EFeature.EAoe) ? AoeData.Settings : null, // dangerous -> can corrupt eni/esi!
                AoeInitCmds = IsSupportedByEniSlave(EcEniSlave.EFeature.EAoe) ? AoeData.InitCmds : null, // dangerous -> can corrupt eni/esi!
                SoeInitCmds = IsSupportedByEniSlave(EcEniSlave.EFeature.ESoe) ? SoeData.InitCmds : null,
                CoeInitCmds = IsSupportedByEniSlave(EcEniSlave.EFeature.ECoe) ? CoeData.InitCmds : null,
                Pdos = PdosData.Pdos,
                SyncUnits = PdosData.SyncUnits,
                // XmlValues is null if XmlDevice is not installed
                XmlValues = EcEniEngineDefaults.EnableXmlSlaveSupport ? EcSlaveCfgXml.ConvertValues(XmlSlaveData.Values) : null,
                PortPhysics = PortPhysics,
                CustomProperties = customProperties,
                EsiCache = EniFile.EsiSlaveCache.GetAsBytes(true)
            };
            return data;
        }

        /// <summary>
        /// Anything that is not a ConfigSlave is ignored. Restore order is: id and custom
        /// properties, the ENI slave, the device cycle time, then name, address, port physics and
        /// settings, then feature data, and finally one full dependency refresh. Feature sections
        /// are written only when the rebuilt ENI slave supports them, so data for unsupported
        /// features is dropped.
        /// </summary>
        public override void Deserialize(object data) {
            var s = data as ConfigSlave;
            if (s == null) {
                return;
            }
            
            // The stored id replaces the one taken in the constructor. The copy callers overwrite
            // it again afterwards with a fresh id.
            UniqueId = s.UniqueId;

            CustomProperties.DeserializeXml(s.CustomProperties);
            
            // If the bytes load no cache entries, a dummy ENI slave is built from the raw ids and
            // the stored port description. A dummy whose vendor id is 0 is not added to its device
            // before CreateEniSlave links it.
            EniFile.EsiSlaveCache.SetAsBytes(s.EsiCache);
            if (EniFile.EsiSlaveCache.Count == 0) { // can only happen without esi cache
                var eniSlave = EniFile.CreateDummySlave(s.VendorId, s.ProductCode, s.RevisionNo);
                eniSlave.ParsePortPhysics(s.PortPhysics);
                if (eniSlave.VendorId != 0) {
                    eniSlave.Device.AddSlave(eniSlave);
                }
                CreateEniSlave(eniSlave);
            } else {
                // With cached ESI data the regular path runs, and CreateEniSlave looks the slave
                // up again by its three ids.
                CreateEniSlave(s.VendorId, s.ProductCode, s.RevisionNo);
            }

            // now restore settings - do this before restoring dc to influence ICV
            if (EniFile.Device.SettingsData.CycleTimeUs != Device.SettingsData.Settings.CycleTimeUs) {
                // The private ENI device takes the owning device's cycle time and reruns its
                // settings and dependency passes only when the two values differ.
                EniFile.Device.SettingsData.CycleTimeUs = Device.SettingsData.Settings.CycleTimeUs;
                EniFile.Device.SettingsUpdate(EniFile.Device.SettingsData);
                EniFile.Device.VerifyUpdateDependencies();
            }
            // Name, address and port physics go through the property setters, so each one notifies
            // and refreshes dependencies on a change. The address silently stays unchanged if the
            // slave is already a device child and another slave holds that address.
            Name = s.Name;
            Address = s.Address;
            PortPhysics = s.PortPhysics;
            SettingsData.Write(s.Settings);

            // Older data carries DcSettings. It is converted into DcSettings2, through
            // ConvertOpMode2 for the mode, and then cleared, so only DcSettings2 reaches
            // DcData.Write2 and a later Serialize emits only DcSettings2.
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.EDc)) {
                if (s.DcSettings != null) {
                    // deprecated section!
                    s.DcSettings2 = new EcSlaveCfgDc.DcSettings2();
                    s.DcSettings2.OpMode = DcData.ConvertOpMode2(s.DcSettings.OpMode);
                    s.DcSettings2.DcActive = s.DcSettings.DcActive;
                    s.DcSettings = null;
                    // end deprecated section
                }
                DcData.Write2(s.DcSettings2);
            }
            // MDP settings are assigned and UpdateSettings runs before the slot and module pairs
            // are written.
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp)) {
                MdpData.Settings = s.MdpSettings;
                MdpData.UpdateSettings(); // MDP settings -> now ICV are available -> pass them as fixed values for all SU
                MdpData.WriteSlotModulePairs(s.SlotModulePairs);
            }
            if (EcEniEngineDefaults.EnableXmlSlaveSupport && XmlSlaveData.IsSupported) {
                XmlSlaveData.WriteXmlValues(EcSlaveCfgXml.ConvertValues(s.XmlValues));
            }
            // PDOs, sync units, variables and the alias list are written for every slave, whatever
            // features it supports.
            PdosData.WritePdos(s.Pdos);
            PdosData.WriteSyncUnits(s.SyncUnits);
            VariablesData.WriteVariables(s.Variables);
            VariablesData.WriteAliasList(s.AliasVariables);
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.EFoe) && s.EoeSettings != null) {
                EoeData.Write(s.EoeSettings);
            }
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.EAoe)) {
                if (s.AoeSettings != null) {
                    AoeData.Write(s.AoeSettings);
                }
                if (s.AoeInitCmds != null) {
                    AoeData.WriteInitCmds(s.AoeInitCmds);
                }
            }
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.ESoe) && s.SoeInitCmds != null) {
                SoeData.WriteInitCmds(s.SoeInitCmds);
            }
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.ECoe) && s.CoeInitCmds != null) {
                CoeData.WriteInitCmds(s.CoeInitCmds);
            }

            // One final full refresh marks the process-image entry dirty and re-reads every
            // configuration object from the ENI slave.
            UpdateSlaveDependencies(false);
        }

        /// <summary>
        /// Without valid ESI info the name is the three ids in decimal joined by colons, so vendor
        /// 2, product 4 and revision 1 give "2:4:1". Otherwise the address is padded to three
        /// digits, so address 5 gives "EC_Slave_005", or "EC_Slave_005 [T1]" when the type is
        /// requested.
        /// </summary>
        internal static string CreateDefaultSlaveName(EcEniSlave eniSlave, bool exportSlaveNamesWithType) {

            if (!eniSlave.IsEsiInfoValid) {
                return String.Format("{0}:{1}:{2}", eniSlave.VendorId, eniSlave.ProductCode, eniSlave.RevisionNo);
            }
            if (exportSlaveNamesWithType) {
                return String.Format("EC_Slave_{0:D3} [{1}]", eniSlave.Address, eniSlave.Type);
            } else {
                return String.Format("EC_Slave_{0:D3}", eniSlave.Address);
            }
        }

        /// <summary>
        /// Invisible slaves get an address from the invisible range and a name built from the type.
        /// Visible slaves get the next station address and the default name. Both setters skip
        /// their own dependency refresh so that the single call at the end runs it once.
        /// </summary>
        public void CreateDefaultSlaveName() {
            if (EniSlave.SettingsData.Settings.Invisible) {
                SetAddress(Device.NextStationAddressInvisible, true);
                SetName(String.Format("EC_Slave [{0}]", EniSlave.Type), true);
            } else {
                SetAddress(Device.NextStationAddress, true);
                bool attributeValue = Device.Emi.FeaturesGrp["ExportSlaveNameWithType"].GetAsBoolean(EcEmiProperty.EObject.EValue);
                SetName(CreateDefaultSlaveName(EniSlave, attributeValue), true);
            }
            UpdateSlaveDependencies(false);
        }

        /// <summary>
        /// Does nothing when the value is unchanged. Sync unit pairs are rewritten before the ENI
        /// address changes, because UpdateSlaveAddressInMsus finds them by the current Address;
        /// moving that call below the assignment would match no pairs.
        /// </summary>
        private void SetAddress(uint value, bool skipUpdateDependencies = false) {
            if (EniSlave.Address == value) {
                return;
            }

            // The duplicate test applies only once this slave is a device child, so a slave being
            // built or deserialized can take any address.
            if (Device.Children.Any(s => s == this) && Device.Slaves.Any(s => s.Address == value)) {
                // slave is already added, prevent identical addresses
                return;
            }

            UpdateSlaveAddressInMsus(value);

            EniSlave.Address = value;
            Device.Notifier.Add(NotificationCode.EOnUpdateTree);
            Device.Notifier.Add(NotificationCode.EOnSlaveAddressChanged);
            UpdateSlaveDependencies(skipUpdateDependencies);
        }

        /// <summary>
        /// Any name is accepted, with no check for duplicates. The name-changed notification
        /// carries this slave as its argument, unlike the address notification.
        /// </summary>
        private void SetName(string value, bool skipUpdateDependencies = false) {
            if (EniSlave.Name == value) {
                return;
            }
            EniSlave.Name = value;
            Device.Notifier.Add(NotificationCode.EOnUpdateTree);
            Device.Notifier.Add(NotificationCode.EOnSlaveNameChanged, this);

            UpdateSlaveDependencies(skipUpdateDependencies);
        }

        /// <summary>
        /// An empty feature value is treated as false instead of being parsed.
        /// </summary>
        public bool HasDefaultSlaveName() {
            // to avoid empty string instead a valid value
            bool exportSlaveNameWithType = false;
            if (!String.IsNullOrEmpty(Device.Emi.FeaturesGrp["ExportSlaveNameWithType"].Value)) {
                exportSlaveNameWithType = Device.Emi.FeaturesGrp["ExportSlaveNameWithType"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            }
            return HasDefaultSlaveName(EniSlave, exportSlaveNameWithType);
        }

        /// <summary>
        /// Compares the name with what CreateDefaultSlaveName would produce now. A slave named
        /// "EC_Slave_005" therefore stops counting as default once its address becomes 6.
        /// </summary>
        public static bool HasDefaultSlaveName(EcEniSlave eniSlave, bool exportSlaveNamesWithType) {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlave.HasDefaultSlaveName(): eniSlave is null!")) {
                return false;
            }
            return eniSlave.Name.Equals(CreateDefaultSlaveName(eniSlave, exportSlaveNamesWithType));
        }

        /// <summary>
        /// Rebuilds Ports from the ENI slave, then recreates every configuration object for this
        /// slave and, unless this is the root slave, reads current values into them. Since
        /// UpdateEniSlave calls it, replacing the ENI slave always resets these objects.
        /// </summary>
        public void Init() {
            Ports.Clear();
            foreach (var p in EniSlave.Ports) {
                var port = new SlavePort();
                port.Index = p.Index;
                port.IsOutput = p.IsOutput;
                port.Name = (EcSlave.SlavePort.PortName)p.Name;
                port.Type = (EcSlave.SlavePort.PortType)p.Type;
                Ports.Add(port);
            }

            SettingsData = EcSlaveCfgSettings.Create(this);
            DcData = EcSlaveCfgDc.Create(this);
            MdpData = EcSlaveCfgMdp.Create(this);
            CoeData = EcSlaveCfgCoe.Create(this);
            EoeData = EcSlaveCfgEoe.Create(this);
            SoeData = EcSlaveCfgSoe.Create(this);
            AoeData = EcSlaveCfgAoe.Create(this);
            PdosData = EcSlaveCfgPdo.Create(this);
            VariablesData = EcSlaveCfgVariables.Create(this);
            if (EcEniEngineDefaults.EnableXmlSlaveSupport) {
                XmlSlaveData = EcSlaveCfgXml.Create(this);
            }

            // Root slaves end here with configuration objects that have not been read.
            if (IsRootSlave) {
                return;
            }

            OnUpdateDependency();
        }

        /// <summary>
        /// A vendor id above 0 first asks the application's ESI finder for a file name and builds
        /// the slave from that file. It falls back to the ENI file's own lookup when there is no
        /// finder, no file or no result, then adds the result to its device. Vendor id 0 takes the
        /// device's RootSlave instead, and that slave is not added anywhere.
        /// </summary>
        public void CreateEniSlave(uint vendorId, uint productCode, uint revisionNo) {
            EcEniSlave eniSlave = null;

            if (vendorId > 0) {
                if (Device.AppInstance.EsiFinder != null) {
                    var esiFileName = Device.AppInstance.EsiFinder.GetEsiFileName(Device, vendorId, productCode, revisionNo);
                    if (esiFileName != null) {
                        eniSlave = EniFile.CreateEsiSlaveFromEsiFile(esiFileName, vendorId, productCode, revisionNo);
                    }
                }

                if (eniSlave == null) {
                    eniSlave = EniFile.CreateEsiSlave(vendorId, productCode, revisionNo);
                }

                eniSlave.Device.AddSlave(eniSlave);
            } else {
                eniSlave = Device.RootSlave;
            }

            CreateEniSlave(eniSlave);
        }

        /// <summary>
        /// A null eniSlave skips Init, so the configuration objects stay as they were. The private
        /// device then runs one dependency pass with automatic updates set to EOff, switches back
        /// to Maximum and verifies again after the name check.
        /// </summary>
        public void CreateEniSlave(EcEniSlave eniSlave) {
            EniSlave = eniSlave;
            if (EniSlave != null) {
                UpdateEniSlave();
            }
            EniFile.Device.UpdateDependencyMode = EcEniDevice.EUpdateDependencyMode.EOff;
            EniFile.Device.UpdateDependencies();
            EniFile.Device.VerifyUpdateDependencies();
            EniFile.Device.UpdateDependencyMode = EcEniDevice.EUpdateDependencyMode.Maximum;

            // make sure sdo exp names are unique
            EniFile.Device.VerifyUniqueVariableNames(EniFile.Device.Slaves);
            EniFile.Device.VerifyUpdateDependencies();
        }

        /// <summary>
        /// Clears the slaves below the private device's first slave and verifies, adds the new
        /// slave, runs dependencies and only then assigns EniSlave and calls Init. Init must come
        /// last because it reads ports and features from the new slave.
        /// </summary>
        public void UpdateEniSlave(EcEniSlave slave) {
            if (EniFile.Device.Slaves.Count > 0) {
                EniFile.Device.Slaves[0].RemoveSlaves();
                EniFile.Device.VerifyUpdateDependencies();
            }

            EniFile.Device.AddSlave(slave);
            EniFile.Device.UpdateDependencies();
            EniFile.Device.VerifyUpdateDependencies();

            EniSlave = slave;
            UpdateEniSlave();
        }

        /// <summary>
        /// Moves the source slave into this private ENI device only long enough to copy it there,
        /// then moves it back, so its own device is unchanged afterwards. The ESI cache is set from
        /// a one-element list holding the copy before UpdateEniSlave links the copy.
        /// </summary>
        public void UpdateEniSlaveAndChangeDevice(EcEniSlave eniSlave) {
            EniFile.CopyModulesCache(eniSlave.Device.AppInstance);
            var oldDevice = eniSlave.Device;
            EcEniDevice.ChangeSlaveDevice(eniSlave, EniFile.Device);
            var newEniSlave = eniSlave.Copy();
            EcEniDevice.ChangeSlaveDevice(eniSlave, oldDevice);
            EniFile.EsiSlaveCache.Set(new List<EcEniSlave>() { newEniSlave }); // reload data from esi file
            UpdateEniSlave(newEniSlave); // link to new device
        }

        /// <summary>
        /// Equivalent to Init. Callers use it after EniSlave has been replaced to rebuild ports and
        /// configuration objects.
        /// </summary>
        public void UpdateEniSlave() {
            Init();
        }

        /// <summary>
        /// Loads the other slave's application ESI cache into this slave's private cache and builds
        /// a new ENI slave from the other slave's ids. EniSlave itself is not replaced; the caller
        /// decides what to do with the result.
        /// </summary>
        public EcEniSlave CopyEniSlave(EcSlave slave) {
            var eniSlaveBuffer = slave.EniSlave.Device.AppInstance.EsiSlaveCache.GetAsBytes(true);
            EniFile.EsiSlaveCache.SetAsBytes(eniSlaveBuffer);
            return EniFile.CreateEsiSlave(slave.VendorId, slave.ProductCode, slave.RevisionNo);
        }

        /// <summary>
        /// Reads current values from the ENI slave into each configuration object. Settings, PDOs
        /// and variables are always read. DC, MDP, CoE, SoE and AoE are read only when supported,
        /// EoE follows the EFoe check, and XML follows the global flag. Settings are read first,
        /// ahead of every feature object.
        /// </summary>
        public void OnUpdateDependency() {
            SettingsData.Read();
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.EDc)) {
                DcData.Read();
            }
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp)) {
                MdpData.Read();
            }
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.ECoe)) {
                CoeData.Read();
            }
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.EFoe)) {
                EoeData.Read();
            }
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.ESoe)) {
                SoeData.Read();
            }
            if (IsSupportedByEniSlave(EcEniSlave.EFeature.EAoe)) {
                AoeData.Read();
            }
            PdosData.Read();
            VariablesData.Read();
            if (EcEniEngineDefaults.EnableXmlSlaveSupport) {
                XmlSlaveData.Read();
            }
        }

        /// <summary>
        /// Disabled slaves cannot reload. When the private cache is empty a slave is first created
        /// on the ENI slave's device, and a null result refuses the reload before the cache itself
        /// is asked.
        /// </summary>
        public bool CanReloadEsiData() {
            if (IsDisabled) {
                return false;
            }
            if (EniFile.EsiSlaveCache.Count == 0) {
                // make sure there is at least one slave in the esi slave cache
                if (EcEniSlave.CreateSlave(EniSlave.Device, VendorId, ProductCode, RevisionNo, true) == null) {
                    return false;
                }
            }
            return EniFile.EsiSlaveCache.CanReloadEsiData();
        }

        /// <summary>
        /// Takes one of two paths. Without valid ESI info the slave is replaced in the device by a
        /// newly created one with the same ids and unique id, and the new slave gets a default
        /// name. With valid info the private cache reloads and the device replaces the slave with
        /// itself so that its links are rebuilt.
        /// </summary>
        public void ReloadEsiData(bool resetModulesCache, bool skipUpdateDependencies = false) {

            if (!EniSlave.IsEsiInfoValid) {
                var searchedSlave = CreateSlave(Device, VendorId, ProductCode, RevisionNo);

                // check for changed slaves

                var newSlave = Device.ReplaceSlave(this, searchedSlave, UniqueId, skipUpdateDependencies);
                if (newSlave == null) {
                    return;
                }
                // now create name
                bool exportSlaveNamesWithType = Device.Emi.FeaturesGrp["ExportSlaveNameWithType"].GetAsBoolean(EcEmiProperty.EObject.EValue);
                newSlave.SetName(CreateDefaultSlaveName(newSlave.EniSlave, exportSlaveNamesWithType), skipUpdateDependencies);
                return;
            }

            // For MDP slaves, resetModulesCache is forced to false when a fresh lookup by the same
            // ids finds an ESI file name different from the current one. The comparison uses only
            // the file name part of each path.
            if (EniSlave.IsEsiInfoValid && IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp)) {
                string esiFileName = System.IO.Path.GetFileName(EniSlave.EsiFileName);
                string newEsiFileName = System.IO.Path.GetFileName(CreateSlave(Device, VendorId, ProductCode, RevisionNo).EniSlave.EsiFileName);
                if (esiFileName != null && newEsiFileName != null && !esiFileName.Equals(newEsiFileName)) {
                    resetModulesCache = false;
                }
            }

            EniFile.EsiSlaveCache.ReloadEsiData(resetModulesCache);

            Device.ReplaceSlave(this, this, UniqueId, skipUpdateDependencies);
        }

        /// <summary>
        /// Tests presence only, so a flag added several times reads the same as one added once.
        /// </summary>
        public bool IsSupported(EFeature feature) {
            return Features.Any(f => (f == feature));
        }

        /// <summary>
        /// Adds the flag with no duplicate check.
        /// </summary>
        public void SetSupported(EFeature feature) {
            Features.Add(feature);
        }

        /// <summary>
        /// Null-safe: with no ENI slave every feature counts as unsupported. Serialize, Deserialize
        /// and OnUpdateDependency all decide through this method which sections they handle.
        /// </summary>
        public bool IsSupportedByEniSlave(EcEniSlave.EFeature feature) {
            if (EniSlave == null) {
                return false;
            }
            return EniSlave.IsSupported(feature);
        }

        /// <summary>
        /// Does nothing when there is no master unit or when the master unit returns no object data
        /// for this address. Flags are appended, never cleared, so repeated calls add duplicates.
        /// The object data's FoE bit sets both EBootstrapOnline and EFoeOnline.
        /// </summary>
        public void UpdateFromMasterOd() {
            if (Device.MasterUnit == null)
                return;
            var ods = Device.MasterUnit.GetSlave0X3000Object(Address);
            if (ods == null)
                return;

            if (ods.MbxFoeSupport)
                Features.Add(EFeature.EBootstrapOnline);
            if (ods.MbxFoeSupport)
                Features.Add(EFeature.EFoeOnline);
            if (ods.MbxAoeSupport)
                Features.Add(EFeature.EAoeOnline);
            if (ods.MbxCoeSupport)
                Features.Add(EFeature.ECoeOnlineOd);
            if (ods.DcSupport)
                Features.Add(EFeature.EDcOnline);
        }

        public bool IsInputPortTypeEthernet() {
            return EniSlave.IsInputPortTypeEthernet();
        }

        public bool IsInputPortTypeEbus() {
            return EniSlave.IsInputPortTypeEbus();
        }

        public bool IsInputPortTypeFastHotConnect() {
            return EniSlave.IsInputPortTypeFastHotConnect();
        }

        /// <summary>
        /// A port name that is not present reports EUnused. A found port's type is cast to the ENI
        /// enum by numeric value.
        /// </summary>
        public EcEniSlave.SlavePort.PortType GetPortPhysics(SlavePort.PortName name) {
            var port = Ports.FirstOrDefault(p => p.Name == name);
            if (port == null) {
                return EcEniSlave.SlavePort.PortType.EUnused;
            }
            return (EcEniSlave.SlavePort.PortType)port.Type;
        }

        /// <summary>
        /// Like the other obsolete wrappers, this passes tryOnly through; true only asks the
        /// process-image slave whether it accepts appended slaves and adds nothing.
        /// </summary>
        [Obsolete("CanAppendSlave is deprecated, please use CanAppendSlave3 instead.")]
        public bool CanAppendSlave(EcSlave slave) {
            return AppendSlaveInt(slave, SlavePort.PortName.EPortUndef, true);
        }

        [Obsolete("AppendSlave2 is deprecated, please use AppendSlave3 instead.")]
        public void AppendSlave2(EcSlave slave) {
            Logger.InternalError.Assert(AppendSlaveInt(slave, SlavePort.PortName.EPortUndef, false), String.Format("EcSlave.AppendSlave2({0} -> {1})", Address, slave.Address));
        }

        [Obsolete("AppendSlave is deprecated, please use AppendSlave3 instead.")]
        public bool AppendSlave(EcSlave slave, bool tryOnly = false) {
            return AppendSlaveInt(slave, SlavePort.PortName.EPortUndef, tryOnly);
        }

        [Obsolete("InsertSlaveBefore is deprecated, please use InsertSlaveBefore2 instead.")]
        public bool InsertSlaveBefore(EcSlave slave, bool tryOnly = false) {
            return InsertSlaveBeforeInt(slave, tryOnly);
        }

        /// <summary>
        /// A dry run asks the ENI slave directly whether the insert is possible. A real insert adds
        /// the slave to the device, creates its process-image entry, inserts that entry before this
        /// one and finally rebuilds the device tree from the process image, which gives the result.
        /// </summary>
        bool InsertSlaveBeforeInt(EcSlave slave, bool tryOnly) {
            EcEniSlave eniSlave = Device.ProcessImage.GetSlave(this);
            if (eniSlave == null) {
                return false;
            }

            if (tryOnly) {
                return eniSlave.InsertSlaveBefore(slave.EniSlave, true);
            }

            Device.AddSlave2(slave);

            var newEniSlave = Device.ProcessImage.CreateSlave(slave);
            if (newEniSlave == null) {
                return false;
            }

            if (!eniSlave.InsertSlaveBefore(newEniSlave, false)) {
                return false;
            }

            return Device.ProcessImage.RebuildDeviceTree();
        }

        [Obsolete("CanInsertSlaveBefore is deprecated, please use CanAppendSlaves3 instead.")]
        public bool CanInsertSlaveBefore(EcSlave slave) {
            return InsertSlaveBeforeInt(slave, true);
        }

        [Obsolete("InsertSlaveBefore2 is deprecated, please use AppendSlave3 instead.")]
        public void InsertSlaveBefore2(EcSlave newSlave) {
            Logger.InternalError.Assert(InsertSlaveBeforeInt(newSlave, false), String.Format("EcSlave.InsertSlaveBefore2({0} -> {1})", Address, newSlave.Address));
        }

        /// <summary>
        /// Finds the process-image slave with the given id and cuts it off together with its
        /// compatible children. With insert set, the piece goes in front of this slave. Otherwise
        /// it is added with no parent when this slave's unique id is 0, or attached under this
        /// slave's process-image entry on a free compatible port. The device tree is rebuilt at the
        /// end.
        /// </summary>
        [Obsolete("CutSlave is deprecated, please use CutSlaves3 instead.")]
        public bool CutSlave(uint slaveId, bool insert) {
            EcEniSlave slaveToMove = Device.ProcessImage.GetSlave(slaveId);
            if (slaveToMove == null) {
                return false;
            }
            EcEniSlave newSlave = slaveToMove.CutUntilCompatibleOwnChild();
            if (insert) {
                EcEniSlave thisSlave = Device.ProcessImage.GetSlave(this);
                if (thisSlave == null) {
                    return false;
                }
                thisSlave.InsertSlaveBefore(newSlave, false);
            } else {
                if (UniqueId == 0) {
                    newSlave.Device.AddSlave(newSlave);
                } else {
                    var parent = Device.ProcessImage.GetSlave(UniqueId);
                    if (parent == null) {
                        return false;
                    }
                    var childPort = EcEniDevice.GetFirstCompatibleAndFreePort(parent, newSlave);
                    if (childPort == null) {
                        return false;
                    }
                    var parentPortName = childPort.Name;
                    var parentPortA = parent.Ports.FirstOrDefault(p => p.Name == parentPortName);
                    // If the parent lacks the chosen port, or the piece has port physics and its
                    // input type differs from that port's type, the parent is searched for any
                    // output port whose type matches the piece's port A.
                    if (parentPortA == null || (!String.IsNullOrEmpty(newSlave.PortPhysics) && parentPortA.Type != newSlave.GetInputPortType())) {
                        var newSlavePortA = newSlave.Ports.FirstOrDefault(p => p.Name == SlavePort.ToEniPort(SlavePort.PortName.EPortA));
                        if (newSlavePortA == null) {
                            return false;
                        }
                        // the port A of the new slave is incompatible with the port of the old parent slave 
                        // now search for a compatible port at the parent
                        parentPortA = parent.Ports.FirstOrDefault(p => p.IsOutput && (p.Type == newSlavePortA.Type));
                        if (parentPortA == null) {
                            return false;
                        }
                    }
                    newSlave.Device.AddSlave(parent, parentPortA, newSlave);
                }
            }

            return Device.ProcessImage.RebuildDeviceTree();
        }

        /// <summary>
        /// Builds the piece by the chosen operation: a cut, a single copy, an Ebus copy, or
        /// SlaveOpCopy for any other value. It then takes up to slaveCount of its children, matched
        /// to device slaves, and pastes them with CopySlaves.
        /// </summary>
        [Obsolete("CopySlave is deprecated, please use CopySlaves3 instead.")]
        public static bool CopySlave(EcSlave parentSlave, EcSlave slave, int slaveCount, EOperation operation, bool insert, SlavePort.PortName parentPort = SlavePort.PortName.EPortUndef) {
            EcEniSlave piSlave = slave.Device.ProcessImage.GetSlave(slave);
            if (Logger.InternalError.AssertArgument(piSlave != null, "EcSlave.CopySlave(): piSlave is null!")) {
                return false;
            }

            EcEniSlave newEniSlave;
            if (operation == EOperation.ECut) {
                newEniSlave = piSlave.CutUntilCompatibleOwnChild();
            } else if (operation == EOperation.ECopySingle) {
                newEniSlave = piSlave.Copy();
            } else if (operation == EOperation.ECopyEbus) {
                newEniSlave = piSlave.SlaveOpCopyEbus();
            } else {
                newEniSlave = piSlave.SlaveOpCopy();
            }

            // The count is tested after each add, so a slaveCount of 0 or 1 still takes one child
            // and a slaveCount of 2 takes the first two.
            int count = 0;
            var slaves = new List<EcSlave>();
            foreach (EcSlave child in CollectChildren(slave.Device, newEniSlave)) {
                slaves.Add(child);

                count++;
                if (count >= slaveCount) {
                    break;
                }
            }

            return parentSlave.CopySlaves(slave.Device, slaves, insert, parentPort);
        }

        /// <summary>
        /// The tree path is chosen only when every child after the first has a tree entry that
        /// links it to its process-image parent; otherwise the process-image path copies the
        /// slaves.
        /// </summary>
        [Obsolete("CopySlaves is deprecated, please use CopySlaves3 instead.")]
        public bool CopySlaves(EcDevice device, List<EcSlave> children, bool insert, SlavePort.PortName parentPort = SlavePort.PortName.EPortUndef) {
            if (IsCopySlavesByTree(device, children)) {
                return CopySlavesByTree(device, children, insert, parentPort);
            }
            return CopySlavesByProcessImage(device, children, insert, parentPort);
        }

        /// <summary>
        /// Counts links from the second child on. A child with no process-image entry, no parent,
        /// or an unresolvable parent adds nothing and is skipped, and a missing tree entry stops
        /// the count. Three children need exactly two links; any shortfall returns false.
        /// </summary>
        bool IsCopySlavesByTree(EcDevice device, List<EcSlave> children) {
            var countLinks = 0;
            foreach (var child in children) {
                if (children.IndexOf(child) == 0) {
                    continue;
                }
                var entry = device.ProcessImage.GetSlave(child);
                if (entry == null || entry.Parent == null) {
                    continue;
                }
                var parentSlave = device.ProcessImage.GetSlave(entry.Parent);
                if (parentSlave == null) {
                    continue;
                }
                var treeEntry = device.Tree.Entries.FirstOrDefault(e => e.Src == child && e.Dst == parentSlave);
                if (treeEntry == null) {
                    break;
                }
                countLinks++;
            }
            if (countLinks != children.Count - 1) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The first pass clones each child into this device with a fresh id and an adjusted
        /// address and name, recording old-to-copy pairs in mapping. The second pass links the
        /// copies: children after the first copy their own tree entry through mapping, which
        /// requires their tree parent to be among the children, while the first child is attached
        /// below this slave. Every failure return switches caching off first.
        /// </summary>
        bool CopySlavesByTree(EcDevice device, List<EcSlave> children, bool insertBefore, SlavePort.PortName parentPort = SlavePort.PortName.EPortUndef) {
            // Execute copy by Tree
            Device.SetCaching(EcDevice.ECaching.ENoNotifications | EcDevice.ECaching.ENoProcessImageUpdate);

            var mapping = new Dictionary<EcTreeDevice, EcTreeDevice>();

            foreach (var child in children) {
                var serializedData = child.Serialize();
                // The null ENI slave gives a root-identity placeholder, which Deserialize then
                // rebuilds from the serialized ids and ESI cache.
                var copySlave = CreateSlave(Device, (EcEniSlave)null);
                copySlave.Deserialize(serializedData);
                Device.AddSlave2(copySlave);
                mapping[child] = copySlave;
                copySlave.UniqueId = Device.NextUniqueId;
                AdjustCopySlave(Device, child, copySlave);
            }

            // Every child, including the first, must have a tree entry with itself as Src, or the
            // copy fails.
            foreach (var child in children) {
                var entry = device.Tree.Entries.FirstOrDefault(e => e.Src == child);
                if (entry == null) {
                    Device.SetCaching(EcDevice.ECaching.EOff);
                    return false;
                }
                if (children.IndexOf(child) != 0) {
                    // first case - use tree entries to restore tree but only for entries which are not root or first entry
                    // copy parent link entries 
                    var entryCopy = new EcTree.Entry();
                    entryCopy.Dst = mapping[entry.Dst];
                    entryCopy.Src = mapping[entry.Src];
                    entryCopy.Type = entry.Type;
                    entryCopy.TypeData = entry.TypeData;
                    Device.Tree.Entries.Add(entryCopy);
                    continue;
                }
                // second case - execute special handling for first slave
                var parentSlave = Device.ProcessImage.GetSlave(this);
                if (parentSlave == null) {
                    Logger.InternalError.ShowAssertion(null);
                    Device.SetCaching(EcDevice.ECaching.EOff);
                    return false;
                }
                var piSlave = child.Device.ProcessImage.GetSlave(child);
                if (piSlave == null) {
                    Logger.InternalError.ShowAssertion(null);
                    Device.SetCaching(EcDevice.ECaching.EOff);
                    return false;
                }
                // For an insert, the attachment point moves up to this slave's process-image
                // parent, unless this slave has no parent.
                if (insertBefore && parentSlave.Parent != null) {
                    // we have to check if we are on the ROOT node
                    parentSlave = parentSlave.Parent; // insert does not change parent port - insert uses children[0].Ports
                }
                // An explicit parentPort wins. Otherwise the port the source parent uses for this
                // child is taken, or failing that the first compatible port into a HotConnect
                // group. A name that is not among the compatible ports, or no name at all, falls
                // back to the first compatible port.
                var oldParentPortName = parentPort;
                if (piSlave.Parent != null && oldParentPortName == SlavePort.PortName.EPortUndef) {
                    // we have to check if we are on the ROOT node
                    var portTemp = piSlave.Parent.Ports.FirstOrDefault(p => p.ConnectedSlave == piSlave);
                    if (portTemp != null) {
                        // only links to opposte slaves are created for HC, not the nodes to go inside the HC group.
                        // if that is the case on first item then take the connected port from parent node
                        oldParentPortName = (EcSlave.SlavePort.PortName)portTemp.Name;
                    } else {
                        var compatiblePorts = EcEniDevice.GetCompatiblePorts(parentSlave, piSlave, true).ToList(); // go into hc group
                        if (compatiblePorts.Count > 0) {
                            oldParentPortName = (EcSlave.SlavePort.PortName)compatiblePorts[0].Name;
                        }
                    }
                }
                // The compatibility check here passes false as its last argument, while the
                // fallback above passes true, so the two lists can differ.
                var compatiblePortNames = EcEniDevice.GetCompatiblePorts(parentSlave, piSlave, false).ToList();
                if (compatiblePortNames.Count == 0) {
                    Logger.InternalError.ShowAssertion(null);
                    Device.SetCaching(EcDevice.ECaching.EOff);
                    return false;
                }
                if (oldParentPortName != SlavePort.PortName.EPortUndef && compatiblePortNames.All(p => (SlavePort.PortName)p.Name != oldParentPortName)) {
                    // element does not exist
                    oldParentPortName = SlavePort.PortName.EPortUndef; // otherwise AppendSlaveInt() will fail
                }
                if (oldParentPortName == SlavePort.PortName.EPortUndef) {
                    oldParentPortName = (EcSlave.SlavePort.PortName)compatiblePortNames[0].Name;
                }
                var childPort = parentSlave.Ports.FirstOrDefault(p => (SlavePort.PortName)p.Name == oldParentPortName);
                if (childPort == null) {
                    Logger.InternalError.ShowAssertion(null);
                    Device.SetCaching(EcDevice.ECaching.EOff);
                    return false;
                }
                // If the chosen port is occupied, the occupant's tree entry is handed to the first
                // copy, so the copy takes its place. The occupant is then re-added below the copy
                // of a compatible slave found among the copied ones: a free cross link first,
                // otherwise the last free port in the HotConnect group, which must not already
                // lead into the copied slaves.
                if (childPort.ConnectedSlave != null) {
                    // search for target device
                    var connectedSlave = Device.ProcessImage.GetSlave(childPort.ConnectedSlave);
                    var entryB = Device.Tree.Entries.FirstOrDefault(e => e.Src == connectedSlave);
                    if (entryB == null) {
                        Logger.InternalError.ShowAssertion(null);
                        Device.SetCaching(EcDevice.ECaching.EOff);
                        return false;
                    }
                    entryB.Src = mapping[child];
                    var allCopiedSlaves = device.ProcessImage.ConvertSlaves(children).ToList();
                    EcEniSlave compatibleSlave;
                    EcEniSlave.SlavePort.PortName compatiblePort;
                    var ret = EcEniDevice.FindCompatibleParentSlave(allCopiedSlaves, childPort.ConnectedSlave, false, out compatibleSlave, out compatiblePort); // find for in HC group of parent
                    if (ret == false) {
                        // no more free cross links available, connect to last free port in HC group
                        ret = EcEniDevice.FindCompatibleParentSlave(allCopiedSlaves, childPort.ConnectedSlave, true, out compatibleSlave, out compatiblePort);
                        if (ret == false) {
                            Logger.InternalError.ShowAssertion(null);
                            Device.SetCaching(EcDevice.ECaching.EOff);
                            return false;
                        }
                        var port = compatibleSlave.Ports.FirstOrDefault(p => p.Name == compatiblePort);
                        if (port == null || allCopiedSlaves.Any(c => c == port.ConnectedSlave)) {
                            Logger.InternalError.ShowAssertion(null);
                            Device.SetCaching(EcDevice.ECaching.EOff);
                            return false;
                        }
                    }
                    // The compatible slave found is a source slave; it is mapped to its copy
                    // before the occupant is linked under it.
                    var copiedCompatibleSlave = mapping[device.ProcessImage.GetSlave(compatibleSlave)];
                    // now link new slave into tree -> link and un-link cross to new id
                    Device.Tree.Add(copiedCompatibleSlave, connectedSlave, EcTree.PortNameToPort(compatiblePort));
                } else {
                    // opposite port is free
                    var parentDeviceSlave = Device.ProcessImage.GetSlave(parentSlave); // parentSlave is never null since AppendSlaveInt() can be executed before
                    Device.Tree.Add(parentDeviceSlave, mapping[child], EcTree.PortNameToPort(oldParentPortName));
                }
            }

            // Groups made only of copied slaves and copy links between copied slaves are
            // duplicated onto the copies before the process-image entries are marked dirty.
            CopyDeviceSettings(Device, device, children, mapping);

            // copied items do not get a zero timestamp so do this here again
            foreach (var child in children) {
                var copySlave = mapping[child] as EcSlave;
                if (copySlave == null) {
                    Device.SetCaching(EcDevice.ECaching.EOff);
                    return false;
                }
                Device.ProcessImage.MarkPiSlaveAsDirty(copySlave);
            }

            // make sure everything is fine
            Device.UpdateDependencies(false);

            Device.SetCaching(EcDevice.ECaching.EOff);
            return true;
        }

        /// <summary>
        /// Copies children one at a time through process-image insert or append operations instead
        /// of tree entries. parentSlave starts as this slave and moves to a copied parent whenever
        /// a child's parent was copied earlier, so a chain is rebuilt in list order. Caching
        /// suppresses notifications until the end, and every shown return switches it off.
        /// </summary>
        bool CopySlavesByProcessImage(EcDevice device, List<EcSlave> children, bool insert, SlavePort.PortName parentPort = SlavePort.PortName.EPortUndef) {
            this.Device.SetCaching(EcDevice.ECaching.ENoNotifications);

            EcSlave parentSlave = this;
            var parentDevice = parentSlave.Device;

            var slaveHideErrors = parentDevice.EniFile.HideErrors;
            // Errors are hidden during the copy and restored at the end. The early returns below
            // restore them too and switch caching off.
            parentDevice.EniFile.HideErrors = true;

            // Maps each source child to its copy so later children can find their copied parent
            // and CopyDeviceSettings can translate ids.
            var mapping = new Dictionary<EcTreeDevice, EcTreeDevice>();

            foreach (EcSlave child in children) {
                // newInsert selects insert or append for this child, and bNewInsert decides
                // whether parentSlave may move to a copied parent. During an insert, a child whose
                // input is not Ebus keeps the current parentSlave; when the first child has an
                // Ethernet input, later Ebus children are appended to their copied parent instead.
                bool newInsert = insert;
                bool bNewInsert = true;

                if (insert) {
                    if (!child.IsInputPortTypeEbus()) {
                        // workaround for SW interface
                        // An insert operation removes the current slave from the tree.
                        // Then the copied slave is linked to the parent slave.
                        // If the copied slave is Ethernet the Ethernet slave after the current slave will be added to the copied slave.
                        bNewInsert = false;
                    }
                    if (children[0].IsInputPortTypeEthernet() || children[0].IsInputPortTypeEthernet()) {
                        // workaround if first node is something else than EBus do not adjust parent slave anymore
                        // now all EBus nodes are added to node before
                        if (children.IndexOf(child) > 0) {
                            if (child.IsInputPortTypeEbus()) {
                                newInsert = false;
                                bNewInsert = true;
                            }
                        }
                    }
                }
                // The "note" below still holds: when the parent does not change, only the last
                // added copy can be undone.
                if (bNewInsert) {
                    var parentSlave2 = EcProcessImage.GetParentSlave(child);
                    if (parentSlave2 != null && mapping.ContainsKey(parentSlave2)) {
                        // we've copied the parentSlave -> use it
                        parentSlave = mapping[parentSlave2] as EcSlave;
                    }
                    //note: if parentSlave will be the same BEFORE and AFTER a copy/paste no "undo" is possible because only last added item of copied items will be "undo"
                }
                EcSlave newSlave;
                if (newInsert) {
                    // Inserting first tries a dry-run insert before parentSlave. If that fails but
                    // an insert after parentSlave is possible, the copy goes on the first port of
                    // parentSlave compatible with the source. If neither works, the copy fails.
                    if (parentSlave.InsertSlaveBeforeInt(child, true)) {
                        // clone slave
                        var serializedData = child.Serialize();
                        newSlave = CreateSlave(parentDevice, (EcEniSlave)null);
                        newSlave.Deserialize(serializedData);
                        newSlave.UniqueId = parentDevice.NextUniqueId;
                        // append new slave
                        parentSlave.InsertSlaveBeforeInt(newSlave, false);
                    } else if (parentSlave.CanInsertAfterSlaveInt()) {
                        // Both process-image lookups must succeed before a port is chosen, since
                        // GetFirstCompatiblePort compares the parent's entry with the source
                        // child's entry.
                        var eniSlave1 = parentDevice.ProcessImage.GetSlave(parentSlave);
                        if (eniSlave1 == null) {
                            Logger.InternalError.ShowAssertion(null);
                            parentDevice.EniFile.HideErrors = slaveHideErrors;
                            this.Device.SetCaching(EcDevice.ECaching.EOff);
                            return false;
                        }
                        var eniSlave2 = child.Device.ProcessImage.GetSlave(child);
                        if (eniSlave2 == null) {
                            Logger.InternalError.ShowAssertion(null);
                            parentDevice.EniFile.HideErrors = slaveHideErrors;
                            this.Device.SetCaching(EcDevice.ECaching.EOff);
                            return false;
                        }
                        var parentSlavePort = EcEniDevice.GetFirstCompatiblePort(eniSlave1, eniSlave2);
                        if (parentSlavePort == null) {
                            Logger.InternalError.ShowAssertion(null);
                            parentDevice.EniFile.HideErrors = slaveHideErrors;
                            this.Device.SetCaching(EcDevice.ECaching.EOff);
                            return false;
                        }
                        // clone slave
                        var serializedData = child.Serialize();
                        newSlave = CreateSlave(parentDevice, (EcEniSlave)null);
                        newSlave.Deserialize(serializedData);
                        newSlave.UniqueId = parentDevice.NextUniqueId;
                        // append new slave
                        parentSlave.InsertAfterSlaveInt(newSlave, (EcSlave.SlavePort.PortName)parentSlavePort.Name, false);
                    } else {
                        Logger.InternalError.ShowAssertion(null);
                        parentDevice.EniFile.HideErrors = slaveHideErrors;
                        this.Device.SetCaching(EcDevice.ECaching.EOff);
                        return false;
                    }
                } else {
                    // append
                    var eniSlave1 = parentDevice.ProcessImage.GetSlave(parentSlave);
                    if (eniSlave1 == null) {
                        Logger.InternalError.ShowAssertion(null);
                        parentDevice.EniFile.HideErrors = slaveHideErrors;
                        this.Device.SetCaching(EcDevice.ECaching.EOff);
                        return false;
                    }
                    var piSlave = child.Device.ProcessImage.GetSlave(child);
                    if (piSlave == null) {
                        Logger.InternalError.ShowAssertion(null);
                        parentDevice.EniFile.HideErrors = slaveHideErrors;
                        this.Device.SetCaching(EcDevice.ECaching.EOff);
                        return false;
                    }
                    // Appending reuses parentPort when given, otherwise the port the source parent
                    // uses for this child. It keeps that port only when this parent offers it as
                    // compatible; otherwise the port stays EPortUndef and is passed on as such.
                    var oldParentPortName = parentPort;
                    if (piSlave.Parent != null && oldParentPortName == SlavePort.PortName.EPortUndef) {
                        // we have to check if we are on the ROOT node
                        var port = piSlave.Parent.Ports.FirstOrDefault(p => p.ConnectedSlave == piSlave);
                        if (port != null) {
                            oldParentPortName = (EcSlave.SlavePort.PortName)port.Name;
                        }
                    }
                    var childPort = SlavePort.PortName.EPortUndef;
                    if (oldParentPortName == SlavePort.PortName.EPortUndef || EcEniDevice.GetCompatiblePorts(eniSlave1, piSlave, true).Any(p => (SlavePort.PortName)p.Name == oldParentPortName)) {
                        childPort = oldParentPortName;
                    }

                    // clone slave
                    var serializedData = child.Serialize();
                    newSlave = CreateSlave(parentDevice, (EcEniSlave)null);
                    newSlave.Deserialize(serializedData);
                    newSlave.UniqueId = parentDevice.NextUniqueId;
                    // append new slave
                    parentSlave.AppendSlaveInt(newSlave, childPort, false);
                }

                AdjustCopySlave(parentDevice, child, newSlave);

                // Appends refresh dependencies after every child, while an insert run refreshes
                // only after the last child.
                if (!insert || children.IndexOf(child) == children.Count - 1) {
                    parentDevice.UpdateDependencies(false);
                }

                mapping[child] = newSlave;
            }

            // Settings are copied only after all children are cloned, because every group member
            // and copy-link end must already be in mapping.
            CopyDeviceSettings(parentDevice, device, children, mapping);

            foreach (var child in children) {
                var piSlave = mapping[child] as EcSlave;
                if (piSlave == null) {
                    parentDevice.EniFile.HideErrors = slaveHideErrors;
                    this.Device.SetCaching(EcDevice.ECaching.EOff);
                    return false;
                }
                Device.ProcessImage.MarkPiSlaveAsDirty(piSlave);
            }
            
            parentDevice.EniFile.HideErrors = slaveHideErrors;

            // make sure everything is fine
            parentDevice.UpdateDependencies();

            parentDevice.EniFile.HideErrors = slaveHideErrors;

            this.Device.SetCaching(EcDevice.ECaching.EOff);

            return true;
        }

        /// <summary>
        /// Gives the copy the source address only if no device slave uses that address. Otherwise,
        /// if the source still has its default name, which contains the address, the name is not
        /// copied either. A name is copied only when no device slave already has it. So a source
        /// "EC_Slave_005" at a taken address 5 leaves the copy's own name alone.
        /// </summary>
        static void AdjustCopySlave(EcDevice parentDevice, EcSlave child, EcSlave newSlave) {
            bool skipName = false;
            if (parentDevice.Slaves.All(s => s.Address != child.Address)) {
                newSlave.Address = child.Address;
            } else {
                skipName = child.HasDefaultSlaveName();
            }
            if (!skipName && parentDevice.Slaves.All(s => s.Name != child.Name)) {
                newSlave.Name = child.Name;
            }
        }

        /// <summary>
        /// An empty list or a selection of only disconnected slaves can always be cut, even when
        /// slaves are disabled or imported safety slaves are present. Otherwise any disabled slave,
        /// or any imported safety slave in the device, blocks the cut.
        /// </summary>
        public bool CanCutSlaves3(List<EcSlave> slaves) {
            if (slaves.All(s => s.IsDisconnected)) {
                // if all slaves are disconnected return true
                return true;
            }
            if (slaves.Any(s => s.IsDisabled)) {
                return false;
            }
            if (Device.ContainsImportedSafetySlaves) {
                // we do not know the Safety configuration
                // alternative -> Just remove a simple safety module
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works only when the first selected slave is in this device. The tree is cloned first so
        /// that both failure steps can restore it. The cut subtree is then reconnected below this
        /// slave at parentPort, with parentSlave2 and parentPort2 passed on. Dependencies update,
        /// the cut-and-paste notification is sent at once, and a script command records the
        /// addresses, the short port names and "NONE" when parentSlave2 is not an EcSlave.
        /// </summary>
        public bool CutSlaves3(List<EcSlave> slaves, SlavePort.PortName parentPort, EcTreeDevice parentSlave2, SlavePort.PortName parentPort2) {
            // Disconnect from source tree
            if (Device != slaves[0].Device) {
                // Not supported configuration
                return false;
            }

            // Backup currect tree for error case
            var oldTree = (EcTree)Device.Tree.Clone();

            // DisconnectSlaves returns the detached subtree, or null when the selection cannot be
            // detached.
            var newTree = Device.Tree.DisconnectSlaves(slaves);
            if (newTree == null) {
                Device.Tree = oldTree;
                return false;
            }

            // Add to Tree connected from target device
            if (!Device.Tree.ConnectSubTree(this, newTree, parentPort, parentSlave2, parentPort2)) {
                Device.Tree = oldTree;
                return false;
            }

            // Unlike the copy paths, this method never changes caching, so the notification below
            // is sent directly.
            Device.UpdateDependencies(false);

            Device.Notifier.Add(NotificationCode.EOnSlaveAddedByCutAndPaste, new object[] { slaves, parentSlave2, this });
            Device.Notifier.Notify();

            // Record script command
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.ECut, () => new object[] {
                EcTestScriptManager.ConvertList(slaves.Select(s => s.Address)),
                Address,
                SlavePort.GetPortShortName(parentPort),
                parentSlave2 is EcSlave ? ((EcSlave)parentSlave2).Address.ToString() : "NONE",
                SlavePort.GetPortShortName(parentPort2)
            });

            return true;
        }

        /// <summary>
        /// Same rules as CanCutSlaves3 but without the shortcut for disconnected slaves, so a
        /// disabled slave always blocks the copy.
        /// </summary>
        public bool CanCopySlaves3(List<EcSlave> slaves) {
            if (slaves.Any(s => s.IsDisabled)) {
                return false;
            }
            if (Device.ContainsImportedSafetySlaves) {
                // we do not know the Safety configuration
                // alternative -> Just copy a simple safety module
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clones the given subtree, deep-copies each selected slave into this device, and rewrites
        /// every entry's Src and Dst through mapping. Every entry endpoint must therefore be a
        /// selected slave or the source device, or the lookup throws. The subtree is connected
        /// below this slave, dependencies and device settings are copied, and the copies are marked
        /// dirty.
        /// </summary>
        public bool CopySlaves3(List<EcSlave> slaves, EcTree subTree, SlavePort.PortName parentPort, EcTreeDevice parentSlave2, SlavePort.PortName parentPort2) {
            // Get sub tree
            var newTree = subTree.Clone() as EcTree;
            if (newTree == null) {
                return false;
            }

            // Notifications and process-image updates are held back while slaves are added one by
            // one, and caching is switched off on both exits below.
            Device.SetCaching(EcDevice.ECaching.ENoNotifications | EcDevice.ECaching.ENoProcessImageUpdate);

            // backup SyncUnitPairs
            var syncUnitPairs = new List<EcDeviceCfgCyclicTasks.SyncUnitPair>();
            // Sync unit pairs are copied into new objects before any slave is added and written
            // back afterwards, so the device ends with the same pairs it had before the copy.
            foreach (var syncUnitPair in Device.CyclicTasksData.SyncUnitPairs) {
                var tmp = new EcDeviceCfgCyclicTasks.SyncUnitPair() {
                    SyncUnit = syncUnitPair.SyncUnit,
                    SlaveAddress = syncUnitPair.SlaveAddress,
                    SlaveSu = syncUnitPair.SlaveSu
                };
                syncUnitPairs.Add(tmp);
            }

            // Make a deep copy of the slave nodes inside the new tree and store them to the device
            var copyedSlaves = new List<EcSlave>();
            var mapping = new Dictionary<EcTreeDevice, EcTreeDevice>();
            // Entries whose endpoint is the source device itself, such as master links, are
            // redirected to this device.
            mapping[slaves[0].Device] = Device;
            foreach (var slave in slaves) {
                var serializedData = slave.Serialize();
                var newSlave = CreateSlave(Device, (EcEniSlave)null);
                newSlave.Deserialize(serializedData);
                Device.AddSlave2(newSlave);
                mapping[slave] = newSlave;
                copyedSlaves.Add(newSlave);
                newSlave.UniqueId = Device.NextUniqueId;
                AdjustCopySlave(Device, slave, newSlave);
            }

            // Restore SyncUnitPairs
            Device.CyclicTasksData.SyncUnitPairs = syncUnitPairs;

            // Change entry pointers from old slaves to copyed slaves
            foreach (var e in newTree.Entries) {
                // These entries belong to the cloned subtree, so the source tree keeps pointing at
                // the original slaves.
                e.Dst = mapping[e.Dst];
                e.Src = mapping[e.Src];
            }

            // Add sub tree to target place
            var oldParentSlave2 = parentSlave2;
            // parentSlave2 names a source slave and must be among the selected ones. The original
            // reference is kept for the recorded script command, which reports the source address.
            if (parentSlave2 != null) {
                parentSlave2 = mapping[parentSlave2];
            }
            if (!Device.Tree.ConnectSubTree(this, newTree, parentPort, parentSlave2, parentPort2)) {
                Device.SetCaching(EcDevice.ECaching.EOff);
                return false;
            }
            // Caching is switched off before dependencies update, so the refresh below runs with
            // notifications active.
            Device.SetCaching(EcDevice.ECaching.EOff);

            // Refresh data
            Device.UpdateDependencies(false);

            // Runs after the dependency update, with mapping holding every selected slave, so
            // group members and copy-link ends can be translated.
            CopyDeviceSettings(Device, slaves[0].Device, slaves, mapping);

            // Only the copies are marked dirty; the source slaves keep their process-image state.
            foreach (EcSlave child in copyedSlaves) {
                Device.ProcessImage.MarkPiSlaveAsDirty(child);
            }

            // Record script command
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.ECopy, () => new object[] {
                EcTestScriptManager.ConvertList(slaves.Select(s => s.Address)),
                Address,
                SlavePort.GetPortShortName(parentPort),
                oldParentSlave2 is EcSlave ? ((EcSlave)oldParentSlave2).Address.ToString() : "NONE",
                SlavePort.GetPortShortName(parentPort2)
            });

            return true;
        }

        /// <summary>
        /// Duplicates source groups whose members are all among the copied slaves, and copy links
        /// whose two ends were both copied, translating unique ids through mapping. A group {3,4}
        /// with copies 3 to 10 and 4 to 11 becomes {10,11}, while a group {3,9} where 9 was not
        /// copied is skipped. A group with no members passes the test and is copied empty.
        /// </summary>
        static void CopyDeviceSettings(EcDevice dstDevice, EcDevice srcDevice, List<EcSlave> newSlaves, Dictionary<EcTreeDevice, EcTreeDevice> mapping) {

            // copy all groups which are copied slaves only
            var groups = srcDevice.GroupsData.Groups.ToArray();
            // Iterates over an array snapshot of the source groups, so adding to the same device
            // when source and destination are one device does not disturb the loop.
            for (var k = 0; k < groups.Length; k++) {
                var group = groups[k];
                if (group.Members.Count(member => newSlaves.Any(s => s.UniqueId == member)) != group.Members.Count) {
                    continue;
                }
                var newGroup = new EcDeviceCfgGroups.Group();
                newGroup.PinGroup = group.PinGroup;
                newGroup.PdiInOffset = group.PdiInOffset;
                newGroup.PdiOutOffset = group.PdiOutOffset;
                newGroup.HcIdentificationValue = group.HcIdentificationValue;
                // A group keeps its name only when the destination has no group with that name;
                // otherwise newGroup keeps whatever name its constructor gives it.
                if (dstDevice.GroupsData.Groups.All(g => g.Name != group.Name)) {
                    newGroup.Name = group.Name;
                }
                var oldMembers = group.Members.ToArray();
                for (var i = 0; i < oldMembers.Length; i++) {
                    var slave = newSlaves.FirstOrDefault(s => s.UniqueId == oldMembers[i]);
                    if (slave == null) {
                        continue;
                    }
                    newGroup.Members.Add(mapping[slave].UniqueId);
                }
                dstDevice.GroupsData.Add(newGroup, true);
            }

            // Copy links are read from each source slave's own device, and only links that start
            // at that slave are considered, so each link is visited once from its Src side.
            foreach (var child in newSlaves) {
                foreach (var copyLink in child.Device.SlaveToSlaveData.CopyLinks) {
                    if (copyLink.Src.UniqueId != child.UniqueId) {
                        continue;
                    }
                    var dstSlave = newSlaves.FirstOrDefault(s => s.UniqueId == copyLink.Dst.UniqueId);
                    if (dstSlave == null) {
                        continue;
                    }

                    var copyLink2 = new EcDeviceCfgSlaveToSlave.CopyLink() {
                        Src = new EcDeviceCfgSlaveToSlave.CopyLinkEntry() {
                            UniqueId = mapping[child].UniqueId,
                            BitOffset = copyLink.Src.BitOffset,
                        },
                        Dst = new EcDeviceCfgSlaveToSlave.CopyLinkEntry() {
                            UniqueId = mapping[dstSlave].UniqueId,
                            BitOffset = copyLink.Dst.BitOffset,
                        },
                        BitSize = copyLink.BitSize,
                        IsReadOnly = copyLink.IsReadOnly
                    };
                    dstDevice.SlaveToSlaveData.CopyLinks.Add(copyLink2);
                }
            }
        }
        
        /// <summary>
        /// Returns null for a null device or ENI slave. Otherwise it collects the ENI slave's
        /// children and maps them to device slaves by address, dropping any that have no match.
        /// </summary>
        public static IEnumerable<EcSlave> CollectChildren(EcDevice device, EcEniSlave eniSlave) {
            if (Logger.InternalError.AssertArgument(device != null, "EcSlave.CollectChildren(): device is null!")) {
                return null;
            }

            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlave.CollectChildren(): eniSlave is null!")) {
                return null;
            }

            var eniSlaves = new List<EcEniSlave>();
            eniSlave.CollectChildren(eniSlaves);

            return EniSlaveListToSlaveList(device, eniSlaves);
        }

        /// <summary>
        /// Besides the process-image check, the last member of a HotConnect group never accepts
        /// appended slaves.
        /// </summary>
        [Obsolete("CanAppendSlaves is deprecated, please use CanAppendSlaves3 instead.")]
        public bool CanAppendSlaves() {
            var parent = Device.ProcessImage.GetSlave(this);
            if (parent == null) {
                return false;
            }
            if (parent.IsMemberOfHcGroup() && parent.IsLastOfGroup()) {
                return false;
            }
            return parent.CanAppendSlaves();
        }

        [Obsolete("AppendSlave is deprecated, please use AppendSlave3 instead.")]
        public bool AppendSlave(EcSlave slave, SlavePort.PortName childPort, bool tryOnly = false) {
            return AppendSlaveInt(slave, childPort, tryOnly);
        }

        /// <summary>
        /// Returns null when the process image has no entry for this slave.
        /// </summary>
        public EcEniSlave GetPiSlave() {
            return Device.ProcessImage.GetSlave(this);
        }

        /// <summary>
        /// Goes up one level in the process image and maps the parent entry back to a device slave.
        /// Null means no entry, no parent, or no mapped slave.
        /// </summary>
        public EcSlave GetParentSlave() {
            var someSlave = Device.ProcessImage.GetSlave(this);
            if (someSlave == null || someSlave.Parent == null) {
                return null;
            }
            return Device.ProcessImage.GetSlave(someSlave.Parent);
        }

        /// <summary>
        /// Refuses when the target is taken. For a root target, any master entry counts as taken;
        /// for a slave target, an entry already on that port. Otherwise this slave's own tree entry
        /// is redirected to the new parent and port, and its type becomes EMaster or ESlave. The
        /// process image is not rebuilt here.
        /// </summary>
        public bool ChangeParentSlave(EcSlave newParentSlave, SlavePort.PortName newParentPort) {
            var cycle = Device.Tree.Entries.FirstOrDefault(e => {
                if (newParentSlave.IsRootSlave) {
                    return e.Type == EcTree.EntryType.EMaster;
                } else {
                    return e.Dst == newParentSlave && e.TypeDataAsUint == EcTree.PortNameToPort(newParentPort);
                }
            });
            if (cycle != null) {
                return false;
            }
            var entryFrom = Device.Tree.Entries.FirstOrDefault(e => e.Src == this);
            if (entryFrom == null) {
                return false;
            }
            entryFrom.Dst = newParentSlave;
            entryFrom.TypeDataAsUint = (EcTree.PortNameToPort(newParentPort));
            entryFrom.Type = newParentSlave.IsRootSlave ? EcTree.EntryType.EMaster : EcTree.EntryType.ESlave;
            return true;
        }

        /// <summary>
        /// Port names are compared as integers, so EcSlave and ENI port names must share values. A
        /// missing or unconnected port gives null.
        /// </summary>
        public EcSlave GetConnectedSlave(SlavePort.PortName portName) {
            var someSlave = Device.ProcessImage.GetSlave(this);
            if (someSlave == null) {
                return null;
            }
            var port = someSlave.Ports.FirstOrDefault(p => (int)p.Name == (int)portName);
            if (port == null || port.ConnectedSlave == null) {
                return null;
            }
            return Device.ProcessImage.GetSlave(port.ConnectedSlave);
        }

        /// <summary>
        /// A dry run only asks whether this slave's process-image entry accepts children; slave and
        /// childPort are not checked. A real append adds the slave to the device, creates its
        /// process-image entry, appends it on the converted childPort, and returns the result of
        /// rebuilding the device tree.
        /// </summary>
        internal bool AppendSlaveInt(EcSlave slave, SlavePort.PortName childPort, bool tryOnly) {
            EcEniSlave piSlave = Device.ProcessImage.GetSlave(this);
            if (piSlave == null) {
                return false;
            }

            if (tryOnly) {
                return piSlave.CanAppendSlaves();
            }
            Device.AddSlave2(slave);

            var newPiSlave = Device.ProcessImage.CreateSlave(slave);
            if (newPiSlave == null) {
                return false;
            }

            if (!piSlave.AppendSlave(newPiSlave, EcSlave.SlavePort.ToEniPort(childPort), false)) {
                return false;
            }

            return Device.ProcessImage.RebuildDeviceTree();
        }

        [Obsolete("CanAppendSlave is deprecated, please use CanAppendSlave3 instead.")]
        public bool CanAppendSlave(EcSlave slave, SlavePort.PortName childPort) {
            return AppendSlaveInt(slave, childPort, true);
        }

        [Obsolete("AppendSlave2 is deprecated, please use AppendSlave3 instead.")]
        public void AppendSlave2(EcSlave newSlave, SlavePort.PortName childPort) {
            Logger.InternalError.Assert(AppendSlaveInt(newSlave, childPort, false), String.Format("EcSlave.AppendSlave({0} -> {1})", Address, newSlave.Address));
        }

        [Obsolete("AppendSlave is deprecated, please use AppendSlave3 instead.")]
        public bool AppendSlave(EcEniSlave eniSlave, SlavePort.PortName childPort, bool skipUpdateDependencies = false) {
            return AppendSlavesInt(new List<EcEniSlave>() { eniSlave }, childPort, null, skipUpdateDependencies);
        }

        [Obsolete("AppendSlave is deprecated, please use AppendSlaves3 instead.")]
        public bool AppendSlaves(List<EcEniSlave> eniSlaves, SlavePort.PortName childPort, bool skipUpdateDependencies = false) {
            return AppendSlavesInt(eniSlaves, childPort, null, skipUpdateDependencies);
        }

        [Obsolete("AppendSlaves is deprecated, please use AppendSlaves3 instead.")]
        public bool AppendSlaves(List<EcEniSlave> eniSlaves, SlavePort.PortName childPort, EcDevice.ProjectTemplate projectTemplate, bool skipUpdateDependencies = false) {
            return AppendSlavesInt(eniSlaves, childPort, projectTemplate, skipUpdateDependencies);
        }

        /// <summary>
        /// Chains the given ENI slaves: each new slave is appended to the previous one, starting at
        /// this slave, and its sub-slaves from the ENI device hang below it in a chain.
        /// Dependencies refresh once at the end unless skipped, and the template scan receives
        /// every new id, sub-slaves included.
        /// </summary>
        bool AppendSlavesInt(List<EcEniSlave> eniSlaves, SlavePort.PortName childPort, EcDevice.ProjectTemplate projectTemplate, bool skipUpdateDependencies = false) {
            var newUniqueIds = new List<uint>();
            Device.SetCaching(EcDevice.ECaching.ENoNotifications);
            var lastEniSlave = EniSlave;
            var lastSlave = this;

            foreach (var nextEniSlave in eniSlaves) {
                // take port of before slave port
                var nextPort = nextEniSlave.Ports.FirstOrDefault(p => p.Name == SlavePort.ToEniPort(SlavePort.PortName.EPortA));
                // childPort carries over from the previous iteration. It is replaced by the first
                // free compatible port whenever the previous slave lacks that port or its type
                // differs from the next slave's port A. A next slave with no port A keeps
                // childPort unchanged.
                var parentPort = lastEniSlave.Ports.FirstOrDefault(p => (int)p.Name == (int)childPort);

                // check if childPort exists
                if (nextPort != null) {
                    if (parentPort == null || nextPort.Type != parentPort.Type) {
                        // the child port is incompatible, search best port
                        var slavePortFree = EcEniDevice.GetFirstCompatibleAndFreePort(lastEniSlave, nextEniSlave);
                        if (slavePortFree != null) {
                            childPort = (EcSlave.SlavePort.PortName)slavePortFree.Name;
                        }
                    }
                }

                // The device slave is created from the ENI slave's ids, so the donor ENI slave
                // itself is not linked into the device.
                var nextSlave = CreateSlave(Device, nextEniSlave.VendorId, nextEniSlave.ProductCode, nextEniSlave.RevisionNo);
                lastSlave.AppendSlaveInt(nextSlave, childPort, false);
                newUniqueIds.Add(nextSlave.UniqueId); // backup new child

                // check if child donor has children
                lastSlave = nextSlave;
                lastEniSlave = nextEniSlave;

                var lastParent = lastSlave;
                List<EcEniSlave> childEniSlaves;
                List<int> childTreePorts;
                // Passing false here fetches the sub-slaves that the append path expects, whereas
                // InsertAfterSlaves passes true.
                if (Device.EniDevice.GetSubSlaves(nextEniSlave, false, out childEniSlaves, out childTreePorts)) {
                    for (int i = 0; i < childEniSlaves.Count; i++) {
                        var newSlave = CreateSlave(Device, childEniSlaves[i].VendorId, childEniSlaves[i].ProductCode, childEniSlaves[i].RevisionNo);
                        if (!lastParent.AppendSubSlave(newSlave, childTreePorts[i])) {
                            // This early return switches caching off first.
                            Device.SetCaching(EcDevice.ECaching.EOff);
                            return false;
                        }
                        newUniqueIds.Add(newSlave.UniqueId); // backup child

                        // move one further
                        lastParent = newSlave;
                    }
                }
            }

            // The template scan runs while notifications are still held back and before the final
            // dependency refresh.
            if (projectTemplate != null) {
                Device.ProjectTemplateScan(projectTemplate, newUniqueIds);
            }

            foreach (var child in newUniqueIds) {
                var slave = Device.Children.FirstOrDefault(c => c.UniqueId == child) as EcSlave;
                if (slave != null) {
                    Device.ProcessImage.MarkPiSlaveAsDirty(slave);
                }
            }

            // Caching ends before the optional dependency refresh, so that refresh sends
            // notifications.
            Device.SetCaching(EcDevice.ECaching.EOff);
            if (!skipUpdateDependencies) {
                Device.UpdateDependencies(false);
            }
            return true;
        }

        /// <summary>
        /// Requires an output port and an enabled slave. With EPortUndef any compatible port is
        /// enough; otherwise that exact port must be among the compatible ones.
        /// </summary>
        public bool CanAppendSlave3(EcSlave slave, SlavePort.PortName childPort = SlavePort.PortName.EPortUndef) {
            if (!CanAppendSlaves3()) {
                return false;
            }

            var compatiblePorts = Device.GetCompatiblePorts(slave, this, false).ToList();

            if (childPort == SlavePort.PortName.EPortUndef) {
                return compatiblePorts.Count > 0;
            } else {
                return compatiblePorts.Any(p => (p == childPort));
            }
        }

        /// <summary>
        /// Any output port qualifies, even one that is already connected.
        /// </summary>
        public bool CanAppendSlaves3() {
            if (IsDisabled) {
                return false;
            }
            return Ports.Any(p => p.IsOutput);
        }

        public bool AppendSlave3(EcSlave slave, SlavePort.PortName childPort = SlavePort.PortName.EPortUndef, bool skipUpdateDependencies = false) {
            return AppendSlaves3(new List<EcSlave>() { slave }, childPort, skipUpdateDependencies);
        }

        public bool AppendSlaves3(List<EcSlave> slaves, SlavePort.PortName childPort = SlavePort.PortName.EPortUndef, bool skipUpdateDependencies = false) {
            return AppendSlaves3(slaves, childPort, null, skipUpdateDependencies);
        }

        public bool AppendSlaves3(List<EcSlave> slaves, SlavePort.PortName childPort, EcDevice.ProjectTemplate projectTemplate, bool skipUpdateDependencies = false) {
            // Prepare slaves
            var refSlaves = Device.AddSlaves(slaves);
            // AddSlaves returns the device's references to the added slaves, and those references,
            // not the caller's list, are linked and scanned.
            if (refSlaves == null) {
                return false;
            }

            // Prepare sub tree
            var subTree = EcTree.BuildSubTreeOfSingleSlaves(refSlaves);
            // Builds a subtree from the slaves as single slaves, which AutoConnectSubTree then
            // links below this slave at childPort with no second parent.
            if (subTree == null) {
                return false;
            }

            // Add to Tree
            if (!Device.Tree.AutoConnectSubTree(this, subTree, childPort, null, SlavePort.PortName.EPortUndef)) {
                return false;
            }

            // Dependencies refresh before the project template scan, which receives the ids of the
            // added references.
            if (!skipUpdateDependencies) {
                // Refresh data
                Device.UpdateDependencies(false);
            }

            if (projectTemplate != null) {
                Device.ProjectTemplateScan(projectTemplate, refSlaves.Select(slave => slave.UniqueId).ToList());
            }

            return true;
        }

        [Obsolete("CanInsertAfterSlaves is deprecated, please use CanAppendSlaves3 instead.")]
        public bool CanInsertAfterSlaves() {
            EcEniSlave eniSlave = Device.ProcessImage.GetSlave(this);
            if (eniSlave == null) {
                return false;
            }

            return eniSlave.CanInsertAfterSlaves();
        }

        [Obsolete("InsertAfterSlave is deprecated, please use AppendSlave3 instead.")]
        public bool InsertAfterSlave(EcSlave slave, SlavePort.PortName childPort, bool tryOnly = false) {
            if (childPort == SlavePort.PortName.EPortUndef) {
                EcEniSlave eniSlave = Device.ProcessImage.GetSlave(this);
                if (eniSlave == null) {
                    return false;
                }
                var childPortA = EcEniDevice.GetFirstCompatiblePort(eniSlave, slave.EniSlave);
                if (childPortA == null) {
                    return false;
                }
                childPort = (EcSlave.SlavePort.PortName)childPortA.Name;
            }
            return InsertAfterSlaveInt(slave, childPort, tryOnly);
        }

        /// <summary>
        /// The slave is added to the device before any lookup. An undefined port becomes the first
        /// compatible one. A dry run then asks only whether inserting after is possible; a real run
        /// creates the process-image entry, inserts it after this slave and rebuilds the tree.
        /// </summary>
        internal bool InsertAfterSlaveInt(EcSlave slave, SlavePort.PortName childPort, bool tryOnly = false) {
            Device.AddSlave2(slave);

            EcEniSlave eniSlave = Device.ProcessImage.GetSlave(this);
            if (eniSlave == null) {
                return false;
            }
            if (childPort == SlavePort.PortName.EPortUndef) {
                var childPortA = EcEniDevice.GetFirstCompatiblePort(eniSlave, slave.EniSlave);
                if (childPortA == null) {
                    return false;
                }
                childPort = (EcSlave.SlavePort.PortName)childPortA.Name;
            }

            if (tryOnly) {
                return eniSlave.CanInsertAfterSlaves();
            }

            var newEniSlave = Device.ProcessImage.CreateSlave(slave);
            if (newEniSlave == null) {
                return false;
            }

            if (!eniSlave.InsertAfterSlave(newEniSlave, SlavePort.ToEniPort(childPort), false)) {
                return false;
            }

            return Device.ProcessImage.RebuildDeviceTree();
        }

        [Obsolete("InsertAfterSlave is deprecated, please use AppendSlave3 instead.")]
        public bool InsertAfterSlave(EcEniSlave eniSlave, SlavePort.PortName childPort) {
            return InsertAfterSlaves(new List<EcEniSlave>() { eniSlave }, childPort);
        }

        [Obsolete("CanInsertAfterSlave is deprecated, please use CanAppendSlaves3 instead.")]
        public bool CanInsertAfterSlave() {
            return CanInsertAfterSlaveInt();
        }

        internal bool CanInsertAfterSlaveInt() {
            EcEniSlave eniSlave = Device.ProcessImage.GetSlave(this);
            if (eniSlave == null) {
                return false;
            }

            return eniSlave.CanInsertAfterSlaves();
        }

        [Obsolete("InsertAfterSlave2 is deprecated, please use AppendSlave3 instead.")]
        public void InsertAfterSlave2(EcSlave newSlave, SlavePort.PortName childPort) {
            Logger.InternalError.Assert(InsertAfterSlaveInt(newSlave, childPort, false), String.Format("EcSlave.InsertAfterSlave2({0} -> {1})", Address, newSlave.Address));
        }

        /// <summary>
        /// Adds the slave, creates its process-image entry, and lets this slave's ENI device attach
        /// it at the given tree port index. That device's dependencies are updated before the
        /// device tree is rebuilt from the process image.
        /// </summary>
        internal bool AppendSubSlave(EcSlave slave, int parentTreePortIdx) {
            Device.AddSlave2(slave);
            EcEniSlave eniSlave = Device.ProcessImage.GetSlave(this);
            if (eniSlave == null) {
                return false;
            }
            var newEniSlave = Device.ProcessImage.CreateSlave(slave);
            if (newEniSlave == null) {
                return false;
            }
            eniSlave.Device.AppendSubSlave(eniSlave, newEniSlave, parentTreePortIdx);
            eniSlave.Device.UpdateDependencies();
            return Device.ProcessImage.RebuildDeviceTree();
        }

        /// <summary>
        /// Only the first slave uses childPort; later ones pass EPortUndef, so InsertAfterSlaveInt
        /// takes the first compatible port. Each new slave becomes the insertion point for the
        /// next, and its sub-slaves are chained below it. A failing sub-slave ends the run with
        /// caching off and skips the dependency update.
        /// </summary>
        [Obsolete("InsertAfterSlaves is deprecated, please use AppendSlaves3 instead.")]
        public bool InsertAfterSlaves(List<EcEniSlave> eniSlaves, SlavePort.PortName childPort, EcDevice.ProjectTemplate projectTemplate = null) {
            Device.SetCaching(EcDevice.ECaching.ENoNotifications);

            var newUniqueIds = new List<uint>();
            EcSlave lastSlave = this;
            for (int i = 0; i < eniSlaves.Count; i++) {
                var nextEniSlave = eniSlaves[i];
                var nextChildPort = (i == 0) ? childPort : SlavePort.PortName.EPortUndef;

                // first slave will be inserted after current slave
                var nextSlave = CreateSlave(Device, nextEniSlave.VendorId, nextEniSlave.ProductCode, nextEniSlave.RevisionNo);
                lastSlave.InsertAfterSlave2(nextSlave, nextChildPort);
                newUniqueIds.Add(nextSlave.UniqueId); // backup new Id

                // check if child donor has parentSlave
                lastSlave = nextSlave;

                // now find children of nextEniSlave automatically -> add them to devices

                List<EcEniSlave> childEniSlaves;
                List<int> childTreePorts;
                if (Device.EniDevice.GetSubSlaves(nextEniSlave, true, out childEniSlaves, out childTreePorts)) {
                    var parentSlave2 = nextSlave;
                    for (int j = 0; j < childEniSlaves.Count; j++) {
                        var newSlave = CreateSlave(Device, childEniSlaves[j].VendorId, childEniSlaves[j].ProductCode, childEniSlaves[j].RevisionNo);
                        if (!parentSlave2.AppendSubSlave(newSlave, childTreePorts[j])) {
                            Device.SetCaching(EcDevice.ECaching.EOff);
                            return false;
                        }
                        newUniqueIds.Add(newSlave.UniqueId); // backup child
                        // next child 
                        parentSlave2 = newSlave;
                    }
                }
            }

            if (projectTemplate != null) {
                Device.ProjectTemplateScan(projectTemplate, newUniqueIds);
            }

            foreach (var child in newUniqueIds) {
                var slave = Device.Children.FirstOrDefault(c => c.UniqueId == child) as EcSlave;
                if (slave != null) {
                    Device.ProcessImage.MarkPiSlaveAsDirty(slave);
                }
            }

            Device.SetCaching(EcDevice.ECaching.EOff);
            Device.UpdateDependencies(false);
            return true;
        }

        [Obsolete("GetSlaveToRemove is deprecated, please do not use it.")]
        public IEnumerable<EcSlave> GetSlaveToRemove() {
            EcEniSlave piSlave = Device.ProcessImage.GetSlave(this);
            if (piSlave == null) {
                return null;
            }
            return Device.ProcessImage.ConvertEniSlaves(piSlave.GetSlaveToRemove());
        }

        /// <summary>
        /// On success slaves is a new list filled from the converted ENI slaves; on any failure it
        /// stays null.
        /// </summary>
        [Obsolete("GetSlavesToRemove3 is deprecated, please do not use it.")]
        public bool GetSlavesToRemove3(out List<EcSlave> slaves) {
            slaves = null;
            EcEniSlave piSlave = Device.ProcessImage.GetSlave(this);
            if (piSlave == null) {
                return false;
            }
            var sl = Device.ProcessImage.ConvertEniSlaves(piSlave.GetSlaveToRemove());
            if (sl == null) {
                return false;
            }
            slaves = new List<EcSlave>();
            slaves.AddRange(sl);
            return true;
        }

        /// <summary>
        /// Matches by address through each device slave's EniSlave, so when two device slaves share
        /// an address the first one is returned, and ENI slaves with no match are skipped.
        /// </summary>
        static IEnumerable<EcSlave> EniSlaveListToSlaveList(EcDevice device, IEnumerable<EcEniSlave> eniSlaves) {
            if (eniSlaves == null) {
                return null;
            }

            var slaves = new List<EcSlave>();

            foreach (var eniSlave in eniSlaves) {
                var slave = device.Slaves.FirstOrDefault(s => s.EniSlave.Address == eniSlave.Address);
                if (slave != null) {
                    slaves.Add(slave);
                }
            }

            return slaves;
        }

        /// <summary>
        /// Cuts this slave together with its compatible children and then either inserts the piece
        /// before dst or appends it to dst on an undefined port. A failed cut or placement returns
        /// false before any notification or dependency update.
        /// </summary>
        public bool MoveSlave(EcSlave dst, bool insert, bool skipUpdateDependencies = false) {

            var piSlave = CutUntilCompatibleOwnChild();
            if (piSlave == null) {
                return false;
            }

            var mvOk = insert ?
                dst.EniSlave.InsertSlaveBefore(piSlave.EniSlave, false) :
                dst.EniSlave.AppendSlave(piSlave.EniSlave, EcEniSlave.SlavePort.PortName.EPortUndef, false);

            if (!mvOk) {
                return false;
            }

            Device.Notifier.Add(NotificationCode.EOnMoveSlave, new List<EcSlave>() { this, dst });

            if (!skipUpdateDependencies) {
                Device.UpdateDependencies(false);
            }

            return true;
        }

        /// <summary>
        /// Maps the cut ENI slave back to the device slave that wraps it, or returns null when no
        /// device slave does.
        /// </summary>
        public EcSlave CutUntilCompatibleOwnChild() {
            var slave = EniSlave.CutUntilCompatibleOwnChild();
            return Device.Slaves.FirstOrDefault(s => s.EniSlave == slave);
        }

        public bool IsCopyEbusAllowed() {
            return EniSlave.IsCopyEbusAllowed();
        }

        public bool IsHotConnectChangable() {
            EcEniSlave piSlave = Device.ProcessImage.GetSlave(this);
            if (piSlave == null) {
                return false;
            }
            return piSlave.IsHotConnectChangable();
        }

        [Obsolete("IsHeadOfFloatingHcGroup is deprecated, please use IsHeadOfDetachedHcGroup instead.")]
        public bool IsHeadOfFloatingHcGroup() {
            EcEniSlave piSlave = Device.ProcessImage.GetSlave(this);
            if (piSlave == null) {
                return false;
            }
            return piSlave.IsHeadOfFloatingHcGroup();
        }

        [Obsolete("IsHcRemovalAllowed is deprecated, please use CanRemove instead.")]
        public bool IsHcRemovalAllowed() {
            EcEniSlave piSlave = Device.ProcessImage.GetSlave(this);
            if (piSlave == null) {
                return false;
            }

            return piSlave.IsHcRemovalAllowed();
        }

        [Obsolete("SelectUntilNextGroup is deprecated, please use CanCreateGroup instead.")]
        public IEnumerable<EcSlave> SelectUntilNextGroup() {
            EcEniSlave piSlave = Device.ProcessImage.GetSlave(this);
            if (piSlave == null) {
                return null;
            }
            return EniSlaveListToSlaveList(Device, piSlave.SelectUntilNextGroup());
        }
        
        public int EnumerateChildren() {
            return EniSlave.EnumerateChildren();
        }

        /// <summary>
        /// Cache for the status-code texts; it stays null until the first successful lookup and is
        /// then shared by every caller.
        /// </summary>
        static Dictionary<uint, String> _alStatusCodes;
        /// <summary>
        /// Loads the table once from an embedded XML resource, reading the id and text attributes
        /// of each element and keeping the first trimmed text for each id. Codes with no text are
        /// formatted as "0x" plus four upper-case hex digits, so 26 gives "0x001A".
        /// </summary>
        public static string ConvertAlStatusCodeToString(uint alStatusCode) {
            if (_alStatusCodes == null) {
                var tempCodes = new Dictionary<uint, string>();

                // A missing resource returns null without caching, so the next call tries to load
                // it again.
                var xmlStream = EcResourcesHelper.GetEmbeddedResourceStream("Others", "AlStatusCodes.xml");
                if (xmlStream == null) {
                    return null;
                }

                // Any exception while reading ends the loading quietly; the entries read so far
                // are kept and cached.
                try {
                    using (XmlReader xmlStreamReader = XmlReader.Create(xmlStream)) {
                        xmlStreamReader.MoveToContent();
                        while (xmlStreamReader.Read()) {
                            if (xmlStreamReader.NodeType == XmlNodeType.Element) {
                                var key = (uint)EcTypeConverter.ConvertNum(xmlStreamReader.GetAttribute("id"));
                                var value = xmlStreamReader.GetAttribute("text");
                                if (!String.IsNullOrEmpty(value) && !tempCodes.ContainsKey(key)) {
                                    tempCodes[key] = value.Trim();
                                }
                            }
                        }
                    }
                } catch (Exception) {

                }

                _alStatusCodes = tempCodes;
            }

            var ret = String.Format("0x{0:X4}", alStatusCode);
            if (_alStatusCodes != null && _alStatusCodes.ContainsKey(alStatusCode)) {
                ret = _alStatusCodes[alStatusCode];
            }
            return ret;
        }

        /// <summary>
        /// These FoE helpers call the master unit directly using this slave's address. The
        /// overloads that take master and slave file names pass the address as a ushort.
        /// </summary>
        public bool FoeDownload(string fileName, byte[] data, uint password, uint timeout) {
            return Device.MasterUnit.FoeDownload(Address, fileName, data, password, timeout);
        }

        public bool FoeDownload(string fileNameMaster, string fileNameSlave, uint password, uint timeout) {
            return Device.MasterUnit.FoeDownload((ushort)Address, fileNameMaster, fileNameSlave, password, timeout);
        }

        public bool FoeDownloadReq(string fileNameMaster, string fileNameSlave, uint password, uint timeout) {
            return Device.MasterUnit.FoeDownloadReq((ushort)Address, fileNameMaster, fileNameSlave, password, timeout);
        }

        public bool FoeUpload(string fileName, uint dataLen, uint password, uint timeout, out byte[] data) {
            return Device.MasterUnit.FoeUpload(Address, fileName, dataLen, password, timeout, out data);
        }

        public bool FoeUpload(string fileNameMaster, string fileNameSlave, uint size, uint password, uint timeout) {
            return Device.MasterUnit.FoeUpload((ushort)Address, fileNameMaster, fileNameSlave, size, password, timeout);
        }

        public bool FoeUploadReq(string fileNameMaster, string fileNameSlave, uint size, uint password, uint timeout) {
            return Device.MasterUnit.FoeUploadReq((ushort)Address, fileNameMaster, fileNameSlave, size, password, timeout);
        }

        /// <summary>
        /// Local masters always support request-style FoE. Remote masters need a version that is
        /// not smaller than the one given.
        /// </summary>
        public bool IsFoeReqSupported() {
            if (Device.IsLocalMaster()) {
                return true;
            }
            if (Device.IsMasterVersionSmaller("03.00.01.02", true)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This and the following online helpers preset their out values and return false, null or
        /// EUnknown when the device has no master unit.
        /// </summary>
        public bool GetSlaveErrorInfo(out SlaveErr slaveErr) {
            slaveErr = null;
            return Device.MasterUnit != null ? Device.MasterUnit.GetSlaveErrorInfo(Address, out slaveErr) : false;
        }

        public bool SetSlaveStateByAddress(EcEtherCatState state) {
            return Device.MasterUnit != null ? Device.MasterUnit.SetSlaveStateByAddress((UInt16)Address, state) : false;
        }

        public bool IsSlaveUnmanaged() {
            return Device.MasterUnit != null ? Device.MasterUnit.IsSlaveUnmanaged(Address) : false;
        }

        public EcEtherCatState GetSlaveStateByAddressFromCache() {
            return Device.MasterUnit != null ? Device.MasterUnit.GetSlaveStateByAddressFromCache((UInt16)Address) : EcEtherCatState.EUnknown;
        }

        public bool GetSlaveStateByAddressFromCache(out EcEtherCatState curState, out EcEtherCatState reqState) {
            curState = EcEtherCatState.EUnknown;
            reqState = EcEtherCatState.EUnknown;
            return Device.MasterUnit != null ? Device.MasterUnit.GetSlaveStateByAddressFromCache((UInt16)Address, out curState, out reqState) : false;
        }

        public bool ClearSlaveErrorCounters() {
            return Device.MasterUnit != null ? Device.MasterUnit.ClearSlaveErrorCounters((UInt16)Address) : false;
        }

        public bool ReadBusSlaveInfo(uint slaveAddress, out SlaveBusInfo slaveBusInfo) {
            slaveBusInfo = null;
            return Device.MasterUnit != null ? Device.MasterUnit.ReadBusSlaveInfo((UInt16)Address, out slaveBusInfo) : false;
        }

        public Od0X3000 Read0X3000Object() {
            return Device.MasterUnit != null ? Device.MasterUnit.GetSlave0X3000Object(Address) : null;
        }

        public bool IsSdoInfoSupported() {
            return Device.MasterUnit.IsSdoInfoSupported((UInt16)Address);
        }

        /// <summary>
        /// Always marks the process-image entry dirty and updates the ENI device. With
        /// skipUpdateDependencies set it stops there and returns true. Otherwise it verifies,
        /// re-reads every configuration object, and sends pending notifications only when the slave
        /// is a device child; a slave that is not yet a child returns false.
        /// </summary>
        public bool UpdateSlaveDependencies(bool skipUpdateDependencies) {
            Device.ProcessImage.MarkPiSlaveAsDirty(this);
            EniSlave.Device.UpdateDependencies();
            if (skipUpdateDependencies) {
                return true;
            }
            EniSlave.Device.VerifyUpdateDependencies();
            OnUpdateDependency();
            // Deserialize and the copy paths run this before the slave is added, which is why a
            // false result there is expected rather than an error.
            if (Device.Children.All(s => s != this)) {
                // slave is not part of the device yet
                return false;
            }
            Device.Notifier.Notify();
            return true;
        }

        /// <summary>
        /// Matches pairs on the current Address, so it must run before the address is changed. The
        /// matching pairs are rewritten and the cyclic task data is written back in full.
        /// </summary>
        private void UpdateSlaveAddressInMsus(uint address) {
            var pairs = Device.CyclicTasksData.SyncUnitPairs.Where(p => p.SlaveAddress == Address).ToList();
            if (pairs.Count == 0) {
                return;
            }
            foreach (var pair in pairs) {
                pair.SlaveAddress = address;
            }
            Device.CyclicTasksData.Write(Device.CyclicTasksData.MasterSyncUnits, Device.CyclicTasksData.SyncUnitPairs, true);
        }

        /// <summary>
        /// Walks the process image's bus order backwards. Once this slave's address is reached, it
        /// returns the first slave flagged PowerSupplyUs, which may be this slave itself. With bus
        /// order 1, 2, 3 and the supply at 1, asking for 3 visits 3, 2 and 1 and returns 1. Without
        /// a supply it returns null.
        /// </summary>
        public EcEniSlave GetPowerSupplyOfSlave() {
            var slavesReversed = Enumerable.Reverse(Device.ProcessImage.GetDevice().SlavesInBusOrder);
            bool found = false;
            foreach (var eniSlave in slavesReversed) {
                if (eniSlave.Address == Address) {
                    found = true;
                }
                if (found && eniSlave.SettingsData.Settings.PowerSupplyUs) {
                    return eniSlave;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts the list at the supply's address and keeps adding the following slaves while they
        /// have EtherCatpSupported set and are not PowerSupplyUs themselves; the first slave that
        /// fails this test ends the list. With order S, a, b, T, c and supplies S and T, the result
        /// is S, a, b. An unknown supply gives an empty list.
        /// </summary>
        public List<EcEniSlave> GetAllSuppliedSlaves(EcEniSlave powerSupply) {
            var suppliedSlaves = new List<EcEniSlave>();
            foreach (var eniSlave in Device.ProcessImage.GetDevice().SlavesInBusOrder) {
                if (eniSlave.Address == powerSupply.Address) {
                    suppliedSlaves.Add(eniSlave);
                } else if (suppliedSlaves.Count >= 1) {
                    if (eniSlave.SettingsData.Settings.EtherCatpSupported && !eniSlave.SettingsData.Settings.PowerSupplyUs) {
                        suppliedSlaves.Add(eniSlave);
                    } else {
                        return suppliedSlaves;
                    }
                }
            }
            return suppliedSlaves;
        }

        #endregion Methods

        #endregion Public

        #region Internal

        /// <summary>
        /// Serializable record produced by Serialize and consumed by Deserialize. Mailbox sections
        /// may be null, which Deserialize treats as absent.
        /// </summary>
        [Serializable]
        public class ConfigSlave {
            public uint UniqueId {
                get;
                set;
            }

            public string Name {
                get;
                set;
            }

            public uint Address {
                get;
                set;
            }

            public string Type {
                get;
                set;
            }

            public uint VendorId {
                get;
                set;
            }

            public uint ProductCode {
                get;
                set;
            }

            public uint RevisionNo {
                get;
                set;
            }

            public string PortPhysics {
                get;
                set;
            }

            public EcSlaveCfgSettings.SlaveSettings Settings {
                get;
                set;
            }

            public EcSlaveCfgEoe.EoeSettings EoeSettings {
                get;
                set;
            }

            public EcSlaveCfgAoe.AoeSettings AoeSettings {
                get;
                set;
            }

            public List<EcSlaveCfgAoe.InitCmd> AoeInitCmds {
                get;
                set;
            }

            public List<EcSlaveCfgCoe.InitCmd> CoeInitCmds {
                get;
                set;
            }

            public List<EcSlaveCfgSoe.InitCmd> SoeInitCmds {
                get;
                set;
            }

            public List<EcSlaveCfgPdo.Pdo> Pdos {
                get;
                set;
            }

            public List<EcSlaveCfgPdo.SyncUnit> SyncUnits {
                get;
                set;
            }

            public List<EcConfiguration.KeyValue<string, string>> XmlValues {
                get;
                set;
            }

            /// <summary>
            /// Older DC section. Serialize leaves it null, and Deserialize converts it into
            /// DcSettings2 and then sets it to null.
            /// </summary>
            public EcSlaveCfgDc.DcSettings DcSettings {
                get;
                set;
            }

            public EcSlaveCfgDc.DcSettings2 DcSettings2 {
                get;
                set;
            }

            public EcSlaveCfgMdp.MdpSettings MdpSettings {
                get;
                set;
            }

            public List<EcSlaveCfgMdp.SlotModule> SlotModulePairs {
                get;
                set;
            }

            public List<EcSlaveCfgVariables.ConfigVariable> Variables {
                get;
                set;
            }

            public List<EcSlaveCfgVariables.ConfigAliasVariable> AliasVariables {
                get;
                set;
            }

            public List<EcConfiguration.KeyValue<string, string>> CustomProperties {
                get;
                set;
            }

            /// <summary>
            /// Bytes of the slave's private ESI cache. When they load no entries, Deserialize
            /// builds a dummy ENI slave from the ids and PortPhysics instead.
            /// </summary>
            public byte[] EsiCache {
                get;
                set;
            }

            public override string ToString() {
                return Type + " [" + Address + "]";
            }
        }

        /// <summary>
        /// Local copy of an ENI slave port. Init and the PortPhysics setter fill it by casting the
        /// ENI port values, so the enums here must keep the ENI numbering.
        /// </summary>
        public class SlavePort {
            public PortName Name {
                get;
                set;
            }

            public PortType Type {
                get;
                set;
            }

            public int Index {
                get;
                set;
            }

            public bool IsOutput {
                get;
                set;
            }

            /// <summary>
            /// GetConnectedSlave and AppendSlavesInt compare these values as integers with the ENI
            /// port names, so the numbers matter and not only the names.
            /// </summary>
            public enum PortName {
                EPortUndef      = -1,
                EPortA          = 10,
                EPortB          = 11,
                EPortC          = 12,
                EPortD          = 13,
                EPortBackplane  = 187    //<! backplane port name
            }

            /// <summary>
            /// Name value of the EoE port ("E", after A to D). The ports built from the description
            /// never carry it, so nothing matches it yet.
            /// </summary>
            public const int PORT_NAME_EOE = 14;

            public enum PortType {
                EUnused,
                EEbus,      // Serial 
                EEthernet,  // Ethernet
                EBackplane, // Kick / Kicker Kicked Safety slaves. This type indicates the backplane connector
                EHotConnect
            }

            /// <summary>
            /// An explicit mapping rather than a cast. Any other value, EPortUndef included, maps
            /// to the ENI undefined port.
            /// </summary>
            public static EcEniSlave.SlavePort.PortName ToEniPort(PortName name) {
                switch (name) {
                    case PortName.EPortA:
                        return EcEniSlave.SlavePort.PortName.EPortA;
                    case PortName.EPortB:
                        return EcEniSlave.SlavePort.PortName.EPortB;
                    case PortName.EPortC:
                        return EcEniSlave.SlavePort.PortName.EPortC;
                    case PortName.EPortD:
                        return EcEniSlave.SlavePort.PortName.EPortD;
                    case PortName.EPortBackplane:
                        return EcEniSlave.SlavePort.PortName.EPortBackplane;
                }
                return EcEniSlave.SlavePort.PortName.EPortUndef;
            }

            /// <summary>
            /// Produces the short names used in recorded script commands, and ParsePortShortName
            /// reverses them, so EPortUndef becomes "Undef" and parses back to EPortUndef.
            /// </summary>
            public static string GetPortShortName(PortName name) {
                switch (name) {
                    case PortName.EPortA: return "A";
                    case PortName.EPortB: return "B";
                    case PortName.EPortC: return "C";
                    case PortName.EPortD: return "D";
                    case PortName.EPortBackplane: return "MDP";
                }
                return "Undef";
            }

            /// <summary>
            /// Comparison is case-sensitive, so "a" gives EPortUndef just like any unknown text.
            /// </summary>
            public static PortName ParsePortShortName(string name) {
                if (Logger.InternalError.AssertArgument(name != null, "EcSlave.ParsePortShortName(): name is null!")) {
                    return PortName.EPortUndef;
                }
                if (name.Equals("A")) {
                    return PortName.EPortA;
                } else if (name.Equals("B")) {
                    return PortName.EPortB;
                } else if (name.Equals("C")) {
                    return PortName.EPortC;
                } else if (name.Equals("D")) {
                    return PortName.EPortD;
                } else if (name.Equals("MDP")) {
                    return PortName.EPortBackplane;
                }
                return PortName.EPortUndef;
            }
        }

        /// <summary>
        /// Flags stored in Features. UpdateFromMasterOd sets five of them, and SetSupported can add
        /// any.
        /// </summary>
        public enum EFeature {
            ECoeOnlineOd,
            EAoeOnline,
            EBootstrapOnline,
            EFoeOnline,
            ECoeSdoInfoOnlineSupported,
            ECoeSdoInfoOnlineNotSupported,
            EDcOnline
        }

        /// <summary>
        /// Selects how CopySlave builds the piece. EUnknown and ECopySubTree both take the
        /// SlaveOpCopy branch.
        /// </summary>
        public enum EOperation {
            EUnknown,
            ECut,
            ECopySingle,
            ECopyEbus,
            ECopySubTree
        }

        #endregion Internal

    }
}
