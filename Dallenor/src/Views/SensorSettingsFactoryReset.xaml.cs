/*
 * Builds the factory-reset panel from one Pin-type setting for the view model's sensor and adds
 * the resulting view, bound to the view model, as this layout's only child.
 */
using Microsoft.WindowsAzure.MobileServices;

using Newtonsoft.Json;
using Dallenor.Models;
using Dallenor.Controls;
using Xamarin.Forms;
using Dallenor.ViewModels;

namespace Dallenor.Views
{
	public partial class SensorSettingsFactoryReset : DallenorStackLayout
	{
		public SensorSettingsFactoryReset(IBaseView baseView, SensorSettingsFactoryResetVM viewModel)
		{
			InitializeComponent();
			Sensor sensor = viewModel.Sensor;
			int type = viewModel.IsBle ? SensorSettingsOrder.SENSOR_TYPE_BLE : SensorSettingsOrder.SENSOR_TYPE_VLP;
			SensorSetting setting = new SensorSetting(sensor.Id, type, 1, 1, SensorSettingType.Pin);
			View view = SensorSettingUIFactory.CreateView(setting, viewModel.IsBle, null);
			// This layout's own BindingContext is not set here, so the view's bindings resolve
			// against the view model only through this assignment.
			view.BindingContext = viewModel;
			Children.Add(view);
		}
	}
}
