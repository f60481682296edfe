/*
 * Reads the process variables a device's master unit currently reports, and reads or writes their
 * live values. Read turns EcMasterUnit.ProcessVariable entries into EcDeviceCfgTraceData.Variable
 * records and publishes them as a read-only list; ReadValue and WriteValue then use a record's bit
 * offset, bit size, data type and direction to access process-data bits through the master unit.
 * CreateVariables reads into a temporary instance and hands back only the list.
 */
namespace EcCore
{
    using EcEniEngine;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;

    public class EcDeviceDiagTraceData
    {
        #region Constructor

        private readonly EcDevice _device;

        public EcDevice Device
        {
            get { return this._device; }
        }

        /// <summary>
        /// Starts as an empty read-only list and is replaced as a whole on each successful Read.
        /// </summary>
        public ReadOnlyCollection<EcDeviceCfgTraceData.Variable> Variables { get; set; }

        private EcDeviceDiagTraceData(EcDevice device)
        {
            this._device = device;
            this.Variables = new List<EcDeviceCfgTraceData.Variable>().AsReadOnly();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Returns the freshly read list, or the constructor's empty list if Read fails; null only
        /// for a null device.
        /// </summary>
        public static ReadOnlyCollection<EcDeviceCfgTraceData.Variable> CreateVariables(EcDevice device)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcSlaveDiagVariables: device is null!"))
            {
                return (null);
            }

            EcDeviceDiagTraceData eniSlave = new EcDeviceDiagTraceData(device);
            eniSlave.Read();
            return eniSlave.Variables;
        }

        public static EcDeviceDiagTraceData Create(EcDevice device)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcSlaveDiagVariables: device is null!"))
            {
                return (null);
            }

            return new EcDeviceDiagTraceData(device);
        }

        /// <summary>
        /// Returns false and keeps the previous Variables when there is no master unit or
        /// GetProcessVariables fails. Null entries are skipped, and a null or empty array gives an
        /// empty list and true. The data type name is looked up from the numeric type with 0 as the
        /// second argument.
        /// </summary>
        public bool Read()
        {
            var list = new List<EcDeviceCfgTraceData.Variable>();

            EcMasterUnit.ProcessVariable[] pVariables;
            if (this._device.MasterUnit == null || !this._device.MasterUnit.GetProcessVariables(0, out pVariables))
            {
                return (false);
            }

            if ((pVariables != null) && (pVariables.Length != 0))
            {
                foreach (EcMasterUnit.ProcessVariable pv in pVariables)
                {
                    if (pv != null)
                    {
                        EcDeviceCfgTraceData.Variable newVariable = new EcDeviceCfgTraceData.Variable()
                        {
                            Name = pv.Name,
                            BitOffset = (uint)pv.BitOffs,
                            BitSize = (uint)pv.BitSize,
                            DataType = EcEniCoeOdDataTypeHelper.GetName(pv.DataType, (UInt16)0),
                            IsInput = pv.IsInputData,
                        };
                        list.Add(newVariable);
                    }
                }
            }

            this.Variables = list.AsReadOnly();
            return (true);
        }

        public object ReadValue(EcDeviceCfgTraceData.Variable variable)
        {
            // When the master unit is missing or the read fails, the string "0" is returned
            // instead of a typed value; the direction flag passed is the negation of IsInput.
            byte[] buffer;

            // MasterUnit is checked for null here, as in Read.
            if (this._device.MasterUnit != null && this._device.MasterUnit.GetProcessDataBits(!variable.IsInput, variable.BitOffset, out buffer, variable.BitSize))
            {
                // The buffer holds just this variable's bits, so decoding starts at byte 0, bit 0.
                return EcTypeConverter.ReadItemValue(buffer, 0, 0, variable.BitSize, variable.DataType, true);
            }

            return "0";
        }

        /// <summary>
        /// Read-modify-write: the variable's current bits are fetched, the new value is encoded
        /// into that buffer and the result is written back. newObject must not be null, since
        /// ToString is called on it.
        /// </summary>
        public bool WriteValue(EcDeviceCfgTraceData.Variable variable, object newObject)
        {
            string stringValue = newObject.ToString();
            // bool.ToString yields True or False, so booleans are passed to the converter as 1 or
            // 0 instead.
            if (newObject is bool) stringValue = (bool)newObject ? "1" : "0";
            byte[] buffer;
            if (this._device.MasterUnit != null && this._device.MasterUnit.GetProcessDataBits(!variable.IsInput, variable.BitOffset, out buffer, variable.BitSize))
            {
                // A null result from WriteItemValue, a missing master unit or a failed
                // SetProcessDataBits all lead to false.
                byte[] Buf = EcTypeConverter.WriteItemValue(buffer, 0, 0, variable.BitSize, variable.DataType, stringValue);
                if (Buf != null && this._device.MasterUnit != null && this._device.MasterUnit.SetProcessDataBits(!variable.IsInput, variable.BitOffset, Buf, variable.BitSize))
                {
                    return true;
                }
            }
            return false;

        }
        #endregion
    }
}
