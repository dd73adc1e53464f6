using System;
using System.Globalization;
using System.Windows.Data;

namespace Utils.Converters
{
    /// <summary>
    /// Fills the current culture's region into an address given as the parameter, e.g.
    /// "http://host/{0}/support" gives "http://host/en-us/support".
    /// </summary>
    public class LocalizationRegionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format((string)parameter ?? string.Empty, CultureInfo.CurrentUICulture.Name.ToLowerInvariant());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
