/*
 * Shows a bundled HTML help file in a web view under the title Help, with no subtitle.
 */
using Dallenor.Config;
using Dallenor.Controls;
using Xamarin.Forms;

namespace Dallenor.Views
{
    public partial class HelpPage : DallenorContentPage
    {
        public HelpPage(string helpFile)
        {
            InitializeComponent();
            DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
            DallenorNavigationPage.SetCenterTitle(this, Strings.Localization.Help);
            DallenorNavigationPage.SetCenterSubtitle(this, null);

            var config = DependencyService.Get<IConfig>();

            // For example, helpFile "vlp_legacy" gives BaseAssetsPath + "Help/vlp_legacy.html".
            // The name is not checked.
            WebView.Source = config.BaseAssetsPath + "Help/" + helpFile + ".html";
        }
    }
}
