/*
 * Defines the online form of one SoE object, which copies index, name, type, size, value and enum
 * description from an offline template. It reaches the device through the owning EcSoeOd's master
 * unit and station address. Reads replace the raw value with data from the slave, and writes send
 * the current raw value. Strings are decoded by the master when one is present, otherwise by the
 * base class.
 */
using EcEniEngine;
using EcResources.Logger;
using Logger = EcResources.Logger;

namespace EcCore
{
    internal class EcSoeOdObject : EcEniSoeOdObject
    {
        public EcSoeOd OdOnline { get; protected set; }
        
        /// <summary>
        /// No parent is given to the base; the owning dictionary is kept in OdOnline instead. The
        /// fresh Value is only a placeholder until CreateFrom swaps in the template's value.
        /// </summary>
        public EcSoeOdObject(EcSoeOd od) : base(null)
        {
            OdOnline = od;
            Value = new EcEniSoeOdValue();
        }
        
        public override string ToString()
        {
            return string.Format("0x{0:x}:{1}", Index, Name);
        }

        /// <summary>
        /// The index as written on the drive (S/P-drive-number), e.g. 0x9023 gives "P-1-0035".
        /// </summary>
        public string GenerateIndexToWrite()
        {
            // Bit 15 selects P or S, bits 12 to 14 give the set number, and the low 12 bits give
            // the number padded to four digits; for example 0x0010 gives "S-0-0016".
            return string.Format("{0}-{1}-{2:D4}", (Index & 0x8000) != 0 ? "P" : "S", (Index >> 12) & 0x7, Index & 0x0FFF);
        }

        public override void UpdateEntriesFromSlave(byte chn, uint size)
        {
            // The success flag from the single read is dropped, so a caller cannot tell a failed
            // read here.
            UpdateEntryFromSlave(chn, size);
        }
        
        #region Online Methods

        internal void CreateFrom(EcEniSoeOdObject templateOdObj, bool loadIndicesOnly)
        {
            if(Logger.InternalError.AssertArgument(templateOdObj != null, "CreateFrom: templateOdObj is null!")) return;

            Index             = templateOdObj.Index;
            Name              = templateOdObj.Name;
            SoEDataTypeIdx    = templateOdObj.SoEDataTypeIdx;
            BitSize           = templateOdObj.BitSize;
            Value             = templateOdObj.Value;
            SoeOdEnumDescription = templateOdObj.SoeOdEnumDescription;
        }

        public override bool UpdateEntryFromSlave(byte chn, uint size)
        {
            // check od
            var od = OdOnline;
            if (od == null) return false;
            
            // get master
            var masterUnit = od.MasterUnit;
            if (masterUnit == null) return false;
            
            var stationAddress = od.SlaveStationAddress;
            byte[] rawData;
            // Index is cast to 16 bits for the SoE request. If the read fails, Value keeps its
            // previous raw data.
            if (!masterUnit.SoeRead((ushort)stationAddress, chn, (ushort)Index, size, out rawData))
                return false;
            Value.RawValue = rawData;

            return true;
        }

        public override bool UpdateEntryToSlave(byte chn, out uint errorCode, out string errorText)
        {
            // These are set first because they are out parameters. A missing dictionary or master
            // returns false while they stay 0 and empty. Only a failed write copies the master's
            // last error into them.
            errorCode = 0;
            errorText = "";

            // check od
            var od = OdOnline;
            if (od == null) return false;
            var stationAddress = (ushort)od.SlaveStationAddress;

            // get master
            var masterUnit = od.MasterUnit;
            if (masterUnit == null) return false;

            if (masterUnit.SoeWrite(stationAddress, chn, (ushort)Index, Value.RawValue))
                return true;

            errorCode = masterUnit.LastErrorCode;
            errorText = masterUnit.LastErrorText;
            return false;
        }

        public override string ConvertMasterString(byte[] text, bool isUnicode)
        {
            // String is empty
            if ((text == null) || (text.Length == 0)) return "";

            // No master specified -> convert string with default settings
            var od = OdOnline;
            // Without a master, the base class decodes the bytes with its default settings; with
            // one, the master's own conversion is used.
            if ((od == null) || (od.MasterUnit == null)) return base.ConvertMasterString(text, isUnicode);

            return od.MasterUnit.ConvertMasterString(text, isUnicode);
        }
        #endregion
    }
}
