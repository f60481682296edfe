/*
 * Turns the entries of EtherCAT PDOs into S7 hardware variables with addresses, names and
 * comments, and adds them to the slave's variable collection. GetHwVariables hands each PDO in
 * turn to GenerateDefaultVariablesForComponent, which picks input or output from the PDO type and
 * calls GenerateVariables. That method walks each entry bit by bit or byte by byte, starting from
 * the slave's S7 start address. Static fields keep the last slave, direction, bit position and
 * accumulated PDO size, so consecutive PDOs of one slave and direction continue where the previous
 * one ended, and the PDOs must be passed in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using EcEniEngine;
using EcResources.Logger;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.S7System;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.S7VariableTable;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    public class VPEtherCatHwVariablesManager
    {
        #region Constants

        /// <summary>
        /// Direction tags used in the fallback variable name. AnalogInput is also the substring
        /// searched for in the PDO name to choose the analog tags.
        /// </summary>
        private const string DigitalOutput = "DO";
        private const string DigitalInput = "DI";
        private const string AnalogOutput = "AO";
        private const string AnalogInput = "AI";

        #endregion Constants

        #region Internal methods

        /// <summary>
        /// PDOs without a sync manager are skipped and leave the static state untouched. An EInput
        /// PDO maps to Input operands, and every other PDO type maps to Output.
        /// </summary>
        internal static void GenerateDefaultVariablesForComponent(VPEcSlaveVm slaveVm, EcInfoPdo pdo, S7VariablesConfiguration variablesConfiguration = null)
        {
			if (pdo.Sm == null)
				return;

            EVPS7VariableOperandType operandType;
            if (pdo.Type == EcPdoType.EInput)
            {
                operandType = EVPS7VariableOperandType.Input;
            }
            else
            {
                operandType = EVPS7VariableOperandType.Output;
            }
            GenerateVariables(slaveVm, pdo, operandType, variablesConfiguration);
        }

        /// <summary>
        /// Processes the PDOs in the given order. Because GenerateVariables carries its address
        /// position from one call to the next, reordering the sequence shifts the addresses of
        /// later PDOs.
        /// </summary>
        internal static void GetHwVariables(VPEcSlaveVm module, IEnumerable<EcInfoPdo> pdos, S7VariablesConfiguration variablesConfiguration = null)
        {
            foreach (EcInfoPdo pdo in pdos)
            {
                GenerateDefaultVariablesForComponent(module, pdo, variablesConfiguration);
            }
        }

        #endregion Internal methods

        #region Private methods

        /// <summary>
        /// Builds one variable per bit for entries under 8 bits, one per entry for 8 to 32 bits,
        /// and one per byte above 32 bits. Entries with Index 0 advance the address but produce no
        /// variable.
        /// </summary>
        private static void GenerateVariables(VPEcSlaveVm slaveVm, EcInfoPdo pdo, EVPS7VariableOperandType operandType, S7VariablesConfiguration variablesConfiguration = null)
        {
            string operandTypeAddressPrefix = VPHardwareVariablesManager.GetOperandTypeAddressPrefix(operandType);
            int currentAddress = operandType == EVPS7VariableOperandType.Input
                                                    ? slaveVm.S7StartAdressInput
                                                    : slaveVm.S7StartAdressOutput;
            // A new slave or direction restarts at the slave's start address. Otherwise the whole
            // bytes of the bits already consumed are added, e.g. two earlier 16-bit entries (32
            // bits) move a start of 10 to 14.
            if ((slaveVm != _lastSlave) || (_lastSlaveOperandType != operandType))
            {
                _lastSlavePdoSize = 0;
            }
            else
            {
               currentAddress += _lastSlavePdoSize/8;
            }

            // Both the slave and the direction are compared here, so the bit position carries over
            // only between PDOs of the same slave and direction; a full byte is already in the size.
            int currentBitPosition = (_lastSlave == slaveVm && _lastSlaveOperandType == operandType) ? _lastSlaveBitPosition % 8 : 0;

            foreach (EcInfoPdoEntry currentEntry in pdo.PdoEntries)
            {
                try
                {
                    for (int i = 0; i < currentEntry.BitLen; )
                    {
                        // After bit 7 the position wraps to 0. The byte address moves on only when
                        // the PDO has more than one entry.
                        if (currentBitPosition > 7)
                        {
                            currentBitPosition = 0;
                            if (pdo.PdoEntries.Count > 1)
                            {
                                currentAddress++;
                            }
                        }
                        VPS7HardwareVariable curVariable = null;
                        if (currentEntry.Index != 0) //sth like 'reserved'
                        {
                            string directionString;
                            // Entries narrower than a byte get digital tags. Wider ones get analog
                            // tags when the upper-case PDO name contains AI, and VI or VO
                            // otherwise. The operand type still decides the direction, so an
                            // output PDO whose name contains AI gets AO.
                            if (currentEntry.BitLen < 8)
                            {
                                directionString = operandType == EVPS7VariableOperandType.Input
                                    ? DigitalInput
                                    : DigitalOutput;
                            }
                            else if (!string.IsNullOrEmpty(pdo.Name) && pdo.Name.ToUpper().Contains(AnalogInput))
                            {
                                directionString = operandType == EVPS7VariableOperandType.Input
                                    ? AnalogInput
                                    : AnalogOutput;
                            }
                            else
                            {
                                directionString = operandType == EVPS7VariableOperandType.Input
                                    ? "VI"
                                    : "VO";
                            }

                            S7DataTypeBaseDefinition.EVPS7DataTypes s7DataType = VPHardwareVariablesManager.GetS7DataTypeDefinition(currentEntry.BitLen);
                            string dataTypeTag = Enum.GetName(typeof (S7DataTypeBaseDefinition.EVPS7DataTypes), s7DataType);
                            // When the slave view model has no name, the device name and slot come
                            // from the owning slave, or are empty if there is no owning slave.
                            string module = string.IsNullOrEmpty(slaveVm.Name) ? (slaveVm.OwnerSlave != null ? slaveVm.OwnerSlave.Name : string.Empty) : slaveVm.Name;
                            string slotString = string.IsNullOrEmpty(slaveVm.Name) ? (slaveVm.OwnerSlave != null ? slaveVm.OwnerSlave.Slot.ToString(CultureInfo.InvariantCulture) : string.Empty) : slaveVm.Slot.ToString(CultureInfo.InvariantCulture);
                            string comment = string.Format("{0} {1} {2} [Device: {3} Slot {4}]", slaveVm.Name,
                                            currentEntry.Name, currentEntry.Comment ?? string.Empty, module, slotString);
                            string address = operandTypeAddressPrefix +
                                             VPHardwareVariablesManager.GetSimaticManagerDataTypeString(
                                                 currentEntry.BitLen);
                            // Bit entries are addressed as byte.bit, e.g. address 10 and bit 3
                            // give 10.3. Wider entries use just the byte.
                            string finalAddress = currentEntry.BitLen < 8
                                                      ? string.Format("{0:d}.{1:d}", currentAddress, currentBitPosition)
                                                      : currentAddress.ToString(CultureInfo.InvariantCulture);
                            // The comment always shows byte.bit, even for byte-wide entries, where
                            // the bit is 0. The group is the first variable group of the
                            // configuration, or empty when there is no configuration.
                            curVariable = new VPS7HardwareVariable
                            {
                                Owner = variablesConfiguration,
                                DataTypeTag = dataTypeTag,
                                Address = string.Format("{0} {1}", address, finalAddress),
                                Comment =
                                    string.Format("{0} {1}.{2} - {3}", address, currentAddress,
                                                  currentBitPosition, comment),
                                GroupName = variablesConfiguration == null ? String.Empty : variablesConfiguration.VariableGroups[0].Name,
                                OperandType = operandType,
                                IsDataTypeEditable = false,
                                PdoInfo = new VPS7VariablePdoInfo {PdoIndex = (int) currentEntry.Index, PdoSubIndex = (int)(currentEntry.Subindex.HasValue ? currentEntry.Subindex.Value : 0)},
                                IsRemoveable = true
                            };
                            // Named entries of at least a byte get a name built from four parts:
                            // the lower-case data type string, the entry name without spaces (cut
                            // to 18 characters, with quotes and dollar signs replaced by
                            // underscores), the byte address and the node id.
                            if (!string.IsNullOrEmpty(currentEntry.Name) &&
                                (currentEntry.BitLen >= 8))
                            {
                                string name = currentEntry.Name.Replace(" ", string.Empty);
                                if (name.Length >= 18) name = name.Substring(0, 18);
                                name = name.Replace('\'', '_');
                                name = name.Replace('"', '_');
                                name = name.Replace('$', '_');
                                curVariable.Name = string.Format("{0}_{1}_{2}_{3}",
                                                                 VPHardwareVariablesManager.GetSimaticManagerDataTypeString(
                                                                     currentEntry.BitLen).ToLower(),
                                                                 name, currentAddress,
                                                                 slaveVm.OwnerSlave != null
                                                                     ? slaveVm.OwnerSlave.NodeId
                                                                     : slaveVm.NodeId);
                                // Names over 148 characters are brought to that length by
                                // shortening only the entry-name part by the excess, e.g. a
                                // 150-character name drops 2 characters from it.
                                if (curVariable.Name.Length > 148)
                                {
                                    int diff = curVariable.Name.Length - 148;
                                    name = name.Substring(0, name.Length - diff);
                                    curVariable.Name = string.Format("{0}_{1}_{2}_{3}",
                                                                     VPHardwareVariablesManager.GetSimaticManagerDataTypeString(
                                                                         currentEntry.BitLen).ToLower(),
                                                                     name, currentAddress,
                                                                     slaveVm.OwnerSlave != null
                                                                         ? slaveVm.OwnerSlave.NodeId
                                                                         : slaveVm.NodeId);
                                }
                            }
                            else
                            {
                                // Bit entries and unnamed entries get a name from x, the direction
                                // tag, the byte, the bit and the node id, e.g. x_DI_10_3_ followed
                                // by the node id.
                                curVariable.Name = string.Format("x_{0}_{1}_{2}_{3}", directionString,
                                                                 currentAddress, currentBitPosition,
                                                                 slaveVm.OwnerSlave != null
                                                                     ? slaveVm.OwnerSlave.NodeId
                                                                     : slaveVm.NodeId);
                            }
                        }

                        // Entries of 8 to 32 bits move the address by their rounded-up byte count
                        // and finish in one pass, e.g. 12 bits move it 2 bytes. Longer entries are
                        // consumed one byte per pass.
                        if (currentEntry.BitLen > 7)
                        {
                            if (currentEntry.BitLen <= 32)
                            {
                                int numberOfWords = (int)(currentEntry.BitLen % 8 == 0 ? currentEntry.BitLen / 8 : (currentEntry.BitLen / 8) + 1);
                                currentAddress += numberOfWords;
                                i += (int)currentEntry.BitLen;
                            }
                            else
                            {
                                currentAddress++;
                                i += 8;
                            }
                            currentBitPosition = 0;
                        }
                        else
                        {
                            // Sub-byte entries consume one bit per pass.
                            currentBitPosition++;
                            i++;
                        }

                        if (curVariable != null)
                        {
                            slaveVm.S7VariablesCollection.Add(curVariable);
                        }
                        // Saved after every pass so that the next PDO of this slave and direction
                        // can continue from this bit position.
                        _lastSlaveBitPosition = currentBitPosition;
                        _lastSlave = slaveVm;
                    }
                    // The full bit length counts toward the carried size, including reserved
                    // entries that produced no variable.
                    _lastSlavePdoSize += (int)currentEntry.BitLen;
                    _lastSlaveOperandType = operandType;
                }
                catch (Exception ex)
                {
                    // A failing entry is logged and skipped. Its bits are then not added to the
                    // carried size, and the loop continues with the next entry.
                    LogManager.GlobalLogger.LogError(ex.Message);
                }
            }
        }

        #endregion Private methods

        /// <summary>
        /// Static, so shared by every call. They hold where the previous PDO ended, and
        /// GenerateVariables compares them with the slave and direction of the current call.
        /// </summary>
        private static VPEcSlaveVm _lastSlave;
        private static int _lastSlaveBitPosition;
        private static int _lastSlavePdoSize;
        private static EVPS7VariableOperandType _lastSlaveOperandType;
    }
}
