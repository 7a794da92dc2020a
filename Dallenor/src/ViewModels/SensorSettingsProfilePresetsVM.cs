/*
 * Shows which saved profile a sensor uses and lets the user switch to another. A nested loader
 * fetches the full profile through DataManager, stores it in the view model and notifies
 * listeners. When a profile type is known and selection has subscribers, it also stores the
 * profile's PIN as the sensor PIN. Switching is offered only when both a sensor and a profile type
 * are known, and an UninitializedProfile means nothing is selected and is never loaded.
 */
using System;
using System.Windows.Input;
using Dallenor.Models;
using Dallenor.LightProtocol;
using Dallenor.Utils;
using System.ComponentModel;
using Dallenor.Strings;
using System.Threading.Tasks;
using Xamarin.Forms;
using Dallenor.Exceptions;
using Dallenor.Controls;

namespace Dallenor.ViewModels
{
    public class SensorSettingsProfilePresetsVM : BaseProfileVM, INotifyPropertyChanged
    {
        public delegate void OnProfileSelected();
        public event OnProfileSelected OnProfileSelectedEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        private Sensor sensor;
        private FullProfileLoader profileLoader;


        /// <summary>
        /// Starts with no profile selected, so nothing loads until the user picks one; the type
        /// enables switching.
        /// </summary>
        public SensorSettingsProfilePresetsVM(IBaseView view, Sensor sensor, ProfileType profileType) : this(view, sensor, new UninitializedProfile(sensor), profileType) { }

        /// <summary>
        /// Passes no profile type, so switching stays off and SwitchProfileCommand remains null.
        /// </summary>
        public SensorSettingsProfilePresetsVM(IBaseView view, Profile profile) : this(view, profile.Sensor, profile) { }

        private ProfileType? profileType;
        private SensorSettingsProfilePresetsVM(IBaseView view, Sensor sensor, Profile profile, ProfileType? profileType = null) : base(profile)
        {
            this.sensor = sensor;
            this.profileType = profileType;
            // Drops the calibration value of a profile whose photo cell is disabled; this edits
            // the passed profile itself.
            if (profile.PhotoCellMode == Models.PhotoCellMode.Disabled)
            {
                profile.CalibrationFc = null;
            }

            profileLoader = new FullProfileLoader(view, this);
            profileLoader.LoadProfile = profile;


            if (sensor != null && profileType != null)
            {
                IsProfileSwitchingAllowed = true;
                // The selector reports the chosen profile back through OnProfileSwitched.
                SwitchProfileCommand = new Command(() => NavigationFactory.OpenProfileListSelector(view.Navigation, sensor, (ProfileType)profileType, OnProfileSwitched));
            }
            else
            {
                IsProfileSwitchingAllowed = false;
            }

            if (!(profile is UninitializedProfile))
            {
                profileLoader.LoadDataAsync(false);
            }
        }


        private void onPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        private void OnProfileSwitched(Profile profile)
        {
            // Replaces the profile to load and reloads; Profile itself changes only once the load
            // succeeds.
            profileLoader.LoadProfile = profile;
            profileLoader.LoadDataAsync(false);
        }

        public bool IsProfileSwitchingAllowed { get; private set; }
        public string ProfileName
        {
            get
            {
                return Profile.Name;
            }
        }

        public bool IsProfileSelected
        {
            get
            {
                return !(Profile is UninitializedProfile);
            }
        }

        public ICommand SwitchProfileCommand { get; set; }

        class FullProfileLoader : BaseDataLoadVM<Profile>
        {
            public Profile LoadProfile { get; set; }

            private SensorSettingsProfilePresetsVM vm;
            public FullProfileLoader(IBaseView view, SensorSettingsProfilePresetsVM vm) : base(view, false)
            {
                this.vm = vm;
            }

            protected override bool IsEmptyResult(Profile result)
            {
                return false;
            }

            protected override async Task<Profile> loadDataAsyncImpl(bool silentUpdate)
            {
                var p = LoadProfile;
                if (p == null)
                {
                    return null;
                }
                // The profile is completed in place, so the same instance is returned.
                await DataManager.DefaultManager.LoadFullProfileAsync(p);
                return p;
            }

            protected override void onLoadSuccess(Profile result)
            {
                if (result == null)
                {
                    return;
                }

                vm.Profile = result;
                if (vm.OnProfileSelectedEvent != null)
                {
                    vm.OnProfileSelectedEvent();
                    // The PIN is stored only when a profile type was given and
                    // OnProfileSelectedEvent has subscribers; a BLE type writes the BLE PIN, any
                    // other type the non-BLE PIN.
                    if (vm.profileType != null)
                    {
                        DataManager.DefaultManager.SetSensorPin(vm.profileType == ProfileType.BLE, result.Pin);
                    }
                }
                // An empty property name tells bindings that every property may have changed, so
                // ProfileName and IsProfileSelected refresh together.
                vm.onPropertyChanged(string.Empty);

            }
        }

    }
}
