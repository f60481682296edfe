using System.Collections.Generic;
using System.ServiceModel;
using Pelnolia.Diagnostic.Server.Contract.Types;

namespace Pelnolia.Diagnostic.Server.Contract
{
    /// <summary>
    /// Duplex contract of the diagnostic server: a client logs in and out, sends its trace telegrams
    /// and passes telegrams on to another (friendly) client. The server answers through
    /// IVPCommunicationDiagnosticCallbackService.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IVPCommunicationDiagnosticCallbackService))]
    public interface IVPCommunicationDiagnosticService
    {
        /// <summary>
        /// Anmelden des Clients am Diagnose-Server
        /// </summary>
        [OperationContract]
        void Connect(VPDiagnosticClientInfo clientInfo);

        /// <summary>
        /// Abmelden des Clients vom Diagnose-Server
        /// </summary>
        [OperationContract]
        void Disconnect(VPDiagnosticClientInfo clientInfo);

        [OperationContract(IsOneWay = true)]
        void Transmission(VPDiagnosticTraceTelegram telegram);

        [OperationContract(IsOneWay = true)]
        void TransmitInfoToClient(VPClientTelegram telegram, VPDiagnosticClientInfo targetClient);

        [OperationContract(IsOneWay = true)]
        void TransmitInfosToClient(List<VPClientTelegram> telegrams, VPDiagnosticClientInfo targetClient);
    }
}
