namespace EcMasterDotNet
{
    /// <summary>
    /// Distributed clock controller mode of the master.
    /// </summary>
    public enum DN_EC_T_DCM_MODE : uint
    {
        eDcmMode_Off = 0
    }
}
