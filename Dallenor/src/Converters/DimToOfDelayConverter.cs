using System;
using System.Globalization;
using Dallenor.Models;
using Xamarin.Forms;

namespace Dallenor.Converters
{
    /// <summary>
    /// A dim-to-off delay shows as its formatted duration or its "never" text. The text
    /// converts back to the SensorsData entry that shows it.
    /// </summary>
    public class DimToOfDelayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SensorsData.Instance.GetDimToOfDelayFromString((string)value);
        }
    }
}
