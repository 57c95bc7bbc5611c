/*
 * Checks four child view models against hand-built snapshot records. Each test builds bytes with
 * Records and turns them into an entity through DataParser.ParseEntity in Parse. It then hands
 * that entity's ScreenData, with its Settings or Mode, to the view model, so a wrong value may
 * come from either the parser or the view model. AssertBar compares a bar's top and bottom. The
 * tests expect a value that does not clear its threshold to give a zero-height overlay bar at the
 * chart minimum.
 */
using System.Linq;
using LiveCharts.Defaults;
using Yorkie_Pro.Models;
using Yorkie_Pro.Services;
using Yorkie_Pro.ViewModels;
using static Yorkie_Pro.Tests.Records;

namespace Yorkie_Pro.Tests
{
    /// <summary>
    /// Each child view is fed as EntityViewModel feeds it: the ScreenData and Settings of an
    /// entity that DataParser.ParseEntity made from a snapshot record.
    /// </summary>
    public class ChildDataViewModelTests
    {
        private static EntityBaseModel Parse(byte[] record)
        {
            // A rejected record fails the test here instead of surfacing later as a wrong value.
            Assert.True(new DataParser().ParseEntity(out var entity, record, 0));
            return entity;
        }

        private static void AssertBar(OhlcPoint point, double high, double low)
        {
            // A bar is an OhlcPoint with Open and High at its top and Low and Close at its bottom.
            Assert.Equal(new[] { high, high, low, low }, new[] { point.Open, point.High, point.Low, point.Close });
        }

        [Fact]
        public void MainScreenBandsArePickedByPositionWithTheirPartOverThreshold()
        {
            // Pixels: cell 60 of 0..120 is -55 dBm, Wi-Fi 74 of 0..74 is -20 and 37 is -55.
            var devices = Enumerable.Range(0, 49).Select(i =>
                Int16(i, i == 0 ? 60 : i == 6 || i == 48 ? 74 : i >= 20 ? 37 : 0, 1000 + i)).ToArray();
            // Devices 0..5 are cell, 6..19 Wi-Fi 2.4 and 20..48 Wi-Fi 5; the trailing three values
            // are threshold pixels, cell pixel 40 giving -65 dBm.
            var entity = Parse(Snap(1, Join(devices), Int16(40, 37, 37)));

            var vm = new MainScreenChildDataViewModel(entity.ScreenData, entity.Settings);

            Assert.Equal(new[] { -65, -55, -55, -85, -90 }, new[] { vm.ThresholdCell, vm.ThresholdWifi_2_4, vm.ThresholdWifi_5, vm.ChartMinCell, vm.ChartMinWifi });
            // Labels are the frequencies the record carries, 1000 plus the device index.
            Assert.Equal(Enumerable.Range(1000, 6).Select(f => f.ToString()), vm.LabelsCell);
            Assert.Equal(Enumerable.Range(1006, 14).Select(f => f.ToString()), vm.LabelsWifi_2_4);
            Assert.Equal(Enumerable.Range(1020, 29).Select(f => f.ToString()), vm.LabelsWifi_5);
            Assert.Equal(6, vm.RssiCellValuesOverThreshold.Count);
            Assert.Equal(14, vm.RssiWifi_2_4_ValuesOverThreshold.Count);
            Assert.Equal(29, vm.RssiWifi_5_Values.Count);
            AssertBar(vm.RssiCellValues[0], -55, -85);
            AssertBar(vm.RssiCellValuesOverThreshold[0], -55, -65);
            // Device 1 has pixel 0, which is -85 dBm and below -65, so its overlay bar collapses
            // at the chart minimum.
            AssertBar(vm.RssiCellValuesOverThreshold[1], -85, -85);
            AssertBar(vm.RssiWifi_2_4_Values[0], -20, -90);
            AssertBar(vm.RssiWifi_2_4_ValuesOverThreshold[0], -20, -55);
            // An RSSI equal to the threshold is not over it.
            AssertBar(vm.RssiWifi_5_ValuesOverThreshold[0], -90, -90);
            AssertBar(vm.RssiWifi_5_ValuesOverThreshold[28], -20, -55);
        }

