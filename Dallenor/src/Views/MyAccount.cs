/*
 * Builds the account page: binds a view model that is given the page itself, then shows a centred
 * title in title-and-subtitle mode in the navigation bar.
 */
using Xamarin.Forms;

using Dallenor.ViewModels;
using Dallenor.Controls;
using Dallenor.Strings;

namespace Dallenor.Views
{
    public partial class MyAccount : DallenorContentPage
    {
        public MyAccount()
        {
            // The context is set before InitializeComponent, so the markup's bindings already have
            // the view model when they are created.
            BindingContext = new MyAccountVM(this);
            InitializeComponent();

            DallenorNavigationPage.SetCenterTitle(this, Localization.NavigationTargetMyAccount);
            DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
        }
    }
}
