using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
	/// <summary>
	/// A project inside a solution. It holds the controller devices, fieldbus master and slave
	/// devices, and operator panel devices, plus the providers that hook into compiling, saving and
	/// download filtering.
	/// </summary>
	public interface IVPProject : IVPItem, IVPGlobalEventCacheOwner, IVPCompileable, IVPExchangeable, IVPTreeItemExtension
	{
        /// <summary>
        /// Controller devices of the project, exposed separately from the full Devices list.
        /// </summary>
        IEnumerable<IVPDevice> CpuDevices { get; }

        /// <summary>
        /// Every device in the project. The fieldbus master and slave lists below are separate
        /// views of the project's devices.
        /// </summary>
        IEnumerable<IVPDevice> Devices { get; }
        IEnumerable<IVPDevice> FieldbusMasterDevices { get; }
        IEnumerable<IVPDevice> FieldbusSlaveDevices { get; }
        /// <summary>
        /// The HMI library of the project.
        /// </summary>
        IVPHmiLibrary HmiLibrary { get; }
        /// <summary>
        /// Back reference to the solution that contains this project.
        /// </summary>
        IVPProjectSolution OwnerProjectSolution { get; }
        /// <summary>
        /// The device currently selected in the project. It can be set from outside.
        /// </summary>
        IVPDevice ActiveDevice { get; set; }
		/// <summary>
		/// Next unused name for a new controller device, in the same manner as FreeDeviceName.
		/// </summary>
		string FreePlcName { get; }
        /// <summary>
        /// Next unused name for a new operator panel device.
        /// </summary>
        string FreeHMIName { get; }
        /// <summary>
        /// Settable flag that, by its name, suspends project change notifications. Whoever sets it
        /// is responsible for resetting it.
        /// </summary>
        bool IsProjectChangeNotificationSuspended { get; set; }

        /// <summary>
        /// Gets a value indicating whether the project has changes. 
        /// Performances: Much more performance (helpful) in large projects due to Model-Subscribers 
        /// </summary>
        bool HasChanges { get; set; }

        /// <summary>
        /// Gets the free name of the next device which can be added to the project.
        /// </summary>
        /// <value>
        /// The free name of the next device which can be added to the project.
        /// </value>
        string FreeDeviceName { get; }

		/// <summary>
		/// Manages the connections of the project. It has a public setter, so it can be replaced
		/// after the project is built.
		/// </summary>
		IVPProjectConnectionManager ConnectionManager { get; set; }

        /// <summary>
        /// Name of the command used for adding connections.
        /// </summary>
        string AddConnectionCmdName { get; }

        /// <summary>
        /// Name of the command used for showing s7 connection diagnosis.
        /// </summary>
        string ShowS7ConnDiagnosisCmdName { get; }

        /// <summary>
        /// Name of the command used for editing connections.
        /// </summary>
        string EditConnectionCmdName { get; }

        /// <summary>
        /// Checks wether compilation is running.
        /// </summary>
        bool IsCompileProcessing { get; set; }

        /// <summary>
        /// <para>Gets or sets the instance of the IVPExternalDownloadObjectProvider to be used when filtering download objects for a device</para>
        /// <para>If the instance is set to a non-null value all IVPExternalDownloadObjectProvider#CheckDownloadObject(IVPDevice,IVPDownloadObject) 
        /// of the instance will be called when the object for a device should be downloaded. If the instance returns false,
        /// the device does not download the device-dependent-download object, but <b>its </b> download object still gets deployed</para>
        /// <para>If the instance is set to null all objects are downlaoded</para> 
        /// </summary>
        IVPExternalDownloadObjectProvider ExternalDownloadObjectProvider { get; set; }

        /// <summary>
        /// Gets or sets the ext compiler provider.
        /// </summary>
        /// <value>
        /// The ext compiler provider.
        /// </value>
        IVPExternalCompilerProvider ExternalCompilerProvider { get; set; }

        /// <summary>
        /// Gets or sets the ext save provider.
        /// </summary>
        /// <value>
        /// The ext save provider.
        /// </value>
        IVPExternalSaveProvider ExternalSaveProvider { get; set; }

		/// <summary>
		/// Tests the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="masterElement">The master element.</param>
		/// <returns></returns>
		bool TestAddItem(IVPItemDataObject data, IVPElement masterElement);

		/// <summary>
		/// Adds the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="name">The name.</param>
		/// <param name="masterElement">The master element.</param>
		/// <returns></returns>
		IVPItem AddItem(IVPItemDataObject data, string name, IVPElement masterElement);

        /// <summary>
        /// Creates a device item which results from a dataobject, sets the name and inserts it into its master. If the master is <c>null</c> then it will be appenden to the project.
        /// </summary>
        /// <param name="dataObjects">The device data objects.</param>
        /// <param name="name">Name to take for the newly created IVPModulItem. If there are existing items with the same basename, the runtime-method will add a number to the modul name to avoid duplicates.</param>
        /// <param name="masterElement">Optional: The master element.</param>
        /// <param name="index">Opt. index for sorted Tree</param>
        IVPItem[] AddItem(IVPItemDataObject[] dataObjects, string name, IVPElement masterElement = null, int index = -1);

        /// <summary>
        /// Tests if the busdevice could be moved to there.
        /// </summary>
        /// <param name="busDevice">The device.</param>
        /// <param name="masterElement">The master element.</param>
        /// <param name="toPosition">since we fill not dynamic arrays</param>
        /// <returns></returns>
        bool TestMoveItem(VPDevice busDevice, IVPElement masterElement, int toPosition);

        /// <summary>
        /// Moves the specified busdevice to the specified position.
        /// </summary>
        /// <param name="busDevice">Device.</param>
        /// <param name="masterElement">The master element.</param>
        /// <param name="toPosition">since we fill not dynamic arrays</param>
        void MoveItem(VPDevice busDevice, IVPElement masterElement, int toPosition);

        /// <summary>
        /// Adds the item with a given device data object to the project (duplicate data object) and update the ui afterwards
        /// </summary>
        /// <param name="dataObject"></param>
        void AddItemAndUpdateUiAsync(IVPItemDataObject dataObject);

	    /// <summary>
        /// Updates the user interface.
        /// </summary>
        void UpdateUserInterface();

        /// <summary>
        /// Tests the removes.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        bool TestRemoveItem(VPDevice device);


        /// <summary>
        /// Removes the items.
        /// </summary>
        /// <param name="deviceList">The device list which shrould be removed.</param>
        /// <param name="withQuestion">Wether to show a Question which device type will be removed</param>
        /// <returns></returns>
        bool RemoveItems(ICollection<VPDevice> deviceList, bool withQuestion = true);

        /// <summary>
        /// Creates a new Device from a given device data object and gives it a default name which
        /// is next to the exsiting names for the specific bus-system (Dev2 -> Dev3) or
        /// Creates an item of an element depending on the passed <paramref name="dataObject"/>.
        /// </summary>
        /// <param name="dataObject">The device data object.</param>
        /// <returns>The newly created VPModul.</returns>
        VPDevice CreateDevice(IVPItemDataObject dataObject);

        /// <summary>
        /// Appends the specified device to the projekt tree or to the specified master. It also calls the compiler - 
        /// if the device is an Master the slave will be appendet also
        /// </summary>
        /// <param name="device">The device to append.</param>
        /// <param name="masterElement">The master element.</param>
        /// <param name="name">Determines the name of the appended Device.</param>
        /// <param name="index">The index of the Device. The corresponding RackItem is inserted at the same position in the MasterElement</param>
        bool AppendDevice(VPDevice device, IVPElement masterElement = null, string name = null, int index = -1);

        /// <summary>
        /// Removes the specified device. Fucntion is compatible for ADM and SDM hardware and projects
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="withQuestion">if set to <c>true</c> [with question].</param>
        bool RemoveItem(VPDevice device, bool withQuestion = true);
    }
}
