/*
 * Builds a full-size overlay: a vertical stack that fills its parent and holds a horizontally
 * centred row with a spinner image and the localized loading text.
 */
using Dallenor.Strings;
using Xamarin.Forms;

namespace Dallenor.Controls
{
    internal class LoadingView : StackLayout
    {
        public LoadingView()
        {
            Orientation = StackOrientation.Vertical;
            // The colour comes from the application resources, so the LoadingViewBackground key
            // must exist and hold a Color when the view is constructed.
            BackgroundColor = (Color)Application.Current.Resources[@"LoadingViewBackground"];
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            StackLayout container = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };

            Children.Add(container);

            container.Children.Add(new Image() { Source = ImageSource.FromFile(@"spinner.png") });
            container.Children.Add(new Label() { Text = Localization.LoadingText, VerticalOptions = LayoutOptions.Center });

            // The tap command does nothing, so taps on the overlay trigger no action of their own.
            GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { }) });
        }
    }
}
