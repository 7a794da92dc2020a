/*
 * Reports whether device location services are on, and opens the system location settings screen.
 * The Android API level decides which setting is read.
 */
using Dallenor.AndroidImpl;
using Android.Content;
using Android.OS;
using Android.Provider;
using Xamarin.Forms;

namespace Dallenor.Droid.AndroidImpl
{
	internal class AndroidLocation: IAndroidLocation
	{
		public bool IsLocationEnabled
		{
            get
            {
                int locationMode = 0;

                // On API 19 and later the location mode setting is read; a missing setting leaves
                // the mode at 0, which counts as disabled.
                if ((int)Build.VERSION.SdkInt >= 19)
                {
                    try
                    {
                        locationMode = Settings.Secure.GetInt(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.LocationMode);
                    }
                    catch (Settings.SettingNotFoundException) { }

                    return locationMode != 0;
                }
                else
                {
                    // Older versions store a list of allowed providers, and an empty or null value
                    // means no provider is on.
                    var locationProviders = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.LocationProvidersAllowed);

                    return !string.IsNullOrEmpty(locationProviders);
                }
            }

		}

		public void OpenLocationSettings()
		{
			Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
			// NewTask is needed because the activity is started from the application context
			// rather than from an activity.
			intent.SetFlags(ActivityFlags.NewTask);
			Android.App.Application.Context.StartActivity(intent);
		}
	}
}
