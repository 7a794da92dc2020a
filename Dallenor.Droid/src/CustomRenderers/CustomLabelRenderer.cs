/*
 * Replaces the default renderer for every Forms Label. It sets the native text size in dip units
 * and turns off extra font padding, both when the label is attached and after any font-related
 * property change.
 */
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Android.Widget;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(Dallenor.Droid.CustomRenderers.CustomLabelRenderer))]
namespace Dallenor.Droid.CustomRenderers
{
    class CustomLabelRenderer : LabelRenderer
	{
		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Label> e)
		{
			base.OnElementChanged(e);

            changeFontSizeUnit();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			
			// Runs after the base handler, so the size set here is the one left on the view.
			if (e.PropertyName == Xamarin.Forms.Label.FontProperty.PropertyName
				|| e.PropertyName == Xamarin.Forms.Label.FontAttributesProperty.PropertyName
				|| e.PropertyName == Xamarin.Forms.Label.FontFamilyProperty.PropertyName
				|| e.PropertyName == Xamarin.Forms.Label.FontSizeProperty.PropertyName)
				changeFontSizeUnit();
		}

        void changeFontSizeUnit()
        {
			TextView textView = Control;
			Xamarin.Forms.Label labelElement = Element;

			if (textView != null && labelElement != null)
			{
                textView.SetIncludeFontPadding(false);
                // The size comes from the label's Font converted by ToScaledPixel and is applied
                // as dip rather than scaled pixels; dropping font padding removes the extra space
                // above and below the text.
                textView.SetTextSize(Android.Util.ComplexUnitType.Dip, labelElement.Font.ToScaledPixel());
			}
		}
    }
}
