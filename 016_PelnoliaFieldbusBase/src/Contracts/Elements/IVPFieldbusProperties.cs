using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.Fieldbus.Base.Contracts.Elements
{
    /// <summary>
    /// Fieldbus data of a slave element that the fieldbus consistency checks read.
    /// </summary>
    public interface IVPFieldbusProperties
    {
        /// <summary>
        /// Device that holds the slave element; null when its owner is no device.
        /// </summary>
        IVPDevice OwnerDevice { get; }

        /// <summary>
        /// True when the device holds at least one module.
        /// </summary>
        bool HasModules { get; }

        /// <summary>
        /// True when a slot between the modules of the device is empty.
        /// </summary>
        bool HasEmptyBetweenSlot();
    }
}
