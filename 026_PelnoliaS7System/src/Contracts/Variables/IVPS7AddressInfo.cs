using Pelnolia.S7System.Contracts.Enumeration;

namespace Pelnolia.S7System.Contracts.Variables
{
    /// <summary>
    /// The parsed S7 address of a variable: prefix (operand area) and offset (byte.bit).
    /// </summary>
    public interface IVPS7AddressInfo
    {
        /// <summary>
        /// The address as entered; setting it parses it.
        /// </summary>
        string RawAddress { get; set; }

        string PreFix { get; }

        EVPS7Token PrefixTokenId { get; }

        /// <summary>
        /// Byte address plus bit address as tenths (1.3 = byte 1, bit 3).
        /// </summary>
        double Offset { get; set; }

        /// <summary>
        /// The offset as S7 writes it: "byte" or "byte.bit".
        /// </summary>
        string OffsetAsS7Format { get; }

        int ByteAddress { get; }

        int BitAddress { get; }

        bool IsBitAddress { get; }

        bool IsValid { get; }

        void CreateAddressInfo();

        void SetAddressInfoExplicite(EVPS7Token tokenId, string prefix, string offset);
    }
}
