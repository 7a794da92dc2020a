/*
 * Sends a VLP factory reset built by CommandGenerator.GenerateVLPFactoryReset from the PIN given
 * at construction; no sensor or profile is passed, and profile saving is off.
 */
using System.Collections.Generic;
using Dallenor.Controls;
using Dallenor.LightProtocol.Commands;

namespace Dallenor.ViewModels
{
    public class PushVlpPageFactoryResetVM : PushVlpPageBaseVM
    {
        string pin;
        public PushVlpPageFactoryResetVM(IBaseView view, ToastMessage toast, string pin) : base(view, toast, null, null, false)
        {
            this.pin = pin;
        }

        protected override List<VLPCommand> GenerateVlpCommands() => LightProtocol.CommandGenerator.GenerateVLPFactoryReset(pin);
    }
}
