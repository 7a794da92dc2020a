/*
 * Turns taps on the XAML element named reset into calls to a bindable Command. The constructor
 * attaches a tap recognizer whose command reads Command when the tap happens, so the command can
 * be bound or replaced after construction.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dallenor.Strings;

namespace Dallenor.Controls
{
    public partial class ResetPasswordItem: ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: "Command",
            returnType: typeof (ICommand),
            declaringType: typeof (ResetPasswordItem));

        public ResetPasswordItem()
        {
            InitializeComponent();
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = new Command(() =>
            {
                // Null-conditional, so taps do nothing while no command is set.
                Command?.Execute(null);
            });
            reset.GestureRecognizers.Add(tapGestureRecognizer);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

    }
}
