/*
 * Computes the process-image sizes and addresses of each EtherCAT slave and module in the device
 * model, and ties them to the bus components of the S7 hardware configuration. CalcAddress
 * rebuilds the flat Slaves list from scratch. It reads PDO sizes from the device model, takes S7
 * start addresses from the matching bus components and writes the results back to each slave as
 * invariant-culture string custom properties. UpdateAcontisModelAddresses later refreshes only the
 * S7 addresses on that existing list. Address checks and changes go through
 * Speed7StudioAddressManager and then rerun CalcAddress, and address changes raised by that
 * manager or a changed component image size flag the configuration for a compile. The three
 * Find...Component helpers throw rather than hand back null when nothing matches.
 */
namespace Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using Pelnolia.Fieldbus.VPEtherCAT.Data;
    using Pelnolia.Fieldbus.VPEtherCAT.Languages;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
    using Pelnolia.Fieldbus.VPEtherCAT.Slaves;
    using Pelnolia.S7System.S7Configuration.Implementations;
    using Pelnolia.S7System.S7Variable;
    using Pelnolia.VPSystem.VPManagement.Logging;
    using Pelnolia.VPSystem.VPObjects.Bus;
    using Pelnolia.VPSystem.VPObjects.VPComponents;
    using Pelnolia.VPSystem.VPObjects.VPElements;

    /// <summary>
    /// Class for calculation of all SP7 addresses based on the Acontis configuration
    /// </summary>
    public class VPS7SEtherCatAdressManager : VPEtherCatAdressManagerBase
    {
        /// <summary>
        /// Gets SPEED7 Studio Address manager
        /// </summary>
        public VPAdressManager Speed7StudioAddressManager => S7SEthercatConfiguration.Cpu.S7HardwareConfigurationProject.AddressManager as VPAdressManager;

        /// <inheritdoc/>
        public override void Init()
        {
            // Subscribes so that an address edit in the hardware configuration flags the EtherCAT
            // configuration for recompiling. The property is re-read through the whole chain on
            // each access, and the `as` cast yields null when the project's address manager is not
            // a VPAdressManager. Each Init should be paired with one Dispose, since a second
            // subscription makes the handler run twice per change.
            Speed7StudioAddressManager.AddressChange += this.OnAddressChangeInSPEED7Studio;
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Detaches the handler added in Init. The chain behind Speed7StudioAddressManager must
            // still lead to the same manager instance; removing a delegate from another instance
            // does nothing and leaves the original subscription in place.
            Speed7StudioAddressManager.AddressChange -= this.OnAddressChangeInSPEED7Studio;
        }

        /// <summary>
        /// Calculate addresses
        /// </summary>
        public override void CalcAddress()
        {
            // Addresses are recalculated only in configuration mode. When EthercatConfiguration is
            // null, the null-conditional gives null, which is not equal to EConfig, so the method
            // also returns here.
            if (this.EthercatConfiguration?.EthercatModelInstance.EcMainDialogViewModel.CurrOpMode != EcViewModel.OperationMode.EConfig)
            {
                return;
            }

            // Flags a compile before anything else, so a call that stops below at a missing root
            // slave still leaves the configuration flagged.
            S7SEthercatConfiguration?.SignalEthercatConfigurationCompileRequired();

            // The configuration counts as invalid until a root slave is found; the early return
            // below leaves this false.
            this.IsAdressConfigurationValid = false;

            var ethercatConfiguration = this.EthercatConfiguration.EthercatModelInstance.EthercatDevice;

            if (ethercatConfiguration?.RootSlave == null)
            {
                return;
            }

            // GetProcessVariables runs once per calculation, before any slave's PDOs or start
            // addresses are read in the loop below.
            ethercatConfiguration.EniDevice.GetProcessVariables();

            this.IsAdressConfigurationValid = true;
            // The list is rebuilt on each call: each slave and each module that is not skipped is
            // appended again below, and the running totals restart at zero.
            this.Slaves.Clear();
            this.InputImageSize = this.OutputImageSize = 0;

            // Runs before the loop writes any custom property, so whatever it clears is set again
            // below only for image directions whose size is non-zero.
            this.DeleteCustomPropertiesOfAllSlavesIfConfigured(ethercatConfiguration);

            // Re-reads the start and end bounds from the master element so they follow any change
            // of MaxInputAddressArea or MaxOutputAddressArea since construction; the range lists
            // built in the constructor are not touched.
            this.GetOverallAddressRanges();

            foreach (var acontisSlave in ethercatConfiguration.Slaves)
            {
                var currentSlave = acontisSlave;

                // Each device-model slave becomes one entry of type Slave. IsEbusSlave is true
                // when any port is of type EEbus and named EPortA, and that flag decides which
                // lookup finds the slave's bus component, here and in GetSlaveBusComponent.
                var slave = new VPEcSlaveVm
                {
                    NodeId = (int)acontisSlave.Address,
                    Name = acontisSlave.Name,
                    Configuration = acontisSlave,
                    SlaveType = VPEcSlaveVm.EVPEcSlaveVmType.Slave,
                    S7VariablesCollection = new VPS7VariableCollection<VPS7HardwareVariable>(),
                    IsEbusSlave = acontisSlave.Ports.Any(physic => physic.Type == global::EcCore.EcSlave.SlavePort.PortType.EEbus && physic.Name == global::EcCore.EcSlave.SlavePort.PortName.EPortA),
                };

                this.Slaves.Add(slave);

                // Process image IDs are read separately for each direction from the slave's custom
                // properties.
                slave.InputProcessImageId = acontisSlave.CustomProperties["ProcessImageIdInput"];
                slave.OutputProcessImageId = acontisSlave.CustomProperties["ProcessImageIdOutput"];

                // Check for legacy global process image ID
                if (!string.IsNullOrEmpty(acontisSlave.CustomProperties["ProcessImageId"]))
                {
                    // A non-empty legacy ProcessImageId overrides both directions with the same
                    // ID. The key is then set to null in the custom properties, so later calls
                    // fall back to the per-direction keys.
                    slave.InputProcessImageId = slave.OutputProcessImageId = acontisSlave.CustomProperties["ProcessImageId"];
                    acontisSlave.CustomProperties["ProcessImageId"] = null;
                }

                // Finds the bus component that holds this slave's S7 addresses. Both lookups throw
                // when nothing matches, so a slave without a component stops the whole calculation
                // here.
                var comp = slave.IsEbusSlave ? this.FindPelnoliaCouplerComponentForEBusSlave(acontisSlave) : this.FindPelnoliaCouplerComponent(acontisSlave);

                // Fills slave.InputImageSize and slave.OutputImageSize. Every address and
                // diagnostic step below branches on these sizes, so these calls must stay ahead of
                // them.
                CalcInputImageSize(currentSlave, slave);
                CalcOutputImageSize(currentSlave, slave);

                // Collects the slave-level PDOs marked OverwrittenByModule; a module with a PDO
                // index matching one of them is skipped in the module loop. When InputPdos is
                // null, the null-conditional cuts off the whole chain, including Concat and
                // ToList, and pdoEntries is null.
                var pdoEntries = currentSlave.EniSlave.SlaveConfig.Information.InputPdos?.Where(pdo => pdo.OverwrittenByModule)
                    .Concat(currentSlave.EniSlave.SlaveConfig.Information.OutputPdos?.Where(pdo => pdo.OverwrittenByModule)).ToList();

                if (slave.InputImageSize > 0)
                {
                    // The start from GetEtherCatStartAdressInputs is divided by 8 only when
                    // positive: 96 becomes 12, and 0 stays 0.
                    slave.StartAdressInput = GetEtherCatStartAdressInputs(slave);

                    if (slave.StartAdressInput > 0)
                    {
                        slave.StartAdressInput = slave.StartAdressInput / 8;

                        // With MaxInputAddressArea 2048, a converted start of 2048 is logged and
                        // 2047 is not. Either way the value is kept and processing continues.
                        if (this.EthercatConfiguration.EthercatMasterElement.MaxInputAddressArea <= slave.StartAdressInput)
                        {
                            Logger.LogError(string.Format(LangMan.GetText(29125), slave.Name, LangMan.GetText(2121)));
                        }
                    }

                    // The S7 range comes from the bus component, not from the EtherCAT offset, and
                    // the converted EtherCAT start is copied onto the component as its virtual DPR
                    // input start.
                    slave.S7StartAdressInput = comp.InputStartAddress;
                    comp.VirtuellDprInputStartAddress = slave.StartAdressInput;
                    // This is null when the component has no matching variables element. When both
                    // directions are used, the output block assigns the collection again from the
                    // same component.
                    slave.S7VariablesCollection = FindBusComponentHardwareVariables(comp);
                    // The end is inclusive: an S7 start of 100 with a 4-byte image gives 103.
                    slave.S7EndAdressInput = slave.S7StartAdressInput + slave.InputImageSize - 1;
                }
                else
                {
                    // Zero stands for "no input range"; the diagnostic choice below reads the
                    // input start only when InputImageSize is positive.
                    slave.StartAdressInput = 0;
                    slave.S7StartAdressInput = 0;
                    slave.S7EndAdressInput = 0;
                }

                if (slave.OutputImageSize > 0)
                {
                    // Same division by 8 and bound check as for inputs, here against
                    // MaxOutputAddressArea.
                    slave.StartAdressOutput = GetEtherCatStartAdressOuputs(slave);

                    if (slave.StartAdressOutput > 0)
                    {
                        slave.StartAdressOutput = slave.StartAdressOutput / 8;

                        if (this.EthercatConfiguration.EthercatMasterElement.MaxOutputAddressArea <= slave.StartAdressOutput)
                        {
                            Logger.LogError(string.Format(LangMan.GetText(29125), slave.Name, LangMan.GetText(2121)));
                        }
                    }

                    slave.S7StartAdressOutput = comp.OutputStartAddress;
                    comp.VirtuellDprOutputStartAddress = slave.StartAdressOutput;
                    slave.S7VariablesCollection = FindBusComponentHardwareVariables(comp);
                    // For example, an S7 output start of 64 with 2 bytes gives an end of 65.
                    slave.S7EndAdressOutput = slave.S7StartAdressOutput + slave.OutputImageSize - 1;
                }
                else
                {
                    slave.StartAdressOutput = 0;
                    slave.S7StartAdressOutput = 0;
                    slave.S7EndAdressOutput = 0;
                }

                // Runs after S7VariablesCollection is final for this slave, so when both
                // directions exist the collection passed in is the one assigned by the output
                // block.
                UpdateSlavesEaVariables(acontisSlave, "DeviceEaAddress", slave.S7VariablesCollection);
                UpdateSlavesEaVariables(acontisSlave, "DeviceEaAddressComment", slave.S7VariablesCollection);

                // With both images the lower S7 start wins and the type records which one it was.
                // Input start 200 and output start 64 give address 64 with type 3. Equal starts
                // give type 2, because the comparison is against the input start.
                if (slave.InputImageSize > 0 && slave.OutputImageSize > 0)
                {
                    slave.S7DiagnosticAdress =
                        (uint)Math.Min(slave.S7StartAdressInput, slave.S7StartAdressOutput);
                    slave.S7DiagnosticAdressType = slave.S7DiagnosticAdress == slave.S7StartAdressInput ? 2 : 3;
                }
                else if (slave.InputImageSize <= 0 && slave.OutputImageSize <= 0)
                {
                    // A slave with no I/O gets type 1 and the component's own DiagnosticAddress,
                    // which is also written to the component's virtual DPR input start.
                    slave.S7DiagnosticAdressType = 1;
                    slave.S7DiagnosticAdress = (uint)comp.DiagnosticAddress;
                    comp.VirtuellDprInputStartAddress = (int)slave.S7DiagnosticAdress;
                }
                else if (0 < slave.InputImageSize)
                {
                    // Only inputs gives type 2 with the input start; the final else covers only
                    // outputs and gives type 3 with the output start.
                    slave.S7DiagnosticAdressType = 2;
                    slave.S7DiagnosticAdress = (uint)slave.S7StartAdressInput;
                }
                else
                {
                    slave.S7DiagnosticAdressType = 3;
                    slave.S7DiagnosticAdress = (uint)slave.S7StartAdressOutput;
                }

                // Start and end are written only for a direction with a non-zero size; existing
                // keys for an empty direction are not rewritten here.
                if (slave.InputImageSize != 0)
                {
                    acontisSlave.CustomProperties["S7StartAdressInput"] = slave.S7StartAdressInput.ToString(CultureInfo.InvariantCulture);
                    acontisSlave.CustomProperties["S7EndAdressInput"] = slave.S7EndAdressInput.ToString(CultureInfo.InvariantCulture);
                }

                if (slave.OutputImageSize != 0)
                {
                    acontisSlave.CustomProperties["S7StartAdressOutput"] = slave.S7StartAdressOutput.ToString(CultureInfo.InvariantCulture);
                    acontisSlave.CustomProperties["S7EndAdressOutput"] = slave.S7EndAdressOutput.ToString(CultureInfo.InvariantCulture);
                }

                // The diagnostic address and its type are written for each slave, including ones
                // with no I/O.
                acontisSlave.CustomProperties["S7DiagnosticAdress"] = slave.S7DiagnosticAdress.ToString(CultureInfo.InvariantCulture);
                acontisSlave.CustomProperties["S7VirtualLogicAddressType"] = slave.S7DiagnosticAdressType.ToString(CultureInfo.InvariantCulture);

                // The totals add each slave here and, inside the module loop, each module that is
                // not skipped.
                this.InputImageSize += slave.InputImageSize;
                this.OutputImageSize += slave.OutputImageSize;

                // Module handling
                foreach (var module in acontisSlave.EniSlave.MdpData.SlotModulePairs)
                {
                    // Each slot-module pair of the slave may become a child entry of type Module
                    // with its own sizes and addresses.
                    var inputPdos = module.EcSlotModulePair.Data.InputPdos;
                    var outputPdos = module.EcSlotModulePair.Data.OutputPdos;

                    // A module is skipped when any of its input or output PDO indexes equals the
                    // index of a slave PDO marked OverwrittenByModule. For example, an overwritten
                    // slave PDO with index 5 and a module listing input PDO 5 means the module
                    // gets no entry, no size and no addresses. When pdoEntries is null, no module
                    // is skipped by this rule.
                    if (pdoEntries != null)
                    {
                        if (pdoEntries.Join(inputPdos, outerPdoKey => outerPdoKey.Index, innerPdoKey => innerPdoKey.Index, (outerPdo, innerPdo) => innerPdo).Any() ||
                            pdoEntries.Join(outputPdos, outerPdoKey => outerPdoKey.Index, innerPdoKey => innerPdoKey.Index, (outerPdo, innerPdo) => innerPdo).Any())
                        {
                            continue;
                        }
                    }

                    // The module shares the owner's NodeId and records its slot number; OwnerSlave
                    // links back to the owner, which GetSlaveBusComponent uses to find the
                    // module's bus component.
                    var moduleSlave = new VPEcSlaveVm
                    {
                        OwnerSlave = slave,
                        NodeId = slave.NodeId,
                        Slot = (int)module.Slot.Nr,
                        Name = module.Name,
                        Configuration = module,
                        S7VariablesCollection = new VPS7VariableCollection<VPS7HardwareVariable>(),
                        SlaveType = VPEcSlaveVm.EVPEcSlaveVmType.Module
                    };

                    // The module's custom properties are obtained from the slave's
                    // CustomProperties and the slot number through CreateMdpSlavesHelper. The same
                    // legacy ProcessImageId handling as for slaves follows.
                    var modulCustomProperties = global::EcCore.EcCustomPropertyList.CreateMdpSlavesHelper(acontisSlave.CustomProperties, module.Slot.Nr);
                    moduleSlave.InputProcessImageId = modulCustomProperties["ProcessImageIdInput"];
                    moduleSlave.OutputProcessImageId = modulCustomProperties["ProcessImageIdOutput"];

                    // Check for legacy global process image ID
                    if (!string.IsNullOrEmpty(modulCustomProperties["ProcessImageId"]))
                    {
                        moduleSlave.InputProcessImageId = moduleSlave.OutputProcessImageId = modulCustomProperties["ProcessImageId"];
                        modulCustomProperties["ProcessImageId"] = null;
                    }

                    // Throws when no bus component of the slave's configuration has this slot
                    // number.
                    VPBusComponent moduleBusComponent = this.FindPelnoliaBusComponent(acontisSlave, module);

                    // CountOfInputPdo counts every listed PDO, while the image size only adds PDOs
                    // that have a sync manager.
                    moduleSlave.CountOfInputPdo = inputPdos.Count;
                    foreach (var pd in inputPdos.Where(pdo => pdo.Sm.HasValue))
                    {
                        // Bytes per PDO are BitLen divided by 8 with truncation, and a PDO under 8
                        // bits counts as 1 byte: BitLen 16 gives 2, BitLen 12 gives 1, BitLen 4
                        // gives 1, and BitLen 0 adds nothing.
                        var bytes = pd.BitLen;
                        if (bytes > 0)
                        {
                            bytes /= 8;
                        }

                        if (bytes == 0 && pd.BitLen > 0)
                        {
                            bytes = 1;
                        }

                        moduleSlave.InputImageSize += (int)bytes;
                        moduleSlave.InputPdos.Add(pd);
                    }
                    // The PDO-derived size is also kept in InputPdosSize.
                    moduleSlave.InputPdosSize = moduleSlave.InputImageSize;

                    moduleSlave.CountOfOutputPdo = outputPdos.Count;
                    // Outputs are sized the same way as inputs above.
                    foreach (var pd in outputPdos.Where(pdo => pdo.Sm.HasValue))
                    {
                        var bytes = pd.BitLen;
                        if (bytes > 0)
                        {
                            bytes /= 8;
                        }

                        if (bytes == 0 && pd.BitLen > 0)
                        {
                            bytes = 1;
                        }

                        moduleSlave.OutputImageSize += (int)bytes;
                        moduleSlave.OutputPdos.Add(pd);
                    }
                    moduleSlave.OutputPdosSize = moduleSlave.OutputImageSize;

                    if (moduleSlave.InputImageSize > 0)
                    {
                        // Same address steps as for slaves, using the module's own bus component;
                        // the logged error names the owning slave.
                        moduleSlave.StartAdressInput = GetEtherCatStartAdressInputs(moduleSlave);

                        if (moduleSlave.StartAdressInput > 0)
                        {
                            moduleSlave.StartAdressInput = moduleSlave.StartAdressInput / 8;

                            if (this.EthercatConfiguration.EthercatMasterElement.MaxInputAddressArea <= moduleSlave.StartAdressInput)
                            {
                                Logger.LogError(string.Format(LangMan.GetText(29125), slave.Name, LangMan.GetText(2121)));
                            }
                        }

                        moduleSlave.S7StartAdressInput = moduleBusComponent.InputStartAddress;
                        moduleBusComponent.VirtuellDprInputStartAddress = moduleSlave.StartAdressInput;
                        moduleSlave.S7VariablesCollection = FindBusComponentHardwareVariables(moduleBusComponent);
                        moduleSlave.S7EndAdressInput = moduleSlave.S7StartAdressInput + moduleSlave.InputImageSize - 1;
                    }
                    else
                    {
                        moduleSlave.StartAdressInput = 0;
                        moduleSlave.S7StartAdressInput = 0;
                        moduleSlave.S7EndAdressInput = 0;
                    }

                    if (moduleSlave.OutputImageSize > 0)
                    {
                        // Output start conversion and bound check follow the input block above.
                        moduleSlave.StartAdressOutput = GetEtherCatStartAdressOuputs(moduleSlave);

                        if (moduleSlave.StartAdressOutput > 0)
                        {
                            moduleSlave.StartAdressOutput = moduleSlave.StartAdressOutput / 8;

                            if (this.EthercatConfiguration.EthercatMasterElement.MaxOutputAddressArea <= moduleSlave.StartAdressOutput)
                            {
                                Logger.LogError(string.Format(LangMan.GetText(29125), slave.Name, LangMan.GetText(2121)));
                            }
                        }

                        moduleSlave.S7StartAdressOutput = moduleBusComponent.OutputStartAddress;
                        moduleBusComponent.VirtuellDprOutputStartAddress = moduleSlave.StartAdressOutput;
                        moduleSlave.S7VariablesCollection = FindBusComponentHardwareVariables(moduleBusComponent);
                        moduleSlave.S7EndAdressOutput = moduleSlave.S7StartAdressOutput + moduleSlave.OutputImageSize - 1;
                    }
                    else
                    {
                        moduleSlave.StartAdressOutput = 0;
                        moduleSlave.S7StartAdressOutput = 0;
                        moduleSlave.S7EndAdressOutput = 0;
                    }

                    // Unlike slaves, module EA variables are updated from the module's
                    // custom-property helper and the module entry itself.
                    UpdateModulesEaVariables(modulCustomProperties, "DeviceEaAddress", moduleSlave);
                    UpdateModulesEaVariables(modulCustomProperties, "DeviceEaAddressComment", moduleSlave);

                    // The module's diagnostic choice prefers inputs without comparing starts:
                    // input start 200 and output start 64 give 200 with type 2. With no I/O it
                    // takes the component's DiagnosticAddress and type 1.
                    if (moduleSlave.InputImageSize > 0)
                    {
                        moduleSlave.S7DiagnosticAdressType = 2;
                        moduleSlave.S7DiagnosticAdress = (uint)moduleSlave.S7StartAdressInput;
                    }
                    else if (moduleSlave.OutputImageSize > 0)
                    {
                        moduleSlave.S7DiagnosticAdressType = 3;
                        moduleSlave.S7DiagnosticAdress = (uint)moduleSlave.S7StartAdressOutput;
                    }
                    else
                    {
                        moduleSlave.S7DiagnosticAdressType = 1;
                        moduleSlave.S7DiagnosticAdress = (uint)moduleBusComponent.DiagnosticAddress;
                        // StartAdressInput is 0 here, set in the no-input branch above, so the
                        // component's virtual DPR input start becomes 0.
                        moduleBusComponent.VirtuellDprInputStartAddress = moduleSlave.StartAdressInput;
                    }

                    if (moduleSlave.InputImageSize != 0)
                    {
                        modulCustomProperties["S7StartAdressInput"] = moduleSlave.S7StartAdressInput.ToString(CultureInfo.InvariantCulture);
                        modulCustomProperties["S7EndAdressInput"] = moduleSlave.S7EndAdressInput.ToString(CultureInfo.InvariantCulture);
                    }

                    if (moduleSlave.OutputImageSize != 0)
                    {
                        modulCustomProperties["S7StartAdressOutput"] = moduleSlave.S7StartAdressOutput.ToString(CultureInfo.InvariantCulture);
                        modulCustomProperties["S7EndAdressOutput"] = moduleSlave.S7EndAdressOutput.ToString(CultureInfo.InvariantCulture);
                    }

                    // The diagnostic address is stored only when the module entry has
                    // IsDiagnosticAddress set, while the type is stored for each module.
                    if (moduleSlave.IsDiagnosticAddress)
                    {
                        modulCustomProperties["S7DiagnosticAdress"] = moduleSlave.S7DiagnosticAdress.ToString(CultureInfo.InvariantCulture);
                    }

                    modulCustomProperties["S7VirtualLogicAddressType"] = moduleSlave.S7DiagnosticAdressType.ToString(CultureInfo.InvariantCulture);

                    // Each module is listed under its owner and also in the flat Slaves list,
                    // after its owner and any earlier modules.
                    slave.Modules.Add(moduleSlave);
                    this.Slaves.Add(moduleSlave);
                    this.InputImageSize += moduleSlave.InputImageSize;
                    this.OutputImageSize += moduleSlave.OutputImageSize;
                }
            }

            // Runs once, after all slaves and modules are listed; DeleteAllAddressFlag is cleared
            // only when the calculation gets this far.
            this.CalculateIoMapping();
            this.DeleteAllAddressFlag = false;
        }

        /// <inheritdoc/>
        public override void UpdateAcontisModelAddresses()
        {
            // Same mode and root-slave preconditions as CalcAddress.
            if (this.EthercatConfiguration?.EthercatModelInstance.EcMainDialogViewModel.CurrOpMode != EcViewModel.OperationMode.EConfig)
            {
                return;
            }

            var ethercatConfiguration = this.EthercatConfiguration.EthercatModelInstance.EthercatDevice;

            if (ethercatConfiguration?.RootSlave == null)
            {
                return;
            }

            // Only the totals are reset; the Slaves list from the last CalcAddress is reused.
            this.InputImageSize = this.OutputImageSize = 0;

            foreach (var acontisSlave in ethercatConfiguration.Slaves)
            {
                // First throws InvalidOperationException when a device-model slave has no entry,
                // so CalcAddress must have run since slaves were added.
                var slave = this.Slaves.First(s => s.Configuration == acontisSlave);
                // S7 addresses are re-read from the bus components, while the slave image sizes
                // stay as CalcAddress computed them.
                var comp = slave.IsEbusSlave ? this.FindPelnoliaCouplerComponentForEBusSlave(acontisSlave) : this.FindPelnoliaCouplerComponent(acontisSlave);

                if (slave.InputImageSize > 0)
                {
                    slave.S7StartAdressInput = comp.InputStartAddress;
                    slave.S7VariablesCollection = FindBusComponentHardwareVariables(comp);
                    slave.S7EndAdressInput = slave.S7StartAdressInput + slave.InputImageSize - 1;

                    acontisSlave.CustomProperties["S7StartAdressInput"] = slave.S7StartAdressInput.ToString(CultureInfo.InvariantCulture);
                    acontisSlave.CustomProperties["S7EndAdressInput"] = slave.S7EndAdressInput.ToString(CultureInfo.InvariantCulture);
                }

                if (slave.OutputImageSize > 0)
                {
                    slave.S7StartAdressOutput = comp.OutputStartAddress;
                    slave.S7VariablesCollection = FindBusComponentHardwareVariables(comp);
                    slave.S7EndAdressOutput = slave.S7StartAdressOutput + slave.OutputImageSize - 1;

                    acontisSlave.CustomProperties["S7StartAdressOutput"] = slave.S7StartAdressOutput.ToString(CultureInfo.InvariantCulture);
                    acontisSlave.CustomProperties["S7EndAdressOutput"] = slave.S7EndAdressOutput.ToString(CultureInfo.InvariantCulture);
                }

                // Same diagnostic-address choice as in CalcAddress. S7DiagnosticAdressType is not
                // recomputed, so the type written below is the one CalcAddress set.
                if (slave.InputImageSize > 0 && slave.OutputImageSize > 0)
                {
                    slave.S7DiagnosticAdress =
                        (uint)Math.Min(slave.S7StartAdressInput, slave.S7StartAdressOutput);
                }
                else if (slave.InputImageSize <= 0 && slave.OutputImageSize <= 0)
                {
                    slave.S7DiagnosticAdress = (uint)comp.DiagnosticAddress;
                }
                else if (0 < slave.InputImageSize)
                {
                    slave.S7DiagnosticAdress = (uint)slave.S7StartAdressInput;
                }
                else
                {
                    slave.S7DiagnosticAdress = (uint)slave.S7StartAdressOutput;
                }

                acontisSlave.CustomProperties["S7DiagnosticAdress"] = slave.S7DiagnosticAdress.ToString(CultureInfo.InvariantCulture);
                acontisSlave.CustomProperties["S7VirtualLogicAddressType"] = slave.S7DiagnosticAdressType.ToString(CultureInfo.InvariantCulture);

                this.InputImageSize += slave.InputImageSize;
                this.OutputImageSize += slave.OutputImageSize;

                // Module handling
                foreach (var modulePair in acontisSlave.EniSlave.MdpData.SlotModulePairs)
                {
                    // Modules that CalcAddress skipped have no entry and are passed over.
                    var moduleSlave = this.Slaves.FirstOrDefault(m => m.Configuration == modulePair);
                    if (moduleSlave == null)
                    {
                        continue;
                    }

                    var modulCustomProperties = global::EcCore.EcCustomPropertyList.CreateMdpSlavesHelper(
                        acontisSlave.CustomProperties,
                        modulePair.Slot.Nr);

                    var moduleBusComponent = this.FindPelnoliaBusComponent(acontisSlave, modulePair);
                    // For modules the sizes come from the bus component's ByteSizeInput and
                    // ByteSizeOutput rather than from the PDOs. A size is overwritten only when
                    // positive, so a zero component size leaves the earlier module size in place.
                    if (moduleBusComponent.ByteSizeInput > 0)
                    {
                        moduleSlave.InputImageSize = moduleBusComponent.ByteSizeInput;
                        moduleSlave.S7StartAdressInput = moduleBusComponent.InputStartAddress;
                        moduleSlave.S7VariablesCollection = FindBusComponentHardwareVariables(moduleBusComponent);
                        moduleSlave.S7EndAdressInput = moduleSlave.S7StartAdressInput + moduleSlave.InputImageSize - 1;

                        modulCustomProperties["S7StartAdressInput"] = moduleSlave.S7StartAdressInput.ToString(CultureInfo.InvariantCulture);
                        modulCustomProperties["S7EndAdressInput"] = moduleSlave.S7EndAdressInput.ToString(CultureInfo.InvariantCulture);
                    }

                    if (moduleBusComponent.ByteSizeOutput > 0)
                    {
                        moduleSlave.OutputImageSize = moduleBusComponent.ByteSizeOutput;
                        moduleSlave.S7StartAdressOutput = moduleBusComponent.OutputStartAddress;
                        moduleSlave.S7VariablesCollection = FindBusComponentHardwareVariables(moduleBusComponent);
                        moduleSlave.S7EndAdressOutput = moduleSlave.S7StartAdressOutput + moduleSlave.OutputImageSize - 1;

                        modulCustomProperties["S7StartAdressOutput"] = moduleSlave.S7StartAdressOutput.ToString(CultureInfo.InvariantCulture);
                        modulCustomProperties["S7EndAdressOutput"] = moduleSlave.S7EndAdressOutput.ToString(CultureInfo.InvariantCulture);
                    }

                    // Input start first, then output start, then the component's
                    // DiagnosticAddress, in the same order as CalcAddress.
                    if (moduleSlave.InputImageSize > 0)
                    {
                        moduleSlave.S7DiagnosticAdress = (uint)moduleSlave.S7StartAdressInput;
                    }
                    else if (moduleSlave.OutputImageSize > 0)
                    {
                        moduleSlave.S7DiagnosticAdress = (uint)moduleSlave.S7StartAdressOutput;
                    }
                    else
                    {
                        moduleSlave.S7DiagnosticAdress = (uint)moduleBusComponent.DiagnosticAddress;
                    }

                    if (moduleSlave.IsDiagnosticAddress)
                    {
                        modulCustomProperties["S7DiagnosticAdress"] = moduleSlave.S7DiagnosticAdress.ToString(CultureInfo.InvariantCulture);
                    }

                    modulCustomProperties["S7VirtualLogicAddressType"] = moduleSlave.S7DiagnosticAdressType.ToString(CultureInfo.InvariantCulture);

                    // The totals are summed again from the refreshed slave and module sizes.
                    this.InputImageSize += moduleSlave.InputImageSize;
                    this.OutputImageSize += moduleSlave.OutputImageSize;
                }
            }
        }

        /// <inheritdoc/>
        public override bool CheckIsInputAddressValid(VPEcSlaveVm referenceSlave, int startAddress, int endAddress, ref string error)
        {
            // Only startAddress is passed to ValidateAddressRange, together with the bus component
            // of the slave or module. CalcAddress then runs whatever the result is, and the
            // manager's message comes back through error.
            IVPBusComponent busComponent = this.GetSlaveBusComponent(referenceSlave);

            var result =
                Speed7StudioAddressManager.ValidateAddressRange(busComponent, (uint)startAddress, EVPAccessType.Input);
            this.CalcAddress();
            error = result.ErrorMessage;
            return result.IsValid;
        }

        /// <inheritdoc/>
        public override bool CheckIsOutputAddressValid(VPEcSlaveVm referenceSlave, int startAddress, int endAddress, ref string error)
        {
            // Output counterpart of the input check above, with the same recalculation afterwards.
            IVPBusComponent busComponent = this.GetSlaveBusComponent(referenceSlave);

            var result =
                Speed7StudioAddressManager.ValidateAddressRange(
                    busComponent,
                    (uint)startAddress,
                    EVPAccessType.Output);
            this.CalcAddress();
            error = result.ErrorMessage;
            return result.IsValid;
        }

        /// <inheritdoc/>
        public override bool ApplyNewInputAddress(VPEcSlaveVm referenceSlave, uint startAddress, bool isDiagnostic = false)
        {
            // The bus component is resolved first, so a missing component throws before the
            // manager is checked.
            IVPBusComponent busComponent = this.GetSlaveBusComponent(referenceSlave);

            var addressManager = Speed7StudioAddressManager;
            // Without a VPAdressManager the method returns false and no recalculation happens.
            if (addressManager == null)
            {
                return false;
            }

            // The new start is applied in the hardware configuration. CalcAddress then reads the
            // component's updated InputStartAddress back into the slave entries and custom
            // properties.
            var result =
                addressManager.ApplyNewAddress(
                    startAddress,
                    EVPAccessType.Input,
                    busComponent,
                    null,
                    null);
            this.CalcAddress();
            return result;
        }

        /// <inheritdoc/>
        public override bool ApplyNewOutputAddress(VPEcSlaveVm referenceSlave, uint startAddress)
        {
            IVPBusComponent busComponent = this.GetSlaveBusComponent(referenceSlave);

            var addressManager = Speed7StudioAddressManager;
            if (addressManager == null)
            {
                return false;
            }

            // Same flow as ApplyNewInputAddress, for the output direction.
            var result =
                addressManager.ApplyNewAddress(
                    startAddress,
                    EVPAccessType.Output,
                    busComponent,
                    null,
                    null);
            this.CalcAddress();
            return result;
        }

        /// <inheritdoc/>
        public override void UpdateComponentsImageSize(global::EcCore.EcSlave slave, VPBusComponent component)
        {
            // A throw-away VPEcSlaveVm receives the computed sizes, so the Slaves list is
            // untouched. Bit sizes are byte sizes times 8: 3 input bytes give BitSizeInput 24.
            var tempSlave = new VPEcSlaveVm();
            CalcInputImageSize(slave, tempSlave);
            CalcOutputImageSize(slave, tempSlave);

            component.ByteSizeInput = tempSlave.InputImageSize;
            component.BitSizeInput = component.ByteSizeInput * 8;
            component.ByteSizeOutput = tempSlave.OutputImageSize;
            component.BitSizeOutput = component.ByteSizeOutput * 8;
        }

        /// <inhertidoc />
        public override bool UpdateBusComponentAddressConfiguration(
            IVPBusComponent busComponent)
        {
            long inputImageSizeInBit = 0;
            long outputImageSizeInBit = 0;

            var busComp = busComponent;
            // A null component is rejected with SystemException.
            if (busComp == null)
            {
                throw new SystemException($"Parameter {nameof(busComponent)} == null");
            }

            // VPComponentIo components are left unchanged and report no change.
            if (busComp is VPComponentIo)
            {
                // ignore Device I/O busmodules im Speed 7 Studio
                return false;
            }

            // The component must be either an EtherCAT slave component or a local-bus component;
            // any other type makes the second cast throw InvalidCastException.
            var selectedSlave = busComp is IVPEthercatSlaveComponent
                ? ((IVPEthercatSlaveComponent)busComp).Slave
                : ((IVPEthercatSlaveLocalBusComponent)busComp).Slave;

            // The entry is looked up by NodeId equal to the slave's Address. If none exists,
            // CalcAddress runs once, and First then throws InvalidOperationException if the slave
            // is still missing, for instance when CalcAddress returned early outside configuration
            // mode.
            VPEcSlaveVm slave = this.Slaves.FirstOrDefault(s => s.NodeId == selectedSlave.Address);

            if (slave == null)
            {
                this.CalcAddress();
                slave = this.Slaves.First(s => s.NodeId == selectedSlave.Address);
            }

            global::EcCore.EcSlave eniSlave = (global::EcCore.EcSlave)slave.Configuration;

            IEnumerable<global::EcEniEngine.EcEniSlavePdo.Pdo> inputPdos;
            IEnumerable<global::EcEniEngine.EcEniSlavePdo.Pdo> outputPdos;

            // PDO source by component kind: a slave component uses the slave's PDOs without
            // MDP-generated ones, an E-Bus local-bus component uses all PDOs, and any other
            // local-bus component uses the PDOs of its slot.
            if (busComp is IVPEthercatSlaveComponent vpEthercatSlaveComponent)
            {
                inputPdos = vpEthercatSlaveComponent.Slave.EniSlave.PdosData.InputPdos.Where(p => !p.MdpGenerated);
                outputPdos = vpEthercatSlaveComponent.Slave.EniSlave.PdosData.OutputPdos.Where(p => !p.MdpGenerated);
            }
            else if (((IVPEthercatSlaveLocalBusComponent)busComp).IsEbusSlave)
            {
                inputPdos = eniSlave.EniSlave.PdosData.InputPdos;
                outputPdos = eniSlave.EniSlave.PdosData.OutputPdos;
            }
            else
            {
                // Single throws unless exactly one slot matches the component's SlotNumber, and
                // each slot PDO with a sync manager must match exactly one slave PDO by index.
                var slotModuleData = eniSlave.EniSlave.MdpData.SlotModulePairs.Single(s => s.Slot.Nr == busComp.SlotNumber).EcSlotModulePair.Data;

                var tempInputPdos = new List<global::EcEniEngine.EcEniSlavePdo.Pdo>();
                var tempOutputPdos = new List<global::EcEniEngine.EcEniSlavePdo.Pdo>();

                foreach (var pdoEntry in slotModuleData.InputPdos.Where(p => p.Sm.HasValue))
                {
                    tempInputPdos.Add(eniSlave.EniSlave.PdosData.InputPdos.Single(e => e.Index == pdoEntry.Index));
                }

                foreach (var pdoEntry in slotModuleData.OutputPdos.Where(p => p.Sm.HasValue))
                {
                    tempOutputPdos.Add(eniSlave.EniSlave.PdosData.OutputPdos.Single(e => e.Index == pdoEntry.Index));
                }

                inputPdos = new ReadOnlyCollection<global::EcEniEngine.EcEniSlavePdo.Pdo>(tempInputPdos);
                outputPdos = new ReadOnlyCollection<global::EcEniEngine.EcEniSlavePdo.Pdo>(tempOutputPdos);
            }

            // Sizes are bit sums over PDOs with a sync manager, added as long.
            inputImageSizeInBit = inputPdos.Where(p => p.Sm.HasValue).Sum(p => (long)p.BitLen);
            outputImageSizeInBit = outputPdos.Where(p => p.Sm.HasValue).Sum(p => (long)p.BitLen);

            var oldInputImageSize = busComp.BitSizeInput;
            var oldOutputImageSize = busComp.BitSizeOutput;
            var somethingChanged = false;

            if (inputImageSizeInBit != oldInputImageSize)
            {
                somethingChanged = true;
                busComp.BitSizeInput = (int)inputImageSizeInBit;
                // Byte size rounds up: 12 bits give 1 + 1 = 2 bytes, 16 bits give 2, and 0 bits
                // give 0.
                busComp.ByteSizeInput = (int)((inputImageSizeInBit / 8) + (inputImageSizeInBit % 8 > 0 ? 1 : 0));
                // An input size of 0 clears the input start to -1; if outputs are also 0, the
                // component falls back to a diagnostic address of 0.
                if (busComp.BitSizeInput == 0)
                {
                    busComp.InputStartAddress = -1;
                    if (outputImageSizeInBit == 0)
                    {
                        busComp.IsDiagnosticAddress = true;
                        busComp.DiagnosticAddress = 0;
                    }
                }
                else if (busComp.IsDiagnosticAddress)
                {
                    // Having inputs again ends diagnostic-address use for the component.
                    busComp.IsDiagnosticAddress = false;
                    busComp.DiagnosticAddress = 0;
                }
            }

            if (outputImageSizeInBit != oldOutputImageSize)
            {
                somethingChanged = true;
                busComp.BitSizeOutput = (int)outputImageSizeInBit;
                busComp.ByteSizeOutput = (int)((outputImageSizeInBit / 8) + (outputImageSizeInBit % 8 > 0 ? 1 : 0));
                // The output start is cleared to -1 only when the output size is 0. A non-zero
                // output size ends diagnostic-address use, and a zero one sets IsDiagnosticAddress
                // whatever the input size is.
                busComp.OutputStartAddress = busComp.BitSizeOutput == 0 ? -1 : busComp.OutputStartAddress;
                if (busComp.BitSizeOutput != 0)
                {
                    busComp.IsDiagnosticAddress = false;
                    busComp.DiagnosticAddress = 0;
                }
                else
                {
                    busComp.IsDiagnosticAddress = true;
                }
            }

            // A compile is requested only when either bit size actually changed, and the return
            // value tells the caller whether anything was written.
            if (somethingChanged)
            {
                S7SEthercatConfiguration?.SignalEthercatConfigurationCompileRequired();
            }

            return somethingChanged;
        }

        /// <summary>
        /// Gets EtherCAT Configuration Model object
        /// </summary>
        public override IVPEthercatConfiguration EthercatConfiguration
        {
            get
            {
                // The base-class configuration is always the S7-specific one from the constructor
                // or from the S7SEthercatConfiguration setter.
                return S7SEthercatConfiguration;
            }
        }

        /// <summary>
        /// Gets or sets Configuration Model object for an S7 Studio Project
        /// </summary>
        public IVPS7SEthercatConfiguration S7SEthercatConfiguration
        {
            // Setting this also changes EthercatConfiguration and the chain behind
            // Speed7StudioAddressManager, so a replacement after Init makes Dispose detach from
            // the new chain instead of the one subscribed to.
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7SEtherCatAdressManager"/> class.
        /// </summary>
        /// <param name="ethercatConfiguration">S7 Studio Configuration</param>
        public VPS7SEtherCatAdressManager(IVPS7SEthercatConfiguration ethercatConfiguration)
        {
            // Both maximum bus-system byte sizes are set to 2048.
            this.S7InputMaxByteSizeBussystem = 2048;
            this.S7OutputMaxByteSizeBussystem = 2048;

            // ethercatConfiguration must not be null, because its EthercatMasterElement is read
            // below for the address bounds.
            this.S7SEthercatConfiguration = ethercatConfiguration;
            this.DeleteAllAddressFlag = false;
            this.InputImageSize = this.OutputImageSize = 0;
            // Slaves starts empty and the configuration invalid until a CalcAddress finds a root
            // slave.
            this.Slaves = new ObservableCollection<VPEcSlaveVm>();
            // The I/O mapping keeps a back reference to this manager.
            this.IoMapping = new VPEthercatIoMapping() { OwnerAdressManager = this };
            this.IsAdressConfigurationValid = false;

            this.S7StartAdressBussystemInput = 0;
            this.S7EndAdressBussystemInput = this.S7SEthercatConfiguration.EthercatMasterElement.MaxInputAddressArea;
            this.S7StartAdressBussystemOutput = 0;
            this.S7EndAdressBussystemOutput = this.S7SEthercatConfiguration.EthercatMasterElement.MaxOutputAddressArea;
            // Each direction starts with one range from 0 to the master's maximum address area.
            this.S7BussystemInputAddressRanges = new List<VPAddressRange>() { new VPAddressRange(0, this.S7EndAdressBussystemInput) };
            this.S7BussystemOutputAddressRanges = new List<VPAddressRange>() { new VPAddressRange(0, this.S7EndAdressBussystemOutput) };
        }

        /// <summary>
        /// Resets the bus-system start and end bounds; called by CalcAddress before any slave is
        /// processed.
        /// </summary>
        private void GetOverallAddressRanges()
        {
            this.S7StartAdressBussystemInput = 0;
            this.S7EndAdressBussystemInput = this.EthercatConfiguration.EthercatMasterElement.MaxInputAddressArea;
            this.S7StartAdressBussystemOutput = 0;
            this.S7EndAdressBussystemOutput = this.EthercatConfiguration.EthercatMasterElement.MaxOutputAddressArea;
        }

        /// <summary>
        /// Finds the component for an E-Bus slave across all slave configurations. vpBusComponent
        /// is set only on a match, and the finally block checks it, so every path without a match,
        /// including the null-configuration return, logs an error and throws VPSystemException
        /// instead of returning null.
        /// </summary>
        private IVPBusComponent FindPelnoliaCouplerComponentForEBusSlave(global::EcCore.EcSlave slave)
        {
            IVPBusComponent vpBusComponent = null;

            try
            {
                if (this.EthercatConfiguration == null)
                {
                    return null;
                }

                foreach (var s in this.EthercatConfiguration.EthercatSlaves)
                {
                    var vpSlaveConfig = s;

                    if (vpSlaveConfig != null)
                    {
                        // FindEcSlaveOfConfig gives the same result on every pass; it is compared
                        // with each configuration's EcSlave when looking for an external slave
                        // component.
                        var ecSlave = FindEcSlaveOfConfig(slave);

                        foreach (var component in vpSlaveConfig.OwnerDevice.Components)
                        {
                            // A non-E-Bus component matches only as an
                            // IVPEthercatSlaveExternalSlaveComponent of the configuration whose
                            // EcSlave is the resolved one. An E-Bus component matches when it is
                            // flagged IsEbusSlave and its EBusSlave is the given slave itself.
                            if (!(component is IVPEthercatEbusComponent comp))
                            {
                                if (vpSlaveConfig.EcSlave == ecSlave && component is IVPEthercatSlaveExternalSlaveComponent)
                                {
                                    return vpBusComponent = (IVPBusComponent)component;
                                }

                                continue;
                            }

                            if (comp.IsEbusSlave && comp.EBusSlave == slave)
                            {
                                return vpBusComponent = comp;
                            }
                        }
                    }
                }

                return null;
            }
            finally
            {
                if (vpBusComponent == null)
                {
                    VPLoggingFunctions.Error(this, "Missing Component for Slave " + slave.Name + " - Type " + slave.Type);
                    throw new Pelnolia.VPSystem.VPException.VPSystemException(this, "VPS7SEtherCATAddressManager::UpdateAcontisModelAddresses", string.Format(global::Pelnolia.Fieldbus.VPEtherCAT.Languages.VPFieldbusEtherCATLanguageManager.Instance.GetText(61750015), slave.Name, slave.Type));
                }
            }
        }

        /// <summary>
        /// Any address change in the hardware configuration only flags the EtherCAT configuration
        /// for recompiling; addresses here are read again by the next CalcAddress or
        /// UpdateAcontisModelAddresses.
        /// </summary>
        private void OnAddressChangeInSPEED7Studio(object sender, VPAdressManager.VPAddressChangeEventArgs args)
        {
            this.S7SEthercatConfiguration.SignalEthercatConfigurationCompileRequired();
        }

        /// <summary>
        /// Finds the coupler of a non-E-Bus slave: the first component of the configuration whose
        /// EcSlave is the given slave that is a VPBusComponent and one of VPComponentSlioCoupler,
        /// VPEthercatSlaveExternalCouplerComponent or VPEthercatSlaveDriveOptionModule. As in the
        /// E-Bus lookup, a failed search logs and throws from the finally block.
        /// </summary>
        private VPBusComponent FindPelnoliaCouplerComponent(global::EcCore.EcSlave slave)
        {
            VPBusComponent couplerComponent = null;

            try
            {
                if (this.EthercatConfiguration == null)
                {
                    return null;
                }

                foreach (var s in this.EthercatConfiguration.EthercatSlaves)
                {
                    if (s != null)
                    {
                        var vpSlaveConfig = s;

                        if (vpSlaveConfig.EcSlave == slave)
                        {
                            foreach (var component in vpSlaveConfig.OwnerDevice.Components)
                            {
                                if (component is VPBusComponent comp)
                                {
                                    if (component is VPComponentSlioCoupler ||
                                        component is VPEthercatSlaveExternalCouplerComponent ||
                                        component is VPEthercatSlaveDriveOptionModule)
                                    {
                                        return couplerComponent = comp;
                                    }
                                }
                            }
                        }
                    }
                }

                return null;
            }
            finally
            {
                if (couplerComponent == null)
                {
                    VPLoggingFunctions.Error(this, "Missing Component for Slave " + slave.Name + " - Type " + slave.Type);
                    throw new Pelnolia.VPSystem.VPException.VPSystemException(this, "VPS7SEtherCATAddressManager::UpdateAcontisModelAddresses", string.Format(global::Pelnolia.Fieldbus.VPEtherCAT.Languages.VPFieldbusEtherCATLanguageManager.Instance.GetText(61750015), slave.Name, slave.Type));
                }
            }
        }

        /// <summary>
        /// Finds a module's component: the slave is resolved through FindEcSlaveOfConfig, then the
        /// first configuration with that EcSlave is searched for the first VPBusComponent whose
        /// SlotNumber equals the module's slot number. A null module never matches, and every path
        /// without a match throws from the finally block.
        /// </summary>
        private VPBusComponent FindPelnoliaBusComponent(global::EcCore.EcSlave slave, global::EcEniEngine.EcEniSlaveMdp.SlotModule module)
        {
            VPBusComponent couplerComponent = null;

            try
            {
                if (this.EthercatConfiguration == null)
                {
                    return null;
                }

                global::EcCore.EcSlave requestedSlave = FindEcSlaveOfConfig(slave);

                if (requestedSlave == null)
                {
                    return null;
                }

                var slaveConfig = this.EthercatConfiguration.EthercatSlaves.FirstOrDefault(s => s.EcSlave == requestedSlave);

                if (slaveConfig == null)
                {
                    return null;
                }

                foreach (var component in slaveConfig.OwnerDevice.Components)
                {
                    if (component is VPBusComponent comp)
                    {
                        if (module != null && comp.SlotNumber == (int)module.Slot.Nr)
                        {
                            return couplerComponent = comp;
                        }
                    }
                }

                return null;
            }
            finally
            {
                if (couplerComponent == null)
                {
                    VPLoggingFunctions.Error(this, $"Missing Component for Slave {slave} (Type: {slave.Type}) - Module {module.Name} Slot {module.Slot.Nr}");
                    throw new Pelnolia.VPSystem.VPException.VPSystemException(this, "VPS7SEtherCATAddressManager::UpdateAcontisModelAddresses", string.Format(global::Pelnolia.Fieldbus.VPEtherCAT.Languages.VPFieldbusEtherCATLanguageManager.Instance.GetText(61750017), module.Name, module.Slot.Nr, slave.Name, slave.Type));
                }
            }
        }

        /// <summary>
        /// Returns the Variables of the first VPElementVariables element whose configuration is an
        /// S7VariablesConfiguration. It returns null when there is no such element, and callers
        /// store that null as the entry's variable collection.
        /// </summary>
        private static VPS7VariableCollection<VPS7HardwareVariable> FindBusComponentHardwareVariables(IVPBusComponent vbusComponent)
        {
            VPS7VariableCollection<VPS7HardwareVariable> vpHardwareVariablesCollection = null;

            var pelnoliaElements = vbusComponent.Elements.Where(element => element is VPElementVariables);
            var elementVariables = pelnoliaElements as IList<IVPElement> ?? pelnoliaElements.ToList();

            if (elementVariables.Count() != 0)
            {
                var variables = elementVariables.Where(varConfig =>
                    ((VPElementVariables)varConfig).VariablesConfiguration is
                        global::Pelnolia.S7System.S7VariableTable.S7VariablesConfiguration)
                    .Select(vars =>
                        ((global::Pelnolia.S7System.S7VariableTable.S7VariablesConfiguration)
                            ((VPElementVariables)vars).VariablesConfiguration).Variables);

                IList<VPS7VariableCollection<VPS7HardwareVariable>> vpVariablesCollections = variables as IList<VPS7VariableCollection<VPS7HardwareVariable>> ?? variables.ToList();
                if (vpVariablesCollections.Count() != 0)
                {
                    vpHardwareVariablesCollection = vpVariablesCollections.First();
                }
            }

            return vpHardwareVariablesCollection;
        }

        /// <summary>
        /// Maps a list entry to its bus component: a Slave entry goes to its coupler or E-Bus
        /// component, and a Module entry goes to the owner slave's component at the module's slot.
        /// Any other entry type gives null, which is then passed on to the address manager.
        /// </summary>
        private IVPBusComponent GetSlaveBusComponent(VPEcSlaveVm referenceSlave)
        {
            IVPBusComponent busComponent = null;

            if (referenceSlave.SlaveType == VPEcSlaveVm.EVPEcSlaveVmType.Slave)
            {
                var slave = (global::EcCore.EcSlave)referenceSlave.Configuration;

                busComponent = !referenceSlave.IsEbusSlave ? this.FindPelnoliaCouplerComponent(slave) : this.FindPelnoliaCouplerComponentForEBusSlave(slave);
            }
            else if (VPEcSlaveVm.EVPEcSlaveVmType.Module == referenceSlave.SlaveType)
            {
                busComponent = this.FindPelnoliaBusComponent((global::EcCore.EcSlave)referenceSlave.OwnerSlave.Configuration, (global::EcEniEngine.EcEniSlaveMdp.SlotModule)referenceSlave.Configuration);
            }

            return busComponent;
        }
    }
}
