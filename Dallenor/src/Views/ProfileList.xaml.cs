/*
 * Shows a Xamarin.Forms page whose list logic lives in a ProfileListVM, built with optional sensor
 * and profile-type filters. The page forwards its appearing and disappearing events to that view
 * model.
 */
using Xamarin.Forms;
using Dallenor.Controls;
using Dallenor.ViewModels;
using Dallenor.Models;
using Dallenor.Converters;

namespace Dallenor.Views
{
	public partial class ProfileList : DallenorContentPage
	{
		private ProfileListVM vm;

		/// <summary>
		/// Passes null for both filters.
		/// </summary>
		public ProfileList() : this(null, null) { }

        public override string HelpFile { get; } = "vlp_legacy";

        public ProfileList(Sensor filterSensor, ProfileType? filterProfileType)
		{
			vm = new ProfileListVM(this, filterSensor, filterProfileType);
            vm.InterPageNavigation = this.Navigation;
			// Set before InitializeComponent, so XAML bindings resolve against the view model as
			// it loads.
			BindingContext = vm;

			InitializeComponent ();
		}

        public NavigationFactory.ProfileSelected Callback
        {
            // Write-only; it reaches the view model through BindingContext, so it works only while
            // that is still a ProfileListVM.
            set
            {
                (BindingContext as ProfileListVM).Callback = value;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            vm.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            vm.OnDisappearing();
        }
	}
}
