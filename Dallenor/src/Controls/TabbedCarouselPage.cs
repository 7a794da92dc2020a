/*
 * Carousel page type that adds nothing to CarouselPage's own behaviour.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
	public class TabbedCarouselPage : CarouselPage
	{
		public TabbedCarouselPage ()
		{
		}
	}
}
