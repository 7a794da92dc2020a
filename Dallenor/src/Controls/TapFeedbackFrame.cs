/*
 * Frame with a bindable TapColor that has a fixed default colour; the class only stores the value
 * and does not apply it itself.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
	public class TapFeedbackFrame : Frame
	{
		public static readonly BindableProperty TapColorProperty =
			BindableProperty.Create ("TapColor", typeof(Color), typeof(TapFeedbackFrame),
			Color.FromHex("#cecece"));

		public Color TapColor
		{
			get { return (Color)GetValue (TapColorProperty); }
			set { SetValue (TapColorProperty, value); }
		}

        public TapFeedbackFrame ()
		{
			
		}
	}
}
