/*
 * Extends Entry with two bindable settings, an integer Padding and a NumericPassword flag; nothing
 * in this class acts on them, it only stores them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
    public class NoUnderlineEntry : Entry
    {
        /// <summary>
        /// Padding defaults to -1 and NumericPassword to false, and both bind one-way by default.
        /// </summary>
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(propertyName: "Padding", returnType: typeof(int), declaringType: typeof(NoUnderlineEntry), defaultValue: -1, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty NumericPasswordProperty = BindableProperty.Create(propertyName: "NumericPassword", returnType: typeof(bool), declaringType: typeof(NoUnderlineEntry), defaultValue: false, defaultBindingMode: BindingMode.OneWay);

        public int Padding
        {
            get { return (int)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public bool NumericPassword
        {
            get { return (bool)GetValue(NumericPasswordProperty); }
            set { SetValue(NumericPasswordProperty, value); }
        }
    }
}
