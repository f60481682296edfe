/*
 * Maps each EcCoreCode to an English message or a composite format string. Callers fill its {n}
 * slots from the arguments passed with the notification, in order. Codes without a case give
 * 'Unknown'.
 */
using System;

namespace EcCore
{
	public static class EcCoreCodeHelper
	{
		public static string GetName(this EcCoreCode input)
		{
			switch (input)
			{

				case EcCoreCode.EDebug:
					return "Debug: {0}";
				case EcCoreCode.EStatUpdateDependenciesStarted:
					return "Update dependencies started.";
				case EcCoreCode.EStatUpdateDependenciesStopped:
					return "Update dependencies stopped.";
				case EcCoreCode.EStatOnVerifyDependencies:
					return "Verify dependencies.";
				case EcCoreCode.EInfAllSlavesAreInOp:
					return "All EtherCAT slave devices are in operational state";
				case EcCoreCode.EInfEthernetCableConnected:
					return "Ethernet cable connected";
				case EcCoreCode.EInfMasterStateChanged:
					return "Master state change from '{0}' to '{1}'";
				case EcCoreCode.EInfScannedBus:
					return "Network scan successful - {0} slaves found";
				case EcCoreCode.EInfSlaveRemoved:
					return "Slave with station address {0} removed from network";
				case EcCoreCode.EInfSlaveAdded:
					return "Slave with station address {0} added to network";
				case EcCoreCode.EInfChangedTopology:
					return "Changed topology successfully";
				// The slots match the Notify call in LoadSubIndices: station address, data type
				// index, object index and sub-index. For example, type 0x800 on object 0x6000
				// sub-index 1 reads 'CoE OD type '0x800' for object '0x6000:1''.
				case EcCoreCode.EInfUnableToHandleCoeOdType:
					return "Slave '{0}': CoE OD type '0x{1:x}' for object '0x{2:x}:{3}' is not supported.";
				case EcCoreCode.EInfConfigFileVersion:
					return "Project was created with program version {0}.";
				case EcCoreCode.EWrnBusMismatch:
					return "Network configuration mismatch! Please open the 'Network Mismatch Analyzer";
				case EcCoreCode.EWrnMdpScanFailed:
					return "MDP modules of slaves cannot be shown, because master state is not in Pre-Op!";	
				case EcCoreCode.EWrnPdoUploadFailed:
					return "PDO's cannot be uploaded automatically, because master state is not in Pre-Op!";	
				case EcCoreCode.EWrnSlaveHasUnexpectedState:
					return "Slave '{0}' has unexpected state (Current state: '{1}', Expected state: '{2}')";
				case EcCoreCode.EWrnConfigFileFromOtherComputer:
					return "Project file was created on a different computer. Please check your network configuration.";
				case EcCoreCode.EWrnDeviceUsesOldEmiFile:
					return "Device '{0}' uses old EMI file.";
				case EcCoreCode.EWrnConfigFileFromOtherProductVersion:
					return "Project was created from another product version.";
				case EcCoreCode.EWrnLineCrossed:
					return "Line Crossed! At least one cable incorrectly connected (IN port and OUT port crossed)! Please open the 'Line Crossed Analyzer' to find the problem.";
				case EcCoreCode.EWrnLineCrossedUnsupported:
					return "Line Crossed! At least one cable incorrectly connected (IN port and OUT port crossed)! Topology cannot be determined.";
				case EcCoreCode.EWrnWrongMdpSlotNr:
					return "Slave '{0}': Invalid slot number detected during MdpScan.";
				case EcCoreCode.EErrFailedToDetermineSlavePort:
					return "Slave '{0}': Failed to determine port physics!";
				case EcCoreCode.EErrInvalidIpAddress:
					return "Invalid IP Address: {0}!";
				// Slot 1 is used twice, once as 8 hex digits and once in decimal, so a module
				// ident of 255 shows as '0x000000FF / 255'.
				case EcCoreCode.EErrNoEsiModuleFoundInCache:
					return "ESI not found for module of Slave {0} (ModuleIdent: 0x{1:X8} / {1}). Please add ESI data!";
				case EcCoreCode.EErrCoeEmergency:
					// Needs eleven arguments: slave, vendor id, product code, revision, error
					// code, error register, and five data bytes in slots 6 to 10.
					return "Slave '{0}' reports an CoE-Emergency error: ErrCode=0x{4:X4}, ErrReg=0x{5:X2}, Data: '{6:X2} {7:X2} {8:X2} {9:X2} {10:X2}' (VendorId: 0x{1:x}, ProductCode: 0x{2:x}, RevisionNo: 0x{3:x}).";
				case EcCoreCode.EErrCreateMailboxTransferBufferFailed:
					return "Creating mailbox transfer buffer failed: {0} (ErrCode: 0x{1:X})";
				case EcCoreCode.EErrNotAllSlavesAreInOp:
					return "Not all EtherCAT slave devices are in operational state";
				case EcCoreCode.EErrEthernetCableNotConnected:
					return "Ethernet cable not connected";
				case EcCoreCode.EErrChangingTopologyFailed:
					return "Changing topology failed: {0} (ErrCode: 0x{1:X})";
				case EcCoreCode.EErrInternal:
					return "Internal Error: {0}";
				case EcCoreCode.EErrInCompatibleConfigFileVersion:
					return "Project file is not supported (Version: {0}, Expected: {1}).";
				case EcCoreCode.EErrProtocolIsNotSupportedFromMaster:
					return "Slave '{0}' supports {1}, but this is not supported from master.";
				case EcCoreCode.EErrGenericMasterError:
					// Arguments come in the order error code, error text, function name, while the
					// message shows them in reverse order.
					return "Master error occurred in function '{2}': '{1}' (ErrCode: 0x{0:X}).";
				case EcCoreCode.EErrSlaveIsNotSupportedFromMaster:
					return "Slave '{0}' is not supported from master.";
				case EcCoreCode.EErrConvertingProjectFailed:
					return "Converting project failed (Created with program version: {0}).";
				case EcCoreCode.EErrUnconnectedSlaveFound:
					return "Slave '{0}' is not connected.";
				case EcCoreCode.EErrInvalidTopology:
					return "Invalid topology from Slave '{0}' ({1}).";
				case EcCoreCode.EErrMaxNumberOfSlavesExceeded:
					return "Maximum number of slaves has been exceeded.";
				case EcCoreCode.EErrInvalidSlaveAddress:
					return "Slave '{0}' uses an invalid physical address.";
				// Any code without a case, including values outside the enum, falls here.
				default:
					return "Unknown";
			}
		}
	}
}
