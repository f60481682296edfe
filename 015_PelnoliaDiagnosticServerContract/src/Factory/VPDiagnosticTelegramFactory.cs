/*
 * Maps a telegram type to a new trace telegram object. Callers reach one shared factory through
 * Instance, which returns VPSingleton's instance for this class, and the private constructor keeps
 * other classes from using new on it. CreateDataInstance builds through CreateTelegramInstance and
 * then sets the client info on the result. Both methods give a fresh object on each call.
 */
using System;
using Pelnolia.Diagnostic.Server.Contract.Types.Controller;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;
using Pelnolia.Diagnostic.Server.Contract.Types.Server;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Factory
{
    public class VPDiagnosticTelegramFactory
    {
        public static VPDiagnosticTelegramFactory Instance()
        {
            return VPSingleton<VPDiagnosticTelegramFactory>.Instance;
        }
        private VPDiagnosticTelegramFactory()
        {
        }

        /// <summary>
        /// Types with no case, DiagCommands among them, and integers cast outside the enum reach
        /// default and throw ArgumentOutOfRangeException naming the parameter and value.
        /// </summary>
        public IVPTraceTelegram CreateTelegramInstance(EVPTelegramTypeEnum type)
        {
            switch (type)
            {
                // UnSpecified falls through, so it yields the same user-defined telegram as
                // UserDefine.
                case EVPTelegramTypeEnum.UnSpecified:
                case EVPTelegramTypeEnum.UserDefine:
                    return new VPDiagnosticTraceComUserDefinedTelegram();
                case EVPTelegramTypeEnum.ClientToClient:
                    return new VPClientTelegram();
                case EVPTelegramTypeEnum.SrvRuntime:
                    return new VPDiagnosticComSrvRuntimeData();
                case EVPTelegramTypeEnum.SrvDevice:
                    return new VPDiagnosticComSrvDeviceTelegram();
                case EVPTelegramTypeEnum.SrvClients:
                    return new VPDiagnosticTraceComSrvClientTelegram();
                case EVPTelegramTypeEnum.SrvJobs:
                    return new VPDiagnosticTraceComSrvJobTelegram();
                case EVPTelegramTypeEnum.SrvTelegramRequest:
                    return new VPDiagnosticTraceComSrvTelegramRequestTelegram();
                case EVPTelegramTypeEnum.SrvTelegramAnswer:
                    return new VPDiagnosticTraceComSrvTelegramAnswerTelegram();
                // RecievedLog shares this value and lands here.
                case EVPTelegramTypeEnum.CtrlRuntime:
                    return new VPDiagnosticTraceComControllerRuntimeTelegram();
                case EVPTelegramTypeEnum.CtrlTelegramRequest:
                    return new VPDiagnosticTraceComControllerTelegramRequestTelegram();
                case EVPTelegramTypeEnum.CtrlTelegramReceive:
                    return new VPDiagnosticTraceComControllerTelegramAnswerTelegram();
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// An unknown type throws before ClientInfo is touched. Otherwise clientInfo is handed to
        /// the telegram's ClientInfo setter as given.
        /// </summary>
        public IVPTraceTelegram CreateDataInstance(EVPTelegramTypeEnum type, VPDiagnosticClientInfo clientInfo)
        {
            IVPTraceTelegram result = CreateTelegramInstance(type);
            if (result != null)
            { result.ClientInfo = clientInfo; }
            return result;
        }
    }
}
