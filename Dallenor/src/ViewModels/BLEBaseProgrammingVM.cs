/*
 * Base for view models that send commands to Bluetooth LE devices. Subclasses register each
 * connection through createConnection and release it with onConnectionFinished, so the shared
 * activeConnections list holds only connections still running. checkBleAvailable must pass before
 * a connection is opened, and OnIdentifyClicked shows the full sequence of check, connect, execute
 * and finish. A connection failure reported through connectionErrorCallback tears down every
 * active connection. Closing the page does the same and sets popped, which suppresses later error
 * display.
 */
using Dallenor.AndroidImpl;
using Dallenor.Bluetooth;
using Dallenor.Controls;
using Dallenor.Exceptions;
using Dallenor.LightProtocol;
using Dallenor.Strings;
using Dallenor.Utils;
using Dallenor.Views;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Абстрактный класс для работы с отправкой команды на BLE устройство
    /// </summary>
    public abstract class BLEBaseProgrammingVM
    {
        public event ErrorCallback<object> ErrorCallbackEvent;
        /// <summary>
        /// Backing field of IsSendingIdentifyCommand; every assignment through the property calls
        /// the change hook, even when the value is unchanged.
        /// </summary>
        private bool sendingIdentifyCommand;
        /// <summary>
        /// Set by OnPopped; derived classes read it to skip error UI for a page that has already
        /// been closed.
        /// </summary>
        protected bool popped;

        protected IBaseView View { get; private set; }

        protected ToastMessage ToastMessage { get; set; }

        public bool IsSendingIdentifyCommand
        {
            get
            {
                return sendingIdentifyCommand;
            }
            set
            {
                sendingIdentifyCommand = value;
                OnIsSendingIdentifyCommandChanged();
            }
        }

        protected virtual void OnIsSendingIdentifyCommandChanged()
        {
        }

        public abstract bool SelectDeselectAllEnabled { get; }

        public BLEBaseProgrammingVM(IBaseView view, ToastMessage toastMessage)
        {
            View = view;
            ToastMessage = toastMessage;

            // необходимо чтоб имена везде были синхронизированы (список ble, диалог более подробной инофрмации)
            DataManager.DefaultManager.SyncBLEDeviceCustomNames();
        }

        /// <summary>
        /// Connections opened through createConnection and not yet finished; destroyAllConnections
        /// destroys and empties all of them.
        /// </summary>
        private List<Connection> activeConnections = new List<Connection>();

        protected T createConnection<T>(T connection) where T : Connection
        {
            activeConnections.Add(connection);
            Logger.D("Create connection, active connections: " + activeConnections.Count);
            return connection;
        }

        protected void onConnectionFinished(Connection connection)
        {
            activeConnections.Remove(connection);
            Logger.D("On connection finished, active connections: " +  activeConnections.Count);
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing its message and
        /// returning false. The adapter must be available and in the On or TurningOn state. On
        /// Android, location services must also be on (otherwise the settings screen is opened) and
        /// the location permission must be granted; other platforms skip the permission request.
        /// </summary>
        protected async System.Threading.Tasks.Task<bool> checkBleAvailable()
        {
            var ble = BluetoothAdapter.Instance;
            if(!ble.IsAvailable)
            {
                await View.ShowMessageDialog(Localization.Error, Localization.BluetoothNotAvailable, Localization.OK);
                return false;
            }

            if(ble.State != State.On && ble.State != State.TurningOn)
            {
                await View.ShowMessageDialog(Localization.Error, Localization.BluetoothNotEnabled, Localization.OK);
                return false;
            }

            if(Device.OS == TargetPlatform.Android)
            { 
                IAndroidLocation mlocation = DependencyService.Get<IAndroidLocation>();
                
                if(!mlocation.IsLocationEnabled)
                {
                    await View.ShowMessageDialog(Localization.Error, Localization.LocationNotEnabled, Localization.OK);
                    mlocation.OpenLocationSettings();
                    return false;
                }
            }


            bool skipLocationPermission = Device.OS != TargetPlatform.Android;
            // разрешение на геолокацию запрашиваем только на Android
            if (skipLocationPermission || await UIUtils.RequestPermission(Permission.Location))
            {
                return true;
            }

            await View.ShowMessageDialog(Localization.Error, Localization.NoBleLocationPermission, Localization.OK);
            return false;
        }

        public virtual void OnPopped()
        {
            popped = true;
            destroyAllConnections();
        }

        public async System.Threading.Tasks.Task OnIdentifyClicked(IDevice device, String pinCode)
        {
            if (!await checkBleAvailable())
            {
                return;
            }

            // Raised before connecting and lowered afterwards, so a bound UI can reflect the
            // command in flight; the error callback also lowers it.
            IsSendingIdentifyCommand = true;
            var connection = createConnection(new SendCommandsConnection(device, connectionErrorCallback));
            await connection.Execute(CommandGenerator.CreateIdentificationModeToggleCommand(pinCode));
            onConnectionFinished(connection);
            IsSendingIdentifyCommand = false;

            // The toast appears for 3000 ms only when the connection reports no error; failures
            // are reported through connectionErrorCallback instead.
            if (connection.IsError == false)
            {
                ToastMessage?.Show(3000, string.Format(Localization.BLEIdentifySignalSentOn, 1));
            }
        }

        /// <summary>
        /// Destroys every active connection, not only the failed one, then notifies
        /// ErrorCallbackEvent subscribers before the page shows its own error.
        /// </summary>
        private void connectionErrorCallback(IDevice device, Exception e)
        {
            destroyAllConnections();
            ErrorCallbackEvent?.Invoke(device, e);
            IsSendingIdentifyCommand = false;
            // при закрытии страницы, часть соединений будет закрыто (ровно как и исключения)
            // отображать их просто некуда, да и не нужно
            if (!popped)
            {
                View.OnError(new BLEException(e), true);
            }
        }

        private void destroyAllConnections()
        {
            foreach (var con in activeConnections)
            {
                con.DestroyAsync();
            }
            activeConnections.Clear();
        }
    }
}
