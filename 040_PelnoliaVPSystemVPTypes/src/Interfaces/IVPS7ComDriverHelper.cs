using System.Linq;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Interface declaring a helper instance to be used for
    /// calculations and conversions in S7 communication driver's context.
    /// </summary>
    public interface IVPS7ComDriverHelper
    {
        /// <remarks>
        /// On the opposite side is there hopefully <see cref="IVPComServiceAdapter.GetUintStreamFromS7Real"/> or rather
        /// the extern Python-Tool which prepared the delivery data file.
        /// </remarks>
        bool GetS7RealFromUint(uint value, out float floatVal);

        /// <remarks>
        /// On the opposite side is there hopefully <see cref="IVPComServiceAdapter.GetUintStreamFromS7Real"/> or rather
        /// the extern Python-Tool which prepared the delivery data file.
        /// </remarks>
        string GetS7RealFromUintFmtStream(uint value);

        /// <remarks>
        /// On the opposite side is there hopefully <see cref="IVPComServiceAdapter.GetS7RealFromUint"/>  or rather
        /// the extern Python-Tool which prepared the delivery data file.
        /// </remarks>
        bool GetUintFromS7Real(float value, out uint uintVal);

        // Code taken from the legacy class VPS7Hardware.
        bool ConvertDecimalToBcd(byte[] decimalBytes, out ushort bcdValue);

        /// <remarks>
        /// No test available for ConvertBcdToDecimal, maybe because IVPS7ComDriverHelper cannot be mocked.
        /// </remarks>
        bool ConvertBcdToDecimal(byte[] bcdBytes, out ushort decimalValue);

        /// <remarks>
        /// No unit test available for GetMilliSecondsFromBcdMetaInfoStream! VPS7Code not testwise available!
        /// Maybe the function was not used by any production code?
        /// </remarks>
        /// <returns> -1 if error occured. "We don't know". </returns>
        long GetMilliSecondsFromBcdStream(byte[] arr);
    };
}
