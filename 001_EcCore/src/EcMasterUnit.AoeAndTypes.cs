/*
 * Adds ADS-over-EtherCAT calls, process-data force and watchlist requests, and the data types that
 * describe master, slave, bus-scan and PDO state to the partial EcMasterUnit class. The public
 * calls clear the last error first, call the master, and on failure store the master's error code
 * before returning false. Force-release and watchlist changes go through the shared _cache and are
 * followed by UpdateProcessData, so the cached process image reflects the change. The nested Cache
 * snapshots master information, slave states and process-image buffers, and refreshes them from
 * the master's object dictionary through SDO uploads.
 */
using System;
using EcEniEngine;
using EcMasterDotNet;
using EcResources;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EcCore
{
	public partial class EcMasterUnit : IDisposable, IMasterNotifier
	{
		/// <summary>
		/// Returns without setting an error when the unit has no registration results. It also does
		/// nothing when the master reports a version below 02.07.03.00. On success the cache drops
		/// its force flags before process data is refreshed; on failure the master's error code is
		/// kept as the last error.
		/// </summary>
		public void ReleaseAllProcessDataBits()
        {
			ClearLastError();
			if (RegisterResults == null)
				return;

			if (!IsMasterVersionSmaller("02.07.03.00", true))
            {
				var result = EcMaster.ReleaseAllProcessDataBits(RegisterResults.dwClntId, PatchTimeout(EcDefaultSettings.MasterUnitProcessDataTimeout));
				if (result == ECError.EC_NOERROR)
				{
					_cache.Update(this, SyncCache.ESetType.EReleaseAllForceFlags);
					UpdateProcessData();
				}
				else
					SetLastError(result);
			}
		}

		/// <summary>
		/// Makes no direct master call: it records the variable in the cache by station address,
		/// direction and offset, then refreshes process data. It returns false only when the unit
		/// has no registration results; otherwise it returns true.
		/// </summary>
		public bool AddVariableToWatchlist(uint slaveStationAddr, bool output, uint offset)
		{
			ClearLastError();
			if (RegisterResults == null)
				return false;

			_cache.Update(this, SyncCache.ESetType.EAddToWatchlist, slaveStationAddr, output, offset);
			UpdateProcessData();
			return true;
		}

		/// <summary>
		/// Mirror of AddVariableToWatchlist: the cache is told to drop the variable, process data
		/// is refreshed, and the result is true whenever the unit is registered.
		/// </summary>
		public bool RemoveVariableFromWatchlist(uint slaveStationAddr, bool output, uint offset)
		{
			ClearLastError();
			if (RegisterResults == null)
				return false;

			_cache.Update(this, SyncCache.ESetType.ERemoveFromWatchlist, slaveStationAddr, output, offset);
			UpdateProcessData();
			return true;
		}

		/// <summary>
		/// Formats the six id bytes as dotted decimals, e.g. bytes 5,12,34,56,1,1 give
		/// "5.12.34.56.1.1"; any bytes after the sixth are ignored.
		/// </summary>
		private static string AoeNetIdToString(DN_EC_T_AOE_NETID netId)
		{
			return $"{netId.aby[0]}.{netId.aby[1]}.{netId.aby[2]}.{netId.aby[3]}.{netId.aby[4]}.{netId.aby[5]}";
		}

		/// <summary>
		/// Reverse of AoeNetIdToString: the first six dot-separated parts are parsed as bytes and
		/// the rest are ignored. Fewer than six parts, a non-number or a value above 255 makes the
		/// parse throw rather than return an error code.
		/// </summary>
		private static DN_EC_T_AOE_NETID AoeStringtoNetId(string netId)
		{
			var elements = netId.Split('.');
			var aby = new byte[] {byte.Parse(elements[0]), byte.Parse(elements[1]), byte.Parse(elements[2]), byte.Parse(elements[3]), byte.Parse(elements[4]), byte.Parse(elements[5])};
			return new DN_EC_T_AOE_NETID() {aby = aby};
		}

		/// <summary>
		/// The station address is turned into the master's slave id, which is narrowed to ushort
		/// for the call. netId stays null on failure.
		/// </summary>
		public bool AoeGetSlaveNetId(uint slaveStationAddr, out string netId)
		{
			ClearLastError();
			netId = null;

			DN_EC_T_AOE_NETID deviceAmsAddr;
			var result = EcMaster.AoeGetSlaveNetId((ushort)GetSlaveId(slaveStationAddr), out deviceAmsAddr);
			if (result == ECError.EC_NOERROR)
			{
				netId = AoeNetIdToString(deviceAmsAddr);
				return true;
			}

			SetLastError(result);
			return false;
		}

		/// <summary>
		/// The caller supplies data, sized for at least dataLength bytes, and it is passed on to
		/// the master together with the requested length. dataOutLen, errorCode and cmdResult come
		/// straight from the master. A malformed targetNetId throws inside AoeStringtoNetId before
		/// any master call.
		/// </summary>
		public bool AoeRead(uint slaveStationAddr, string targetNetId, ushort targetPort, uint indexGroup, uint indexOffset, uint dataLength, byte[] data, out uint dataOutLen, out uint errorCode, out uint cmdResult)
		{
			ClearLastError();

			var targetAmsAddr = AoeStringtoNetId(targetNetId);
			var result = EcMaster.AoeRead((ushort)GetSlaveId(slaveStationAddr), ref targetAmsAddr, targetPort, indexGroup, indexOffset, dataLength, data, out dataOutLen, out errorCode, out cmdResult, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
			if (result == ECError.EC_NOERROR)
				return true;

			SetLastError(result);
			return false;
		}

		/// <summary>
		/// Same flow as AoeRead, with data sent to the target and no output length returned.
		/// </summary>
		public bool AoeWrite(uint slaveStationAddr, string targetNetId, ushort targetPort, uint indexGroup, uint indexOffset, uint dataLength, byte[] data, out uint errorCode, out uint cmdResult)
		{
			ClearLastError();
			var targetAmsAddr = AoeStringtoNetId(targetNetId);
			var result = EcMaster.AoeWrite((ushort)GetSlaveId(slaveStationAddr), targetAmsAddr, targetPort, indexGroup, indexOffset, dataLength, data, out errorCode, out cmdResult, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
			if (result == ECError.EC_NOERROR)
				return true;

			SetLastError(result);
			return false;
		}

		/// <summary>
		/// One buffer serves both directions: writeDataLen bytes are sent from data, and up to
		/// readDataLength bytes of the reply are returned in data.
		/// </summary>
		public bool AoeReadWrite(uint slaveStationAddr, string targetNetId, ushort targetPort, uint indexGroup, uint indexOffset, uint readDataLength, uint writeDataLen, byte[] data, out uint dataOutLen, out uint errorCode, out uint cmdResult)
		{
			ClearLastError();
			var targetAmsAddr = AoeStringtoNetId(targetNetId);
			var result = EcMaster.AoeReadWrite((ushort)GetSlaveId(slaveStationAddr), targetAmsAddr, targetPort, indexGroup, indexOffset, readDataLength, writeDataLen, data, out dataOutLen, out errorCode, out cmdResult, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
			if (result == ECError.EC_NOERROR)
				return true;

			SetLastError(result);
			return false;
		}

		/// <summary>
		/// Static, so its ten flags are shared by every EcMasterUnit in the process.
		/// </summary>
		private static readonly bool[] UsedMasterInstances = new bool[10];

		public class CoeEmergencyError
		{
			public ushort ErrorCode;
			public byte ErrorRegister;
			public byte[] Data;
			public ushort StationAddress;
		}

		public class SlaveInf
        {
			public uint VendorId;
			public uint ProductCode;
			public uint RevisionNo;
			public uint SerialNo;
			public ushort StationAddress;
			public ushort DlStatus;
		}

		public class SlaveCfg
		{
			public uint VendorId;
			public uint ProductCode;
			public uint RevisionNo;
			public uint SerialNo;
			public ushort StationAddress;
			public ushort DlStatus;
			public string Name;
		}

		public class SlaveBus
		{
			public string Name { get; set; }
			public ushort SlaveId { get; set; }
			public ushort StationAddress { get; set; }
			public uint VendorId { get; set; }
			public uint ProductCode { get; set; }
			public uint RevisionNo { get; set; }
			public string PortPhysics { get; set; }
			public ushort DlStatus { get; set; }
			public bool[] PortStatus { get; set; }
			public uint[] PortSlaveIds { get; set; }
			public bool WrongConnected { get; set; }
			public string AutoIncAddress { get; set; }
			/// <summary>
			/// Falls back to the station address when no name is set.
			/// </summary>
			public override string ToString()
			{
				return string.IsNullOrEmpty(Name) ? StationAddress.ToString() : Name;
			}
		}

		public class BusScanSlave
		{
			public class Port
			{
				public enum PortName
				{
					EPortB = 11,
					EPortC = 12,
					EPortD = 13,
				}

				public Port(PortName name)
				{
					Name = name;
				}

				public PortName Name { get; private set; }
				public BusScanSlave ConnectedSlave { get; set; }

				/// <summary>
				/// The port's number as the master counts ports (A = 0, B = 1, C = 2, D = 3).
				/// </summary>
				public int Number => (int)Name - 10;

				/// <summary>
				/// Physics strings of whole devices; "YY" is a device with two MII ports.
				/// </summary>
				public static class PhysicsType
				{
					public const string MII = "YY";
				}
			}

			/// <summary>
			/// Each slave starts with one output port for each of B, C and D, none of them
			/// connected.
			/// </summary>
			public BusScanSlave()
			{
				OutputPorts = new List<Port>()
				{
					new Port(Port.PortName.EPortB),
					new Port(Port.PortName.EPortC),
					new Port(Port.PortName.EPortD)
				};
			}

			public BusScanSlave ParentSlave { get; set; }
			public Port.PortName ParentPort { get; set; }

			public uint VendorId { get; set; }
			public uint ProductCode { get; set; }
			public uint RevisionNo { get; set; }

			public string Name { get; set; }
			public uint StationAddress { get; set; }

			public List<Port> OutputPorts { get; set; }

			public string Physics { get; set; }

			public bool WrongConnected { get; set; }

			public override string ToString()
			{
				return string.IsNullOrEmpty(Name) ? StationAddress.ToString() : Name;
			}
		}

		public class HcGroupIdElem
		{
			public uint HcGroupId;
			public uint ConfigPhysAddr;
		}

		public class ProcessVariable
		{
			public bool IsInputData;
			public int BitOffs;
			public int BitSize;
			public string Name;
			public EcEniCoeOdDataType DataType;
			public ushort PdoIndex;
			public ushort PdoEntryIndex;
			public ushort PdoEntrySubIndex;
			public bool IsForced;
			public bool IsInWatchlist;
		}

		public class Pdo
		{
			public string Name;
			public uint Index;
			public bool IsInput;
			public uint? Sm;
			public List<PdoEntry> Entries;
		}

		public class PdoEntry
		{
			public string Name;
			public uint Index;
			public uint Subindex;
			public uint BitLen;
			public string Datatype;
			public string RootVarName;
		}

		private class PdoEntryParent
		{
			public PdoEntry PdoEntry;
			public PdoEntry Parent;

			public override string ToString()
			{
				// A PDO entry without a name is shown as "ALIGN".
				var name = string.IsNullOrEmpty(PdoEntry.Name) ? "ALIGN" : PdoEntry.Name;
				if (Parent != null)
					return $"{name} -> {Parent.Name}";
				return name;
			}
		}

		public class EcMasterProperties
        {
			public string AdapterId { get; set; }
			public ushort MaxBusSlaves { get; set; }
			public bool UseRemoteMaster { get; set; }
			public byte[] RemoteIpAddress { get; set; }
			public ushort RemotePort { get; set; }
			public uint RemoteMasterInstance { get; set; }
			public bool UseCaptureFile { get; set; }
			public string CaptureFile { get; set; }
			public uint CaptureFileIdx { get; set; }
			public bool EoeUseEndPointDriver { get; set; }
			public string EoeConnectionName { get; set; }
		}
		public class EcBusScanResult
		{
			/// <summary>
			/// A result that is never filled in reads as a failed scan with zero slaves.
			/// </summary>
			public EcBusScanResult()
			{
				SlaveCount = 0;
				Code = ScanCode.EFail;
			}
			public enum ScanCode
			{
				EFail,
				EMismatch,
				ETimeout,
				EOk,
			}

			public uint SlaveCount { get; set; }
			public ScanCode Code { get; set; }
		}

		public static class EcMasterTypeConverter
		{
			/// <summary>
			/// Maps a master data type to the ENI object dictionary type. Any type not listed here
			/// becomes EUnknown.
			/// </summary>
			public static EcEniCoeOdDataType ConvertDataType(EDataTypes dt)
			{
				switch(dt)
				{
					case EDataTypes.eNULL: return EcEniCoeOdDataType.ENoEntry;
					case EDataTypes.eBOOLEAN: return EcEniCoeOdDataType.EBoolean;
					case EDataTypes.eBYTE: return EcEniCoeOdDataType.EByte;
					case EDataTypes.eWORD: return EcEniCoeOdDataType.EWord;
					case EDataTypes.eDWORD: return EcEniCoeOdDataType.EDword;
					case EDataTypes.eBIT1: return EcEniCoeOdDataType.EBit1;
					case EDataTypes.eBIT2: return EcEniCoeOdDataType.EBit2;
					case EDataTypes.eBIT3: return EcEniCoeOdDataType.EBit3;
					case EDataTypes.eBIT4: return EcEniCoeOdDataType.EBit4;
					case EDataTypes.eBIT5: return EcEniCoeOdDataType.EBit5;
					case EDataTypes.eBIT6: return EcEniCoeOdDataType.EBit6;
					case EDataTypes.eBIT7: return EcEniCoeOdDataType.EBit7;
					case EDataTypes.eBIT8: return EcEniCoeOdDataType.EBit8;
					case EDataTypes.eBITARR8: return EcEniCoeOdDataType.EBitArr8;
					case EDataTypes.eBITARR16: return EcEniCoeOdDataType.EBitArr16;
					case EDataTypes.eBITARR32: return EcEniCoeOdDataType.EBitArr32;
					case EDataTypes.eINT8: return EcEniCoeOdDataType.EInteger8;
					case EDataTypes.eINT16: return EcEniCoeOdDataType.EInteger16;
					case EDataTypes.eINT24: return EcEniCoeOdDataType.EInteger24;
					case EDataTypes.eINT32: return EcEniCoeOdDataType.EInteger32;
					case EDataTypes.eINT40: return EcEniCoeOdDataType.EInteger40;
					case EDataTypes.eINT48: return EcEniCoeOdDataType.EInteger48;
					case EDataTypes.eINT56: return EcEniCoeOdDataType.EInteger56;
					case EDataTypes.eINT64: return EcEniCoeOdDataType.EInteger64;
					case EDataTypes.eUINT8: return EcEniCoeOdDataType.EUnsigned8;
					case EDataTypes.eUINT16: return EcEniCoeOdDataType.EUnsigned16;
					case EDataTypes.eUINT24: return EcEniCoeOdDataType.EUnsigned24;
					case EDataTypes.eUINT32: return EcEniCoeOdDataType.EUnsigned32;
					case EDataTypes.eUINT40: return EcEniCoeOdDataType.EUnsigned40;
					case EDataTypes.eUINT48: return EcEniCoeOdDataType.EUnsigned48;
					case EDataTypes.eUINT56: return EcEniCoeOdDataType.EUnsigned56;
					case EDataTypes.eUINT64: return EcEniCoeOdDataType.EUnsigned64;
					case EDataTypes.eREAL32: return EcEniCoeOdDataType.EReal32;
					case EDataTypes.eREAL64: return EcEniCoeOdDataType.EReal64;
					case EDataTypes.eSTRING: return EcEniCoeOdDataType.EVisibleString;
					case EDataTypes.eOCTET_STRING: return EcEniCoeOdDataType.EOctetString;
					case EDataTypes.eWSTRING: return EcEniCoeOdDataType.EUnicodeString;
					case EDataTypes.eARRAY_OF_INT: return EcEniCoeOdDataType.EArrayOfInteger16;
					case EDataTypes.eARRAY_OF_SINT: return EcEniCoeOdDataType.EArrayOfInteger8;
					case EDataTypes.eARRAY_OF_DINT: return EcEniCoeOdDataType.EArrayOfInteger32;
					case EDataTypes.eARRAY_OF_UDINT: return EcEniCoeOdDataType.EArrayOfUnsigned32;
					case EDataTypes.eTIME_OF_DAY: return EcEniCoeOdDataType.ETimeOfDay;
					case EDataTypes.eTIME_DIFFERENCE: return EcEniCoeOdDataType.ETimeDifference;

					default: return EcEniCoeOdDataType.EUnknown;
				}
			}

			/// <summary>
			/// Reverse lookup: the first value Enum.GetValues yields whose forward mapping equals
			/// dt wins. When several master types map to the same ENI type, as unlisted ones all do
			/// for EUnknown, only that first one is returned. eNULL is the result if nothing
			/// matches.
			/// </summary>
			public static EDataTypes ConvertDataType(EcEniCoeOdDataType dt)
			{
				foreach (EDataTypes entry in Enum.GetValues(typeof(EDataTypes)))
				{
					if (ConvertDataType(entry) == dt)
						return entry;
				}

				return EDataTypes.eNULL;
			}

			/// <summary>
			/// Any master state outside the five listed, the unknown state included, becomes
			/// EUnknown.
			/// </summary>
			public static EcEtherCatState ConvertState(DN_EC_T_STATE wState)
			{
				switch (wState)
				{
					case DN_EC_T_STATE.eEcStateInit: return EcEtherCatState.EInit;
					case DN_EC_T_STATE.eEcStatePreop: return EcEtherCatState.EPreop;
					case DN_EC_T_STATE.eEcStateSafeop: return EcEtherCatState.ESafeop;
					case DN_EC_T_STATE.eEcStateOp: return EcEtherCatState.EOp;
					case DN_EC_T_STATE.eEcStateBootstrap: return EcEtherCatState.EBootstrap;
					default: return EcEtherCatState.EUnknown;
				}
			}

			/// <summary>
			/// Inverse of the state conversion above; EUnknown and any other unlisted value map to
			/// the master's unknown state.
			/// </summary>
			public static DN_EC_T_STATE ConvertState(EcEtherCatState input)
			{
				switch (input)
				{
					case EcEtherCatState.EInit: return DN_EC_T_STATE.eEcStateInit;
					case EcEtherCatState.EPreop: return DN_EC_T_STATE.eEcStatePreop;
					case EcEtherCatState.ESafeop: return DN_EC_T_STATE.eEcStateSafeop;
					case EcEtherCatState.EOp: return DN_EC_T_STATE.eEcStateOp;
					case EcEtherCatState.EBootstrap: return DN_EC_T_STATE.eEcStateBootstrap;
					default: return DN_EC_T_STATE.eEcStateUnknown;
				}
			}
		}

		internal static class EcEniCoeOdEthercatStateHelper
		{
			/// <summary>
			/// The low three bits mark readable in PreOp (0x01), SafeOp (0x02) and Op (0x04), and
			/// the next three mark writable in the same order (0x08, 0x10, 0x20). Any state other
			/// than PreOp or SafeOp uses the Op bits. For example, 0x09 in PreOp sets both flags
			/// and gives EReadWrite, while 0x08 alone gives EWriteOnly.
			/// </summary>
			public static EcEniCoeOdAccessFlags GetAccess(EcEniCoeOdEthercatState state, byte accessByte)
			{
				// Fetch raw flags
				bool preOpSet = ((accessByte & (byte)0x01) != 0);
				bool preOpForced = ((accessByte & (byte)0x08) != 0);
				bool safeOpSet = ((accessByte & (byte)0x02) != 0);
				bool safeOpForced = ((accessByte & (byte)0x10) != 0);
				bool opSet = ((accessByte & (byte)0x04) != 0);
				bool opForced = ((accessByte & (byte)0x20) != 0);

				// Select the two we are interested in
				bool setFlag = opSet;
				bool forceFlag = opForced;

				switch (state)
				{
					case EcEniCoeOdEthercatState.EPreop:
						{
							setFlag = preOpSet;
							forceFlag = preOpForced;
							break;
						}

					case EcEniCoeOdEthercatState.ESafeop:
						{
							setFlag = safeOpSet;
							forceFlag = safeOpForced;
							break;
						}
				}

				// Return matching access flags
				if (setFlag && forceFlag)
				{
					return EcEniCoeOdAccessFlags.EReadWrite;
				}
				else if (setFlag)
				{
					return EcEniCoeOdAccessFlags.EReadOnly;
				}
				else if (forceFlag)
				{
					return EcEniCoeOdAccessFlags.EWriteOnly;
				}
				else
				{
					return EcEniCoeOdAccessFlags.ENoAccess;
				}
			}

			/// <summary>
			/// Builds the byte GetAccess(state, byte) reads: read rights set bits 0x01, 0x02 and
			/// 0x04, and write rights set 0x08, 0x10 and 0x20 for PreOp, SafeOp and Op. EReadWrite
			/// in all three states gives 0x3F; ENoAccess sets no bit.
			/// </summary>
			public static byte GetAccess(EcEniCoeOdAccessFlags preOpAccess, EcEniCoeOdAccessFlags safeOpAccess, EcEniCoeOdAccessFlags opAccess)
			{
				byte raw = 0;

				if (preOpAccess == EcEniCoeOdAccessFlags.EReadOnly || preOpAccess == EcEniCoeOdAccessFlags.EReadWrite)
				{
					raw = (byte)((uint)raw | 0x01);
				}
				if (preOpAccess == EcEniCoeOdAccessFlags.EWriteOnly || preOpAccess == EcEniCoeOdAccessFlags.EReadWrite)
				{
					raw = (byte)((uint)raw | 0x08);
				}
				if (safeOpAccess == EcEniCoeOdAccessFlags.EReadOnly || safeOpAccess == EcEniCoeOdAccessFlags.EReadWrite)
				{
					raw = (byte)((uint)raw | 0x02);
				}
				if (safeOpAccess == EcEniCoeOdAccessFlags.EWriteOnly || safeOpAccess == EcEniCoeOdAccessFlags.EReadWrite)
				{
					raw = (byte)((uint)raw | 0x10);
				}
				if (opAccess == EcEniCoeOdAccessFlags.EReadOnly || opAccess == EcEniCoeOdAccessFlags.EReadWrite)
				{
					raw = (byte)((uint)raw | 0x04);
				}
				if (opAccess == EcEniCoeOdAccessFlags.EWriteOnly || opAccess == EcEniCoeOdAccessFlags.EReadWrite)
				{
					raw = (byte)((uint)raw | 0x20);
				}

				return raw;
			}
		}

		public partial class Cache
		{
			/// <summary>
			/// Sizes and copies of the input and output process images; Clear sets the buffers to
			/// null and the sizes to zero.
			/// </summary>
			private uint _processImageInputSize;
			private uint _processImageOutputSize;
			private byte[] _processImageInputBuffer;
			private byte[] _processImageOutputBuffer;
			public DateTime CloneTime { get; protected set; }

			public readonly MasterElem Device;
			private readonly List<SlaveElem> _slaves;

			/// <summary>
			/// Clear runs after Device and _slaves are created, because it resets both.
			/// </summary>
			public Cache()
			{
				Device = new MasterElem();
				_slaves = new List<SlaveElem>();
				Clear();
			}

			/// <summary>
			/// The configuration checksum comes from master object 0x2002 and is 0 when that upload
			/// fails. The version is read from object 0x100A.
			/// </summary>
			public static Cache Create(EcMasterUnit masterUnit, IMaster master)
			{
				var result = new Cache();
				result.Device.SlaveId = CEcMasterDotNet.s_MASTER_SLAVE_ID;
				result.Device.ConfigCrc = GetConfigCheckSumInt(masterUnit);
                result.Device.Version = GetMasterVersion(masterUnit, result.Device.SlaveId, master);
				return result;
			}

			private static int GetConfigCheckSumInt(EcMasterUnit masterUnit)
			{
				var objects = masterUnit.SdoUploadMasterOd(0x2002) as DN_EC_T_OBJ2002;
				return objects != null ? (int)objects.dwCRC32ConfigCheckSum : 0;
			}

			private static string GetMasterVersion(EcMasterUnit masterUnit, uint masterSlaveId, IMaster master)
			{
				// Reads up to 32 bytes of sub-index 0. Trim('V') strips 'V' characters from both
				// ends before surrounding whitespace is trimmed; null is returned when the upload
				// fails.
				var data = masterUnit.SdoUpload(masterSlaveId, 0x100A, 0, 32, false);
				if (data != null)
					return master.ConvertMasterString(data, 0, data.Length).Trim(new char[] { 'V' }).Trim();

				return null;
			}

			/// <summary>
			/// The image buffers are always allocated at the stored sizes, even when the source
			/// buffers are null, in which case they stay zeroed. The slave list and the 0x3000
			/// dictionary are new containers, but their elements are the same objects as in this
			/// cache, so slave changes show in both. CloneTime records when the snapshot was taken.
			/// </summary>
			public object Clone()
			{
				var result = new Cache();

				result._processImageInputSize = _processImageInputSize;
				result._processImageOutputSize = _processImageOutputSize;
				result._processImageInputBuffer = new byte[_processImageInputSize];
				result._processImageOutputBuffer = new byte[_processImageOutputSize];

				result.Device.Copy(this.Device);

				if (_processImageInputBuffer != null)
					Array.Copy(_processImageInputBuffer, 0, result._processImageInputBuffer, 0, _processImageInputSize);
				if (_processImageOutputBuffer != null)
					Array.Copy(_processImageOutputBuffer, 0, result._processImageOutputBuffer, 0, _processImageOutputSize);

				foreach (var slave in _slaves)
					result._slaves.Add(slave);

				if (Device.Od0X3000Indices != null)
				{
					result.Device.Od0X3000Indices = new Dictionary<uint, Od0X3000>();
					foreach (var entry in Device.Od0X3000Indices)
						result.Device.Od0X3000Indices.Add(entry.Key, entry.Value);
				}

				result.CloneTime = DateTime.Now;
				return result;
			}

			public void Clear()
			{
				_processImageInputSize = 0;
				_processImageOutputSize = 0;
				_processImageInputBuffer = null;
				_processImageOutputBuffer = null;

				Device.Clear();
				_slaves.Clear();
			}

			/// <summary>
			/// No check for an existing station address is made, so adding the same address twice
			/// keeps both entries.
			/// </summary>
			public void Add(uint wFixedAddr, uint dwSlaveId, bool isUnmanaged, ProcessVariable[] processVariables)
			{
				_slaves.Add(new SlaveElem()
				{
					StationAddress = wFixedAddr,
					SlaveId = dwSlaveId,
					IsUnmanaged = isUnmanaged,
					ProcessVariables = processVariables
				});
			}

			/// <summary>
			/// Only the first slave with a matching station address is looked at. The method
			/// returns false both when no slave matches and when the matching slave has no error
			/// stored.
			/// </summary>
			public bool GetSlaveErrorInfo(uint slaveStationAddr, out SlaveErr slaveErr)
			{
				slaveErr = null;
				foreach (var slave in _slaves)
				{
					if (slave.StationAddress == slaveStationAddr)
					{
						slaveErr = slave.SlaveErr;
						return slaveErr != null;
					}
				}

				return false;
			}

			/// <summary>
			/// The states come from the cache, not from the master. Both outputs stay EUnknown when
			/// no slave has this address.
			/// </summary>
			public bool GetSlaveStateByAddress(ushort slaveStationAddr, out EcEtherCatState curState, out EcEtherCatState reqState)
			{
				curState = EcEtherCatState.EUnknown;
				reqState = EcEtherCatState.EUnknown;

				foreach (var slave in _slaves)
				{
					if (slave.StationAddress == slaveStationAddr)
					{
						curState = slave.SlaveCurState;
						reqState = slave.SlaveReqState;
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Info is null whenever the full read fails, but the state can still change. For
			/// example, if object 0x2001 reads and 0x2002 fails, the state parsed from 0x2001 is
			/// stored. The result is true when the state changed or when info was read.
			/// </summary>
			public bool UpdateMasterInfo(EcMasterUnit masterUnit)
			{
				MasterInfo masterInfo;
				EcEtherCatState masterState;
				var infoRetrieved = ReadMasterInfoInt(masterUnit, out masterInfo, out masterState);
				this.Device.Info = infoRetrieved ? masterInfo : null;
				if (masterState != this.Device.State || Device.Info != null)
				{
					Device.State = masterState;
					return true;
				}

				return false;
			}

			/// <summary>
			/// Objects 0x2001, 0x2002, 0x2200 and 0x2020 are read in that order, and the method
			/// stops at the first one that fails. masterState is set as soon as 0x2001 is parsed,
			/// before the later steps can fail, and masterInfo is set only after all four succeed.
			/// </summary>
			private bool ReadMasterInfoInt(EcMasterUnit masterUnit, out MasterInfo masterInfo, out EcEtherCatState masterState)
			{
				masterInfo = null;
				masterState = EcEtherCatState.EUnknown;

				var localMasterInfo = new MasterInfo();

				var result = masterUnit.SdoUpload(Device.SlaveId, (ushort)0x2001, 0, COE_OBJ2001.SizeOf(), false);
				if (result == null)
					return false;

				var master2001 = COE_OBJ2001.Create(result);

				localMasterInfo.DcInSync = master2001.bDCInSync;
				localMasterInfo.TopologyOk = master2001.bBusScanMatch;
				localMasterInfo.LinkConnected = master2001.bLinkUp;
				localMasterInfo.SlavesInMasterState = master2001.bSlaveInReqState;
				masterState = EcMasterUnit.EcMasterTypeConverter.ConvertState(master2001.masterState);

				var obj = masterUnit.SdoUploadMasterOd(0x2002) as DN_EC_T_OBJ2002;
				if (obj == null)
					return false;

				localMasterInfo.NumOfBusSlaves = obj.dwNumSlavesFound;
				localMasterInfo.NumOfCfgSlaves = obj.dwNumCfgSlaves;
				localMasterInfo.NumOfDcSlaves = obj.dwNumDCSlavesFound;
				localMasterInfo.NumOfTxFrames = obj.dwTXFrames;
				localMasterInfo.NumOfLostFrames = obj.dwLostFrames;
				localMasterInfo.NumOfCyclicFrames = obj.dwCyclicFrames;
				localMasterInfo.NumOfAcyclicFrames = obj.dwAcyclicFrames;

				var obj2200 = masterUnit.SdoUploadMasterOd(0x2200) as DN_EC_T_OBJ2200;
				if (obj2200 == null)
					return false;

				localMasterInfo.BytesPerCycleAct = obj2200.dwBytesPerCycleAct;
				localMasterInfo.BytesPerCycleMax = obj2200.dwBytesPerCycleMax;
				localMasterInfo.BytesPerCycleMin = obj2200.dwBytesPerCycleMin;
				localMasterInfo.BytesPerSecondAct = obj2200.dwBytesPerSecondAct;
				localMasterInfo.BytesPerSecondMin = obj2200.dwBytesPerSecondMin;
				localMasterInfo.BytesPerSecondMax = obj2200.dwBytesPerSecondMax;

				var obj2020 = masterUnit.SdoUploadMasterOd(0x2020) as DN_EC_T_OBJ2020;
				if (obj2020 == null)
					return false;

				localMasterInfo.CycleTime = obj2020.dwBusCycleTimeUsec;

				masterInfo = localMasterInfo;
				return true;
			}

			/// <summary>
			/// Slaves whose requested state is still the enum's zero value are skipped. When the
			/// lookup fails, the slave's error is cleared but its states are kept. The result is
			/// true only if some current or requested state changed.
			/// </summary>
			public bool UpdateSlaveErrDataAndState(EcMasterUnit masterUnit)
			{
				var result = false;
				foreach (var slave in _slaves)
				{
					if (slave.SlaveReqState != 0)
					{
						SlaveErr slaveErr;
						EcEtherCatState currentState;
						EcEtherCatState requestedState;
						if (GetSlaveErrorInfoInt(
							masterUnit,
							slave.StationAddress,
							out slaveErr,
							out currentState,
							out requestedState))
						{
							slave.SlaveErr = slaveErr;
							if (slave.SlaveCurState != currentState)
							{
								slave.SlaveCurState = currentState;
								result = true;
							}

							if (slave.SlaveReqState != requestedState)
							{
								slave.SlaveReqState = requestedState;
								result = true;
							}
						}
						else
						{
							slave.SlaveErr = null;
						}

						// Cancelling returns false at once, even if states already changed, and
						// skips the status collection below.
						if (EcProgressBar.WasCancelPressed())
							return false;
					}
				}

				masterUnit.EcMaster.ForceSlvStatCollection();

				return result;
			}

			/// <summary>
			/// Queries the master by slave id instead of station address, and, unlike
			/// UpdateSlaveErrDataAndState, covers every slave whatever its requested state. Cancel
			/// is checked after each slave, and cancelling returns false.
			/// </summary>
			public bool UpdateSlaveState(EcMasterUnit masterUnit)
			{
				var result = false;
				foreach (var slave in _slaves)
				{
					EcEtherCatState currentState, reqState;
					if (masterUnit.GetSlaveState(slave.SlaveId, out currentState, out reqState))
					{
						if (slave.SlaveCurState != currentState)
						{
							slave.SlaveCurState = currentState;
							result = true;
						}

						if (slave.SlaveReqState != reqState)
						{
							slave.SlaveReqState = reqState;
							result = true;
						}
					}

					if (EcProgressBar.WasCancelPressed())
						return false;
				}

				return result;
			}

			public static bool IsMasterVersionSmaller(string masterVersion, string version, bool defaultValue)
			{
				if (string.IsNullOrEmpty(masterVersion))
					return defaultValue;

				var versionSplit = version.Split('.');
				var masterVersionSplit = masterVersion.Split('.');
				if (versionSplit.Length == 4 && masterVersionSplit.Length == 4)
				{
					if (int.Parse(masterVersionSplit[0]) < int.Parse(versionSplit[0]))
						return true;
					else if (int.Parse(masterVersionSplit[0]) == int.Parse(versionSplit[0]))
					{
						if (int.Parse(masterVersionSplit[1]) < int.Parse(versionSplit[1]))
							return true;
						else if (int.Parse(masterVersionSplit[1]) == int.Parse(versionSplit[1]))
						{
							if (int.Parse(masterVersionSplit[2]) < int.Parse(versionSplit[2]))
								return true;
							else if (int.Parse(masterVersionSplit[2]) == int.Parse(versionSplit[2]))
							{
								if (int.Parse(masterVersionSplit[3]) < int.Parse(versionSplit[3]))
									return true;
							}
						}
					}
					return false;
				}
				return defaultValue;
			}
		}
	}
}
