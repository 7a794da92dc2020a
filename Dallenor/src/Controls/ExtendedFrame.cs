/*
 * Extends Frame with two bindable double properties, Radius and BorderWidth, so XAML and bindings
 * can set them; the wrappers only read and write the bindable store and add no layout or drawing
 * logic of their own.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public class ExtendedFrame : Frame
    {
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(propertyName: "Radius", returnType: typeof(double), declaringType: typeof(ExtendedFrame), defaultValue: 5.0d, defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// BorderWidth shares the default of 5.0 with Radius, and neither value is range-checked.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(propertyName: "BorderWidth", returnType: typeof(double), declaringType: typeof(ExtendedFrame), defaultValue: 5.0d, defaultBindingMode: BindingMode.OneWay);
        
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
    }
}
