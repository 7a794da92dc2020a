/*
 * Shows one Bluetooth fixture as a grid row and hands its logic to a FixtureRowItemVM, which also
 * receives a reference to this row. Outside code drives the row through thin pass-through methods.
 * The row itself provides the UI pieces: a PIN dialog, a name popup on the shared PopupLayout, and
 * error display through the base view.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Windows.Input;
using Dallenor.Bluetooth;
using Dallenor.ViewModels;
using Dallenor.Views;

namespace Dallenor.Controls
{
    public partial class FixtureRowItem : Grid
    {
		IBaseView baseView;
		PopupLayout popupLayout;
		FixtureRowItemVM viewModel;
        
        public FixtureRowItem(IBaseView baseView, PopupLayout popupLayout, BLEPushProgrammingBaseVM vm, IDevice fixture, bool showCheckBox, bool enableDiagnostics, string pinCode)
		{
			this.baseView = baseView;
			this.popupLayout = popupLayout;

			this.Fixture = fixture;

			// Must run before the view model is built, because identifyButton and checkBox are
			// only assigned here.
			InitializeComponent();

			viewModel = new FixtureRowItemVM(this, baseView.Navigation, vm, fixture, identifyButton, enableDiagnostics, pinCode);
			this.BindingContext = viewModel;

			checkBox.IsVisible = showCheckBox;
			// Triggering identify on a fixture also ticks its check box.
			viewModel.OnIdentifyTriggered += () => checkBox.Checked = true;
		}

		public bool Highlight 
		{ set => this.BackgroundColor = value ? (Color)Application.Current.Resources["BLEFixtureBackgroundColor1"] : (Color)Application.Current.Resources["BLEFixtureBackgroundColor2"]; }

		public IDevice Fixture { get; }

		public CheckBox CheckBox => checkBox;

		public void SetConnectionResultIndicator(bool? success)
		{
			this.viewModel.SetConnectionResultIndicator(success);
		}

		public void OpenPinDialog(int requestCode)
		{
			EntryDialog dialog = new EntryDialog()
			{
				MaxLength = 6,
				Title = Strings.Localization.VLPPinDialogTitle,
				KeyboardType = Keyboard.Numeric
			};
			dialog.OnDialogDismissed += (e) => {
				// A cancelled dialog passes nothing on, so the view model only sees confirmed
				// PINs.
				if (e.ResultOK)
				{
					this.viewModel.OnPinEntered(requestCode, e.ResultText);
				}
			};
			dialog.Show();
		}

		public void ShowNamePopup(string name)
		{
			// Tapping should dismiss the current popup
			if (popupLayout.IsShown)
			{
				popupLayout.DismissPopup();
				return;
			}

			var frame = new Frame() { 
				Content = new Label() { Text = name },
				OutlineColor = Color.Silver,
				Padding = new Thickness(10),
				WidthRequest = Math.Min(250, this.Width - 100)
			};

			frame.GestureRecognizers.Add(new TapGestureRecognizer(){
				Command = new Command(() => {
					popupLayout.DismissPopup();
				})
			});

			popupLayout.ShowPopup(frame, target: labelName);
		}

		public void HideNamePopup()
		{
			popupLayout.DismissPopup();
		}

		public void ShowError(Exception e)
		{
			baseView.OnError(e, dialog: true);
		}

		public void NotifySendingStatus()
		{
			viewModel.NotifySendingStatus();
		}
	}
}
