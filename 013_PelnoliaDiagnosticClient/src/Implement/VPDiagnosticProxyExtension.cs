/*
 * Converts the interface-typed telegrams into the concrete contract types that the proxy accepts.
 * An argument of any other implementation, or null, makes the method return false without sending.
 */
using Pelnolia.Diagnostic.Server.Adapter.Interface;
using Pelnolia.Diagnostic.Server.Contract.Types;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Client.Implement
{
    /// <summary>
    /// Diagnostic Proxy Extension
    /// </summary>
    public static class VPDiagnosticProxyExtension
    {
        internal static bool SendClientMessage(this IVPClientCommunicationProxy proxy, IVPTraceTelegram message, IVPClientInfo clientInfo)
        {
            var data = message as VPClientTelegram;
            var info = clientInfo as VPDiagnosticClientInfo;

            if (data is null || proxy is null || info is null)
                return false;

            proxy.SendDataToFriendlyClient(data, info);
            // True only means the proxy method was called without throwing; no delivery result is
            // read back.
            return true;
        }

        /// <summary>
        /// Only a VPDiagnosticTraceTelegram instance gets through.
        /// </summary>
        internal static bool SendDiagnosticData(this IVPClientCommunicationProxy proxy, IVPDiagnosticTraceTelegram data)
        {
            var diagnosticData = data as VPDiagnosticTraceTelegram;

            if (diagnosticData is null || proxy is null)
                return false;

            proxy.SendData(diagnosticData);
            return true;
        }
    }
}
