using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements.HwConfig
{
    /// <summary>
    /// None is the first value and therefore the default.
    /// </summary>
    public enum EVPCpMode
    {
        None,
        BusMaster,
        BusSlave,
        // A PROFINET controller that is also an I-Device (bus slave) of another controller.
        ControllerIDeviceMode = BusSlave,
        // A PROFINET controller only: the bus master mode.
        ControllerMode = BusMaster,
        NormalMode = BusMaster
    }

    public interface IVPSwitchCpModeElement : IVPS7HardwareConfigurationElement
    {
        IEnumerable<EVPCpMode> SupportedCpModes { get; }
        EVPCpMode ActualMode { get; }

        EVPFieldbusType FieldbusType { get; }
        int SubSlotNumber { get; }

        /// <summary>
        /// Call CanSwitchModeTo first; Switch returns whether the mode actually changed.
        /// </summary>
        bool Switch(EVPCpMode selectedMode);
        bool CanSwitchModeTo(EVPCpMode selectedMode);
    }
}
