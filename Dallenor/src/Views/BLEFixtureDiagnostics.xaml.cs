/*
 * Shows diagnostics for one sensor's Bluetooth device: the constructor builds and binds a view
 * model from the device, PIN and page controls, then sets the title bar, and popping the page is
 * passed on to that view model.
 */
using Xamarin.Forms;

using Dallenor.Models;
using Dallenor.ViewModels;
using Dallenor.Controls;
using Dallenor.Strings;
using Dallenor.Bluetooth;

namespace Dallenor.Views
{
    public partial class BLEFixtureDiagnostics : DallenorContentPage
    {
		private BLEFixtureDiagnosticsVM vm;

        public BLEFixtureDiagnostics(Sensor sensor, IDevice device, string pinCode)
        {
            InitializeComponent();

            // toast and identifyButton are XAML-named elements, assigned only once
            // InitializeComponent has run, so this line must follow it.
            vm = new BLEFixtureDiagnosticsVM(this, toast, identifyButton, device, pinCode);
            this.BindingContext = vm;

            DallenorNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            DallenorNavigationPage.SetCenterSubtitle(this, Localization.FixtureDiagnostics);
            DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
        }

        public override void OnPopped()
        {
            base.OnPopped();

			vm.OnPopped();
        }
    }
}
