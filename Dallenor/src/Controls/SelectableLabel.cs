/*
 * Label that becomes selected when tapped and sets its own color and weight from app resources. It
 * is accent-colored and bold when enabled and selected, plain when enabled but not selected, and
 * uses a disabled color when not enabled. The styling is worked out again whenever Selected or
 * IsEnabled changes.
 */
namespace Dallenor.Controls
{
	using System.ComponentModel;
	using Xamarin.Forms;

	internal class SelectableLabel : Label
	{
		public SelectableLabel()
		{
			// A tap only ever sets Selected to true; clearing it is left to whatever code sets the
			// property.
			GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() => 
					{
						Selected = true;
					})
			});
			PropertyChanged += SelectableLabel_PropertyChanged;
			// Called once here because the default false for Selected raises no change callback,
			// so the starting colors would otherwise not be set.
			update();
		}

		private void SelectableLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == IsEnabledProperty.PropertyName)
			{
				update();
			}
		}

		public static readonly BindableProperty SelectedProperty = BindableProperty.Create("Selected", typeof(bool), typeof(SelectableLabel), false, BindingMode.OneWay, null,
			OnSelectedChanged);
		public bool Selected
		{
			get{return (bool)GetValue(SelectedProperty);}
			set{SetValue(SelectedProperty, value);}
		}

		private void update()
		{
			if (IsEnabled)
			{
				if (Selected)
				{
					TextColor = (Color)Application.Current.Resources["AccentColor"];
					FontAttributes = FontAttributes.Bold;
				}
				else
				{
					TextColor = (Color)Application.Current.Resources["SettingsSelectableLabelText"];
					FontAttributes = FontAttributes.None;
				}
			}
			else
			{
				TextColor = (Color)Application.Current.Resources["SettingsSelectableLabelTextDisabled"];
				FontAttributes = FontAttributes.None;
			}
		}

		private static void OnSelectedChanged(BindableObject obj, object oldValue, object newValue)
		{
			var view = obj as SelectableLabel;
			view.update();
		}
	}
}
