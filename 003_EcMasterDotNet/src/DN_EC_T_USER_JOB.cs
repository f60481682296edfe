namespace EcMasterDotNet
{
    /// <summary>
    /// Jobs that ExecJob runs in the master's cycle.
    /// </summary>
    public enum DN_EC_T_USER_JOB : uint
    {
        ProcessAllRxFrames = 1,
        EC_JOB_SEND_ALL_CYC_FRAMES = 2,
        EC_JOB_MASTER_TIMER = 3,
        EC_JOB_SEND_ACYC_FRAMES = 4,
        SendCycFramesByTaskId = 5
    }
}
