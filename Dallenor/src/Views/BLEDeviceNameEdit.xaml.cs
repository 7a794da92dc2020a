/*
 * Hosts renaming of a Bluetooth device: the view model is built and bound before
 * InitializeComponent, then a Done item runs its save command and the clear icon clears and
 * refocuses the name entry. When the device supports renaming, edits that push the name past the
 * length limit are reverted.
 */
#pragma warning disable 1591

namespace Dallenor.Views {
	using System;
	using System.Xml.Serialization;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using Dallenor.Utils;
	using Dallenor.Strings;
	using Dallenor.Controls;
	using Dallenor.Bluetooth;
	using Dallenor.ViewModels;

	public partial class BLEDeviceNameEdit : DallenorContentPage {
		BLEDeviceNameEditVM vm;

		public BLEDeviceNameEdit(IDevice device, Action actionDisplayNameChanged, string pinCode)
		{
			this.Resources = new ResourceDictionary();
			vm = new BLEDeviceNameEditVM(this, device, actionDisplayNameChanged, pinCode);
			BindingContext = vm;
			InitializeComponent();

			// Runs after InitializeComponent, so the dictionary already holds any resources the
			// XAML added.
			vm.Initialize(Resources);

			DallenorNavigationPage.SetCenterTitle(this, Localization.BLEDeviceNameEditTitle);
			DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
			// Done follows the save command, so it is off while the name is empty.
			ToolbarItems.Add(new ToolbarItem { Text = Localization.Done, Command = vm.SaveCommand });
			
			icClear.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => {
				vm.ClearEntryCommand.Execute(null);
				// Refocus is marshalled to the main thread because this command body runs async.
				await TaskUtils.RunOnMainThreadAsync(() => sensorNameEntry.Focus());
			})
			});

			if(device.IsNameChangingSupported)
				sensorNameEntry.TextChanged += OnNameTextChanged;
		}

		public override void OnPopped()
		{
			base.OnPopped();
			vm.OnPopped();
		}

		void OnNameTextChanged(object sender, TextChangedEventArgs e)
		{
			Entry entry = (Entry)sender;
			// The original firmware name is exempt; null text passes because the lifted comparison
			// is false.
			if(entry.Text != BLEProfile.NEW_FIRMWARE_ORIGINAL_NAME && entry.Text?.Length > BLEProfile.NEW_FIRMARE_CUSTOM_NAME_LENGTH_LIMIT)
			{
				// Detached while restoring the old text so the assignment doesn't re-enter this
				// handler.
				entry.TextChanged -= OnNameTextChanged;
				entry.Text = e.OldTextValue;
				entry.TextChanged += OnNameTextChanged;
			}
		}
	}
}
