using Pelnolia.Diagnostic.Client.Interface;
using Pelnolia.Diagnostic.Server.Adapter.Interface;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Client.Implement
{
    /// <summary>
    /// VPDiagnostic Client Caller Base Class.
    /// </summary>
    public abstract class VPDiagClientCallerBase : IVPDiagClientCaller
    {
        #region Implementation of IVPDiagClientCaller

        /// <summary>
        /// Client Proxy
        /// </summary>
        public IVPClientProxy Proxy { get; protected set; }

        /// <inheritdoc />
        public abstract bool SendData(IVPDiagnosticTraceTelegram data);

        /// <inheritdoc />
        public abstract bool SendMessageToClient(IVPTraceTelegram message, IVPClientInfo clientInfo);

        #endregion
    }
}
