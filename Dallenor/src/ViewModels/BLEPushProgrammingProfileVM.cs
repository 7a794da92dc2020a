/*
 * Push-programming screen that sends the commands generated from a profile, passing the sensor,
 * profile and save option straight to the base. Its Pin comes from the profile and is null when no
 * profile was given.
 */
using System.Collections.Generic;

using Dallenor.Bluetooth;
using Dallenor.Controls;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Dallenor.Views;

using Xamarin.Forms;

namespace Dallenor.ViewModels {
    public class BLEPushProgrammingProfileVM : BLEPushProgrammingBaseVM {
        public BLEPushProgrammingProfileVM(IBaseView view, ToastMessage toastMessage, Sensor sensor, Profile profile, BLEFixturesRowsView fixtureView, ResourceDictionary resources, bool enableSaveProfile) : base(view, toastMessage, sensor, profile, fixtureView, resources, enableSaveProfile) {
        }

        public override string Pin { get { if (profile == null) { return null; } else { return profile.Pin; } } }

        protected override List<BLECommand> generateCommands() {
            return CommandGenerator.GenerateBLECommands(profile);
        }
    }
}
