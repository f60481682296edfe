/*
 * Members a diagnostic client exposes: its client info, a trace-level setter, and handlers for
 * server info, client telegrams (one or a list), a client info list and adapter errors.
 */
using Pelnolia.VPSystem.VPTypes.Interfaces;
using System.Collections.Generic;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Interfaces
{
    public interface IVPDiagnosticClient
    {
        VPDiagnosticClientInfo ClientInfo { get; }

        void SetTraceLevel(byte traceLevel);
        void OnReceiveFromServer(VPDiagnosticServerInfo serverInfo);

        void OnReceiveFromClient(VPClientTelegram diagnosticData);
        void OnReceiveFromClient(List<VPClientTelegram> diagnosticDatas);
        void HostClientList(List<VPDiagnosticClientInfo> friendlyClients);

        void OnAdapterError(IVPException error);
    }
}
