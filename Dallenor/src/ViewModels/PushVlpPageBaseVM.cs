/*
 * Shared base for pages that send VLP commands through BaseVlpProgrammingVM, with subclasses
 * supplying GenerateVlpCommands. It adds a save-profile command that opens the save screen for the
 * sensor and profile it holds, a command that pops to the root page, and a localized toast after a
 * successful send. IsSaveProfileEnabled is fixed at construction.
 */
using System.Windows.Input;
using Dallenor.Controls;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Dallenor.Strings;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    public abstract class PushVlpPageBaseVM : BaseVlpProgrammingVM
    {
        IBaseView view;
        ToastMessage toast;
        Sensor sensor;

        protected Profile profile { get; set; }

        public PushVlpPageBaseVM(IBaseView view, ToastMessage toast, Sensor sensor, Profile profile, bool enableSaveProfile) : base(view)
        {
            this.view = view;
            this.toast = toast;
            this.sensor = sensor;
            this.profile = profile;
            IsSaveProfileEnabled = enableSaveProfile;
        }

        public bool IsSaveProfileEnabled { get; }

        public ICommand SaveProfileCommand
        {
            get
            {
                // A new Command is built on every read of the property.
                return new Command(() =>
                {
                    NavigationFactory.OpenSaveNewProfile(view.Navigation, sensor, profile);
                });
            }
        }

        public ICommand GoHomeCommand
        {
            get
            {
                return new Command(() =>
                {
                    view.Navigation.PopToRootAsync();
                });
            }
        }

        protected override void OnVlpSendSuccess()
        {
            toast.Show(3000, Localization.VLPSentSuccess);
        }
    }
}
