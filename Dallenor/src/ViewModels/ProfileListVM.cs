/*
 * Loads profiles from DataManager and shows them grouped by sensor description, with groups
 * ordered by the sensor's UIOrder. Loading goes through BaseDataLoadVM, which calls
 * loadDataAsyncImpl and then onLoadSuccess or OnEmptyResult. The BLE and VLP toggles and the
 * search keyword regroup the cached profiles on a worker thread without fetching them again. A
 * counter discards regroupings that a newer filter change has overtaken. A fixed profile type
 * locks the toggles, a tap either returns the profile to a callback or opens its overview, and a
 * PROFILES_CHANGES broadcast marks the data as dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Dallenor.Controls;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    class ProfileListVM : BaseDataLoadVM<List<ProfileListGroup>>, INotifyPropertyChanged, BroadcastReceiver
    {
        public event PropertyChangedEventHandler PropertyChanged;

        class ProfileGroupComparer : IComparer<ProfileListGroup>
        {
            /// <summary>
            /// Sorts groups by ascending Index, for example Index 2 before Index 5.
            /// </summary>
            public int Compare(ProfileListGroup x, ProfileListGroup y)
            {
                if (x.Index >= y.Index)
                {
                    return 1;
                }
                return -1;
            }
        }

        public List<ProfileListGroup> ListItems { get; private set; }

        public INavigation InterPageNavigation { get; set; }

        /// <summary>
        /// When set, a tap hands the profile back and pops this page instead of opening its
        /// overview.
        /// </summary>
        public NavigationFactory.ProfileSelected Callback { get; set; }

        private string searchKeyword;
        /// <summary>
        /// Every assignment starts a regrouping, even if the value has not changed.
        /// </summary>
        public string SearchKeyword
        {
            get { return searchKeyword; }
            set {
                searchKeyword = value;
                onFilterChanged();
            }
        }

        private bool filterVlp = false;
        public bool VlpEnabled => this.filterVlp;

        private bool filterBle = false;
        public bool BleEnabled => this.filterBle;

        private Sensor filterSensor = null;
        private List<Profile> profiles;
        private ProfileType? filterProfileType;
        // Counts filter changes, so a regrouping finished after a newer one is dropped.
        private int filterChanges;

        public ProfileListVM(IBaseView view, Sensor filterSensor, ProfileType? filterProfileType) : base(view, false)
        {
            IsDataDirty = true;
            this.filterSensor = filterSensor;
            this.filterProfileType = filterProfileType;
            // With a fixed type, the matching flag is set and the toggle commands below do
            // nothing; VLP_PHOTOCELL_ONLY uses the VLP flag.
            if (filterProfileType.HasValue)
            {
                switch (filterProfileType.Value)
                {
                    case ProfileType.VLP:
                    case ProfileType.VLP_PHOTOCELL_ONLY:
                        this.filterVlp = true;
                        break;
                    case ProfileType.BLE:
                        this.filterBle = true;
                        break;
                }
            }

            ItemTappedCommand = new Command((param) =>
            {
                Profile profile = (param as Profile);
                if (Callback != null) {
                    Callback(profile);
                    InterPageNavigation?.PopAsync();
                    return;
                }
                // Without a Callback, the tap pushes the profile's overview page.
                InterPageNavigation?.PushAsync(NavigationFactory.CreateProfileOverviewPage(profile));
            });

            ToggleBLEFilter = new Command(() =>
            {
                if (!filterProfileType.HasValue)
                {
                    filterBle = !filterBle;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BleEnabled"));
                    onFilterChanged();
                }
            });

            ToggleVLPFilter = new Command(() =>
            {
                if (!filterProfileType.HasValue)
                {
                    filterVlp = !filterVlp;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VlpEnabled"));
                    onFilterChanged();
                }
            });

            BroadcastManager.Instance.RegisterWeak(this);
        }

        async void onFilterChanged()
        {
            // Nothing happens before the first load or while the list is empty.
            if (profiles != null && profiles.Count > 0)
            {
                View.ShowLoading();
                var change = ++filterChanges;
                var groups = await generateGroups();
                // Example: a BLE toggle takes number 1 and a search edit takes 2; when 1 finishes,
                // 1 != 2, so its result is dropped and the loading state is left for number 2 to
                // clear.
                if (change != filterChanges) return;
                ListItems = groups;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListItems"));
                View.HideLoading();

                if (ListItems.Count == 0)
                {
                    View.OnEmptyContent(CustomEmptyContentString);
                } else
                {
                    View.HideAllMesages();
                }
            }
        }

        protected override string CustomEmptyContentString => Localization.ProfileListEmptyContent;

        protected override async Task<List<ProfileListGroup>> loadDataAsyncImpl(bool silentUpdate)
        {
            // A visible (non-silent) load clears the list first and also asks DataManager to sync.
            if (ListItems!=null && !silentUpdate)
            {
                ListItems = null;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListItems"));
            }

            profiles = await DataManager.DefaultManager.GetProfilesAsync(sync: !silentUpdate, filterSensorId: filterSensor?.Id, filterProfileType: filterProfileType);
            return await generateGroups();
        }

        /// <summary>
        /// Reads the shared profiles and the filter flags. With neither flag set, both kinds are
        /// shown. Profiles without a Sensor are always skipped, and types other than VLP, BLE and
        /// VLP_PHOTOCELL_ONLY pass any type filter. The search is a case-insensitive substring
        /// match on Name; a null keyword disables it and an empty one matches everything. Example:
        /// two profiles on a sensor described "Hall" with UIOrder 3 form one group with Index 3.
        /// </summary>
        private async Task<List<ProfileListGroup>> generateGroups()
        {
            List<ProfileListGroup> groups = new List<ProfileListGroup>();
            if (profiles == null) return groups;

            bool retVlp;
            bool retBle;

            if (!filterVlp && !filterBle)
            {
                retVlp = true;
                retBle = true;
            }
            else
            {
                retVlp = filterVlp;
                retBle = filterBle;
            }

            await Task.Run(() =>
            {
                var lowerSearch = SearchKeyword?.ToLower();
                foreach (var item in profiles)
                {
                    if (item.Sensor == null) continue;
                    if (!retVlp && item.Type == ProfileType.VLP) continue;
                    if (!retBle && item.Type == ProfileType.BLE) continue;
                    if (!retVlp && item.Type == ProfileType.VLP_PHOTOCELL_ONLY) continue;
                    if (lowerSearch != null && !item.Name.ToLower().Contains(lowerSearch)) continue;

                    string name = item.Sensor.Description;
                    bool isNewGroup = true;
                    foreach (ProfileListGroup group in groups)
                    {
                        if (group.Name == name)
                        {
                            group.Add(item);
                            isNewGroup = false;
                            break;
                        }
                    }
                    if (isNewGroup)
                    {
                        // The group's Index comes from the Sensor.UIOrder of the first profile
                        // added to it.
                        ProfileListGroup group = new ProfileListGroup(item.Sensor.UIOrder, name);
                        group.Add(item);
                        groups.Add(group);
                    }
                }
                groups.Sort(new ProfileGroupComparer());
            });

            return groups;
        }

        /// <summary>
        /// The list is replaced as a whole, so bindings rebuild it from the new groups.
        /// </summary>
        protected override void onLoadSuccess(List<ProfileListGroup> result)
        {
            ListItems = result;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListItems"));
        }

        protected override bool IsEmptyResult(List<ProfileListGroup> result)
        {
            // A result with no groups, for example when a search or a filter excludes everything,
            // counts as empty.
            return result == null || result.Count == 0;
        }

        protected override void OnEmptyResult()
        {
            ListItems = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListItems"));
        }

        public void OnBroadcastReceived(string message)
        {
            if (message == BroadcastMessages.PROFILES_CHANGES)
            {
                // Only marks the data as dirty; no reload is started here.
                IsDataDirty = true;
            }
        }

        public ICommand ItemTappedCommand { get; private set; }        
        public ICommand ToggleVLPFilter { get; private set; }
        public ICommand ToggleBLEFilter { get; private set; }
    }
}
