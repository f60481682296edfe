using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Pelnolia.Diagnostic.Client.Implement;
using Pelnolia.Diagnostic.Client.Interface;
using Pelnolia.Diagnostic.Server.Contract.Types;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
using Pelnolia.Diagnostic.Server.Contract.Types.Factory;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Diagnostic.Client
{
    /// <summary>
    /// A client diagnostic provider which can be implemented in other applications
    /// </summary>
    public abstract class VPDiagnosticClientProviderBase : IVPDiagnosticClientProvider, IVPDiagnosticClient
    {
        #region Private Fields

        /// <summary>
        /// Used to stop cyclic worker(s)
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Initializes the DiagnosticClientProvider for usage
        /// </summary>
        /// <param name="diagnosticClientInfo">Informations to setup diagnostic client with still used diagnostic server</param>
        public abstract void Intialize(IVPClientInfo diagnosticClientInfo);

        #endregion Private Fields

        #region Events

        public event EventHandler<VPDiagnosticServerInfo> ServerInfo;

        /// <summary>
        /// Raises the <see cref="ServerInfo"/> event.
        /// </summary>
        /// <param name="serverInfo"></param>
        protected virtual void OnServerInfo(VPDiagnosticServerInfo serverInfo)
        {
            // With no subscribers nothing is raised and the info is discarded.
            ServerInfo?.Invoke(this, serverInfo);
        }

        public event EventHandler<IVPException> Error;

        /// <summary>
        /// Raises the <see cref="Error"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnError(IVPException e)
        {
            // With no subscribers the error is silently discarded.
            Error?.Invoke(this, e);
        }

        #endregion Events

        #region Protected Properties

        /// <summary>
        /// Used to store all pending sendable telegrams which should be send by client to diagnostic server
        /// </summary>
        protected ConcurrentQueue<IVPDiagnosticTraceTelegram> TelegramQueue { get; }

        protected VPDiagnosticBridge Bridge { get; set; }

        /// <summary>
        /// Situation where it's know that diagnostic server was initialized
        /// </summary>
        protected bool IsInitialized => Bridge?.Caller?.Proxy != null;

        #endregion Protected Properties

        #region Public Properties

        /// <summary>
        /// Gets the current trace level
        /// </summary>
        public Pelnolia.VPSystem.VPTypes.Enumeration.EVPTraceLevel TraceLevel { get; protected set; }

        /// <summary>
        /// Property which mentions the client connection status on client endpoint view
        /// </summary>
        public bool IsConnected => IsInitialized && Bridge?.Caller?.Proxy?.IsConnected == true;

        #endregion Public Properties

        protected VPDiagnosticClientProviderBase()
        {
            // The queue exists from construction, so telegrams can be queued before Intialize or
            // ConnectToServer.
            TelegramQueue = new ConcurrentQueue<IVPDiagnosticTraceTelegram>();
        }

        #region Private Functions

        /// <summary>
        /// A worker which should provider all messages which should be send in time-interval to server.
        /// </summary>
        /// <param name="cancellation"></param>
        private void CyclicTelegramWorker(CancellationToken cancellation)
        {
            // The field token is captured once when the worker starts, so a later ConnectToServer
            // that replaces the field does not stop this worker; only cancelling the source it
            // started with does.
            CancellationTokenSource combiledCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(_cancellationTokenSource.Token, cancellation);
            while (!combiledCancellationToken.Token.IsCancellationRequested)
            {
                try
                {
                    // While disconnected, telegrams stay queued and the pause below runs.
                    if (!IsConnected)
                        continue;

                    // An empty queue still reaches the finally block, which pauses 100 ms before
                    // polling again.
                    if (!TelegramQueue.TryDequeue(out IVPDiagnosticTraceTelegram cacheElement))
                        continue;

                    // A null telegram from TransmitData is dequeued and dropped without an error.
                    if (cacheElement != null)
                    {
                        // A failed send is reported but the telegram is not put back, so it is
                        // lost.
                        if (!Bridge.Caller.SendData(cacheElement))
                        {
                            OnAdapterError(new VPSystemException(this, "::CyclicTelegramWorker", "Error: Diagnostic telegramm was'nt send to server."));
                            continue;
                        }
                    }
                }
                catch (OperationCanceledException) { }
                catch (Exception e)
                {
                    // Errors are raised on the worker thread, so Error handlers run there and not
                    // on the caller's thread.
                    OnAdapterError(new VPSystemException(this, "::CyclicTelegramWorker", "Error: Client message telegramm was'nt send to server. (" + e.Message + ")"));
                }
                finally
                {
                    // The loop pauses when nothing is left or no server is connected, so a
                    // backlog is sent back to back.
                    if (TelegramQueue.Count == 0 || !IsConnected)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            //Important: provide that there is no data in the client side after reconnect between to server!
            while (TelegramQueue.TryDequeue(out _)) { }
        }

        #endregion Private Functions

        #region Public Functions

        /// <summary>
        /// Creates a new diagnostic telegram based on <see cref="VPDiagnosticClientInfo"/> as sender data
        /// </summary>
        /// <param name="telegramType">Type of the telegram</param>
        /// <returns></returns>
        public IVPTraceTelegram CreateTelegram(EVPTelegramTypeEnum telegramType)
        {
            return VPDiagnosticTelegramFactory.Instance().CreateDataInstance(telegramType, ClientInfo);
        }

        /// <summary>
        /// Connect the client with the still initialized diagnostic client provider
        /// </summary>
        public bool ConnectToServer()
        {
            // A second call while connected returns false and does not start a second worker.
            if (IsInitialized && !IsConnected)
            {
                Bridge.Caller.Proxy.Connect(this);
                // This must be assigned before the worker starts, because the worker reads this
                // field on entry and would fail on null.
                _cancellationTokenSource = new CancellationTokenSource();
                VPThreadProvider.Instance.StartLongRunTaskObserved(CyclicTelegramWorker);
                return true;
            }
            //returns if client wasn't initialized or server is already connected!
            return false;
        }

        /// <summary>
        /// Disconnect the client with the still initialized diagnostic client provider
        /// </summary>
        public bool DisConnectFromServer()
        {
            // Cancel runs even when not initialized. The worker sees it at its next loop check,
            // after at most one 100 ms pause, and then clears the queue, so telegrams still queued
            // at disconnect are dropped.
            _cancellationTokenSource?.Cancel();
            if (IsInitialized)
            {
                //* Situation where another instance of the client was already opened and closed
                Bridge.Caller.Proxy.DisConnect();
                Bridge.Caller.Proxy.Dispose();
                return true;
            }
            //* returns if client wasn't initialized or server is already disconnected!
            return false;
        }

        /// <summary>
        /// Send diagnostic data to diagnostic server
        /// </summary>
        /// <param name="diagnosticTraceTelegram">Trace telegram with diagnostic data should be send to diagnostic server</param>
        public virtual bool TransmitData(IVPDiagnosticTraceTelegram diagnosticTraceTelegram)
        {
            // True means queued, not delivered. Telegrams queued before connecting stay until a
            // worker runs; send failures show up later through Error.
            TelegramQueue.Enqueue(diagnosticTraceTelegram);
            return true;
        }

        /// <summary>
        /// Tansmit client informations to another client at same diagnostic server
        /// </summary>
        /// <param name="clientTraceTelegram">Trace telegram with relevant client information data should be send to client</param>
        /// <param name="targetClient">Target client info</param>
        public virtual bool TransmitClientInfo(IVPTraceTelegram clientTraceTelegram, IVPClientInfo targetClient)
        {
            // Returns false only when not initialized or not connected; a failed send still
            // returns true and is reported through Error.
            if (IsInitialized && Bridge.Caller.Proxy.IsConnected)
            {
                if (!Bridge.Caller.SendMessageToClient(clientTraceTelegram, targetClient))
                {
                    OnAdapterError(new VPSystemException(this, "::TransmitClientInfo", "Error: Client message telegramm was'nt send to server."));
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion Public Functions

        #region IVPDiagnosticClient Members

        public VPDiagnosticClientInfo ClientInfo { get; protected set; }

        /// <summary>
        /// Gets informations about client from diagnostic server and store in local property;
        /// Situation where diagnostic server send this data
        /// </summary>
        /// <param name="traceLevel"></param>
        public void SetTraceLevel(byte traceLevel)
        {
            // The byte is cast without a range check, so a value that names no enum member is
            // stored as it is.
            TraceLevel = (Pelnolia.VPSystem.VPTypes.Enumeration.EVPTraceLevel)traceLevel;

            // Subscribers learn of the new level through ServerInfo, the same event used for other
            // server data.
            VPDiagnosticServerInfo diagnosticServerInfo = new VPDiagnosticServerInfo();
            diagnosticServerInfo.SetTraceLevel(traceLevel);
            OnServerInfo(diagnosticServerInfo);
        }

        /// <summary>
        /// Situation where diagnostic server send back informations about truncated file names
        /// </summary>
        /// <param name="serverInfo"></param>
        public void OnReceiveFromServer(VPDiagnosticServerInfo serverInfo)
        {
            OnServerInfo(serverInfo);
        }

        /// <param name="diagnosticData">Current received data from diagnostic server for client side</param>
        public void OnReceiveFromClient(VPClientTelegram diagnosticData)
        {
        }

        /// <param name="diagnosticDatas">Current received data from diagnostic server for client side</param>
        public void OnReceiveFromClient(List<VPClientTelegram> diagnosticDatas)
        {
        }

        /// <summary>
        /// Host client list which contains the clients which is connected to the same server
        /// </summary>
        /// <param name="friendlyClients">Currently connected client informations</param>
        public void HostClientList(List<VPDiagnosticClientInfo> friendlyClients)
        {
        }

        /// <summary>
        /// Source of the transmission exception between client side-endpoint and diagnostic-server
        /// </summary>
        public void OnAdapterError(Pelnolia.VPSystem.VPTypes.Interfaces.IVPException error)
        {
            OnError(error);
        }

        #endregion IVPDiagnosticClient Members
    }
}
