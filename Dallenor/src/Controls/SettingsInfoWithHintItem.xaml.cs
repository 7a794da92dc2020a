/*
 * A settings row that shows a title, a value and a tappable hint image. Title writes straight to
 * its label. Value is bindable and is copied into the value label on each change. Tapping the
 * image runs whatever HintCommand is bound at that moment, and does nothing if none is bound.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.Controls
{
	public partial class SettingsInfoWithHintItem : Grid
	{
		public static readonly BindableProperty ValueProperty = BindableProperty.Create(
			"Value",
			typeof(string),
			typeof(SettingsInfoItem),
			"",
			propertyChanged: OnValueChanged,
			propertyChanging: null,
			defaultValueCreator: null,
			coerceValue: null,
			validateValue: null
		);

		public static readonly BindableProperty HintCommandProperty = BindableProperty.Create(
			"HintCommand",
			typeof(ICommand),
			typeof(SettingsInfoItem),
			null, 
			BindingMode.OneWay
		);

		public SettingsInfoWithHintItem()
		{
			InitializeComponent();

			// HintCommand is read when the tap happens, so rebinding the command later needs no
			// new recognizer.
			imageContainer.GestureRecognizers.Add(new TapGestureRecognizer {
				Command = new Command(() => HintCommand?.Execute(null))
			});
		}

		public new string Title { set { labelTitle.Text = value; } }

		public string Value
		{
			get { return(string)GetValue(ValueProperty); }   
			set { SetValue(ValueProperty, value); }
		}

		public ICommand HintCommand
		{
			get { return (ICommand)GetValue(HintCommandProperty); }
			set { SetValue(HintCommandProperty, value); }
		}

		static void OnValueChanged(BindableObject obj, object oldValue, object newValue)
		{
			var self = obj as SettingsInfoWithHintItem;
			self.labelValue.Text = newValue as string;
		}
	}
}
