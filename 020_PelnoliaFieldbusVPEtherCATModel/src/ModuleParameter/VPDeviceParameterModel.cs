using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EcCore;
using EcEniEngine;
using Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter.DataImport;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter
{
    #region Classes

    /// <summary>
    ///     Handles the module parameter for Pelnolia35X
    /// </summary>
    public class VPDeviceParameterModel
    {
        #region Data Members

        private readonly VPParameterBase _deviceParameter;
        private bool _blockHandleParameterUpdateEvent;

        private readonly EcSlave _ownerSlave;

        #endregion

        [ExcludeFromCodeCoverage]
        public IElemParameterConfiguration ParameterConfiguration
        {
            get { return _deviceParameter.ParameterConfiguration; }
        }

        [ExcludeFromCodeCoverage]
        public IEnumerable<KeyValuePair<IVPS7Parameter, IEnumerable<IVPEthercatDeviceParameterInfo>>>
            ParameterMapping
        {
            get { return _deviceParameter.ParameterMapping; }
        }

        [ExcludeFromCodeCoverage]
        public byte[] ParameterData
        {
            get { return _deviceParameter.ParameterBlock; }
        }

        [ExcludeFromCodeCoverage]
        public IVPS7ParameterGroup ParameterGroup
        {
            // Only the first parameter group is exposed; this throws if the configuration has no
            // groups.
            get { return _deviceParameter.ParameterConfiguration.ParameterGroups[0]; }
        }

        /// <summary>
        ///     EtherCAT module device-slave
        /// </summary>
        [ExcludeFromCodeCoverage]
        public EcSlave Slave
        {
            get { return _deviceParameter.Slave; }
        }

        /// <summary>
        ///     Ctor of VPDeviceParameterModel for a module
        /// </summary>
        /// <param name="ownerSlave">EtherCAT module device-slave</param>
        /// <param name="module">The modules pair including configslot and instance-module</param>
        public VPDeviceParameterModel(EcSlave ownerSlave, EcConfigSlotModulePair module)
        {
            _ownerSlave = ownerSlave;
            _deviceParameter = new VPSlioModuleParameter(module, ownerSlave);
        }

        /// <summary>
        ///     Ctor for coupler or controller
        /// </summary>
        /// <param name="coupler">The owner slave</param>
        public VPDeviceParameterModel(EcSlave coupler)
        {
            _ownerSlave = coupler;
            _deviceParameter = new VPSlioCouplerParameter(_ownerSlave);
        }

        /// <summary>
        ///     Load data and reinit the interface
        /// </summary>
        /// <returns>True if load was successful otherwise false</returns>
        public bool Initialize()
        {
            if (_ownerSlave == null)
                return false;

            // Only slaves whose type contains "053-1EC" get parameter handling; all others report
            // false.
            if (!_ownerSlave.Type.Contains("053-1EC"))
                return false;

            var returnState = false;
            try
            {
                _blockHandleParameterUpdateEvent = true;
                if (_deviceParameter.Load())
                {
                    returnState = _deviceParameter.LoadDefaultParameter();

                    // Values from an existing init command override the defaults loaded just
                    // before, and in that case returnState is the result of this load alone.
                    if(IsInitCommandExist())
                        returnState = _deviceParameter.LoadParameterValuesFromInitCommand(_deviceParameter.ParameterInitCommand.GetInitCommand());

                    // Removing the handler before adding it keeps repeated Initialize calls from
                    // subscribing it more than once.
                    _deviceParameter.ParameterConfiguration.OnParameterValueChanged -= OnParameterValueChanged;
                    _deviceParameter.ParameterConfiguration.OnParameterValueChanged += OnParameterValueChanged;
                }
            }
            finally
            {
                _blockHandleParameterUpdateEvent = false;
            }
            return returnState;
        }

        /// <summary>
        ///     Update parameter from initCommand in EcSlave and notify anyone else
        /// </summary>
        /// <returns>True if successful, false otherwise</returns>
        public bool UpdateParameterFromInitCommand()
        {
            return _deviceParameter.LoadParameterValuesFromInitCommand(
                _deviceParameter.ParameterInitCommand.GetInitCommand());
        }

        /// <summary>
        ///     Update parameter from initCommand in EcSlave and notify anyone else
        /// </summary>
        /// <param name="initCommand">The init command</param>
        /// <returns>True if successful, false otherwise</returns>
        internal bool UpdateParameterFromInitCommand(EcSlaveCfgCoe.InitCmd initCommand)
        {
            return _deviceParameter.LoadParameterValuesFromInitCommand(initCommand);
        }

        /// <summary>
        ///     Change parameter data block and notify anyone else
        /// </summary>
        /// <param name="parameterDataBlock"></param>
        internal void UpdateParameterDataBlock(byte[] parameterDataBlock)
        {
            _deviceParameter.LoadParameterFromDataBlock(parameterDataBlock);
        }

        /// <summary>
        ///     Restore default parameter values
        /// </summary>
        public void RestoreDefaultValues()
        {
            // The init command is removed before the defaults are reloaded, so the slave keeps no
            // stale parameter data.
            if (IsInitCommandExist())
                _deviceParameter.ParameterInitCommand.DeleteInitCommand(ParameterData);

            _deviceParameter.LoadDefaultParameter();
        }

        private void OnParameterValueChanged(IVPS7ParameterValue changedValue)
        {
            if (_blockHandleParameterUpdateEvent)
                return;

            var ownerParameter = changedValue.Owner as IVPS7Parameter;
            if (ownerParameter == null)
                return;

            var mapEntry =
                ParameterMapping.First(k => k.Key.Identifier == ownerParameter.Identifier);

            CopyValueToParameterData(mapEntry, changedValue.ValueAsString);
            // Every value change writes the whole block into the slave's init command, creating
            // the command if it does not exist yet.
            _deviceParameter.ParameterInitCommand.CreateInitCommand(ParameterData);

            try
            {
                // Exceptions from the notification are swallowed, so a failing listener does not
                // undo the block and init command already written above.
                _ownerSlave.Device.SendGenericNotification(this,
                    new GenericNotificationEventArgs {Code = NotificationCode.EOnInitCmdTabChanged});
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        ///     Checks if for this module are already and InitCommand for setting the parameter
        /// </summary>
        /// <returns>True if init command exists for module otherwise false</returns>
        public bool IsInitCommandExist()
        {
            return _deviceParameter.ParameterInitCommand.IsInitCommandExist();
        }

        private void CopyValueToParameterData(
            KeyValuePair<IVPS7Parameter, IEnumerable<IVPEthercatDeviceParameterInfo>> parameterMappingData,
            string newValue)
        {
            // While this flag is set, value changes are not written back into the parameter block.
            if (_blockHandleParameterUpdateEvent)
                return;
            var parameter = parameterMappingData.Key.Value;
            var multipleInfo = parameterMappingData.Value.Count() > 1;
            // For a parameter spread over several infos the first info takes the most significant
            // byte, so the shift starts at (byte length - 1) * 8 and drops by 8 per info. Example:
            // a 32-bit value 0x12345678 in four 1-byte infos writes 0x12, 0x34, 0x56, 0x78 with
            // shifts 24, 16, 8, 0.
            var shift = multipleInfo ? (GetParameterByteLength(parameter.DataType) - 1)*8 : 0;
            // shift for multiple info, first information contains the MSB
            foreach (var parameterInfo in parameterMappingData.Value)
            {
                var parameterByteOffset = parameterInfo.ByteOffset;
                if (parameter.DataType == S7DataTypeBaseDefinition.DT_GSD_BIT) // if we have a bit parameter
                {
                    var bitPosition = parameter.BitPosition;
                    var mask = (byte) (1 << bitPosition);
                    // Any value other than 0 sets the bit; newValue must parse as a byte or
                    // byte.Parse throws.
                    if (byte.Parse(newValue) == 0)
                        // unset bit
                        ParameterData[parameterByteOffset] &= (byte) (~mask);
                    else
                        ParameterData[parameterByteOffset] |= mask; // set bit
                }
                else if (parameter.DataType ==
                         S7DataTypeBaseDefinition.DT_GSD_BITAREA) // if we have a  bit area parameter
                {
                    byte parameterValue = byte.Parse(newValue);

                    // shift value so that the value that only has this values
                    parameterValue <<= parameter.BitPosition;

                    byte byteResult = ParameterData[parameterByteOffset];

                    // unset bits first
                    for (int bitIdx = parameter.BitPosition; bitIdx <= parameter.EndBit; bitIdx++)
                    {
                        var mask = (byte) (1 << bitIdx);
                        byteResult &= (byte) (~mask); // unset bit
                    }

                    // set bits
                    byteResult |= parameterValue;

                    ParameterData[parameterByteOffset] = byteResult;
                }
                // those parameter are not greater than 4 byte
                else
                {
                    var byteMask = 0;
                    // create byte byteMask for parameter, for example if a
                    // DT_Unsigned8 is greater than byte 3 the byte byteMask = 0x0000_00ff
                    // second parameter belongs to byte 4-7, then byte byteMask = 0x00ff_0000  
                    for (var byteIdx = 0; byteIdx < parameterInfo.ByteSize; byteIdx++)
                        byteMask |= 0xff << (byteIdx*8);

                    byte[] parameterAsByte = null;
                    if (S7DataTypeBaseDefinition.DT_GSD_SIGNED8.EqualsType(parameter.DataType))
                        parameterAsByte = new[] {(byte) (int.Parse(newValue) & byteMask)};
                    else if (S7DataTypeBaseDefinition.DT_INTEGER16.EqualsType(parameter.DataType))
                        parameterAsByte =
                            BitConverter.GetBytes((short) ((short.Parse(newValue) >> shift) & byteMask));
                    else if (S7DataTypeBaseDefinition.DT_INTEGER32.EqualsType(parameter.DataType))
                        parameterAsByte =
                            BitConverter.GetBytes(((int.Parse(newValue) >> shift) & byteMask));
                    else if (S7DataTypeBaseDefinition.DT_GSD_UNSIGNED8.EqualsType(parameter.DataType))
                        parameterAsByte = new[] {(byte) uint.Parse(newValue)};
                    else if (S7DataTypeBaseDefinition.DT_Unsigned16.EqualsType(parameter.DataType))
                        parameterAsByte =
                            BitConverter.GetBytes((ushort) ((uint.Parse(newValue) >> shift) & byteMask));
                    else if (S7DataTypeBaseDefinition.DT_Unsigned32.EqualsType(parameter.DataType))
                        parameterAsByte =
                            BitConverter.GetBytes((uint) ((uint.Parse(newValue) >> shift) & byteMask));

                    if (parameterAsByte != null)
                        Array.Copy(parameterAsByte, 0, ParameterData, parameterByteOffset, parameterInfo.ByteSize);

                    // change shift for next parameter
                    shift += multipleInfo ? -8 : 8;
                }
            }
        }

        private static int GetParameterByteLength(S7DataTypeBaseDefinition dataType)
        {
            if (S7DataTypeBaseDefinition.DT_GSD_SIGNED8.EqualsType(dataType) ||
                S7DataTypeBaseDefinition.DT_GSD_UNSIGNED8.EqualsType(dataType))
                return 1;
            if (S7DataTypeBaseDefinition.DT_INTEGER16.EqualsType(dataType) ||
                S7DataTypeBaseDefinition.DT_Unsigned16.EqualsType(dataType))
                return 2;

            if (S7DataTypeBaseDefinition.DT_INTEGER32.EqualsType(dataType) ||
                S7DataTypeBaseDefinition.DT_Unsigned32.EqualsType(dataType))
                return 4;

            // Only 8, 16 and 32 bit signed and unsigned types are supported; bit and bit area
            // types reach this throw, so they must not be mapped to more than one info.
            throw new VPSystemException(null, "GetParameterByteLength", "Unknown DataType");
        }
    }

    /// <summary>
    /// Keeps the single CoE init command at the given object index in sync with a parameter data
    /// block.
    /// </summary>
    public class VPParameterInitCommand
    {
        private readonly bool _moduleParameter;

        private readonly EcSlave _slave;
        private readonly EcConfigSlotModulePair _module;
        private readonly uint _devicesOdIndex;

        public VPParameterInitCommand(EcSlave slave, uint odIndex)
        {
            _moduleParameter = false;
            _devicesOdIndex = odIndex;
            _slave = slave;
        }

        public VPParameterInitCommand(EcSlave slave, EcConfigSlotModulePair module, uint odIndex)
        {
            _moduleParameter = true;
            _devicesOdIndex = odIndex;
            _slave = slave;
            _module = module;
        }

        public void CreateInitCommand(byte[] parameterDataBlock)
        {
            if (parameterDataBlock == null)
                throw new ArgumentNullException("parameterDataBlock");

            // More than one command at this index removes those commands, and a new one is
            // created below.
            if (_slave.CoeData.InitCmds.Count(c => c.Index == _devicesOdIndex) > 1)
            {
                foreach (var cmd in _slave.CoeData.InitCmds.Where(c => c.Index == _devicesOdIndex).ToList())
                    _slave.CoeData.RemoveInitCmd(cmd);
            }

            // if no Parameter sector in InitCmds
            if (_slave.CoeData.InitCmds.All(cmd => cmd.Index != _devicesOdIndex))
            {
                EcSlaveCfgCoe.InitCmd newInitCommand;

                // The command is written with complete access from subindex 1 during the Init to
                // PreOp transition and carries the whole block.
                newInitCommand = new EcSlaveCfgCoe.InitCmd
                {
                    Index = _devicesOdIndex,
                    SubIndex = 1,
                    Transition = new List<EcSlaveCfgCoe.InitCmd.ETransition>
                    {
                        EcSlaveCfgCoe.InitCmd.ETransition.EIp
                    },
                    Data = parameterDataBlock,
                    Comment = "Parameters " + (_moduleParameter ? _module.Module.Name : _slave.Name),
                    CompleteAccess = true,
                    Fixed = true,
                    Ccs = 0x01
                };

                _slave.CoeData.AddInitCmd(newInitCommand);
            }
            else
            {
                // Single holds because the check above leaves at most one command at this index.
                var initCommand = _slave.CoeData.InitCmds.Single(c => c.Index == _devicesOdIndex);
                // Only data, complete access and subindex are updated; transition, comment and the
                // other flags of the existing command stay as they were.
                initCommand.Data = parameterDataBlock;
                initCommand.CompleteAccess = true;
                initCommand.SubIndex = 1;
            }
        }

        /// <summary>
        /// Delete init command with from the slave 
        /// </summary>
        /// <param name="parameterDataBlock">The current parameter block off the this module</param>
        public void DeleteInitCommand(byte[] parameterDataBlock)
        {
            if (parameterDataBlock == null)
                throw new ArgumentNullException("parameterDataBlock");

            // The block is checked for null but never used; the command is found by index alone.
            var initCommand = _slave.CoeData.InitCmds.FirstOrDefault(i => i.Index == _devicesOdIndex);
            if (initCommand != null)
                _slave.CoeData.RemoveInitCmd(initCommand);
        }

        /// <summary>
        /// Checks whether the init command exists for the module
        /// </summary>
        /// <returns>True if the init command exists otherwise false</returns>
        public bool IsInitCommandExist()
        {
            return GetInitCommand() != null;
        }

        /// <summary>
        /// Gets the init command from the slave and returns them
        /// </summary>
        /// <returns>The init command</returns>
        public EcSlaveCfgCoe.InitCmd GetInitCommand()
        {
            // Returns null when no init command exists at this index.
            return _slave.CoeData.InitCmds.FirstOrDefault(i => i.Index == _devicesOdIndex);
        }
    }

    #endregion
}
