/*
 * Sets up a sensor-specific page by building a view model from the sensor and page navigation,
 * loading the layout, then giving the navigation bar a sensor title over a device-type subtitle.
 */
using Xamarin.Forms;
using Dallenor.Controls;
using Dallenor.Strings;
using Dallenor.ViewModels;
using Plugin.Connectivity.Abstractions;
using FFImageLoading.Forms;
using Dallenor.Models;

namespace Dallenor.Views
{
    public partial class BLECommunicationTypePicker : DallenorContentPage
    {
        public BLECommunicationTypePicker ( Sensor sensor )
        {
            // Set before InitializeComponent, so bindings in the layout resolve against this view
            // model as soon as elements are created.
            BindingContext = new ViewModels.BLECommunicationTypePickerVM (sensor, Navigation);
            InitializeComponent ();
            DallenorNavigationPage.SetCenterTitle ( this, Strings.StringResources.GetSensorActionBarTitle ( sensor ) );
            DallenorNavigationPage.SetCenterSubtitle ( this, Localization.DeviceTypeTitle );
            // TitleSubtitle mode shows both values set above.
            DallenorNavigationPage.SetCenterMode ( this, DallenorNavigationPage.CenterMode.TitleSubtitle );

        }
    }
}
