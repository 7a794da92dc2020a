/*
 * Declares a radio-button view as a set of bindable properties for checked state, text, text
 * colour and font size, plus a CheckedEvent that reports assignments to Checked and a plain Id.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public class RadioButton : View
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(propertyName: "Checked", returnType: typeof(bool), declaringType: typeof(RadioButton), defaultValue: false, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: "Text", returnType: typeof(string), declaringType: typeof(RadioButton), defaultValue: string.Empty, defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// These defaults are read from Application.Current.Resources when the type is first used,
        /// so the application and its DefaultTextColor and DefaultTextSize entries must exist
        /// before then.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(propertyName: "TextColor", returnType: typeof(Color), declaringType: typeof(RadioButton), defaultValue: Application.Current.Resources["DefaultTextColor"], defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(propertyName: "FontSize", returnType: typeof(double), declaringType: typeof(RadioButton), defaultValue: Application.Current.Resources["DefaultTextSize"], defaultBindingMode: BindingMode.OneWay);

        public delegate void CheckedChanged(bool value);
        public event CheckedChanged CheckedEvent;

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set
            {
                // CheckedEvent fires on every set through this property, even when the value is
                // unchanged; values set by a binding or by SetValue on CheckedProperty bypass this
                // setter and raise no event.
                SetValue(CheckedProperty, value);
                CheckedEvent?.Invoke(value);
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Id is a plain property, not bindable, so bindings cannot target it.
        /// </summary>
        public int Id { get; set; }
    }
}
