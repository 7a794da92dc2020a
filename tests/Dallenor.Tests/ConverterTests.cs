/*
 * Checks the value converters used by bindings: boolean negation both ways, FcConverter's number
 * text and its -1000 value shown as the localized set-now text, that the text of every picker
 * value converts back to that same value, and ColorContrastConverter's choice of palette colour.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dallenor.Converters;
using Dallenor.Models;
using Dallenor.Strings;
using Xamarin.Forms;
using Xunit;

namespace Dallenor.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// With the invariant culture, "0.5" and "150" are printed and parsed with a dot whatever
        /// the machine's culture.
        /// </summary>
        static readonly CultureInfo C = CultureInfo.InvariantCulture;

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NegateBooleanNegatesBothWays(bool value)
        {
            var converter = new NegateBooleanConverter();
            Assert.Equal(!value, converter.Convert(value, typeof(bool), null, C));
            Assert.Equal(!value, converter.ConvertBack(value, typeof(bool), null, C));
        }

        [Fact]
        public void FcShowsTheNumberOrSetNow()
        {
            var converter = new FcConverter();
            Assert.Equal("0.5", converter.Convert(0.5, typeof(string), null, C));
            Assert.Equal(150.0, converter.ConvertBack("150", typeof(object), null, C));
            // -1000.0 shows as Localization.SetPointSetNowValue, and that text converts back to
            // -1000.0; any other number is shown and parsed as plain text.
            Assert.Equal(Localization.SetPointSetNowValue, converter.Convert(-1000.0, typeof(string), null, C));
            Assert.Equal(-1000.0, converter.ConvertBack(Localization.SetPointSetNowValue, typeof(object), null, C));
            Assert.Equal(string.Format(Localization.SetPointUiFormat, 50.0), converter.GetFormattedString(50));
        }

        /// <summary>
        /// Each row pairs a converter with every value its picker offers; for the photocell, that
        /// is every PhotoCellMode.
        /// </summary>
        public static TheoryData<IValueConverter, IEnumerable<object>> PickerValues => new TheoryData<IValueConverter, IEnumerable<object>> {
            { new OccupancyTimeDelayConverter(), SensorsData.Instance.OccupancyTimeDelays },
            { new DimToOfDelayConverter(), SensorsData.Instance.DimToOfDelays },
            { new OnModeConverter(), SensorsData.Instance.OnModes },
            { new PhotocellModeConverter(), Enum.GetValues(typeof(PhotoCellMode)).Cast<object>() },
        };

        [Theory]
        [MemberData(nameof(PickerValues))]
        public void PickerTextConvertsBackToItsValue(IValueConverter converter, IEnumerable<object> values)
        {
            foreach (var value in values)
            {
                // The culture is null here, so these converters must work without one.
                var text = (string)converter.Convert(value, typeof(string), null, null);
                Assert.False(string.IsNullOrEmpty(text));
                // Two values sharing one text would fail here, because the text would convert back
                // to only one of them.
                Assert.Equal(value, converter.ConvertBack(text, typeof(object), null, null));
            }
        }

        /// <summary>
        /// Cases: on BlackAndWhite, white gets black and dark grey #202020 gets white; on
        /// YellowBlueBlack, black gets yellow, yellow gets blue and white gets black.
        /// </summary>
        [Theory]
        [InlineData(ColorContrastConverter.ContrastType.BlackAndWhite, "#FFFFFF", "#000000")]
        [InlineData(ColorContrastConverter.ContrastType.BlackAndWhite, "#202020", "#FFFFFF")]
        [InlineData(ColorContrastConverter.ContrastType.YellowBlueBlack, "#000000", "#FFFF00")]
        [InlineData(ColorContrastConverter.ContrastType.YellowBlueBlack, "#FFFF00", "#0000FF")]
        [InlineData(ColorContrastConverter.ContrastType.YellowBlueBlack, "#FFFFFF", "#000000")]
        public void ContrastPicksTheFarthestPaletteColour(ColorContrastConverter.ContrastType type, string color, string expected)
        {
            var converter = new ColorContrastConverter { Type = type };
            Assert.Equal(Color.FromHex(expected), converter.Convert(Color.FromHex(color), typeof(Color), null, C));
        }
    }
}
