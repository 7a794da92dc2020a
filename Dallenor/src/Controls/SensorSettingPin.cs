/*
 * Sensor setting control that loads its XAML layout before wiring reordering controls, since those
 * XAML-named elements exist only afterwards.
 */
using Dallenor.Strings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
	public partial class SensorSettingPin : BaseSensorSetting
	{
		public SensorSettingPin(Models.SensorSetting item) : base(item)
		{
			InitializeComponent();

            setupReorderingControls(reorderingControls, item);
		}

        public void ResetPin()
        {
            pin.reset();
        }
	}
}
