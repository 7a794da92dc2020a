/*
 * Holds shared flags for whether sensor order and sensor-setting order are being edited, through
 * one lazily created instance. Cancelling a mode drops the matching cached order in DataManager
 * and clears its flag. It does nothing when the mode is already off.
 */
using System;

namespace Dallenor.Models
{
	public class EditMode
	{
		private static EditMode instance;

		public static EditMode Instance {
			get {
				if (instance == null) {
					instance = new EditMode ();

				}
				return instance;
			}
		}
			

		public void CancelSensorEditMode()
		{
            if (IsSensorEditEnabled)
            {
                DataManager.DefaultManager.InvalidateSensorOrdersCache();
                IsSensorEditEnabled = false;
            }
		}

		public void CancelSensorSettingsEditMode()
		{
            if (IsSensorSettingsEditEnabled)
            {
                DataManager.DefaultManager.InvalidateSensorSettingOrdersCache();
                IsSensorSettingsEditEnabled = false;
            }		    
		}

		public Boolean IsSensorEditEnabled
		{
			get; set;
		}

		public Boolean IsSensorSettingsEditEnabled
		{
			get; set;
		}
	}
}
