/*
 * Runs the master-detail side menu. Four fixed targets each pair a label and an icon with a
 * factory that builds a fresh page. NavigateTo records the selected target, closes the pane (with
 * an optional configured delay), wraps the new page in a DallenorNavigationPage as the detail, and
 * calls OnPopped on the old detail's content pages. It then tells every target to re-raise its
 * style properties, which compare the target against selectedTarget. Login and user-detail
 * broadcasts refresh the user name and initials, and logout replaces the main page with the login
 * landing page.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Input;
using Dallenor.Controls;
using Dallenor.Views;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Config;
using Dallenor.Utils;

namespace Dallenor.ViewModels
{
    class NavigationPaneVM : INotifyPropertyChanged, BroadcastReceiver
    {
        private NavigationTarget selectedTarget;
        private MasterDetailPage ParentMasterDetailPage;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The slot order sets the menu order; the constructor fills all four slots before anything
        /// iterates them.
        /// </summary>
        private NavigationTarget[] navigationTargets { get; } =
        {
            null, null, null, null
        };
        public NavigationPaneVM(MasterDetailPage masterDetailsPage)
        {
            ParentMasterDetailPage = masterDetailsPage;
            // Each factory is invoked on every navigation, so selecting a target always builds a
            // new page.
            navigationTargets[0] = new NavigationTarget(this, Localization.NavigationTargetSensors, "ic_circle.png", NavigationFactory.CreateSensorsList);
            navigationTargets[1] = new NavigationTarget(this, Localization.NavigationTargetSavedProfiles, "ic_gears.png", NavigationFactory.CreateProfileList);
            navigationTargets[2] = new NavigationTarget(this, Localization.NavigationTargetMyAccount, "ic_user.png", NavigationFactory.CreateAccountInfoPage);
            navigationTargets[3] = new NavigationTarget(this, Localization.NavigationTargetAboutVLP, "ic_info_circle.png", NavigationFactory.CreateAboutPage);

            ItemTappedCommand = new Command((param) =>
            {
                var target = (param as NavigationTarget);
                if (selectedTarget == target)
                {
                    // Tapping the target that is already selected only closes the pane and does
                    // not rebuild the page.
                    ParentMasterDetailPage.IsPresented = false;
                    return;
                }
                NavigateTo(target);
            });

            LogoutCommand = new Command(async (param) =>
            {
                await DataManager.DefaultManager.LogOut();
                Application.Current.MainPage = NavigationFactory.CreateLoginLanding();
            });

            BroadcastManager.Instance.RegisterWeak(this);

            // The constructor opens the first target at once, so a detail page exists as soon as
            // the pane is created.
            NavigateTo(navigationTargets[0]);
        }

        /// <summary>
        /// Dereferences User directly, so a logged-in User must exist whenever this is read.
        /// </summary>
        public string UserFullname => DataManager.DefaultManager.User.DisplayName;
        public string UserInitials
        {
            get
            {
                string fullname = UserFullname;
                // Returns the first character of the display name, for example "Ana Ruiz" gives
                // "A", and an empty string for a null or empty name.
                if (fullname == null || fullname.Length < 1) return "";
                return fullname.Substring(0, 1);
            }
        }

        public async void NavigateTo(NavigationTarget target)
        {
            // Set before the await, so taps during the delay already see the new selection.
            selectedTarget = target;

            if (ParentMasterDetailPage.IsPresented)
            {
                ParentMasterDetailPage.IsPresented = false;

                var config = DependencyService.Get<IConfig>();
                if (config!=null && config.DelayBeforeNavigationPaneSwitching > 0)
                {
                    // The pane is closed first, and the detail is replaced only after the
                    // configured delay when that value is above zero.
                    await Task.Delay(config.DelayBeforeNavigationPaneSwitching);
                }
            }

            var newPage = target.GetPage();
            if (newPage != null)
            {
                var currentPage = ParentMasterDetailPage.Detail;
                var navPage = new DallenorNavigationPage(newPage);
                // Requires an ActionBarBackground color resource; the cast throws if the key holds
                // another type.
                navPage.BarBackgroundColor = (Color)Application.Current.Resources["ActionBarBackground"];
                ParentMasterDetailPage.Detail = navPage;
                if (currentPage != null)
                {
                    // When the old detail is not a DallenorNavigationPage the null-conditional
                    // yields null and the foreach throws.
                    foreach (var p in ((currentPage as DallenorNavigationPage)?.Navigation.NavigationStack))
                    {
                        if (p is DallenorContentPage) (p as DallenorContentPage)?.OnPopped();
                    }
                }
            }
            // Notifies every target, so both the previously selected and the newly selected
            // entries restyle.
            foreach (var t in navigationTargets)
            {
                t.NotifySelectedChanged();
            }
        }

        public void OnBroadcastReceived(string message)
        {
            if (message == BroadcastMessages.LOGIN_SUCCESS || message == BroadcastMessages.USER_DETAILS_UPDATED)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserFullname"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserInitials"));
            }
        }

        public ICommand ItemTappedCommand { get; protected set; }
        public ICommand LogoutCommand { get; protected set; }

        public NavigationTarget[] NavigationTargets => navigationTargets;

        /// <summary>
        /// Holds no selection flag of its own; each style getter compares this target to the pane's
        /// selectedTarget when it is read.
        /// </summary>
        public class NavigationTarget : INotifyPropertyChanged {
            private NavigationPaneVM navigationPane;

            public event PropertyChangedEventHandler PropertyChanged;

            public string Label { get; }
            public string Icon { get; }
            public Func<Page> GetPage { get; }

            private bool isSelected => this == navigationPane.selectedTarget;

            public NavigationTarget(NavigationPaneVM navigationPane, string name, string icon, Func<Page> getPagefunc)
            {
                this.navigationPane = navigationPane;
                Label = name;
                Icon = icon;
                GetPage = getPagefunc;
            }

            internal void NotifySelectedChanged()
            {
                // These names must match the three properties below, or bound views keep their old
                // styles.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StyleContainer"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StyleLabel"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IconTintColor"));
            }

            /// <summary>
            /// Each value comes from an application resource looked up by key; a missing key or a
            /// value of another type throws.
            /// </summary>
            public Style StyleContainer
            {
                get
                {
                    if (isSelected)
                    {
                        return (Style)Application.Current.Resources["NavigationOptionSelected"];
                    } else
                    {
                        return (Style)Application.Current.Resources["NavigationOption"];
                    }
                }
            }

            public Style StyleLabel
            {
                get
                {
                    if (isSelected)
                    {
                        return (Style)Application.Current.Resources["NavigationTextSelected"];
                    }
                    else
                    {
                        return (Style)Application.Current.Resources["NavigationText"];
                    }
                }
            }

            public Color IconTintColor
            {
                get
                {
                    if (isSelected)
                    {
                        return (Color)Application.Current.Resources["NavigationIconTintSelected"];
                    }
                    else
                    {
                        return (Color)Application.Current.Resources["NavigationIconTintUnselected"];
                    }
                }
            }
        }
    }
}
