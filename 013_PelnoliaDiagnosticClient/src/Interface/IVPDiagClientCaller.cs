using Pelnolia.Diagnostic.Server.Adapter.Interface;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Client.Interface
{
    /// <summary>
    /// VPDiagnostic Communication Server Caller
    /// </summary>
    public interface IVPDiagClientCaller
    {
        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>The proxy.</value>
        IVPClientProxy Proxy { get; }

        /// <summary>
        /// Sends the data.
        /// </summary>
        /// <param name="data">The data.</param>
        bool SendData(IVPDiagnosticTraceTelegram data);

        /// <summary>
        /// Sends the message to client.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="clientInfo">The client information.</param>
        bool SendMessageToClient(IVPTraceTelegram message, IVPClientInfo clientInfo);
    }
}
