// Stand-in for the chart library's WPF controls (the library is not served here). A chart is a
// renderer and is not rebuilt: CartesianChart holds the series, axes and tooltip that a view gives
// it, keeps them in its logical tree so their bindings resolve, and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LiveCharts
{
    /// <summary>
    /// Which points a tooltip lists: the hovered one, or all that share its X or Y value.
    /// </summary>
    public enum TooltipSelectionMode
    {
        OnlySender,
        SharedXValues,
        SharedYValues
    }

    public class SeriesCollection : ObservableCollection<Wpf.Series>
    {
    }
}

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A control the chart shows as its tooltip; the chart hands it the points under the pointer.
    /// </summary>
    public interface IChartTooltip : INotifyPropertyChanged
    {
        TooltipData Data { get; set; }
        TooltipSelectionMode? SelectionMode { get; set; }
    }

    /// <summary>
    /// Holds only the points list, whereas the library's TooltipData also carries the formatters,
    /// shared value and sender series.
    /// </summary>
    public class TooltipData
    {
        public List<DataPointViewModel> Points { get; set; }
    }

    public class DataPointViewModel
    {
        public SeriesViewModel Series { get; set; }
        public ChartPoint ChartPoint { get; set; }
    }

    public class SeriesViewModel
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// Carries only Y, whereas the library's ChartPoint also has X, the OHLC values and the source
    /// instance, so a tooltip here can read nothing else.
    /// </summary>
    public class ChartPoint
    {
        public double Y { get; set; }
    }

    public abstract class Series : FrameworkElement
    {
        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register(nameof(Values), typeof(IEnumerable), typeof(Series));
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(Series), new PropertyMetadata("Series"));

        public IEnumerable Values
        {
            get { return (IEnumerable)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    public class LineSeries : Series
    {
    }

    /// <summary>
    /// Draws each OhlcPoint as a bar from its Low to its High.
    /// </summary>
    public class OhlcSeries : Series
    {
    }

    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(Axis));
        public static readonly DependencyProperty LabelsProperty =
            DependencyProperty.Register(nameof(Labels), typeof(IList<string>), typeof(Axis));
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty LabelFormatterProperty =
            DependencyProperty.Register(nameof(LabelFormatter), typeof(Func<double, string>), typeof(Axis));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public IList<string> Labels
        {
            get { return (IList<string>)GetValue(LabelsProperty); }
            set { SetValue(LabelsProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public Func<double, string> LabelFormatter
        {
            get { return (Func<double, string>)GetValue(LabelFormatterProperty); }
            set { SetValue(LabelFormatterProperty, value); }
        }
    }

    public class AxesCollection : ObservableCollection<Axis>
    {
    }

    public class CartesianChart : Control
    {
        public static readonly DependencyProperty DataTooltipProperty =
            DependencyProperty.Register(nameof(DataTooltip), typeof(UserControl), typeof(CartesianChart));

        private readonly List<FrameworkElement> _held = new List<FrameworkElement>();

        public CartesianChart()
        {
            Series = new SeriesCollection();
            AxisX = new AxesCollection();
            AxisY = new AxesCollection();
            Series.CollectionChanged += Hold;
            AxisX.CollectionChanged += Hold;
            AxisY.CollectionChanged += Hold;
        }

        /// <summary>
        /// Series, AxisX and AxisY are get-only plain properties here, so they can be filled from
        /// XAML but not bound or replaced. In LiveCharts they are settable dependency properties.
        /// </summary>
        public SeriesCollection Series { get; }
        public AxesCollection AxisX { get; }
        public AxesCollection AxisY { get; }

        public UserControl DataTooltip
        {
            get { return (UserControl)GetValue(DataTooltipProperty); }
            set { SetValue(DataTooltipProperty, value); }
        }

        protected override IEnumerator LogicalChildren => _held.GetEnumerator();

        private void Hold(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var element in (e.OldItems ?? new object[0]).OfType<FrameworkElement>())
            {
                _held.Remove(element);
                RemoveLogicalChild(element);
            }
            foreach (var element in (e.NewItems ?? new object[0]).OfType<FrameworkElement>())
            {
                _held.Add(element);
                AddLogicalChild(element);
            }
        }
    }
}
