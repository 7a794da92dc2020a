/*
 * Runs a three-box PIN input: each box's text change goes to the base class's onEntryChanged, and
 * when that returns true focus moves to the next box, while the third box drops focus. The base
 * class works the boxes through the overridden resetPinEntries, setPinEntry and getPin.
 */
using System;

using Xamarin.Forms;

namespace Dallenor.Controls
{
	public partial class SettingsPinItem : SettingsPinBaseItem
    {
		public SettingsPinItem()
		{
			InitializeComponent();

			pinEntry1.TextChanged += pinEntry1Changed;
			pinEntry2.TextChanged += pinEntry2Changed;
			pinEntry3.TextChanged += pinEntry3Changed;
		}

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
				pinEntry3.Unfocus();
			}
		}

		public void reset()
		{
			// Handlers are detached while PinDefault is reapplied, so any text changes that call
			// makes don't move focus between boxes.
			pinEntry1.TextChanged -= pinEntry1Changed;
			pinEntry2.TextChanged -= pinEntry2Changed;
			pinEntry3.TextChanged -= pinEntry3Changed;

			OnPinDefaultChanged(this, null, PinDefault);

			pinEntry1.TextChanged += pinEntry1Changed;
			pinEntry2.TextChanged += pinEntry2Changed;
			pinEntry3.TextChanged += pinEntry3Changed;
		}

		protected override void resetPinEntries()
		{
			pinEntry1.Text = "";
			pinEntry2.Text = "";
			pinEntry3.Text = "";
		}

		/// <summary>
		/// Indexes other than 0, 1 or 2 are ignored.
		/// </summary>
		protected override void setPinEntry(int index, String value)
		{
			if (index == 0)
			{
				pinEntry1.Text = value;
			}
			else if (index == 1)
			{
				pinEntry2.Text = value;
			}
			else if (index == 2)
			{
				pinEntry3.Text = value;
			}
		}

		protected override String getPin()
		{
			// Joins the boxes in order, so "1", "2" and "3" give "123".
			return pinEntry1.Text + pinEntry2.Text + pinEntry3.Text;
		}
	}
}
