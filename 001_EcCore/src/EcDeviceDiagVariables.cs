using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EcCore
{
    /// <summary>
    /// Operates with the diagnostic variables table inside the device
    /// </summary>
    /// 
    /// <remarks>
    /// This is a service class helps developer to access the Device Parameter Cfg
    /// 
    /// To create an instance of the class, use Create()
    /// To fill the list with Diagnostic variables for all slaves, use Read()
    /// </remarks>
    public class EcDeviceDiagVariables
    {
        /// <summary>
        /// The device is fixed at construction; Read always collects from this device's current
        /// slave list.
        /// </summary>
        readonly EcDevice _device;

        public ReadOnlyCollection<EcSlaveCfgVariables.Variable> Variables { get; set; }

        EcDeviceDiagVariables(EcDevice device)
        {
            _device = device;
            // Starts empty so Variables is never null before the first Read.
            Variables = new List<EcSlaveCfgVariables.Variable>().AsReadOnly();
        }

        public static ReadOnlyCollection<EcSlaveCfgVariables.Variable> CreateVariables(EcDevice device)
        {
            // AssertArgument returns true when the check fails, so a null device yields null, not
            // an empty collection.
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceDiagVariables: device is null!")) return null;
            var that = new EcDeviceDiagVariables(device);
            that.Read();
            return that.Variables;
        }

        public static EcDeviceDiagVariables Create(EcDevice device)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcDeviceDiagVariables: device is null!")) return null;
            return new EcDeviceDiagVariables(device);
        }

        // refresh the list of variables from all slaves
        public bool Read()
        {
            var list = new List<EcSlaveCfgVariables.Variable>();
            foreach (var slave in _device.Slaves)
                list.AddRange(EcSlaveDiagVariables.CreateVariables(slave));
            // The whole collection is replaced, so callers holding the previous collection keep
            // the old snapshot.
            Variables = list.AsReadOnly();
            return true;
        }

        public void ReleaseAllItems()
        {
            // Without a master unit there are no process data bits to release, so nothing happens.
            if(_device.MasterUnit != null)
                _device.MasterUnit.ReleaseAllProcessDataBits();
        }
    }
}
