/*
 * Computes a checksum of a byte array and leaves the checksum's type to T.
 */
namespace Pelnolia.VPSystem.VPManagement.Datamanagement.VPCryptography
{
    public interface IVPCyclicRedundancyCheck<T>
    {
        #region Public Methods

        T ComputeCheckSum(byte[] data);
        #endregion Public Methods
    }
}
