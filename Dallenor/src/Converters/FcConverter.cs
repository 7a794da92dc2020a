using System;
using System.Globalization;
using Dallenor.LightProtocol;
using Dallenor.Strings;
using Xamarin.Forms;

namespace Dallenor.Converters
{
    /// <summary>
    /// A foot-candle set point shows as its number; the picker has the unit beside it. The SET_NOW
    /// marker of the GDH sensors shows as its text and converts back to the marker.
    /// </summary>
    public class FcConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fc = (double)value;
            return fc == ProtocolValues.DARKNES_DAYLIGHT_SET_POINT_SET_NOW ? Localization.SetPointSetNowValue : fc.ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (string)value;
            return text == Localization.SetPointSetNowValue ? ProtocolValues.DARKNES_DAYLIGHT_SET_POINT_SET_NOW : double.Parse(text, culture);
        }

        /// <summary>
        /// The set point with its unit, e.g. "50 FC", for display outside the picker.
        /// </summary>
        public string GetFormattedString(double fc)
        {
            return fc == ProtocolValues.DARKNES_DAYLIGHT_SET_POINT_SET_NOW ? Localization.SetPointSetNowValue : string.Format(Localization.SetPointUiFormat, fc);
        }
    }
}
