/*
 * Prepares the data for a frequency analyser detail view: a chart over frequency and one over
 * time, their labels and axis limits, and the sweep settings shown beside them. Everything is
 * computed once in the constructor from a positional settings array and from screen data records.
 * Each record is sorted into the spectrum, spectrum hold or time series by its Type text. The
 * properties raise change notifications, but nothing in this class changes them after
 * construction.
 */
using LiveCharts;
using Yorkie_Pro.Models;
using System;
using System.Collections.Generic;

namespace Yorkie_Pro.ViewModels
{
    public class FreqAnaChildDataViewModel : ViewModelBase
    {
        private readonly List<FreqAnaScreenModel> _freqScreenData = new List<FreqAnaScreenModel>();
        private const int _columnYAxesStartingPoint = -90;

        private int _channel;
        private int _frequency;
        private int _chartMinFrequencyGraph;
        private int _chartMaxFrequencyGraph;
        private int _chartMinTimeGraph;
        private int _chartMaxTimeGraph;
        private int _interval;
        private int _milliseconds;
        private string _intervalMeasurement;
        private string _xAxisTitleFrequencyGraph;
        private string _xAxisTitleTimeGraph;
        private List<string> _labelsFrequencyGraph = new List<string>();
        private List<string> _labelsTimeGraph = new List<string>();
        private object[] _settings;

        public Func<double, string> Formatter
        {
            get; set;
        }
        public Func<double, string> FormatterTimeGraph { get; set; }

