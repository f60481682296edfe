namespace EtherCATManager.Tests
{
    using System;
    using System.Collections.Generic;

    using Pelnolia.Diagnostic.Client;
    using Pelnolia.Diagnostic.Client.Enumeration;
    using Pelnolia.Diagnostic.Client.Implement;
    using Pelnolia.Diagnostic.Server.Contract.Types;
    using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    using Xunit;

    public class PelnoliaDiagnosticClientTests
    {
        [Fact]
        public void InitializeTakesIdentityAndTraceLevelIntoEveryTelegram()
        {
            var provider = new VPDiagnosticClientProviderOnlineController();
            var info = new VPDiagClientInfo { Name = "CPU 1", Context = "Station", TypeName = "Controller", TraceLevel = EVPTraceLevel.Warning };

            // Intialize is the member's name as spelled.
            provider.Intialize(info);
            var telegram = provider.CreateTelegram(EVPTelegramTypeEnum.CtrlRuntime);

            Assert.Equal(info.Id, provider.ClientInfo.Id);
            Assert.Equal(new[] { "CPU 1", "Station", "Controller" },
                new[] { provider.ClientInfo.Name, provider.ClientInfo.Context, provider.ClientInfo.TypeName });
            Assert.Equal(EVPTraceLevel.Warning, provider.TraceLevel);
            // The same trace level is kept as the enum and as a byte in the client info.
            Assert.Equal((byte)EVPTraceLevel.Warning, provider.ClientInfo.TraceLevel);
            // The telegram holds the provider's own client info object, so later changes reach it.
            Assert.Same(provider.ClientInfo, telegram.ClientInfo);
        }

        [Fact]
        public void InitializeWithForeignClientInfoKeepsTheDefaultTraceLevel()
        {
            var provider = new VPDiagnosticClientProviderComService();

            // Given a VPDiagnosticClientInfo rather than a VPDiagClientInfo, only the name is
            // taken; the trace level of 4 is ignored.
            provider.Intialize(new VPDiagnosticClientInfo { Name = "Service", TraceLevel = 4 });

            Assert.Equal("Service", provider.ClientInfo.Name);
            Assert.Equal(EVPTraceLevel.NoTrace, provider.TraceLevel);
            Assert.Equal((byte)2, provider.ClientInfo.TraceLevel);
        }

        [Fact]
        public void ConnectWithoutServerReportsErrorAndStaysDisconnected()
        {
            var provider = new VPDiagnosticClientProviderOnlineController();
            var errors = new List<IVPException>();
            provider.Error += (s, e) => errors.Add(e);

            // Before Intialize both connect and disconnect are refused.
            Assert.False(provider.ConnectToServer());
            Assert.False(provider.DisConnectFromServer());

            provider.Intialize(new VPDiagClientInfo { Name = "CPU 1" });
            try
            {
                // After Intialize, connecting without a server is accepted but ends disconnected,
                // with the failure reported through Error.
                Assert.True(provider.ConnectToServer());
                Assert.False(provider.IsConnected);
                Assert.NotEmpty(errors);
                Assert.False(provider.TransmitClientInfo(provider.CreateTelegram(EVPTelegramTypeEnum.ClientToClient), provider.ClientInfo));
            }
            finally
            {
                // Disconnect in finally, so a failed assertion does not leave the connect attempt
                // running.
                Assert.True(provider.DisConnectFromServer());
            }
        }

        [Fact]
        public void TraceLevelFromServerIsTakenAndPublished()
        {
            var provider = new VPDiagnosticClientProviderOnlineController();
            VPDiagnosticServerInfo published = null;
            // ServerInfo is raised when a trace level comes from the server.
            provider.ServerInfo += (s, e) => published = e;

            provider.SetTraceLevel((byte)EVPTraceLevel.Debug);

            Assert.Equal(EVPTraceLevel.Debug, provider.TraceLevel);
            Assert.True(published.HasTraceLevelChanged);
            Assert.Equal((byte)EVPTraceLevel.Debug, published.TraceLevel);
        }

        [Fact]
        public void UnknownCallerTypeIsRefused()
        {
            // Only defined caller types are accepted; 7 is outside the enum.
            Assert.Throws<ArgumentOutOfRangeException>(() => new VPDiagnosticBridge((EVPCallerTypes)7));
        }
    }
}
