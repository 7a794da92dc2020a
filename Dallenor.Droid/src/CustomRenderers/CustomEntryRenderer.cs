/*
 * Replaces the default renderer for every Forms Entry so that its font size is applied to the
 * native text box in dip units. This happens when the element is attached and whenever its font
 * size, attributes or family change.
 */
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(Dallenor.Droid.CustomRenderers.CustomEntryRenderer))]
namespace Dallenor.Droid.CustomRenderers
{
	class CustomEntryRenderer : EntryRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
		{
			base.OnElementChanged(e);

			changeFontSizeUnit();
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			// Reapplied after the base renderer, which sets its own size unit on font changes.
			if (e.PropertyName == Xamarin.Forms.Entry.FontSizeProperty.PropertyName || e.PropertyName == Xamarin.Forms.Entry.FontAttributesProperty.PropertyName
				|| e.PropertyName == Xamarin.Forms.Entry.FontFamilyProperty.PropertyName)
				changeFontSizeUnit();
		}

		/// <summary>
		/// The Forms FontSize is used as is, so an Entry with FontSize 14 gets 14 dip text; nothing
		/// happens while the native control or the element is missing.
		/// </summary>
		void changeFontSizeUnit()
		{
			EntryEditText entryEditText = Control;
			Xamarin.Forms.Entry entryElement = Element;
			if (entryEditText != null && entryElement != null)
			{
                entryEditText.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)entryElement.FontSize);
			}
		}
	}
}
