using System;
using System.Globalization;
using Dallenor.Models;
using Xamarin.Forms;

namespace Dallenor.Converters
{
    /// <summary>
    /// An occupancy time delay shows as its formatted duration. The text
    /// converts back to the SensorsData entry that shows it.
    /// </summary>
    public class OccupancyTimeDelayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SensorsData.Instance.GetOccupancyTimeDelayFromString((string)value);
        }
    }
}
