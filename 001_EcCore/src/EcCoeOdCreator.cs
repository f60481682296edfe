/*
 * Builds EcCoeOd instances for a device or a slave. CreateOd reads the object list from the master
 * unit, filters it, then reads each object and its sub-indices over one 256-byte mailbox transfer.
 * It returns what was loaded up to the first failed read. CreateMixedOd instead builds the offline
 * dictionary from the slave's ENI data and copies each object into an online object bound to the
 * new dictionary, so value reads and writes still go to the device.
 */
using System;
using System.Linq;
using EcEniEngine;
using EcResources.Logger;

namespace EcCore
{
	internal partial class EcCoeOd
	{
		private class EcCoeOdCreator
		{
			private readonly EcDevice _device;
			private readonly uint _stationAddress;

			/// <summary> Constructor </summary>
			public EcCoeOdCreator(EcDevice device, uint stationAddress)
			{
				_device = device;
				_stationAddress = stationAddress;
			}

			public EcCoeOd CreateMixedOd(EcSlave slave, bool loadIndicesOnly = false)
			{
				if (InternalError.AssertArgument(slave != null, "CreateMixedOd: slave is null!"))
				{
					return null;
				}

				var appInstance = _device.AppInstance;
				var currMaster = _device.MasterUnit;
				if (null == currMaster)
				{
					return (null);
				}

				// The offline dictionary is kept inside the result, so later sub-index reloads
				// come from it.
				var offlineOd = new EcEniCoeOdCreator(slave.EniSlave).CreateOd(loadIndicesOnly);
				if (offlineOd == null)
				{
					return (null);
				}

				var od = new EcCoeOd(appInstance, _stationAddress, currMaster, offlineOd);

				foreach (var val in offlineOd.Objects)
				{
					var curObj = new EcCoeOdObject(od);
					curObj.CreateFrom(val.Value, loadIndicesOnly);
					od.Objects.Add(val.Key, curObj);
				}

				return (od);
			}

			/// <summary> Create CoE-Object dictionary </summary>
			public EcCoeOd CreateOd(bool loadIndicesOnly = false)
			{
				if (null == _device)
				{
					return (null);
				}
				var appInstance = _device.AppInstance;

				var currMaster = _device.MasterUnit;
				if (null == currMaster)
				{
				    return (null);
				}
				var isRemoteMaster = currMaster.IsRemoteMaster();

				var mbxTfer = IntPtr.Zero;
				if (!currMaster.MbxTferCreate(256, out mbxTfer))
				{
					return (null);
				}

				var od = new EcCoeOd(appInstance, _stationAddress, currMaster, null);

				var objList = currMaster.GetOdObjectListByAddress((ushort)od.SlaveStationAddress);
				if (null == objList)
				{
					return (null);
				}

				// The list is filtered before the progress bar is sized, so the bar counts only
				// the objects that will be read.
				objList = FilterObjectList((ushort)od.SlaveStationAddress, objList);

				using (var progBar = EcProgressBar.Create(objList.Length))
				{
					foreach (var objIdx in objList)
					{
						var curObj = currMaster.ReadCoeOdObjectByAddress(mbxTfer, (ushort)od.SlaveStationAddress, objIdx, od);
						if (null == curObj)
						{
							// A failed object read ends the loop, and the objects already added
							// are still returned.
							break;
						}

						if (!od.LoadSubIndices(mbxTfer, curObj, objIdx, loadIndicesOnly))
						{
							break;
						}

						if (loadIndicesOnly)
						{
							// An object with several sub-indices but only one loaded entry gets a
							// placeholder at sub-index 1. This two-entry shape is what
							// UpdateSubIndices looks for when it expands the object later.
							if (curObj.Entries.Count == 1 && curObj.SubIdxCnt > 1)
							{
								var loadingFailed = new EcCoeOdEntry(curObj)
								{
									BitSize = 0,
									CoEDataTypeIdx = 0,
									Name = "Loading failed ...",
									SubIndex = 1
								};
								curObj.Entries.Add(loadingFailed.SubIndex, loadingFailed);
							}
						}

						if (!progBar.Update())
						{
							return null;
						}

						od.Objects.Add((uint)objIdx, curObj);

						if (isRemoteMaster)
						{
							System.Threading.Thread.Sleep(20);
						}

					} // Loop objects

					currMaster.MbxTferDelete(mbxTfer);
					return (od);
				}
			}


			private ushort[] FilterObjectList(ushort slaveStationAddr, ushort[] objectIdxList)
			{
				// For any nonzero address, only index 0 is removed.
				if (slaveStationAddr != 0)
				{
					return objectIdxList.Where(objIdx => objIdx != 0).ToArray();
				}
				// get slave and vslave count per automatic scan
				int slvCnt = 0;
				int vslvCnt = 0;
				if (slaveStationAddr == 0)
				{ // do autoScan
					// At address 0 the scanned slave and virtual slave counts bound which
					// per-slave object ranges are kept.
					_device.MasterUnit.ReadSlaveCount(out slvCnt, out vslvCnt);
				}

				var objList = new System.Collections.Generic.List<ushort>();
				foreach (var objIdx in objectIdxList)
				{
					if (objIdx == 0)
					{
						continue;
					}

					int slvMaxCnt = slvCnt;
					if (vslvCnt > slvCnt)
					{
						slvMaxCnt = vslvCnt;
					}

					// don't show SDOs of slaves/vslaves beyond the scanned count
					if ((((objIdx & 0x0fff) >= slvMaxCnt) && (objIdx >= 0x3000) && (objIdx <= 0x3fff)) ||
						(((objIdx & 0x0fff) >= vslvCnt) && (objIdx >= 0x8000) && (objIdx <= 0x8fff)) ||
						(((objIdx & 0x0fff) >= slvCnt) && ((objIdx >= 0x9000) && (objIdx <= 0x9fff) || (objIdx >= 0xA000) && (objIdx <= 0xAFFF))))
					{
						continue;
					}

					objList.Add(objIdx);
				}

				return objList.ToArray();
			}
		}
	}
}
