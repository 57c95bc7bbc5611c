using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using Yorkie_Pro.Models;
using Yorkie_Pro.Services;
using static Yorkie_Pro.Tests.Records;

namespace Yorkie_Pro.Tests
{
    /// <summary>
    /// The program's device commands, run through ProductCommands.Instance against the scanner
    /// stand-in on a pseudo-terminal. One collection: the tests share the one port.
    /// </summary>
    [Collection("Device")]
    public class DeviceTests
    {
        // Channel 17 is a DC1 byte, which the device sends escaped.
        private static readonly byte[] WiFiSnap = Snap(5, Int16(2), WiFiBlueDevice(1, -40, 17, "A1B2C3D4E5F6", "Home"), WiFiBlueDevice(2, -70, 6, "001122334455", ""));
        private static readonly byte[] BlueSnap = Snap(6, Int16(1), WiFiBlueDevice(1, -60, 0, "AABBCCDDEEFF", "Phone"));
        private static readonly byte[] WiFiPage = Page(5, Join(Int16(1), WiFiBlueDevice(1, -50, 1, "A1B2C3D4E5F6", "Home")));
        private static readonly byte[] WiFiPage2 = Page(15, Join(Int16(2), WiFiBlueDevice(1, -50, 1, "A1B2C3D4E5F6", "Home"), WiFiBlueDevice(2, -65, 11, "0A0B0C0D0E0F", "Cafe")));

        private static ProductCommands Device => ProductCommands.Instance;

        /// <summary>
        /// The serial port raises its received-data events on the thread pool, and the test host
        /// keeps pool threads blocked; with only the default few, an event can wait close to the
        /// program's one-second reply timeout before a thread is free.
        /// </summary>
        static DeviceTests()
        {
            ThreadPool.SetMinThreads(8, 8);
        }

        private static void WithDevice(byte[][] snapshots, byte[][][] logs, Action run, ProductCommands device = null)
        {
            device = device ?? Device;
            var path = Path.Combine(Path.GetTempPath(), "yorkie-" + Guid.NewGuid().ToString("N"));
            using (new ScannerStandIn(path, "2.4.1", "YK0042", snapshots, logs))
            {
                try
                {
                    Assert.True(device.Open(path));
                    run();
                }
                finally
                {
                    device.Close();
                }
            }
        }

        [Fact]
        public void ConnectReadsTheDeviceInfo()
        {
            // 17 pages: the page count holds a DC1 byte.
            WithDevice(new[] { WiFiSnap }, new[] { Enumerable.Repeat(WiFiPage, 17).ToArray(), new[] { WiFiPage, WiFiPage2 } }, () =>
            {
                Assert.True(Device.GetDeviceInfo(out DeviceModel info));
                Assert.Equal(("2.4.1", "YK0042", 1, 2), (info.FimwareVersion, info.SerialNumber, info.SnapCount, info.LogCount));
                Assert.Equal(new[] { 17, 2, 0, 0, 0 }, info.LogPagesCount);
            });
        }

        /// <summary>
        /// Registers a log-page waiter, which dispatch matches by report index, then asks for the
        /// version.
        /// </summary>
        private sealed class LogPageWaiter : ProductCommands
        {
            public bool GetVersionWhileAPageIsAwaited(out string version)
            {
                SetWaitForEvent(0xFB, 1);
                return GetVersion(out version);
            }
        }

        [Fact]
        public void AShortReplyPassesALogPageWaiterAndReachesItsOwn()
        {
            var device = new LogPageWaiter();
            WithDevice(new byte[0][], new byte[0][][], () =>
            {
                string version = null;
                var ask = Task.Run(() => device.GetVersionWhileAPageIsAwaited(out version));
                // Without the mutex released, the waiter's removal blocks for good.
                Assert.True(ask.Wait(5000));
                Assert.True(ask.Result);
                Assert.Equal("2.4.1", version);
            }, device);
        }

        [Fact]
        public void OpenFailsWithoutAPort()
        {
            Assert.False(Device.Open(""));
            Assert.False(Device.Open(Path.Combine(Path.GetTempPath(), "yorkie-no-such-port")));
            Assert.False(Device.IsOpen);
        }

        [Fact]
        public void GetSnapReturnsTheParsedSnapshotAndFailsForOneNotHeld()
        {
            WithDevice(new[] { BlueSnap, WiFiSnap }, new byte[0][][], () =>
            {
                Assert.True(Device.GetSnap(out var snap, 1));
                Assert.Equal(("WiFi", 2, 2), (snap.Mode, snap.Captured, snap.EtityIndex));
                var devices = snap.ScreenData.Cast<WiFiBluScreenModel>().ToList();
                Assert.Equal(new[] { "17", "6" }, devices.Select(d => d.Channel));
                Assert.Equal("A1:B2:C3:D4:E5:F6", devices[0].Mac_Add);

                Assert.False(Device.GetSnap(out _, 2));
            });
        }

        [Fact]
        public void GetLogReturnsTheEntriesOfEveryPageAndTagsAScreenNotRead()
        {
            WithDevice(new byte[0][], new[] { new[] { WiFiPage, WiFiPage2 }, new[] { Page(8, new byte[48]) } }, () =>
            {
                Assert.True(Device.GetLog(out var log, 0, 2));
                Assert.Equal(("WiFi", 2, 1), (log.Mode, log.EntriesCount, log.LogIndex));
                Assert.Equal(new[] { "1", "2" }, log.Entities.Select(e => e.ScreenPage));
                Assert.Equal(new[] { 1, 2 }, log.Entities.Select(e => e.Captured));

                // A Cell DF page is not read yet: the log comes back tagged after the page timeout.
                Assert.False(Device.GetLog(out var cellDF, 1, 1));
                Assert.Equal("Cell_DF", cellDF.Mode);
            });
        }

        [Fact]
        public void CommandSetDownloadsAllThenErases()
        {
            WithDevice(new[] { WiFiSnap, BlueSnap }, new[] { new[] { WiFiPage } }, () =>
            {
                Assert.True(Device.GetSnaps(out var snaps, 2));
                Assert.Equal(new[] { "BT", "WiFi" }, snaps.Select(s => s.Mode));
                // A one-page log ends once its page is in, well before the 15 s page timeout.
                var watch = Stopwatch.StartNew();
                Assert.True(Device.GetLogs(out var logs, 1, new[] { 1, 0, 0, 0, 0 }));
                Assert.InRange(watch.Elapsed.TotalSeconds, 0, 12);
                Assert.Equal(1, logs.Single().EntriesCount);

                Assert.True(Device.SetLogDisable());
                Assert.True(Device.EraseDeviceSnapData());
                Assert.True(Device.EraseDeviceLogData());
                Assert.True(Device.GetDeviceInfo(out DeviceModel info));
                Assert.Equal((0, 0), (info.SnapCount, info.LogCount));
            });
        }
    }
}
