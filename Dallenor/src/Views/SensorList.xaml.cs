using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dallenor.Controls;
using Dallenor.Strings;
using Dallenor.ViewModels;

namespace Dallenor.Views {
	public partial class SensorList : EditContentPage {
	}
}
