namespace Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using EcCore;
    using EcEniEngine;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
    using Pelnolia.S7System.S7Variable;

    /// <summary>
    /// The stand Alone Address Manager of the Pelnolia ethercat Master
    /// </summary>
    public class VPEcmEthercatAdressManager : VPEtherCatAdressManagerBase
    {
        #region Fields

        private const uint DefaultByteSize = 64;
        /// <summary>
        /// -1 means no block has been assigned in the current pass, and the free-address search
        /// then starts at the first bus range. CalcAddress resets both fields on every run.
        /// </summary>
        private long _lastAssignedInputEndAddress = LastAssignedAddressInitialValue; // assigned EndAdress of last successfully assigned input address range
        /// <summary>
        /// Unlike the input field, this holds the start of the last output block, not the byte
        /// after it.
        /// </summary>
        private long _lastAssignedOutputEndAddress = LastAssignedAddressInitialValue; // assigned EndAdress of last successfully assigned output address range

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VPEcmEthercatAdressManager"/> class.
        /// </summary>
        /// <param name="ethercatConfiguration">The ethercat configuration.</param>
        public VPEcmEthercatAdressManager(IVPEcmEthercatConfiguration ethercatConfiguration)
        {
            // ByteSize of Bussystem will be Object size, if size greater then use 2048
            ByteSizeBussystem = DefaultByteSize;
            S7InputMaxByteSizeBussystem = 2048;
            S7OutputMaxByteSizeBussystem = 2048;
            EcmEtherCatConfiguration = ethercatConfiguration;
            DeleteAllAddressFlag = false;
            InputImageSize = 0;
            OutputImageSize = 0;
            Slaves = new ObservableCollection<VPEcSlaveVm>();
            IoMapping = new VPEthercatIoMapping { OwnerAdressManager = this };
            IsAdressConfigurationValid = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the ethercat configuration.
        /// </summary>
        /// <value>The ethercat configuration.</value>
        public override IVPEthercatConfiguration EthercatConfiguration
        {
            get { return EcmEtherCatConfiguration; }
        }

        /// <summary>
        /// Gets or sets the stand alone ethercat configuration.
        /// </summary>
        /// <value>The stand alone ethercat configuration.</value>
        public IVPEcmEthercatConfiguration EcmEtherCatConfiguration { get; set; }

        #endregion

        #region Public Override Methods

        /// <summary>
        /// Calcs the address.
        /// </summary>
        public override void CalcAddress()
        {
            // Addresses are recomputed only in Config mode. In other modes the previous result and
            // the validity flag are left untouched.
            if (EthercatConfiguration == null ||
                EthercatConfiguration.EthercatModelInstance.EcMainDialogViewModel.CurrOpMode != EcViewModel.OperationMode.EConfig)
            {
                return;
            }

            // The flag is cleared before the root-slave check, so a device without a root slave is
            // reported invalid rather than keeping an older result.
            IsAdressConfigurationValid = false;
            var ecDevice = EthercatConfiguration.EthercatModelInstance.EthercatDevice;
            if (ecDevice?.RootSlave == null)
            {
                return;
            }

            ecDevice.EniDevice.GetProcessVariables();
            // CheckS7AddressConfiguration assigns this flag outright at the end, and the EtherCAT
            // overlap check can then only clear it.
            IsAdressConfigurationValid = true;
            // Each pass allocates from the start of the bus ranges again. Blocks already saved in
            // CustomProperties are skipped because the free-range checks read them.
            _lastAssignedInputEndAddress = LastAssignedAddressInitialValue;
            _lastAssignedOutputEndAddress = LastAssignedAddressInitialValue;

            // This must run before allocation: the free-range checks read CustomProperties, so
            // anything removed there no longer counts as occupied.
            DeleteCustomPropertiesOfAllSlavesIfConfigured(ecDevice);
            GetOverallAddressRanges();

            Slaves.Clear();
            OutputImageSize = InputImageSize = 0;

            // Each slave is placed before its modules, and devices are handled in device order, so
            // earlier devices get the lower free addresses.
            foreach (var ecSlave in ecDevice.Slaves)
            {
                // calc global imagesize based on slave infos
                var slave = CalcSlaveAddress(ecSlave);

                // add modules
                CalcSlavesModuleAddresses(ecSlave, slave);
            }

            // This runs only after every slave and module has its addresses.
            CalculateIoMapping();

            // The flag is one-shot and affects only the allocations of this pass.
            DeleteAllAddressFlag = false;

            // This overwrites IsAdressConfigurationValid, and the EtherCAT check after it can only
            // turn it false, so both checks must pass.
            CheckS7AddressConfiguration();
            IsAdressConfigurationValid &= CheckEthercatAddressConfiguration();
        }

        /// <summary>
        /// Calcs the slaves module addresses.
        /// </summary>
        /// <param name="ecSlave">The ec slave.</param>
        /// <param name="slave">The slave.</param>
        private void CalcSlavesModuleAddresses(EcSlave ecSlave, VPEcSlaveVm slave)
        {
            // These are the input and output PDOs that a module overrides. Because of the ?.
            // chain, a null InputPdos makes the whole list null and no module is skipped, even
            // when OutputPdos has overridden entries.
            var masterPdos =
                ecSlave.EniSlave.SlaveConfig.Information.InputPdos
                    ?.Where(pdo => pdo.OverwrittenByModule)
                    .Concat(
                        ecSlave.EniSlave.SlaveConfig.Information.OutputPdos
                        ?.Where(pdo => pdo.OverwrittenByModule)
                        ?? Enumerable.Empty<EcInfoPdo>()).ToList();

            foreach (var slot in ecSlave.EniSlave.MdpData.SlotModulePairs)
            {
                var inputPdos = slot.EcSlotModulePair.Data.InputPdos;
                var outputPdos = slot.EcSlotModulePair.Data.OutputPdos;

                if (masterPdos != null)
                {
                    // A module is skipped entirely, with no addresses and no entry in Slaves, when
                    // any of its input or output PDO indexes appears among the overridden PDOs.
                    if (masterPdos.Join(inputPdos, outerPdoKey => outerPdoKey.Index, innerPdoKey => innerPdoKey.Index, (outerPdo, innerPdo) => innerPdo).Any())
                    {
                        // master overwrites pdos of this module
                        continue;
                    }

                    if (masterPdos.Join(outputPdos, outerPdoKey => outerPdoKey.Index, innerPdoKey => innerPdoKey.Index, (outerPdo, innerPdo) => innerPdo).Any())
                    {
                        // master overwirtes pdos of this module
                        continue;
                    }
                }

                var module = new VPEcSlaveVm
                                 {
                                     OwnerSlave = slave,
                                     NodeId = slave.NodeId,
                                     Slot = (int)slot.Slot.Nr,
                                     Name = slot.Name,
                                     Configuration = slot,
                                     S7VariablesCollection = new VPS7VariableCollection<VPS7HardwareVariable>(),
                                     SlaveType = VPEcSlaveVm.EVPEcSlaveVmType.Module
                                 };

                // The helper works over the slave's CustomProperties and the slot number. The
                // free-range checks read module values back through the same helper.
                var helper = EcCustomPropertyList.CreateMdpSlavesHelper(ecSlave.CustomProperties, slot.Slot.Nr);

                // read process image id from config file
                module.InputProcessImageId = helper["ProcessImageIdInput"];
                module.OutputProcessImageId = helper["ProcessImageIdOutput"];

                // Fill Process Image id from old version to new properties
                if (!string.IsNullOrEmpty(helper["ProcessImageId"]))
                {
                    // The single legacy id goes to both directions and is then cleared. The
                    // migration therefore runs only once and overrides any per-direction ids read
                    // above.
                    module.InputProcessImageId = module.OutputProcessImageId = helper["ProcessImageId"];
                    helper["ProcessImageId"] = null;
                }

                // read start addresses from config file
                var manualInterrupt = true;
                var s7StartAdressInput = helper["S7StartAdressInput"];
                var s7StartAdressOutput = helper["S7StartAdressOutput"];
                var diagAdress = helper["S7DiagnosticAdress"];

                // calc input/output data image area
                module.CountOfInputPdo = inputPdos.Count;

                // Only PDOs assigned to a sync manager count toward the image size, while
                // CountOfInputPdo counts all of them.
                foreach (var i in inputPdos.Where(pdo => pdo.Sm != null))
                {
                    // Sizes are taken per PDO, so three 1-bit PDOs take 3 bytes.
                    var bytelen = i.BitLen;
                    if (bytelen > 0)
                    {
                        // This gives whole bytes, truncated: BitLen 16 gives 2 and BitLen 12 gives
                        // 1.
                        bytelen = bytelen / 8;
                    }

                    if (bytelen == 0 && i.BitLen > 0)
                    {
                        // A PDO shorter than a byte still takes one byte: BitLen 1..7 gives 1.
                        bytelen = 1;
                    }

                    module.InputImageSize += (int)bytelen;
                    module.InputPdos.Add(i);
                }

                // PdosSize keeps the EtherCAT-side size used by CheckEthercatAddressConfiguration.
                module.InputPdosSize = module.InputImageSize;
                module.CountOfOutputPdo = outputPdos.Count;
                foreach (var o in outputPdos.Where(pdo => pdo.Sm != null))
                {
                    var bytelen = o.BitLen;
                    if (bytelen > 0)
                    {
                        bytelen = bytelen / 8;
                    }

                    if (bytelen == 0 && o.BitLen > 0)
                    {
                        bytelen = 1;
                    }

                    module.OutputImageSize += (int)bytelen;
                    module.OutputPdos.Add(o);
                }

                module.OutputPdosSize = module.OutputImageSize;

                // Module sizes add to the totals on top of the slave sizes added in
                // CalcSlaveAddress.
                InputImageSize += module.InputImageSize;
                OutputImageSize += module.OutputImageSize;

                // Saved addresses are reused only if every direction that carries data has a saved
                // start; if one is missing, both directions are placed anew. This also keeps
                // int.Parse below from ever seeing an empty string, though a malformed saved value
                // throws.
                if ((string.IsNullOrEmpty(s7StartAdressInput) && module.InputImageSize != 0) ||
                    (string.IsNullOrEmpty(s7StartAdressOutput) && module.OutputImageSize != 0))
                {
                    manualInterrupt = false;
                }

                if (module.InputImageSize > 0)
                {
                    // The EtherCAT offset arrives in bits and is turned into bytes: 208 gives 26,
                    // and zero stays zero. An offset at or beyond MaxInputAddressArea is only
                    // logged and the value is kept.
                    module.StartAdressInput = GetEtherCatStartAdressInputs(module);

                    if (module.StartAdressInput > 0)
                    {
                        module.StartAdressInput = module.StartAdressInput / 8;
                        if (module.StartAdressInput >= EthercatConfiguration.EthercatMasterElement.MaxInputAddressArea)
                        {
                            Logger.LogError(string.Format(LangMan.GetText(29125), slave.Name, LangMan.GetText(2121)));
                        }
                    }

                    // Outside stand-alone mode with no complete saved set, neither branch runs and
                    // the S7 start keeps the value the new module was created with.
                    if (EthercatConfiguration.IsStandAlone && !manualInterrupt)
                    {
                        // Get free S7 Input Address from process image
                        module.S7StartAdressInput = GetNextFreeS7InputAddress(module.InputImageSize, (int)_lastAssignedInputEndAddress);
                    }
                    else if (manualInterrupt)
                    {
                        // Saved values are taken as they are. Range and overlap problems are
                        // reported by CheckS7AddressConfiguration at the end of CalcAddress.
                        module.S7StartAdressInput = int.Parse(s7StartAdressInput);
                    }

                    GetModuleHwVariables(module, module.InputPdos);
                    // The end is inclusive: start 100 and size 4 give 103.
                    module.S7EndAdressInput = module.S7StartAdressInput + module.InputImageSize - 1;
                }
                else
                {
                    // Directions without data get zero start and end; the range and overlap checks
                    // skip them by their zero image size.
                    module.StartAdressInput = 0;
                    module.S7StartAdressInput = 0;
                    module.S7EndAdressInput = 0;
                }

                if (module.OutputImageSize > 0)
                {
                    module.StartAdressOutput = GetEtherCatStartAdressOuputs(module);

                    if (module.StartAdressOutput > 0)
                    {
                        module.StartAdressOutput = module.StartAdressOutput / 8;
                        if (module.StartAdressOutput >= EthercatConfiguration.EthercatMasterElement.MaxOutputAddressArea)
                        {
                            Logger.LogError(string.Format(LangMan.GetText(29125), slave.Name, LangMan.GetText(2121)));
                        }
                    }

                    if (EthercatConfiguration.IsStandAlone && !manualInterrupt)
                    {
                        // Get free S7 Output Address from process image                            
                        module.S7StartAdressOutput = GetNextFreeS7OutputAddress(module.OutputImageSize, (int)_lastAssignedOutputEndAddress);
                    }
                    else if (manualInterrupt)
                    {
                        module.S7StartAdressOutput = int.Parse(s7StartAdressOutput);
                    }

                    GetModuleHwVariables(module, module.OutputPdos);
                    module.S7EndAdressOutput = module.S7StartAdressOutput + module.OutputImageSize - 1;
                }
                else
                {
                    module.StartAdressOutput = 0;
                    module.S7StartAdressOutput = 0;
                    module.S7EndAdressOutput = 0;
                }

                // Update Variables with new process image addresses
                UpdateModulesEaVariables(helper, "DeviceEaAddress", module);
                UpdateModulesEaVariables(helper, "DeviceEaAddressComment", module);

                // DiagnosticAddress
                if (module.InputImageSize > 0)
                {
                    // The diagnostic address reuses the input start (type 2), else the output
                    // start (type 3). Only a module without data gets a separate address (type 1).
                    module.S7DiagnosticAdressType = 2;
                    module.S7DiagnosticAdress = (uint)module.S7StartAdressInput;
                }
                else if (module.OutputImageSize > 0)
                {
                    module.S7DiagnosticAdressType = 3;
                    module.S7DiagnosticAdress = (uint)module.S7StartAdressOutput;
                }
                else
                {
                    // A saved address is reused if present. uint.Parse throws on a malformed value
                    // here, whereas slaves fall back to a search.
                    module.S7DiagnosticAdressType = 1;

                    // get the freest byte (highest free offset)
                    module.S7DiagnosticAdress = !string.IsNullOrEmpty(diagAdress) ? uint.Parse(diagAdress) : this.GetNextFreeDiagnosticAddress();
                }

                // update modul imagesize, start address -> save to ecSlave CustomProperties
                if (module.InputImageSize != 0)
                {
                    // This must be saved before the next slave or module is placed. The free-range
                    // checks read only CustomProperties, so a block not saved here would be handed
                    // out again. Directions without data keep any value saved earlier.
                    helper["S7StartAdressInput"] = module.S7StartAdressInput.ToString(CultureInfo.InvariantCulture);
                    helper["S7EndAdressInput"] = module.S7EndAdressInput.ToString(CultureInfo.InvariantCulture);
                }

                if (module.OutputImageSize != 0)
                {
                    helper["S7StartAdressOutput"] = module.S7StartAdressOutput.ToString(CultureInfo.InvariantCulture);
                    helper["S7EndAdressOutput"] = module.S7EndAdressOutput.ToString(CultureInfo.InvariantCulture);
                }

                // Only a module with its own diagnostic address saves it; the type below is always
                // saved.
                if (module.IsDiagnosticAddress)
                {
                    helper["S7DiagnosticAdress"] = module.S7DiagnosticAdress.ToString(CultureInfo.InvariantCulture);
                }

                helper["S7VirtualLogicAddressType"] = module.S7DiagnosticAdressType.ToString(CultureInfo.InvariantCulture);
                // The module goes to its owner and to the flat Slaves list, directly after its
                // slave, for the checks at the end of CalcAddress.
                slave.Modules.Add(module);
                Slaves.Add(module);
            }
        }

        /// <summary>
        /// Calcs the slave address.
        /// </summary>
        /// <param name="ecSlave">The ec slave.</param>
        /// <returns>The Vm <see cref="VPEcSlaveVm"/>.</returns>
        private VPEcSlaveVm CalcSlaveAddress(EcSlave ecSlave)
        {
            var tmpSlave = ecSlave;

            var slave = new VPEcSlaveVm
            {
                NodeId = (int)ecSlave.Address,
                Name = ecSlave.Name,
                Configuration = ecSlave,
                SlaveType = VPEcSlaveVm.EVPEcSlaveVmType.Slave,
                S7VariablesCollection = new VPS7VariableCollection<VPS7HardwareVariable>(),
                IsEbusSlave =
                    ecSlave.Ports.Any(
                        physic => physic.Type == EcSlave.SlavePort.PortType.EEbus && physic.Name == EcSlave.SlavePort.PortName.EPortA),
            };

            // The slave is added before its modules, so Slaves lists each slave followed by its
            // modules.
            Slaves.Add(slave);

            var manualInterrupt = true;
            var s7StartAdressInput = ecSlave.CustomProperties["S7StartAdressInput"];
            var s7StartAdressOutput = ecSlave.CustomProperties["S7StartAdressOutput"];
            var diagAdress = ecSlave.CustomProperties["S7DiagnosticAdress"];

            // read process image id from config file
            slave.InputProcessImageId = ecSlave.CustomProperties["ProcessImageIdInput"];
            slave.OutputProcessImageId = ecSlave.CustomProperties["ProcessImageIdOutput"];

            // Fill Process Image id from old version to new properties
            if (!string.IsNullOrEmpty(ecSlave.CustomProperties["ProcessImageId"]))
            {
                slave.InputProcessImageId = slave.OutputProcessImageId = ecSlave.CustomProperties["ProcessImageId"];
                ecSlave.CustomProperties["ProcessImageId"] = null;
            }

            // calc input/output data image area
            CalcInputImageSize(tmpSlave, slave);
            CalcOutputImageSize(tmpSlave, slave);

            InputImageSize += slave.InputImageSize;
            OutputImageSize += slave.OutputImageSize;

            var isStartAddressInputMissing =
                string.IsNullOrEmpty(s7StartAdressInput) && slave.InputImageSize != 0;

            var isStartAddressOutputMissing =
                string.IsNullOrEmpty(s7StartAdressOutput) && slave.OutputImageSize != 0;

            // A slave with no saved properties at all is always placed anew. The same rule as for
            // modules applies otherwise: one missing start for a direction with data reallocates
            // both.
            if (!ecSlave.CustomProperties.Keys.Any()
                || isStartAddressInputMissing || isStartAddressOutputMissing)
            {
                manualInterrupt = false;
            }

            if (slave.InputImageSize > 0)
            {
                slave.StartAdressInput = GetEtherCatStartAdressInputs(slave);

                // This is the same bit-to-byte conversion and limit logging as for modules.
                if (slave.StartAdressInput > 0)
                {
                    slave.StartAdressInput = slave.StartAdressInput / 8;
                    if (slave.StartAdressInput >= EthercatConfiguration.EthercatMasterElement.MaxInputAddressArea)
                    {
                        Logger.LogError(string.Format(LangMan.GetText(29125), slave.Name, LangMan.GetText(2121)));
                    }
                }

                // Unlike modules, slaves are placed whether or not the configuration is
                // stand-alone.
                if (!manualInterrupt)
                {
                    // Sets the free S7 Input Address from Modules Process image to Slave (into non-used areas)
                    slave.S7StartAdressInput = GetNextFreeS7InputAddress(slave.InputImageSize, (int)_lastAssignedInputEndAddress);
                }
                else if (manualInterrupt)
                {
                    slave.S7StartAdressInput = int.Parse(s7StartAdressInput);
                }

                GetModuleHwVariables(slave, slave.InputPdos);
                slave.S7EndAdressInput = slave.S7StartAdressInput + slave.InputImageSize - 1;
            }
            else
            {
                slave.StartAdressInput = 0;
                slave.S7StartAdressInput = 0;
                slave.S7EndAdressInput = 0;
            }

            if (slave.OutputImageSize > 0)
            {
                slave.StartAdressOutput = GetEtherCatStartAdressOuputs(slave);

                if (slave.StartAdressOutput > 0)
                {
                    slave.StartAdressOutput = slave.StartAdressOutput / 8;
                    if (slave.StartAdressOutput >= EthercatConfiguration.EthercatMasterElement.MaxOutputAddressArea)
                    {
                        Logger.LogError(string.Format(LangMan.GetText(29125), slave.Name, LangMan.GetText(2121)));
                    }
                }

                if (!manualInterrupt)
                {
                    // Sets the free S7 Output Address from Modules Process image to Slave (into non-used areas)
                    slave.S7StartAdressOutput = GetNextFreeS7OutputAddress(slave.OutputImageSize, (int)_lastAssignedOutputEndAddress);
                }
                else if (manualInterrupt)
                {
                    slave.S7StartAdressOutput = int.Parse(s7StartAdressOutput);
                }

                GetModuleHwVariables(slave, slave.OutputPdos);
                slave.S7EndAdressOutput = slave.S7StartAdressOutput + slave.OutputImageSize - 1;
            }
            else
            {
                slave.StartAdressOutput = 0;
                slave.S7StartAdressOutput = 0;
                slave.S7EndAdressOutput = 0;
            }

            // Update Variables with new process image addresses
            UpdateSlavesEaVariables(ecSlave, "DeviceEaAddress", slave.S7VariablesCollection);
            UpdateSlavesEaVariables(ecSlave, "DeviceEaAddressComment", slave.S7VariablesCollection);

            // DiagnosticAddress
            if (slave.InputImageSize > 0 && slave.OutputImageSize > 0)
            {
                // take input or output diagnostic address, which one is freest?
                slave.S7DiagnosticAdress = (uint)Math.Min(slave.S7StartAdressInput, slave.S7StartAdressOutput);
                // With both directions present, the lower start wins and a tie counts as Input.
                // Input 20 and output 8 give 8 as Output.
                slave.S7DiagnosticAdressType =
                    slave.S7DiagnosticAdress == slave.S7StartAdressInput ? (int)VPEcSlaveVm.EVirtualLogicAddressType.Input : (int)VPEcSlaveVm.EVirtualLogicAddressType.Output;
            }
            else if (slave.InputImageSize <= 0 && slave.OutputImageSize <= 0)
            {
                slave.S7DiagnosticAdressType = 1;
                // A saved value that does not parse falls back to a newly found address.
                if (int.TryParse(diagAdress, out var diagAdressTest))
                {
                    slave.S7DiagnosticAdress = (uint)diagAdressTest;
                }
                else
                {
                    slave.S7DiagnosticAdress = GetNextFreeDiagnosticAddress();
                }
            }
            else if (slave.InputImageSize > 0)
            {
                slave.S7DiagnosticAdressType = (int)VPEcSlaveVm.EVirtualLogicAddressType.Input;
                slave.S7DiagnosticAdress = (uint)slave.S7StartAdressInput;
            }
            else
            {
                slave.S7DiagnosticAdressType = (int)VPEcSlaveVm.EVirtualLogicAddressType.Output;
                slave.S7DiagnosticAdress = (uint)slave.S7StartAdressOutput;
            }

            // update slave imagesize, start address -> save to ecSlave CustomProperties
            if (slave.InputImageSize != 0)
            {
                // This must be saved before the slave's modules and the next slave are placed,
                // because the free-range searches read only CustomProperties. Start and end are
                // always written as a pair.
                ecSlave.CustomProperties["S7StartAdressInput"] = slave.S7StartAdressInput.ToString(CultureInfo.InvariantCulture);
                ecSlave.CustomProperties["S7EndAdressInput"] = slave.S7EndAdressInput.ToString(CultureInfo.InvariantCulture);
            }

            if (slave.OutputImageSize != 0)
            {
                ecSlave.CustomProperties["S7StartAdressOutput"] = slave.S7StartAdressOutput.ToString(CultureInfo.InvariantCulture);
                ecSlave.CustomProperties["S7EndAdressOutput"] = slave.S7EndAdressOutput.ToString(CultureInfo.InvariantCulture);
            }

            // This is always saved for slaves, unlike modules, so the free-range checks see every
            // slave's diagnostic address according to its saved type.
            ecSlave.CustomProperties["S7DiagnosticAdress"] = slave.S7DiagnosticAdress.ToString(CultureInfo.InvariantCulture);
            ecSlave.CustomProperties["S7VirtualLogicAddressType"] = slave.S7DiagnosticAdressType.ToString(CultureInfo.InvariantCulture);

            return slave;
        }

        /// <summary>
        /// Returns the next free diagnostic address in the current configuration.
        /// </summary>
        /// <returns>
        /// the free diagnostic address
        /// </returns>
        private uint GetNextFreeDiagnosticAddress()
        {
            // The search runs downward from the highest input address, so the diagnostic address
            // lands at the top of the input area.
            uint address = S7EndAdressBussystemInput;
            while (0 < address)
            {
                string slaveName;
                // The range passed is (address, address - 1), with start above end. The overlap
                // test then matches only when a saved range holds address or address - 1, so both
                // bytes must be free. Example: input end 2047, with 2047 in use and 2045..2046
                // free, returns 2046.
                if (CheckIsInputAddressRangeFree((int)address, (int)address - 1, out slaveName))
                {
                    return address;
                }

                address--;
            }

            // If no free pair is found, the loop ends at 0, which is returned without being
            // checked.
            return address;            
        }

        /// <summary>
        /// Gets the module hw variables.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="pdos">The pdos.</param>
        private void GetModuleHwVariables(VPEcSlaveVm module, IEnumerable<EcInfoPdo> pdos)
        {
            foreach (var pdo in pdos)
            {
                VPEtherCatHwVariablesManager.GenerateDefaultVariablesForComponent(module, pdo);
            }
        }

        /// <summary>
        /// Takes the component's image sizes from the slave's process data, as the S7 address
        /// manager does.
        /// </summary>
        public override void UpdateComponentsImageSize(EcSlave slave, VPSystem.VPObjects.Bus.VPBusComponent component)
        {
            var tempSlave = new VPEcSlaveVm();
            CalcInputImageSize(slave, tempSlave);
            CalcOutputImageSize(slave, tempSlave);
            component.ByteSizeInput = tempSlave.InputImageSize;
            component.BitSizeInput = component.ByteSizeInput * 8;
            component.ByteSizeOutput = tempSlave.OutputImageSize;
            component.BitSizeOutput = component.ByteSizeOutput * 8;
        }

        /// <summary>
        /// A standalone master has no S7 bus components whose addresses it configures.
        /// </summary>
        public override bool UpdateBusComponentAddressConfiguration(VPSystem.VPObjects.Bus.IVPBusComponent busComponent)
        {
            return false;
        }

        /// <summary>
        /// Checks the first input S7 address found.
        /// </summary>
        /// <param name="referenceSlave">The referenceSlave<see cref="ISlave" />.</param>
        /// <param name="startAddress">The start address input.</param>
        /// <param name="endAddress">The end address input.</param>
        /// <param name="error">The error<see cref="string" />.</param>
        /// <returns>error message<see cref="bool" />.</returns>
        public override bool CheckIsInputAddressValid(VPEcSlaveVm referenceSlave, int startAddress, int endAddress, ref string error)
        {
            // The checks run in this order: inside the bus ranges, not straddling the image end,
            // then free. The reference slave's own saved block counts as taken, so the two
            // fallbacks below test only the part outside it.
            if (referenceSlave == null)
            {
                return false;
            }

            // check address is in range
            if (CheckIsInputAddressInValidRange(startAddress, endAddress))
            {
                if (CheckAddressOverrunExceedImage(startAddress, endAddress, true))
                {
                    // warning: address exceeds image
                    error = string.Format(LangMan.GetText(29147), referenceSlave.Name, InputProcessImageSize);
                    return false;
                }

                // check area has already been used by other slaves
                string slaveName;
                if (CheckIsInputAddressRangeFree(startAddress, endAddress, out slaveName))
                {
                    return true;
                }

                // Here the new block starts below the old one and runs into it, so only the part
                // below is tested. Old 10..17, size 8, new start 6: tests 6..9.
                if (IsInRange(startAddress + referenceSlave.InputImageSize, referenceSlave.S7StartAdressInput, referenceSlave.S7EndAdressInput))
                {
                    if (CheckIsInputAddressRangeFree(startAddress, referenceSlave.S7StartAdressInput - 1, out slaveName))
                    {
                        return true;
                    }
                }
                else if (IsInRange(startAddress, referenceSlave.S7StartAdressInput, referenceSlave.S7EndAdressInput))
                {
                    // Here the new start lies inside the old block, so only the tail beyond it is
                    // tested. Old 10..17, size 8, new start 14: length 4, tests 18..21.
                    var length = startAddress + referenceSlave.InputImageSize - 1 - referenceSlave.S7EndAdressInput;
                    if (CheckIsInputAddressRangeFree(
                        referenceSlave.S7EndAdressInput + 1,
                        referenceSlave.S7EndAdressInput + length,
                        out slaveName))
                    {
                        return true;
                    }
                }

                // slaveName comes from the last free-range check that ran.
                error = string.Format(LangMan.GetText(29033), slaveName);
            }
            else
            {
                error = LangMan.GetText(29019);
            }

            return false;
        }

        /// <summary>
        /// Checks the first output S7 address found.
        /// </summary>
        /// <param name="referenceSlave">The referenceSlave<see cref="ISlave" />.</param>
        /// <param name="startAddress">The start address output.</param>
        /// <param name="endAddress">The end address output.</param>
        /// <param name="error">The error.</param>
        /// <returns>error message<see cref="bool" />.</returns>
        public override bool CheckIsOutputAddressValid(VPEcSlaveVm referenceSlave, int startAddress, int endAddress, ref string error)
        {
            if (referenceSlave == null)
            {
                return false;
            }

            // check address is in range
            if (CheckIsOutputAddressInValidRange(startAddress, endAddress))
            {
                if (CheckAddressOverrunExceedImage(startAddress, endAddress, false))
                {
                    // warning: address exceeds image
                    error = string.Format(LangMan.GetText(29148), referenceSlave.Name, OutputProcessImageSize);
                    return false;
                }

                // check area has already been used by other slaves
                string slaveName;
                if (CheckIsOutputAddressRangeFree(startAddress, endAddress, out slaveName))
                {
                    return true;
                }

                if (IsInRange(startAddress + referenceSlave.OutputImageSize, referenceSlave.S7StartAdressOutput, referenceSlave.S7EndAdressOutput))
                {
                    if (CheckIsOutputAddressRangeFree(startAddress, referenceSlave.S7StartAdressOutput - 1, out slaveName))
                    {
                        return true;
                    }
                }
                else if (IsInRange(startAddress, referenceSlave.S7StartAdressOutput, referenceSlave.S7EndAdressOutput))
                {
                    // The tail end is computed directly as start + size - 1. Old 10..17, size 8,
                    // new start 14 tests 18..21, as in the input variant.
                    if (CheckIsOutputAddressRangeFree(
                        referenceSlave.S7EndAdressOutput + 1,
                        startAddress + referenceSlave.OutputImageSize - 1,
                        out slaveName))
                    {
                        return true;
                    }
                }

                error = string.Format(LangMan.GetText(29033), slaveName);
            }
            else
            {
                error = LangMan.GetText(29020);
            }

            return false;
        }

        /// <summary>
        /// Sets the configured slaves/modules to use the new input address.
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="startAddress">The start address.</param>
        /// <param name="isDiagnostic">A value whether the adress is diagnostic address or not</param>
        /// <returns>
        /// true on success otherwise false
        /// </returns>
        public override bool ApplyNewInputAddress(VPEcSlaveVm referenceSlave, uint startAddress, bool isDiagnostic = false)
        {
            if (referenceSlave == null)
            {
                return false;
            }

            // The new start is written to the saved properties, and CalcAddress rebuilds
            // everything from them. It holds only if every direction with data already has a saved
            // start; otherwise the slave is placed anew. A written diagnostic address is read back
            // only for a slave without input or output data.
            if (referenceSlave.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave
                && referenceSlave.Configuration is EcSlave slave)
            {
                // get configuration master slave object
                var tmpSlave = FindEcSlaveOfConfig(slave);
                // If the view model's configuration maps to no slave in the configuration, nothing
                // is written.
                if (tmpSlave == null)
                {
                    return false;
                }

                var strVal = startAddress.ToString(CultureInfo.InvariantCulture);
                if (!isDiagnostic)
                {
                    tmpSlave.CustomProperties["S7StartAdressInput"] = strVal;
                }
                else
                {
                    tmpSlave.CustomProperties["S7DiagnosticAdress"] = strVal;
                }

                // recalc addresses
                CalcAddress();
                return true;
            }

            // For a module, isDiagnostic is ignored, and a module without a saved input start is
            // rejected.
            if (referenceSlave.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Module)
            {
                var ownerSlave = referenceSlave.OwnerSlave.Configuration;
                if (ownerSlave != null)
                {
                    var tmpSlave = FindEcSlaveOfConfig(ownerSlave as EcSlave);
                    if (tmpSlave != null)
                    {
                        var helper = EcCustomPropertyList.CreateMdpSlavesHelper(tmpSlave.CustomProperties, (uint)referenceSlave.Slot);
                        if (!string.IsNullOrEmpty(helper["S7StartAdressInput"]))
                        {
                            var strVal = startAddress.ToString(CultureInfo.InvariantCulture);
                            helper["S7StartAdressInput"] = strVal;

                            // recalc addresses
                            CalcAddress();
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the configured slaves/modules to use the new output address.
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="startAddress">The start address.</param>
        /// <returns>
        /// true on success otherwise false
        /// </returns>
        public override bool ApplyNewOutputAddress(VPEcSlaveVm referenceSlave, uint startAddress)
        {
            if (referenceSlave != null && referenceSlave.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave
                && referenceSlave.Configuration is EcSlave slave)
            {
                // get configuration master slave object
                var tmpSlave = FindEcSlaveOfConfig(slave);
                if (tmpSlave == null)
                {
                    return false;
                }

                var strVal = startAddress.ToString(CultureInfo.InvariantCulture);
                tmpSlave.CustomProperties["S7StartAdressOutput"] = strVal;

                // recalc addresses
                CalcAddress();
                return true;
            }

            // The ?. also covers a null referenceSlave here, since the first branch was skipped.
            if (referenceSlave?.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Module &&
                referenceSlave.OwnerSlave.Configuration is EcSlave)
            {
                var tmpSlave = FindEcSlaveOfConfig(referenceSlave.OwnerSlave.Configuration as EcSlave);
                if (tmpSlave != null)
                {
                    var helper = EcCustomPropertyList.CreateMdpSlavesHelper(tmpSlave.CustomProperties, (uint)referenceSlave.Slot);

                    // only if fieldbus module - modules have no start address
                    if (!string.IsNullOrEmpty(helper["S7StartAdressOutput"]))
                    {
                        var strVal = startAddress.ToString(CultureInfo.InvariantCulture);
                        helper["S7StartAdressOutput"] = strVal;

                        // recalc addresses
                        CalcAddress();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Check S7 address configuration
        /// </summary>
        private void CheckS7AddressConfiguration()
        {
            // route all Slaves and Modules
            var s7AddressConfigurationIsValid = true;

            // check if any diagnostic addresses are double used
            var diagnosticAddress = new Dictionary<uint, VPEcSlaveVm>(Slaves.Count);
            // Each diagnostic address may be used only once. The first holder is kept in the
            // dictionary and each later one is logged against it.
            foreach (var currentSlave in Slaves)
            {
                if (currentSlave != null)
                {
                    if (currentSlave.IsDiagnosticAddress)
                    {
                        if (diagnosticAddress.ContainsKey(currentSlave.S7DiagnosticAdress))
                        {
                            EcResources.Logger.LogManager.GlobalLogger.LogError(
                                LangMan[29025].Text + ": " + CreateSlaveLocationInfoString(currentSlave) + " - " + CreateSlaveLocationInfoString(diagnosticAddress[currentSlave.S7DiagnosticAdress]));
                            s7AddressConfigurationIsValid = false;
                        }
                        else
                        {
                            diagnosticAddress.Add(currentSlave.S7DiagnosticAdress, currentSlave);
                        }
                    }

                    s7AddressConfigurationIsValid &= CheckSlaveAddressRange(currentSlave);

                    // check slaves/modules/logic mix mixed addresses                        
                    var slave = currentSlave;
                    // Every ordered pair is checked, so each pair is visited twice.
                    // OverlappSlaveS7Addresses only tests slave1's ends inside slave2, and the
                    // reverse order catches a block that fully contains another. The
                    // non-short-circuit & keeps logging every clash after the first.
                    s7AddressConfigurationIsValid &=

                        // perform given operation on the first s7_input_start_address and s7_input_end_address and the second s7_input_start_address and s7_input_end_address of the slaves/modules/logic's image sizes
                        this.Slaves
                            .Where(slave2 => !ReferenceEquals(slave, slave2))
                            .Aggregate(
                                s7AddressConfigurationIsValid,
                                (current, slave2) => current & OverlappSlaveS7Addresses(currentSlave, slave2));
                }
            }

            // This replaces, rather than combines with, the value set in CalcAddress.
            IsAdressConfigurationValid = s7AddressConfigurationIsValid;
        }

        private bool CheckEthercatAddressConfiguration()
        {
            // route all Slaves and Modules
            var ethercatAddressConfigurationIsValid = true;
            foreach (var currentSlave in Slaves)
            {
                // check slaves/modules/logic mix mixed addresses                        
                var slave = currentSlave;
                // This uses the same pairwise scheme, applied to EtherCAT byte offsets and PDO
                // sizes.
                ethercatAddressConfigurationIsValid &=

                    // perform given operation on the first s7_input_start_address and s7_input_end_address and the second s7_input_start_address and s7_input_end_address of the slaves/modules/logic's image sizes
                    this.Slaves
                        .Where(slave2 => !ReferenceEquals(slave, slave2))
                        .Aggregate(
                            ethercatAddressConfigurationIsValid,
                            (current, slave2) => current & OverlappSlaveEcAddresses(currentSlave, slave2));
            }

            return ethercatAddressConfigurationIsValid;
        }

        private bool CheckSlaveAddressRange(VPEcSlaveVm currentSlave)
        {
            var s7AddressConfigurationIsValid = true;
            var slaveLocationInfo = CreateSlaveLocationInfoString(currentSlave);
            // Directions without data are not range-checked.
            if (currentSlave.InputImageSize != 0
                && !CheckIsInputAddressInValidRange(
                    currentSlave.S7StartAdressInput,
                    currentSlave.S7EndAdressInput))
            {
                Logger.LogError(string.Format("{0}: {1}", LangMan[29019].Text, slaveLocationInfo));
                s7AddressConfigurationIsValid = false;
            }

            if (currentSlave.OutputImageSize != 0
                && !CheckIsOutputAddressInValidRange(
                    currentSlave.S7StartAdressOutput,
                    currentSlave.S7EndAdressOutput))
            {
                Logger.LogError(string.Format("{0}: {1}", LangMan[29020].Text, slaveLocationInfo));
                s7AddressConfigurationIsValid = false;
            }

            if (currentSlave.IsDiagnosticAddress)
            {
                var notInList = false;
                // A diagnostic address must lie inside an input range, whatever its type.
                foreach (var range in this.S7BussystemInputAddressRanges)
                {
                    var startAddress = (int)range.StartAddress;
                    var endAddress = (int)range.EndAddress;
                    if (IsInRange((int)currentSlave.S7DiagnosticAdress, startAddress, endAddress))
                    {
                        // found
                        notInList = true;
                        break;
                    }
                }

                // notInList is set true when the address is found, so this branch is the not-found
                // case.
                if (notInList == false)
                {
                    Logger.LogError(string.Format("{0}: {1}", LangMan[29021].Text, slaveLocationInfo));
                    s7AddressConfigurationIsValid = false;
                }
            }

            return s7AddressConfigurationIsValid;
        }

        /// <summary>
        /// Determines whether [is in outputrange] [the specified start address].
        /// </summary>
        /// <param name="startAddress">The start address.</param>
        /// <param name="endAddress">The end address.</param>
        /// <returns>
        ///   <c>true</c> if [is in outputrange] [the specified start address]; otherwise, <c>false</c>.
        /// </returns>
        private bool CheckIsOutputAddressInValidRange(int startAddress, int endAddress)
        {
            var result = false;

            foreach (var range in this.S7BussystemOutputAddressRanges)
            {
                var tmpBussystemStartAddress = (int)range.StartAddress;
                var tmpBussystemEndAddress = (int)range.EndAddress;

                var gapFilled = 0;
                // A block may start in one bus range and end in the next if that range follows
                // with no gap (its start minus the previous end is at most 1). With ranges 0..99
                // and 100..199, 90..110 passes and 90..210 fails.
                if (IsInRange(startAddress, tmpBussystemStartAddress, tmpBussystemEndAddress))
                {
                    if (IsInRange(endAddress, tmpBussystemStartAddress, tmpBussystemEndAddress))
                    {
                        // found
                        result = true;
                        break;
                    }

                    if (IsInRange(endAddress, tmpBussystemStartAddress, tmpBussystemEndAddress))
                    {
                        // found
                        result = true;
                        break;
                    }

                    // Search free gap
                    gapFilled++;
                    var gapEndAddressFound = false;
                    for (var i = gapFilled; i < this.S7BussystemOutputAddressRanges.Count; i++)
                    {
                        // Reached a gap
                        if (this.S7BussystemOutputAddressRanges[i].StartAddress - tmpBussystemEndAddress > 1)
                        {
                            break;
                        }

                        if (this.S7BussystemOutputAddressRanges[i].EndAddress >= endAddress)
                        {
                            // found
                            gapEndAddressFound = true;
                            break;
                        }
                    }

                    if (gapEndAddressFound)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if image input address range is in valid range
        /// </summary>
        /// <param name="startAddress">The start address.</param>
        /// <param name="endAddress">The end address.</param>
        /// <returns>
        ///   <c>true</c> if [is in valid image ranges] [the specified start address]; otherwise, <c>false</c>.
        /// </returns>
        private bool CheckIsInputAddressInValidRange(int startAddress, int endAddress)
        {
            var result = false;

            var gapFilled = 0;
            foreach (var range in this.S7BussystemInputAddressRanges)
            {
                var tmpBussystemStartAddress = (int)range.StartAddress;
                var tmpBussystemEndAddress = (int)range.EndAddress;

                // This uses the same spanning rule as the output check: 90..110 passes with ranges
                // 0..99 and 100..199.
                if (IsInRange(startAddress, tmpBussystemStartAddress, tmpBussystemEndAddress))
                {
                    if (IsInRange(endAddress, tmpBussystemStartAddress, tmpBussystemEndAddress))
                    {
                        // found
                        result = true;
                        break;
                    }

                    // Search free gap
                    gapFilled++;
                    var gapEndAddressFound = false;
                    for (var i = gapFilled; i < this.S7BussystemInputAddressRanges.Count; i++)
                    {
                        // Reached a gap
                        if (this.S7BussystemInputAddressRanges[i].StartAddress - tmpBussystemEndAddress > 1)
                        {
                            break;
                        }

                        if (this.S7BussystemInputAddressRanges[i].EndAddress >= endAddress)
                        {
                            // found
                            gapEndAddressFound = true;
                            break;
                        }
                    }

                    if (gapEndAddressFound)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the overall address ranges.
        /// </summary>
        private void GetOverallAddressRanges()
        {
            // With no ranges, the bounds from an earlier pass, or their defaults, stay in place.
            if (S7BussystemInputAddressRanges.Count != 0)
            {
                S7StartAdressBussystemInput = (uint)S7BussystemInputAddressRanges.Min(range => range.StartAddress);
                S7EndAdressBussystemInput = (uint)S7BussystemInputAddressRanges.Max(range => range.EndAddress);
            }

            if (S7BussystemOutputAddressRanges.Count != 0)
            {
                S7StartAdressBussystemOutput = (uint)S7BussystemOutputAddressRanges.Min(range => range.StartAddress);
                S7EndAdressBussystemOutput = (uint)S7BussystemOutputAddressRanges.Max(range => range.EndAddress);
            }
        }

        /// <summary>
        /// Overlapps the slave S7 addresses.
        /// </summary>
        /// <param name="slave1">The slave1.</param>
        /// <param name="slave2">The slave2.</param>
        /// <returns>
        /// <c>true</c> if the S7 addresses do not overlap, <c>false</c> otherwise
        /// </returns>
        private static bool OverlappSlaveS7Addresses(VPEcSlaveVm slave1, VPEcSlaveVm slave2)
        {
            var s7AddressConfigurationIsValid = true;

            var slaveLocationInfo = new[] { CreateSlaveLocationInfoString(slave1), CreateSlaveLocationInfoString(slave2) };

            if (slave1.InputImageSize != 0
                && slave2.InputImageSize != 0)
            {
                // This test is one-sided: only slave1's start and end are tested inside slave2.
                // The callers run both orders, so containment is caught as well.
                if (IsInRange(slave1.S7StartAdressInput, slave2.S7StartAdressInput, slave2.S7EndAdressInput)
                    || IsInRange(slave1.S7EndAdressInput, slave2.S7StartAdressInput, slave2.S7EndAdressInput))
                {
                    Logger.LogError(string.Format("{0}: {1} - {2}", LangMan[29022].Text, slaveLocationInfo[0], slaveLocationInfo[1]));
                    s7AddressConfigurationIsValid = false;
                }
            }

            if (slave1.OutputImageSize != 0
                && slave2.OutputImageSize != 0)
            {
                if (IsInRange(slave1.S7StartAdressOutput, slave2.S7StartAdressOutput, slave2.S7EndAdressOutput)
                    || IsInRange(slave1.S7EndAdressOutput, slave2.S7StartAdressOutput, slave2.S7EndAdressOutput))
                {
                    Logger.LogError(string.Format("{0}: {1} - {2}", LangMan[29023].Text, slaveLocationInfo[0], slaveLocationInfo[1]));
                    s7AddressConfigurationIsValid = false;
                }
            }

            if (slave1.IsDiagnosticAddress && slave2.InputImageSize != 0)
            {
                // A separate diagnostic address counts as an input byte, so it may not fall inside
                // another device's input block.
                if (IsInRange((int)slave1.S7DiagnosticAdress, slave2.S7StartAdressInput, slave2.S7EndAdressInput))
                {
                    Logger.LogError(string.Format("{0}: {1} - {2}", LangMan[29024].Text, slaveLocationInfo[0], slaveLocationInfo[1]));
                    s7AddressConfigurationIsValid = false;
                }
            }

            return s7AddressConfigurationIsValid;
        }

        private static bool OverlappSlaveEcAddresses(VPEcSlaveVm slave1, VPEcSlaveVm slave2)
        {
            var s7AddressConfigurationIsValid = true;

            var slaveLocationInfo = new[] { CreateSlaveLocationInfoString(slave1), CreateSlaveLocationInfoString(slave2) };

            // EtherCAT block ends are inclusive: start 26 and PdosSize 4 give 26..29.
            var endAddressInput = slave2.StartAdressInput + slave2.InputPdosSize - 1;
            var endAddress1Input = slave1.StartAdressInput + slave1.InputPdosSize - 1;
            if (slave1.InputPdosSize != 0
                && slave2.InputPdosSize != 0)
            {
                if (IsInRange(slave1.StartAdressInput, slave2.StartAdressInput, endAddressInput)
                    || IsInRange(endAddress1Input, slave2.StartAdressInput, endAddressInput))
                {
                    Logger.LogError(string.Format("{0}: {1} - {2}", LangMan[29113].Text, slaveLocationInfo[0], slaveLocationInfo[1]));
                    s7AddressConfigurationIsValid = false;
                }
            }

            var endAddressOutput = slave2.StartAdressOutput + slave2.OutputPdosSize - 1;
            var endAddress1Output = slave1.StartAdressOutput + slave1.OutputPdosSize - 1;
            if (slave1.OutputPdosSize != 0
                && slave2.OutputPdosSize != 0)
            {
                if (IsInRange(slave1.StartAdressOutput, slave2.StartAdressOutput, endAddressOutput)
                    || IsInRange(endAddress1Output, slave2.StartAdressOutput, endAddressOutput))
                {
                    Logger.LogError(string.Format("{0}: {1} - {2}", LangMan[29114].Text, slaveLocationInfo[0], slaveLocationInfo[1]));
                    s7AddressConfigurationIsValid = false;
                }
            }

            return s7AddressConfigurationIsValid;
        }

        /// <summary>
        /// Creates the slave location info string.
        /// </summary>
        /// <param name="slave">The slave.</param>
        /// <returns>slave information as string</returns>
        private static string CreateSlaveLocationInfoString(VPEcSlaveVm slave)
        {
            // For a module, the owner slave name comes first, followed by the module name; for a
            // slave that second part is empty.
            return string.Format("{0} {1} {2} {3} {4}",
                LangMan[29005].Text,
                slave.OwnerSlave == null ? slave.Name : slave.OwnerSlave.Name,
                slave.OwnerSlave == null ? string.Empty : LangMan[29006].Text + " " + slave.Name,
                LangMan[29009].Text,
                slave.Slot);
        }

        /// <summary>
        /// Determines whether [is in range] [the specified number].
        /// </summary>
        /// <param name="number">The number.</param>
        /// <param name="lowerLimit">The lower limit.</param>
        /// <param name="upeerLimit">The upeer limit.</param>
        /// <returns>
        ///   <c>true</c> if [is in range] [the specified number]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsInRange(int number, int lowerLimit, int upeerLimit)
        {
            // Inclusive at both limits; a lower limit above the upper one matches nothing.
            return number >= lowerLimit && !(number > upeerLimit);
        }

        /// <summary>
        /// Checks the address range address image.
        /// </summary>
        /// <param name="startAddress">The start address.</param>
        /// <param name="endAddress">The end address.</param>
        /// <param name="isInput">if set to <c>true</c> [is input].</param>
        /// <returns>
        /// <c>true</c> if slave <c>false</c> otherwise
        /// </returns>
        private bool CheckAddressOverrunExceedImage(int startAddress, int endAddress, bool isInput)
        {
            // True only when the block straddles the last image byte. With image size 64, 60..67
            // is true, while 64..70 and 10..20 are false.
            var currentImageLength = (isInput ? InputProcessImageSize : OutputProcessImageSize) - 1;

            // slave address was changed - greater than current image
            return currentImageLength >= startAddress && currentImageLength < endAddress;
        }

        /// <summary>
        /// The method checks whether or not there is a S7 output address mapping in the address range of the given S7 output addesses currently used in the ENI configuration.
        /// </summary>
        /// <param name="startAddress">The start address (S7 output) to check.</param>
        /// <param name="endAddress">The end address (S7 output) to check.</param>
        /// <param name="slaveName">out Name of the slave the address is used by.</param>
        /// <returns>
        /// <c>true</c> if there is no mapping of the address range, <c>false</c> otherwise
        /// </returns>
        private bool CheckIsOutputAddressRangeFree(int startAddress, int endAddress, out string slaveName)
        {
            // This checks the saved CustomProperties of every configured slave, not the view
            // models built in this pass. The saved range of the device being moved therefore still
            // counts as taken.
            var configuredSlaves = EthercatConfiguration.EthercatModelInstance.EthercatDevice;

            slaveName = string.Empty;

            // look in all slaves and modules
            foreach (var configuredSlave in configuredSlaves.Slaves)
            {
                // check slave/normal devices
                var outAdterStr = configuredSlave.CustomProperties["S7StartAdressOutput"];
                if (!string.IsNullOrEmpty(outAdterStr))
                {
                    // A saved start without its saved end makes int.Parse throw; CalcAddress
                    // always writes the two keys together.
                    var outAdterSlave = int.Parse(outAdterStr);
                    var tmpEndAdress = int.Parse(configuredSlave.CustomProperties["S7EndAdressOutput"]);
                    if (CheckDoAddressRangesOverlap(startAddress, endAddress, outAdterSlave, tmpEndAdress))
                    {
                        slaveName = configuredSlave.EniSlave.SlaveConfig.Settings.CustomName;
                        return false;
                    }
                }

                // if IO-Mapping mapped input to output of slave, output address it's diagnostic
                var virtualLogicAddress = configuredSlave.CustomProperties["S7VirtualLogicAddressType"];
                // A diagnostic address of Output type occupies one output byte.
                if (!string.IsNullOrEmpty(virtualLogicAddress)
                    && int.TryParse(virtualLogicAddress, out var addressType)
                    && addressType == (int)VPEcSlaveVm.EVirtualLogicAddressType.Output)
                {
                    outAdterStr = configuredSlave.CustomProperties["S7DiagnosticAdress"];
                    if (!string.IsNullOrEmpty(outAdterStr))
                    {
                        var diagnosticAdressSlave = int.Parse(outAdterStr);
                        if (CheckDoAddressRangesOverlap(startAddress, endAddress, diagnosticAdressSlave, diagnosticAdressSlave))
                        {
                            slaveName = configuredSlave.EniSlave.SlaveConfig.Settings.CustomName;
                            return false;
                        }
                    }
                }

                // Iterate Each Slot
                foreach (var slot in configuredSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs)
                {
                    // Module output blocks are checked only for slots whose module has RxPdo
                    // entries.
                    if (slot.Module.RxPdo.Count != 0)
                    {
                        var helper = EcCustomPropertyList.CreateMdpSlavesHelper(configuredSlave.CustomProperties, slot.UsedSlotNumber);
                        outAdterStr = helper["S7StartAdressOutput"];
                        if (!string.IsNullOrEmpty(outAdterStr))
                        {
                            var outAdterModule = int.Parse(outAdterStr);
                            var endAdterModule = int.Parse(helper["S7EndAdressOutput"]);
                            if (CheckDoAddressRangesOverlap(startAddress, endAddress, outAdterModule, endAdterModule))
                            {
                                slaveName = configuredSlave.Name + " - " + slot.CustomModuleName;
                                return false;
                            }
                        }
                    }
                }
            }

            // S7 output address range is not in use
            return true;
        }

        /// <summary>
        /// Checks whether two address ranges overlap or not.
        /// </summary>
        /// <param name="startAddress1">The start address of the first address range.</param>
        /// <param name="endAddress1">The end address of the first address range to check.</param>
        /// <param name="startAddress2">The start address of the second address range.</param>
        /// <param name="endAddress2">The end address of the first address range to check.</param>
        /// <returns>
        ///   <c>true</c> if the address ranges overlap, <c>false</c> otherwise
        /// </returns>
        private static bool CheckDoAddressRangesOverlap(int startAddress1, int endAddress1, int startAddress2, int endAddress2)
        {
            // The test is inclusive and symmetric. All four checks are needed so that a range
            // lying fully inside the other is caught. 0..3 and 3..5 overlap; 0..3 and 4..5 do not.
            return (IsInRange(startAddress1, startAddress2, endAddress2)
                            || IsInRange(endAddress1, startAddress2, endAddress2)
                            || IsInRange(startAddress2, startAddress1, endAddress1)
                            || IsInRange(endAddress2, startAddress1, endAddress1));
        }

        /// <summary>
        /// The method returns a free os7 output address of the complete S7 output address range being scaned.
        /// </summary>
        /// <param name="outputImageSize">Size of the process image.</param>
        /// <param name="startAddressOffset">The start address offset (0 is recommended if absolutely free modules shall be used). <c>-1</c> start at begin.</param>
        /// <returns>
        /// int value containing the free S7 output address
        /// </returns>
        protected int GetNextFreeS7OutputAddress(int outputImageSize, int startAddressOffset = -1)
        {
            if (S7BussystemOutputAddressRanges == null || S7BussystemOutputAddressRanges.Count == 0)
            {
                return (int)_lastAssignedOutputEndAddress++;
            }

            var currentAddressRangeNumber = 1; // is used as skipp count now
            var currentAddressSectionNumber = 0;

            // The search starts at the first range by default. A startAddressOffset other than -1
            // replaces that, as CalcAddress does with the last assigned value.
            var outputStartAddressFound = S7BussystemOutputAddressRanges[0].StartAddress; // true start address

            if (-1 != startAddressOffset)
            {
                outputStartAddressFound = startAddressOffset; // if not START_AT_BEGIN then use the startAddressOffset (==> start at last used address)
            }

            // find last used address if enabled
            if (DeleteAllAddressFlag && LastAssignedAddressInitialValue < _lastAssignedOutputEndAddress)
            {
                // With DeleteAllAddressFlag and an earlier block in this pass, the search resumes
                // there. Ranges wholly below it are skipped, and a position in a gap moves up to
                // the next range start.
                outputStartAddressFound = (int)_lastAssignedOutputEndAddress;
                foreach (var range in S7BussystemOutputAddressRanges)
                {
                    if (IsInRange((int)outputStartAddressFound, (int)range.StartAddress, (int)range.EndAddress))
                    {
                        break;
                    }

                    if (outputStartAddressFound < range.StartAddress)
                    {
                        outputStartAddressFound = (int)range.StartAddress;
                        break;
                    }

                    // skip previous address ranges if "start at last used address"
                    currentAddressSectionNumber++;
                    currentAddressRangeNumber++;
                }
            }

            // The end offset is inclusive: size 4 gives start + 3.
            var lengthOfMemoryNeeded = outputImageSize - 1;

            // route all existing addess ranges
            for (var rangeNumber = currentAddressSectionNumber;
                 rangeNumber < S7BussystemOutputAddressRanges.Count;
                 rangeNumber++)
            {
                var addressRange = S7BussystemOutputAddressRanges[rangeNumber];

                var isAddressSpotFound = false;
                // currentAddressRangeNumber is the index of the range after the current one. In
                // the last range the end is unbounded, so the scan never leaves it.
                var currentBussystemEndAddress = currentAddressRangeNumber < S7BussystemOutputAddressRanges.Count ?
                                     addressRange.EndAddress : long.MaxValue; // to greater to make while loop end

                var warningOverrun = false;
                while (true)
                {
                    var addressEnd = outputStartAddressFound + lengthOfMemoryNeeded;

                    var endAddressFitsInRange = true;

                    // if end address greater current range reached and there are more address ranges
                    if (addressEnd > currentBussystemEndAddress
                        && currentAddressRangeNumber < S7BussystemOutputAddressRanges.Count)
                    {
                        // check if there are more adess ranges
                        endAddressFitsInRange = false;
                        // If the block overruns the current range, it may continue into directly
                        // adjacent ranges. At a gap the start jumps to the next range's start and
                        // the outer loop moves on.
                        for (var i = currentAddressRangeNumber - 1; i < S7BussystemOutputAddressRanges.Count - 1; i++)
                        {
                            // check if next range is "near"
                            var rangeStart = S7BussystemOutputAddressRanges[i];
                            var rangeEnd = S7BussystemOutputAddressRanges[i + 1];
                            if (rangeEnd.StartAddress - rangeStart.EndAddress > 1)
                            {
                                outputStartAddressFound = rangeEnd.StartAddress;
                                break;
                            }

                            if (rangeEnd.EndAddress >= addressEnd)
                            {
                                // found next adess range
                                endAddressFitsInRange = true;
                                break;
                            }
                        }
                    }

                    // if address end in range and there are more free address ranges, but the end address exeeds the current address range
                    if (!endAddressFitsInRange)
                    {
                        break;
                    }

                    var finalAddressEnd = (int)outputStartAddressFound + lengthOfMemoryNeeded;

                    // The scan moves one byte at a time until the whole block is free.
                    if (CheckIsOutputAddressRangeFree(
                        (int)outputStartAddressFound,
                        finalAddressEnd,
                        out var slaveName))
                    {
                        // slave address was changed - greater than current image
                        if (CheckAddressOverrunExceedImage((int)outputStartAddressFound, finalAddressEnd, false) && !warningOverrun)
                        {
                            // The first free block that straddles the image end is only logged,
                            // once per range, and skipped. The next free block is accepted even if
                            // it straddles as well.
                            Logger.LogWarn(string.Format(LangMan.GetText(29147), slaveName, OutputProcessImageSize));
                            warningOverrun = true;
                        }
                        else
                        {
                            isAddressSpotFound = true;
                            break;
                        }
                    }

                    outputStartAddressFound++;
                }

                if (isAddressSpotFound)
                {
                    break;
                }

                currentAddressRangeNumber++;
            }

            // Output keeps the start of the block, not the byte after it. The next search begins
            // at that same start and moves past it only because the block is already saved in
            // CustomProperties and reads as taken.
            _lastAssignedOutputEndAddress = outputStartAddressFound;

            return (int)outputStartAddressFound;
        }

        /// <summary>
        /// The method checks whether or not there is a S7 input address mapping in the address range of the given S7 input addesses currently used in the ENI configuration.
        /// </summary>
        /// <param name="startAddress">The start address (S7 input) to check.</param>
        /// <param name="endAddress">The end address (S7 input) to check.</param>
        /// <param name="slaveName">Name of the slave the address is used by.</param>
        /// <returns>
        /// <c>true</c> if there is no mapping of the address range, <c>false</c> otherwise
        /// </returns>
        protected bool CheckIsInputAddressRangeFree(int startAddress, int endAddress, out string slaveName)
        {
            var configuredSlaves = EthercatConfiguration.EthercatModelInstance.EthercatDevice;

            slaveName = string.Empty;

            // look in all slaves and modules
            foreach (var configuredSlave in configuredSlaves.Slaves)
            {
                // check slave/normal devices
                var inAdterStr = configuredSlave.CustomProperties["S7StartAdressInput"];
                if (!string.IsNullOrEmpty(inAdterStr))
                {
                    var inAdterSlave = int.Parse(inAdterStr);
                    var tmpEndAdress = int.Parse(configuredSlave.CustomProperties["S7EndAdressInput"]);
                    if (CheckDoAddressRangesOverlap(startAddress, endAddress, inAdterSlave, tmpEndAdress))
                    {
                        slaveName = configuredSlave.EniSlave.SlaveConfig.Settings.CustomName;
                        return false;
                    }
                }

                // Diagnostic types below Output count as input bytes, both for the slave and for
                // each slot.
                var virtualLogicAddress = configuredSlave.CustomProperties["S7VirtualLogicAddressType"];
                if (!string.IsNullOrEmpty(virtualLogicAddress)
                    && int.TryParse(virtualLogicAddress, out var addressType)
                    && addressType < (int)VPEcSlaveVm.EVirtualLogicAddressType.Output)
                {
                    inAdterStr = configuredSlave.CustomProperties["S7DiagnosticAdress"];
                    if (!string.IsNullOrEmpty(inAdterStr))
                    {
                        var diagnosticAdressSlave = int.Parse(inAdterStr);
                        if (CheckDoAddressRangesOverlap(startAddress, endAddress, diagnosticAdressSlave, diagnosticAdressSlave))
                        {
                            slaveName = configuredSlave.EniSlave.SlaveConfig.Settings.CustomName;
                            return false;
                        }
                    }
                }

                // Iterate Each Slot
                foreach (var slot in configuredSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs)
                {
                    // Unlike the output check, every slot is looked at here, not only those with
                    // process data.
                    var helper = EcCustomPropertyList.CreateMdpSlavesHelper(configuredSlave.CustomProperties, slot.UsedSlotNumber);
                    inAdterStr = helper["S7StartAdressInput"];
                    if (!string.IsNullOrEmpty(inAdterStr))
                    {
                        var inAdterModule = int.Parse(inAdterStr);
                        var endAdterModule = int.Parse(helper["S7EndAdressInput"]);
                        if (CheckDoAddressRangesOverlap(startAddress, endAddress, inAdterModule, endAdterModule))
                        {
                            slaveName = configuredSlave.Name + " - " + slot.CustomModuleName;
                            return false;
                        }
                    }

                    // Check if output address mapped to input address
                    virtualLogicAddress = helper["S7VirtualLogicAddressType"];
                    if (!string.IsNullOrEmpty(virtualLogicAddress)
                        && int.TryParse(virtualLogicAddress, out addressType)
                        && addressType < (int)VPEcSlaveVm.EVirtualLogicAddressType.Output)
                    {
                        inAdterStr = helper["S7DiagnosticAdress"];
                        if (!string.IsNullOrEmpty(inAdterStr))
                        {
                            var diagnosticAdressSlave = int.Parse(inAdterStr);
                            if (CheckDoAddressRangesOverlap(startAddress, endAddress, diagnosticAdressSlave, diagnosticAdressSlave))
                            {
                                slaveName = configuredSlave.Name + " - " + slot.CustomModuleName;
                                return false;
                            }
                        }
                    }
                }
            }

            // S7 input address range is not in use
            return true;
        }

        /// <summary>
        /// Gets the next free input S7 address.
        /// </summary>
        /// <param name="inputImageSize">The size of the input image.</param>
        /// <param name="startAddressOffset">The start address offset (0 is recommended if absolutely free modulas shall be used).</param>
        /// <returns>
        /// the next free input S7 address
        /// </returns>
        protected int GetNextFreeS7InputAddress(int inputImageSize, int startAddressOffset = -1)
        {
            if (S7BussystemInputAddressRanges == null || S7BussystemInputAddressRanges.Count == 0)
            {
                return (int)_lastAssignedInputEndAddress++;
            }

            // This is the same search as GetNextFreeS7OutputAddress; only the value kept at the
            // end differs.
            var currentAddressRangeNumber = 1; // is used as skipp count now
            var currentAddressSectionNumber = 0;

            var inputStartAddressFound = S7BussystemInputAddressRanges[0].StartAddress; // true start address

            if (-1 != startAddressOffset)
            {
                inputStartAddressFound = startAddressOffset; // if not START_AT_BEGIN then use the startAddressOffset (==> start at last used address)
            }

            // find last used address if enabled
            if (DeleteAllAddressFlag && LastAssignedAddressInitialValue < _lastAssignedInputEndAddress)
            {
                inputStartAddressFound = (int)_lastAssignedInputEndAddress;
                foreach (var range in S7BussystemInputAddressRanges)
                {
                    if (IsInRange((int)inputStartAddressFound, (int)range.StartAddress, (int)range.EndAddress))
                    {
                        break;
                    }

                    if (inputStartAddressFound < range.StartAddress)
                    {
                        inputStartAddressFound = (int)range.StartAddress;
                        break;
                    }

                    // skip previous address ranges if "start at last used address"
                    currentAddressSectionNumber++;
                    currentAddressRangeNumber++;
                }
            }

            int lengthOfMemoryNeeded = inputImageSize - 1;

            // route all existing addess ranges
            for (var rangeNumber = currentAddressSectionNumber;
                 rangeNumber < S7BussystemInputAddressRanges.Count;
                 rangeNumber++)
            {
                var addressRange = S7BussystemInputAddressRanges[rangeNumber];

                var isAddressSpotFound = false;
                var currentBussystemEndAddress = currentAddressRangeNumber < S7BussystemInputAddressRanges.Count ?
                                     addressRange.EndAddress : long.MaxValue; // to greater to make while loop end

                var warningOverrun = false;
                while (true)
                {
                    var addressEnd = inputStartAddressFound + lengthOfMemoryNeeded;

                    var endAddressFitsInRange = true;

                    // if end address greater current range reached and there are more address ranges
                    if (addressEnd > currentBussystemEndAddress
                        && currentAddressRangeNumber < S7BussystemInputAddressRanges.Count)
                    {
                        // check if there are more adess ranges
                        endAddressFitsInRange = false;
                        for (var i = currentAddressRangeNumber - 1; i < S7BussystemInputAddressRanges.Count - 1; i++)
                        {
                            // check if next range is "near"
                            var rangeStart = S7BussystemInputAddressRanges[i];
                            var rangeEnd = S7BussystemInputAddressRanges[i + 1];
                            if (rangeEnd.StartAddress - rangeStart.EndAddress > 1)
                            {
                                inputStartAddressFound = rangeEnd.StartAddress;
                                break;
                            }

                            if (rangeEnd.EndAddress >= addressEnd)
                            {
                                // found next adess range
                                endAddressFitsInRange = true;
                                break;
                            }
                        }
                    }

                    // if address end in range and there are more free address ranges, but the end address exeeds the current address range
                    if (!endAddressFitsInRange)
                    {
                        break;
                    }

                    var finalAddressEnd = (int)inputStartAddressFound + lengthOfMemoryNeeded;

                    if (CheckIsInputAddressRangeFree(
                        (int)inputStartAddressFound,
                        finalAddressEnd,
                        out var slaveName))
                    {
                        // This uses the same straddle rule as the output search: one warning per
                        // range, then the next free block is accepted.
                        if (CheckAddressOverrunExceedImage((int)inputStartAddressFound, finalAddressEnd, true) && !warningOverrun)
                        {
                            Logger.LogWarn(string.Format(LangMan.GetText(29147), slaveName, InputProcessImageSize));
                            warningOverrun = true;
                        }
                        else
                        {
                            isAddressSpotFound = true;
                            break;
                        }
                    }

                    inputStartAddressFound++;
                }

                if (isAddressSpotFound)
                {
                    break;
                }

                currentAddressRangeNumber++;
            }

            // Input keeps the byte after the block: start 10 and size 4 give 14, so the next
            // search begins right after 10..13.
            _lastAssignedInputEndAddress = inputStartAddressFound + inputImageSize;

            return (int)inputStartAddressFound;
        }
        #endregion
    }
}
