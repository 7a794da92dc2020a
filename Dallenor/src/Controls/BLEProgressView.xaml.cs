/*
 * Spins loadingView in one-second full turns for as long as the view is both on screen and
 * visible. OnAppearing and OnPropertyChanged restart the spin, and the animating flag keeps a
 * single loop running at a time.
 */
using Dallenor.Strings;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
	public partial class BLEProgressView : Grid
	{
        /// <summary>
        /// Only OnAppearing and OnDisappearing change this, so the hosting page has to forward its
        /// own lifecycle calls or the spin never starts.
        /// </summary>
        bool onScreen = false;

        /// <summary>
        /// Set while a rotation loop runs, so showing the view again during a turn keeps that loop
        /// instead of starting a second one.
        /// </summary>
        bool animating = false;

		public BLEProgressView()
		{
			InitializeComponent ();
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Hands the same context to the toast so its bindings follow this view's.
            bleInProgressToast.BindingContext = BindingContext;
        }

        public void OnAppearing()
        {
            onScreen = true;
            startAnimation();
        }

        public void OnDisappearing()
        {
            onScreen = false;
        }

        private async void startAnimation()
        {
            if (animating)
            {
                return;
            }
            animating = true;
            // The condition is checked only between turns, so a turn already running finishes
            // before the loop stops.
            while (onScreen && IsVisible)
            {
                await loadingView.RelRotateTo(360, 1000);
            }
            animating = false;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Restarts the spin when the view becomes visible again; the animating check returns
            // early if a loop is still running.
            if (propertyName == IsVisibleProperty.PropertyName && IsVisible)
            {
                startAnimation();
            }
        }

    }
}
