using Pelnolia.Diagnostic.Server.Contract.Types;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;
using Pelnolia.Diagnostic.Server.Adapter.Interface;
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.Diagnostic.Server.Adapter {
    /// <summary>
    /// Bridges the host to the diagnostics adapter. Outgoing calls report failures to the host
    /// instead of throwing, and incoming callbacks are forwarded unchanged.
    /// </summary>
    public class VPClientCommunicationProxy :
        IVPClientCommunicationProxy, IVPClientCommunicationCallbackProxy {
        /// <summary>
        /// VPDiagnosticClientAdapter created in code
        /// </summary>
        private VPDiagnosticClientAdapter _diagClientAdapter;

        /// <summary>
        /// client(host) in pelnolia.diag.server
        /// </summary>
        private IVPDiagnosticClient _adapterClientContext;

        public VPDiagnosticClientInfo ClientInfo {
            // This is null until Connect has supplied a host.
            get { return _adapterClientContext?.ClientInfo; }
        }

        public VPClientCommunicationProxy() {
            // The handler reads the host when an error is raised, so it reports to whichever host
            // the latest Connect set. Errors that are not IVPException reach the host as null.
            _adapterErrorDelegate = (sender, args) => {
                _adapterClientContext.OnAdapterError(args.ExceptionObject as IVPException);
            };
            _diagClientAdapter = new VPDiagnosticClientAdapter();
            _diagClientAdapter.AdapterError += _adapterErrorDelegate;
        }

        ~VPClientCommunicationProxy() {
            Dispose(false);
        }

        protected void Dispose(bool disposing) {
            if (_disposed == false) {
                // The finalizer path (disposing false) touches no managed objects and only sets
                // the flag.
                if (disposing) {
                    // The handler is detached and the adapter disconnected whenever an adapter
                    // exists. The reference is dropped either way, so later calls become no-ops
                    // and IsConnected returns false.
                    if (_diagClientAdapter != null) {
                        _diagClientAdapter.AdapterError -= _adapterErrorDelegate;
                        _diagClientAdapter.DisConnect();
                    }
                    _diagClientAdapter = null;
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// connected OR not
        /// </summary>
        public bool IsConnected {
            get { return _diagClientAdapter?.IsConnected ?? false; }
        }

        /// <summary>
        /// connect
        /// </summary>
        public void Connect(IVPDiagnosticClient adapterClientContext) {
            // The host is stored before connecting so that callbacks through this proxy already
            // find it.
            _adapterClientContext = adapterClientContext;
            _diagClientAdapter?.Connect(this);
        }

        /// <summary>
        /// close connect
        /// </summary>
        public void DisConnect() {
            try {
                _diagClientAdapter?.DisConnect();
            } catch (Exception errorMsg) {
                _adapterClientContext?.OnAdapterError(new VPSystemException(this, "::DisConnect", "DisConnect: " + errorMsg.Message));
            }
        }

        /// <summary>
        /// send msg to server
        /// </summary>
        public void SendData(VPDiagnosticTraceTelegram messageUnit) {
            try {
                _diagClientAdapter?.SendData(messageUnit);
            } catch (Exception errorMsg) {
                // The message is prefixed with the method name, for example "SendData: " followed
                // by the original message.
                _adapterClientContext?.OnAdapterError(new VPSystemException(this, "::SendData", "SendData: " + errorMsg.Message));
            }
        }

        /// <summary>
        /// Send To Client
        /// </summary>
        public void SendDataToFriendlyClient(VPClientTelegram unit, VPDiagnosticClientInfo targetClient) {
            try {
                _diagClientAdapter?.SendDataToFriendlyClient(unit, targetClient);
            } catch (Exception errorMsg) {
                _adapterClientContext?.OnAdapterError(new VPSystemException(this, "::SendDataToFriendlyClient",
                        "SendDataToFriendlyClient: " + errorMsg.Message));
            }
        }

        /// <summary>
        /// Send To Client
        /// </summary>
        public void SendDataToFriendlyClient(List<VPClientTelegram> messages, VPDiagnosticClientInfo targetClient) {
            try {
                _diagClientAdapter?.SendDataToFriendlyClient(messages, targetClient);
            } catch (Exception errorMsg) {
                _adapterClientContext?.OnAdapterError(new VPSystemException(this, "::SendDataToFriendlyClient",
                        "SendDataToFriendlyClient: " + errorMsg.Message));
            }
        }

        /// <summary>
        /// Set Level from agent
        /// </summary>
        public void OnSetTraceLevel(byte traceLevel) {
            // Callbacks arriving before Connect has set a host are dropped.
            _adapterClientContext?.SetTraceLevel(traceLevel);
        }

        /// <summary>
        /// Receive from Client
        /// </summary>
        public void OnReceiveInfoFromClient(VPClientTelegram client) {
            _adapterClientContext?.OnReceiveFromClient(client);
        }

        /// <summary>
        /// one time for many(array)
        /// </summary>
        public void OnReceiveInfosFromClient(List<VPClientTelegram> messages) {
            _adapterClientContext?.OnReceiveFromClient(messages);
        }

        /// <summary>
        /// Receive from Server
        /// </summary>
        public void OnReceiveInfoFromServer(VPDiagnosticServerInfo serverInfo) {
            _adapterClientContext?.OnReceiveFromServer(serverInfo);
        }

        /// <summary>
        /// Receive List of Clients with Canaul( CHannel, same as GroupName, same as BaseName)
        /// </summary>
        public void OnHostClientList(List<VPDiagnosticClientInfo> friendlyClients) {
            _adapterClientContext?.HostClientList(friendlyClients);
        }

        public void Dispose() {
            Dispose(true);
            // Dispose already ran, so the finalizer would only repeat it.
            GC.SuppressFinalize(this);
        }
        #region 字段

        private bool _disposed = false;

        /// <summary>
        /// ADAPTER error handler
        /// </summary>
        private EventHandler<UnhandledExceptionEventArgs> _adapterErrorDelegate;

        #endregion
    }
}
