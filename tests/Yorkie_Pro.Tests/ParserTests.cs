/*
 * Drives DataParser directly: ParsePage on log pages built by Records.Page,
 * GetLogInformationHeader on the GPS header, and ParseEntity on snapshot modes. ParsePage takes
 * the log, the page bytes and an entry counter by reference. One page can hold several records,
 * each becoming an entity numbered from the counter, which comes back one past the last. Expected
 * values are traced through each mode's pixel scale, so a change to a scale shows up here as a
 * shifted dBm.
 */
using System.Collections.Generic;
using System.Linq;
using Yorkie_Pro.Models;
using Yorkie_Pro.Services;
using static Yorkie_Pro.Tests.Records;

namespace Yorkie_Pro.Tests
{
    /// <summary>
    /// Log pages as ProductCommands hands them to DataParser.ParsePage, and the snapshot modes
    /// that the child view model tests do not reach.
    /// </summary>
    public class ParserTests
    {
        private static (bool Parsed, LogModel Log, int NextEntry) ParsePage(byte[] page)
        {
            var log = new LogModel();
            int entryIndex = 1;
            bool parsed = new DataParser().ParsePage(ref log, ref page, ref entryIndex);
            return (parsed, log, entryIndex);
        }

        private static List<T> Rows<T>(EntityBaseModel entity)
        {
            // Cast throws if the rows are of another model type, so a wrong mode mapping fails the
            // test.
            return entity.ScreenData.Cast<T>().ToList();
        }

        [Fact]
        public void WiFiAndBluetoothPagesGiveOneEntityPerRecord()
        {
            // Mode 16 is Wi-Fi; each record is a device count followed by that many devices, here
            // two then one, giving two entities.
            var wifi = ParsePage(Page(16, Join(
                Int16(2), WiFiBlueDevice(1, -45, 6, "A1B2C3D4E5F6", "Home"), WiFiBlueDevice(2, -80, 11, "0A0B0C0D0E0F", ""),
                Int16(1), WiFiBlueDevice(3, -60, 1, "112233445566", "Cafe"))));
            var bt = ParsePage(Page(22, Join(Int16(2), WiFiBlueDevice(1, -50, 0, "AABBCCDDEEFF", "Buds"), WiFiBlueDevice(2, -70, 1, "FFEEDDCCBBAA", ""))));

            Assert.True(wifi.Parsed);
            Assert.Equal(3, wifi.NextEntry);
            var entities = wifi.Log.Entities;
            Assert.Equal(new[] { (1, 2, "3", "WiFi"), (2, 1, "3", "WiFi") }, entities.Select(e => (e.EtityIndex, e.Captured, e.ScreenPage, e.Mode)));
            // Wi-Fi records are 5 s apart, counted from the header time.
            Assert.Equal(Time.AddSeconds(5), entities[1].GpsDateTime);
            var devices = Rows<WiFiBluScreenModel>(entities[0]);
            Assert.Equal(new[] { "A1:B2:C3:D4:E5:F6", "0A:0B:0C:0D:0E:0F" }, devices.Select(d => d.Mac_Add));
            Assert.Equal(new[] { "Home", "Hidden" }, devices.Select(d => d.Mac_ID));
            Assert.Equal(new[] { -45, -80 }, devices.Select(d => d.RSSI));
            Assert.Equal(new[] { "6", "11" }, devices.Select(d => d.Channel));

            Assert.True(bt.Parsed);
            var blue = bt.Log.Entities.Single();
            Assert.Equal(("BT", "4"), (blue.Mode, blue.ScreenPage));
            // Bluetooth channel value 0 reads as BT and 1 as BTLE, and empty IDs become Hidden.
            Assert.Equal(new[] { ("BT", "Buds"), ("BTLE", "Hidden") }, Rows<WiFiBluScreenModel>(blue).Select(d => (d.Channel, d.Mac_ID)));
        }

        [Fact]
        public void CellPageScalesIntoTheAttenuationRange()
        {
            // Threshold pixel 128 and attenuation code 1 (-55..-5): 128/255 * 50 - 55 rounds to -30.
            // Timer flag 1 is 30 s. Each device: RSSI pixel, watermark pixel, band.
            var (parsed, log, _) = ParsePage(Page(7, Join(Int16(128, 1), new byte[] { 1, 0 },
                new byte[] { 255, 0, 1, 0, 255, 3, 128, 128, 7 },
                new byte[] { 0, 0, 2, 0, 0, 4, 0, 0, 5 })));

            Assert.True(parsed);
            Assert.Equal(2, log.Entities.Count);
            var first = log.Entities[0];
            // Settings hold the threshold in dBm, the attenuation triple and the timer in seconds,
            // in that order.
            Assert.Equal(-30, first.Settings[0]);
            Assert.Equal(new[] { 25, -55, -5 }, (int[])first.Settings[1]);
            Assert.Equal(30, first.Settings[2]);
            Assert.Equal(("Cell", 2), (first.Mode, first.Captured));
            // Over -55..-5, pixel 255 is -5, pixel 0 is -55 and pixel 128 is -30, equal to the
            // threshold.
            Assert.Equal(new[] { (-5, -55, 1), (-55, -5, 3), (-30, -30, 7) }, Rows<CellScreenModel>(first).Select(d => (d.RSSI, d.Watermark, d.BandNumber)));
            Assert.All(Rows<CellScreenModel>(first), d => Assert.Equal((-30, 30), (d.Threshold, d.WatermarkTimer)));
            Assert.Equal((0, 2), (log.Entities[1].Captured, log.Entities[1].EtityIndex));
            Assert.Equal(new[] { 2, 4, 5 }, Rows<CellScreenModel>(log.Entities[1]).Select(d => d.BandNumber));
            // Cell records are 200 ms apart.
            Assert.Equal(Time.AddMilliseconds(200), log.Entities[1].GpsDateTime);
        }

