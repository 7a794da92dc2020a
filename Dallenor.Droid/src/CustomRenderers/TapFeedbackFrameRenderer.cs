/*
 * Renders TapFeedbackFrame as a plain clickable Android view whose background is the theme's
 * selectable item drawable, giving the standard touch feedback. The renderer itself is the click
 * listener. The background drawable is disposed once, when the renderer is disposed.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Dallenor.Droid.CustomRenderers;
using Dallenor.Controls;

[assembly: ExportRenderer(typeof(TapFeedbackFrame), typeof(TapFeedbackFrameRenderer))]
namespace Dallenor.Droid.CustomRenderers
{
    class TapFeedbackFrameRenderer : ViewRenderer<TapFeedbackFrame, Android.Views.View>
    {
        /// <summary>
        /// Ensures the background drawable is disposed only on the first disposing call.
        /// </summary>
        private bool _disposed;

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                Control.Background.Dispose();
                _disposed = true;
            }

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TapFeedbackFrame> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                SetNativeControl(new Android.Views.View(Forms.Context));
                Control.SetOnClickListener(this);
            }
            // The background is set only when an element is first attached, not when one element
            // is swapped for another.
            if (e.NewElement != null && e.OldElement == null)
            {
                UpdateBackground();
            }
        }

        private void UpdateBackground()
        {
            Control.Clickable = true;
            // Reads the theme attribute into a typed array and takes its drawable, then recycles
            // the array, which must be released after use.
            var attributes = Forms.Context.ObtainStyledAttributes(new int[] { Android.Resource.Attribute.SelectableItemBackground });
            Control.SetBackground(attributes.GetDrawable(0));
            attributes.Recycle();
        }
    }
}
