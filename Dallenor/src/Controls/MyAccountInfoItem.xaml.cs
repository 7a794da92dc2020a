/*
 * Shows a title and a value in two labels built from the XAML. Value is bindable and its change
 * callback copies the new text into the value label, while Title writes straight to its label and
 * keeps no stored value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
    public partial class MyAccountInfoItem : StackLayout
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            "Value", typeof(string), typeof(MyAccountInfoItem), "",
            propertyChanged: OnValueChanged);

        /// <summary>
        /// Write-only and not bindable, so it can be set as a plain attribute but not bound.
        /// </summary>
        public string Title
        {
            set
            {
                labelTitle.Text = value;
            }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(BindableObject obj, object oldValue, object newValue)
        {
            (obj as MyAccountInfoItem).labelValue.Text = newValue as string;
        }

        public MyAccountInfoItem()
        {
            InitializeComponent();
        }
    }
}
