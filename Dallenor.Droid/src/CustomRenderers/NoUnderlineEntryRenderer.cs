/*
 * Renders NoUnderlineEntry on top of the dip font handling of CustomEntryRenderer. It removes the
 * native background, which carries the underline, applies an optional uniform padding, and gives a
 * numeric password entry a number-only input type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content.Res;
using Dallenor.Controls;
using Dallenor.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(NoUnderlineEntry), typeof(NoUnderlineEntryRenderer))]

namespace Dallenor.Droid.CustomRenderers
{
	class NoUnderlineEntryRenderer : CustomEntryRenderer
	{
		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
		{
			base.OnElementChanged(e);

			removeUnderline();

			NoUnderlineEntry noUnderlineEntry = Element as NoUnderlineEntry;
			EntryEditText editText = Control;
			// NumericPassword is applied once when the element is attached, so later changes to it
			// have no effect here.
			if (noUnderlineEntry != null && noUnderlineEntry.NumericPassword && editText != null)
				editText.InputType = Android.Text.InputTypes.ClassNumber;
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

            // A background colour change makes the base renderer set a new background, so the
            // background is removed again afterwards.
            if (e.PropertyName == Xamarin.Forms.VisualElement.BackgroundColorProperty.PropertyName)
			    removeUnderline();
		}

		void removeUnderline()
		{
			EntryEditText entryEditText = Control;
			NoUnderlineEntry noUnderlineEntry = Element as NoUnderlineEntry;
			if (entryEditText != null && noUnderlineEntry != null)
			{
				int padding = noUnderlineEntry.Padding;
				// A padding of -1 leaves the native padding as it was; any other value is set in
				// pixels on all four sides, so 8 gives 8 pixels on each side.
				if (padding != -1)
					entryEditText.SetPadding(padding, padding, padding, padding);

				entryEditText.SetBackground(null);
			}
		}
	}
}
