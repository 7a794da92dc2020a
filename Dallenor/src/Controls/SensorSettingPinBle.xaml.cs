using Dallenor.Models;
using Xamarin.Forms;

#if __ANDROID__
using Android.Content;
#endif

namespace Dallenor.Controls
{
	/// <summary>
	/// Encapsulates a group containing device security PIN settings.
	/// </summary>
	public partial class SensorSettingPinBle : BaseSensorSetting
	{

        public SensorSettingPinBle(SensorSetting item)
			: base(item)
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
