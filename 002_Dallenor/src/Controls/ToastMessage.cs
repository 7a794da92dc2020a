using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
	public partial class ToastMessage : ContentView
	{
		public ToastMessage ()
		{
			InitializeComponent ();

			// hidden until called
			IsVisible = false;
		}


		/// <summary>
		/// Async void, so callers cannot await it and overlapping calls share one view.
		/// </summary>
		public async void Show (int ms, string text)
		{
			label.Text = text;

			// fade in, wait then fade out and hide
			Opacity = 0;
			// Opacity is set to zero first so the view does not flash at full opacity.
			IsVisible = true;
			await this.FadeTo (1, 250);
			await Task.Delay (ms);
			await this.FadeTo (0, 250);
			IsVisible = false;
		}
	}
}
