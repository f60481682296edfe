/*
 * Provider for the online-controller process; it differs from the communication-server provider
 * only in the caller type it hands to the bridge. Intialize copies the identity fields into a
 * fresh VPDiagnosticClientInfo and copies the trace level only from a VPDiagClientInfo argument.
 * It builds the bridge last, and repeated calls replace ClientInfo and Bridge.
 */
using System;
using Pelnolia.Diagnostic.Client.Implement;
using Pelnolia.Diagnostic.Server.Adapter.Enumeration;
using Pelnolia.Diagnostic.Server.Adapter.Factory;
using Pelnolia.Diagnostic.Server.Contract.Types;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Client
{
    /// <summary>
    /// OnlineController Process Version.
    /// </summary>
    public class VPDiagnosticClientProviderOnlineController
        : VPDiagnosticClientProviderBase
    {
        /// <inheritdoc />
        public override void Intialize(IVPClientInfo diagnosticClientInfo)
        {
            // A null argument throws here, before any state changes.
            ClientInfo = new VPDiagnosticClientInfo()
            {
                Id = diagnosticClientInfo.Id, 
                Name = diagnosticClientInfo.Name,
                Context = diagnosticClientInfo.Context,
                TypeName = diagnosticClientInfo.TypeName
            };

            if (diagnosticClientInfo is VPDiagClientInfo)
            {
                TraceLevel = ((VPDiagClientInfo)diagnosticClientInfo).TraceLevel;
                ClientInfo.TraceLevel = (byte)TraceLevel;
            }

            Bridge = new VPDiagnosticBridge(Enumeration.EVPCallerTypes.OnlineController);
        }
    }
}
