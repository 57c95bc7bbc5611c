using LiveCharts;
using LiveCharts.Defaults;
using System;
using System.Collections.Generic;
using Yorkie_Pro.Models;

namespace Yorkie_Pro.ViewModels
{
    /// <summary>
    /// Turns the sweep records of one scan into three bar charts: cell (records 0 to 5), Wi-Fi 2.4
    /// (records 6 to 19) and Wi-Fi 5 (record 20 on). Each band has a full bar series and a series
    /// holding only the part above the band's threshold.
    /// </summary>
    public class MainScreenChildDataViewModel : ViewModelBase
    {
        // Set Y axis start point to -90
        private const int _columnYAxesStartingPoint = -90;

        /// <summary>
        /// Replaced in the constructor, so the initializer here is only a default.
        /// </summary>
        private readonly List<MainScreenModel> _mainScreenData = new List<MainScreenModel>();
        private List<string> _labelsCell = new List<string>();
        private List<string> _labelsWifi_2_4 = new List<string>();
        private List<string> _labelsWifi_5 = new List<string>();
        /// <summary>
        /// Each OhlcPoint is drawn as a bar running from its low value up to its high value.
        /// </summary>
        public ChartValues<OhlcPoint> _rssiCellValues = new ChartValues<OhlcPoint>();
        public ChartValues<OhlcPoint> _rssiCellValuesOverThreshold = new ChartValues<OhlcPoint>();
        public ChartValues<OhlcPoint> _rssiWifi_2_4_Values = new ChartValues<OhlcPoint>();
        public ChartValues<OhlcPoint> _rssiWifi_2_4_ValuesOverThreshold = new ChartValues<OhlcPoint>();
        public ChartValues<OhlcPoint> _rssiWifi_5_Values = new ChartValues<OhlcPoint>();
        public ChartValues<OhlcPoint> _rssiWifi_5_ValuesOverThreshold = new ChartValues<OhlcPoint>();

        private int _thresholdCell;
        private int _thresholdWifi_2_4;
        private int _thresholdWifi_5;

