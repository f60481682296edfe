/*
 * Defines the raw command codes, device states and run modes, all used as plain numeric codes.
 */
namespace EcMasterDotNet
{
    public enum RawCmd : uint
    {
        NOP = 0,
        APRD = 1,
        APWR = 2,
        APRW = 3,
        FPRD = 4,
        FPWR = 5,
        FPRW = 6,
        BRD = 7,
        BWR = 8,
        BRW = 9,
        LRD = 10,
        LWR = 11,
        LRW = 12,
        ARMW = 13,
        FRMW = 14,
        EXT = 255
    };

    /// <summary>
    /// BOOTSTRAP (3) equals INIT|PREOP numerically, so compare states by equality, never by bit
    /// tests.
    /// </summary>
    public enum EcDeviceState : uint
    {
        INIT = 0x01,
        PREOP = 0x02,
        BOOTSTRAP = 0x03,
        SAFEOP = 0x04,
        OP = 0x08,
		Unknown = 0xFFEF
    };

    public enum EcRunMode
    {
        None,
        Local,
        RasServer,
        RasClient
    }
}
