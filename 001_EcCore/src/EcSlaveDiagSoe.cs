/*
 * Gives diagnostic access to a slave's SoE parameters. Raw reads and writes go through the master
 * unit by slave address, channel and IDN, while ReadOdEnties builds a read-only list of OdEntry
 * records from the slave's object dictionary. That dictionary is fetched once and cached in
 * OdObjects, and its values are refreshed from the slave on every read. WriteOdEntry needs an
 * OdEntry that ReadOdEnties produced, because it writes through the SoeOdObject carried by that
 * entry.
 */
using EcEniEngine;
using EcResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EcCore
{
	public class EcSlaveDiagSoe
	{
		/// <summary>
		/// One row of the list built by ReadOdEnties. Value, ValueAsString and EnumValues are
		/// converted at read time, and WriteOdEntry does not update them.
		/// </summary>
		public class OdEntry
		{
			internal EcSoeOdObject SoeOdObject
			{
				get;
				set;
			}

			public string Name
			{
				get;
				set;
			}

			public uint Index
			{
				get;
				set;
			}

			public string IndexToWrite
			{
				get;
				set;
			}

			public object Value
			{
				get;
				set;
			}

			public string ValueAsString
			{
				get;
				set;
			}

			public IEnumerable<EcEniSoeOdEnumConstant> EnumValues
			{
				get;
				set;
			}
		}

		private readonly EcSlave _slave;

		private EcSoeOd _soeOd;

		private SortedDictionary<uint, EcSoeOdObject> OdObjects
		{
			get;
			set;
		}

		public ReadOnlyCollection<OdEntry> OdEntries
		{
			get;
			set;
		}

		private EcSlaveDiagSoe(EcSlave slave)
		{
			this._slave = slave;
			// Starts with an empty list, so OdEntries is not null before the first read.
			this.OdEntries = new List<OdEntry>().AsReadOnly();
		}

		public static EcSlaveDiagSoe Create(EcSlave slave)
		{
			if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveDiagSoe: slave is null!"))
			{
				return null;
			}
			return new EcSlaveDiagSoe(slave);
		}

		public bool Read(byte chn, uint idn, uint size, out byte[] data)
		{
			// The IDN is cast to ushort, so only its low 16 bits reach the master; for example,
			// 0x10001 goes out as 1.
			return this._slave.Device.MasterUnit.SoeRead(this._slave.Address, chn, (ushort)idn, size, out data);
		}

		public bool Write(byte chn, uint idn, byte[] data)
		{
			return this._slave.Device.MasterUnit.SoeWrite(this._slave.Address, chn, (ushort)idn, data);
		}

		public bool ReadOdEnties(byte chn, bool loadIndicesOnly = false)
		{
			// Returns false and leaves OdEntries unchanged while the cached slave state is 1 or
			// lower.
			if (this._slave != null && (int)this._slave.Device.MasterUnit.GetSlaveStateByAddressFromCache((ushort)this._slave.Address) <= 1)
			{
				return false;
			}
			SortedDictionary<uint, EcSoeOdObject> soeOdObjects = this.CreateItems(chn, this._slave, loadIndicesOnly);
			List<OdEntry> list = new List<OdEntry>();
			foreach (KeyValuePair<uint, EcSoeOdObject> item in soeOdObjects)
			{
				OdEntry odEntry = new OdEntry
				{
					Name = item.Value.Name,
					Index = item.Value.Index,
					IndexToWrite = item.Value.GenerateIndexToWrite(),
					Value = EcTypeConverter.ConvertSoeOdEntry(item.Value),
					ValueAsString = EcTypeConverter.ConvertSoeOdEntryToString(item.Value),
					EnumValues = EcTypeConverter.ConvertEnumConstants(item.Value),
					SoeOdObject = item.Value
				};
				list.Add(odEntry);
			}
			this.OdEntries = list.AsReadOnly();
			return true;
		}

		private SortedDictionary<uint, EcSoeOdObject> CreateItems(byte chn, EcSlave slave, bool loadIndicesOnly = false)
		{
			// The dictionary is built only on the first call and reused afterwards, so
			// loadIndicesOnly only takes effect the first time.
			if (this.OdObjects == null)
			{
				if (slave != null)
				{
					this._soeOd = EcSoeOd.CreateForSlave(slave, loadIndicesOnly);
				}
				if (this._soeOd != null)
				{
					this.OdObjects = this._soeOd.Objects;
				}
			}
			if (this.OdObjects == null)
			{
				return new SortedDictionary<uint, EcSoeOdObject>();
			}
			foreach (KeyValuePair<uint, EcSoeOdObject> odObject in this.OdObjects)
			{
				// Each object is re-read with its bit size turned into a byte count; for example,
				// a BitSize of 32 asks for 4 bytes.
				odObject.Value.UpdateEntriesFromSlave(chn, odObject.Value.BitSize / 8u);
			}
			return this.OdObjects;
		}

		public bool WriteOdEntry(byte chn, OdEntry odEntry, object valueToWrite, out uint errorCode, out string errorText)
		{
			errorCode = 0u;
			errorText = "";
			if (EcResources.Logger.InternalError.AssertArgument(odEntry != null, "UpdateEntryToSlave: odEntry is null!"))
			{
				return false;
			}
			EcEniSoeOdValue ecEniSoeOdValue = EcTypeConverter.CreateNewSoeOdValue(odEntry.SoeOdObject, valueToWrite);
			// When the conversion yields null, nothing is sent, and errorCode and errorText keep 0
			// and empty text.
			if (ecEniSoeOdValue != null)
			{
				// The raw value is stored on the shared object before the slave write, so it stays
				// there even if UpdateEntryToSlave fails.
				odEntry.SoeOdObject.Value.RawValue = ecEniSoeOdValue.RawValue;
				return odEntry.SoeOdObject.UpdateEntryToSlave(chn, out errorCode, out errorText);
			}
			return false;
		}
	}
}
