using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects.VPComponents;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Interface managed all communication settings of a VP device.
    /// </summary>
    public interface IVPDeviceCommunicationManager
    {

        #region Events

        /// <summary>
        /// Gets called when any property of the ActivePCCommunicationInterface has changed.
        /// </summary>
        event EventHandler ActivePcCommunicationInterfaceChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets the temporary active pc communication interface reminder.
        /// </summary>
        /// <value> The temporary active pc communication interface reminder. </value>
        IVPPcCommunicationInterface TmpActivePcCommunicationInterfaceReminder { get; set; }
        /// <summary>
        /// Gets or sets the active pc communication interface.
        /// </summary>
        /// <value> The active pc communication interface. </value>
        IVPPcCommunicationInterface ActivePcCommunicationInterface { get; set; }
        /// <summary>
        /// Gets all PC communication interfaces.
        /// </summary>
        /// <value>
        /// All PC communication interfaces.
        /// </value>
        ObservableCollection<IVPPcCommunicationInterface> AllPcCommunicationInterfaces { get; }

        /// <summary>
        /// Gets the enumeration of all device communication interfaces of this component.
        /// </summary>
        /// <value>
        /// The enumeration of all device communication interfaces.
        /// </value>
        IEnumerable<IVPDeviceCommunicationInterface> AllDeviceCommunicationInterfaces { get; }

        /// <summary>
        /// Gets a value indicating whether this device has serial interface.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this device has serial interface; otherwise, <c>false</c>.
        /// </value>
        bool HasSerialInterface { get; }
        /// <summary>
        /// Gets a value indicating whether this device has ethernet interface.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this device has ethernet interface; otherwise, <c>false</c>.
        /// </value>
        bool HasEthernetInterface { get; }
        /// <summary>
        /// Gets a value indicating whether this device has simulation interface.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this device has simulation interface; otherwise, <c>false</c>.
        /// </value>
        bool HasSimulationInterface { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Initializes the device communicationsmanager with its originally values.
        /// Called after deserialize and if the device, this manager belongs to, has changed somehow.
        /// </summary>
        void Initialize();
        /// <summary>
        /// Refreshes the pc interfaces.
        /// </summary>
        void UpdatePcInterfaces();
        /// <summary>
        /// Loads the online settings.
        /// </summary>
        void Load();
        /// <summary>
        /// Saves the online settings of all pc interfaces and the actve communication object.
        /// </summary>
        void Save();

        #endregion Methods
    }
}