        [Fact]
        public void FrequencyAnalyserHasLabelsIntervalAndOneSeriesPerTrace()
        {
            // Channel 6, scan code 3 (1000 ms), attenuation codes 1 (-90..-10) and 0 (-80..0).
            var entity = Parse(Snap(14, new byte[] { 6, 3, 1, 0 }, Repeat(255, 200), Repeat(0, 200), Repeat(255, 200)));

            var vm = new FreqAnaChildDataViewModel(entity.ScreenData, entity.Settings);

            Assert.Equal(2437, vm.Frequency);
            Assert.Equal((1, "s", 1000), (vm.Interval, vm.IntervalMeasurement, vm.Milliseconds));
            Assert.Equal(201, vm.LabelsFrequencyGraph.Count);
            // The 201 labels run from 10 MHz below channel 6 to 10 MHz above it, 0.1 MHz apart,
            // with the channel at label 100.
            Assert.Equal(("2427", "2437", "2447"), (vm.LabelsFrequencyGraph[0], vm.LabelsFrequencyGraph[100], vm.LabelsFrequencyGraph[200]));
            // The time axis spreads the 1000 ms scan over 200 steps of 5 ms.
            Assert.Equal(("0", "5", "1000"), (vm.LabelsTimeGraph[0], vm.LabelsTimeGraph[1], vm.LabelsTimeGraph[200]));
            Assert.Equal((-90, -10, -80, 0), (vm.ChartMinFrequencyGraph, vm.ChartMaxFrequencyGraph, vm.ChartMinTimeGraph, vm.ChartMaxTimeGraph));
            // Pixel 255 is the top of its trace's range and pixel 0 its bottom.
            Assert.Equal(Enumerable.Repeat(-10, 200), vm.RssiSpecHoldValues);
            Assert.Equal(Enumerable.Repeat(-90, 200), vm.RssiSpecValues);
            Assert.Equal(Enumerable.Repeat(0, 200), vm.RssiTimeValues);
        }

        [Fact]
        public void CellChartHasBarsFromTheMinimumTheirPartOverThresholdAndWatermarks()
        {
            // Threshold pixel 128 with attenuation code 0 (-50..0) is -25 dBm; timer flag 0 is 5 s.
            var entity = Parse(Snap(7,
                Int16(0, 1, 0, 255, -20, 2100), Int16(1, 3, 0, 0, -40, 1800), Int16(2, 7, 0, 128, -25, 2600),
                Int16(128, 0), new byte[] { 0 }));

            var vm = new CellChildDataViewModel(entity.ScreenData, entity.Settings);

            // RSSI is taken in dBm as it stands, while watermark pixels 255, 0 and 128 scale over
            // -50..0 to 0, -50 and -25.
            Assert.Equal((-25, 30, -50, 0, 5), (vm.Threshold, vm.Attenuation, vm.ChartMin, vm.ChartMax, vm.WatermarkTimer));
            Assert.Equal(new[] { "1", "3", "7" }, vm.Labels);
            AssertBar(vm.RssiValues[1], -40, -50);
            AssertBar(vm.RssiValuesOverThreshold[0], -20, -25);
            // -40 is below the -25 threshold and -25 only equals it, so both overlay bars collapse
            // at -50.
            AssertBar(vm.RssiValuesOverThreshold[1], -50, -50);
            AssertBar(vm.RssiValuesOverThreshold[2], -50, -50);
            Assert.Equal(new[] { 0d, -50d, -25d }, vm.WatermarkValues.Select(p => p.High));
            Assert.All(vm.WatermarkValues, p => Assert.Equal(p.High, p.Low));
        }

        [Fact]
        public void WiFiAndBluetoothTablesNameTheirColumns()
        {
            var wifi = Parse(Snap(5, Int16(2), WiFiBlueDevice(1, -40, 6, "A1B2C3D4E5F6", "Home"), WiFiBlueDevice(2, -70, 11, "001122334455", "")));
            var bt = Parse(Snap(6, Int16(1), WiFiBlueDevice(1, -60, 1, "AABBCCDDEEFF", "Phone")));

            var wifiVm = new WiFiBlueChildDataViewModel(wifi.ScreenData, wifi.Mode);
            var btVm = new WiFiBlueChildDataViewModel(bt.ScreenData, bt.Mode);

            Assert.Equal(("SSID", "Channel"), (wifiVm.IDHeader, wifiVm.ChannelHeader));
            Assert.Equal(("ID", "Type"), (btVm.IDHeader, btVm.ChannelHeader));
            Assert.Equal(new[] { "Home", "Hidden" }, wifiVm.WifiBlueScreenDataObservable.Cast<WiFiBluScreenModel>().Select(d => d.Mac_ID));
            // Bluetooth channel value 1 shows as BTLE in the Type column, and an empty Wi-Fi ID
            // shows as Hidden.
            Assert.Equal("BTLE", ((WiFiBluScreenModel)btVm.WifiBlueScreenDataObservable.Single()).Channel);
        }
    }
}
