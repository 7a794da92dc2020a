/*
 * Supplies fixed delay values and the asset base path, and reads the app version name and screen
 * width from the current Forms context.
 */
using Dallenor.Config;

namespace Dallenor.Droid.Config
{
  using Dallenor.Config;
  using Android.Content;
  using Android.Content.PM;

  internal class Config : IConfig
  {
    public int DelayBeforeInflatingHeavyActivities
    {
      get
      {
        return 150;
      }
    }

    public int DelayBeforeNavigationPaneSwitching
    {
      get
      {
        return 200;
      }
    }

    public int DelayBeforeInflatingHeavyViews
    {
      get
      {
        return 5;
      }
    }

    public string Version
    {
      get
      {
        var context = Xamarin.Forms.Forms.Context;
        PackageManager packageManager = context.PackageManager;
        // Version is the versionName of the installed package, looked up by this app's own package
        // name.
        return packageManager.GetPackageInfo(context.PackageName, 0).VersionName;
      }
    }

    public string BaseAssetsPath
    {
      get
      {
        return "file:///android_asset/";
      }
    }

    public int DeviceWidth
    {
      get
      {
        var displayMetrics = Xamarin.Forms.Forms.Context.Resources.DisplayMetrics;
        // Dividing pixels by density gives the width in density-independent units; for example,
        // 1080 pixels at density 3 gives 360.
        return (int)(displayMetrics.WidthPixels / displayMetrics.Density);
      }
    }
  }
}
