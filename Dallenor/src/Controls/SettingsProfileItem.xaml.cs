/*
 * Keeps a bindable string Value and the child entry labelValue in step both ways: typing updates
 * Value, and setting Value, including through its default two-way binding, writes the text back
 * into the entry.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
	public partial class SettingsProfileItem : StackLayout
	{
		public SettingsProfileItem ()
		{
			InitializeComponent ();
			labelValue.TextChanged += LabelValue_TextChanged;
		}

		private void LabelValue_TextChanged(object sender, TextChangedEventArgs e) {
			this.Value = e.NewTextValue;
		}

		public static readonly BindableProperty ValueProperty =
			BindableProperty.Create ("Value", typeof(string), typeof(SettingsProfileItem), "", BindingMode.TwoWay, null, OnValueChanged);
		
		public string Value {
			get { return (string)GetValue (ValueProperty); }
			set { SetValue (ValueProperty, value); }
		}

		/// <summary>
		/// Writing Text here raises TextChanged, which sets Value to the same string again.
		/// </summary>
		static void OnValueChanged (BindableObject obj, object oldValue, object newValue)
		{
			var valueEntry = (obj as SettingsProfileItem).labelValue;
			valueEntry.Text = newValue as string;
		}
	}
}
