/*
 * Connects a client to the diagnostic server over a WCF duplex channel and relays traffic both
 * ways: outgoing sends go through the server proxy, and the server's callbacks, which land on this
 * class, are passed to the IVPClientCommunicationCallbackProxy given to Connect. Connect stores
 * that context, creates a 10-second reconnect timer and opens the channel; when the channel's
 * Opened event fires, the adapter registers with the server and counts as connected. A faulted
 * channel or a failure state reported by the server aborts the proxy and starts the timer, whose
 * ticks call TryConnect until an open succeeds. Failures while opening, tearing down or sending
 * trace data are caught and reported through AdapterError.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Pelnolia.Diagnostic.Server.Adapter.Interface;
using Pelnolia.Diagnostic.Server.Contract;
using Pelnolia.Diagnostic.Server.Contract.Types;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Diagnostic.Server.Adapter
{
    public class VPDiagnosticClientAdapter: IVPCommunicationDiagnosticCallbackService
    {
        /// <summary>
        /// Receives each caught failure as a non-terminating VPSystemException whose message names
        /// the failing step; it can also fire from TimerTick, on the reconnect timer's loop.
        /// </summary>
        public event EventHandler<UnhandledExceptionEventArgs> AdapterError;
        protected virtual void OnAdapterError(UnhandledExceptionEventArgs e)
        {
            AdapterError?.Invoke(this, e);
        }
        private UnhandledExceptionEventArgs CreateInternalException(string message)
        {
            return new UnhandledExceptionEventArgs(new Pelnolia.VPSystem.VPException.VPSystemException(this, nameof(CreateInternalException), message), false);
        }
        /// <summary>
        /// Reused across reconnects; OpenDiagnosticServerDuplexChannel only builds a new one when
        /// it is null, Faulted or Closed.
        /// </summary>
        private DuplexChannelFactory<IVPCommunicationDiagnosticService> _diagServerChannelFactory;
        /// <summary>
        /// Das Proxy des Diagnose-Servers
        /// </summary>
        private IVPCommunicationDiagnosticService _diagServerProxy;
        /// <summary>
        /// Created in Connect, started by AbortProxy(true), stopped once a channel opens and
        /// registers, and stopped by DisConnect.
        /// </summary>
        private VPNoneUiTimer _reconnectTimer;
        /// <summary>
        /// Static Info des Clients für die Kommunikation mit dem Server
        /// </summary>
        private VPDiagnosticClientInfo _diagnosticClientInfo;
        /// <summary>
        /// Referenz des Client-Proxy, über welchem diese Klasse Aufrufe und Nachrichten erhalten wird
        /// </summary>
        private IVPClientCommunicationCallbackProxy _adapterClientContext;
        /// <summary>
        /// True only while DisConnect runs, so AbortProxy triggered during teardown does not
        /// restart the reconnect timer.
        /// </summary>
        private bool _isDisConnecting;

        /// <summary>
        /// Set true only after the server-side Connect succeeds in OnProxyChannelOpened; the send
        /// methods check it before using the proxy.
        /// </summary>
        public bool IsConnected { get; private set; }

        private void OpenDiagnosticServerDuplexChannel()
        {
            try
            {
                // A faulted or closed factory cannot create channels, so it is replaced;
                // CleanUpProxyChannel closes the factory, so the first open after DisConnect also
                // builds a new one.
                if (_diagServerChannelFactory == null
                                          || _diagServerChannelFactory.State == CommunicationState.Faulted
                                          || _diagServerChannelFactory.State == CommunicationState.Closed)
                {
                    InstanceContext context = new InstanceContext(this);
                    // The InstanceContext wraps this adapter so server callbacks arrive on its
                    // callback-service methods; the named endpoint has to exist in the WCF client
                    // configuration.
                    _diagServerChannelFactory = new DuplexChannelFactory<IVPCommunicationDiagnosticService>(context, "VPCommunicationDiagnosticServiceEndpoint");
                }
                _diagServerProxy = _diagServerChannelFactory.CreateChannel();
                IClientChannel clientProxyChannel = _diagServerProxy as IClientChannel;
                if (clientProxyChannel != null)
                {
                    // Each server call may take up to 20 seconds; opening the channel waits at
                    // most 5 seconds.
                    clientProxyChannel.OperationTimeout = TimeSpan.FromSeconds(20);
                    // Handlers are attached before Open so the Opened event reaches
                    // OnProxyChannelOpened; AbortProxy detaches them again.
                    clientProxyChannel.Faulted += OnProxyChannelFaulted;
                    clientProxyChannel.Opened += OnProxyChannelOpened;
                    clientProxyChannel.Closed += OnProxyChannelClosed;
                    // Open is synchronous and raises Opened before it returns, so the server
                    // registration runs inside this call.
                    clientProxyChannel.Open(new TimeSpan(0,0,5));
                } 
            }
            catch (EndpointNotFoundException)
            {
                OnAdapterError(CreateInternalException("OpenDiagnosticServerDuplexChannel: Der Diagnose Server ist z.Z. nicht erreichbar!"));
            }
            catch (Exception e)
            {
                OnAdapterError(CreateInternalException($"OpenDiagnosticServerDuplexChannel: [{e.GetType().Name}] " + e.Message));
            }
        }
        
        /// <summary>
        /// Verbindung zum Diagnose-Server herstellen mit anmelden
        /// </summary>
        public void Connect(IVPClientCommunicationCallbackProxy adapterClientContext)
        {
            _adapterClientContext = adapterClientContext;
            _diagnosticClientInfo = adapterClientContext?.ClientInfo;
            // The timer is only created here, not started; it runs once a fault or a failed server
            // state calls AbortProxy(true).
            _reconnectTimer = new VPNoneUiTimer(TimerTick) { Interval = TimeSpan.FromSeconds(10) };
            OpenDiagnosticServerDuplexChannel();
        }

        /// <summary>
        /// Verbindung zum Diagnose-Server wieder herstellen, falls nicht vorhanden
        /// </summary>
        public void TryConnect()
        {
            try
            {
                var clientProxyChannel = _diagServerProxy as IClientChannel;
                // Skips the open while the factory is still opening or the current channel is
                // opened or opening, so a timer tick during a slow open does not create a second
                // channel.
                if (_diagServerChannelFactory.State == CommunicationState.Opening
                    || (clientProxyChannel != null 
                        && (clientProxyChannel.State == CommunicationState.Opened 
                        || clientProxyChannel.State == CommunicationState.Opening)))
                {                   
                    return;
                }
                OpenDiagnosticServerDuplexChannel();
            }
            catch (Exception e)
            {
                OnAdapterError(CreateInternalException("TryConnect: " + e.Message));
            }           
        }
        /// <summary>
        /// Verbindung zum Diagnose-Server lösen oder abmelden
        /// </summary>
        public void DisConnect()
        {
            try
            {
                // Set first so any AbortProxy reached during teardown leaves the timer stopped.
                _isDisConnecting = true;
                // Stopping the timer before teardown keeps a tick from reopening the channel
                // midway.
                _reconnectTimer?.Stop();
                IsConnected = false;
                if (_diagServerProxy == null)
                { 
                    // No proxy means nothing to deregister; the finally still clears the flag.
                    return;
                }
                try
                {
                    try
                    {
                        // Deregisters with the stored client info; the finally runs cleanup even
                        // if this call fails, for example on a faulted channel, and the outer
                        // catch reports the failure.
                        _diagServerProxy.Disconnect(_diagnosticClientInfo);
                    }
                    finally
                    {
                        CleanUpProxyChannel();
                    }
                }
                catch (Exception e)
                {
                    OnAdapterError(CreateInternalException("DisConnect: " + e.Message));
                }
            }
            finally
            {
                // Cleared again so later faults can restart automatic reconnection.
                _isDisConnecting = false;
            }
        }

        private void OnProxyChannelOpened(object sender, EventArgs e)
        {
            try
            {
                // The channel is open but the server does not know the client yet; only after this
                // call succeeds does the adapter count as connected and the reconnect cycle end.
                _diagServerProxy.Connect(_diagnosticClientInfo);
                IsConnected = true;
                _reconnectTimer.Stop();
            }
            catch (Exception exception)
            {
                OnAdapterError(CreateInternalException("OnProxyChannelFaulted: Open proxy channel is faulted! (" + exception.Message + ")"));
            }
        }

        private void OnProxyChannelFaulted(object sender, EventArgs e)
        {
            try
            {
                // sender is the channel that faulted; after aborting it, AbortProxy(true) detaches
                // the handlers from the stored proxy and starts the reconnect timer unless
                // DisConnect is running.
                if (sender is IChannel channel)
                {
                    channel.Abort();
                    channel.Close();
                }

                AbortProxy(true);
            }
            finally
            {
                // In the finally so the adapter is marked disconnected and the error is raised
                // even if aborting throws.
                IsConnected = false;
                OnAdapterError(CreateInternalException("OnProxyChannelFaulted: Open proxy channel is faulted!"));
            }
        }

        /// <summary>
        /// Subscribed but empty; teardown is driven by the fault handler and DisConnect.
        /// </summary>
        private void OnProxyChannelClosed(object sender, EventArgs e)
        {           
        }

        /// <summary>
        /// Den Proxy Kommunikationskanal schliessen
        /// </summary>
        private void CleanUpProxyChannel()
        {
            try
            {
                // The factory is closed only from the Opened state; AbortProxy(false) then
                // detaches the handlers without scheduling a reconnect.
                if (_diagServerChannelFactory.State == CommunicationState.Opened)
                {
                    _diagServerChannelFactory.Close();
                }
                AbortProxy(false);
            }
            catch (Exception e)
            {
                OnAdapterError(CreateInternalException("CleanUpProxyChannel: " + e.Message));
            }
            // Runs even after an error, so sends stop and the next open creates a fresh proxy.
            _diagServerProxy = null;
            IsConnected = false;
        }

        /// <summary>
        /// isAutoReconnect decides whether the reconnect timer starts once the channel is torn
        /// down.
        /// </summary>
        private void AbortProxy(bool isAutoReconnect)
        {
            try
            {
                if (_diagServerProxy is IClientChannel clientProxyChannel)
                {
                    clientProxyChannel.Abort();
                    clientProxyChannel.Close();
                    clientProxyChannel.Faulted -= OnProxyChannelFaulted;
                    clientProxyChannel.Opened -= OnProxyChannelOpened;
                    clientProxyChannel.Closed -= OnProxyChannelClosed;
                }
            }
            catch (Exception e)
            {
                OnAdapterError(CreateInternalException("AbortProxy: " + e.Message));
            }
            finally
            {
                // Fault during normal use: !false & true starts the timer; cleanup passes false,
                // and during DisConnect the flag is true, so neither starts it.
                if (!_isDisConnecting & isAutoReconnect)
                { 
                    _reconnectTimer.Start();
                }
            }
        }

        /// <summary>
        /// Called on every timer interval; TryConnect returns at once while a channel is opening or
        /// open.
        /// </summary>
        private void TimerTick()
        {
            TryConnect();
        }

        /// <summary>
        /// Client widerspiegeln
        /// </summary>
        public void SendData(VPDiagnosticTraceTelegram messageUnit)
        {
            // When not connected the telegram is dropped without error.
            if (IsConnected)
            {
                try
                {
                    _diagServerProxy.Transmission(messageUnit);
                }
                catch (Exception e)
                {
                    OnAdapterError(CreateInternalException("SendData: " + e.Message));
                }
            }           
        }

        /// <summary>
        /// Unlike SendData, exceptions here are not caught and reach the caller; the list overload
        /// below behaves the same.
        /// </summary>
        public void SendDataToFriendlyClient(VPClientTelegram unit, VPDiagnosticClientInfo targetClient)
        {
            if (IsConnected)
            {
                _diagServerProxy.TransmitInfoToClient(unit, targetClient);
            }
        }
        public void SendDataToFriendlyClient(List<VPClientTelegram> messages, VPDiagnosticClientInfo targetClient)
        {
            if (IsConnected)
            {
                _diagServerProxy.TransmitInfosToClient(messages, targetClient);
            }
        }

        /// <summary>
        /// Server callbacks from here on go to the context given to Connect; with a null context
        /// they are ignored.
        /// </summary>
        public void SetTraceLevel(byte traceLevel)
        {
            _adapterClientContext?.OnSetTraceLevel(traceLevel);
        }

        public void ReceiveInfoFromClient(VPClientTelegram client)
        {
            _adapterClientContext?.OnReceiveInfoFromClient(client);
        }

        public void ReceiveInfosFromClient(List<VPClientTelegram> messages)
        {
            _adapterClientContext?.OnReceiveInfosFromClient(messages);
        }

        /// <summary>
        /// Null info is ignored; Active and Unknown are only passed on, the failure states tear the
        /// proxy down and start reconnecting before passing the info on, and any other state
        /// throws.
        /// </summary>
        public void ReceiveInfoFromServer(VPDiagnosticServerInfo serverInfo)
        {
            if (serverInfo == null)
            {
                return;
            }
            switch (serverInfo.ServerState)
            {
                case Contract.Types.Enumeration.EVPDiagnosticServerStateEnum.Active:
                case Contract.Types.Enumeration.EVPDiagnosticServerStateEnum.Unknown:
                    _adapterClientContext.OnReceiveInfoFromServer(serverInfo);
                    break;
                case Contract.Types.Enumeration.EVPDiagnosticServerStateEnum.Failure:
                case Contract.Types.Enumeration.EVPDiagnosticServerStateEnum.Failure_Ping_SCL:
                case Contract.Types.Enumeration.EVPDiagnosticServerStateEnum.Failure_No_TraceConnection:
                    // Cleared before AbortProxy so sends stop at once; AbortProxy(true) starts the
                    // timer unless DisConnect is running.
                    IsConnected = false;
                    AbortProxy(true);
                    _adapterClientContext.OnReceiveInfoFromServer(serverInfo);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Passes the server's list of clients that can be addressed with SendDataToFriendlyClient.
        /// </summary>
        public void HostClientList(List<VPDiagnosticClientInfo> friendlyClients)
        {
            _adapterClientContext?.OnHostClientList(friendlyClients);
        }
    }
}
