/*
 * Builds the editor view for a sensor setting, choosing the view class by the setting's Type. For
 * Pin settings the BLE flag picks between two views. Any view it builds gets the given view model
 * as its binding context. An unrecognised type yields null, so callers must handle a null result.
 */
using System;
using Dallenor.Models;
using Dallenor.ViewModels;

namespace Dallenor.Controls
{
	public static class SensorSettingUIFactory
	{
		public static BaseSensorSetting CreateView(SensorSetting setting, bool ble, SensorSettingsCustomVM vm)
		{
			BaseSensorSetting control = null;
			switch (setting.Type) {
			case SensorSettingType.Pin:
				// The ble flag matters only here; every other type ignores it.
				if (ble) {
					control = new SensorSettingPinBle(setting);
				} else {
					control = new SensorSettingPin(setting);						
				}
				break;

			case SensorSettingType.Testing:
				control = new SensorSettingTesting(setting);
				break;

			case SensorSettingType.Occupancy:
				control = new SensorSettingOccupancy(setting);
				break;

			case SensorSettingType.Trim:
				control = new SensorSettingTrim(setting);
				break;

			case SensorSettingType.DimmingDimToOfTimeDelay:
				control = new SensorSettingDimmingDimToOfTimeDelay(setting);
				break;

			case SensorSettingType.DimmingOnMode:
				control = new SensorSettingDimmingOnMode(setting);
				break;

			case SensorSettingType.Photocell:
				control = new SensorSettingPhotocell(setting);
				break;

			default:
				control = null;
				break;
			}

			if (control != null) {
				control.BindingContext = vm;
			}

			return control;
		}
	}
}
