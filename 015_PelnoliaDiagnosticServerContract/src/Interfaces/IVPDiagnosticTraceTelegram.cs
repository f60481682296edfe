/*
 * Adds a settable telegram type to IVPTraceTelegram, which the shown telegram constructors assign.
 */
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Interfaces
{
    public interface IVPDiagnosticTraceTelegram : IVPTraceTelegram
    {
        EVPTelegramTypeEnum TelegramType { get; set; }
    }
}
