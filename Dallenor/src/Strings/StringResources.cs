/*
 * Looks up localized strings from code, with the culture read once from ILocalize when the class
 * is first used. Get returns null for an unknown key, unlike the XAML extension, which falls back
 * to the key. GetSensorActionBarTitle fills the localized title format with the sensor's
 * Description.
 */
using Dallenor.Models;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;

namespace Dallenor.Strings
{
    class StringResources
    {
        private static readonly CultureInfo ci;

        private const string ResourceId = "Dallenor.Strings.Localization";

        /// <summary>
        /// Captures the culture only once, so a later change of device language is not picked up
        /// while the process runs.
        /// </summary>
        static StringResources()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public static CultureInfo CultureInfo
        {
            get
            {
                return ci;
            }
        }

        public static string Get(string key)
        {
            ResourceManager rm = new ResourceManager(ResourceId, typeof(StringResources).GetTypeInfo().Assembly);

            return rm.GetString(key, ci);
        }

        public static string GetSensorActionBarTitle(Sensor sensor)
        {
            return string.Format(Localization.SensorActionBarTitleFormat, sensor.Description);
        }
    }
}
