namespace EtherCATManager.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Threading;

    using EcCore;

    using EcViewModel;

    using Xunit;

    /// <summary>
    /// The device tree's model: EcGuiDevice's slave views, rebuilt when its GUI timer passes on the
    /// device's notifications (the tree nodes themselves are WPF and do not load under Mono).
    /// </summary>
    public class DeviceTreeTests : IClassFixture<EcEniEngineEsiFolder>
    {
        [Fact]
        public void AppendSlave_AfterTheDeviceNotificationIsProcessed_IsInTheRebuiltClassicView()
        {
            var app = new EcAppInstance();
            var device = app.Configuration.CreateDevice(null);
            Assert.True(app.Configuration.AddDevice(device));
            using (var guiDevice = new EcGuiDevice(null, device, Dispatcher.CurrentDispatcher))
            {
                var slave = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
                Assert.True(device.AppendSlave(slave));

                // The dispatcher runs until EcGuiDevice has passed the tree update on (at most 5 s).
                var frame = new DispatcherFrame();
                guiDevice.GenericNotificationEvent += (s, e) => frame.Continue &= e.Code != NotificationCode.EOnUpdateTree;
                var timeout = new DispatcherTimer(TimeSpan.FromSeconds(5), DispatcherPriority.Normal, (s, e) => frame.Continue = false, Dispatcher.CurrentDispatcher);
                Dispatcher.PushFrame(frame);
                timeout.Stop();

                Assert.Equal(new[] { slave }, guiDevice.SlavesAsClassicView.Children.Select(n => n.Slave));
            }
        }
    }
}
