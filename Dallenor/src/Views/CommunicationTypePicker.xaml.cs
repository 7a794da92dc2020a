/*
 * Page that shows a communication-type choice for one sensor, backed by a view model that gets the
 * sensor and this page's navigation, with a titled header.
 */
using Xamarin.Forms;
using Dallenor.Models;
using Dallenor.Controls;
using Dallenor.Strings;
using Dallenor.ViewModels;

namespace Dallenor.Views
{
    public partial class CommunicationTypePicker : DallenorContentPage
    {
        public override string HelpFile { get; } = "vlp_legacy";

        public CommunicationTypePicker(Sensor sensor)
        {
            // The view model is set before InitializeComponent, so it is already in place when the
            // XAML loads.
            BindingContext = new ViewModels.CommunicationTypePicker(sensor, Navigation);

            InitializeComponent();

            DallenorNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            DallenorNavigationPage.SetCenterSubtitle(this, Localization.DeviceTypeTitle);
            // TitleSubtitle mode displays both values set above.
            DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
        }  
    }
}
