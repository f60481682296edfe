using System.Collections.Generic;
using System.ServiceModel;
using Pelnolia.Diagnostic.Server.Contract.Types;

namespace Pelnolia.Diagnostic.Server.Contract
{
    /// <summary>
    /// Callback side of IVPCommunicationDiagnosticService: what the diagnostic server pushes to a
    /// logged-in client.
    /// </summary>
    public interface IVPCommunicationDiagnosticCallbackService
    {
        /// <summary>
        /// One-way calls: the server does not wait for the client to handle them, and an exception
        /// in the client handler is not returned to the server.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetTraceLevel(byte traceLevel);

        [OperationContract(IsOneWay = true)]
        void ReceiveInfoFromClient(VPClientTelegram telegram);

        /// <summary>
        /// Batch form of ReceiveInfoFromClient that delivers several telegrams in one call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReceiveInfosFromClient(List<VPClientTelegram> telegrams);

        [OperationContract(IsOneWay = true)]
        void ReceiveInfoFromServer(VPDiagnosticServerInfo serverInfo);

        [OperationContract(IsOneWay = true)]
        void HostClientList(List<VPDiagnosticClientInfo> friendlyClients);
    }
}
