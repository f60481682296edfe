using System;

namespace EcMasterDotNet
{
    /// <summary>
    /// Application notification raised through the master (codes 0x80000 to 0x8FFFF, passed less
    /// 0x80000). A handler may return reply data in pDataOut; null sends no reply.
    /// </summary>
    public delegate void AppNotification(UInt32 dwCode, byte[] pData, out byte[] pDataOut);
}
