/*
 * A list cell with a bindable edit-mode flag. On Android, each change of the flag makes the cell
 * re-measure itself. On other platforms the value is only stored.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
	public class SensorViewCell : ViewCell
	{
		public static readonly BindableProperty EditModeEnabledProperty = BindableProperty.Create(
			propertyName: "EditModeEnabled",
			returnType: typeof(bool),
			declaringType: typeof(SensorViewCell),
			defaultValue: false,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnEditModeEnabledChanged
		);

		/// <summary>
		/// Each change, including one made through a binding, runs OnEditModeEnabledChanged.
		/// </summary>
		public bool EditModeEnabled
		{
			get { return (bool)GetValue(EditModeEnabledProperty); }
			set { SetValue(EditModeEnabledProperty, value); }
		}

		private static void OnEditModeEnabledChanged(BindableObject obj, object oldValue, object newValue) {
			if (Device.OS == TargetPlatform.Android) {
				((SensorViewCell) obj).ForceUpdateSize();
			}
		}
	}
}
