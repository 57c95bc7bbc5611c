/*
 * Builds the data for one cell scan's bar chart once, in the constructor. It casts the scan
 * records and reads the threshold and axis limits from the settings array. It then fills the three
 * series and the labels side by side, one entry per band in record order. The properties only
 * store values and raise change notices by name.
 */
using LiveCharts;
using LiveCharts.Defaults;
using System;
using System.Collections.Generic;
using Yorkie_Pro.Models;

namespace Yorkie_Pro.ViewModels
{
    /// <summary>
    /// Turns the bands of one cell scan into a bar chart: each band's RSSI as a bar from the chart
    /// minimum, the part of it above the threshold, and its watermark.
    /// </summary>
    public class CellChildDataViewModel : ViewModelBase
    {
        private readonly List<CellScreenModel> _cellScreenData;
        /// <summary>
        /// Labels and the three series stay parallel: entry i of each belongs to record i.
        /// </summary>
        private List<string> _labels = new List<string>();
        private ChartValues<OhlcPoint> _rssiValues = new ChartValues<OhlcPoint>();
        private ChartValues<OhlcPoint> _rssiValuesOverThreshold = new ChartValues<OhlcPoint>();
        private ChartValues<OhlcPoint> _watermarkValues = new ChartValues<OhlcPoint>();
        private int _threshold;
        private int _attenuation;
        private int _chartMin;
        private int _chartMax;
        private int _watermarkTimer;
        private string _xAxisTitle;
        public Func<double, string> Formatter { get; set; }

        /// <summary>
        /// Settings as the parser sets them: [0] the threshold in dBm, [1] int[] { attenuation,
        /// chart min, chart max }, [2] the watermark timer in seconds.
        /// </summary>
        public CellChildDataViewModel(List<BaseScDataModel> cellScreenData, object[] settings)
        {
            _cellScreenData = new List<CellScreenModel>();
            cellScreenData.ForEach(cellData =>
            {
                // Each record must be a CellScreenModel; any other type makes this cast throw
                // InvalidCastException, and the view model is not built.
                _cellScreenData.Add((CellScreenModel)cellData);
            });
            // settings[1] must be an int[] with at least three entries, or this cast or the
            // indexing below throws.
            int[] attenuationMinMax = (int[])settings[1];
            // The (int) cast unboxes, so settings[0] and settings[2] must be boxed ints; a boxed
            // long or double throws InvalidCastException.
            Threshold = (int)settings[0];
            Attenuation = attenuationMinMax[0];
            ChartMin = attenuationMinMax[1];
            ChartMax = attenuationMinMax[2];
            WatermarkTimer = (int)settings[2];
            Formatter = value => value.ToString();
            XAxisTitle = "Band";

            _cellScreenData.ForEach(cellData =>
            {
                // The bar spans Low to High, here from ChartMin up to the RSSI: with ChartMin -120
                // and RSSI -70 it runs from -120 to -70.
                RssiValues.Add(new OhlcPoint(cellData.RSSI, cellData.RSSI, ChartMin, ChartMin));
                // A band at or under the threshold gets a zero-height overlay at the chart
                // minimum, so every series keeps one point per label.
                if (cellData.RSSI <= Threshold)
                {
                    RssiValuesOverThreshold.Add(new OhlcPoint(ChartMin, ChartMin, ChartMin, ChartMin));
                }
                else
                {
                    // With Threshold -90 and RSSI -70 the overlay spans -90 to -70, the part of
                    // the full bar above the threshold.
                    RssiValuesOverThreshold.Add(new OhlcPoint(cellData.RSSI, cellData.RSSI, Threshold, Threshold));
                }
                // Low equals High, so the watermark is a flat mark at its level, not a bar.
                WatermarkValues.Add(new OhlcPoint(cellData.Watermark, cellData.Watermark, cellData.Watermark, cellData.Watermark));
                // Each label is the band number's own text, e.g. band 7 gives "7", in the same
                // order as the points.
                Labels.Add(string.Format("{0}", cellData.BandNumber));
            });
        }

        public string XAxisTitle
        {
            get { return _xAxisTitle; }
            set
            {
                _xAxisTitle = value;
                OnPropertyChanged(nameof(XAxisTitle));
            }
        }
        /// <summary>
        /// Setting Threshold or ChartMin after construction only raises PropertyChanged; the points
        /// built from them keep the old values.
        /// </summary>
        public int Threshold
        {
            get { return _threshold; }
            set
            {
                _threshold = value;
                OnPropertyChanged(nameof(Threshold));
            }
        }
        public int Attenuation
        {
            get { return _attenuation; }
            set
            {
                _attenuation = value;
                OnPropertyChanged(nameof(Attenuation));
            }
        }
        public int ChartMin
        {
            get { return _chartMin; }
            set
            {
                _chartMin = value;
                OnPropertyChanged(nameof(ChartMin));
            }
        }
        public int ChartMax
        {
            get { return _chartMax; }
            set
            {
                _chartMax = value;
                OnPropertyChanged(nameof(ChartMax));
            }
        }
        public int WatermarkTimer
        {
            get { return _watermarkTimer; }
            set
            {
                _watermarkTimer = value;
                OnPropertyChanged(nameof(WatermarkTimer));
            }
        }
        /// <summary>
        /// Labels is a plain List, so bands added to it later raise no notice; only assigning a new
        /// list does.
        /// </summary>
        public List<string> Labels
        {
            get { return _labels; }
            set
            {
                _labels = value;
                OnPropertyChanged(nameof(Labels));
            }
        }
        public ChartValues<OhlcPoint> RssiValues
        {
            get { return _rssiValues; }
            set
            {
                _rssiValues = value;
                OnPropertyChanged(nameof(RssiValues));
            }
        }
        public ChartValues<OhlcPoint> RssiValuesOverThreshold
        {
            get { return _rssiValuesOverThreshold; }
            set
            {
                _rssiValuesOverThreshold = value;
                OnPropertyChanged(nameof(RssiValuesOverThreshold));
            }
        }
        public ChartValues<OhlcPoint> WatermarkValues
        {
            get { return _watermarkValues; }
            set
            {
                _watermarkValues = value;
                OnPropertyChanged(nameof(WatermarkValues));
            }
        }
    }
}
