using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Dallenor
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            Resources["SensorSettingsItemTemplate"] = CreateSettingsItemTemplate();
            // MainPage is set before any data-manager call, so a screen always exists even if the
            // version check or sync fails or runs long.
            MainPage = NavigationFactory.CreateFirstPage();
            var dataManager = DataManager.DefaultManager;
            
            // Check for new app version.
            dataManager.CheckAppVersion();
            // Forced on launch: pushes and pulls every table, not only those whose last sync failed.
            dataManager.CheckSync(true);            
		}

        protected override void OnStart()
        {
            // Handle when your app starts
            base.OnStart();
            // Lifecycle events are forwarded after the base call.
            ApplicationState.Instance.OnStart();
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            base.OnResume();
            ApplicationState.Instance.OnResume();
        }

        protected override void OnSleep()
        {
            // Handle when your app process is removed from the foreground, or the user moves to the home screen etc
            base.OnSleep();
            ApplicationState.Instance.OnSleep();
        }
    }
}
