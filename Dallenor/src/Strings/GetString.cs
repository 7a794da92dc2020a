/*
 * A XAML markup extension that looks up the Text key in the embedded Localization resources. It
 * uses the culture that the platform ILocalize service reported when the extension was built. A
 * null Text gives an empty string, and an unknown key gives the key itself.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Strings
{
    [ContentPropertyAttribute("Text")]
    public class GetString : IMarkupExtension
    {
        private readonly CultureInfo ci;

        private const string ResourceId = "Dallenor.Strings.Localization";

        public GetString()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            ResourceManager rm = new ResourceManager(ResourceId, typeof(GetString).GetTypeInfo().Assembly);

            string translation = rm.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }
    }
}