        private int _chartMinCell;
        private int _chartMaxCell;
        private int _chartMinWifi;
        private int _chartMaxWifi;
        public Func<double, string> Formatter { get; set; }
        private string _xAxisTitle;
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
        /// Read by position: 0-2 are the cell, Wi-Fi 2.4 and Wi-Fi 5 thresholds, 3-4 the cell chart
        /// min and max, 5-6 the Wi-Fi chart min and max. Every entry must be a boxed int, or the
        /// casts throw.
        /// </summary>
        private object[] _settings;
        /// <summary>
        /// Every item in mainScreenData must be a MainScreenModel, or the cast throws
        /// InvalidCastException. An empty list leaves all series and labels empty.
        /// </summary>
        public MainScreenChildDataViewModel(List<BaseScDataModel> mainScreenData, object[] settings)
        {
            _mainScreenData = new List<MainScreenModel>();
            mainScreenData.ForEach(mainData =>
            {
                _mainScreenData.Add((MainScreenModel)mainData);
            });
            _settings = settings;
            // Thresholds and chart minimums are set before the loop because every point built
            // below reads them.
            ThresholdCell = (int)_settings[0];
            ThresholdWifi_2_4 = (int)_settings[1];
            ThresholdWifi_5 = (int)_settings[2];
            ChartMinCell = (int)_settings[3];
            ChartMaxCell = (int)_settings[4];
            ChartMinWifi = (int)_settings[5];
            ChartMaxWifi = (int)_settings[6];

            Formatter = value => value.ToString();

            // Graph labels 
            int index = 0;
            _mainScreenData.ForEach(mainData =>
            {
                // The record's position, not its frequency, picks the band. Fewer than 21 records
                // leave the Wi-Fi 5 chart empty, and fewer than 7 also leave Wi-Fi 2.4 empty.
                if (index <= 5)
                {
                    // Adds the sweep results to the relevant Cell index
                    RssiCellValues.Add(new OhlcPoint(mainData.RSSI, mainData.RSSI, ChartMinCell, ChartMinCell)); // Add: Under threshold

                    // Checks if the the sweep results are over the set thrershold value
                    if (mainData.RSSI <= ThresholdCell)
                    {
                        // To show the bars under the threshold as invisable
                        // it will be visable after the add
                        RssiCellValuesOverThreshold.Add(
                            new OhlcPoint(
                                ChartMinCell,
                                ChartMinCell,
                                ChartMinCell,
                                ChartMinCell)); // Add: Under threshold
                    }
                    else
                    {
                        // Adds the sweep results to the relevant Cell index
                        RssiCellValuesOverThreshold.Add(
                            new OhlcPoint(
                                mainData.RSSI,
                                mainData.RSSI,
                                ThresholdCell,
                                ThresholdCell)); // Add: Over threshold
                    }

                    // Keeps track of the list of labels to use later when
                    // adding the labels to the x axis of the graph
                    LabelsCell.Add(string.Format("{0}", mainData.Frequency));
                }
                else if (index > 5 && index <= 19)
                {
                    // Adds the sweep results to the relevant Wifi 2.4 index
                    RssiWifi_2_4_Values.Add(new OhlcPoint(mainData.RSSI, mainData.RSSI, ChartMinWifi, ChartMinWifi)); // Add: Under threshold

                    // Checks if the the sweep results are over the set thrershold value
                    if (mainData.RSSI <= ThresholdWifi_2_4)
                    {
                        // An RSSI equal to the threshold counts as under it. The overlay bar then
                        // collapses to zero height at ChartMinWifi, so both series keep the same
                        // index count as the labels.
                        RssiWifi_2_4_ValuesOverThreshold.Add(
                            new OhlcPoint(
                                ChartMinWifi,
                                ChartMinWifi,
                                ChartMinWifi,
                                ChartMinWifi)); // Add: Under threshold
                    }
                    else
                    {
                        // Adds the sweep results to the relevant Wifi 2.4 index
                        RssiWifi_2_4_ValuesOverThreshold.Add(
                            new OhlcPoint(
                                mainData.RSSI,
                                mainData.RSSI,
                                ThresholdWifi_2_4,
                                ThresholdWifi_2_4)); // Add: Over threshold
                    }

                    // Keeps track of the list of labels to use later when
                    // adding the labels to the x axis of the graph
                    LabelsWifi_2_4.Add(string.Format("{0}", mainData.Frequency));
                }
                else
                {
                    // Adds the sweep results to the relevant Wifi 5 index
                    RssiWifi_5_Values.Add(new OhlcPoint(mainData.RSSI, mainData.RSSI, ChartMinWifi, ChartMinWifi)); // Add: Under threshold

                    // Checks if the the sweep results are over the set thrershold value
                    if (mainData.RSSI <= ThresholdWifi_5)
                    {
                        // Same collapsed placeholder as the 2.4 band. For example, with a
                        // threshold of -60 and an RSSI of -55, the full bar runs from ChartMinWifi
                        // to -55 and the overlay from -60 to -55.
                        RssiWifi_5_ValuesOverThreshold.Add(
                            new OhlcPoint(
                                ChartMinWifi,
                                ChartMinWifi,
                                ChartMinWifi,
                                ChartMinWifi)); // Add: Under threshold
                    }
                    else
                    {
                        // Adds the sweep results to the relevant Wifi 5 index
                        RssiWifi_5_ValuesOverThreshold.Add(
                            new OhlcPoint(
                                mainData.RSSI,
                                mainData.RSSI,
                                ThresholdWifi_5,
                                ThresholdWifi_5)); // Add: Over threshold
                    }

                    // Keeps track of the list of labels to use later when
                    // adding the labels to the x axis of the graph
                    LabelsWifi_5.Add(string.Format("{0}", mainData.Frequency));
                }

                // Runs once per record, but the value never changes, so the title ends up the
                // same.
                XAxisTitle = "Frequency (MHz)"; // Sets the graph title
                index++;
            });
        }

