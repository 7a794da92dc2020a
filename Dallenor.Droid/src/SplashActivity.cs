/*
 * Launcher entry point drawn in the Theme.Splash style. On creation it starts MainActivity and
 * finishes at once, so the splash never stays on the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Dallenor.Droid
{
  [Activity (Label = "@string/app_name", MainLauncher = true, Theme = "@style/Theme.Splash")]
  public class SplashActivity : Activity
  {

    protected override void OnCreate (Bundle savedInstanceState)
    {
      base.OnCreate (savedInstanceState);

      StartActivity (typeof (MainActivity));
      Finish ();
    }

  }
}
