using System;
using System.Linq;
using EcResources;

namespace EcCore
{
	/// <summary>
	/// Enum that represent the notification code
	/// </summary>
	public enum NotificationCode
	{
		/// <summary>
		/// Unknown notification information
		/// </summary>
		EUnknown,
		/// <summary>
		/// Unknown master information
		/// </summary>
		EMasterUnknown,
		/// <summary>
		/// Information message from master
		/// </summary>
		EMasterInfo,
		/// <summary>
		/// Warning message from master
		/// </summary>
		EMasterWarn,
		/// <summary>
		/// Error message from master
		/// </summary>
		EMasterError,
		/// <summary>
		/// Bus scan is finished
		/// </summary>
		EBusScanFinished,
		/// <summary>
		/// A state is changed for a master port
		/// </summary>
		EMasterStateChanged,
		/// <summary>
		/// A state is changed for a slave port
		/// </summary>
		ESlaveStateChanged,
		/// <summary>
		/// The bus topology is changed from master
		/// </summary>
		EBusTopologyChanged,
		/// <summary>
		/// Connected to master was a success
		/// </summary>
		EConnected,
		/// <summary>
		/// Disconnected from master was a success
		/// </summary>
		EDisconnected,
		/// <summary>
		/// A cyclic callback to master is called
		/// </summary>
		ECyclic,
		/// <summary>
		/// A slower cyclic callback to master is called
		/// </summary>
		ECyclicSlower,
		/// <summary>
		/// A slowest cyclic callback to master is called
		/// </summary>
		ECyclicSlowest,
		/// <summary>
		/// Received an Coe emergency notification
		/// </summary>
		ECoeEmergencyError,
		/// <summary>
		/// Connection to master is lost
		/// </summary>
		EConnectionLost,
		/// <summary>
		/// Process data values are changed from last notification
		/// ATTENTION! config file monitoring is not supported when this notification is in use.
		/// Reason: after this notification is enabled, the memory alignment constraint for config
		/// file monitoring will be broken
		/// </summary>
		EProcessDataChanged,
		/// <summary>
		/// plugin.. is called from master
		/// </summary>
		EOnPluginNotify,
		/// <summary>
		/// Save performance information is called from master
		/// </summary>
		EOnSaveSnapshot,
		/// <summary>
		/// Performance information callback is called from master
		/// </summary>
		EOnPerformanceMeasured,
		/// <summary>
		/// Add device is called from master
		/// </summary>
		EOnAddDevice,
		/// <summary>
		/// Remove device is called from master
		/// </summary>
		EOnRemoveDevice,
		/// <summary>
		/// Add slave is called from master
		/// </summary>
		EOnAddSlave,
		/// <summary>
		/// Remove slave is called from master
		/// </summary>
		EOnRemoveSlave,
		/// <summary>
		/// Enable slave is called from master
		/// </summary>
		EOnEnableSlave,
		/// <summary>
		/// Disable slave is called from master
		/// </summary>
		EOnDisableSlave,
		/// <summary>
		/// Move slave is called from master
		/// </summary>
		EOnMoveSlave,
		/// <summary>
		/// Assign slot is called from master
		/// </summary>
		EOnAssignSlot,
		/// <summary>
		/// Clear slot is called from master
		/// </summary>
		EOnClearSlot,
		/// <summary>
		/// Assign and assign slot is called from master
		/// </summary>
		EOnAssignAndMoveSlot,
		/// <summary>
		/// Clear and move slot is called from master
		/// </summary>
		EOnClearAndMoveSlot,
		/// <summary>
		/// Move module is called from master
		/// </summary>
		EOnMoveModule,
		/// <summary>
		/// Copy module is called from master
		/// </summary>
		EOnCopyModule,
		/// <summary>
		/// Edit PDO message is called from master
		/// </summary>
		EOnEditPdo,
		/// <summary>
		/// Add sync group is called from master
		/// </summary>
		EOnAddGroup,
		/// <summary>
		/// Edit sync group is called from master
		/// </summary>
		EOnEditGroup,
		/// <summary>
		/// Remove sync group is called from master
		/// </summary>
		EOnRemoveGroup,
		/// <summary>
		/// Apply slave link is called from master
		/// </summary>
		EOnApplySlaveLink,
		/// <summary>
		/// Clear slave link  is called from master
		/// </summary>
		EOnClearSlaveLink,
		/// <summary>
		/// Update xml slave is called from master
		/// </summary>
		EOnXmlSlaveChanged,
		/// <summary>
		/// Update tree is called from master
		/// </summary>
		EOnUpdateTree,
		/// <summary>
		/// Notification that the DC tab has changed
		/// </summary>
		EOnDcTabChanged,
		/// <summary>
		/// Notification that the HC tab has changed
		/// </summary>
		EOnHcTabChanged,
		/// <summary>
		/// Notification that the PDO tab has changed
		/// </summary>
		EOnPdoTabChanged,
		/// <summary>
		/// Notification that the CoE tab has changed
		/// </summary>
		EOnCoeOdTabChanged,
		/// <summary>
		/// Notification that the SoE notifications have changed
		/// </summary>
		EOnSoeOdTabChanged,
		/// <summary>
		/// Notification that the EoE/FoE tab has changed
		/// </summary>
		EOnEoeTabChanged,
		/// <summary>
		/// Notification that the Init setting tab has changed
		/// </summary>
		EOnInitCmdTabChanged,
		/// <summary>
		/// Notification that the Variable settings tab has changed
		/// </summary>
		EOnVariablesTabChanged,
		/// <summary>
		/// Notification that the MDP tab has changed
		/// </summary>
		EOnMdpTabChanged,
		/// <summary>
		/// Notification that the Setting tab has changed
		/// </summary>
		EOnSettingsTabChanged,
		/// <summary>
		/// Notification that the Slave copy settings tab has changed
		/// </summary>
		EOnSlaveCopyTabChanged,
		/// <summary>
		/// Notification that the Process data trace tab has changed
		/// </summary>
		EOnTraceDataTabChanged,
		/// <summary>
		/// Notification that the General tab has changed
		/// </summary>
		EOnGeneralTabChanged,
		/// <summary>
		/// Notification that the cyclic tasks tab has changed
		/// </summary>
		EOnCyclicTasksTabChanged,
		/// <summary>
		/// Notification that emi files was installed
		/// </summary>
		EEsiFilesInstalled,
		/// <summary>
		/// Notification that a slave name was changed
		/// </summary>
		EOnSlaveNameChanged,
		/// <summary>
		/// Notification that a slave address was changed
		/// </summary>
		EOnSlaveAddressChanged,
		/// <summary>
		/// Notification that a slave was pasted to the project
		/// </summary>
		EOnSlaveAddedByCopyPaste,
	  /// <summary>
	    /// Notification that a slave was replaced by anouther slave (eg. change Eep5b to Eep5c)
	  /// </summary>
	    EOnSlaveReplaced,
		/// <summary>
		/// Notification that a slave was pasted to the project
		/// </summary>
		EOnSlaveAddedByCutAndPaste,
		/// <summary>
		/// Notification that double clicking a slot will switch the user to diagnostic mode
		/// </summary>
		EOnSwitchToDiagMode,
		/// <summary>
		/// Notification that double clicking a slot will switch the user to config mode
		/// </summary>
		EOnSwitchToConfigMode,
		/// <summary>
		/// Codes the EtherCAT model handles that no part of this program raises yet
		/// </summary>
		HotConnectFinished,
		MdpInitFault,
		SelectedModuleMinCntChanged,
		SelectedModuleMaxCntChanged,
		SelectedModulesDeleted
	}

