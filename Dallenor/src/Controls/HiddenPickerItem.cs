/*
 * A PickerItem subtype that always passes 0 to its base constructor.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public class HiddenPickerItem : PickerItem
    {
        public HiddenPickerItem() : base(0) { }
    }
}
