/*
 * Caller built for EVPCallerTypes.OnlineController. The constructor requests a CommunicationServer
 * proxy from the proxy factory and keeps it only if it implements IVPClientCommunicationProxy. The
 * send methods pass the work to the VPDiagnosticProxyExtension helpers, which check the telegram
 * types and perform the send.
 */
using Pelnolia.Diagnostic.Client.Interface;
using Pelnolia.Diagnostic.Server.Adapter.Enumeration;
using Pelnolia.Diagnostic.Server.Adapter.Factory;
using Pelnolia.Diagnostic.Server.Adapter.Interface;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Client.Implement
{
    internal class VPDiagClientCallerOnlineController : VPDiagClientCallerBase
    {
        private IVPClientCommunicationProxy MyProxy => Proxy as IVPClientCommunicationProxy;

        public VPDiagClientCallerOnlineController()
        {
            Proxy = VPClientProxyFactory.Instance().CreateProxy(EVPClientProxyType.CommunicationServer) as IVPClientCommunicationProxy;
        }

        #region Overrides of VPDiagClientCallerBase

        /// <inheritdoc />
        public override bool SendData(IVPDiagnosticTraceTelegram data)
        {
            return MyProxy?.SendDiagnosticData(data) ?? false;
        }

        /// <inheritdoc />
        public override bool SendMessageToClient(IVPTraceTelegram message, IVPClientInfo clientInfo)
        {
            // If the proxy was not obtained, this returns false without contacting any client.
            return MyProxy?.SendClientMessage(message, clientInfo) ?? false;
        }

        #endregion
    }
}
