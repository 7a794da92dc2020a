/*
 * Exposes the app version and four commands for the about page, all created once in the
 * constructor. The commands dial the contact phone number, open the privacy policy or the terms in
 * an in-app web view on the view's navigation stack, and show the feedback screen from a
 * DependencyService implementation.
 */
using Dallenor.Strings;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    internal class AboutPageVM
    {
        private string version;

        public AboutPageVM(Controls.IBaseView view)
        {
            // Read once at construction, so Version does not change for the life of this object.
            version = DependencyService.Get<Config.IConfig>().Version;
            OpenPhoneNumber = new Command(openPhoneNumber);
            OpenPrivacyPolicy = new Command(() => NavigationFactory.OpenHttpWebView(view.Navigation, Localization.AboutPrivacyPolicy, "https://www.lighting-vendor.example/privacy-policy"));
            OpenTerms = new Command(()=> NavigationFactory.OpenHttpWebView(view.Navigation, Localization.AboutTerms, "https://www.lighting-vendor.example/site-terms"));
            OpenFeedback = new Command(() => DependencyService.Get<Impl.IHockeyApp>().ShowFeedback());

            void openPhoneNumber()
            {
                // If opening the tel: URI throws, the exception is caught and shown as a generic
                // error dialog, so it does not propagate out of the command.
                try
                {
                    Device.OpenUri(new System.Uri($"tel:{ Localization.ContactUsPhoneNumber}"));
                }
                catch
                {
                    view.ShowMessageDialog(Localization.Error, Localization.GenericError, Localization.OK);
                }
            }
        }

        public string Version => version;

        public ICommand OpenPhoneNumber { get; private set; }
        public ICommand OpenPrivacyPolicy { get; private set; }
        public ICommand OpenTerms { get; private set; }
        public ICommand OpenFeedback { get; private set; }
    }
}
