/*
 * Gives the identity client its Android platform parameters, built from the current Forms
 * activity, and wipes all web view cookies with the cookie API that fits the Android version.
 */
using Dallenor.Azure;
using Xamarin.Forms;
using Android.OS;
using Android.Webkit;
using Microsoft.Identity.Client;
using Android.App;

namespace Dallenor.Droid.Azure
{
	class AzureAuthenticate: IAzureAuthenticate
	{
		public IPlatformParameters CreatePlaytformParameters()
		{
			return new PlatformParameters(Forms.Context as Activity);
		}

		public void ClearWebViewCookies()
		{
			// From API 22 the cookie manager removes and flushes directly; earlier versions wrap
			// the removal in a sync manager so the change is written out.
			if ((int)Build.VERSION.SdkInt >= 22)
			{
				CookieManager.Instance.RemoveAllCookies(null);
				CookieManager.Instance.Flush();
			}
			else
			{
				CookieSyncManager csm = CookieSyncManager.CreateInstance(Android.App.Application.Context);
				csm.StartSync();
				CookieManager cm = CookieManager.Instance;
				cm.RemoveAllCookie();
				cm.RemoveSessionCookie();
				csm.StopSync();
				csm.Sync();
			}
		}
	}
}
