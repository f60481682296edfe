/*
 * Trace telegram shape: client info, keyed data entries, message text, and a method returning a
 * data dictionary.
 */
namespace Pelnolia.Diagnostic.Server.Contract.Types.Interfaces
{
    public interface IVPTraceTelegram
    {
        VPDiagnosticClientInfo ClientInfo { get; set; }
        VPClientTelegramDataDictionary TelegramData { get; set; }
        string Message { get; set; }

        VPClientTelegramDataDictionary CopyTelegramData();
    }
}
