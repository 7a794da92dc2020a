/*
 * View model for one fixture row on a push-programming screen. It shows the fixture's name and a
 * signal icon, marks the result of the last send, and offers identify, diagnostics and rename.
 * Each action needs a PIN: when none is known it opens a PIN dialog with a request code, and
 * OnPinEntered stores a valid PIN and re-runs the action that asked for it. Identify runs through
 * the parent view model, and its canExecute reads the parent's sending state, which is re-checked
 * when the parent calls NotifySendingStatus.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using Dallenor.Bluetooth;
using Dallenor.Controls;
using Dallenor.Exceptions;
using Dallenor.LightProtocol.Commands;
using Dallenor.LightProtocol;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;

using Xamarin.Forms;

namespace Dallenor.ViewModels {
    public class FixtureRowItemVM : INotifyPropertyChanged {
        /// <summary>
        /// pin may be null; in that case the first action that needs one opens the PIN dialog.
        /// </summary>
        public FixtureRowItemVM(FixtureRowItem view, INavigation navigation, BLEPushProgrammingBaseVM vm, IDevice fixture, DallenorButton identifyButton, bool enableDiagnostics, string pin) {
            this.view = view;
            this.fixture = fixture;
            this.pushProgrammingVm = vm;
            this.identifyButton = identifyButton;
            this.pinCode = pin;

            // OnIdentifyTriggered fires and the name popup hides even when the request stops at
            // the PIN dialog.
            identifyCommand = new DallenorCommand(async () => {
                OnIdentifyTriggered?.Invoke();
                view.HideNamePopup();
                if (pinCode == null) {
                    view.OpenPinDialog(REQ_CODE_PIN_CODE_IDENTIFY);
                    return;
                }

                // The error handler is attached only for this request and restores the button text
                // if the parent reports an error.
                pushProgrammingVm.ErrorCallbackEvent += Vm_ErrorCallbackEvent;

                identifyButton.Text = Localization.Identifying;
                await vm.OnIdentifyClicked(fixture, pinCode);
                identifyButton.Text = Localization.Identify;

                pushProgrammingVm.ErrorCallbackEvent -= Vm_ErrorCallbackEvent;
            }, () => !vm.IsSending && !vm.IsSendingIdentifyCommand);

            diagnosticsCommand = new DallenorCommand(() => {
                if (pinCode == null) {
                    view.OpenPinDialog(REQ_CODE_PIN_CODE_DIAGNOSTICS);
                    return;
                }
                NavigationFactory.OpenBLEFixtureDiagnostics(navigation, vm.Sensor, fixture, pinCode);
            }, () => !vm.IsSendingIdentifyCommand);

            EditNameCommand = new Command(() => {
                // A PIN is asked for only if the fixture supports renaming; otherwise the edit
                // page opens with the stored pin, which may be null.
                if (pinCode == null && fixture.IsNameChangingSupported) {
                    view.OpenPinDialog(REQ_CODE_PIN_CODE_EDIT_NAME);
                    return;
                }

                // The callback raises a Name change so the row shows the new name after editing.
                NavigationFactory.OpenBLEDeviceNameEdit(navigation, fixture, () => {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
                }, pinCode);
            });

            ShowFullNameCommand = new Command(() => { view.ShowNamePopup(Name); });

            IsDiagnosticsEnabled = enableDiagnostics;
        }

        public void NotifySendingStatus() {
            identifyCommand.NotifyCanExecute();
            // Diagnostics is re-checked only when it is enabled for this row.
            if (IsDiagnosticsEnabled) {
                diagnosticsCommand.NotifyCanExecute();
            }
        }

        public void OnPinEntered(int requestCode, string pinCode) {
            // PINs shorter than six characters are rejected before parsing.
            if (string.IsNullOrEmpty(pinCode) || pinCode.Length < 6) {
                view.ShowError(new DallenorException("PinDialogTooShortEntry"));
                return;
            }

            try {
                // int.Parse throws for non-digits or values beyond the int range, so "12ab56"
                // lands in the catch. The pin is stored only after it parses.
                int.Parse(pinCode); // just try parse of int
                this.pinCode = pinCode;
                // The accepted PIN is also saved through DataManager. The request code then
                // chooses which action to re-run now that pinCode is set.
                DataManager.DefaultManager.SetSensorPin(true, pinCode);
                if (requestCode == REQ_CODE_PIN_CODE_IDENTIFY) {
                    IdentifyCommand.Execute(null);
                }
                else if (requestCode == REQ_CODE_PIN_CODE_DIAGNOSTICS) {
                    DiagnosticsCommand.Execute(null);
                }
                else if (requestCode == REQ_CODE_PIN_CODE_EDIT_NAME) {
                    EditNameCommand.Execute(null);
                }
            } catch {
                view.ShowError(new Exception("invalid input"));
            }

        }

        private void Vm_ErrorCallbackEvent(object extras, Exception e) {
            pushProgrammingVm.ErrorCallbackEvent -= Vm_ErrorCallbackEvent;

            identifyButton.Text = Localization.Identify;
        }

        public string Name {
            get {
                var name = fixture.DisplayName;
                if (!string.IsNullOrEmpty(name)) {
                    return name;
                }
                return Localization.FixtureEmptyName;
            }
        }

        public string SignalIcon {
            get {
                var rssi = fixture.Rssi;
                // Each threshold is a strict comparison: -65 dBm falls through to ic_signal_4,
                // exactly -50 also gets ic_signal_4, and -100 or weaker gets ic_signal_0.
                if (rssi > -50) {
                    return "ic_signal_5.png";
                }
                if (rssi > -70) {
                    return "ic_signal_4.png";
                }
                if (rssi > -80) {
                    return "ic_signal_3.png";
                }
                if (rssi > -90) {
                    return "ic_signal_2.png";
                }
                if (rssi > -100) {
                    return "ic_signal_1.png";
                }
                return "ic_signal_0.png";
            }
        }

        /// <summary>
        /// null clears both marks, true shows success and false shows failure. Both properties are
        /// raised because the auto-properties don't notify on their own.
        /// </summary>
        public void SetConnectionResultIndicator(bool? success) {
            if (success == null) {
                ConnectionSuccess = false;
                ConnectionFail = false;

            }
            else if ((bool)success) {
                ConnectionSuccess = true;
                ConnectionFail = false;
            }
            else {
                ConnectionSuccess = false;
                ConnectionFail = true;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectionSuccess)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectionFail)));
        }

        public bool ConnectionSuccess { get; set; }
        public bool ConnectionFail { get; set; }

        public ICommand IdentifyCommand { get { return identifyCommand; } }
        public ICommand DiagnosticsCommand { get { return diagnosticsCommand; } }
        public ICommand EditNameCommand { get; private set; }
        public ICommand ShowFullNameCommand { get; private set; }

        public bool IsDiagnosticsEnabled { get; }

        /// <summary>
        /// Each request code ties a PIN dialog to the action that opened it.
        /// </summary>
        private static readonly int REQ_CODE_PIN_CODE_IDENTIFY = 1;
        private static readonly int REQ_CODE_PIN_CODE_DIAGNOSTICS = 2;
        private static readonly int REQ_CODE_PIN_CODE_EDIT_NAME = 3;

        private FixtureRowItem view;
        private BLEPushProgrammingBaseVM pushProgrammingVm;
        private IDevice fixture;
        private DallenorButton identifyButton;

        private DallenorCommand identifyCommand;
        private DallenorCommand diagnosticsCommand;
        private string pinCode;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action OnIdentifyTriggered;
    }
}