	/// <summary>
	/// Enum that contains printout code for the EcCore
	/// </summary>
	public enum EcCoreCode
	{
		/// <summary>
		/// Information about certain parameters during debug bucket handling
		/// </summary>
		EDebug = 0,
		/// <summary>
		/// Statistic base
		/// </summary>
		EStatBase = 100,
		/// <summary>
		/// Dependency installation started
		/// </summary>
		EStatUpdateDependenciesStarted = EStatBase + 1,
		/// <summary>
		/// Dependency installation stopped
		/// </summary>
		EStatUpdateDependenciesStopped = EStatBase + 2,
		/// <summary>
		/// Dependency verification at startup
		/// </summary>
		EStatOnVerifyDependencies = EStatBase + 3,
		/// <summary>
		/// Information base
		/// </summary>
		EInfBase = 200,
		/// <summary>
		/// All slaves in config are in OP
		/// </summary>
		EInfAllSlavesAreInOp = EInfBase + 2,
		/// <summary>
		/// The Ethernet cable is connected to master
		/// </summary>
		EInfEthernetCableConnected = EInfBase + 3,
		/// <summary>
		/// The state is changed in master
		/// </summary>
		EInfMasterStateChanged = EInfBase + 4,
		/// <summary>
		/// The master is scanned for the bus.
		/// </summary>
		EInfScannedBus = EInfBase + 5,
		/// <summary>
		/// A slave is removed from the bus
		/// </summary>
		EInfSlaveRemoved = EInfBase + 6,
		/// <summary>
		/// A slave is detected on the bus, but not yet added in our config
		/// </summary>
		EInfSlaveAdded = EInfBase + 7,
		/// <summary>
		/// The topology on the bus is changed
		/// </summary>
		EInfChangedTopology = EInfBase + 8,
		/// <summary>
		/// Unable to handle an internal type defined in the Xml-profile in slave
		/// </summary>
		EInfUnableToHandleCoeOdType = EInfBase + 9,
		/// <summary>
		/// Information about the version in the config file
		/// </summary>
		EInfConfigFileVersion = EInfBase + 10,
		/// <summary>
		/// Warning base
		/// </summary>
		EWrnBase = 300,
		/// <summary>
		/// Slaves are missing or replaced on the bus
		/// </summary>
		EWrnBusMismatch = EWrnBase + 1,
		/// <summary>
		/// Scan of MDP modules failed
		/// </summary>
		EWrnMdpScanFailed = EWrnBase + 2,
		/// <summary>
		/// Reading out the sync manager PDO message failed
		/// </summary>
		EWrnPdoUploadFailed = EWrnBase + 3,
		/// <summary>
		/// A slave is not in the expected state
		/// </summary>
		EWrnSlaveHasUnexpectedState = EWrnBase + 4,
		/// <summary>
		/// Config file is from another computer
		/// </summary>
		EWrnConfigFileFromOtherComputer = EWrnBase + 5,
		/// <summary>
		/// Device uses an old EMI file
		/// </summary>
		EWrnDeviceUsesOldEmiFile = EWrnBase + 6,
		/// <summary>
		/// Config file is from another product version
		/// </summary>
		EWrnConfigFileFromOtherProductVersion = EWrnBase + 7,
		/// <summary>
		/// LINE_CROSSED or BTN_CROSSED detected
		/// </summary>
		EWrnLineCrossed = EWrnBase + 8,
		/// <summary>
		/// LINE_CROSSED or BTN_CROSSED unsupported for this interface
		/// </summary>
		EWrnLineCrossedUnsupported = EWrnBase + 9,
		/// <summary>
		/// Wrong MDP slot number
		/// </summary>
		EWrnWrongMdpSlotNr = EWrnBase + 10,
		/// <summary>
		/// Error base
		/// </summary>
		EErrBase = 400,
		/// <summary>
		/// Not possible to determine port from slave address
		/// </summary>
		EErrFailedToDetermineSlavePort = EErrBase + 1,
		/// <summary>
		/// Invalid ip address detected
		/// </summary>
		EErrInvalidIpAddress = EErrBase + 2,
		/// <summary>
		/// No ESI module defined in cache for vendor id, product code and revision number
		/// </summary>
		EErrNoEsiModuleFoundInCache = EErrBase + 3,
		/// <summary>
		/// CoE emergency error detected
		/// </summary>
		EErrCoeEmergency = EErrBase + 4,
		/// <summary>
		/// Create of a CoE, FoE or EoE transfer buffer failed
		/// </summary>
		EErrCreateMailboxTransferBufferFailed = EErrBase + 5,
		/// <summary>
		/// Not all slaves are in OP on the bus.
		/// </summary>
		EErrNotAllSlavesAreInOp = EErrBase + 6,
		/// <summary>
		/// The Ethernet cable is not connected to master
		/// </summary>
		EErrEthernetCableNotConnected = EErrBase + 7,
		/// <summary>
		/// Changing the topology failed
		/// </summary>
		EErrChangingTopologyFailed = EErrBase + 8,
		/// <summary>
		/// Internal error
		/// </summary>
		EErrInternal = EErrBase + 9,
		/// <summary>
		/// Incompatible config file version
		/// </summary>
		EErrInCompatibleConfigFileVersion = EErrBase + 10,
		/// <summary>
		/// Protocol is not supported from master
		/// </summary>
		EErrProtocolIsNotSupportedFromMaster = EErrBase + 11,
		/// <summary>
		/// Generic master error
		/// </summary>
		EErrGenericMasterError = EErrBase + 12,
		/// <summary>
		/// One or more slaves is not supported from master
		/// </summary>
		EErrSlaveIsNotSupportedFromMaster = EErrBase + 13,
		/// <summary>
		/// Converting the project failed
		/// </summary>
		EErrConvertingProjectFailed = EErrBase + 14,
		/// <summary>
		/// An unconnected slave was found
		/// </summary>
		EErrUnconnectedSlaveFound = EErrBase + 15,
		/// <summary>
		/// Invalid topology
		/// </summary>
		EErrInvalidTopology = EErrBase + 16,
		/// <summary>
		/// Maximum number of slaves exceeded
		/// </summary>
		EErrMaxNumberOfSlavesExceeded = EErrBase + 17,
		/// <summary>
		/// Invalid slave address
		/// </summary>
		EErrInvalidSlaveAddress = EErrBase + 18,
	}
}
