/*
 * Xamarin.Forms page that lists available BLE fixtures for one sensor. The constructor builds a
 * rows view whose factory creates a fixture row for each fixture, wires it into a view model,
 * binds to it and sets a title and subtitle in the navigation bar. The appearing, disappearing and
 * popped events are passed on to the view model.
 */
using Xamarin.Forms;
using Dallenor.Bluetooth;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using Dallenor.Controls;
using Dallenor.Models;
using Dallenor.ViewModels;

namespace Dallenor.Views
{
	public partial class BLEDiagnosticsDeviceList : DallenorContentPage
	{
		private BLEDiagnosticsDeviceListVM model;

		public BLEDiagnosticsDeviceList(Sensor sensor)
		{
            // The same dictionary is handed to the view model below.
            Resources = new ResourceDictionary();

			InitializeComponent();

		    // The lambda reads the model field each time it runs, not when it is created, so rows
		    // get whatever view model is assigned at that moment.
		    BLEFixturesRowsView rowsView = new BLEFixturesRowsView(this, bleFixturesList, (baseView, fixture) =>
		    {
		        return new FixtureRowItem(baseView, bleFixturesList, model, fixture, false, true, null);
		    });

            model = new BLEDiagnosticsDeviceListVM(this, toast, sensor, rowsView, Resources);

            BindingContext = model;

            DallenorNavigationPage.SetCenterTitle(this, Strings.StringResources.GetSensorActionBarTitle(sensor));
            DallenorNavigationPage.SetCenterSubtitle(this, Dallenor.Strings.Localization.AvailableBLEFixtures);
	        DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
		}
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            model.OnAppearing();
        }

	    protected override void OnDisappearing()
	    {
            base.OnDisappearing();

            model.OnDisappearing();

	        // Closes any popup open on the fixture list when the page goes away.
	        bleFixturesList.DismissPopup();
		}

        public override void OnPopped()
	    {
	        base.OnPopped();

	        model.OnPopped();
	    }
	}
}
