/*
 * Pairs a telegram header with an Int32 count, both freely settable.
 */
using System;

namespace Pelnolia.Communication.Types
{
    public class ErrorTelegram
    {
        public Core.Interfaces.IVPTelegramHeader Header { get; set; }
        public Int32 Count { get; set; }
    }
}
