// Stand-in for the chart library's open/high/low/close point (the library is not served here).
// No WPF types: the tests compile this file on net10.0.
namespace LiveCharts.Defaults
{
    /// <summary>
    /// One bar of an OHLC series: it spans Low to High, with ticks at Open and Close.
    /// </summary>
    public class OhlcPoint
    {
        public OhlcPoint(double open, double high, double low, double close)
        {
            Open = open;
            High = high;
            Low = low;
            Close = close;
        }

        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
    }
}
