/*
 * Extends the shared button renderer so a DallenorButton takes per-side padding given in dp. On
 * creation, and whenever one of the four padding properties changes, each value is converted to
 * pixels using the display density and written to the native button. The native minimum width is
 * also lowered to 1 so short labels can shrink the button.
 */
using System.ComponentModel;
using Dallenor.Controls;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (DallenorButton), typeof (Dallenor.Droid.CustomRenderers.DallenorButtonRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  class DallenorButtonRenderer : CustomButtonRenderer {
    protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.Button> e) {
      base.OnElementChanged (e);

      var buttonControl = Control;
      if (buttonControl != null) {
        // View and TextView keep separate minimum widths, so both are lowered.
        buttonControl.SetMinimumWidth (1);
        buttonControl.SetMinWidth (1);
      }

      adjustPadding (e.NewElement as DallenorButton);
    }

    protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e) {
      base.OnElementPropertyChanged (sender, e);

      if (e.PropertyName == DallenorButton.PaddingBottomProperty.PropertyName ||
         e.PropertyName == DallenorButton.PaddingTopProperty.PropertyName ||
         e.PropertyName == DallenorButton.PaddingLeftProperty.PropertyName ||
         e.PropertyName == DallenorButton.PaddingRightProperty.PropertyName) {

        adjustPadding (Element as DallenorButton);
      }
    }

    private void adjustPadding (DallenorButton el) {
      if (el == null) {
        return;
      }

      var button = Control;
      if (button == null) {
        return;
      }

      var resources = Resources;
      button.SetPadding (
         Utils.ConvertDpToPixels (el.PaddingLeft, resources),
         Utils.ConvertDpToPixels (el.PaddingTop, resources),
         Utils.ConvertDpToPixels (el.PaddingRight, resources),
         Utils.ConvertDpToPixels (el.PaddingBottom, resources)
      );

      // Font padding is turned off so the padding set above is the only space around the text.
      button.SetIncludeFontPadding (false);
    }
  }
}
