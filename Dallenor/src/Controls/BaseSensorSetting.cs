using Dallenor.Models;

namespace Dallenor.Controls
{
	/// <summary>
	/// A settings group on the sensor settings panel. It stands for its SensorSetting among the
	/// panel's children, so the reorder fields read and write that setting.
	/// </summary>
	public class BaseSensorSetting : SensorStackLayout, UIReorderElement
	{
		private SensorSetting setting;

		public ReorderingControls ReorderingControls { get; private set; }

		public BaseSensorSetting(SensorSetting setting)
		{
			this.setting = setting;
		}

		/// <summary>
		/// Call after InitializeComponent: setting Item hands the setting to the named reorder buttons.
		/// </summary>
		protected void setupReorderingControls(ReorderingControls reorderingControls, SensorSetting setting)
		{
			ReorderingControls = reorderingControls;
			Item = setting;
		}

		int UIReorderElement.Id { get { return setting.Id; } }
		public int UIOrder { get { return setting.UIOrder; } set { setting.UIOrder = value; } }
		public bool UIIsVisible { get { return setting.UIIsVisible; } set { setting.UIIsVisible = value; } }
		public bool UIIsFirstItem { get { return setting.UIIsFirstItem; } set { setting.UIIsFirstItem = value; } }
		public bool UIIsLastItem { get { return setting.UIIsLastItem; } set { setting.UIIsLastItem = value; } }
		public bool UIAllowRemove { get { return setting.UIAllowRemove; } }
	}
}
