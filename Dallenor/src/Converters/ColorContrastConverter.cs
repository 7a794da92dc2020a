using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Dallenor.Converters
{
    /// <summary>
    /// Gives the colour of the Type's palette that lies farthest, in RGB, from the given colour,
    /// for text over it. The first palette entry wins a tie.
    /// </summary>
    public class ColorContrastConverter : IValueConverter
    {
        public enum ContrastType
        {
            BlackAndWhite,
            YellowBlueBlack
        }

        public ContrastType Type { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = (Color)value;
            var palette = Type == ContrastType.BlackAndWhite
                ? new[] { Color.Black, Color.White }
                : new[] { Color.Yellow, Color.Blue, Color.Black };
            return palette.OrderByDescending(c => Math.Pow(c.R - color.R, 2) + Math.Pow(c.G - color.G, 2) + Math.Pow(c.B - color.B, 2)).First();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
