/*
 * Ties the Forms CheckBox to a native Android check box in both directions: taps reach the
 * element's Checked property through the CheckedChange handler, and changes to that property are
 * copied back onto the native box. The native box is built only once per renderer and drawn with
 * the checkbox_selector drawable, and each new element's state is copied onto it.
 */
using System.ComponentModel;
using Dallenor.Controls;
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (Dallenor.Controls.CheckBox), typeof (Dallenor.Droid.CustomRenderers.CheckBoxRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  public class CheckBoxRenderer : ViewRenderer<Dallenor.Controls.CheckBox, global::Android.Widget.CheckBox> {
    protected override void OnElementChanged (ElementChangedEventArgs<Dallenor.Controls.CheckBox> e) {
      base.OnElementChanged (e);

      if (Control == null) {
        var checkbox = new global::Android.Widget.CheckBox (Context);
        checkbox.CheckedChange += CheckedChanged;
        checkbox.SetButtonDrawable (Resource.Drawable.checkbox_selector);
        SetNativeControl (checkbox);
      }
      // The native box starts from the element's state, also when a reused renderer gets a new
      // element.
      if (e.NewElement != null) {
        Control.Checked = e.NewElement.Checked;
      }
    }

    /// <summary>
    /// Writing the element raises a property change that sets Control.Checked back to the same
    /// value; Android ignores setting a check box to its current state, so the round trip stops
    /// there.
    /// </summary>
    private void CheckedChanged (object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e) {
      Element.Checked = e.IsChecked;
    }

    protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e) {
      base.OnElementPropertyChanged (sender, e);

      if (e.PropertyName == Dallenor.Controls.CheckBox.CheckedProperty.PropertyName) {
        var formsCheckbox = Element;
        var androidCheckbox = Control;

        if (formsCheckbox != null && androidCheckbox != null) {
          androidCheckbox.Checked = formsCheckbox.Checked;
        }
      }
    }
  }
}
