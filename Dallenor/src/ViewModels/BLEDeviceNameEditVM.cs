/*
 * Edits the name shown for a BLE device. The entry is bound to SensorName, and Save is enabled
 * only while it holds non-whitespace text. On save, an unchanged name just closes the page.
 * Otherwise, devices that support name changes get the new name written over BLE by the nested
 * BLEViewModel, while the rest store it through the LoadDataAsync path of BaseDataLoadVM. Both
 * paths end in onNameSaved, which updates the device and fires the caller's callback, and
 * onLoadSuccess, which pops the page.
 */
using Dallenor.AndroidImpl;
using Dallenor.Bluetooth;
using Dallenor.Controls;
using Dallenor.Exceptions;
using Dallenor.LightProtocol;
using Dallenor.Strings;
using Dallenor.Utils;
using Plugin.Permissions.Abstractions;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Страница редактирования имени оборудования
    /// </summary>
    internal class BLEDeviceNameEditVM : BaseDataLoadVM<bool>, INotifyPropertyChanged
    {
        private BLEViewModel bleProgrammingVM;

        private DallenorCommand saveCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The device's own name; it is the key for the stored custom name and the fallback when
        /// the entry is blank.
        /// </summary>
        private string originalName;
        /// <summary>
        /// The editable starting value; Save compares the entry against it to decide whether
        /// anything needs saving.
        /// </summary>
        private string currentCustomName;
        private IDevice device;
        private Action actionDisplayNameChanged;
        private string sensorName;

        public BLEDeviceNameEditVM(IBaseView view, IDevice device, Action actionDisplayNameChanged, string pinCode)
            : base(view, true)
        {
            this.device = device;
            this.actionDisplayNameChanged = actionDisplayNameChanged;
            bleProgrammingVM = new BLEViewModel(this, view, pinCode);

            originalName = device.Name;
            currentCustomName = device.DisplayName;

            // For name-changing firmware, the editable field shows the display name with the
            // digits stripped by BLEProfile, so the user edits only the custom part; Done compares
            // against that part.
            if(device.IsNameChangingSupported)
            {
                sensorName = currentCustomName = BLEProfile.GetNewFirmwareNameWithoutDigits(currentCustomName);
            }
            else
            {
                sensorName = currentCustomName;
            }

            // строка не может быть пустая
            saveCommand = new DallenorCommand(
                () =>
                { 
                    // Nothing changed, so this is treated as success, which only pops the page
                    // without saving or connecting.
                    if(currentCustomName == SensorName)
                    {
                        onLoadSuccess(true);
                        return;
                    }

                    saveSensorName();
                },
                () =>
                {
                    return !string.IsNullOrWhiteSpace(sensorName);
                }
                );
        }

        public string SensorOriginalName => originalName;

        /// <summary>
        /// Each set refreshes Save's enabled state and raises notifications for this property and
        /// for SensorNameNotEmpty, which reads the same field.
        /// </summary>
        public string SensorName
        {
            get
            {
                return sensorName; 
            }
            set
            {
                sensorName = value;
                saveCommand.NotifyCanExecute();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SensorNameNotEmpty"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SensorName"));
            }
        }

        /// <summary>
        /// Uses IsNullOrEmpty while Save uses IsNullOrWhiteSpace, so whitespace-only text counts as
        /// not empty here even though Save is disabled.
        /// </summary>
        public bool SensorNameNotEmpty => !string.IsNullOrEmpty(sensorName);

        public void Initialize(ResourceDictionary resources)
        {
            saveCommand.InitializeStyle(resources, "SaveButton", "StartProgrammingDeviceButtonEnabled", "StartProgrammingDeviceButtonDisabled");
        }

        /// <summary>
        /// Кнопка сохранить - выход со страницы + сохранение
        /// </summary>
        public ICommand SaveCommand => saveCommand;

        /// <summary>
        /// Кнопка очистки введенного текста
        /// </summary>
        public ICommand ClearEntryCommand => new Command(() =>
        {
            SensorName = null;
        });

        /// <summary>
        /// A save has no empty outcome, so a load that finishes without an exception always reaches
        /// onLoadSuccess.
        /// </summary>
        protected override bool IsEmptyResult(bool result)
        {
            return false;
        }

        /// <summary>
        /// Runs only on the local save path. It stores the custom name keyed by the original name
        /// and then updates the device. Exceptions go back to LoadDataAsync, which shows them as a
        /// dialog because this class passes true for dialogOnError.
        /// </summary>
        protected override async Task<bool> loadDataAsyncImpl(bool silentUpdate)
        {                
            string newName = getNewName();

            await DataManager.DefaultManager.SaveBLEDeviceCustomName(originalName, newName);
            onNameSaved(newName);

            return true;
        }

        /// <summary>
        /// A blank or whitespace entry falls back to the original name; for example, "   " becomes
        /// originalName.
        /// </summary>
        private string getNewName()
        {
            string newName = SensorName;
            if (string.IsNullOrWhiteSpace(newName))
            {
                newName = originalName;
            }

            return newName;
        }

        private void onNameSaved(string newName)
        {
            device.DisplayName = newName;
            actionDisplayNameChanged?.Invoke();
        }

        /// <summary>
        /// Ignores the result; every successful save closes the page.
        /// </summary>
        protected override void onLoadSuccess(bool result)
        {
            View.PopAsync();
        }
        
        public virtual void OnPopped()
        {
            bleProgrammingVM.OnPopped();
        }

        /// <summary>
        /// Reached from Save only after the name has changed. The BLE route never runs
        /// loadDataAsyncImpl, so nothing is stored through DataManager on that path.
        /// </summary>
        private void saveSensorName()
        {
            if(device.IsNameChangingSupported)
            {
                bleProgrammingVM.SendName(device, SensorOriginalName, getNewName());
            }
            else
            {
                LoadDataAsync(false);
            }
        }

        private class BLEViewModel : BLEBaseProgrammingVM
        {
            private BLEDeviceNameEditVM nameVM;
            private string pinCode;

            public override bool SelectDeselectAllEnabled => false;

            public BLEViewModel(BLEDeviceNameEditVM nameVM, IBaseView view, String pinCode) : base(view, null)
            {
                this.nameVM = nameVM;
                this.pinCode = pinCode;
            }

            /// <summary>
            /// The caller does not wait for this method. The loading indicator stays up until
            /// success or the error callback hides it. BLEProfile builds the name sent over BLE
            /// from the original and custom names, and on success that same formatted value becomes
            /// the device's DisplayName.
            /// </summary>
            public async void SendName(IDevice device, string originalName, String customName)
            {
                View.ShowLoading();

                var connection = createConnection(new SendCommandsConnection(device, connectionErrorCallback));
                string newName = BLEProfile.FormatNewFirmwareName(originalName, customName);
                await connection.Execute(CommandGenerator.GenerateBLEChangeNameCommand(newName, pinCode));
                onConnectionFinished(connection);

                if (connection.IsError == false)
                {
                    Logger.D("BLEDeviceNameEditVM ble connection OK, nameChanged");
                    View.HideLoading();
                    nameVM.onNameSaved(newName);
                    nameVM.onLoadSuccess(true);
                }
            }

            /// <summary>
            /// Used instead of the base class callback for this page's connection. It hides loading
            /// and shows the error, but it does not destroy other connections or raise
            /// ErrorCallbackEvent.
            /// </summary>
            private void connectionErrorCallback(IDevice device, Exception e)
            {
                Logger.D("BLEDeviceNameEditVM connection error callback: " + e.ToString());
                View.HideLoading();
                // Errors from connections closed with the popped page are not shown.
                if (!popped)
                {
                    View.OnError(new BLEException(e), true);
                }
            }
        }
    }
}
