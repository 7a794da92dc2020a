/*
 * Provides a six-field PIN input on top of SettingsPinBaseItem, where each field's TextChanged
 * handler passes its entry to the inherited onEntryChanged and, when that returns true, moves
 * focus to the next field, with the last field dropping focus instead. The three overrides give
 * the base class a way to clear every field, fill one field by zero-based index, and read the PIN
 * as the six texts joined in order. reset repeats the base PinDefault handling with all six
 * handlers detached, so text changes made during it trigger no focus moves.
 */
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public partial class SettingsPinBleItem : SettingsPinBaseItem
    {

        /// <summary>
        /// Handlers are attached only after InitializeComponent, because the XAML-defined entries
        /// do not exist before it runs.
        /// </summary>
        public SettingsPinBleItem() : base()
        {
            InitializeComponent();

            // BLE PIN field each need to move along when one value is entered
            pinEntry1.TextChanged += pinEntry1Changed;
            pinEntry2.TextChanged += pinEntry2Changed;
            pinEntry3.TextChanged += pinEntry3Changed;
            pinEntry4.TextChanged += pinEntry4Changed;
            pinEntry5.TextChanged += pinEntry5Changed;
            pinEntry6.TextChanged += pinEntry6Changed;
        }

        /// <summary>
        /// Focus advances from one field to the next only when onEntryChanged returns true for the
        /// current field, so a rejected or cleared entry keeps focus where it is.
        /// </summary>
        private void pinEntry1Changed(object o, TextChangedEventArgs args)
        {
            if (onEntryChanged(pinEntry1, args))
            {
                pinEntry2.Focus();
            }
        }
        private void pinEntry2Changed(object o, TextChangedEventArgs args)
        {
            if (onEntryChanged(pinEntry2, args))
            {
                pinEntry3.Focus();
            }
        }
        private void pinEntry3Changed(object o, TextChangedEventArgs args)
        {
            if (onEntryChanged(pinEntry3, args))
            {
                pinEntry4.Focus();
            }
        }
        private void pinEntry4Changed(object o, TextChangedEventArgs args)
        {
            if (onEntryChanged(pinEntry4, args))
            {
                pinEntry5.Focus();
            }
        }
        private void pinEntry5Changed(object o, TextChangedEventArgs args)
        {
            if (onEntryChanged(pinEntry5, args))
            {
                pinEntry6.Focus();
            }
        }
        /// <summary>
        /// The sixth field has no next field, so a completed PIN releases focus instead.
        /// </summary>
        private void pinEntry6Changed(object o, TextChangedEventArgs args)
        {
            if (onEntryChanged(pinEntry6, args))
            {
                //No longer needed now that the password is complete, remove focus
                pinEntry6.Unfocus();
            }
        }

        protected override void resetPinEntries()
        {
            pinEntry1.Text = "";
            pinEntry2.Text = "";
            pinEntry3.Text = "";
            pinEntry4.Text = "";
            pinEntry5.Text = "";
            pinEntry6.Text = "";
        }

        /// <summary>
        /// Index is zero-based: 0 fills pinEntry1 and 5 fills pinEntry6, while any other index
        /// matches no case and is silently ignored.
        /// </summary>
        protected override void setPinEntry(int index, string value)
        {
            switch (index)
            {
                case 0:
                    pinEntry1.Text = value;
                    break;
                case 1:
                    pinEntry2.Text = value;
                    break;
                case 2:
                    pinEntry3.Text = value;
                    break;
                case 3:
                    pinEntry4.Text = value;
                    break;
                case 4:
                    pinEntry5.Text = value;
                    break;
                case 5:
                    pinEntry6.Text = value;
                    break;
            }

        }

        /// <summary>
        /// Joins the fields in order, so fields "1" through "6" give "123456", and an empty field
        /// adds nothing, which makes a partly filled PIN shorter than six characters.
        /// </summary>
        protected override string getPin()
        {
            return pinEntry1.Text + pinEntry2.Text + pinEntry3.Text + pinEntry4.Text + pinEntry5.Text + pinEntry6.Text;
        }

        public void reset()
        {
            //Clear event handlers
            pinEntry1.TextChanged -= pinEntry1Changed;
            pinEntry2.TextChanged -= pinEntry2Changed;
            pinEntry3.TextChanged -= pinEntry3Changed;
            pinEntry4.TextChanged -= pinEntry4Changed;
            pinEntry5.TextChanged -= pinEntry5Changed;
            pinEntry6.TextChanged -= pinEntry6Changed;

            // Passes null as the old value and the current PinDefault as the new one, so the
            // default is applied again while no focus handler can fire.
            SettingsPinBaseItem.OnPinDefaultChanged(this, null, PinDefault);

            //Replace event handlers
            pinEntry1.TextChanged += pinEntry1Changed;
            pinEntry2.TextChanged += pinEntry2Changed;
            pinEntry3.TextChanged += pinEntry3Changed;
            pinEntry4.TextChanged += pinEntry4Changed;
            pinEntry5.TextChanged += pinEntry5Changed;
            pinEntry6.TextChanged += pinEntry6Changed;

        }
    }
}
