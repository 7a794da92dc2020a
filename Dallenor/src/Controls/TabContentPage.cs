/*
 * Content page type that adds nothing to ContentPage's own behaviour.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
	class TabContentPage : ContentPage
	{
		public TabContentPage ()
		{
		}
	}
}
