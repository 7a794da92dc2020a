/*
 * Shows the app's RadioButton control as a native Android radio button and keeps the two in step.
 * Native check changes are written to the element, and element Checked and Text changes are
 * written to the native control. The element handler is attached on each element change and
 * removed from the old element and on dispose.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Dallenor.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(Dallenor.Controls.RadioButton), typeof(RadioButtonRenderer))]
namespace Dallenor.Droid.CustomRenderers
{
    public class RadioButtonRenderer : Xamarin.Forms.Platform.Android.ViewRenderer<Dallenor.Controls.RadioButton, Android.Widget.RadioButton>
    {
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Dallenor.Controls.RadioButton> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= ElementOnPropertyChanged;
            }

            // The native button is created once per renderer, and its check handler stays on it
            // even if the element is replaced.
            if (Control == null)
            {
                var rad = new Android.Widget.RadioButton(Context);
                rad.CheckedChange += radButton_CheckedChange;
                SetNativeControl(rad);
            }

            var rb = e.NewElement;
            Control.Text = rb.Text;
            Control.Checked = rb.Checked;

            // Font size is cast to int first, so 14.5 becomes 14 dip; size and colour are set only
            // here and are not updated on later changes.
            Control.SetTextSize(Android.Util.ComplexUnitType.Dip, (int)rb.FontSize); //this changes the font size
            var color = rb.TextColor; //this changes the text color
            Control.SetTextColor(color.ToAndroid()); //this changes the text color

            Element.PropertyChanged += ElementOnPropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // The element can outlive this renderer, so its handler is removed here.
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= ElementOnPropertyChanged;
            }
            base.Dispose(disposing);
        }

        void radButton_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // Writing Checked back raises the element's property change, which sets the native
            // control to the same value.
            Element.Checked = e.IsChecked;
        }

        void ElementOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {

                case "Checked":
                    // Only Checked and Text are mirrored to the native control; other property
                    // changes are ignored.
                    Control.Checked = Element.Checked;
                    break;

                case "Text":
                    Control.Text = Element.Text;
                    break;
            }
        }
    }
}
