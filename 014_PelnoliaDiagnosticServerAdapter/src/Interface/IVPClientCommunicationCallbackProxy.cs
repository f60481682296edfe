/*
 * Receiving side of the diagnostic link: VPDiagnosticClientAdapter passes each server callback
 * (client lists, telegrams, server state, trace level) on to these methods, and reads ClientInfo
 * once in Connect to identify the client.
 */
using System.Collections.Generic;
using Pelnolia.Diagnostic.Server.Contract.Types;

namespace Pelnolia.Diagnostic.Server.Adapter.Interface
{
    public interface IVPClientCommunicationCallbackProxy
    {
        VPDiagnosticClientInfo ClientInfo { get; }
        void OnHostClientList(List<VPDiagnosticClientInfo> friendlyClients);
        void OnReceiveInfoFromClient(VPClientTelegram client);
        void OnReceiveInfoFromServer(VPDiagnosticServerInfo serverInfo);
        void OnReceiveInfosFromClient(List<VPClientTelegram> messages);
        void OnSetTraceLevel(byte traceLevel);
    }
}
