/*
 * Holds a CoE object dictionary for one station address, keyed and sorted by object index, and
 * keeps its sub-index entries in step with the device. Instances are built only by the nested
 * creator, through CreateForDevice or CreateForSlave. When an offline dictionary from ENI data is
 * passed in, later reloads copy from it; otherwise they read the device over a 256-byte mailbox
 * transfer on MasterUnit. An object whose entries include the 'Loading failed ...' placeholder was
 * loaded with indices only, and UpdateSubIndices replaces it with its full sub-index list.
 */
using System;
using System.Linq;
using EcEniEngine;
using EcResources.Logger;

namespace EcCore
{
	internal partial class EcCoeOd
	{
		/// <summary>
		/// Offline template dictionary. It is non-null only for mixed dictionaries, and its
		/// presence selects the offline reload path in UpdateSubIndices.
		/// </summary>
		private readonly EcEniCoeOd _offlineOd;
		public System.Collections.Generic.SortedDictionary<uint, EcCoeOdObject> Objects { get; private set; }
		public EcAppInstance AppInstance { get; set; }
		public uint SlaveStationAddress { get; private set; }
		public EcMasterUnit MasterUnit { get; private set; }

		/// <summary> Contructor </summary>
		private EcCoeOd(EcAppInstance appInstance, uint slaveStationAddress, EcMasterUnit masterUnit, EcEniCoeOd offlineOd)
		{
			Objects = new System.Collections.Generic.SortedDictionary<uint, EcCoeOdObject>();
			AppInstance = appInstance;
			SlaveStationAddress = slaveStationAddress;
			MasterUnit = masterUnit;
			_offlineOd = offlineOd;
		}

		/// <summary>
		/// Station address 0 is passed, so the creator reads and filters the dictionary at address
		/// 0 rather than at a slave address.
		/// </summary>
		public static EcCoeOd CreateForDevice(EcDevice device, bool loadIndicesOnly = false)
		{
			var creator = new EcCoeOdCreator(device, 0);
			return creator.CreateOd(loadIndicesOnly);
		}

		public static EcCoeOd CreateForSlave(EcSlave slave, bool mixedOd, bool loadIndicesOnly = false)
		{
			var creator = new EcCoeOdCreator(slave.Device, slave.Address);
			// A mixed dictionary takes its objects from the slave's ENI data; otherwise every
			// object is read online at the slave's station address.
			return mixedOd ? creator.CreateMixedOd(slave, loadIndicesOnly) : creator.CreateOd(loadIndicesOnly);
		}
		
		public void UpdateObjectsFromSlave()
		{
			foreach (var val in Objects)
			{
				val.Value.UpdateEntriesFromSlave();
			}
		}

		/// <summary> Load Sub-indices for specified object index </summary>
		public bool UpdateSubIndices(uint index, bool onFirstRowExpandOnly, bool useProgress = false)
		{
			if (_offlineOd != null)
			{
				return UpdateSubIndicesForMixedOd(index, onFirstRowExpandOnly);
			}

			if (!Objects.ContainsKey(index))
			{
				return false;
			}

			var curObj = Objects[index];
			if (null == curObj)
			{
				return (false);
			}
			// Expand-only reloads only an object in the index-only shape: its first entry plus the
			// placeholder at sub-index 1, as the creator builds it when loadIndicesOnly is set.
			if (onFirstRowExpandOnly)
			{ // re-create sub-indices only
				if (curObj.Entries.Count == 2)
				{
					foreach (var entry in curObj.Entries)
					{
						if (entry.Value.Name.Equals("Loading failed ..."))
						{
							curObj.Entries.Clear();
							bool firstOnly = false;
							var mbx = IntPtr.Zero;
							// A transfer handle is created for each reload and deleted once
							// LoadSubIndices returns.
							if (MasterUnit.MbxTferCreate(256, out mbx))
							{
								LoadSubIndices(mbx, curObj, (ushort)index, firstOnly, useProgress);
								MasterUnit.MbxTferDelete(mbx);
								return (true);
							}
						}
					}
				}
			}
			else
			{ // re-create complete object with new sub-indices
				curObj.Entries.Clear();
				bool firstOnly = false;
				var mbx = IntPtr.Zero;
				if (MasterUnit.MbxTferCreate(256, out mbx))
				{
					LoadSubIndices(mbx, curObj, (ushort)index, firstOnly, false);
					MasterUnit.MbxTferDelete(mbx);
					return (true);
				}
			}
			return (false);
		}

