/*
 * Shared base for screens that push a generated command list to BLE fixtures. A scan fills the
 * fixture rows view as devices are discovered, and the user selects rows. Sending copies the
 * selection and runs one SendCommandsConnection per fixture in turn, counting successes and
 * failures into a SendingStatus. Scanning, sending and the base class's identify request exclude
 * each other through canExecute checks and early returns, and each change is pushed to the rows
 * view so the per-row buttons update. Subclasses decide which commands to send and which PIN
 * applies.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

using Dallenor.Bluetooth;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Dallenor.Exceptions;
using Dallenor.Controls;
using Dallenor.Views;
using Dallenor.Strings;
using Dallenor.Utils;

using Xamarin.Forms;

namespace Dallenor.ViewModels {
    public abstract class BLEPushProgrammingBaseVM : BLEBaseProgrammingVM, INotifyPropertyChanged {
        public abstract string Pin { get; }

        /// <summary>
        /// Called once per send, before the loop; the same list is executed on every selected
        /// fixture.
        /// </summary>
        protected abstract List<BLECommand> generateCommands();

        /// <summary>
        /// Sensor and profile may be null (the factory-reset subclass passes null for both) and are
        /// stored unchanged.
        /// </summary>
        public BLEPushProgrammingBaseVM(IBaseView view, ToastMessage toastMessage, Sensor sensor, Profile profile, BLEFixturesRowsView fixtureView, ResourceDictionary resources, bool enableSaveProfile) : base(view, toastMessage) {
            IsSaveProfileEnabled = enableSaveProfile;
            this.Sensor = sensor;
            this.profile = profile;
            this.selectedFixtures = new List<IDevice>();
            this.fixtureList = fixtureView;
            initCommands(resources);
        }

        public override bool SelectDeselectAllEnabled { get { return selectDeselectAllEnabled; } }
        /// <summary>
        /// Raises a change only when the value flips, so repeated IsEmptyList writes during a scan
        /// don't flood the bindings.
        /// </summary>
        void setSelectDeselectAllEnabled(bool enabled) {
            if (selectDeselectAllEnabled != enabled) {
                selectDeselectAllEnabled = enabled;
                onPropertyChanged(nameof(SelectDeselectAllEnabled));
            }
        }

        /// <summary>
        /// The label depends only on whether anything is selected. AddSelectedFicture and
        /// RemoveSelectedFixture raise its change only when the count moves between 0 and 1.
        /// </summary>
        public string SelectDeselectAllText {
            get {
                if (selectedFixtures.Count > 0) {
                    return Localization.BLEDeselectAll;
                } else {
                    return Localization.BLESelectAll;
                }
            }
        }

        public bool IsSaveProfileEnabled { get; }

        public string SendingStatusInfoText {
            get {
                return string.Format(Localization.BLEProgressViewDescription, sendingStatusCurrentDevice, sendingStatusTotalDevices);
            }
        }

        public string SendingStatusLastInProgressError {
            get {
                return sendingStatusLastInProgressError;
            }
            set {
                sendingStatusLastInProgressError = value;
                onPropertyChanged(nameof(SendingStatusLastInProgressError));
            }
        }

        public SendingStatus SendingStatusFinished { get { return sendingStatusFinished; } }

        /// <summary>
        /// Also raises IsLoading, which is derived from this flag, and tells every fixture row to
        /// re-check its commands.
        /// </summary>
        public bool IsSending {
            get { return sending; }
            private set {
                sending = value;
                onPropertyChanged(nameof(IsSending));
                onPropertyChanged(nameof(IsLoading));

                fixtureList.NotifyRowsSendingStatus();
            }
        }

        public bool IsScanning {
            get { return scanning; }
            private set {
                scanning = value;
                onPropertyChanged(nameof(IsScanning));
                onPropertyChanged(nameof(IsEmptyList));
                onPropertyChanged(nameof(IsLoading));
            }
        }

        public bool IsLoading { get { return scanning || sending; } }

        public bool IsEmptyList {
            // Reports false while scanning, so the empty placeholder isn't shown before discovery
            // has had a chance to add rows.
            get { return emptyList && !scanning; }
            set {
                emptyList = value;
                // Select/deselect-all is available only when rows exist.
                setSelectDeselectAllEnabled(!emptyList);
                onPropertyChanged(nameof(IsEmptyList));
            }
        }

        private void initCommands(ResourceDictionary resources) {
            RefreshCommand = new Command(async () => {
                if (await checkBleAvailable()) {
                    startScanningDevices();
                }
            });

            // Sending needs at least one selected fixture, with neither a send nor an identify in
            // progress. Each change to those inputs is followed by NotifyCanExecute.
            sendToDevicesCommand = new DallenorCommand(
                onSendToDevicesClicked,
                () => selectedFixtures.Count > 0 && !sending && !IsSendingIdentifyCommand
            );
            sendToDevicesCommand.InitializeStyle(resources, "BLEPSendToSelectedDevices", "BLEPSendToSelectedDevicesEnabled", "BLEPSendToSelectedDevicesDisabled");


            SaveProfileCommand = new Command(() => {
                NavigationFactory.OpenSaveNewProfile(View.Navigation, Sensor, profile);
            });


            DoneCommand = new Command(() => {
                View.Navigation.PopAsync();
            });

            // With any fixture selected the button deselects all; otherwise it selects all,
            // matching SelectDeselectAllText.
            SelectDeselectAllCommand = new Command(() => {
                if (selectedFixtures.Count > 0) {
                    deselectAllFixtures();
                } else {
                    selectAllFixtures();
                }
            });
        }

        /// <summary>
        /// The identify state feeds both the send button's canExecute and each row's identify and
        /// diagnostics commands.
        /// </summary>
        protected override void OnIsSendingIdentifyCommandChanged() {
            base.OnIsSendingIdentifyCommandChanged();
            sendToDevicesCommand.NotifyCanExecute();
            fixtureList.NotifyRowsSendingStatus();
        }

        public override void OnPopped() {
            base.OnPopped();
            // Stops the send loop from starting further connections once the page is popped.
            destroyed = true;
        }

        public void OnAppearing() {
            // Subscribed on every appearance and removed in OnDisappearing, so discovered devices
            // are added only while the page is visible. The first scan starts only on the first
            // appearance.
            BluetoothAdapter.Instance.DeviceDiscoveredEvent += BluetoothAdapter_DeviceDiscoveredEvent;
            if (firstOnAppearing) {
                firstOnAppearing = false;
                RefreshCommand.Execute(null);
            }
        }

        public async void OnDisappearing() {
            var ble = BluetoothAdapter.Instance;
            ble.DeviceDiscoveredEvent -= BluetoothAdapter_DeviceDiscoveredEvent;
            if (ble.IsScanningDevices) {
                await ble.StopScanningForDevicesAsync();
            }
        }

        private async void onSendToDevicesClicked() {
            if (!await checkBleAvailable()) {
                return;
            }

            // Copied so the loop works on a fixed list, apart from any later changes to
            // selectedFixtures.
            List<IDevice> sendToFixtures = new List<IDevice>(selectedFixtures);

            // Starts at 1 so the status text names the fixture now being sent, for example 1 of 3
            // before the first connection.
            sendingStatusCurrentDevice = 1;
            sendingStatusTotalDevices = sendToFixtures.Count;
            SendingStatusLastInProgressError = null;
            onPropertyChanged(nameof(SendingStatusInfoText));

            // Setting IsSending before the loop disables sending, identify and refresh scanning
            // for the whole run.
            IsSending = true;
            sendToDevicesCommand.NotifyCanExecute();
            deselectAllFixtures();

            var cmds = generateCommands();
            var overallStatus = new SendingStatus();
            overallStatus.Total = sendingStatusTotalDevices;

            // Fixtures are handled one after another. A failed fixture doesn't stop the loop; only
            // destroyed does.
            for (int i = 0; i < sendToFixtures.Count && !destroyed; i++) {
                var fixture = sendToFixtures[i];
                var connection = createConnection(new SendCommandsConnection(fixture, connectionErrorCallback));
                await connection.Execute(cmds);
                onConnectionFinished(connection);

                // The failed row's indicator is set by connectionErrorCallback when the connection
                // invokes it. Here only the counter and the last-error text change, and that text
                // names just the most recent failing fixture.
                if (connection.IsError) {
                    overallStatus.Fail++;
                    SendingStatusLastInProgressError = string.Format(Localization.BLEProgressToastLastError, fixture.DisplayName);
                } else {
                    overallStatus.Success++;
                    fixtureList.SetFixtureResultIndicator(fixture, true);
                }
                // Raised after every fixture, whether it succeeded or failed.
                sendingStatusCurrentDevice++;
                onPropertyChanged(nameof(SendingStatusInfoText));
            }

            // Total is the count chosen at the start, so after an early pop Success plus Fail can
            // be less than Total.
            this.sendingStatusFinished = overallStatus;
            onPropertyChanged(nameof(SendingStatusFinished));

            IsSending = false;
            sendToDevicesCommand.NotifyCanExecute();
        }

        private void connectionErrorCallback(IDevice device, Exception e) {
            fixtureList.SetFixtureResultIndicator(device, false);
        }

        private async void startScanningDevices() {
            // A refresh is ignored while a scan is running or while any send or identify is in
            // progress.
            if (scanning || IsSending || IsSendingIdentifyCommand) {
                return;
            }

            // Clears the rows and the selection before scanning, so the send button disables and
            // the label reads select-all.
            IsEmptyList = true;
            fixtureList.ClearFixtureRowItems();

            selectedFixtures.Clear();
            sendToDevicesCommand.NotifyCanExecute();
            onPropertyChanged(nameof(SelectDeselectAllText));

            IsScanning = true;
            // IsScanning is cleared when the awaited scan returns; stopScanningDevices also clears
            // it.
            await BluetoothAdapter.Instance.StartScanningDevicesAsync();
            IsScanning = false;
        }

        private async void stopScanningDevices() {
            await BluetoothAdapter.Instance.StopScanningForDevicesAsync();
            IsScanning = false;
        }

        public void AddSelectedFicture(IDevice fixture) {
            // Clears any earlier success or failure mark when the row is selected again.
            fixtureList.SetFixtureResultIndicator(fixture, null);
            selectedFixtures.Add(fixture);
            sendToDevicesCommand.NotifyCanExecute();

            if (selectedFixtures.Count == 1) {
                onPropertyChanged(nameof(SelectDeselectAllText));
            }
        }

        public void RemoveSelectedFixture(IDevice fixture) {
            for (int i = 0; i < selectedFixtures.Count; i++) {
                // Only the first entry referring to the same object is removed.
                if (selectedFixtures[i] == fixture) {
                    selectedFixtures.RemoveAt(i);
                    break;
                }
            }
            sendToDevicesCommand.NotifyCanExecute();

            if (selectedFixtures.Count == 0) {
                onPropertyChanged(nameof(SelectDeselectAllText));
            }
        }

        private void deselectAllFixtures() {
            fixtureList.DeselectAllFixtures();
        }

        private void selectAllFixtures() {
            fixtureList.SelectAllFixtures();
        }

        private void BluetoothAdapter_DeviceDiscoveredEvent(IDevice device) {
            // Each discovery marks the list as non-empty and appends a row. The handler is
            // attached only between OnAppearing and OnDisappearing.
            IsEmptyList = false;
            fixtureList.AddFixtureRowItem(device);
        }

        public ICommand RefreshCommand { get; private set; }
        public ICommand SendToSelectedDevicesCommand { get { return sendToDevicesCommand; } }
        public ICommand DoneCommand { get; private set; }
        public ICommand SaveProfileCommand { get; private set; }
        public ICommand SelectDeselectAllCommand { get; private set; }

        private List<IDevice> selectedFixtures;
        private BLEFixturesRowsView fixtureList;

        private DallenorCommand sendToDevicesCommand;

        private bool scanning = false;
        private bool sending = false;
        private bool destroyed = false;
        private bool firstOnAppearing = true;

        private int sendingStatusCurrentDevice = 0;
        private int sendingStatusTotalDevices = 0;
        private SendingStatus sendingStatusFinished = null;

        private bool emptyList = true;
        private bool selectDeselectAllEnabled = false;
        private string sendingStatusLastInProgressError = null;

        /// <summary>
        /// Result of the last send run. Total is the number of fixtures selected; Success and Fail
        /// are counted per fixture.
        /// </summary>
        public class SendingStatus {
            public int Success { get; set; }
            public int Fail { get; set; }
            public int Total { get; set; }
        }

        public Sensor Sensor { get; }
        protected Profile profile { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
