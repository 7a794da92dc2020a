using System;
using System.Globalization;
using Dallenor.Models;
using Dallenor.Strings;
using Xamarin.Forms;

namespace Dallenor.Converters
{
    /// <summary>
    /// A photocell mode shows as the Localization entry "PhotocellMode" + its name; an unknown text
    /// converts back to null.
    /// </summary>
    public class PhotocellModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Localization.ResourceManager.GetString("PhotocellMode" + value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (PhotoCellMode mode in Enum.GetValues(typeof(PhotoCellMode)))
            {
                if ((string)Convert(mode, targetType, parameter, culture) == (string)value)
                {
                    return mode;
                }
            }
            return null;
        }
    }
}
