/*
 * Base for a PIN input built from several one-character entries. Subclasses own the entries and
 * supply clearing, writing one entry by index, and reading the whole PIN back. onEntryChanged
 * keeps each entry to one digit and pushes the assembled PIN out through Pin. Setting PinDefault
 * clears the entries and writes the default into them one character per entry.
 */
using System;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace Dallenor.Controls
{
	public abstract class SettingsPinBaseItem : DisabledGrid
	{
		public static readonly BindableProperty PinDefaultProperty = BindableProperty.Create(
			"PinDefault",
			typeof(string),
			typeof(SettingsPinBaseItem),
			null,
			BindingMode.OneWay, 
			null, 
			OnPinDefaultChanged
		);

		/// <summary>
		/// OneWayToSource: the assembled PIN flows out to the bound source.
		/// </summary>
		public static readonly BindableProperty PinProperty = BindableProperty.Create(
			"Pin",
			typeof(string),
			typeof(SettingsPinBaseItem),
			null,
			BindingMode.OneWayToSource,
			null,
			null
		);

		/// <summary>
		/// Matches one or more characters, all digits 0 to 9.
		/// </summary>
		private Regex digitsRegex = new Regex("^[0-9]+$", RegexOptions.Singleline);

		// Set while a new default clears the entries, so those clears are not undone.
		private bool resetting = false;

		public string PinDefault { 
			get { return GetValue(PinDefaultProperty) as string; }   
			set { SetValue(PinDefaultProperty, value); }
		}

		public string Pin
		{
			get { return GetValue(PinProperty) as string; }
			private set { SetValue(PinProperty, value); }
		}

		protected abstract void resetPinEntries();
		protected abstract void setPinEntry(int index, string value);
		protected abstract string getPin();

		protected bool onEntryChanged(Entry entry, TextChangedEventArgs args)
		{
			bool hasDigit = false;
			String text = args.NewTextValue;

			// Text that fails the digit pattern is rolled back to the previous text.
			if (text != null && !digitsRegex.Match(text).Success) {
				entry.Text = args.OldTextValue;
			} else if (text?.Length > 1) {
				String oldText = args.OldTextValue;
				String newText = args.NewTextValue;
				if (!String.IsNullOrEmpty (oldText)) {
					newText = newText.Replace (oldText, "");
				}
				if (newText.Length == 0) {
					newText = oldText;
				}
				text = newText.Substring (newText.Length - 1, 1);

				entry.Text = text;
				hasDigit = true;
			} else if (text?.Length == 1) {
				hasDigit = true;
			} else {
				switch (text) {
					case "":
						// Clearing an entry is undone by restoring the previous text, except while
						// a new default is written.
						if (!resetting)
							entry.Text = args.OldTextValue;
						break;
					default :
						break;
				}
			}

			// The PIN is re-read from all entries after every change, including rolled-back ones.
			Pin = getPin ();

			return hasDigit;
		}

		protected static void OnPinDefaultChanged(BindableObject obj, object oldValue, object newValue) {
			SettingsPinBaseItem self = obj as SettingsPinBaseItem;

			String newPin = newValue as String;
			self.resetting = true;
			self.resetPinEntries ();
			self.resetting = false;

			// For example, "1234" writes "1" to "4" into entries 0 to 3, while null leaves the
			// entries cleared.
			if (newPin != null) {
				for (Int32 counter = 0; counter < newPin.Length; ++counter) {
					char character = newPin [counter];
					self.setPinEntry (counter, character.ToString ());
				}
			}
		}
	}
}
