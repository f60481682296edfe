using System;
using System.Collections.Generic;

using EcResources;

namespace EcCore.UpgradeV15
{
    /// <summary>
    /// Static defaults for the whole tool, set once in the static constructor. Timeouts appear to
    /// be in milliseconds where the names or comments say so.
    /// </summary>
    public class EcDefaultSettings : EcEniEngine.EcEniEngineDefaults
    {
        #region File

        /// <summary>
        /// first part of the project file name
        /// </summary>
        public const String CfgFileFirstName = "project";
        /// <summary>
        /// project file name extension
        /// </summary>
        public static String CfgFileExtension;
        /// <summary>
        /// name to show in the user interface
        /// </summary>
        public static String ProductName;
        #endregion

        #region MasterUnit

        /// <summary>
        /// true, if process data values only displayed but not updated in the master unit --> much faster!
        /// </summary>
        public static bool SkipUpdateProcessData;

        public static int
            /// <summary>
            /// time between two local netlink state and error value query calls in the master unit
            /// </summary>
            MasterUnitLocalCycleTime,
            /// <summary>
            /// time to sleep between two local worker calls in the master unit
            /// </summary>
MasterUnitLocalWorkerSleepTimeMs,
            /// <summary>
            /// time to sleep between two remote worker calls in the master unit
            /// </summary>
MasterUnitRemoteWorkerSleepTimeMs,
            /// <summary>
            /// number of MasterUnitLocalCycleTime calls per logger line buffer
            /// </summary>
MasterUnitTimerNormalCount,
            MasterUnitTimerSlowerCount,
            MasterUnitTimerSlowestCount;


        public static UInt32
            /// <summary>
            /// TIMEOUT for scanning the bus and get the esis
            /// </summary>
            MasterUnitScanBusTimeout,
            /// <summary>
            /// default timeout to execute generic mailbox commands
            /// </summary>
MasterUnitMailboxTimeout,
            /// <summary>
            /// TIMEOUT for every state change of master and all slaves
            /// </summary>
MasterUnitStateChangeTimeout,
            /// <summary>
            /// TIMEOUT to send a register service command to the master
            /// </summary>
MasterUnitRegisterTimeout,
            /// <summary>
            /// TIMEOUT to reset the local process image
            /// </summary>
MasterUnitProcessDataTimeout,
            /// <summary>
            /// TIMEOUT to confirm the eeprom data from slave
            /// </summary>
MasterUnitEepromTimeout;

        #endregion

        #region MasterUnitRasSettings

        /// <summary>
        /// Cycle time for the master, not for the slaves.
        /// </summary>
        public static UInt32
            MasterUnitRasCycleTime,
        /// <summary>
        /// Master Watchdog makes a reset of the master, if a cyclic action
        /// needs longer as this time
        /// It normally occurs, when the socket buffer are too small for the lost link time!
        /// </summary>
MasterUnitRasWatchDog,
        /// <summary>
        /// Watchdog time for Slaves. It observes the communication between
        /// two slaves. If it is more than the watchdog time, the second
        /// slave will be reseted.
        /// </summary>
MasterUnitRasWdToLimit;

        #endregion

        #region DefaultDiagnosticsSettings

        /// <summary>
        /// CONSTANT for lost link error reaction
        /// </summary>
        public static uint DiagGeneralErrorLvlLostLink;
        /// <summary>
        /// CONSTANT for lost link warning reaction
        /// </summary>
        public static uint DiagGeneralWarningLvlLostLink;
        /// <summary>
        /// CONSTANT for default error level rx error
        /// </summary>
        public static double DiagGeneralErrLvlRxError;
        /// <summary>
        /// CONSTANT for default warning level rx error
        /// </summary>
        public static double DiagGeneralWarnLvlRxError;
        /// <summary>
        /// CONSTANT for default error level invalid frame
        /// </summary>
        public static double DiagGeneralErrLvlInvalidFrame;
        /// <summary>
        /// CONSTANT for default warning level invalid frame
        /// </summary>
        public static double DiagGeneralWarnLvlInvalidFrame;
        /// <summary>
        /// CONSTANT for default error level processing unit error
        /// </summary>
        public static double DiagGeneralErrLvlProcUnitErr;
        /// <summary>
        /// CONSTANT for default warning level processing unit error
        /// </summary>
        public static double DiagGeneralWarnLvlProcUnitErr;

