/*
 * Restyles the native Android picker behind each BindablePicker once the base renderer has built
 * it: padding and background are cleared, the text is centred horizontally and drawn in the
 * default bold typeface at the element's font size in scaled pixels. The styling runs only when
 * both the native control and a BindablePicker element exist.
 */
using Dallenor.Controls;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (BindablePicker), typeof (Dallenor.Droid.CustomRenderers.BindablePickerRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  class BindablePickerRenderer : PickerRenderer {
    protected override void OnElementChanged (ElementChangedEventArgs<Picker> e) {
      base.OnElementChanged (e);
      var nativePicker = Control;
      var bindablePicker = e.NewElement as BindablePicker;

      if (nativePicker != null && bindablePicker != null) {
        nativePicker.SetPadding (0, 0, 0, 0);
        // Resource id 0 removes the background drawable entirely.
        nativePicker.SetBackgroundResource (0);
        nativePicker.Gravity = GravityFlags.CenterHorizontal;
        nativePicker.SetTextSize (ComplexUnitType.Sp, (float) bindablePicker.FontSize);
        nativePicker.Typeface = Typeface.DefaultBold;
        nativePicker.Gravity = GravityFlags.CenterHorizontal;
      }
    }
  }
}
