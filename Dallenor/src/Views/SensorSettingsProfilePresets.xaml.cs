using Dallenor.ViewModels;
using Xamarin.Forms;

namespace Dallenor.Views
{
	/// <summary>
	/// Read-only list of the chosen profile's values, with a link to switch the profile.
	/// </summary>
	public partial class SensorSettingsProfilePresets : StackLayout
	{
		public SensorSettingsProfilePresets(SensorSettingsProfilePresetsVM viewModel)
		{
			// Set before InitializeComponent so the XAML bindings resolve against the view model.
			BindingContext = viewModel;
			InitializeComponent();
		}
	}
}
