/*
 * Sending side of a communication proxy: adds a trace-telegram send to the server, and single or
 * batched telegram sends addressed to another client, to IVPClientProxy's connect and disconnect
 * methods.
 */
using System.Collections.Generic;
using Pelnolia.Diagnostic.Server.Contract.Types;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Server.Adapter.Interface
{
    public interface IVPClientCommunicationProxy : IVPClientProxy
    {
        void SendData(VPDiagnosticTraceTelegram messageUnit);
        void SendDataToFriendlyClient(VPClientTelegram unit, VPDiagnosticClientInfo targetClient);
        void SendDataToFriendlyClient(List<VPClientTelegram> messages, VPDiagnosticClientInfo targetClient);
 
    }
}
