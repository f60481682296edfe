/*
 * Enumerations for the Profinet device model: the IO cycle mode, a module's IO direction, the
 * direction of an IO image entry, and a device kind code whose unknown case is zero.
 */
using System;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    [Serializable]
    public enum EVPPnDeviceIoCycleModi
    {
        Automatic = 0,
        FixedTime = 1,
        FixedFactor = 2,
    }

    [Serializable]
    public enum EVPPnDeviceModuleIoTypes
    {
        NoDataModule = 0,
        InputModule = 1,
        OutputModule = 2,
        InOutputModule = 3,
    }

    [Serializable]
    public enum EVPPnDeviceModuleIoImageTypes
    {
        Input = 0,
        Output = 1
    }

    public enum EVPPnDeviceTypes
    {
        UnknownDeviceType = 0,
        ControllerType = 0x23,
        DeviceType = 0x50,
    }
}
