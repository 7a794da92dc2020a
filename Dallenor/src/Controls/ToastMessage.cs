using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
	public partial class ToastMessage : ContentView
	{
		// Counts calls to Show, so only the latest one fades the view out and hides it.
		private int shown = 0;

		public ToastMessage ()
		{
			InitializeComponent ();

			// hidden until called
			IsVisible = false;
		}


		/// <summary>
		/// Async void, so callers cannot await it; overlapping calls share one view, and a later
		/// call takes it over.
		/// </summary>
		public async void Show (int ms, string text)
		{
			var current = ++shown;
			label.Text = text;

			// fade in, wait then fade out and hide
			Opacity = 0;
			// Opacity is set to zero first so the view does not flash at full opacity.
			IsVisible = true;
			await this.FadeTo (1, 250);
			await Task.Delay (ms);
			if (current != shown)
				return;
			await this.FadeTo (0, 250);
			if (current == shown)
				IsVisible = false;
		}
	}
}
