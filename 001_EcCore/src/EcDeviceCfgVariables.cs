/*
 * Builds one flat, read-only list of every process-image slave's variables, in bus order.
 * CreateVariables is a one-shot helper that constructs an instance, reads and returns the list. An
 * instance from Create keeps an empty list until Read is called.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EcResources;
using EcResources.Logger;

namespace EcCore
{
    public class EcDeviceCfgVariables
    {
        #region Constructor

        private readonly EcDevice _device;

        private EcDeviceCfgVariables(EcDevice device)
        {
            _device = device;
            // The list starts empty, not null, so callers can enumerate it before the first Read.
            Variables = new List<EcSlaveCfgVariables.Variable>().AsReadOnly();
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<EcSlaveCfgVariables.Variable> Variables { get; set; }

        #endregion

        #region Methods

        public static ReadOnlyCollection<EcSlaveCfgVariables.Variable> CreateVariables(EcDevice device)
        {
            if (InternalError.AssertArgument(device != null, "EcDeviceCfgVariables: device is null!")) return null;

            var tmp = new EcDeviceCfgVariables(device);
            tmp.Read();
            return tmp.Variables;
        }

        public static EcDeviceCfgVariables Create(EcDevice device)
        {
            if (InternalError.AssertArgument(device != null, "EcDeviceVariables: device is null!")) return null;
            return new EcDeviceCfgVariables(device);
        }

        public bool Read()
        {
            var slaveInfos = new List<EcSlaveCfgVariables.Variable>();
            // The bus order of these slaves decides the order of the combined variable list.
            var processImageSlaves = _device.ProcessImage.GetSlavesInBusOrder();
            
            foreach (EcSlave processImageSlave in processImageSlaves)
                slaveInfos.AddRange(processImageSlave.VariablesData.Variables);

            // Each Read publishes a new collection, so collections obtained earlier keep the
            // previous contents.
            Variables = slaveInfos.AsReadOnly();

            return true;
        }
        #endregion
    }
}
