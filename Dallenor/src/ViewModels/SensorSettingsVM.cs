/*
 * Tracks which of three settings pages is shown and turns that one page number into the view's
 * inflated content, the visibility flags read by bindings, and the action and enabled state of a
 * single start button. The three child view models arrive already built; the constructor
 * subscribes to their events so that option, PIN or profile changes re-evaluate the button. A
 * preset selection removes the preset page from the view and then switches to page 1. Initialize
 * hands a resource dictionary to the start command so it can style its button for the enabled and
 * disabled states.
 */
using Dallenor.Exceptions;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;
using Dallenor.Views;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Coordinates the custom, preset and factory reset tabs: pages 0, 1 and 2.
    /// </summary>
    class SensorSettingsVM : INotifyPropertyChanged
    {
        private SensorSettings view;
        private Sensor sensor;
        private bool isBle;
        private INavigation navigation;
        private SensorSettingsCustomVM customVM;
        private SensorSettingsProfilePresetsVM profilePresetsVM;
        private SensorSettingsFactoryResetVM factoryResetVM;
        private DallenorCommand startProgrammingCmd;

        /// <summary>
        /// Starts at 0, so the custom page counts as open before any setter call; within this class
        /// the Page setter is the only place that assigns it, and so the only path that also
        /// inflates the view and raises notifications.
        /// </summary>
        private int page;

        public SensorSettingsVM(SensorSettings view, Sensor sensor, bool isBle, INavigation navigation, SensorSettingsCustomVM customVM, SensorSettingsProfilePresetsVM profilePresetsVM, SensorSettingsFactoryResetVM factoryResetVM)
        {
            this.view = view;
            this.sensor = sensor;
            this.isBle = isBle;
            this.navigation = navigation;
            this.customVM = customVM;
            this.profilePresetsVM = profilePresetsVM;
            this.factoryResetVM = factoryResetVM;

            // Child changes re-check the start button so its enabled state follows the current
            // page's rules.
            profilePresetsVM.OnProfileSelectedEvent += ProfilePresetsVM_OnProfileSelectedEvent;
            // The lambdas read the startProgrammingCmd field when the event fires, so they use the
            // command assigned further down in this constructor.
            customVM.OptionsChangedEvent += () => startProgrammingCmd.NotifyCanExecute();
            factoryResetVM.PinCodeChangedEvent += () => startProgrammingCmd.NotifyCanExecute();

            OpenCustomPage = new Command(() => Page = 0);
            // Without a selected preset the profile picker opens first; the page switch happens
            // after a selection arrives.
            OpenProfilePresetsPage = new Command(() =>
            {
                // IsProfileSelected is true once the preset view model holds a real profile rather
                // than an UninitializedProfile placeholder.
                if (profilePresetsVM.IsProfileSelected)
                {
                    Page = 1;
                }
                else
                {
                    // A selection made in the picker is loaded by the preset view model, whose
                    // load success raises OnProfileSelectedEvent, which leads to
                    // ProfilePresetsVM_OnProfileSelectedEvent and page 1.
                    profilePresetsVM.SwitchProfileCommand.Execute(null);
                }
            });
            OpenFactoryResetPage = new Command(() => Page = 2);
            // Page 0 opens programming with the custom flag true, page 1 with false, and page 2
            // opens the reset flow with the entered PIN.
            startProgrammingCmd = new DallenorCommand(() =>
            {
                if (page == 0)
                {
                    NavigationFactory.OpenProgrammingPage(navigation, sensor, customVM.Profile, isBle, true);
                }
                else if (page == 1)
                {
                    NavigationFactory.OpenProgrammingPage(navigation, sensor, profilePresetsVM.Profile, isBle, false);
                }
                else if (page == 2)
                {
                    NavigationFactory.OpenFactoryResetPage(navigation, sensor, factoryResetVM.Pin, isBle);
                }
            }, () => IsProgrammingDeviceEnabled);
        }


        public void Initialize(ResourceDictionary resources)
        {
            startProgrammingCmd.InitializeStyle(resources, "StartProgrammingDeviceButton", "StartProgrammingDeviceButtonEnabled", "StartProgrammingDeviceButtonDisabled");
        }

        /// <summary>
        /// Does nothing on pages 1 and 2.
        /// </summary>
        private void resetToDefault(object obj)
        {
            if (page == 0)
            {
                customVM.ResetToDefault();
            }
        }

        private void ProfilePresetsVM_OnProfileSelectedEvent()
        {
            // The old presets page is removed before the Page setter calls InflatePage for page 1.
            view.RemoveProfilePresetsPage();
            Page = 1;
        }

        public int Page
        {
            get { return page; }
            // The page is stored before the view is inflated and notifications are raised, so
            // every listener reads the new page.
            private set
            {
                page = value;
                view.InflatePage(value);
                onPropertyChanged("IsCustomPageOpened");
                onPropertyChanged("IsProfilePresetsPageOpened");
                onPropertyChanged("IsFactoryResetPageOpened");
                // Both availability flags depend on Page, so they are re-raised on every page
                // change.
                notifyProgrammingFunction();
                startProgrammingCmd.NotifyCanExecute();
            }
        }

        private void notifyProgrammingFunction()
        {
            onPropertyChanged("IsResetAndProgrammingFunctionAvailable");
            onPropertyChanged("IsProgrammingFunctionAvailable");
        }

        public bool IsCustomPageOpened
        {
            get
            {
                return Page == 0;
            }
        }

        public bool IsProfilePresetsPageOpened
        {
            get
            {
                return Page == 1;
            }
        }

        public bool IsFactoryResetPageOpened
        {
            get
            {
                return Page == 2;
            }
        }

        public bool IsResetAndProgrammingFunctionAvailable
        {
            get
            {
                // For example, page 0 with edit mode on gives false, and page 1 gives false
                // whatever edit mode is.
                return Page == 0 && !EditMode.Instance.IsSensorSettingsEditEnabled;
            }
        }

        public bool IsProgrammingFunctionAvailable
        {
            get
            {
                // True on pages 1 and 2; since the flag above needs page 0, the two flags are
                // never true together.
                return Page != 0;
            }
        }

        /// <summary>
        /// Presets can always be programmed; the other pages depend on their own validation.
        /// </summary>
        public bool IsProgrammingDeviceEnabled
        {
            get
            {
                // For example, page 2 with factoryResetVM.IsProgrammingEnabled false falls through
                // to false; any page number other than 0, 1 or 2 also returns false.
                if (page == 0 && customVM.IsProgrammingEnabled)
                {
                    return true;
                }
                if (page == 1)
                {
                    return true;
                }
                if (page == 2 && factoryResetVM.IsProgrammingEnabled)
                {
                    return true;
                }
                return false;
            }
        }

        public ICommand OpenCustomPage { get; private set; }
        public ICommand OpenProfilePresetsPage { get; private set; }
        public ICommand OpenFactoryResetPage { get; private set; }
        public ICommand ResetToDefault
        {
            get
            {
                // Each read returns a new command instance; resetting only affects the custom
                // page.
                return new Command(resetToDefault);
            }
        }

        public ICommand StartProgrammingDevices
        {
            get
            {
                // Returns the same instance on every read, so styling and can-execute
                // notifications act on the command bound to the button.
                return startProgrammingCmd;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void onPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call skips raising the event.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only this property depends on edit mode, so it is the only one refreshed here.
        /// </summary>
        internal void OnEditModeChanged()
        {
            onPropertyChanged("IsResetAndProgrammingFunctionAvailable");
        }
    }
}
