/*
 * Fixture diagnostics view model. On construction it checks Bluetooth, opens a read connection
 * with the fixture's PIN, reads a set of diagnostic characteristics once and wraps the response in
 * BLEDiagnosticsProperties. The display properties format that data and fall back to a shared
 * empty-value string while nothing has been read or a value is missing. After a successful read,
 * one PropertyChanged event refreshes every binding. The identify command and its error handler
 * share the IsSending flag and the button text: the flag blocks re-entry while a request runs, and
 * the handler resets both if the base class reports a failure.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Windows.Input;

using Dallenor.Bluetooth;
using Dallenor.Controls;
using Dallenor.Exceptions;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;

using Xamarin.Forms;

namespace Dallenor.ViewModels {
    public class BLEFixtureDiagnosticsVM : BLEBaseProgrammingVM, INotifyPropertyChanged {
        public BLEFixtureDiagnosticsVM(IBaseView view, ToastMessage toastMessage, DallenorButton identifyButton, IDevice device, string pinCode) : base(view, toastMessage) {
            this.device = device;
            this.identifyButton = identifyButton;
            this.pinCode = pinCode;

            ShowHintCurrentTemperature = new Command(() => {
                view.ShowMessageDialog(Localization.BLEDiagnosticFixtureTempHintTitle, Localization.BLEDiagnosticFixtureTempHintDescription, Localization.OK);
            });
            ShowHintThermalFoldbackEngaged = new Command(() => {
                view.ShowMessageDialog(Localization.BLEDiagnosticThermalFoldbackHintTitle, Localization.BLEDiagnosticThermalFoldbackHintDescription, Localization.OK);
            });

            // Subscribes to the error event only for the length of one identify request. The
            // canExecute check on IsSending keeps a second tap from subscribing again while the
            // first is running.
            identifyCommand = new DallenorCommand(async () => {
                ErrorCallbackEvent += Vm_ErrorCallbackEvent;

                identifyButton.Text = Localization.Identifying;
                IsSending = true;
                await OnIdentifyClicked(device, pinCode);
                identifyButton.Text = Localization.Identify;
                IsSending = false;

                ErrorCallbackEvent -= Vm_ErrorCallbackEvent;
            }, () => !IsSending);

            // Runs without being awaited, because a constructor can't await. The read finishes
            // later and updates the bindings through PropertyChanged.
            readDataFromFixture();
        }

        public override bool SelectDeselectAllEnabled {
            get { return false; }
        }

        /// <summary>
        /// Removes itself first so that one error resets the button only once, then restores the
        /// idle text and clears IsSending so the command can run again.
        /// </summary>
        private void Vm_ErrorCallbackEvent(object extras, Exception e) {
            ErrorCallbackEvent -= Vm_ErrorCallbackEvent;

            identifyButton.Text = Localization.Identify;
            IsSending = false;
        }

        /// <summary>
        /// Connection errors arrive through connectionErrorCallback, which also hides the loading
        /// indicator, rather than through this method's result.
        /// </summary>
        private async void readDataFromFixture() {
            if (!await checkBleAvailable()) {
                return;
            }
            View.ShowLoading();

            // The connection is wrapped by createConnection and is handed to onConnectionFinished
            // after Execute, whatever the outcome.
            var connection = createConnection(new ReadCharacteristicsConnection(device, connectionErrorCallback, pinCode));
            var response = await connection.Execute(BLEDiagnosticsProperties.CreateDiagnosticsCharacteristics());

            onConnectionFinished(connection);

            // On error fixtureData stays null, so every property keeps showing the empty-value
            // placeholder.
            if (!connection.IsError) {
                fixtureData = new BLEDiagnosticsProperties(response);
                updateTime = DateTime.Now.ToString(StringResources.CultureInfo);
                // An empty property name tells bindings that all properties changed, which covers
                // every formatted value and UpdateTime in one event.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }

            View.HideLoading();
        }

        private void connectionErrorCallback(object extras, Exception e) {
            View.HideLoading();
            View.OnError(new BLEException(e), true);
        }

        public string DeviceName { get { return device.DisplayName; } }

        public string LifetimeUsage {
            get {
                if (fixtureData?.LifetimeUsage == null) {
                    return Localization.BLEDiagnosticsEmptyValue;
                }
                return string.Format(Localization.BLEDiagnosticsFixtureLifeTimeFormat, fixtureData?.LifetimeUsage);
            }
        }

        public string CurrentFixtureTemperature {
            get {
                var temp = fixtureData?.CurrentFixtureTemperature;
                if (temp != null) {
                    // The format receives the value as read and its converted form: for 25 °C it
                    // gets 25 and 77.
                    return string.Format(Localization.BLEDiagnosticsFixtureTempFormat, temp, convertCelsiusToFahrenheit((int)temp));
                } else {
                    return Localization.BLEDiagnosticsEmptyValue;
                }
            }
        }

        private int convertCelsiusToFahrenheit(int celsius) {
            // Multiplies by 1.8 and adds 32, then casts, which drops the fraction toward zero: 21
            // gives 69.8 and returns 69.
            var fahrenheit = celsius * 1.8 + 32.0;
            return (int)fahrenheit;
        }

        public string TermalFoldbackEngaged {
            get {
                return intToStr(fixtureData?.TermalFoldbackEngaged);
            }
        }

        public string FirmwareRenesasMcu {
            get {
                return str(fixtureData?.FirmwareRenesasMcu);
            }
        }

        public string FirmwareBleModule {
            get {
                return str(fixtureData?.FirmwareBleModule);
            }
        }

        public string FirmwareSensor {
            get {
                return str(fixtureData?.FirmwareSensor);
            }
        }

        public string HardwarePartSmartHub {
            get {
                return str(fixtureData?.HardwarePartSmartHub);
            }
        }

        public string HardwarePartSensor {
            get {
                return str(fixtureData?.HardwarePartSensor);
            }
        }

        public string UpdateTime {
            get {
                return updateTime;
            }
        }

        private string updateTime = "";

        public ICommand ShowHintCurrentTemperature { get; }

        public ICommand ShowHintThermalFoldbackEngaged { get; }

        /// <summary>
        /// Returns the shared placeholder for null and the number's ToString otherwise; str below
        /// does the same for strings.
        /// </summary>
        private string intToStr(int? value) {
            if (value == null) {
                return Localization.BLEDiagnosticsEmptyValue;
            }
            return value.ToString();
        }

        private string str(string value) {
            if (value == null) {
                return Localization.BLEDiagnosticsEmptyValue;
            }
            return value;
        }

        /// <summary>
        /// Each change re-evaluates the identify command's canExecute, which is !IsSending.
        /// </summary>
        private bool IsSending {
            get { return sending; }
            set {
                sending = value;
                identifyCommand.NotifyCanExecute();
            }
        }

        public ICommand IdentifyCommand { get { return identifyCommand; } }
        private IDevice device;
        private DallenorButton identifyButton;
        private string pinCode;

        private DallenorCommand identifyCommand;
        private bool sending = false;
        private BLEDiagnosticsProperties fixtureData = null;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
