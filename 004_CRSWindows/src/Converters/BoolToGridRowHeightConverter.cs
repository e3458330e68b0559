/*
 * Turns a bool into a grid row height: true gives a proportional height of 46*, and false
 * collapses the row to 0 pixels.
 */
using System;
using System.Globalization;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Data;

namespace com.fennozo.CRS.Windows.Converters
{
    public class BoolToGridRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the value is null or not a bool. A weight of 46* shares space
            // with the other star rows; beside a single 54* row, for example, it gets 46% of the
            // space left over.
            return (bool)value ? new GridLength(46, GridUnitType.Star) : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException("ConvertBack should never be called");
        }
    }
}
