/*
 * Grid control with a bindable Title string: whenever the bound value changes, the static callback
 * copies it into the Text of its title element.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public partial class CalibrationHeader : Grid
    {
        public static BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(CalibrationHeader), null, BindingMode.OneWay, null, OnTitleChanged);

        public CalibrationHeader()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Runs on each Title change; a new value that is not a string becomes null through the as
        /// cast, which clears the text.
        /// </summary>
        static void OnTitleChanged(BindableObject obj, object oldValue, object newValue)
        {
            ((CalibrationHeader)obj).title.Text = newValue as string;
        }
    }
}
