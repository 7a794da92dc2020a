/*
 * Sends a stored profile over VLP using commands from CommandGenerator.GenerateVLPCommands for the
 * base class's profile; the sensor, the profile and the save option pass straight to the base.
 */
using System.Collections.Generic;
using Dallenor.Controls;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Dallenor.Strings;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    public class PushVlpPageProfileVM : PushVlpPageBaseVM
    {
        public PushVlpPageProfileVM(IBaseView view, ToastMessage toast, Sensor sensor, Profile profile, bool enableSaveProfile) : base(view, toast, sensor, profile, enableSaveProfile)
        {
        }

        protected override List<VLPCommand> GenerateVlpCommands() => LightProtocol.CommandGenerator.GenerateVLPCommands(profile);
    }
}
