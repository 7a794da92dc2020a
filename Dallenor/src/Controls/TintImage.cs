/*
 * Image with a bindable TintColor that defaults to white; the class only holds the value and tints
 * nothing itself.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
	public class TintImage : Image
	{
		public TintImage ()
		{
		}
			
		public static BindableProperty TintColorProperty = 
			BindableProperty.Create ("TintColor", typeof(Color), typeof(TintImage), Color.White);

		public Color TintColor
		{
			get { return (Color)GetValue (TintColorProperty); }
			set { SetValue (TintColorProperty, value); }
		}
	}
}
