/*
 * Static defaults for master unit timing, diagnostic thresholds, log levels and file options. The
 * static constructor sets them once, before the first use of any static member. Every field is
 * public and writable, so code can override any of them for the whole process afterwards.
 */
using EcEniEngine;

namespace EcCore
{
	public partial class EcDefaultSettings : EcEniEngineDefaults
	{
		public static string CfgFileExtension;
		public static string CaptureFileExtension;
		public static string ProductName;
		public static bool SkipUpdateProcessData;
		public static int MasterUnitLocalCycleTime;
		public static int MasterUnitLocalWorkerSleepTimeMs;
		public static int MasterUnitRemoteWorkerSleepTimeMs;
		public static int MasterUnitTimerNormalCount;
		public static int MasterUnitTimerSlowerCount;
		public static int MasterUnitTimerSlowestCount;
		public static uint MasterUnitScanBusTimeout;
		public static uint MasterUnitMailboxTimeout;
		public static uint MasterUnitStateChangeTimeout;
		public static uint MasterUnitRegisterTimeout;
		public static uint MasterUnitProcessDataTimeout;
		public static uint MasterUnitEepromTimeout;
		public static uint MasterUnitRasCycleTime;
		public static uint MasterUnitRasWatchDog;
		public static uint MasterUnitRasWdToLimit;
		public static uint DiagGeneralErrorLvlLostLink;
		public static uint DiagGeneralWarningLvlLostLink;
		public static double DiagGeneralErrLvlRxError;
		public static double DiagGeneralWarnLvlRxError;
		public static double DiagGeneralErrLvlInvalidFrame;
		public static double DiagGeneralWarnLvlInvalidFrame;
		public static double DiagGeneralErrLvlProcUnitErr;
		public static double DiagGeneralWarnLvlProcUnitErr;
		public static EMasterLogLevel MasterDebugMessageLevel;
		public static ELogLevel GuiDebugMessageLevel;
		public static bool CompareEniOnProjectUpgrade;
		public static bool UseSgenXmlSerializers;
		public static ushort CaptureFileAutomaticInternalInMin;
		public static string CaptureFileAutomaticNotifications;

		/// <summary>
		/// SkipUpdateProcessData, UseSgenXmlSerializers and the three Ras values are not set here,
		/// so they keep the type defaults false and 0.
		/// </summary>
		static EcDefaultSettings()
		{
			// The extension and product name strings come from the OEM data manager under these
			// keys.
			CfgFileExtension = EcResources.EcOemDataManager.Instance.Get("ConfigFileExtension");
			CaptureFileExtension = EcResources.EcOemDataManager.Instance.Get("CaptureFileExtension");
			ProductName = EcResources.EcOemDataManager.Instance.Get("ProductName"); ;
			MasterUnitLocalCycleTime = 1; // msec
			MasterUnitLocalWorkerSleepTimeMs = 100; // msec
			MasterUnitRemoteWorkerSleepTimeMs = 300; // msec
			MasterUnitTimerNormalCount = 4;
			// The slower and slowest counts scale from the normal count: 4 × 5 = 20 and 4 × 30 =
			// 120.
			MasterUnitTimerSlowerCount = MasterUnitTimerNormalCount * 5;
			MasterUnitTimerSlowestCount = MasterUnitTimerNormalCount * 30;
			MasterUnitScanBusTimeout = 5000; // msec
			MasterUnitMailboxTimeout = 5000; // msec
			MasterUnitStateChangeTimeout = 5000; // msec
			MasterUnitRegisterTimeout = 3000; // msec
			MasterUnitProcessDataTimeout = 1000; // msec
			MasterUnitEepromTimeout = 3000; // msec
			DiagGeneralErrorLvlLostLink = 10; // frames

			DiagGeneralWarningLvlLostLink = 1; // frames
			DiagGeneralErrLvlRxError = 10.0; // percent
			DiagGeneralWarnLvlRxError = 0.001; // percent
			DiagGeneralErrLvlInvalidFrame = 10.0; // percent
			DiagGeneralWarnLvlInvalidFrame = 0.001; // percent
			DiagGeneralErrLvlProcUnitErr = 1000.0; // percent
			DiagGeneralWarnLvlProcUnitErr = 100.0; // percent
			MasterDebugMessageLevel = EMasterLogLevel.EOff;
			GuiDebugMessageLevel = ELogLevel.EOff;
			CompareEniOnProjectUpgrade = true;
			CaptureFileAutomaticInternalInMin = 5;
			CaptureFileAutomaticNotifications = "";
			// Starts as an empty list, so no slave is blocked until rules are added.
			BlockedSlaveRules = new System.Collections.Generic.List<BlockedSlaveRule>();
		}
	}
}
