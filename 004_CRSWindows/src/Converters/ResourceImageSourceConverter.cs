using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace com.fennozo.CRS.Windows.Converters
{
    /// <summary>
    /// Converts an image path inside the application (e.g. "/Images/car.png") to an image source.
    /// </summary>
    public class ResourceImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not string path || string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            return new BitmapImage(new Uri("pack://application:,,," + path.Replace('\\', '/'), UriKind.Absolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
