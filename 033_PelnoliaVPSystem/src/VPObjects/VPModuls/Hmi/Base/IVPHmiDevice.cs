using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;


namespace Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base
{
    /// <summary>
    /// Represents the interface for HMI devices
    /// </summary>
    public interface IVPHmiDevice : IVPDevice, IVPActiveableDevice
    {
        /// <summary>
        /// Gets the HMI component.
        /// </summary>
        /// <value>
        /// The HMI component.
        /// </value>
        IVPHmiComponent Component { get; }

        /// <summary>
        /// Gets the HMI project.
        /// </summary>
        /// <value>
        /// The HMI project.
        /// </value>
        IVPHmiProject HmiProject { get; }

        /// <summary>
        /// Gets the HMI PLC connection service.
        /// </summary>
        /// <value>
        /// The HMI PLC connection service.
        /// </value>
        IVPHmiPlcConnectionService HmiPlcConnection { get; }

        /// <summary>
        /// Refreshes the communication settings.
        /// </summary>
        void RefreshCommunicationSettings();

        /// <summary>
        /// Removes the command bindings of the different services.
        /// </summary>
        void RemoveCommandBindings();
    }

    /// <summary>
    /// The interface is used for different extended component types
    /// </summary>
    /// <typeparam name="COMP">the extended component type</typeparam>
    public interface IVPHmiDevice<out COMP> : IVPHmiDevice where COMP : IVPHmiComponent
    {
        /// <summary>
        /// Component typed as COMP. Because COMP is declared out (covariant), a device built with a
        /// derived component type can be used wherever a base component type is expected.
        /// </summary>
        COMP ExtendedComponent { get; }
    }
}
