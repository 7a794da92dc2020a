using System;
using System.Globalization;
using Dallenor.Models;
using Xamarin.Forms;

namespace Dallenor.Converters
{
    /// <summary>
    /// A test mode shows as its localized name, which converts back to the SensorsData entry.
    /// </summary>
    public class TestModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((TestMode)value)?.LocalizedName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SensorsData.Instance.GetTestModeFromString((string)value);
        }
    }
}
