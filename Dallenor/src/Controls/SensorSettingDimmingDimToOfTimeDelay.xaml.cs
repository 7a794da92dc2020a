/*
 * Builds a sensor-setting view from its XAML layout, then links its reordering controls to the
 * given setting item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dallenor.Models;
using Dallenor.Strings;

namespace Dallenor.Controls
{
	public partial class SensorSettingDimmingDimToOfTimeDelay : BaseSensorSetting
    {
        public SensorSettingDimmingDimToOfTimeDelay(SensorSetting item) : base(item)
		{
			InitializeComponent();
            // This must follow InitializeComponent, which assigns the XAML-named
            // reorderingControls field; before that call the field is null.
            this.setupReorderingControls(reorderingControls, item);
		}
	}
}
