using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
    public partial class BLEProgressToast : ExtendedFrame
    {
    }
}
