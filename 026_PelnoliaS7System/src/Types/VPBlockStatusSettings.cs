/*
 * Holds display options as pairs of a show flag and a value display format for the state word,
 * standard register, second accumulator, both address registers and both data block registers,
 * plus a few standalone flags. Defaults come from property initializers. CopyTo writes these
 * values onto another IVPBlockStatusSettings instance, and Clone builds a fresh instance and fills
 * it through CopyTo.
 */
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.Types
{
    public class VPBlockStatusSettings : IVPBlockStatusSettings
    {
        #region - IVPBlockStatusSettings -

        /// <summary>
        /// LinkResult, StateBit, ShowStateWord and ShowStandardRegister start as true. The other
        /// Show flags are left at false, so those items start hidden.
        /// </summary>
        public bool LinkResult { get; set; } =true;

        public bool StateBit { get; set; } = true;

        public bool ShowStateWord { get; set; } = true;
        /// <summary>
        /// The state word defaults to binary display. The standard register, accumulator and
        /// address registers default to hexadecimal.
        /// </summary>
        public EVPBlockStatusValueDisplayFormat StateWordDisplayFormat { get; set; } = EVPBlockStatusValueDisplayFormat.Binary;

        public bool ShowStandardRegister { get; set; } = true;
        public EVPBlockStatusValueDisplayFormat StandardRegisterDisplayFormat { get; set; } = EVPBlockStatusValueDisplayFormat.Hexadecimal;

        public bool ShowAccumulator2 { get; set; }
        public EVPBlockStatusValueDisplayFormat Accumulator2DisplayFormat { get; set; } = EVPBlockStatusValueDisplayFormat.Hexadecimal;

        public bool ShowAddressRegister1 { get; set; }
        public EVPBlockStatusValueDisplayFormat AddressRegister1DisplayFormat { get; set; } = EVPBlockStatusValueDisplayFormat.Hexadecimal;

        public bool ShowAddressRegister2 { get; set; }
        public EVPBlockStatusValueDisplayFormat AddressRegister2DisplayFormat { get; set; } = EVPBlockStatusValueDisplayFormat.Hexadecimal;

        public bool ShowDataBlockRegister1 { get; set; }
        /// <summary>
        /// Both data block registers default to signed integer display.
        /// </summary>
        public EVPBlockStatusValueDisplayFormat DataBlockRegister1DisplayFormat { get; set; } = EVPBlockStatusValueDisplayFormat.SignedInteger;

        public bool ShowDataBlockRegister2 { get; set; }
        public EVPBlockStatusValueDisplayFormat DataBlockRegister2DisplayFormat { get; set; } = EVPBlockStatusValueDisplayFormat.SignedInteger;


        public bool ShowIndirectAddress { get; set; }

        /// <summary>
        /// No initializer, so this starts at the enum's zero value.
        /// </summary>
        public EVPBlockStatusMarginAlignment MarginAlignment { get; set; }
        #endregion

        /// <summary>
        /// Overwrites the target's values pair by pair. The target must be non-null, or the first
        /// assignment throws NullReferenceException.
        /// </summary>
        public void CopyTo(IVPBlockStatusSettings target)
        {
            target.LinkResult = LinkResult;
            target.StateBit = StateBit;

            target.ShowAccumulator2 = ShowAccumulator2;
            target.Accumulator2DisplayFormat = Accumulator2DisplayFormat;

            target.ShowAddressRegister1 = ShowAddressRegister1;
            target.AddressRegister1DisplayFormat = AddressRegister1DisplayFormat;

            target.ShowAddressRegister2 = ShowAddressRegister2;
            target.AddressRegister2DisplayFormat = AddressRegister2DisplayFormat;

            target.ShowDataBlockRegister1 = ShowDataBlockRegister1;
            target.DataBlockRegister1DisplayFormat = DataBlockRegister1DisplayFormat;

            target.ShowDataBlockRegister2 = ShowDataBlockRegister2;
            target.DataBlockRegister2DisplayFormat = DataBlockRegister2DisplayFormat;

            target.ShowIndirectAddress = ShowIndirectAddress;

            target.ShowStandardRegister = ShowStandardRegister;
            target.StandardRegisterDisplayFormat = StandardRegisterDisplayFormat;

            target.ShowStateWord = ShowStateWord;
            target.StateWordDisplayFormat = StateWordDisplayFormat;
        }

        /// <summary>
        /// The new instance starts from the initializer defaults and then takes the values CopyTo
        /// assigns. All of these are bools or enums, so the clone shares no mutable state with this
        /// instance.
        /// </summary>
        public IVPBlockStatusSettings Clone()
        {
            VPBlockStatusSettings clone = new VPBlockStatusSettings();
            CopyTo(clone);
            return clone;
        }
    }
}