        [Fact]
        public void MainPageGivesOneEntityPerRecordWithFrequenciesByIndex()
        {
            // Threshold pixels: cell 60 of 0..120 and Wi-Fi 37 of 0..74 are all -55 dBm.
            byte Pixel(int i) => (byte)(i == 0 ? 120 : i == 6 ? 74 : i == 20 ? 37 : 0);
            // Each device in a page record is an index and a pixel, with no frequency field.
            var first = Enumerable.Range(0, 49).SelectMany(i => new[] { (byte)i, Pixel(i) });
            var second = Enumerable.Range(0, 49).SelectMany(i => new[] { (byte)i, (byte)0 });
            // Cell threshold 60, Wi-Fi thresholds 37 and 37 and a zero byte lead two 49-device
            // records.
            var (parsed, log, next) = ParsePage(Page(1, Join(new byte[] { 60, 37, 37, 0 }, first.ToArray(), second.ToArray())));

            Assert.True(parsed);
            Assert.Equal(3, next);
            Assert.Equal(new[] { (1, 3), (2, 0) }, log.Entities.Select(e => (e.EtityIndex, e.Captured)));
            Assert.Equal(Time.AddMilliseconds(200), log.Entities[1].GpsDateTime);
            // Three thresholds come first, then the cell range -85..-25 and the Wi-Fi range
            // -90..-20; cell pixel 120 and Wi-Fi pixel 74 reach the maxima.
            Assert.Equal(new object[] { -55, -55, -55, -85, -25, -90, -20 }, log.Entities[0].Settings);
            var devices = Rows<MainScreenModel>(log.Entities[0]);
            Assert.Equal(49, devices.Count);
            Assert.Equal((-25, "Cell", 0, -55), (devices[0].RSSI, devices[0].Type, devices[0].Frequency, devices[0].Threshold));
            Assert.Equal((-20, "WiFi_2_4", 2412), (devices[6].RSSI, devices[6].Type, devices[6].Frequency));
            Assert.Equal((-55, "WiFi_5", 5160), (devices[20].RSSI, devices[20].Type, devices[20].Frequency));
            // Frequencies follow the device's position, with device 0 getting 0, whereas the
            // mode-1 snapshot in ChildDataViewModelTests carries one per device.
            Assert.Equal(new[] { 2437, 2484, 5210, 5220, 5580, 5765, 5825 }, new[] { 11, 19, 24, 26, 44, 45, 48 }.Select(i => devices[i].Frequency));
        }

        [Fact]
        public void HeaderGivesGpsPositionAndTime()
        {
            // Coordinates are integers scaled by 10^7: 515000049 gives 51.5000049, kept to five
            // places as 51.50000, and -1278000 gives -0.12780.
            var header = Header(100, 515000049, -1278000);
            var log = new LogModel();

            Assert.True(new DataParser().GetLogInformationHeader(ref log, ref header));
            // The first integer becomes GpsLong and the second GpsLat, and both expected strings
            // follow the current culture through decimal.ToString.
            Assert.Equal(51.50000m.ToString(), log.GpsLong);
            Assert.Equal((-0.12780m).ToString(), log.GpsLat);
            Assert.Equal(Time, log.GpsDateTime);
            Assert.Equal(new[] { 100 }, log.ReportBites);
        }

        [Fact]
        public void SnapshotModesOutsideTheChildViews()
        {
            var parser = new DataParser();

            // Modes 170 and 171 give Wi-Fi and Bluetooth on screen page 1, and offset 4 yields
            // EtityIndex 5.
            Assert.True(parser.ParseEntity(out var wifi, Snap(170, Int16(1), WiFiBlueDevice(1, -40, 6, "A1B2C3D4E5F6", "Home")), 4));
            Assert.Equal(("WiFi", "1", 5, 1), (wifi.Mode, wifi.ScreenPage, wifi.EtityIndex, wifi.ScreenData.Count));
            Assert.True(parser.ParseEntity(out var blue, Snap(171, Int16(1), WiFiBlueDevice(1, -40, 0, "A1B2C3D4E5F6", "Buds")), 0));
            Assert.Equal(("BT", "1", "BT"), (blue.Mode, blue.ScreenPage, ((WiFiBluScreenModel)blue.ScreenData[0]).Channel));

            // Cell DF and Bluetooth frequency measurement fail to parse but still name the mode,
            // as the tagged GetLog result in DeviceTests also shows.
            Assert.False(parser.ParseEntity(out var cellDf, Snap(8, new byte[10]), 0));
            Assert.Equal("Cell_DF", cellDf.Mode);
            Assert.False(parser.ParseEntity(out var btFreq, Snap(51, new byte[10]), 0));
            Assert.Equal("BT_FreqMeas", btFreq.Mode);
            Assert.False(parser.ParseEntity(out _, Snap(99, new byte[10]), 0));
            // A Wi-Fi snapshot with no devices, valid except for month 13, so only the date can
            // make it fail.
            var badDate = Join(Header(month: 13), new byte[] { 5 }, Int16(0));
            Assert.False(parser.ParseEntity(out _, badDate, 0));
        }
    }
}
