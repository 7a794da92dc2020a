/*
 * Tints each TintImage by applying its TintColor as a colour filter on the native image view, once
 * when the element is attached and again whenever TintColor changes. A single-colour filter uses
 * Android's default source-atop mode, so opaque pixels take the tint while transparent ones stay
 * clear.
 */
using System.ComponentModel;
using Dallenor.Controls;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer (typeof (TintImage), typeof (Dallenor.Droid.CustomRenderers.TintImageRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  class TintImageRenderer : ImageRenderer {
    protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.Image> e) {
      base.OnElementChanged (e);

      var tintImage = e.NewElement as TintImage;
      var imageView = Control;

      if (imageView != null && tintImage != null) {
        imageView.SetColorFilter (tintImage.TintColor.ToAndroid ());
      }
    }

    protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e) {
      base.OnElementPropertyChanged (sender, e);

      if (e.PropertyName == TintImage.TintColorProperty.PropertyName) {
        var imageView = Control;
        var tintImage = Element as TintImage;

        if (imageView != null && tintImage != null) {
          imageView.SetColorFilter (tintImage.TintColor.ToAndroid ());
        }
      }
    }
  }
}
