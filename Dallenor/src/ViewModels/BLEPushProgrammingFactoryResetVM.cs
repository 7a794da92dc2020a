/*
 * Push-programming screen that sends a factory reset. It passes no sensor or profile to the base
 * and disables saving a profile. The PIN given at construction serves as the exposed Pin and as
 * input to the reset command generator.
 */
using System.Collections.Generic;

using Dallenor.Bluetooth;
using Dallenor.Controls;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Views;

using Xamarin.Forms;

namespace Dallenor.ViewModels {
    public class BLEPushProgrammingFactoryResetVM : BLEPushProgrammingBaseVM {
        public BLEPushProgrammingFactoryResetVM(IBaseView view, ToastMessage toastMessage, string pin, BLEFixturesRowsView fixtureView, ResourceDictionary resources) : base(view, toastMessage, null, null, fixtureView, resources, false) {
            this.pin = pin;
        }

        public override string Pin { get { return pin; } }

        protected override List<BLECommand> generateCommands() {
            return CommandGenerator.GenerateBLEFactoryResetCommands(pin);
        }

        private string pin;
    }
}
