/*
 * Base view for settings rows that only declares bindable properties shared by subclasses and
 * their templates; it lays nothing out and reacts to no property change itself.
 */
namespace Dallenor.Controls
{
	using Xamarin.Forms;

	public class SettingsBaseItem : ContentView
	{
		/// <summary>
		/// Default for TitleWidth; it is read when TitleWidthProperty is created.
		/// </summary>
		public static readonly int DEFAULT_TITLE_WIDTH = 95;

		public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(SettingsBaseItem), null, BindingMode.OneWay);

		public string Title
		{
			get{return (string)GetValue(TitleProperty);}
			set{SetValue(TitleProperty, value);}
		}

		public static readonly BindableProperty HintProperty = BindableProperty.Create("Hint", typeof(string), typeof(SettingsBaseItem), null, BindingMode.OneWay);

		public string Hint
		{
			get{return (string)GetValue(HintProperty);}
			set{SetValue(HintProperty, value);}
		}
			
		/// <summary>
		/// TwoWay by default, so a binding on IsInputEnabled also sends changes made on the view
		/// back to its source; it starts as false.
		/// </summary>
		public static readonly BindableProperty IsInputEnabledProperty = BindableProperty.Create("IsInputEnabled", typeof(bool), typeof(SettingsBaseItem), false, BindingMode.TwoWay);

		public bool IsInputEnabled
		{
			get{return (bool)GetValue(IsInputEnabledProperty);}
			set{SetValue(IsInputEnabledProperty, value);}
		}


		public static readonly BindableProperty StateProperty = BindableProperty.Create("State", typeof(ViewState), typeof(SettingsBaseItem), ViewState.Enabled, BindingMode.OneWay);

		/// <summary>
		/// Declared with new, so it applies only when the view is used as SettingsBaseItem or a
		/// subclass; access through a base type does not reach this property.
		/// </summary>
		public new ViewState State
		{
			get{return (ViewState)GetValue(StateProperty);}
			set{SetValue(StateProperty, value);}
		}

		/// <summary>
		/// Starts at DEFAULT_TITLE_WIDTH, that is 95, and holds whole units only.
		/// </summary>
		public static readonly BindableProperty TitleWidthProperty = BindableProperty.Create("TitleWidth", typeof(int), typeof(SettingsBaseItem), DEFAULT_TITLE_WIDTH, BindingMode.OneWay);

		public int TitleWidth
		{
			get{return (int)GetValue(TitleWidthProperty);}
			set{SetValue(TitleWidthProperty, value);}
		}
	}
}
