/*
 * Resolves motion-control device definitions for EtherCAT drive axes and builds and checks the S7
 * mapping between an axis and its slave's process data. LoadDeviceDefinition goes from the slave
 * element to its master's motion-control setup. It picks a definition by vendor and product code,
 * or else a fallback definition whose input mapping must match at least one input variable.
 * MapMotionControlDefaultMapping rewrites the slave's PDO assignment from the axis's device
 * definition, reapplies process image IDs and then validates the result with
 * CheckMotionControlMapping. GenerateMotionControlMapping reads the component's S7 variables and
 * turns the definition's mapping entries into mapping entries through AppendMappingVariable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using EcCore;

using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.S7VariableTable;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.MotionControl;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Drives
{
    /// <summary>
    /// Holds no fields beyond the shared Instance; every method works only on the objects passed
    /// in, so one instance can serve all callers.
    /// </summary>
    class VPEthercatMotionAxis
    {
        /// <summary>
        /// Returns null when any link is missing: the slave element, the master's motion-control
        /// setup, the fallback definition, the component's S7 variables, or an input mapping
        /// definition for the component's slot. It also returns null when no entry of that mapping
        /// finds a matching input variable.
        /// </summary>
        internal IVPMcDeviceDefinition LoadDeviceDefinition(IVPComponent ecatComponent)
        {
            var elemSlaveElement = ecatComponent.Elements.OfType<VPEthercatSlaveElement>().FirstOrDefault();
            var slaveCfg = elemSlaveElement?.FieldbusConfiguration as IVPS7SEthercatConfiguration;

            // The master is reached through the slave's fieldbus configuration, so a slave whose
            // configuration is of another type, or has no master, ends with null.
            var masterItem = slaveCfg?.MasterElement?.ItemOwner as IVPComponent;
            var motionControlSetup = masterItem?.Elements.OfType<IVPMotionControlSetup>().FirstOrDefault();
            if (motionControlSetup == null || elemSlaveElement == null)
            {
                return null;
            }

            // 1st searchhing for device definition with same data contained in slave element directly
            var definition = motionControlSetup.DeviceDefinitions.FirstOrDefault(dvcDefinition => dvcDefinition.IsValid(elemSlaveElement.ProductCode, elemSlaveElement.VendorId));
            if (definition != null)
            {
                return definition;
            }

            // 2nd: load generic device profile
            definition = motionControlSetup.DeviceDefinitions.FirstOrDefault(dvcDefinition => dvcDefinition.DeviceType == 5);
            if (definition == null)
            {
                return null;
            }

            // Check if slave contains communication variables
            var variableCfg = ecatComponent.Elements.OfType<IElemVariables>().FirstOrDefault()?.VariablesConfiguration as S7VariablesConfiguration;
            if (variableCfg == null)
            {
                return null;
            }

            // Only input operands are collected; output variables play no part in accepting the
            // fallback definition.
            var processDataInputs = variableCfg.Variables.Where(@var => @var.OperandType == Pelnolia.S7System.Enumeration.EVPS7VariableOperandType.Input).ToList();

            // Match variables to mapping entries
            var mappingDefinition = definition.MappingDefinitions.FirstOrDefault(mDef => mDef.SubSlot == (long)ecatComponent.SlotNumber && mDef.MappingDefinitionType == EVPMcDeviceMappingDefinitionTypes.Input);
            if (mappingDefinition == null)
            {
                return null;
            }

            // One matching entry is enough: the first entry that finds a variable, by PDO index
            // and subindex or by size, accepts the definition. Example: entries of 2 and 4 bytes
            // with variables lacking PDO info accept the definition if any input variable is 2 or
            // 4 bytes.
            foreach (var entry in mappingDefinition.MappingDefinitionEntries)
            {
                if (processDataInputs.FirstOrDefault(@var => @var.PdoInfo != null && @var.PdoInfo.PdoIndex == entry.Index && @var.PdoInfo.PdoSubIndex == entry.SubIndex) != null)
                {
                    return definition;
                }

                var varSize = entry.ByteSize;
                // Size fallback: an input variable whose total byte size differs from the entry's
                // by less than one counts as a match, whatever its PDO position.
                if (processDataInputs.FirstOrDefault(@var => Math.Abs(@var.TotalSizeInByte - varSize) < 1) != null)
                {
                    return definition;
                }
            }

            return null;
        }

        internal static VPEthercatMotionAxis Instance = new VPEthercatMotionAxis();

        /// <summary>
        /// A virtual axis always passes. Otherwise the axis needs a device definition and a mapping
        /// whose input and output counts equal the entry counts of the definition's input and
        /// output mappings for its submodule slot, where those exist. Every mapped entry also needs
        /// a non-empty S7 address. driveOptionModule is not read here.
        /// </summary>
        internal bool CheckMotionControlMapping(IVPPhysicalMotionControlAxis axis, IVPPhysicalMotionControlAxis driveOptionModule = null)
        {
            if (axis.PhysicalMotionControlAxisType == EVPMcAxisPhysicalType.Virtual)
            {
                return true;
            }

            if (axis.DeviceDefinition == null)
            {
                return false;
            }

            var motionMapping = axis.MotionControlMapping;
            var deviceDefInput = axis.DeviceDefinition?.MappingDefinitions.FirstOrDefault(mDef => mDef.SubSlot == axis.SubModuleSlot && mDef.MappingDefinitionType == EVPMcDeviceMappingDefinitionTypes.Input);
            var deviceDefOutput = axis.DeviceDefinition?.MappingDefinitions.FirstOrDefault(mDef => mDef.SubSlot == axis.SubModuleSlot && mDef.MappingDefinitionType == EVPMcDeviceMappingDefinitionTypes.Output);

            // With no mapping the null-conditional count is null, which never equals an int, so a
            // present input definition makes the check fail.
            if (deviceDefInput != null
                && motionMapping?.InputMapping.Count != deviceDefInput.MappingDefinitionEntries.Count)
            {
                return false;
            }

            if (deviceDefOutput != null
                && motionMapping?.OutputMapping.Count != deviceDefOutput.MappingDefinitionEntries.Count)
            {
                return false;
            }

            // Also reached when the definition has no input or output mapping for this slot, so a
            // missing mapping is still rejected here.
            if (motionMapping == null || motionMapping.InputMapping.Count(entry => string.IsNullOrEmpty(entry.MappingS7Address)) > 0)
            {
                return false;
            }

            if (motionMapping.OutputMapping.Count(entry => string.IsNullOrEmpty(entry.MappingS7Address)) > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needs a device definition and a slave element with an EcSlave, on the axis or else on
        /// the drive option module; otherwise it returns false before changing any PDO assignment.
        /// </summary>
        internal bool MapMotionControlDefaultMapping(IVPPhysicalMotionControlAxis axis, IVPPhysicalMotionControlAxis driveOptionModule = null)
        {
            if (axis.DeviceDefinition == null)
            {
                return false;
            }

            var component = axis as IVPComponent;
            var slaveElement = component?.Elements.OfType<VPEthercatSlaveElement>().FirstOrDefault();
            if (slaveElement?.EcSlave == null)
            {
                if (driveOptionModule == null)
                {
                    return false;
                }

                var optionComponent = driveOptionModule as IVPComponent;
                slaveElement = optionComponent?.Elements.OfType<VPEthercatSlaveElement>().FirstOrDefault();
                if (slaveElement?.EcSlave == null)
                {
                    return false;
                }
            }

            var ecSlave = slaveElement.EcSlave;
            var slaveFCfg = slaveElement.FieldbusConfiguration as IVPEthercatConfiguration;
            if (slaveFCfg == null)
            {
                return false;
            }

            // Each PDO currently bound to a sync manager goes to ChangeAssignment with false
            // first, so that afterwards only the PDOs named by the definition are passed with
            // true.
            foreach (var pdo in ecSlave.PdosData.Pdos.Where(pdo => pdo.Sm.HasValue))
            {
                ecSlave.PdosData.ChangeAssignment(pdo, false, true);
            }

            // Slave dependencies are updated between the clearing pass and the new assignments.
            ecSlave.UpdateSlaveDependencies(false);

            foreach (var mappingEntry in axis.DeviceDefinition.MappingInformations.InputInformationEntries)
            {
                // Matches a PDO by its index against the entry's Entry value; entries with no such
                // input PDO are skipped.
                var inputPdo = ecSlave.PdosData.InputPdos.FirstOrDefault(pdo => pdo.Index == mappingEntry.Entry);
                if (inputPdo != null)
                {
                    ecSlave.PdosData.ChangeAssignment(inputPdo, true, false);
                }
            }

            foreach (var mappingEntry in axis.DeviceDefinition.MappingInformations.OutputInformationEntries)
            {
                var outputPdo = ecSlave.PdosData.OutputPdos.FirstOrDefault(pdo => pdo.Index == mappingEntry.Entry);
                if (outputPdo != null)
                {
                    ecSlave.PdosData.ChangeAssignment(outputPdo, true, false);
                }
            }

            // Process image IDs for this slave are applied twice after the assignment change, once
            // with true and once with false.
            slaveFCfg.AdressManager.ApplyProcessImageIdForSlave(ecSlave, "1", true);
            slaveFCfg.AdressManager.ApplyProcessImageIdForSlave(ecSlave, "1", false);

            // The return value is the result of checking the axis's current mapping, not just
            // whether the PDO changes were made.
            return CheckMotionControlMapping(axis, driveOptionModule);
        }

        /// <summary>
        /// Returns null when the axis is not a component or has no variables element. Otherwise the
        /// mapping may be partial: slave address and cycle time are always set, but bus type,
        /// profile and entries only when a definition and input or output variables exist.
        /// </summary>
        internal IVPElemS7MotionControlMapping GenerateMotionControlMapping(IVPPhysicalMotionControlAxis axis, IVPPhysicalMotionControlAxis driveOptionModule = null)
        {
            var mapping = new VPElemS7MotionControlMapping();

            var component = axis as IVPComponent;
            if (component == null)
            {
                return null;
            }

            // Manage slave address
            var slaveElement = component.Elements.OfType<VPEthercatSlaveElement>().FirstOrDefault();
            if (slaveElement != null)
            {
                mapping.SlaveAddress = (uint)slaveElement.SlaveId;

                var slaveFieldbusConfiguration = (IVPS7SEthercatConfiguration)slaveElement.FieldbusConfiguration;
                mapping.CycleTime = slaveFieldbusConfiguration.CycleTimeOfIoData;
            }
            else if (driveOptionModule != null)
            {
                // Without a slave element on the axis, the option module's slave supplies the
                // address and cycle time.
                slaveElement = (driveOptionModule as IVPComponent).Elements.OfType<VPEthercatSlaveElement>().FirstOrDefault();
                if (slaveElement != null)
                {
                    mapping.SlaveAddress = (uint)slaveElement.SlaveId;

                    var slaveFieldbusConfiguration = (IVPS7SEthercatConfiguration)slaveElement.FieldbusConfiguration;
                    mapping.CycleTime = slaveFieldbusConfiguration.CycleTimeOfIoData;
                }
                else
                {
                    // With no slave element anywhere the slave address keeps its default and the
                    // cycle time is the constant 2000.
                    mapping.CycleTime = 2000;
                }
            }
            else
            {
                mapping.CycleTime = 2000;
            }

            Collection<IVPElemS7MotionControlMappingEntry> mappingListInput = new Collection<IVPElemS7MotionControlMappingEntry>();
            Collection<IVPElemS7MotionControlMappingEntry> mappingListOutput = new Collection<IVPElemS7MotionControlMappingEntry>();
            // Both empty collections are attached before any later return, so every returned
            // mapping has non-null input and output lists.
            mapping.InputMapping = mappingListInput;
            mapping.OutputMapping = mappingListOutput;

            if (!component.Elements.OfType<IElemVariables>().Any())
            {
                return null;
            }

            var variableElement = component.Elements.OfType<IElemVariables>().FirstOrDefault();
            if (variableElement == null)
            {
                return mapping;
            }

            var variableConfiguration = variableElement.VariablesConfiguration as S7VariablesConfiguration;
            if (variableConfiguration == null)
            {
                return mapping;
            }

            if (axis.DeviceDefinition == null)
            {
                return mapping;
            }

            var input = variableConfiguration.Variables.Where(var => var.OperandType == Pelnolia.S7System.Enumeration.EVPS7VariableOperandType.Input).ToList();
            var output = variableConfiguration.Variables.Where(var => var.OperandType == Pelnolia.S7System.Enumeration.EVPS7VariableOperandType.Output).ToList();
            if (input.Count == 0 && output.Count == 0)
            {
                return mapping;
            }

            mapping.BusType = EVPMotionBusType.EtherCAT;
            mapping.ProfileVersion = 1;
            mapping.MotionMappingType = EVPMotionMappingType.DefaultMotionMapping;

            if (!input.Any() && !output.Any())
            {
                return mapping;
            }

            if (input.Count > 0)
            {
                // The lower slave data address is the offset of the first input variable in
                // configuration order.
                mapping.LowerSlaveDataAddress = (uint)input[0].AddressOffset;
            }

            var deviceDefInput = axis.DeviceDefinition?.MappingDefinitions.FirstOrDefault(mDef => mDef.SubSlot == axis.SubModuleSlot && mDef.MappingDefinitionType == EVPMcDeviceMappingDefinitionTypes.Input);
            var deviceDefOutput = axis.DeviceDefinition?.MappingDefinitions.FirstOrDefault(mDef => mDef.SubSlot == axis.SubModuleSlot && mDef.MappingDefinitionType == EVPMcDeviceMappingDefinitionTypes.Output);

            if (deviceDefInput != null)
            {
                // Each entry is matched by PDO index and subindex, then by size, and the same
                // variable may be picked for several entries. Entries without a match add nothing,
                // so the list can end shorter than the definition and then fail
                // CheckMotionControlMapping.
                foreach (var entry in deviceDefInput.MappingDefinitionEntries)
                {
                    var dataVar = input.FirstOrDefault(@var => @var.PdoInfo != null && @var.PdoInfo.PdoIndex == entry.Index && @var.PdoInfo.PdoSubIndex == entry.SubIndex);
                    if (dataVar == null)
                    {
                        var varSize = entry.ByteSize;
                        dataVar = input.FirstOrDefault(@var => Math.Abs(@var.TotalSizeInByte - varSize) < 1);
                    }

                    if (dataVar != null)
                    {
                        AppendMappingVariable(mappingListInput, dataVar);
                        // A virtual axis keeps only its first matched input and, by the condition
                        // below, gets no outputs.
                        if (axis.PhysicalMotionControlAxisType == EVPMcAxisPhysicalType.Virtual)
                        {
                            break;
                        }
                    }
                }
            }

            if (axis.PhysicalMotionControlAxisType != EVPMcAxisPhysicalType.Virtual && deviceDefOutput != null)
            {
                foreach (var entry in deviceDefOutput.MappingDefinitionEntries)
                {
                    // Outputs are matched by PDO index and subindex only, with no size fallback.
                    var dataVar = output.FirstOrDefault(@var => @var.PdoInfo != null && @var.PdoInfo.PdoIndex == entry.Index && @var.PdoInfo.PdoSubIndex == entry.SubIndex);
                    if (dataVar != null)
                    {
                        AppendMappingVariable(mappingListOutput, dataVar);
                    }
                }
            }

            return mapping;
        }

        /// <summary>
        /// For a null variable an entry with default values is added; otherwise the entry copies
        /// the variable's byte size, name, address and address offset, with size and offset cast to
        /// uint.
        /// </summary>
        private static void AppendMappingVariable(ICollection<IVPElemS7MotionControlMappingEntry> mappingListCollection, VPS7VariableBase s7Variable)
        {
            if (s7Variable == null)
            {
                mappingListCollection.Add(new VPElemS7MotionControlMappingEntry());
                return;
            }

            mappingListCollection.Add(
                new VPElemS7MotionControlMappingEntry
                {
                    MappingByteLenght = (uint)s7Variable.TotalSizeInByte,
                    MappingEntryName = s7Variable.Name,
                    MappingS7Address = s7Variable.Address,
                    MappingS7AddressOffset = (uint)s7Variable.AddressOffset,
                });
        }
    }
}