        #endregion

        public static readonly Int32 CfgFileVersionCurrent;

        /// <summary>
        /// project file name
        /// </summary>
        public static String CfgFileFullName
        {
            // Example: extension "xml" gives "project.xml". If the OEM data has no extension
            // value, the result still ends with a dot.
            get { return CfgFileFirstName + "." + CfgFileExtension; }
        }

        /// <summary>
        /// the dll path for the link layer
        /// </summary>
        public static String LinkLayerDllPath
        {
            get { return StartDirectory; }
        }

        public static List<BlockedSlaveRule> BlockedSlaveRules { get; private set; }

        static EcDefaultSettings()
        {
            // The first access to any member runs this constructor, which reads OEM data.
            // EcOemDataManager must be usable by then.
            CfgFileExtension = EcOemDataManager.Instance.Get("ConfigFileExtension");
            ProductName =  EcOemDataManager.Instance.Get("ProductName");
            MasterUnitLocalCycleTime = 1;
            MasterUnitLocalWorkerSleepTimeMs = 100;
            MasterUnitRemoteWorkerSleepTimeMs = 300;
            MasterUnitTimerNormalCount = 4;
            // The slower and slowest counts are derived from the normal count. Example: 4 gives 20
            // and 120. Change only the normal count to keep these ratios.
            MasterUnitTimerSlowerCount = MasterUnitTimerNormalCount * 5;
            MasterUnitTimerSlowestCount = MasterUnitTimerNormalCount * 30;
            MasterUnitScanBusTimeout = 5000;
            MasterUnitMailboxTimeout = 5000;
            MasterUnitStateChangeTimeout = 5000;
            MasterUnitRegisterTimeout = 3000;
            MasterUnitProcessDataTimeout = 1000;
            MasterUnitEepromTimeout = 3000;

            #region Default Diagnostics Settings

            // constants for the error and warning reactions on the error causes

            DiagGeneralErrorLvlLostLink = 10;
            // The lost-link warning level of 1 is below the error level of 10. Keep warning levels
            // below error levels so that a warning is raised before an error.
            DiagGeneralWarningLvlLostLink = 1;

            // general thresholds for monitoring of the Ethernet traffic
            DiagGeneralErrLvlRxError = 10;
            // These are fractional thresholds, so they are stored as double. Warning 0.001 is far
            // below error 10.
            DiagGeneralWarnLvlRxError = 0.001;
            DiagGeneralErrLvlInvalidFrame = 10;
            DiagGeneralWarnLvlInvalidFrame = 0.001;

            // general thresholds for monitoring of the Ethernet traffic
            DiagGeneralErrLvlProcUnitErr = 1000;
            DiagGeneralWarnLvlProcUnitErr = 100;

            #endregion

            // This is the project file version the tool currently writes. It is readonly and can
            // only be set here.
            CfgFileVersionCurrent = 10;

            // Starts empty, so no slave is blocked by default. Only this class can replace the
            // list, but callers can still add rules to it.
            BlockedSlaveRules = new List<BlockedSlaveRule>();
        }

        #region inner classes

        public class BlockedSlaveRule
        {
            public enum EType
            {
                /// <summary>
                /// For this type, Data presumably holds the vendor id and product code to compare.
                /// Its order is not fixed here.
                /// </summary>
                EVendorIdAndProductCode
            };

            /// <summary>
            /// what to compare
            /// </summary>
            public EType Type { get; set; }

            /// <summary>
            /// a list with values to compare
            /// </summary>
            public object[] Data { get; set; }
        }

        #endregion
    }
}
