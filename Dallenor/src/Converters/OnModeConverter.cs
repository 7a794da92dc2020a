using System;
using System.Globalization;
using Dallenor.Models;
using Xamarin.Forms;

namespace Dallenor.Converters
{
    /// <summary>
    /// An on mode shows as its translation. The text
    /// converts back to the SensorsData entry that shows it.
    /// </summary>
    public class OnModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SensorsData.Instance.GetOnModeFromString((string)value);
        }
    }
}
