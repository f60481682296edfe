/*
 * Maps each EcCoreCode to its message text as an extension method, grouped by prefix: debug,
 * status, info, warning, then error. Most texts are composite format strings whose numbered
 * placeholders must be filled with String.Format, so callers have to pass at least as many
 * arguments as the highest index used. Any code not listed yields "Unknown".
 */
using EcResources.Logger;

namespace EcCore.UpgradeV15
{
    public static class EcCoreCodeHelper
    {
        public static string GetName(this EcCoreCode input)
        {
            switch (input)
            {              
                // Wraps one caller-supplied argument as the whole debug message.
                case EcCoreCode.EDebug                                              : return "Debug: {0}";
             
                case EcCoreCode.EStatUpdateDependenciesStarted                      : return "Update dependencies started.";
                case EcCoreCode.EStatUpdateDependenciesStopped                      : return "Update dependencies stopped.";
                case EcCoreCode.EStatOnVerifyDependencies                           : return "Verify dependencies.";

                case EcCoreCode.EInfSavedPerfFile                                   : return "Performance data were written to '{0}'.";
                case EcCoreCode.EInfAllSlavesAreInOp                                : return "All EtherCAT slave devices are in operational state";
                case EcCoreCode.EInfEthernetCableConnected                          : return "Ethernet cable connected";               
                // Needs two arguments, the old state and then the new state.
                case EcCoreCode.EInfMasterStateChanged                              : return "Master state change from '{0}' to '{1}'";
                case EcCoreCode.EInfScannedBus                                      : return "Network scan successful - {0} slaves found";
                case EcCoreCode.EInfSlaveRemoved                                    : return "Slave with station address {0} removed from network";
                case EcCoreCode.EInfSlaveAdded                                      : return "Slave with station address {0} added to network";
                case EcCoreCode.EInfChangedTopology                                 : return "Changed topology successfully";
                // Needs four arguments. Indices 1 and 2 print as lowercase hex without padding, so
                // a type of 26 prints as "0x1a".
                case EcCoreCode.EInfUnableToHandleCoeOdType                         : return "Slave '{0}': CoE OD type '0x{1:x}' for object '0x{2:x}:{3}' is not supported.";
                case EcCoreCode.EInfConfigFileVersion                               : return "Project was created with program version {0}.";                  

                // Texts without placeholders print unchanged even when arguments are passed.
                case EcCoreCode.EWrnBusMismatch                                     : return "Network configuration mismatch! Please open the 'Network Mismatch Analyzer";
                case EcCoreCode.EWrnMdpScanFailed                                   : return "MDP modules of slaves cannot be shown, because master state is not in Pre-Op!";
                case EcCoreCode.EWrnPdoUploadFailed                                 : return "PDO's cannot be uploaded automatically, because master state is not in Pre-Op!";
                case EcCoreCode.EWrnSlaveHasUnexpectedState                         : return "Slave '{0}' has unexpected state (Current state: '{1}', Expected state: '{2}')";
                case EcCoreCode.EWrnConfigFileFromOtherComputer                     : return "Project file was created on a different computer. Please check your network configuration.";
                case EcCoreCode.EWrnDeviceUsesOldEmiFile                            : return "Device '{0}' uses old EMI file.";
                case EcCoreCode.EWrnConfigFileFromOtherProductVersion               : return "Project was created from another product version.";
                case EcCoreCode.EWrnLineCrossed                                     : return "Line Crossed! At least one cable incorrectly connected (IN port and OUT port crossed)! Please open the 'Line Crossed Analyzer' to find the problem.";
                case EcCoreCode.EWrnLineCrossedUnsupported                          : return "Line Crossed! At least one cable incorrectly connected (IN port and OUT port crossed)! Topology cannot be determined.";
                case EcCoreCode.EWrnConfigFileContainsLegacySlaves                  : return "Project file contains legacy slaves.";

                case EcCoreCode.EErrFailedToDetermineSlavePort                      : return "Slave '{0}': Failed to determine port physics!";
                case EcCoreCode.EErrInvalidIpAddress                                : return "Invalid IP Address: {0}!";
                // Argument 1 appears twice, first as eight hex digits and then as plain decimal,
                // so 255 prints as "0x000000FF / 255".
                case EcCoreCode.EErrNoEsiModuleFoundInCache                         : return "ESI not found for module of Slave {0} (ModuleIdent: 0x{1:X8} / {1}). Please add ESI data!";
                // Needs eleven arguments: the slave name, vendor ID, product code and revision,
                // the error code as four hex digits, the error register as two, and five data
                // bytes. An error code of 0x10 prints as "0x0010".
                case EcCoreCode.EErrCoeEmergency                                    : return "Slave '{0}' reports an CoE-Emergency error: ErrCode=0x{4:X4}, ErrReg=0x{5:X2}, Data: '{6:X2} {7:X2} {8:X2} {9:X2} {10:X2}' (VendorId: 0x{1:x}, ProductCode: 0x{2:x}, RevisionNo: 0x{3:x}).";
                case EcCoreCode.EErrCreateMailboxTransferBufferFailed               : return "Creating mailbox transfer buffer failed: {0} (ErrCode: 0x{1:X})";
                case EcCoreCode.EErrNotAllSlavesAreInOp                             : return "Not all EtherCAT slave devices are in operational state";
                case EcCoreCode.EErrEthernetCableNotConnected                       : return "Ethernet cable not connected";
                case EcCoreCode.EErrChangingTopologyFailed                          : return "Changing topology failed: {0} (ErrCode: 0x{1:X})";
                case EcCoreCode.EErrInternal                                        : return "Internal Error: {0}";   
                case EcCoreCode.EErrInCompatibleConfigFileVersion                   : return "Project file is not supported (Version: {0}, Expected: {1}).";
                case EcCoreCode.EErrProtocolIsNotSupportedFromMaster                : return "Slave '{0}' supports {1}, but this is not supported from master.";
                // Arguments are used in reverse order, so the caller passes the error code first,
                // the text second and the function name third.
                case EcCoreCode.EErrGenericMasterError                              : return "Master error occurred in function '{2}': '{1}' (ErrCode: 0x{0:X}).";
                case EcCoreCode.EErrSlaveIsNotSupportedFromMaster                   : return "Slave '{0}' is not supported from master.";

            }

            // Has no placeholders, so formatting it with any arguments still gives "Unknown".
            return "Unknown";
        }
    }
}
