/*
 * Shows the page at a given URL under a given title. The page's loading indicator is shown while
 * each navigation in the web view is under way and hidden when it finishes.
 */
using Dallenor.Controls;
using Xamarin.Forms;

namespace Dallenor.Views
{
    public partial class HttpWebView : DallenorContentPage
    {
        public HttpWebView(string title, string url)
        {
            InitializeComponent();
            DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
            DallenorNavigationPage.SetCenterTitle(this, title);
            DallenorNavigationPage.SetCenterSubtitle(this, null);

            WebView.Source = url;
            WebView.Navigating += WebView_Navigating;
            WebView.Navigated += WebView_Navigated;
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // This runs for every navigation, including links followed inside the page.
            ShowLoading();
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Navigated is raised whatever the result, so the indicator is hidden after a failed
            // load too.
            HideLoading();
        }
    }
}
