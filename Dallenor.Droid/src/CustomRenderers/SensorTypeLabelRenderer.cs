/*
 * Registers the Android renderer for SensorTypeLabel, which keeps CustomLabelRenderer's handling
 * and then limits how its native TextView wraps long text.
 */
using Android.Text;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (Dallenor.Controls.SensorTypeLabel), typeof (Dallenor.Droid.CustomRenderers.SensorTypeLabelRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  class SensorTypeLabelRenderer : CustomLabelRenderer {
    protected override void OnElementChanged (ElementChangedEventArgs<Label> e) {
      // The base call runs first so that Control is created before it is read below.
      base.OnElementChanged (e);
      var textView = Control;
      if (textView != null) {
        // Shows at most two lines and ends longer text with an ellipsis.
        textView.SetMaxLines (2);
        textView.Ellipsize = TextUtils.TruncateAt.End;
      }
    }
  }
}
