/*
 * Collects the variables of every slave on a device into one flat read-only list. Either call
 * Create and then Read, or use CreateVariables, which does both and returns only the list.
 */
#region Using
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EcEniEngine;
using EcMasterDotNet;
using EcResources;
using Logger = EcResources.Logger;
#endregion

namespace EcCore.UpgradeV15
{
    #region class EcDeviceCfgVariables
    public class EcDeviceCfgVariables
    {
        #region Fields
        private readonly EcDevice _device;
        #endregion

        #region Properties
        /// <summary>
        /// Empty until Read runs.
        /// </summary>
        public ReadOnlyCollection<EcSlaveCfgVariables.Variable> Variables { get; set; }
        #endregion

        #region Constructor
        private EcDeviceCfgVariables(EcDevice device)
        {
            _device = device;
            Variables = new List<EcSlaveCfgVariables.Variable>().AsReadOnly();
        }
        #endregion

        #region Create
        /// <summary>
        /// Returns null when device is null. The helper object is not kept after reading.
        /// </summary>
        public static ReadOnlyCollection<EcSlaveCfgVariables.Variable> CreateVariables(EcDevice device)
        {
            if (Logger.InternalError.AssertArgument(device != null, "EcDeviceCfgVariables: device is null!"))
                return null;
            var ecDeviceCfgVariables = new EcDeviceCfgVariables(device);
            ecDeviceCfgVariables.Read();
            return ecDeviceCfgVariables.Variables;
        }

        public static EcDeviceCfgVariables Create(EcDevice device)
        {
            if (Logger.InternalError.AssertArgument(device != null, "EcDeviceVariables: device is null!"))
                return null;
            return new EcDeviceCfgVariables(device);
        }
        #endregion

        #region Load/Save

        /// <summary>
        /// Appends each slave's variables in slave order, then replaces Variables as a whole.
        /// Always returns true.
        /// </summary>
        public bool Read()
        {
            var variables = new List<EcSlaveCfgVariables.Variable>();

            foreach (var ecSlave in _device.Slaves)
            {
                variables.AddRange(ecSlave.VariablesData.Variables);
            }

            Variables = variables.AsReadOnly();
            return true;
        }
        #endregion
    }
    #endregion
}
