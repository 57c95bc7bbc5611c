/*
 * Maps a boolean to the opposite WPF visibility, hiding an element when the bound value is true.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Yorkie_Pro.Converters
{
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed true collapses; false, null or any non-boolean stays visible.
            if (value is bool && ((bool)value))
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        /// <summary>
        /// Bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
