using Pelnolia.Fieldbus.VPEtherCAT.Data;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Variable;
using EcResources.Logger;
using Pelnolia.VPSystem.VPObjects.Bus;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using EcCore;
using EcEniEngine;
using EcResources.Language;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager
{
    /// <summary>
    /// Base class to handle IO addresses for EtherCAT modules (slave or boxes) 
    /// </summary>
    public abstract class VPEtherCatAdressManagerBase : IVPEtherCatAddressManager
    {
        #region Consts

        /// <summary>
        /// A value of -1 means no address has been assigned yet. It is a long, so every uint
        /// address stays distinguishable from it.
        /// </summary>
        protected const long LastAssignedAddressInitialValue = -1;

        #endregion Consts

        #region Properties

        /// <summary>
        /// Gets or sets a collection with address ranges for Input Addresses (S7 Addressing).
        /// </summary>
        public List<VPAddressRange> S7BussystemInputAddressRanges { get; set; }

        /// <summary>
        /// Gets or sets a collection with address ranges for Output Addresses (S7 Addressing).
        /// </summary>
        public List<VPAddressRange> S7BussystemOutputAddressRanges { get; set; }

        /// <summary>
        /// The end address for calculating inputs ; (S7 address)
        /// </summary>
        public uint S7EndAdressBussystemInput { get; set; }

        /// <summary>
        /// The start address for calculating inputs ; (S7 address)
        /// </summary>
        public uint S7StartAdressBussystemInput { get; set; }

        /// <summary>
        /// The end address for calculating outputs ; (S7 address)
        /// </summary>
        public uint S7EndAdressBussystemOutput { get; set; }

        /// <summary>
        /// The start address for calculating outputs ; (S7 address)
        /// </summary>
        public uint S7StartAdressBussystemOutput { get; set; }

        /// <summary>
        /// The total size which can be allocated for bussystem; (S7 address)
        /// </summary>
        public uint ByteSizeBussystem { get; set; }

        /// <summary>
        /// Gets or sets the size of the S7 input maximum byte.
        /// </summary>
        /// <value>
        /// The size of the S7 input maximum byte.
        /// </value>
        public uint S7InputMaxByteSizeBussystem { get; set; }

        /// <summary>
        /// Gets or sets the size of the S7 output maximum byte.
        /// </summary>
        /// <value>
        /// The size of the S7 output maximum byte.
        /// </value>
        public uint S7OutputMaxByteSizeBussystem { get; set; }

        /// <summary>
        /// Gets or sets the view-model of the slaves. Modules are however shown separately as slaves
        /// </summary>
        public ObservableCollection<VPEcSlaveVm> Slaves { get; set; }

        /// <summary>
        /// Gets the EtherCAT slaves view-model.
        /// </summary>
        public IEnumerable<VPEcSlaveVm> EcSlaves
        {
            // Only entries whose Configuration is an EcSlave are returned. Module entries whose
            // Configuration is some other object are left out.
            get { return Slaves.Where(s => s.Configuration is EcSlave); }
        }

        /// <summary>
        /// Indicates if the configured addresses are valid.
        /// </summary>
        public bool IsAdressConfigurationValid { get; protected set; }

        /// <summary>
        /// Determines whether [delete all address flag].
        /// </summary>
        public bool DeleteAllAddressFlag { get; set; }

        /// <summary>
        /// The total used size for inputs after calculating the addresses.
        /// </summary>
        public int InputImageSize { get; set; }

        /// <summary>
        /// The total used size for outputs after calculating the addresses.
        /// </summary>
        public int OutputImageSize { get; set; }

        /// <summary>
        /// Counts the slaves added in the modell.
        /// </summary>
        public uint CountOfSlaves { get; set; }

        /// <summary>
        /// The slaves io mapping.
        /// </summary>
        public VPEthercatIoMapping IoMapping { get; set; }

        /// <summary>
        /// Gets the EtherCAT configuration.
        /// </summary>
        /// <value>
        /// The EtherCAT configuration.
        /// </value>
        public abstract IVPEthercatConfiguration EthercatConfiguration { get; }

        /// <summary>
        /// Gets or sets the address image of the s7 input reserved space. Sets the Process Image Size for Input, and the address image, which represents the reserved address space.
        /// </summary>
        public VPAdressImage InputAdressImage { get; set; }

        /// <summary>
        /// Gets or sets the address image of the s7 output reserved space. Sets the Process Image Size for Output, and the address image, which represents the reserved address space.
        /// </summary>
        public VPAdressImage OutputAdressImage { get; set; }

        /// <summary>
        /// Gets the instance of the System-Logger.
        /// </summary>
        protected static LogManager Logger
        {
            get { return LogManager.GlobalLogger; }
        }

        /// <summary>
        /// Gets the EcLanguageManager.
        /// </summary>
        protected static EcLanguageManager LangMan
        {
            get { return EcLanguageManager.Instance; }
        }

        /// <summary>
        /// Gets or sets the size of the input process image.
        /// </summary>
        /// <value>
        /// The size of the input process image.
        /// </value>
        public int InputProcessImageSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the output process image.
        /// </summary>
        /// <value>
        /// The size of the output process image.
        /// </value>
        public int OutputProcessImageSize { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Deletes the custom properties of all slaves if DeleteAllAddressFlag configured.
        /// </summary>
        /// <param name="ecDevice">The ec device.</param>
        protected void DeleteCustomPropertiesOfAllSlavesIfConfigured(EcDevice ecDevice)
        {
            // Without the flag, custom properties are left untouched.
            if (!DeleteAllAddressFlag)
            {
                return;
            }

            foreach (var ecSlave in ecDevice.Slaves)
            {
                // Null entries in the device slave list are skipped.
                if (ecSlave == null)
                {
                    continue;
                }
                // In stand-alone mode every property is cleared. Otherwise SLAVE_GUID is read
                // first and written back after Clear, so the slave keeps its identity.
                if (EthercatConfiguration.IsStandAlone)
                    ecSlave.CustomProperties.Clear();
                else
                {
                    var guid = ecSlave.CustomProperties[VPEcCustomProperties.SLAVE_GUID];
                    ecSlave.CustomProperties.Clear();
                    ecSlave.CustomProperties[VPEcCustomProperties.SLAVE_GUID] = guid;
                }

                // Module-level properties sit in a per-slot helper list. Clearing the slave list
                // alone does not remove them, so each slot is cleared separately.
                foreach (var slotModule in ecSlave.MdpData.SlotModulePairs)
                {
                    var cA = EcCustomPropertyList.CreateMdpSlavesHelper(ecSlave.CustomProperties, slotModule.Slot.Nr);
                    cA.Clear();
                }
            }
        }

        /// <summary>
        /// Updates the acontis model.
        /// </summary>
        public virtual void UpdateAcontisModelAddresses()
        {
        }
        #endregion

        #region IVPEtherCatAddressManager Members

        /// <summary>
        /// Updates the addresses of the EtherCAT Bussystem.
        /// </summary>
        public abstract void CalcAddress();

        /// <summary>
        /// Apply the new input address to the model.
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="startAddress">The new start address.</param>
        /// <returns>True if the configuration succeeds; otherwise False. </returns>
        public abstract bool ApplyNewInputAddress(VPEcSlaveVm referenceSlave, uint startAddress, bool isDiagnostic = false);

        /// <summary>
        /// Apply the new output address to the model.
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="startAddress">The new start address.</param>
        /// <returns>True if the configuration succeeds; otherwise False. </returns>
        public abstract bool ApplyNewOutputAddress(VPEcSlaveVm referenceSlave, uint startAddress);

        /// <summary>
        /// Updates the image size of the component.
        /// </summary>
        /// <param name="slave">The slave.</param>
        /// <param name="component">The component.</param>
        public abstract void UpdateComponentsImageSize(EcSlave slave, VPBusComponent component);

        /// <summary>
        /// Updates the bus component address configuration.
        /// </summary>
        /// <param name="busComponent">The bus component.</param>
        /// <returns>
        /// True if the configuration succeeds; otherwise False.
        /// </returns>
        public abstract bool UpdateBusComponentAddressConfiguration(IVPBusComponent busComponent);

        /// <summary>
        /// Checks is inputs addresses are valid.
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="startAddress">The start address.</param>
        /// <param name="endAddress">The end address.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public abstract bool CheckIsInputAddressValid(VPEcSlaveVm referenceSlave, int startAddress, int endAddress, ref string error);

        /// <summary>
        /// Checks is outputs addresses are valid.
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="startAddress">The start address.</param>
        /// <param name="endAddress">The end address.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public abstract bool CheckIsOutputAddressValid(VPEcSlaveVm referenceSlave, int startAddress, int endAddress, ref string error);

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Performs app-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Gets the start address of a Modul, SubModul, or Slave
        /// </summary>
        /// <param name="device">The device view model.</param>
        /// <returns></returns>
        protected static int GetEtherCatStartAdressInputs(VPEcSlaveVm device)
        {
            // A module uses its owner's configuration, because module PDOs live in the owning
            // slave's variable data. A top-level slave uses its own configuration.
            var slaveDevice = (EcSlave)(device.OwnerSlave?.Configuration ?? device.Configuration);
            // With no input PDOs the result is 0. This is the same value as a real start at bit 0.
            if (0 < device.CountOfInputPdo)
            {
                // Only PDOs with a sync manager and at least one entry qualify. First throws if
                // none match, and the next line throws if no variable refers to that PDO index.
                var firstPdoIndex = device.InputPdos.First(p => p.Sm != null && p.PdoEntries.Any()).Index;
                var variable = slaveDevice.VariablesData.Variables.First(v => v.PdoIndex == firstPdoIndex);
                // The result is an absolute offset in bits, not in bytes.
                return (int) EcSlaveCfgVariables.CalcAbsoluteBitOffsetOfVariable(variable);
            }
            return 0;
        }

        /// <summary>
        /// Gets the start address of a Modul, SubModul, or Slave
        /// </summary>
        /// <param name="device">The device view model.</param>
        /// <returns></returns>
        protected int GetEtherCatStartAdressOuputs(VPEcSlaveVm device)
        {
            // Same lookup as the input variant. The output PDO filter also requires PDO entries.
            var slaveDevice = (EcSlave)(device.OwnerSlave?.Configuration ?? device.Configuration);
            if (0 < device.CountOfOutputPdo)
            {
                var firstPdoIndex = device.OutputPdos.First(p => p.Sm != null && p.PdoEntries.Any()).Index;
                var variable = slaveDevice.VariablesData.Variables.First(v => v.PdoIndex == firstPdoIndex);
                return (int)EcSlaveCfgVariables.CalcAbsoluteBitOffsetOfVariable(variable);
            }
            return 0;
        }

        /// <summary>
        /// Calculates the io mapping.
        /// </summary>
        protected void CalculateIoMapping()
        {
            // The counter is reset first, so repeated calls do not accumulate. Only Slave entries
            // are counted; modules are not.
            CountOfSlaves = 0;
            foreach (var slave in Slaves)
            {
                if (slave.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave)
                    CountOfSlaves++;
            }

            IoMapping.Calculate();
        }

        /// <summary>
        /// Calcs the size of the input image.
        /// </summary>
        /// <param name="ecBaseConfigSlave">The ec base configuration slave.</param>
        /// <param name="slave">The slave.</param>
        protected static void CalcInputImageSize(EcSlave ecBaseConfigSlave, VPEcSlaveVm slave)
        {
            // The guard tests PdosData.InputPdos, but the loop walks the Information input PDOs.
            // CountOfInputPdo counts every listed PDO, including ones filtered out below.
            if (ecBaseConfigSlave.PdosData.InputPdos != null &&
                ecBaseConfigSlave.PdosData.InputPdos.Any())
            {
                slave.CountOfInputPdo = ecBaseConfigSlave.EniSlave.SlaveConfig.Information.InputPdos.Count;
                uint totalBitLength = 0;
                foreach (var pdo in ecBaseConfigSlave.EniSlave.SlaveConfig.Information.InputPdos)
                {
                    EcDependencySyncManager smDependency;
                    // A PDO counts only if it has a sync manager and that sync manager's
                    // dependency list contains its index. Unassigned PDOs add no size and are not
                    // stored.
                    if (pdo.Sm != null)
                    {
                        smDependency =
                            ecBaseConfigSlave.EniSlave.SlaveConfig.Dependency.ProcessData.SyncManagers.Find(
                                sm => sm.Index == pdo.Sm);
                        if (smDependency != null &&
                            smDependency.PdoList.Any(devObj => devObj.Index == pdo.Index))
                        {
                            totalBitLength += pdo.BitLen;
                            // This appends without clearing, so a repeated call on the same view
                            // model duplicates the PDOs.
                            slave.InputPdos.Add(pdo);
                        }
                    }
                }
                // Bits are rounded up to whole bytes. For example, 12 bits gives 1 + 1 = 2 bytes,
                // and 16 bits gives exactly 2.
                slave.InputImageSize = (int)(totalBitLength / 8) + (totalBitLength % 8 > 0 ? 1 : 0);
                // The packed PDO size starts equal to the image size. Other code may change one
                // independently of the other.
                slave.InputPdosSize = slave.InputImageSize;
            }
        }

        /// <summary>
        /// Calcs the size of the output image.
        /// </summary>
        /// <param name="ecBaseConfigSlave">The ec base configuration slave.</param>
        /// <param name="slave">The slave.</param>
        protected static void CalcOutputImageSize(EcSlave ecBaseConfigSlave, VPEcSlaveVm slave)
        {
            // Unlike the input variant, the guard and the loop both read the Information output
            // PDOs.
            if (ecBaseConfigSlave.EniSlave.SlaveConfig.Information.OutputPdos != null &&
                ecBaseConfigSlave.EniSlave.SlaveConfig.Information.OutputPdos.Any())
            {
                slave.CountOfOutputPdo = ecBaseConfigSlave.EniSlave.SlaveConfig.Information.OutputPdos.Count;
                var totalBitLength = 0;
                foreach (var pdo in ecBaseConfigSlave.EniSlave.SlaveConfig.Information.OutputPdos)
                {
                    EcDependencySyncManager smDependency;
                    if (pdo.Sm != null)
                    {
                        smDependency =
                            ecBaseConfigSlave.EniSlave.SlaveConfig.Dependency.ProcessData.SyncManagers.Find(
                                sm => sm.Index == pdo.Sm);
                        if (smDependency != null &&
                            smDependency.PdoList.Any(devObj => devObj.Index == pdo.Index))
                        {
                            totalBitLength += (int)pdo.BitLen;
                            slave.OutputPdos.Add(pdo);
                        }
                    }
                }
                // Same round-up as for inputs. For example, 9 bits gives 2 bytes.
                slave.OutputImageSize = totalBitLength / 8 + (totalBitLength % 8 > 0 ? 1 : 0);
                slave.OutputPdosSize = slave.OutputImageSize;
            }
        }

        /// <summary>
        /// Updates the slaves ea variables.
        /// </summary>
        /// <param name="slave">The associated ethercat slave.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="variablesCollection">The variables collection.</param>
        public static void UpdateSlavesEaVariables(EcSlave slave, string propertyName,
            VPS7VariableCollection<VPS7HardwareVariable> variablesCollection)
        {
            // A null collection means there are no variables to rename, so nothing is done.
            if (variablesCollection == null)
                return;
            for (int i = 0; i < variablesCollection.Count; i++)
            {
                // The property key is the name, "@", and a decimal index, such as
                // "DeviceEaAddress@3". Index i maps to the variable at position i.
                var propertyI = string.Format("{0}@{1:d}", propertyName, i);
                var customProperty = slave.CustomProperties[propertyI];
                // A missing or empty property keeps the current name or comment.
                if (string.IsNullOrEmpty(customProperty))
                    continue;
                // Only the two names listed here change anything. Any other propertyName builds
                // keys but never writes.
                switch (propertyName)
                {
                    case "DeviceEaAddress":
                        variablesCollection[i].Name = customProperty;
                        break;
                    case "DeviceEaAddressComment":
                        variablesCollection[i].Comment = customProperty;
                        break;
                }
            }
        }

        /// <summary>
        /// Updates the modules ea variables.
        /// </summary>
        /// <param name="moduleCostumProperties">The module costum properties.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="module">The module.</param>
        protected static void UpdateModulesEaVariables(IEcCustomPropertyList moduleCostumProperties, string propertyName,
            VPEcSlaveVm module)
        {
            if (module.S7VariablesCollection == null)
                return;
            for (int i = 0; i < module.S7VariablesCollection.Count; i++)
            {
                // Same key scheme as UpdateSlavesEaVariables, but read from the module's per-slot
                // property list.
                var propertyI = string.Format("{0}@{1:d}", propertyName, i);
                var customProperty = moduleCostumProperties[propertyI];
                if (string.IsNullOrEmpty(customProperty))
                    continue;
                switch (propertyName)
                {
                    case "DeviceEaAddress":
                        module.S7VariablesCollection[i].Name = customProperty;
                        break;
                    case "DeviceEaAddressComment":
                        module.S7VariablesCollection[i].Comment = customProperty;
                        break;
                }
            }
        }

        /// <summary>
        /// Applies the process image identifier.
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="processImageId">The process image identifier.</param>
        /// <param name="isInput">if set to <c>true</c> [is input].</param>
        /// <returns></returns>
        public virtual bool ApplyProcessImageId(VPEcSlaveVm referenceSlave, string processImageId, bool isInput)
        {
            if (referenceSlave == null)
                return false;
            // A slave writes its own properties and cascades the identifier to its modules. A
            // module writes only its own slot entry.
            switch (referenceSlave.SlaveType)
            {
                case VPEcSlaveVm.EVPEcSlaveVmType.Slave:
                {
                    // The view-model configuration is only used to find the live device slave by
                    // bus address. Writes go to that live slave.
                    var slaveConfig = referenceSlave.Configuration as EcSlave;
                    EcSlave ecSlave = null;
                    if (slaveConfig != null)
                    {
                        ecSlave = FindEcSlaveOfConfig(slaveConfig);
                    }
                    if (ecSlave == null)
                        return false;
                    ApplyProcessImageIdForSlave(ecSlave, processImageId, isInput);
                }
                break;
                case VPEcSlaveVm.EVPEcSlaveVmType.Module:
                {

                    // This assumes a module always has OwnerSlave set; a null owner throws here.
                    // The identifier is stored under the module's slot in the owner's properties.
                    var slaveConfig = referenceSlave.OwnerSlave.Configuration as EcSlave;
                    EcSlave ecSlave = null;
                    if (slaveConfig != null)
                    {
                        ecSlave = FindEcSlaveOfConfig(slaveConfig);
                    }

                    if (ecSlave == null)
                        return false;

                    var cP = EcCustomPropertyList.CreateMdpSlavesHelper(ecSlave.CustomProperties,
                        (uint) referenceSlave.Slot);
                    cP[isInput ? "ProcessImageIdInput" : "ProcessImageIdOutput"] =
                        processImageId;
                }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Applies the process image identifier for slave or slave collection (MDP).
        /// </summary>
        /// <param name="ecSlave">The EtherCAT slave.</param>
        /// <param name="processImageId">The process image identifier.</param>
        /// <param name="isInput">if set to <c>true</c> [is input].</param>
        /// <returns></returns>
        public virtual bool ApplyProcessImageIdForSlave(EcSlave ecSlave, string processImageId, bool isInput)
        {
            // The slave's own properties are written first. Then the matching view model, found by
            // NodeId equal to the bus address, is updated.
            ecSlave.CustomProperties[isInput ? "ProcessImageIdInput" : "ProcessImageIdOutput"] =
                processImageId;

            var addressManModelSlave = Slaves.FirstOrDefault(s => s.NodeId == ecSlave.Address);
            if (addressManModelSlave != null)
            {
                if (isInput)
                    addressManModelSlave.InputProcessImageId = processImageId;
                else
                    addressManModelSlave.OutputProcessImageId = processImageId;
            }
            // Only slot modules that have an entry in Slaves are updated. Each gets the same
            // identifier in its slot property list and its view model.
            foreach (var module in ecSlave.EniSlave.MdpData.SlotModulePairs)
            {
                var firstOrDefaultAddrModule = Slaves.FirstOrDefault(s => s.Configuration == module);
                if (firstOrDefaultAddrModule == null) continue;

                var ccP = EcCustomPropertyList.CreateMdpSlavesHelper(ecSlave.CustomProperties, module.Slot.Nr);
                ccP[
                    isInput ? "ProcessImageIdInput" : "ProcessImageIdOutput"] =
                    processImageId;
                if (isInput)
                    firstOrDefaultAddrModule.InputProcessImageId = processImageId;
                else
                    firstOrDefaultAddrModule.OutputProcessImageId = processImageId;
            }
            return true;
        }

        /// <summary>
        /// Checks the is process image identifier valid.
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="processImageId">The process image identifier.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public bool CheckIsApplyProcessImageIdValid(VPEcSlaveVm referenceSlave, string processImageId, ref string error)
        {
            // Only "1" or an empty string is accepted. Empty presumably clears the assignment. A
            // null processImageId throws on Equals.
            if (processImageId.Equals("1") || string.Empty == processImageId)
            {
                return true;
            }
            error = LangMan.GetText(29145);
            return false;
        }

        /// <summary>
        /// Finds the ec slave of config.
        /// </summary>
        /// <param name="slaveConfig">The slave configuration.</param>
        /// <returns></returns>
        protected EcSlave FindEcSlaveOfConfig(EcSlave slaveConfig)
        {
            // Slaves are matched by bus address, so a stale configuration object still resolves to
            // the current device slave.
            return
                EthercatConfiguration.EthercatModelInstance.EthercatDevice.Slaves.FirstOrDefault(
                    s => s.Address == slaveConfig.Address);
        }

        /// <summary>
        /// Checks the size of the process image.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public virtual bool CheckProcessImageSize(int newValue, ref string error)
        {
            var textAllowedRanges = string.Empty;
            // Negative values are rejected before the range list is built, so the message carries
            // no ranges.
            if (newValue < 0)
            {
                error = "Der Wert muss innerhalb eines der folgenden Intervall liegen:";
                return false;
            }

            // Only the input ranges are checked, even for output use. A value passes if it lies
            // inside any range, with both ends inclusive.
            foreach (var inputAddressRange in S7BussystemInputAddressRanges)
            {
                // Each range is appended before it is tested, so a rejection lists every range,
                // each followed by a comma.
                textAllowedRanges += string.Format("{0:d} -> {1:d},", inputAddressRange.StartAddress,
                    inputAddressRange.EndAddress);
                if (newValue < inputAddressRange.StartAddress || newValue > inputAddressRange.EndAddress) continue;
                return true;
            }
            error = "Der Wert muss innerhalb eines der folgenden Intervall liegen:" + textAllowedRanges;
            return false;
        }

        /// <summary>
        /// Finds the slave from variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <returns></returns>
        public VPEcSlaveVm FindSlaveFromProcessVariable(EcSlaveCfgVariables.Variable variable)
        {
            // The variable offset is in bits, and the image fields are in bytes. For example,
            // offset 37 gives byte 4.
            var byteOffest = variable.Offset / 8;
            foreach (var slaveChild in Slaves)
            {
                if (variable.IsInput)
                {
                    // Each range is half-open: start is included and start + size is excluded. A
                    // size of 0 never matches.
                    if (slaveChild.StartAdressInput <= byteOffest &&
                        slaveChild.StartAdressInput + slaveChild.InputImageSize > byteOffest)
                        return slaveChild;

                    // Modules are searched only after their parent fails to match. Modules also
                    // listed in Slaves can match directly in an earlier pass.
                    var firstOrDefault =
                        slaveChild.Modules.Where(
                            slaveVm =>
                                slaveVm.StartAdressInput <= byteOffest &&
                                slaveVm.StartAdressInput + slaveVm.InputImageSize > byteOffest).FirstOrDefault();
                    if (firstOrDefault != null)
                        return firstOrDefault;
                }
                else
                {
                    if (slaveChild.StartAdressOutput <= byteOffest &&
                        slaveChild.StartAdressOutput + slaveChild.OutputImageSize > byteOffest)
                        return slaveChild;

                    var firstOrDefault =
                        slaveChild.Modules.Where(
                            slaveVm =>
                                slaveVm.StartAdressOutput <= byteOffest &&
                                slaveVm.StartAdressOutput + slaveVm.OutputImageSize > byteOffest).FirstOrDefault();
                    if (firstOrDefault != null)
                        return firstOrDefault;
                }

            }
            // Null means no slave or module covers the byte.
            return null;
        }
        #endregion
    }
}
