/*
 * The constructor builds a vertical stack of two children, a centred label and a 3-unit accent
 * BoxView, each bound back to this view's own Text and Selected properties, so setting either
 * property updates its child through the binding alone, with no change handler.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
	/// <summary>
	/// A tab header: the text, with an underline shown while Selected. Taps are added by the page.
	/// </summary>
	public class TabView : StackLayout
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(TabView), null, BindingMode.OneWay);

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly BindableProperty SelectedProperty = BindableProperty.Create("Selected", typeof(bool), typeof(TabView), false, BindingMode.OneWay);

		public bool Selected
		{
			get { return (bool)GetValue(SelectedProperty); }
			set { SetValue(SelectedProperty, value); }
		}

		public TabView()
		{
			// Zero spacing keeps the underline flush against the label.
			Spacing = 0;
			var label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
			label.SetBinding(Label.TextProperty, new Binding("Text", source: this));
			var underline = new BoxView { HeightRequest = 3, Color = Color.Accent };
			// The underline's visibility follows Selected directly, so it stays hidden until
			// Selected is set, since the default is false.
			underline.SetBinding(IsVisibleProperty, new Binding("Selected", source: this));
			Children.Add(label);
			Children.Add(underline);
		}
	}
}
