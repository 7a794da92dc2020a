/*
 * Backs the page that names and saves a new profile. The name is written straight into the wrapped
 * Profile, and the save command is enabled only while that name has non-whitespace text. Saving
 * goes to a SaveNewProfileLoader that pops a non-modal page with no callback. The other properties
 * derive dimming-range and on-mode display state from the profile.
 */
using Dallenor.Controls;
using Dallenor.Exceptions;
using Dallenor.LightProtocol;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    public class SaveNewProfileVM : BaseProfileVM, INotifyPropertyChanged
    {
        private IBaseView view;
        private INavigation navigation;
        private DallenorCommand saveProfileCommand;
        private SaveNewProfileLoader saveLoader;

        public event PropertyChangedEventHandler PropertyChanged;

        public SaveNewProfileVM(IBaseView view, INavigation navigation, Profile profile) : base(profile)
        {
            this.view = view;
            this.navigation = navigation;
            saveLoader = new SaveNewProfileLoader(view, navigation, () => profile, false, null);
            // The loader's delegate returns the constructor's profile instance, so the name typed
            // into it is what gets saved.
            saveProfileCommand = new DallenorCommand(() => saveLoader.LoadDataAsync(false), () => !string.IsNullOrWhiteSpace(Name));
        }

        public void Initialize(ResourceDictionary resources)
        {
            // Gives the command the base, enabled and disabled style names it switches between.
            saveProfileCommand.InitializeStyle(resources, "SaveNewProfileButton", "SaveNewProfileButtonEnabled", "SaveNewProfileButtonDisabled");
        }

        public string Name
        {
            get { return Profile.Name; }
            set 
            { 
                Profile.Name = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                // Re-evaluates the enabled state, so clearing the name disables saving at once.
                saveProfileCommand.NotifyCanExecute();
            }
        }

        public bool IsDimmingRangeHighSelected
        {
            get
            {
                return Profile.TrimHigh != null;
            }
        }
        public bool IsDimmingRangeLowSelected
        {
            get
            {
                return Profile.TrimLow != null;
            }
        }
        public bool IsDimmingRangeSelected
        {
            get
            {
                return IsDimmingRangeLowSelected || IsDimmingRangeHighSelected;
            }
        }

        public bool IsDimmingRangeBothSelected
        {
            get
            {
                return IsDimmingRangeLowSelected && IsDimmingRangeHighSelected;
            }
        }

        public int OnModeSelected
        {
            get
            {
                // Turns the mode Id into a zero-based position: Id 1 gives 0, Id 3 gives 2, and no
                // mode gives -1.
                return Profile.OnMode == null ? -1 : Profile.OnMode.Id - 1;
            }
        }

        public ICommand SaveProfileCommand
        {
            get
            {
                return saveProfileCommand;
            }
        }
    }
}
