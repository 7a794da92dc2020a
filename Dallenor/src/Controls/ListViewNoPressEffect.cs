/*
 * List view that clears its selection as soon as an item is selected, so no item stays selected.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public class ListViewNoPressEffect : RecycleListView
    {
        public ListViewNoPressEffect() 
        {
            ItemSelected += ListViewNoPressEffect_ItemSelected;
        }

        void ListViewNoPressEffect_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            SelectedItem = null;
        }
    }
}
