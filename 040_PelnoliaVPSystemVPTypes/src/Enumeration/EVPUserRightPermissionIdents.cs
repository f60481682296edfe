/*
 * Permission identifiers as uint, split into two ranges: security rights counting up from 0 and
 * functional rights counting up from 0x00010000.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPUserRightPermissionIdents : uint
    {
        /// <summary>
        /// Each start marker holds the lowest value of its range, and rights follow it one by one,
        /// so AllowDownload is 8.
        /// </summary>
        StartSecurityRightId = 0x0000000,
        AllowRolesCreate = 0x0000001,
        AllowProjectOpen = 0x0000002,
        AllowProjectDelete = 0x0000003,
        AllowTopologyEdit = 0x0000004,
        AllowSpsProjectEdit = 0x0000005,
        AllowProjectEdit = 0x0000006,
        AllowDebugging = 0x0000007,
        AllowDownload = 0x0000008,

        /// <summary>
        /// 0x00010000 is 65536, which keeps the functional rights apart from the low security
        /// values.
        /// </summary>
        StartFunctionalRightId = 0x00010000,
        DefaultLanguage = 0x00010001,
        AllLanguage = 0x00010002,
        FieldbusConfiguration = 0x00010003,
        FieldbusDiag = 0x00010004,
        HardwareConfiguration = 0x00010005,
        HardwareDiag = 0x00010006,
        Firmware = 0x00010007
    }

}
