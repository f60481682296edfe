namespace EtherCATManager.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    using Pelnolia.Diagnostic.Server.Adapter;
    using Pelnolia.Diagnostic.Server.Adapter.Enumeration;
    using Pelnolia.Diagnostic.Server.Adapter.Factory;
    using Pelnolia.Diagnostic.Server.Adapter.Interface;
    using Pelnolia.Diagnostic.Server.Contract.Types;
    using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
    using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    using Xunit;

    public class PelnoliaDiagnosticServerAdapterTests
    {
        /// <summary>
        /// Records every callback in arrival order so a test can compare the whole sequence;
        /// adapter errors go to their own list and never mix into that order.
        /// </summary>
        private class RecordingHost : IVPDiagnosticClient
        {
            public readonly List<object> Calls = new List<object>();
            public readonly List<IVPException> Errors = new List<IVPException>();
            public VPDiagnosticClientInfo ClientInfo { get; } = new VPDiagnosticClientInfo { Name = "Test host" };
            public void SetTraceLevel(byte traceLevel) => Calls.Add(traceLevel);
            public void OnReceiveFromServer(VPDiagnosticServerInfo serverInfo) => Calls.Add(serverInfo);
            public void OnReceiveFromClient(VPClientTelegram diagnosticData) => Calls.Add(diagnosticData);
            public void OnReceiveFromClient(List<VPClientTelegram> diagnosticDatas) => Calls.Add(diagnosticDatas);
            public void HostClientList(List<VPDiagnosticClientInfo> friendlyClients) => Calls.Add(friendlyClients);
            public void OnAdapterError(IVPException error) => Errors.Add(error);
        }

        [Fact]
        public void FactoryHandsOutTheCommunicationProxyAndNoneForTheUndefinedType()
        {
            Assert.IsType<VPClientCommunicationProxy>(VPClientProxyFactory.Instance().CreateProxy(EVPClientProxyType.CommunicationServer));
            // MoreToBeDefine has no proxy behind it, so the factory returns null for it instead of
            // throwing.
            Assert.Null(VPClientProxyFactory.Instance().CreateProxy(EVPClientProxyType.MoreToBeDefine));
        }

        [Fact]
        public void ConnectWithoutReachableServerReportsToHostInsteadOfThrowing()
        {
            var host = new RecordingHost();
            // The using block releases the proxy even when an assertion fails.
            using (var proxy = VPClientProxyFactory.Instance().CreateProxy(EVPClientProxyType.CommunicationServer))
            {
                // No server is expected to be reachable here. The failure must reach the host as
                // exactly one error, not as an exception out of Connect.
                proxy.Connect(host);

                Assert.False(proxy.IsConnected);
                Assert.NotNull(Assert.Single(host.Errors));
                proxy.DisConnect();
            }
        }

        [Fact]
        public void ServerCallbacksReachHostAndFailureStateDropsConnection()
        {
            var host = new RecordingHost();
            var proxy = new VPClientCommunicationProxy();
            proxy.Connect(host);
            var adapter = new VPDiagnosticClientAdapter();
            adapter.Connect(proxy);
            var failure = new VPDiagnosticServerInfo { ServerState = EVPDiagnosticServerStateEnum.Failure };
            try
            {
                adapter.SetTraceLevel(3);
                // A null server info is ignored. It adds nothing to Calls and does not disconnect.
                adapter.ReceiveInfoFromServer(null);
                adapter.ReceiveInfoFromServer(failure);

                // Only the trace level and the failure info reach the host, in call order, because
                // the null info left no entry.
                Assert.Equal(new object[] { (byte)3, failure }, host.Calls);
                Assert.False(adapter.IsConnected);
                // Once a Failure state has disconnected the adapter, any further server info is
                // refused with ArgumentOutOfRangeException.
                Assert.Throws<ArgumentOutOfRangeException>(() =>
                    adapter.ReceiveInfoFromServer(new VPDiagnosticServerInfo { ServerState = EVPDiagnosticServerStateEnum.Alive }));
            }
            finally
            {
                // The adapter is detached before the proxy it uses is disposed.
                adapter.DisConnect();
                proxy.Dispose();
            }
        }

        [Fact]
        public void TimerKeepsTickingAfterHandlerErrorAndRecordsIt()
        {
            int ticks = 0;
            var timer = new VPNoneUiTimer(() =>
            {
                // Only the first tick throws. The later ticks show that the timer outlived the
                // handler error.
                if (Interlocked.Increment(ref ticks) == 1)
                    throw new InvalidOperationException("first tick");
            }) { Interval = TimeSpan.FromMilliseconds(10) };

            timer.Start();
            var watch = Stopwatch.StartNew();
            // Waits for at least three ticks, but for ten seconds at most, so a timer that stopped
            // fails the assertion instead of hanging the run.
            while (Volatile.Read(ref ticks) < 3 && watch.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(10);
            timer.Stop();

            Assert.True(ticks >= 3);
            Assert.Equal("first tick", timer.LastError.Message);
        }
    }
}
