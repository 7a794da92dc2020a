/*
 * Removes touch feedback from ListViewNoPressEffect lists. The native list gets a transparent
 * selector and a transparent cache colour hint, so pressed rows look the same as idle ones.
 */
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (Dallenor.Controls.ListViewNoPressEffect), typeof (Dallenor.Droid.CustomRenderers.ListViewNoPressEffectRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  class ListViewNoPressEffectRenderer : ListViewRenderer {
    protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.ListView> e) {
      base.OnElementChanged (e);
      if (Control != null) {
        Control.SetSelector (global::Android.Resource.Color.Transparent);
        Control.CacheColorHint = global::Android.Graphics.Color.Transparent;
      }
    }
  }
}
