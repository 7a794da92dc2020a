/*
 * Sends a test VLP command to a sensor to see whether it responds. The first send click opens a
 * PIN dialog instead. The dialog's entry comes back through SendVLPSignal, which checks and stores
 * the PIN and triggers the send again. On success a confirmation dialog is shown, and a yes answer
 * opens the VLP settings.
 */
using Dallenor.Exceptions;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;
using Dallenor.Views;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    class VLPDetermineTypeVM : BaseVlpProgrammingVM
    {
        private VLPDetermineType view;
        private Sensor sensor;
        private string pinCode;

        public VLPDetermineTypeVM(VLPDetermineType view, Sensor sensor) : base(view)
        {
            this.view = view;
            this.sensor = sensor;
        }

        public ICommand OpenVLPNotWorking
        {
            get
            {
                return new Command(() => view.Navigation.PushAsync(NavigationFactory.CreateIncompatibleDevice(sensor)));
            }
        }

        /// <summary>
        /// Returns true after opening the PIN dialog while no PIN has been accepted yet, otherwise
        /// false.
        /// </summary>
        protected override bool OnSendCommandClicked()
        {
            if (pinCode == null)
            {
                view.OpenPinDialog();
                return true;
            }
            return false;
        }

        public void SendVLPSignal(string pinCode)
        {
            // Entries shorter than 3 characters are rejected: "12" fails, while "1234" passes this
            // check.
            if (String.IsNullOrEmpty(pinCode) || pinCode.Length < 3)
            {
                view.OnError(new DallenorException("PinDialogTooShortEntry"), true);
                return;
            }
            try
            {
                // The parsed value is unused; parsing only checks that the entry is a number, and
                // any failure lands in the catch.
                int.Parse(pinCode);
                this.pinCode = pinCode;
                DataManager.DefaultManager.SetSensorPin(false, pinCode);
                SendCommand.Execute(null);
            }
            catch
            {
                view.OnError(new Exception("invalid input"), true);
            }
        }

        protected override List<VLPCommand> GenerateVlpCommands()
        {
            return CommandGenerator.GenerateVLPCurtsyCommand(pinCode);
        }

        protected override async void OnVlpSendSuccess()
        {
            if (await view.ShowConfirmMessageDialog(Localization.VLPTestDialogTitle, Localization.VLPTestDialogMessage,
                Localization.VLPTestDialogYes, Localization.VLPTestDialogNo))
            {
                NavigationFactory.OpenVLPSettings(view.Navigation, sensor);
            }
        }
    }
}
