namespace EcMasterDotNet
{
    /// <summary>
    /// Bus scan status with the result as an ECScanBus value.
    /// </summary>
    public class SB_STATUS_NTFY_DESC
    {
        public ECScanBus eResultCode;
        public uint dwSlaveCount;
    }
}
