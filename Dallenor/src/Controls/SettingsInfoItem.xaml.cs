/*
 * Shows a title and a value in two labels in a stack. Title is written straight into its label,
 * while Value is a bindable property whose change callback copies each new string into the value
 * label.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public partial class SettingsInfoItem : StackLayout
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(string), typeof(SettingsInfoItem), string.Empty, BindingMode.OneWay, null, OnValueChanged);

        public string Title
        {
            // Set-only and not bindable, so the title can be assigned but not bound or read back.
            set { labelTitle.Text = value; }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public SettingsInfoItem()
        {
            InitializeComponent();
        }

        static void OnValueChanged(BindableObject obj, object oldValue, object newValue)
        {
            var view = (SettingsInfoItem)obj;
            view.labelValue.Text = newValue as string;
        }
    }
}
