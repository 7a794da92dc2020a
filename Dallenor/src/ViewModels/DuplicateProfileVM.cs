/*
 * Backs a duplicate-profile screen built around an existing custom settings view model. It makes
 * all settings visible, keeps a save command whose availability follows that model, and saves
 * through SaveNewProfileLoader.
 */
using System.Windows.Input;

using Dallenor.Controls;
using Dallenor.Utils;
using Xamarin.Forms;

namespace Dallenor.ViewModels {
    public class DuplicateProfileVM {
        public DuplicateProfileVM(IBaseView view, INavigation navigation, SensorSettingsCustomVM settingsVm, SensorSettingsCustomVM customVM, SaveNewProfileLoader.OnProfileSaved profileSaveCallback) {
            this.customVM = customVM;
            // The loader reads customVM.Profile through a delegate at save time, so edits made
            // after construction are included.
            SaveNewProfileLoader saveLoader = new SaveNewProfileLoader(view, navigation, () => customVM.Profile, true, profileSaveCallback);

            saveProfileCommand = new DallenorCommand(() => {
                saveLoader.LoadDataAsync(false);
            }, () => customVM.IsProgrammingEnabled && !string.IsNullOrEmpty(customVM.Name));

            // Any property change or options change on customVM re-checks the save condition.
            // Initialize applies the button styles from the page resources.
            customVM.PropertyChanged += (s, e) => {
                saveProfileCommand.NotifyCanExecute();
            };

            customVM.AllSettingsVisible = true;
            customVM.OptionsChangedEvent += () => {
                saveProfileCommand.NotifyCanExecute();
            };
        }

        public void Initialize(ResourceDictionary resources) {
            saveProfileCommand.InitializeStyle(resources, "DuplicateProfileSaveButton", "DuplicateProfileSaveButtonEnabled", "DuplicateProfileSaveButtonDisabled");
        }

        public string ProfileName {
            get {
                return customVM.Name;
            }
            set {
                customVM.Name = value;
                saveProfileCommand.NotifyCanExecute();
            }
        }

        public ICommand SaveProfileCommand { get { return saveProfileCommand; } }

        private SensorSettingsCustomVM customVM;
        private DallenorCommand saveProfileCommand;

    }
}
