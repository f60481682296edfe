/*
 * Declares a disposable service that tracks which PLCs an HMI device is connected to. It lists all
 * PLCs and the connected ones, adds and removes PLCs, restores a connection from the database, and
 * finds PLCs on a different subnet.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;

namespace Pelnolia.VPSystem.VPObjects.VPConnections
{
    public interface IVPHmiPlcConnectionService: IVPConsistencyMember, IDisposable
    {
        IVPHmiDevice HmiDevice { get; }
        IEnumerable<IVPCpuDevice> AllPlcs { get; }
        IEnumerable<IVPCpuDevice> AllConnectedPlcs { get; }

        void SetConnectedDeviceFromDataBase(IVPCpuDevice cpuDevice);
        void AddPlcToConnectedDevices(IVPCpuDevice cpuDevice);
        void RemovePlcFromConnectedDevices(IVPCpuDevice cpuDevice);
        IEnumerable<IVPCpuDevice> GetPlcsUsingDifferentSubnet();

    }
}
