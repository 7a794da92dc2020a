/*
 * A Xamarin.Forms page that passes a Sensor to a BLEDetermineTypeVM view model and relays its own
 * lifecycle events to that model. The constructor loads the XAML, wraps bleFixturesList in a rows
 * view that builds FixtureRowItem rows, then creates the model and makes it the binding context.
 * Appearing, disappearing and popping each run the base page's handler before the model's.
 */
using Dallenor.Bluetooth;
using Dallenor.Controls;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Views{
    public partial class BLEDetermineType : DallenorContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            model.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            model.OnDisappearing();

            // Dismiss any BLE Fixtures or filters popups if the back gesture/button is used
            bleFixturesList.DismissPopup();
        }

        public override void OnPopped()
        {
            base.OnPopped();

            model.OnPopped();
        }



        BLEDetermineTypeVM model;

        /// <summary>
        /// Static, so it can set the centered title and subtitle on any page, not only this one.
        /// </summary>
        public static void PageInitialize(Page page)
        {
            DallenorNavigationPage.SetCenterTitle(page, Localization.DetermineDeviceType);
            DallenorNavigationPage.SetCenterSubtitle(page, Localization.BLETest);
            DallenorNavigationPage.SetCenterMode(page, DallenorNavigationPage.CenterMode.TitleSubtitle);
        }

        public override string HelpFile => "vlp_legacy";



        public BLEDetermineType(Sensor sensor)
        {
            // The same dictionary instance is later handed to the view model.
            Resources = new ResourceDictionary();

            InitializeComponent();

            // The factory reads the model field when a row is built, so it sees the view model
            // assigned below only if rows are created after that assignment.
            BLEFixturesRowsView bleFixturesRowsView = new BLEFixturesRowsView(this, bleFixturesList, (IBaseView baseView, IDevice fixture) =>
            {
                return new FixtureRowItem(baseView, bleFixturesList, model, fixture, false, false, null);
            });

            // Create view model
            model = new BLEDetermineTypeVM(this, toast, sensor, 
                bleFixturesRowsView, Resources);

            BindingContext = model;

            PageInitialize(this);

        }
    }
}
