/*
 * Builds a page for a sensor it cannot work with: it binds a view model that gets this page's
 * navigation, then titles the navigation bar from the sensor with a localized subtitle.
 */
using System;

using Xamarin.Forms;

using Dallenor.Controls;
using Dallenor.ViewModels;

namespace Dallenor.Views
{
	public partial class IncompatibleDevice : DallenorContentPage
	{
		public override String HelpFile
		{
			get;
		} = "vlp_legacy";

		public IncompatibleDevice(Models.Sensor sensor)
		{
			// The context is set before InitializeComponent so that the XAML bindings have it from
			// the start.
			BindingContext = new IncompatibleDeviceVM(Navigation);

			InitializeComponent();

			DallenorNavigationPage.SetCenterTitle(
				this, Strings.StringResources.GetSensorActionBarTitle(sensor));
			DallenorNavigationPage.SetCenterSubtitle(
				this, Strings.Localization.IncompatibleUnresponsiveDevice);
			// This mode makes the bar show both the title and the subtitle set above.
			DallenorNavigationPage.SetCenterMode(
				this, DallenorNavigationPage.CenterMode.TitleSubtitle);
		}
	}
}
