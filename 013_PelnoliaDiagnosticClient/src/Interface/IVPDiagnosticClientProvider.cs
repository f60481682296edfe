using System;
using Pelnolia.Diagnostic.Client.Enumeration;
using Pelnolia.Diagnostic.Client.Interface;
using Pelnolia.Diagnostic.Server.Contract.Types;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Diagnostic.Client.Interface
{
    /// <summary>
    /// VPDiagnosticClient Interface
    /// </summary>
    public interface IVPDiagnosticClientProvider
    {
        /// <summary>
        /// Abnormal events occur
        /// </summary>
        event EventHandler<IVPException> Error;

        /// <summary>
        /// Communication Server infomation transmission event
        /// </summary>
        event EventHandler<VPDiagnosticServerInfo> ServerInfo;

        /// <summary>
        /// Information as the client.
        /// </summary>
        VPDiagnosticClientInfo ClientInfo { get; }

        /// <summary>
        /// Gets trace level value
        /// </summary>
        EVPTraceLevel TraceLevel { get; }

        /// <summary>
        /// Gets connected (to Server) status.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// ConnectToServer
        /// </summary>
        bool ConnectToServer();

        /// <summary>
        /// DisConnectFromServer
        /// </summary>
        bool DisConnectFromServer();

        /// <summary>
        /// Create telegram with io interface.
        /// </summary>
        /// <param name="telegramType">Telegram type to create</param>
        /// <returns>telegram interface</returns>
        IVPTraceTelegram CreateTelegram(EVPTelegramTypeEnum telegramType);

        /// <summary>
        /// VPDiagnosticClient Intializer.
        /// </summary>
        /// <param name="diagnosticClientInfo">VDiagnosticClientInfo if you want to(for receive clientapp startup parameter)</param>
        void Intialize(IVPClientInfo diagnosticClientInfo);

        /// <summary>
        /// Transmit to client information.
        /// </summary>
        /// <param name="clientTraceTelegram">telegram interface</param>
        /// <param name="targetClient">target client</param>
        /// <returns>success transmission</returns>
        bool TransmitClientInfo(IVPTraceTelegram clientTraceTelegram, IVPClientInfo targetClient);

        /// <summary>
        /// Transmit to client for diagnostic data telegram.
        /// </summary>
        /// <param name="diagnosticTraceTelegram">telegram interface</param>
        /// <returns>success transmission</returns>
        bool TransmitData(IVPDiagnosticTraceTelegram diagnosticTraceTelegram);
    }
}
