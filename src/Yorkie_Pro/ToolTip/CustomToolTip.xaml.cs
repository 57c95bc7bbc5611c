/*
 * Chart tooltip control that acts as its own binding source and shows only the points whose series
 * title is not "Series". When the chart assigns Data, the setter builds PointsFiltered from it and
 * raises change notifications for both properties, so XAML bindings on either one refresh.
 */
using LiveCharts;
using LiveCharts.Wpf;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Yorkie_Pro.ToolTip
{
    /// <summary>
    /// CustomToolTip.xaml 的交互逻辑
    /// </summary>
    public partial class CustomToolTip : UserControl, IChartTooltip
    {
        private TooltipData _data;
        private List<DataPointViewModel> _pointsFiltered;

        public CustomToolTip()
        {
            InitializeComponent();
            // Makes the control its own binding source, so the XAML can bind directly to Data,
            // PointsFiltered and SelectionMode.
            this.DataContext = this;
        }

        public TooltipData Data
        {
            get { return _data; }
            set
            {
                _data = value;
                // PointsFiltered is set before the Data notification fires, so bindings reacting
                // to Data already see the filtered list. For example, points from series titled
                // "Series" and "Temp" leave only the "Temp" points.
                PointsFiltered = _data.Points.Where(x => x.Series.Title != "Series").ToList();
                OnPropertyChanged("Data");
            }
        }
        

        public List<DataPointViewModel> PointsFiltered
        {
            get => _pointsFiltered;
            set
            {
                _pointsFiltered = value;
                OnPropertyChanged("PointsFiltered");
            }
        }

        public TooltipSelectionMode? SelectionMode { get; set; }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