        public int Milliseconds
        {
            get
            {
                return _milliseconds;
            }
            set
            {
                _milliseconds = value;
                OnPropertyChanged(nameof(Milliseconds));
            }
        }
        public int Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                OnPropertyChanged(nameof(Interval));
            }
        }

        public string IntervalMeasurement
        {
            get { return _intervalMeasurement; }
            set
            {
                _intervalMeasurement = value;
                OnPropertyChanged(nameof(IntervalMeasurement));
            }
        }
        public string XAxisTitleFrequencyGraph
        {
            get { return _xAxisTitleFrequencyGraph; }
            set
            {
                _xAxisTitleFrequencyGraph = value;
                OnPropertyChanged(nameof(XAxisTitleFrequencyGraph));
            }
        }
        public string XAxisTitleTimeGraph
        {
            get { return _xAxisTitleTimeGraph; }
            set
            {
                _xAxisTitleTimeGraph = value;
                OnPropertyChanged(nameof(XAxisTitleTimeGraph));
            }
        }

        public int Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                OnPropertyChanged(nameof(Channel));
            }
        }
        public int Frequency
        {
            get { return _frequency; }
            set
            {
                _frequency = value;
                OnPropertyChanged(nameof(Frequency));
            }
        }
        public int ChartMinFrequencyGraph
        {
            get { return _chartMinFrequencyGraph; }
            set
            {
                _chartMinFrequencyGraph = value;
                OnPropertyChanged(nameof(ChartMinFrequencyGraph));
            }
        }
        public int ChartMaxFrequencyGraph
        {
            get { return _chartMaxFrequencyGraph; }
            set
            {
                _chartMaxFrequencyGraph = value;
                OnPropertyChanged(nameof(ChartMaxFrequencyGraph));
            }
        }
        public int ChartMinTimeGraph
        {
            get { return _chartMinTimeGraph; }
            set
            {
                _chartMinTimeGraph = value;
                OnPropertyChanged(nameof(ChartMinTimeGraph));
            }
        }
        public int ChartMaxTimeGraph
        {
            get { return _chartMaxTimeGraph; }
            set
            {
                _chartMaxTimeGraph = value;
                OnPropertyChanged(nameof(ChartMaxTimeGraph));
            }
        }

        public List<string> LabelsTimeGraph
        {
            get
            {
                return _labelsTimeGraph;
            }
            set
            {
                _labelsTimeGraph = value;
                OnPropertyChanged(nameof(LabelsTimeGraph));
            }
        }

        public List<string> LabelsFrequencyGraph
        {
            get
            {
                return _labelsFrequencyGraph;
            }
            set
            {
                _labelsFrequencyGraph = value;
                OnPropertyChanged(nameof(LabelsFrequencyGraph));
            }
        }
        public ChartValues<int> RssiSpecValues
        {
            get { return _rssiSpecValues; }
            set
            {
                _rssiSpecValues = value;
                OnPropertyChanged(nameof(RssiSpecValues));
            }
        }
        public ChartValues<int> RssiTimeValues
        {
            get
            {
                return _rssiTimeValues;
            }
            set
            {
                _rssiTimeValues = value;
                OnPropertyChanged(nameof(RssiTimeValues));
            }
        }
        public ChartValues<int> RssiSpecHoldValues
        {
            get
            {
                return _rssiSpecHoldValues;
            }
            set
            {
                _rssiSpecHoldValues = value;
                OnPropertyChanged(nameof(RssiSpecHoldValues));
            }
        }
        /// <summary>
        /// These start empty, so a series with no matching record in the screen data stays an empty
        /// collection rather than null.
        /// </summary>
        public ChartValues<int> _rssiSpecValues = new ChartValues<int>();
        public ChartValues<int> _rssiTimeValues = new ChartValues<int>();
        public ChartValues<int> _rssiSpecHoldValues = new ChartValues<int>();

        public FreqAnaChildDataViewModel(List<BaseScDataModel> freqScreenData, object[] settings)
        {
            _freqScreenData = new List<FreqAnaScreenModel>();
            freqScreenData.ForEach(freqData =>
            {
                // A direct cast: any record that is not a FreqAnaScreenModel throws
                // InvalidCastException here.
                _freqScreenData.Add((FreqAnaScreenModel)freqData);
            });
            _settings = settings;
            // Settings are read by position: 0 channel, 1 frequency, 2 sweep time in milliseconds,
            // 3 and 4 integer arrays for the frequency and time graphs. Each cast unboxes, so an
            // element of another type throws.
            Channel = (int)_settings[0];
            Frequency = (int)_settings[1];
            Milliseconds = (int)_settings[2];
            Interval = (int)_settings[2];
            IntervalMeasurement = "ms";
            // Only exactly 10000 or 1000 ms switch to seconds: 10000 shows as 10 s and 1000 as 1
            // s, while e.g. 500 stays 500 ms and 2000 stays 2000 ms.
            if (Interval == 10000)
            {
                Interval = 10;
                IntervalMeasurement = "s";
            }
            else if (Interval == 1000)
            {
                Interval = 1;
                IntervalMeasurement = "s";
            }

            int[] graphValues = (int[])_settings[3];
            int[] graphValuesTimeGraph = (int[])_settings[4];
            // Indexes 1 and 2 of each graph array give the axis minimum and maximum; index 0 is
            // not read here.
            ChartMinFrequencyGraph = graphValues[1];
            ChartMaxFrequencyGraph = graphValues[2];
            ChartMinTimeGraph = graphValuesTimeGraph[1];
            ChartMaxTimeGraph = graphValuesTimeGraph[2];
            Formatter = value => value.ToString();
            XAxisTitleFrequencyGraph = "Frequency MHz";
            XAxisTitleTimeGraph = "MilliSeconds";

            // The frequency axis spans 20 units centred on Frequency in 0.1 steps: with Frequency
            // 2440 the 201 labels run 2430, 2430.1 up to 2450.
            double currFreq = Frequency - 10;
            double incrementFrequencyGraph = 0.1;
            double currTime = 0;
            // Dividing by 200d keeps the fraction: with Milliseconds 150 the step is 0.75, where
            // integer division would give 0. The 201 labels run from 0 to Milliseconds, e.g. 0, 5
            // up to 1000 for 1000 ms.
            double incrementTimeGraph = Milliseconds/ 200d;

            for (int i = 0; i < 201; i++)
            {
                // Rounding to one decimal hides the floating point drift from adding 0.1 again and
                // again.
                LabelsFrequencyGraph.Add(string.Format("{0}", Math.Round(currFreq, 1)));
                currFreq += incrementFrequencyGraph;

                LabelsTimeGraph.Add(string.Format("{0}", Math.Round(currTime, 1)));
                currTime += incrementTimeGraph;
            }
            // Records are matched by the name of the enum member; when several share a type the
            // last one wins, and records of any other type are ignored.
            _freqScreenData.ForEach(freqData =>
            {
                if (freqData.Type == ModeCategoryModule.FA_RSSI_SpectrumWatermark.ToString())
                {
                    RssiSpecHoldValues = new ChartValues<int>(freqData.RSSI);
                }
                else if (freqData.Type == ModeCategoryModule.FA_RSSI_Spectrum.ToString())
                {
                    RssiSpecValues = new ChartValues<int>(freqData.RSSI);
                }
                else if (freqData.Type == ModeCategoryModule.FA_RSSI_Time.ToString())
                {
                    RssiTimeValues = new ChartValues<int>(freqData.RSSI);
                }
            });
        }
    }
}