        // Getters and setters
        public int ChartMinCell
        {
            get { return _chartMinCell; }
            set
            {
                _chartMinCell = value;
                OnPropertyChanged(nameof(ChartMinCell));
            }
        }
        public int ChartMaxCell
        {
            get { return _chartMaxCell; }
            set
            {
                _chartMaxCell = value;
                OnPropertyChanged(nameof(ChartMaxCell));
            }
        }
        public int ChartMinWifi
        {
            get { return _chartMinWifi; }
            set
            {
                _chartMinWifi = value;
                OnPropertyChanged(nameof(ChartMinWifi));
            }
        }
        public int ChartMaxWifi
        {
            get { return _chartMaxWifi; }
            set
            {
                _chartMaxWifi = value;
                OnPropertyChanged(nameof(ChartMaxWifi));
            }
        }
        public int ThresholdCell
        {
            get { return _thresholdCell; }
            set
            {
                _thresholdCell = value;
                OnPropertyChanged(nameof(ThresholdCell));
            }
        }
        public int ThresholdWifi_2_4
        {
            get { return _thresholdWifi_2_4; }
            set
            {
                _thresholdWifi_2_4 = value;
                OnPropertyChanged(nameof(ThresholdWifi_2_4));
            }
        }
        public int ThresholdWifi_5
        {
            get { return _thresholdWifi_5; }
            set
            {
                _thresholdWifi_5 = value;
                OnPropertyChanged(nameof(ThresholdWifi_5));
            }
        }

        public List<string> LabelsCell
        {
            get { return _labelsCell; }
            set
            {
                _labelsCell = value;
                OnPropertyChanged(nameof(LabelsCell));
            }
        }
        public List<string> LabelsWifi_2_4
        {
            get { return _labelsWifi_2_4; }
            set
            {
                _labelsWifi_2_4 = value;
                OnPropertyChanged(nameof(LabelsWifi_2_4));
            }
        }
        public List<string> LabelsWifi_5
        {
            get { return _labelsWifi_5; }
            set
            {
                _labelsWifi_5 = value;
                OnPropertyChanged(nameof(LabelsWifi_5));
            }
        }

        public ChartValues<OhlcPoint> RssiCellValues
        {
            get { return _rssiCellValues; }
            set
            {
                _rssiCellValues = value;
                OnPropertyChanged(nameof(RssiCellValues));
            }
        }
        public ChartValues<OhlcPoint> RssiCellValuesOverThreshold
        {
            get { return _rssiCellValuesOverThreshold; }
            set
            {
                _rssiCellValuesOverThreshold = value;
                OnPropertyChanged(nameof(RssiCellValuesOverThreshold));
            }
        }
        public ChartValues<OhlcPoint> RssiWifi_2_4_Values
        {
            get { return _rssiWifi_2_4_Values; }
            set
            {
                _rssiWifi_2_4_Values = value;
                OnPropertyChanged(nameof(RssiWifi_2_4_Values));
            }
        }
        public ChartValues<OhlcPoint> RssiWifi_2_4_ValuesOverThreshold
        {
            get { return _rssiWifi_2_4_ValuesOverThreshold; }
            set
            {
                _rssiWifi_2_4_ValuesOverThreshold = value;
                OnPropertyChanged(nameof(RssiWifi_2_4_ValuesOverThreshold));
            }
        }
        public ChartValues<OhlcPoint> RssiWifi_5_Values
        {
            get { return _rssiWifi_5_Values; }
            set
            {
                _rssiWifi_5_Values = value;
                OnPropertyChanged(nameof(RssiWifi_5_Values));
            }
        }
        public ChartValues<OhlcPoint> RssiWifi_5_ValuesOverThreshold
        {
            get { return _rssiWifi_5_ValuesOverThreshold; }
            set
            {
                _rssiWifi_5_ValuesOverThreshold = value;
                OnPropertyChanged(nameof(RssiWifi_5_ValuesOverThreshold));
            }
        }
    }
}
