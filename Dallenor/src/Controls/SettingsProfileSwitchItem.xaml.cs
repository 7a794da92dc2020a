/*
 * Displays a title beside a tappable value label whose visibility is switched by LinkVisible.
 * Title and LinkVisible are bindable properties whose change callbacks update the two labels, and
 * tapping the value label runs whatever command is bound to LinkCommand. The title width is 180
 * when the value label is shown and -1 when it is hidden, and it is applied both in the
 * constructor and in the LinkVisible callback.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public partial class SettingsProfileSwitchItem : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(SettingsProfileSwitchItem), string.Empty, BindingMode.OneWay, null, OnTitleChanged);

        public static readonly BindableProperty LinkCommandProperty =
            BindableProperty.Create("LinkCommand", typeof(ICommand), typeof(SettingsProfileSwitchItem), null, BindingMode.OneWay);

        public static readonly BindableProperty LinkVisibleProperty =
            BindableProperty.Create("LinkVisible", typeof(bool), typeof(SettingsProfileSwitchItem), true, BindingMode.OneWay, null, OnLinkVisibleChanged);
                        
        public SettingsProfileSwitchItem()
        {
            InitializeComponent();
            // The change callback does not run for the default value true, so the constructor
            // applies the matching title width itself.
            if (LinkVisible)
                labelTitle.WidthRequest = 180;
            else
                labelTitle.WidthRequest = -1;
            labelValue.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // With no command bound, a tap does nothing, and the command is run without a
                    // parameter.
                    if (LinkCommand != null)
                        LinkCommand.Execute(null);
                })
            });
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ICommand LinkCommand
        {
            get { return (ICommand)GetValue(LinkCommandProperty); }
            set { SetValue(LinkCommandProperty, value); }
        }

        public bool LinkVisible
        {
            get { return (bool)GetValue(LinkVisibleProperty); }
            set { SetValue(LinkVisibleProperty, value); }
        }

        static void OnTitleChanged(BindableObject obj, object oldValue, object newValue)
        {
            var view = (SettingsProfileSwitchItem)obj;
            view.labelTitle.Text = newValue as string;
        }

        static void OnLinkVisibleChanged(BindableObject obj, object oldValue, object newValue)
        {
            var view = (SettingsProfileSwitchItem)obj;
            // Binding false hides the value label and sets the width to -1, which leaves the title
            // to size itself.
            if ((bool)newValue)
            {
                view.labelValue.IsVisible = true;
                view.labelTitle.WidthRequest = 180;
            }
            else
            {
                view.labelValue.IsVisible = false;
                view.labelTitle.WidthRequest = -1;
            }
        }
    }
}
