using System;
using System.Collections.Generic;

namespace EcEniEngine

{
	/// <summary>
	/// Class containing all engine configuration settings of an ethercat configuration device.
	/// </summary>
    public class EcConfigDeviceSettings
	{
		/// <summary>
		/// Flags for use in EProcessImageLayout.
		/// </summary>
		[Flags]
		public enum EProcessImageLayout
		{
			/// <summary>
			/// The default process image alignment.
			/// </summary>
			EDefaultLayout = 0x0000,
			/// <summary>
			/// Links the process data input and output ethernet frame with sync and mailbox layer protocol headers.
			/// </summary>
			EWithProtocolHeaders = 0x0001,
			/// <summary>
			/// Links the process data input and output ethernet frame protocol headers with VLan tagging.
			/// </summary>
			EWithVlanTag = 0x0002,
			/// <summary>
			/// Links the process data input and output ethernet frame without byte alignment.
			/// </summary>
			ENoFrameAlignment = 0x0004,
			/// Links the process data input and output ethernet frame with with an alphabetic ENI slave order.
            EAlphabeticEniOrder = 0x0008,
            /// <summary>
            /// Links ethernet frame with field EtherCAT length set for compatibility with eniSpecV1.00, default is an extended length field.
            /// </summary>
            ECompatibleToEniSpecV100 = 0x0010,
			/// <summary>
			/// AL Status handling as last command of the process image.
			/// </summary>
			EBrdAlStatusLastCmd = 0x0020,

			/// <summary>
			/// Each flag has its own bit, so the values can be combined.
			/// </summary>
			EDisableCommandSplitting = 0x0040
        }

		/// <summary>
		/// Flags for use in ECyclicFrameLayout.
		/// </summary>
		[Flags]
		public enum ECyclicFrameLayoutMode
		{
			/// <summary>
			/// The default frame layout.
			/// </summary>
			EDefaultLayout = 0x0000,
			/// <summary>
			/// Only one logical command per EtherCAT frame.
			/// </summary>
			ESingleLogicalCommandPerFrame = 0x0001
		}

		/// <summary>
		/// Flags for use in EUpdateDependencyMode.
		/// </summary>
		[Flags]
		public enum EUpdateDependencyMode
		{
			/// <summary>
			/// The default update dependency mode.
			/// </summary>
			EDefault = 0x0000,
			/// <summary>
			/// Suppresses additional verifications on update dependencies called by application.
			/// </summary>
			ENoVerifications = 0x0001,
			/// <summary>
			/// Suppresses process image update calculation on update dependencies called by application.
			/// </summary>
			ENoProcessImage = 0x0002
		}

	/// <summary>
	/// A EcConfigMasterSettings is the global configuration data container for all AMS SDK operations. 
	/// </summary>
	public EcConfigMasterSettings Properties;

		/// <summary>
		/// The bus cycle cycleTime in microseconds.
		/// </summary>
		public uint CycleTimeUs { get; set; }

		public EcConfigDeviceDcSettings Dc { get; protected set; }

	/// <summary>
	/// The maximum number of retries for sendng a command to change a slaves state.
	/// </summary>
	public uint InitCmdsRetries { get; set; }

		/// <summary>
		/// Byte align process data in the process image.
		/// </summary>
		public bool ByteAlignProcessImage { get; set; }

		/// <summary>
		/// Frame align process data in the process image.
		/// </summary>
		public bool ProcessImageFrameAlign { get; set; }

		/// <summary>
		/// Process image layout mode.
		/// </summary>
		public EProcessImageLayout ProcessImageLayout { get; set; }

		/// <summary>
		/// Word align EtherCAT datagrams.
		/// </summary>
		public bool WordAlignEthercatDatagrams { get; set; }

	/// <summary>
	/// Cyclic frame layout mode.
	/// </summary>
	public ECyclicFrameLayoutMode CyclicFrameLayout { get; set; }

		/// <summary>
		/// Use EtherType UDP.
		/// </summary>
		public bool EtherTypeUdp { get; set; }

	/// <summary>
	/// All cyclic tasks for the configuration.
	/// </summary>
	public List<EcConfigDeviceCyclicTask> CyclicTasks { get; set; }

		/// <summary>
		/// All master sync units configured of this configuration.
		/// </summary>
		public List<EcConfigDeviceMasterSyncUnit> MasterSyncUnits { get; set; }

		/// <summary>
		/// All master to slave sync unit relations configured of this configuration.
		/// </summary>
		public List<EcConfigDeviceSyncUnitPair> SyncUnitPairs { get; set; }

		/// <summary>
		/// All master OD trace variables.
		/// </summary>
		public List<EcConfigDeviceTraceVariable> TraceVariables { get; protected set; }

		/// <summary>
		/// Update dependeny mode.
		/// </summary>
		public EUpdateDependencyMode UpdateDependencyMode { get; set; }
        
		#region Constructor

		/// <summary>
		/// Default constructor of EcConfigDeviceSettings
		/// </summary>
		public EcConfigDeviceSettings()
		{
			// Dc and the list properties are always created here, so they are never null after
			// construction.
			Dc = new EcConfigDeviceDcSettings();

			// The default cycle is 1000 us, which is 1 ms. The SoE dependency writes this value as
			// 16 bits into IDN 1 and IDN 2.
			CycleTimeUs = 1000;

			// Tune config defaults for CS-32 standard configs
			InitCmdsRetries = 3;
			WordAlignEthercatDatagrams	= true;

			CyclicTasks			= new List<EcConfigDeviceCyclicTask>();
			MasterSyncUnits		= new List<EcConfigDeviceMasterSyncUnit>();
			SyncUnitPairs		= new List<EcConfigDeviceSyncUnitPair>();
			TraceVariables		= new List<EcConfigDeviceTraceVariable>();

			// Defaults
			UpdateDependencyMode = EUpdateDependencyMode.EDefault;
		}

		#endregion

		internal bool IsProcessImageLayoutFeatureSet(EProcessImageLayout feature)
		{
			// True if any bit of the given value is set, so a combined mask tests for "any of
			// these", not "all of these".
			return(ProcessImageLayout & feature) != 0;
		}

		internal bool IsUpdateDependencyModeFeatureSet(EUpdateDependencyMode feature)
		{
			return (UpdateDependencyMode & feature) != 0;
		}
	}
}
