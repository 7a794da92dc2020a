/*
 * Fills this stack layout with one view per sensor setting, built by a factory, and remembers any
 * pin views so their pin can be reset later. ShowSettings replaces all previous content, and
 * resetPin acts only on pin views created by the most recent call.
 */
using Dallenor.Controls;
using Dallenor.Models;
using Dallenor.ViewModels;
using FFImageLoading.Forms;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dallenor.Views
{
	public partial class SensorSettingsCustom : DallenorStackLayout
	{
        SensorSettingsCustomVM viewModel;


        public SensorSettingsCustom(SensorSettingsCustomVM viewModel)
		{
            this.viewModel = viewModel;
			BindingContext = viewModel;
			InitializeComponent();
            // The view model receives a back-reference to this view after the XAML has loaded.
            viewModel.Page = this;
            
		}

        SensorSettingPin pinViewVlp = null;
        SensorSettingPinBle pinViewBle = null;
        public void ShowSettings(List<SensorSetting> settings, bool ble)
        {
            // References are cleared along with the children so that no stale pin view survives a
            // rebuild.
            pinViewVlp = null;
            pinViewBle = null;
            Children.Clear(); 

            foreach (SensorSetting setting in settings)
            {
                BaseSensorSetting view = SensorSettingUIFactory.CreateView(setting, ble, viewModel);
                // If several settings produce pin views of one kind, only the last is kept.
                if (view is SensorSettingPin)
                {
                    pinViewVlp = (SensorSettingPin) view;
                }
                else if (view is SensorSettingPinBle) {
                    pinViewBle = (SensorSettingPinBle) view;
                }
                // The factory may return null, and such settings are skipped.
                if (view != null)
                {
                    Children.Add(view);
                }
            }        
        }

        public void resetPin()
        {
            if (pinViewVlp != null) {
                pinViewVlp.ResetPin();
            }

            if (pinViewBle != null) {
                pinViewBle.ResetPin();
            }
        }
    }
}
