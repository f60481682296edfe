/*
 * Data holders for block monitoring. VPBlockMonitoringRequest stores display flags and packs some
 * of them into a 16-bit request word. VPBlockStatusCallingInfo records up to three calling blocks
 * with their ids, numbers and addresses, plus the open data blocks, network position and code
 * timestamp. Clear resets a calling info object to a state in which HasCallByAddress is false, and
 * ToString dumps every public property through reflection.
 */
using System;
using Pelnolia.Communication.Core.Interfaces;

namespace Pelnolia.S7System.Types
{
    public class VPBlockMonitoringRequest : IVPBlockMonitoringRequest
    {
        public bool LinkResult { get; set; } = true;

        public bool StateBit { get; set; } = true;

        public bool ShowStateWord { get; set; } = true;

        public bool ShowStandardRegister { get; set; } = true;

        public bool ShowAddressRegister1 { get; set; }

        public bool ShowAddressRegister2 { get; set; }

        public bool ShowAccumulator2 { get; set; }

        public bool ShowIndirectAddress { get; set; }

        public bool ShowDataBlockRegister1 { get; set; }

        public bool ShowDataBlockRegister2 { get; set; }

        /// <summary>
        /// Bit 15 (0x8000) is always set. Only ShowAccumulator2, ShowStandardRegister, the two
        /// address registers and the two data block registers affect the other bits. For example,
        /// with the defaults only ShowStandardRegister adds a bit, giving 0x8001. Adding
        /// ShowAddressRegister2 as well gives 0x8005.
        /// </summary>
        public ushort RequestWord
        {
            get
            {
                ushort retVal = 0x8000;
                if (ShowAccumulator2 || ShowStandardRegister)
                {
                    retVal |= 0x0001;
                }
                if (ShowAddressRegister1)
                {
                    retVal |= 0x0002;
                }
                if (ShowAddressRegister2)
                {
                    retVal |= 0x0004;
                }
                if (ShowDataBlockRegister1 || ShowDataBlockRegister2)
                {
                    retVal |= 0x0008;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Copies each of the ten flags onto target. RequestWord is computed from the flags, so it
        /// follows without being copied.
        /// </summary>
        public void CopyTo(IVPBlockMonitoringRequest target)
        {
            target.LinkResult = this.LinkResult;
            target.StateBit = this.StateBit;
            target.ShowAccumulator2 = this.ShowAccumulator2;
            target.ShowAddressRegister1 = this.ShowAddressRegister1;
            target.ShowAddressRegister2 = this.ShowAddressRegister2;
            target.ShowDataBlockRegister1 = this.ShowDataBlockRegister1;
            target.ShowDataBlockRegister2 = this.ShowDataBlockRegister2;
            target.ShowIndirectAddress = this.ShowIndirectAddress;
            target.ShowStandardRegister = this.ShowStandardRegister;
            target.ShowStateWord = this.ShowStateWord;
        }
    }

    public class VPBlockStatusCallingInfo : IVPBlockStatusCallingInfo
    {
        public ushort FirstBlockAddress { get; set; }

        public ushort SecondBlockAddress { get; set; }

        public ushort ThirdBlockAddress { get; set; }

        /// <summary>
        /// Needs a conditional call path and a third block address that is neither 0 nor the
        /// UInt16.MaxValue marker. For example, NoCondition false, CallPath true and
        /// ThirdBlockAddress 0x0010 give true. After Clear it is false, because NoCondition is
        /// true.
        /// </summary>
        public bool HasCallByAddress
        {
            get {
                return !NoCondition && CallPath && ThirdBlockAddress!=UInt16.MaxValue && ThirdBlockAddress>0;
            }
        }

        public bool CallPath { get; set; }

        public bool NoCondition { get; set; }

        public bool OpenDB { get; set; }

        public byte FirstBlockId { get; set; }

        public byte SecondBlockId { get; set; }

        public byte ThirdBlockId { get; set; }

        public ushort FirstBlockNr { get; set; }

        public ushort SecondBlockNr { get; set; }

        public ushort ThirdBlockNr { get; set; }

        public ushort GlobalDBNr { get; set; }

        public ushort InstanceDBNr { get; set; }

        public string BlockString { get; set; }

        public string FirstBlock { get; set; }

        public string SecondBlock { get; set; }
        
        public string ThirdBlock { get; set; }

        public ushort NetworkNumber { get; set; }

        public int NetworkLine { get; set; }

        public S7TimeStamp CodeTimeStamp { get; set; }

        /// <summary>
        /// The addresses are reset to UInt16.MaxValue, the value HasCallByAddress treats as unset.
        /// Numbers and ids go to 0, the block names to empty strings, and the timestamp to a new
        /// S7TimeStamp.
        /// </summary>
        public void Clear()
        {

            FirstBlockAddress = UInt16.MaxValue;
            SecondBlockAddress = UInt16.MaxValue;
            ThirdBlockAddress = UInt16.MaxValue;
            NoCondition = true;
            CallPath = false;
            OpenDB = false;
            FirstBlockId = 0;
            SecondBlockId = 0;
            ThirdBlockId = 0;
            FirstBlockNr = 0;
            SecondBlockNr = 0;
            ThirdBlockNr = 0;
            GlobalDBNr = 0;
            InstanceDBNr = 0;
            FirstBlock = string.Empty;
            SecondBlock = string.Empty;
            ThirdBlock = string.Empty;
            CodeTimeStamp = new S7TimeStamp();
            NetworkNumber = 0;
            NetworkLine = 0;
        }

        /// <summary>
        /// Writes one "Name: value" line per public instance property, joined with '\n'. This
        /// includes the computed HasCallByAddress, and null strings are written as empty.
        /// </summary>
        public override string ToString()
        {
            var retVal = new System.Text.StringBuilder();

            foreach (var p in typeof(VPBlockStatusCallingInfo).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                retVal.AppendFormat("{0}: {1}\n", p.Name, p.GetValue(this));
            }

            return retVal.ToString();
        }
    }
}
