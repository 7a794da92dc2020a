using Android.App;
using Android.OS;
using Dallenor.Droid.Camera;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dallenor.Droid
{
  [Activity (Label = "@string/app_name")]
  public class MainActivity : FormsAppCompatActivity
  {

    /// <summary>
    /// Starts Forms with the app's own toolbar, registers the Android implementations the shared
    /// code asks DependencyService for, then loads the app.
    /// </summary>
    protected override void OnCreate (Bundle savedInstanceState)
    {
      // Navigation pages inflate this layout, whose DallenorToolbar shows the centred logo or title.
      ToolbarResource = Resource.Layout.Toolbar;

      base.OnCreate (savedInstanceState);

      Forms.Init (this, savedInstanceState);

      DependencyService.Register<Config.Config> ();
      DependencyService.Register<Localization.Localize> ();
      DependencyService.Register<AndroidImpl.AndroidLocation> ();
      DependencyService.Register<Impl.DebugUtilsImpl> ();
      DependencyService.Register<Impl.HockeyAppImpl> ();
      DependencyService.Register<Azure.AzureAuthenticate> ();
      DependencyService.Register<Azure.AzureDatabase> ();
      DependencyService.Register<Azure.ServicePointManager> ();
      DependencyService.Register<CustomRenderers.DialogCreator> ();
      // Picks the Camera2 torch or the legacy camera for this device.
      CameraRegistration.RegisterCameraAPI ();

      LoadApplication (new App ());
    }

  }
}
