/*
 * Builds the about page by binding a view model, loading the layout, and giving the navigation bar
 * a localized centered title with no subtitle.
 */
using Xamarin.Forms;
using Dallenor.ViewModels;
using Dallenor.Controls;
using Dallenor.Strings;

namespace Dallenor.Views
{
    public partial class AboutPage : DallenorContentPage
    {
        public AboutPage()
        {
            // Set before the layout loads, so the layout's bindings resolve against this view
            // model from the start.
            BindingContext = new AboutPageVM(this);
            InitializeComponent();
            DallenorNavigationPage.SetCenterTitle(this, Localization.AboutTitle);
            DallenorNavigationPage.SetCenterSubtitle(this, null);
            DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);

        }
    }
}
