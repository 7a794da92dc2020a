using Dallenor.Controls;
using Dallenor.ViewModels;
using Xamarin.Forms;

namespace Dallenor.Views
{
    /// <summary>
    /// The "hamburger" menu's list of options, essentially a sidebar on large screens
    /// </summary>
    public partial class NavigationPane : DallenorContentPage
    {
        /// <summary>
        /// Initializes this view
        /// </summary>
        /// <param name="masterDetailPage">The MasterDetailPage this is attached to</param>
        public NavigationPane(MasterDetailPage masterDetailPage)
        {
            InitializeComponent();
            // The view model gets the MasterDetailPage so tapped entries and log-out can drive its
            // navigation; the XAML bindings resolve against this context.
            BindingContext = new NavigationPaneVM(masterDetailPage);
        }

        /// <summary>
        /// Clears the selection of the list
        /// </summary>
        /// <param name="sender">The ListView</param>
        /// <param name="e">Event data</param>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Only the NavigationListView in the XAML is wired here, so the sender is that
            // ListView.
            var listView = sender as ListView;
            // Setting SelectedItem to null raises ItemSelected again with a null item; this
            // handler only clears, so the re-entry is harmless. Navigation lives in ItemTapped,
            // which still fires when the same row is tapped twice.
            listView.SelectedItem = null;
        }

        /// <summary>
        /// Handles the navigation when you tap on a tile
        /// </summary>
        /// <param name="sender">The ListView</param>
        /// <param name="e">The event data</param>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (BindingContext as NavigationPaneVM).ItemTappedCommand.Execute(e.Item);
        }
    }
}
