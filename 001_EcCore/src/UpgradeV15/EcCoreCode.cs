using System;
using System.Linq;
using EcResources;

namespace EcCore.UpgradeV15
{
	/// <summary>
	/// Enum that contains printout code for fore the EcCore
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
		/// Dependenxy verification at startup
		/// </summary>
		EStatOnVerifyDependencies = EStatBase + 3,
		/// <summary>
		/// Information base
		/// </summary>
		EInfBase = 200,
		/// <summary>
		/// Saved performance information file
		/// </summary>
		EInfSavedPerfFile = EInfBase + 1,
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
		/// The ScanBusMismatch event can occur.
		/// </summary>
		EInfScannedBus = EInfBase + 5,
		/// <summary>
		/// A slave is removed from the bus. Information return in data parameter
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
		/// Information about the version in the file related to backup file
		/// </summary>
		EInfConfigFileVersion = EInfBase + 10,
		/// <summary>
		/// Warning base
		/// </summary>
		EWrnBase = 300,
		/// <summary>
		/// If slaves is missing or if slaves is replaced on the bus. This
		/// warning event is thrown from method ScanBus().
		/// </summary>
		EWrnBusMismatch = EWrnBase + 1,
		/// <summary>
		/// Scan of MDP modules failed
		/// </summary>
		EWrnMdpScanFailed = EWrnBase + 2,
		/// <summary>
		/// Reading out the sync manager PDO message failed, probably no message was configured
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
		/// LINE_CROSSED or BTN_CROSSED not detected on IO Port on EK1100
		/// </summary>
		EWrnLineCrossed = EWrnBase + 8,
		/// <summary>
		/// LINE_CROSSED or BTN_CROSSED not unsupported for interfaces other than E-bus
		/// </summary>
		EWrnLineCrossedUnsupported = EWrnBase + 9,
		/// <summary>
		/// Project file constains legacy slave(s) that will be upconverted to corresponding group
		/// </summary>
		EWrnConfigFileContainsLegacySlaves = EWrnBase + 10,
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
		/// Changing the topology failed, rescan again to get the current topology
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
	}
}
