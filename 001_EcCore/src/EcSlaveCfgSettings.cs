/*
 * Holds an editable copy of one EcSlave's ENI slave settings and writes edits back into the ENI
 * data. Create builds the wrapper and calls Read at once, which fills Settings through
 * CreateSettings from the ENI settings. Write takes a caller's SlaveSettings and copies it into
 * the ENI settings object through ConvertSettings. It then persists that object, queues
 * settings-tab and variables-tab notifications on the device, and updates the slave's
 * dependencies. The two nested enums are cast to and from their ENI counterparts by numeric value,
 * so their underlying values must stay aligned with those types.
 */
using System;
using EcMasterDotNet;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
	public class EcSlaveCfgSettings
	{
		#region Fields & Properties

		/// <summary>
		/// Slave whose EniSlave supplies the values for Read and receives them in Write; set once
		/// at construction.
		/// </summary>
		private readonly EcSlave _slave;

		/// <summary>
		/// Current in-memory snapshot, default-constructed until Read or Write replaces it;
		/// assigning it directly persists nothing, only Write pushes values into the ENI data.
		/// </summary>
		public SlaveSettings Settings { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Private so instances come only from Create, which always runs Read before handing the
		/// object out.
		/// </summary>
		private EcSlaveCfgSettings(EcSlave slave)
		{
			_slave = slave;
			Settings = new SlaveSettings();
		}

		public static EcSlaveCfgSettings Create(EcSlave slave)
		{
			// A true result from AssertArgument ends in a null return instead of a wrapper, so
			// callers of Create must handle null.
			if (EcResources.Logger.InternalError.AssertArgument((slave != null), "EcSlaveSettings: slave is null!"))
				return null;
			var slaveSettings = new EcSlaveCfgSettings(slave);
			// Loads the ENI values immediately so Settings starts from the configuration rather
			// than from defaults.
			slaveSettings.Read();
			return slaveSettings;
		}

		#endregion

		#region Methods

		public void Read()
		{
			// With no ENI slave, Settings keeps whatever it held, which after construction is a
			// default SlaveSettings.
			if (_slave.EniSlave == null)
				return;

			Settings = CreateSettings(_slave.EniSlave);
		}

		/// <summary>
		/// Precondition: the slave must have an EniSlave, since it is dereferenced here without a
		/// check; skipUpdateDependencies is only passed through to UpdateSlaveDependencies.
		/// </summary>
		public bool Write(SlaveSettings settings, bool skipUpdateDependencies = false)
		{
			// Stores the caller's reference rather than a copy, so later edits to that object also
			// change Settings.
			Settings = settings;

			//convert settings
			ConvertSettings(Settings, _slave.EniSlave.SettingsData.Settings);
			// ConvertSettings has already changed the ENI settings object in place, so this call
			// persists the object that now holds the new values.
			_slave.EniSlave.SettingsData.Write(_slave.EniSlave.SettingsData.Settings, false);

			//activate notification
			_slave.Device.Notifier.Add(NotificationCode.EOnSettingsTabChanged, null);
			// Both notifications are queued after persisting, so whatever handles them reads the
			// updated settings.
			_slave.Device.Notifier.Add(NotificationCode.EOnVariablesTabChanged, null);

			//update dependencies
			_slave.UpdateSlaveDependencies(skipUpdateDependencies);

			// Always true, even when ConvertSettings returned early on a null argument.
			return true;
		}

		/// <summary>
		/// True when PropertiesEquals reports any difference between the two snapshots, for example
		/// a changed PreopTimeout.
		/// </summary>
		public static bool SettingsChanged(SlaveSettings settings1, SlaveSettings settings2)
		{
			return !EcListHelper.PropertiesEquals(settings1, settings2, null);
		}

		#endregion

		#region Create & Convert settings

		/// <summary>
		/// Returns a new object on each call with every value copied from the ENI settings, enums
		/// cast by number. EepromSize and AssignToPdi are read here, but ConvertSettings does not
		/// copy them back, so Write does not carry changes to them into the ENI data.
		/// </summary>
		public static SlaveSettings CreateSettings(EcEniSlave eniSlave)
		{
			if (Logger.InternalError.AssertArgument((eniSlave != null), "EcSlaveCfgSettings.CreateSettings(): eniSlave is null!"))
				return null;

			return new SlaveSettings
			{
				CheckVendorId = eniSlave.SettingsData.Settings.CheckVendorId,
				CheckProductCode = eniSlave.SettingsData.Settings.CheckProductCode,
				CheckRevisionNo = (CheckType)eniSlave.SettingsData.Settings.CheckRevisionNo,
				CheckSerialNo = eniSlave.SettingsData.Settings.CheckSerialNo,
				UseLrdLwr = eniSlave.SettingsData.Settings.UseLrdLwr,
				WatchdogMultiplier = eniSlave.SettingsData.Settings.WatchdogMultiplier,
				PdiWatchdog = eniSlave.SettingsData.Settings.PdiWatchdog,
				SmWatchdog = eniSlave.SettingsData.Settings.SmWatchdog,
				MailboxPollingMode = eniSlave.SettingsData.Settings.MailboxPollingMode,
				MailboxPollingPeriod = eniSlave.SettingsData.Settings.MailboxPollingPeriod,
				MailBoxInputSize = eniSlave.SettingsData.Settings.MailBoxInputSize,
				MailBoxOutputSize = eniSlave.SettingsData.Settings.MailBoxOutputSize,
				MailboxAccessTimout = eniSlave.SettingsData.Settings.MailboxAccessTimout,
				PreopTimeout = eniSlave.SettingsData.Settings.PreopTimeout,
				SafeopOpTimeout = eniSlave.SettingsData.Settings.SafeopOpTimeout,
				BackToInitTimeout = eniSlave.SettingsData.Settings.BackToInitTimeout,
				BackToSafeopTimeout = eniSlave.SettingsData.Settings.BackToSafeopTimeout,
				EepromSize = eniSlave.SettingsData.Settings.EepromSize,
				AssignToPdi = eniSlave.SettingsData.Settings.AssignToPdi,
				IdentificationAdo = eniSlave.SettingsData.Settings.IdentificationAdo,
				IdentificationValue = eniSlave.SettingsData.Settings.IdentificationValue,
				IdentificationActive = eniSlave.SettingsData.Settings.IdentificationActive,
				Invisible = eniSlave.SettingsData.Settings.Invisible,
				PotentialRefClock = eniSlave.SettingsData.Settings.PotentialRefClock,
				ActivatedAsPotentialRefClock = eniSlave.SettingsData.Settings.ActivatedAsPotentialRefClock,
				EtherCatpSupported = eniSlave.SettingsData.Settings.EtherCatpSupported,

				UserVoltageUs = eniSlave.SettingsData.Settings.UserVoltageUs,
				UserVoltageUp = eniSlave.SettingsData.Settings.UserVoltageUp,
				WireGauge = eniSlave.SettingsData.Settings.WireGauge,
				WireLength = eniSlave.SettingsData.Settings.WireLength,

				PowerSupplyUs = eniSlave.SettingsData.Settings.PowerSupplyUs,
				MinVoltageUs = eniSlave.SettingsData.Settings.MinVoltageUs,
				CurrentTypeUs = (CurrentTypes)eniSlave.SettingsData.Settings.CurrentTypeUs,
				CurrentUs = eniSlave.SettingsData.Settings.CurrentUs,
				MaxCurrentUs = eniSlave.SettingsData.Settings.MaxCurrentUs,

				PowerSupplyUp = eniSlave.SettingsData.Settings.PowerSupplyUp,
				MinVoltageUp = eniSlave.SettingsData.Settings.MinVoltageUp,
				CurrentTypeUp = (CurrentTypes)eniSlave.SettingsData.Settings.CurrentTypeUp,
				CurrentUp = eniSlave.SettingsData.Settings.CurrentUp,
				MaxCurrentUp = eniSlave.SettingsData.Settings.MaxCurrentUp,

				LoadUs = eniSlave.SettingsData.Settings.LoadUs,
				LoadUp = eniSlave.SettingsData.Settings.LoadUp,
				UsLoadEnable = eniSlave.SettingsData.Settings.UsLoadEnable,
				UpLoadEnable = eniSlave.SettingsData.Settings.UpLoadEnable,
			};
		}

		/// <summary>
		/// Overwrites fields of the existing ENI settings object in place rather than creating one;
		/// if either argument is null, nothing is changed.
		/// </summary>
		internal static void ConvertSettings(SlaveSettings settings, EcEniSlaveSettings.SlaveSettings eniSettings)
		{
			if (Logger.InternalError.AssertArgument((settings != null), "EcSlaveCfgSettings.ConvertSettings(): settings is null!"))
				return;
			if (Logger.InternalError.AssertArgument((eniSettings != null), "EcSlaveCfgSettings.ConvertSettings(): eniSettings is null!"))
				return;

			eniSettings.CheckVendorId = settings.CheckVendorId;
			eniSettings.CheckProductCode = settings.CheckProductCode;
			// The cast keeps the numeric value, so EEq (1) becomes the ENI CheckType with value 1
			// whatever its name there.
			eniSettings.CheckRevisionNo = (EcEniSlaveSettings.CheckType)settings.CheckRevisionNo;
			eniSettings.CheckSerialNo = settings.CheckSerialNo;
			eniSettings.UseLrdLwr = settings.UseLrdLwr;
			eniSettings.WatchdogMultiplier = settings.WatchdogMultiplier;
			eniSettings.PdiWatchdog = settings.PdiWatchdog;
			eniSettings.SmWatchdog = settings.SmWatchdog;
			eniSettings.MailboxPollingMode = settings.MailboxPollingMode;
			eniSettings.MailboxPollingPeriod = settings.MailboxPollingPeriod;
			eniSettings.MailBoxInputSize = settings.MailBoxInputSize;
			eniSettings.MailBoxOutputSize = settings.MailBoxOutputSize;
			eniSettings.MailboxAccessTimout = settings.MailboxAccessTimout;
			eniSettings.PreopTimeout = settings.PreopTimeout;
			eniSettings.SafeopOpTimeout = settings.SafeopOpTimeout;
			eniSettings.BackToInitTimeout = settings.BackToInitTimeout;
			eniSettings.BackToSafeopTimeout = settings.BackToSafeopTimeout;
			eniSettings.IdentificationAdo = settings.IdentificationAdo;
			eniSettings.IdentificationValue = settings.IdentificationValue;
			eniSettings.IdentificationActive = settings.IdentificationActive;
			eniSettings.Invisible = settings.Invisible;
			eniSettings.PotentialRefClock = settings.PotentialRefClock;
			eniSettings.ActivatedAsPotentialRefClock = settings.ActivatedAsPotentialRefClock;
			eniSettings.EtherCatpSupported = settings.EtherCatpSupported;
			eniSettings.UserVoltageUs = settings.UserVoltageUs;
			eniSettings.UserVoltageUp = settings.UserVoltageUp;
			eniSettings.WireGauge = settings.WireGauge;
			eniSettings.WireLength = settings.WireLength;
			eniSettings.PowerSupplyUs = settings.PowerSupplyUs;
			eniSettings.MinVoltageUs = settings.MinVoltageUs;
			eniSettings.CurrentTypeUs = (EcEniSlaveSettings.CurrentTypes)settings.CurrentTypeUs;
			eniSettings.CurrentUs = settings.CurrentUs;
			eniSettings.MaxCurrentUs = settings.MaxCurrentUs;
			eniSettings.PowerSupplyUp = settings.PowerSupplyUp;
			eniSettings.MinVoltageUp = settings.MinVoltageUp;
			eniSettings.CurrentTypeUp = (EcEniSlaveSettings.CurrentTypes)settings.CurrentTypeUp;
			eniSettings.CurrentUp = settings.CurrentUp;
			eniSettings.MaxCurrentUp = settings.MaxCurrentUp;
			eniSettings.LoadUs = settings.LoadUs;
			eniSettings.LoadUp = settings.LoadUp;
			eniSettings.UsLoadEnable = settings.UsLoadEnable;
			eniSettings.UpLoadEnable = settings.UpLoadEnable;
		}
		#endregion

		#region Structures

		/// <summary>
		/// Flat snapshot of the ENI settings with plain auto-properties and no validation; any
		/// range checks must happen elsewhere before Write.
		/// </summary>
		public class SlaveSettings
		{
			#region Datalink Layer

			public bool CheckVendorId { get; set; }
			public bool CheckProductCode { get; set; }
			public CheckType CheckRevisionNo { get; set; }
			public bool CheckSerialNo { get; set; }

			public bool UseLrdLwr { get; set; }

			/// <summary>
			/// Nullable values are copied unchanged in both directions, so a null here is written
			/// into the ENI settings as null.
			/// </summary>
			public uint? WatchdogMultiplier { get; set; }
			public uint? PdiWatchdog { get; set; }
			public uint? SmWatchdog { get; set; }

			//Mailbox
			public bool MailboxPollingMode { get; set; }
			public uint MailboxPollingPeriod { get; set; }
			public uint? MailBoxInputSize { get; set; }
			public uint? MailBoxOutputSize { get; set; }
			public uint MailboxAccessTimout { get; set; }

			//State Transition
			public uint PreopTimeout { get; set; }
			public uint SafeopOpTimeout { get; set; }
			public uint BackToInitTimeout { get; set; }
			public uint BackToSafeopTimeout { get; set; }
			#endregion

			#region Physical Layer
			//EEPROM
			public uint EepromSize { get; set; }

			//Topology
			public bool AssignToPdi { get; set; }

			//Identification
			public ushort IdentificationAdo { get; set; }
			/// <summary>
			/// Typed as object and copied by reference, so when it holds a reference type, this
			/// snapshot and the ENI settings share the same instance.
			/// </summary>
			public object IdentificationValue { get; set; }
			public bool IdentificationActive { get; set; }

			//Visibility
			public bool Invisible { get; set; }

			//Distributed Clocks
			public bool? PotentialRefClock { get; set; }
			public bool ActivatedAsPotentialRefClock { get; set; }

			//Ethernet
			public bool EtherCatpSupported { get; set; }

			#endregion

			#region Power Supply

			public double UserVoltageUs { get; set; }
			public double UserVoltageUp { get; set; }
			/// <summary>
			/// A string value, copied as-is in both directions without parsing.
			/// </summary>
			public string WireGauge { get; set; }
			public double WireLength { get; set; }

			public bool PowerSupplyUs { get; set; }
			public double MinVoltageUs { get; set; }
			public double CurrentUs { get; set; }
			public CurrentTypes CurrentTypeUs { get; set; }
			public double MaxCurrentUs { get; set; }

			public bool PowerSupplyUp { get; set; }
			public double MinVoltageUp { get; set; }
			public double CurrentUp { get; set; }
			public CurrentTypes CurrentTypeUp { get; set; }
			public double MaxCurrentUp { get; set; }

			public double LoadUs { get; set; }
			public double LoadUp { get; set; }
			public bool UsLoadEnable { get; set; }
			public bool UpLoadEnable { get; set; }
			#endregion
		}

		/// <summary>
		/// Implicit values run from ENone = 0 to EHwEqLwEqOrG = 6; reordering or inserting members
		/// changes which ENI value each cast produces.
		/// </summary>
		public enum CheckType
		{
			ENone,
			EEq,
			EHwEq,
			ELwEq,
			EEqOrG,
			ELwEqHwEqOrG,
			EHwEqLwEqOrG,
		}

		/// <summary>
		/// Implicit values run from ESwRegulator = 0 to EResistor = 2, matched by number against
		/// the ENI CurrentTypes in both conversion directions.
		/// </summary>
		public enum CurrentTypes
		{
			ESwRegulator,
			ELdo,
			EResistor,
		}
		#endregion
	}
}