		/// <summary> Load Sub-indices for specified object </summary>
		public bool LoadSubIndices(IntPtr mbxTfer, EcCoeOdObject odObj, ushort objIdx, bool loadOnlyFirstEntries = false, bool useProgress = false)
		{
			var currMaster = MasterUnit;
			if (null == currMaster)
			{
				return (false);
			}

			var isRemoteMaster = currMaster.IsRemoteMaster();

			using (var progBar = EcProgressBar.Create((int)odObj.SubIdxCnt))
			{
				// Sub-indices 0 to SubIdxCnt-1 are read one at a time, so an object with SubIdxCnt
				// 3 gets reads of 0, 1 and 2.
				for (uint subIdx = 0; subIdx < odObj.SubIdxCnt; subIdx++)
				{
					var varEntry = currMaster.ReadCoeOdObjectEntryByAddress(mbxTfer, (ushort)SlaveStationAddress, objIdx, (byte)subIdx, odObj);

					// Unreadable entries and raw-type entries are dropped and do not advance the
					// progress bar.
					if (null == varEntry || EcEniCoeOdDataType.RawDataType == varEntry.Value.Type)
					{
						continue;
					}

					if (EcEniCoeOdDataType.EnumDataType == varEntry.Value.Type)
					{
						// Enum entries need their constant list read from the data type object. If
						// that fails, the entry is kept without the list, and an
						// EInfUnableToHandleCoeOdType notice carries the station, type index,
						// object index and sub-index.
						if (!ReadEnumType(currMaster, this, varEntry))
						{
							AppInstance.Notify(EcCoreCode.EInfUnableToHandleCoeOdType, SlaveStationAddress, varEntry.CoEDataTypeIdx, objIdx, subIdx);
						}
					}

					odObj.Entries.Add(subIdx, varEntry);
					// A cancelled progress bar stops loading at once and reports failure; entries
					// read so far stay in the object.
					if (!progBar.Update())
					{
						return false;
					}

					// In indices-only mode the loop ends after the first entry that was actually
					// added.
					if (loadOnlyFirstEntries)
					{
						if (odObj.Entries.Count >= 1)
						{
							break;
						}
					}

					// Remote masters get a 20 ms pause between reads.
					if (isRemoteMaster)
					{
						System.Threading.Thread.Sleep(20);
					}

				} // Loop sub-indices
			}
			return (true);
		}

		private bool ReadEnumType(EcMasterUnit master, EcCoeOd od, EcCoeOdEntry varEntry)
		{
			var enumDesc = new EcEniCoeOdEnumDtor();

			var upData = master.SdoUploadByAddress(od.SlaveStationAddress
				, (ushort)varEntry.CoEDataTypeIdx, 
				0, 
				256, 
				false
				);
			if (null == upData)
			{
				return (false);
			}

			// Sub-index 0 of the enum data type object holds the number of constants; zero
			// constants counts as failure.
			var maxConst = upData[0];
			if (maxConst < 1)
			{
				return (false);
			}

			// Constants are read from sub-index 1 up to that count. Any failed upload or short
			// reply discards the whole description.
			for (uint entryIdx = 0x01; entryIdx <= maxConst; entryIdx++)
			{
				upData = master.SdoUploadByAddress(od.SlaveStationAddress,
					(ushort)varEntry.CoEDataTypeIdx,
					(byte)entryIdx,
					256,
					false
					);
				if (null == upData)
				{
					return (false);
				}

				var enumConst = new EcEniCoeOdEnumConstant();

				try
				{
					if (upData.Length < 4)
					{
						return (false);
					}

					// Each reply starts with a 4-byte value. Any bytes after it are an ASCII name
					// with trailing NULs cut off; without them the name stays 'Enum_' plus the
					// sub-index, such as 'Enum_2'.
					enumConst.Value = BitConverter.ToInt32(upData, 0);
					enumConst.Name = "Enum_" + entryIdx;

					if (upData.Length > 4)
					{
						System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
						var name = encoding.GetString(upData, 4, upData.Length - 4);
						enumConst.Name = name.TrimEnd('\0');
					}
				}
				catch
				{
					return (false);
				}

				enumDesc.Constants.Add(enumConst);
			}

			varEntry.CoeOdEnumDescription = enumDesc;

			return (true);
		}

		/// <summary>
		/// Offline counterpart of the online reload. Entries are rebuilt from the template object
		/// at the same index with loadIndicesOnly false, so every template entry is copied.
		/// </summary>
		private bool UpdateSubIndicesForMixedOd(uint index, bool onFirstRowExpandOnly)
		{
			if (!Objects.ContainsKey(index))
			{
				return false;
			}

			var curObj = Objects[index];
			if (null == curObj)
			{
				return (false);
			}
			if (onFirstRowExpandOnly)
			{ // re-create sub-indices only
				if (curObj.Entries.Count == 2 &&
					curObj.Entries.Any(entry => entry.Value.Name.Equals("Loading failed ...")))
				{
					curObj.Entries.Clear();
					curObj.CreateFrom(_offlineOd.Objects[index], false);
					return (true);
				}
			}
			else
			{ // re-create complete object with new sub-indices
				curObj.Entries.Clear();
				curObj.CreateFrom(_offlineOd.Objects[index], false);
				return (true);
			}
			return (false);
		}
	}
}
