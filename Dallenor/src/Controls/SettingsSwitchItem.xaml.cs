using Xamarin.Forms;

namespace Dallenor.Controls
{
	/// <summary>
	/// A settings row whose switch (from the row template, bound to IsInputEnabled) swaps the hint
	/// for the Value text.
	/// </summary>
	public partial class SettingsSwitchItem : SettingsBaseItem
	{
		public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(string), typeof(SettingsSwitchItem), null, BindingMode.OneWay);

		public string Value
		{
			get { return (string)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public SettingsSwitchItem()
		{
			InitializeComponent();
		}
	}
}
