/*
 * Base for small pages that send commands by light (VLP) through the camera. The single
 * SendCommand runs the sequence: the subclass veto in OnSendCommandClicked, the camera permission,
 * opening the camera, transmitting GenerateVlpCommands, then OnVlpSendSuccess. The sending flag
 * disables the command for the whole attempt. The finally block closes the camera after every
 * attempt, and OnPopped closes it too.
 */
using Dallenor.Camera;
using Dallenor.Controls;
using Dallenor.Exceptions;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Strings;
using Dallenor.Utils;
using Plugin.Permissions.Abstractions;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Абстрактная VM для небольших форм отправки команд через свет (VLP)
    /// </summary>
    public abstract class BaseVlpProgrammingVM
    {
        private CameraHelper camera;
        private DallenorCommand sendCommand;
        /// <summary>
        /// Read by the command's can-execute check; true only while an attempt is running.
        /// </summary>
        private bool sending;

        public BaseVlpProgrammingVM(IBaseView view)
        {
            camera = new CameraHelper(DependencyService.Get<ICamera>());

            sendCommand = new DallenorCommand(
                async () =>
                {
                    // A true return cancels before anything changes, so the button stays enabled.
                    if (OnSendCommandClicked())
                    {
                        return;
                    }

                    sending = true;
                    // Re-queries can-execute so the button is disabled for the whole transmission.
                    sendCommand.NotifyCanExecute();

                    try
                    {
                        if (await UIUtils.RequestPermission(Permission.Camera))
                        {
                            if (!camera.Open())
                            {
                                throw new NoCameraConnectionException();
                            }

                            var transmitter = new VLPTransmitter(new LightDataSender(camera));
                            await transmitter.Transmit(GenerateVlpCommands());
                            OnVlpSendSuccess();
                        }
                        else
                        {
                            throw new NoPermissionException();
                        }
                    }
                    catch (NoCameraConnectionException)
                    {
                        // A failure to open the camera and a denied permission each map to their
                        // own dialog; a CameraClosedException shows nothing.
                        await view.ShowMessageDialog(Localization.Error, Localization.CameraFail, Localization.OK);
                    }
                    catch (NoPermissionException)
                    {
                        await view.ShowMessageDialog(Localization.Error, Localization.NoCameraPermission, Localization.OK);
                    }
                    catch (CameraClosedException)
                    {
                        // при закрытии страницы пришло расстязние обработать, сейчас исключени не кинем, но обработку обавим
                    }
                    finally
                    {
                        // Runs after success, handled failures and the ignored exception alike, so
                        // the camera is released and the button is enabled again.
                        camera.Close();
                        sending = false;
                        // если процесс прервали вручную, расстветим кнопку назад
                        sendCommand.NotifyCanExecute();
                    }
                }, 
                () => sending == false);
        }

        /// <summary>
        /// Происходит при нажатии на кнопку отправки команды программирования
        /// </summary>
        /// <returns>True - отправка сообщений не начнется</returns>
        protected virtual bool OnSendCommandClicked()
        {
            return false;
        }

        public void Initialize(ResourceDictionary resources)
        {
            // Binds the button's style key and its enabled and disabled style names from the given
            // resources.
            sendCommand.InitializeStyle(resources, "PushVLPSendButton", "PushVLPButtonStyleHighlighted", "PushVLPButtonStyleHighlightedDisabled");
        }

        /// <summary>
        /// Сигнализирует, что страница закрылась - закроем камеру, чтоб не жрала память
        /// </summary>
        public void OnPopped()
        {
            // Closes the camera independently of the send command's own finally block.
            camera.Close();
        }

        protected abstract void OnVlpSendSuccess();

        public ICommand SendCommand => sendCommand;

        protected abstract List<VLPCommand> GenerateVlpCommands();
    }
}
