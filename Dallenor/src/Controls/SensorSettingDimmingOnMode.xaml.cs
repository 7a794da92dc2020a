/*
 * Loads this control's XAML, then passes its reordering controls and setting item to the base
 * class's setup.
 */
using Dallenor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
    public partial class SensorSettingDimmingOnMode : BaseSensorSetting
	{
		public SensorSettingDimmingOnMode (SensorSetting item) : base(item)
		{
			InitializeComponent ();
			// Must follow InitializeComponent, which assigns reorderingControls from the XAML.
			setupReorderingControls (reorderingControls, item);
		}
	}
}
