namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The service that prepares and parses the block status (monitoring) of a block.
    /// </summary>
    public interface IVPBlockStatusService
    {
        void SetPduSize(int pduSize);
        VPCreateBlockStatusSettingsResponse CreateBlockStatusSettings(VPCreateBlockStatusSettingsRequest request);
        VPParseBlockStatusResponse ParseBlockStatus(VPParseBlockStatusRequest request);
        VPGetAddressOfAbsoluteLineResponse GetAddressOfAbsoluteLine(VPGetAddressOfAbsoluteLineRequest request);
    }
}
