// Stand-in for the chart library's value collection (the library is not served here).
// No WPF types: the tests compile this file on net10.0.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>
    /// The values of one chart series; a chart redraws when the collection changes.
    /// </summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
        public ChartValues()
        {
        }

        public ChartValues(IEnumerable<T> values) : base(values)
        {
        }
    }
}
