using System;
using EcEniEngine;
using EcResources.Logger;

namespace EcCore
{
	/// <summary> CoE Object dictionary entry for one index:subindex </summary>
	internal class EcCoeOdEntry : EcEniCoeOdEntry
	{
		public EcCoeOdObject CoeOdObject { get; protected set; }

		/// <summary> Constructor </summary>
		public EcCoeOdEntry(EcCoeOdObject obj)
		{
			CoeOdObject =obj;
			Value = new EcEniCoeOdValue();
			Flags = new EcEniCoeOdFlags();
		}

		public override bool UpdateEntryFromSlave()
		{
			var coObj = CoeOdObject;
			if (null == coObj)
			{ // is required to read values from this entry
				return (false);
			}
			var od = coObj.OdOnline;
			if (null == od)
			{
				return (false);
			}
			var currMaster = od.MasterUnit;
			if (null == currMaster)
			{
				return (false);
			}
			// don't read values for real slaves
			if (od.SlaveStationAddress != 0)
			{
				if (coObj.Entries.Count > SubIndex)
				{
					if (0 == coObj.Entries[SubIndex].BitSize)
						return (false);

				}
			}

			// query byte size
			var subIdxByteCnt = coObj.Entries.Count > SubIndex ?
				coObj.Entries[SubIndex].BitSize / 8 : 0;

			// don't upload entries larger than 128 bytes
			if (subIdxByteCnt > 128)
			{ // too large
				Value.RawValue = null;
				return (true);
			}
			else
			{ // get data
				var station = od.SlaveStationAddress;
				// At least 32 bytes are requested, so a 16-bit entry still gets a 32-byte buffer.
				var data = currMaster.SdoUploadByAddress(station,
					(ushort)coObj.Index,
					(byte)SubIndex,
					Math.Max(32u, subIdxByteCnt),
					false
					);
				if (null == data)
				{
					return (false);
				}

			    Value.RawValue = data;
			}
			return (true);
		}

		internal void CreateFrom(EcEniCoeOdEntry templateOdEntry)
		{
			if (InternalError.AssertArgument(templateOdEntry != null, "CreateFrom: templateOdEntry is null!"))
			{
				return;
			}
			SubIndex = templateOdEntry.SubIndex;
			Name = templateOdEntry.Name;
			CoEDataTypeIdx = templateOdEntry.CoEDataTypeIdx;
			CoeOdEnumDescription = templateOdEntry.CoeOdEnumDescription;
			BitSize = templateOdEntry.BitSize;
			// Value gets its own object holding the template's type and raw value; Flags are
			// assigned from the template, so the entry refers to the template's flags object.
			Value = new EcEniCoeOdValue();
			if (templateOdEntry.Value != null)
			{
				Value.Type = templateOdEntry.Value.Type;
				Value.RawValue = templateOdEntry.Value.RawValue;
			}
			Flags = templateOdEntry.Flags;
		}

		public override bool UpdateEntryToSlave(out uint errorCode, out string errorText)
		{
			errorCode = 0;
			errorText = "";
			if (InternalError.Assert(CoeOdObject != null, "CoeOdObject is null"))
			{
				return false;
			}
			EcCoeOd od = CoeOdObject.OdOnline;
			if (null == od)
			{
				return (false);
			}
			var station = (ushort)od.SlaveStationAddress;
			var currMaster = od.MasterUnit;
			if (null == currMaster)
			{
				return (false);
			}
			if (currMaster.SdoDownload(station, (ushort)CoeOdObject.Index, (byte)SubIndex, false, Value.RawValue))
			{
				return true;
			}
			// On failure the master's last error code and text are passed back for display.
			errorCode = currMaster.LastErrorCode;
			errorText = currMaster.LastErrorText;
			return false;
		}

		public override string ConvertMasterString(byte[] text, bool isUnicode)
		{
			if (text == null || text.Length == 0)
			{
				return "";
			}

			if (CoeOdObject != null)
			{
				var od = CoeOdObject.OdOnline;

				// Without a reachable master the base conversion is used.
				if (null == od || null == od.MasterUnit)
				{
					return base.ConvertMasterString(text, isUnicode);
				}

				return od.MasterUnit.ConvertMasterString(text, isUnicode);
			}
			return base.ConvertMasterString(text, isUnicode);
		}
	}
}
