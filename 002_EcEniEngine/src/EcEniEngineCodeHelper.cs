/*
 * Turns an EcEniEngineCode into its message text. Most texts are composite format strings whose
 * numbered placeholders take the message arguments when used with String.Format. Any code without
 * a case here yields "Unknown".
 */
namespace EcEniEngine
{
	/// <summary>
	/// The class provides an extension method to resolve a felde value of EcEniEngineCode to a descriptive string.
	/// </summary>
    public static class EcEniEngineCodeHelper
	{
		/// <summary>
		/// Extension method converting a EcEniEngineCode value to a descriptive string.
		/// </summary>
		/// <param name="input">The input value of type EcEniEngineCode.</param>
		/// <returns>Returns the descriptive string as type of string.</returns>
		public static string GetName(this EcEniEngineCode input)
		{
			// Placeholder indices do not always follow the order in which they appear in the text,
			// so read the argument positions a message needs from the text itself.
			switch (input)
			{
				// A debug message passes a single argument through after the prefix: "x" gives
				// "Debug: x".
				case EcEniEngineCode.EDebug:								return "Debug: {0}";
                case EcEniEngineCode.EStatUpdateDependenciesStarted:      return "Update dependencies started.";
                case EcEniEngineCode.EStatUpdateDependenciesStopped:      return "Update dependencies stopped.";
                // {0} is the error count, so 3 gives "EniEngine finished with 3 errors."
                case EcEniEngineCode.EStatEniErrorsOccurred:              return "EniEngine finished with {0} errors.";
                case EcEniEngineCode.EInfEniErrorsSolved:                 return "All pending errors were solved.";
                // The :x format prints the object index as lowercase hex after the literal 0x: the
                // arguments "Drive1" and 0x1A00 give "Slave 'Drive1': CoE OD object '0x1a00' is
                // not supported."
                case EcEniEngineCode.EInfUnableToHandleCoeOdObject:           return "Slave '{0}': CoE OD object '0x{1:x}' is not supported.";
                case EcEniEngineCode.EInfDatatypeNotFound:                    return "Slave '{0}': Datatype for CoE OD object '0x{1:x}' not found.";
				// Needs seven arguments: the two file names at 0 and 1, then vendor, product and
				// revision at 2 to 4 in hex, then the two device names at 5 and 6. With fewer,
				// String.Format throws a FormatException.
				case EcEniEngineCode.EInfDuplicateEsiDeviceFound:			return "ESI files '{0}' and '{1}' contain the same device '{5}' or '{6}' (VendorId: 0x{2:x}, ProductCode: 0x{3:x}, RevisionNo: 0x{4:x}).";
				case EcEniEngineCode.EWrnProcessingExtModuleFailed:       return "Loading external module '{0}' failed: {1}";
				case EcEniEngineCode.EWrnAddingEsiFileFailed:							return "Adding ESI file '{0}' failed: {1}";
				case EcEniEngineCode.EWrnDeletingEsiFileFailed:						return "Deleting ESI file '{0}' failed: {1}";
				case EcEniEngineCode.EWrnExportingEsiFileFailed:						return "Exporting ESI file '{0}' failed: {1}";
				// The slave name is argument 2 even though it is printed last; argument 0 is the
				// module and 1 is the object index in hex.
				case EcEniEngineCode.EWrnDuplicateOdObj:						        return "Slave '{2}': MDP module '{0}' defines a duplicate OD object 0x{1:x}.";
				case EcEniEngineCode.EWrnAddingEsiReferenceFailed:						return "Adding ESI reference '{0}' of ESI file '{1}' failed: {2}.";
				case EcEniEngineCode.EWrnDcOversamplingNotSupported:					return "Slave '{0}' uses DC with oversampling, but this is not supported for MDP slaves.";
				case EcEniEngineCode.EWrnEsiDeviceGroupNotFound:						return "Group '{2}' of device '{1}' in ESI file '{0}' not found.";
				case EcEniEngineCode.EWrnParsingEsiFileFailed:							return "ESI file contains invalid data: '{0}' {1}";
				// Unlike the cross-file text above, here the file name is argument 0, the identity
				// values are 1 to 3 and the two device names are 4 and 5, so six arguments are
				// needed.
				case EcEniEngineCode.EWrnDuplicateEsiDeviceInEsiFound:					return "ESI file '{0}' contain at least one duplicate device '{4}' or '{5}' (VendorId: 0x{1:x}, ProductCode: 0x{2:x}, RevisionNo: 0x{3:x}).";
				case EcEniEngineCode.EWrnEniImportCheckSettings:						return "ENI Import: Can't map '{0}' settings for slave '{1}'. Please manually adapt your settings.";
				case EcEniEngineCode.EWrnCoeOdDatatypeIsNotDeclared:						return "Slave '{0}': CoE OD Datatype '{0}' is not declared.";
				case EcEniEngineCode.EWrnCoeOdBaseTypeNameIsNotDeclared:						return "Slave '{0}': CoE OD BaseTypeName of '{0}' is not declared.";
				case EcEniEngineCode.EWrnEniImportCheckSlaves:							return "ENI Import: Advanced options of slaves could not be imported. Please manually adapt your advanced options.";
				case EcEniEngineCode.EWrnInSyncMgrNotDef:							return "Slave '{0}': Input Sync Manager expected, but not defined!";
				case EcEniEngineCode.EWrnOutSyncMgrNotDef:							return "Slave '{0}': Output Sync Manager expected, but not defined!";
				// Line and position follow the file name and the message, as arguments 2 and 3.
				case EcEniEngineCode.EWrnParsingExtModuleFailed:						return "Parsing external module '{0}' failed: {1} (Line: {2}, Position: {3})";
				// Arguments 2 and 3 are the actual size and the limit in bytes, printed as '{2}
				// bytes > {3} bytes'; the minimal-size text below uses the same order with '<'.
				case EcEniEngineCode.EWrnMaxSyncManagerSize:							return "Slave '{0}': Sync Manager '{1}' exceeds maximal size ({2} bytes > {3} bytes)!";
				case EcEniEngineCode.EWrnMinSyncManagerSize:							return "Slave '{0}': Sync Manager '{1}' falls below minimal size ({2} bytes < {3} bytes)!";
				case EcEniEngineCode.EErrFileNotFound:										return "File '{0}' not found!";
				case EcEniEngineCode.EErrWritingEniFileFailed:						return "Writing ENI file failed: {0}";
				case EcEniEngineCode.EErrNoMailboxInSyncMgrConfigured:					return "Slave {0}: Mailbox enabled, but no Input Sync Manager configured!";
				case EcEniEngineCode.EErrNoMailboxOutSyncMgrConfigured:					return "Slave {0}: Mailbox enabled, but no Output Sync Manager configured!";
				case EcEniEngineCode.EErrCreateAlignPdoUndefInSyncMgr:					return "Slave {0}: Create alignment PDO: Input Sync Manager is expected, but not defined!";
				case EcEniEngineCode.EErrCreateAlignPdoUndefOutSyncMgr:					return "Slave {0}: Create alignment PDO: Output Sync Manager is expected, but not defined!";
				case EcEniEngineCode.EErrMailBoxInSyncMgrNotDef:						return "Slave {0}: Mailbox: Input Sync Manager expected, but not defined!";
				case EcEniEngineCode.EErrSyncMgrIdxOfFmmuIsOutOfBounds:					return "Slave {0}: Assigned Sync Manager index for FMMU is out of bounds!";
				case EcEniEngineCode.EErrInvalidSyncMgrConfig:										return "Slave '{0}': Invalid Sync Manager configuration!";
				case EcEniEngineCode.EErrProcessingXMLSchemaFailed:						return "Loading XML schema failed: Schema file '{0}' can not be processed {1}";
				case EcEniEngineCode.EErrCompilingXMLSchemaFailed:						return "Compiling XML schema failed: {0}";
				// The newline puts the error text on its own line, after the request to update the
				// ESI cache.
				case EcEniEngineCode.EErrReadingEsiFileFailed:							return "Reading ESI file failed. Please update your ESI cache:\n{0}";
				case EcEniEngineCode.EErrLoadingEsiFileCacheFailed:						return "Loading ESI cache failed: {0}";
				// Takes no arguments, so the text is complete as returned.
				case EcEniEngineCode.EErrReadingEsiDirectoryFailed:						return "No ESI's available: Please open the ESI-Manager dialog.";
				// {0} is the slave limit: 16 gives "...supports not more than 16 EtherCAT slaves!"
				case EcEniEngineCode.EErrEvalVersionExpired:							return "This is an evaluation version which supports not more than {0} EtherCAT slaves!";
				case EcEniEngineCode.EErrRestrictedVersionWithoutEniExport:				return "This is a restricted version which can not export an ENI file!";
				// {0} fills in the process data kind before the word offset, and {1} and {2} are
				// the two slaves whose ranges collide.
				case EcEniEngineCode.EErrOverlappingOffsets:							return "Overlapping {0} process data offset for slave '{1}' and slave '{2}";
				case EcEniEngineCode.EErrMasterHasNoDcSupport:							return "Slave '{0}' uses DC, but DC is not supported from master.";
				case EcEniEngineCode.EErrParsingEniFileFailed:							return "ENI file contains invalid data: '{0}' (Line: {1}, Position: {2})";
				case EcEniEngineCode.EErrLrwActivatedForSlaveOfGroup:					return "Slave '{0}': LRW is enabled, but this is incompatible with settings of pinned group '{1}'.";
				case EcEniEngineCode.EErrSlaveCfgData:									return "Slave '{0}': The type '{1}' of variable '{2}' is not supported.";
				// The identity values 1 to 3 are printed as lowercase hex, so a vendor id of 2
				// appears as 0x2.
				case EcEniEngineCode.EErrNoEsiEntryFoundInCache:								return "ESI not found for Slave {0} (VendorId: 0x{1:x}, ProductCode: 0x{2:x}, RevisionNo: 0x{3:x}). Please add ESI file!";
				case EcEniEngineCode.EErrSlavesWithSamePhyAddressFound:					return "Slave '{0}' and slave '{1}' use the same physical address.";
				case EcEniEngineCode.EErrVariableWithSameNameFound:						return "Variable with offset '{0}' and variable with offset '{1}' use the same name '{2}'.";
				case EcEniEngineCode.EErrSlavesWithSameNameFound:							return "Slave '{0}' and slave '{1}' use the same name.";
				case EcEniEngineCode.EErrCopySlaveFailed:										return "Slave '{0}': Copy failed.";
				case EcEniEngineCode.EErrSlavesWithSameStationAliasAddressFound:	    	return "Slave '{0}' and slave '{1}' use the same identification value '{2}'.";
				// Codes without a case fall back to the plain text "Unknown", which has no
				// placeholders.
				default:
					return "Unknown";
			}
		}
	}
}
