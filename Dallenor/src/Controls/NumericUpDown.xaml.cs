/*
 * Implements a numeric spinner made of a text box showing Number, up and down clickers that step
 * it by 1, and a unit label. Number holds the value, and its change callback writes it back into
 * TextBox. Typed text is parsed, clamped to Min and Max, and stored in Number. The text handler
 * and the change callback would therefore trigger each other, so the handler detaches itself while
 * it updates Number.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public partial class NumericUpDown : ContentView
    {
        /// <summary>
        /// Min and Max default to the full double range, so an unbounded control accepts any number
        /// that parses.
        /// </summary>
        public static readonly BindableProperty MinProperty = BindableProperty.Create(propertyName: @"Min", returnType: typeof(double), declaringType: typeof(NumericUpDown), defaultValue: double.MinValue, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty MaxProperty = BindableProperty.Create(propertyName: @"Max", returnType: typeof(double), declaringType: typeof(NumericUpDown), defaultValue: double.MaxValue, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty NumberProperty = BindableProperty.Create(propertyName: @"Number", returnType: typeof(double), declaringType: typeof(NumericUpDown), defaultValue: 0.0d, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnValueChanged_Number);
        public static readonly BindableProperty UnitProperty = BindableProperty.Create(propertyName: @"Unit", returnType: typeof(string), declaringType: typeof(NumericUpDown), defaultValue: @"", defaultBindingMode: BindingMode.OneWay, propertyChanged: OnValueChanged_Unit);

        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public double Number
        {
            get { return (double)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        public NumericUpDown()
        {
            // InitializeComponent creates the XAML-named TextBox, UnitBox, UpClicker and
            // DownClicker, so it must run before the handlers below are attached.
            InitializeComponent();

            TextBox.TextChanged += ClampedNoUnterlineEntry_TextChanged;

            UpClicker.ClickCommand = new Command(() =>
            {
                // A step is taken only if the result stays in range: with Number 9.5 and Max 10,
                // the result 10.5 exceeds Max, so nothing changes rather than snapping to 10.
                if (Number + 1 <= Max)
                {
                    Number += 1;
                }
            });

            DownClicker.ClickCommand = new Command(() =>
            {
                if (Number - 1 >= Min)
                {
                    Number -= 1;
                }
            });
        }

        private static void OnValueChanged_Number(BindableObject obj, object oldValue, object newValue)
        {
            (obj as NumericUpDown).TextBox.Text = ((double)newValue).ToString();
        }

        private static void OnValueChanged_Unit(BindableObject obj, object oldValue, object newValue)
        {
            (obj as NumericUpDown).UnitBox.Text = newValue as string;
        }

        private void ClampedNoUnterlineEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Detaching first stops the Number assignment, whose callback rewrites TextBox.Text,
            // from re-entering this handler.
            TextBox.TextChanged -= ClampedNoUnterlineEntry_TextChanged;

            double parsedValue;
            if (double.TryParse(e.NewTextValue, out parsedValue))
            {

                // Example: with Max 10 and Number 5, typing 12 sets Number to 10, and the callback
                // replaces the text with 10.
                if (parsedValue < Min)
                {
                    Number = Min;
                }
                else if (parsedValue > Max)
                {
                    Number = Max;
                }
                else
                {
                    Number = parsedValue;
                }
            }
            else
            {
                // Unparsable text, including an empty box, resets Number to Min.
                Number = Min;
            }

            TextBox.TextChanged += ClampedNoUnterlineEntry_TextChanged;
        }
    }
}
