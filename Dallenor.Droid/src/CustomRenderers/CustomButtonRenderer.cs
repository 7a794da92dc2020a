/*
 * Renders each Forms Button with its text size given in scaled pixels from the element's Font.
 * This happens on creation and again whenever any of the four font properties changes.
 */
using Android.Text.Method;
using Android.Widget;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (Xamarin.Forms.Button), typeof (Dallenor.Droid.CustomRenderers.CustomButtonRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  class CustomButtonRenderer : ButtonRenderer {
    /// <summary>
    /// Does nothing until both the native control and the element exist, so either callback may
    /// call it before the control is built.
    /// </summary>
    protected void changeFontSizeUnit () {
      var button = Control;
      var element = Element;

      if (button != null && element != null) {
        button.SetTextSize (Android.Util.ComplexUnitType.Sp, element.Font.ToScaledPixel ());
      }
    }

    protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.Button> e) {
      base.OnElementChanged (e);
      changeFontSizeUnit ();
      // A null transformation method stops Android from showing the label in capitals, as its
      // default button style does.
      Control.TransformationMethod = null;
    }

    protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e) {
      base.OnElementPropertyChanged (sender, e);

      var propertyName = e.PropertyName;

      if (propertyName == Xamarin.Forms.Button.FontProperty.PropertyName
         || propertyName == Xamarin.Forms.Button.FontAttributesProperty.PropertyName
         || propertyName == Xamarin.Forms.Button.FontFamilyProperty.PropertyName
         || propertyName == Xamarin.Forms.Button.FontSizeProperty.PropertyName) {
        changeFontSizeUnit ();
      }
    }
  }
}
