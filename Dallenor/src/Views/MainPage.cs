/*
 * Root master-detail page whose master pane is a NavigationPane holding this page.
 */
using Xamarin.Forms;

namespace Dallenor.Views
{
    public class MainPage : MasterDetailPage
    {
        public MainPage ()
        {
            Master = new NavigationPane(this);
        }
    }
}
