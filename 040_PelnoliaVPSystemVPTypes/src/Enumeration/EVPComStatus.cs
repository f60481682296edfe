/*
 * Communication and device states as flags. The first members are single bits 0x1 to 0x20; from
 * MonitoringStarted on, each state combines bit 0x1000 with one higher bit; the last group adds
 * single bits 0x40 to 0x8000, leaving 0x1000 out.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    [Flags]
    public enum EVPComStatus
    {
        UnKnown = 0x0000,
        Offline = 0x0001,
        Online = 0x0002,
        Stop = 0x0004,
        Run = 0x0008,
        StateReading = 0x00010,
        Error = 0x0020,

        /// <summary>
        /// Each member from here to PasswordValid carries 0x1000, so (status &amp; X) != 0 for one
        /// of them is true for any other; HasFlag needs both bits, and MonitoringUpdated, 0x21000,
        /// lacks 0x10000, so HasFlag(MonitoringStarted) is false for it.
        /// </summary>
        MonitoringStarted = 0x00011000,
        MonitoringUpdated = 0x00021000,
        MonitoringStopped = 0x00041000,

        StateWriting = 0x00081000,
        WriteDone = 0x00101000,

        ReadDone = 0x00201000,
        DeleteValueListDone = 0x00401000,

        FileListReadDone = 0x01001000,
        FileReadDone = 0x02001000,

        Warning = 0x04001000,
        Standby = 0x08001000,
        Connecting = 0x10001000,

        PasswordRequired = 0x20001000,
        PasswordValid = 0x40001000,

        // Names under which the callers use the states above.
        Undefined = UnKnown,
        /// <summary>
        /// With equal values, ToString may return either name, so compare values rather than
        /// printed names.
        /// </summary>
        Connected = Online,
        Disconnected = Offline,
        Info_NotOD = Warning,
        CONNECTION_PASSWORD_SET = PasswordValid,
        FILE_READ_EXISTFILES_SUCCESS = FileListReadDone,
        FILE_READ_FILEDATA_SUCCESS = FileReadDone,

        // States of the communication and of the device for the online icons, and results of a
        // connection attempt.
        CommOffline = 0x0040,
        CommOnline = 0x0080,
        DevOffline = 0x0100,
        DongleOffline = 0x0200,
        DongleCommOffline = 0x0400,
        DongleDevOffline = 0x0800,
        Timeout = 0x2000,
        ACTION_CANCELED = 0x4000,
        ConnectionLost = 0x8000
    }
}
