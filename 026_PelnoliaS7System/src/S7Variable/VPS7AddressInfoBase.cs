using System;
using System.Globalization;
using System.Linq;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Types;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    /// Base of the S7 address informations: splits an address such as "MW 10" or "E 1.2" into the
    /// operand prefix and the offset (byte, bit).
    /// </summary>
    public class VPS7AddressInfoBase : IVPS7AddressInfo
    {
        private string _rawAddress;

        public VPS7AddressInfoBase()
        {
            Clear();
        }

        public VPS7AddressInfoBase(double offset, string prefix = null)
        {
            Clear();
            PreFixInternal = prefix ?? string.Empty;
            Offset = offset;
            // The lookup uses the trimmed PreFix, so a prefix of "MW " finds the same token as
            // "MW".
            PrefixTokenId = VPS7TokenProvider.GetTokenId(PreFix);
        }

        /// <summary>
        /// The prefix as collected while parsing, separators included.
        /// </summary>
        protected string PreFixInternal { get; set; }

        public string RawAddress
        {
            get { return _rawAddress; }
            set
            {
                // The raw text is kept as given, even when parsing fails.
                _rawAddress = value;
                ParseAddress(value);
            }
        }

        public string PreFix => PreFixInternal?.Trim();

        public EVPS7Token PrefixTokenId { get; protected set; }

        public double Offset
        {
            // The bit is held in the tenths, so byte 10, bit 3 gives 10.3.
            get { return IsBitAddress ? ByteAddress + BitAddress / 10.0 : ByteAddress; }
            set
            {
                ByteAddress = (int)Math.Floor(value);
                // Rounding absorbs floating error: 10.3 - 10 is slightly above 0.3, and rounding
                // turns it into bit 3. IsBitAddress never goes back to false here, so 10.0 stays a
                // bit address once one was set.
                BitAddress = (int)Math.Round((value - ByteAddress) * 10);
                IsBitAddress = BitAddress != 0 || IsBitAddress;
            }
        }

        /// <summary>
        /// For example "10.3" for a bit address and "10" for a byte address.
        /// </summary>
        public string OffsetAsS7Format => IsBitAddress ? string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ByteAddress, BitAddress) : ByteAddress.ToString(CultureInfo.InvariantCulture);

        public int ByteAddress { get; set; }

        public int BitAddress { get; protected set; }

        public bool IsBitAddress { get; protected set; }

        public bool IsValid { get; protected set; }

        /// <summary>
        /// Resets prefix and offset; the raw address stays.
        /// </summary>
        protected void Clear()
        {
            PreFixInternal = string.Empty;
            PrefixTokenId = EVPS7Token.Default;
            ByteAddress = 0;
            BitAddress = 0;
            IsBitAddress = false;
            // A fresh or cleared address counts as valid until an offset fails to parse.
            IsValid = true;
        }

        /// <summary>
        /// Parses "[prefix] byte[.bit]": the leading letters are appended to the prefix, the rest is the offset.
        /// </summary>
        protected virtual void ParseAddress(string addressStream)
        {
            // Null or empty text changes nothing: prefix, offset and IsValid keep their values.
            if (string.IsNullOrEmpty(addressStream))
            {
                return;
            }
            var stream = addressStream.Trim();
            // Everything before the first digit is the operand, blanks and signs included; "MW 10"
            // gives "MW " and "10".
            var operand = new string(stream.TakeWhile(c => !char.IsDigit(c)).ToArray());
            PreFixInternal += operand;
            // Underscores are dropped from the offset, so "1_000" parses as 1000.
            IsValid = ParseOffset(stream.Substring(operand.Length).Replace("_", string.Empty).Trim());
            CreateAddressInfo();
        }

        public virtual void CreateAddressInfo()
        {
            PrefixTokenId = VPS7TokenProvider.GetTokenId(PreFix);
        }

        public virtual void SetAddressInfoExplicite(EVPS7Token tokenId, string prefix, string offset)
        {
            // With no prefix given, the token's own text becomes the prefix.
            PreFixInternal = string.IsNullOrEmpty(prefix) ? VPS7TokenProvider.GetToken(tokenId) : prefix;
            IsValid = ParseOffset(offset);
            PrefixTokenId = tokenId;
        }

        public override string ToString()
        {
            // For example "MW 10", "E 1.2", or just "10" when there is no prefix.
            return string.IsNullOrEmpty(PreFix) ? OffsetAsS7Format : PreFix + " " + OffsetAsS7Format;
        }

        private bool ParseOffset(string offset)
        {
            // The offset is reset first, so a failed parse leaves byte 0 and no bit unless the
            // byte part was already read.
            ByteAddress = 0;
            BitAddress = 0;
            IsBitAddress = false;
            if (string.IsNullOrEmpty(offset))
            {
                return false;
            }
            var parts = offset.Split('.');
            // NumberStyles.None takes digits only: "-1", " 5" and "1,000" fail, and so does
            // "1.2.3".
            if (parts.Length > 2 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var byteAddress))
            {
                return false;
            }
            ByteAddress = byteAddress;
            if (parts.Length == 2)
            {
                // Bits run from 0 to 7. For "3.8" the result is false, but ByteAddress stays 3.
                if (!int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var bitAddress) || bitAddress > 7)
                {
                    return false;
                }
                BitAddress = bitAddress;
                IsBitAddress = true;
            }
            return true;
        }
    }
}
