/*
 * View model for one profile's overview screen. On construction it starts loading the full profile
 * through one loader, and the delete command runs a second loader that removes the profile and
 * pops the page. Duplicate opens the duplicate flow with a callback that pops this overview once
 * the copy is saved. Both loaders are nested BaseDataLoadVM subclasses that reach back into the
 * outer instance for the shared profile, and both return a null result that never counts as empty.
 */
using System;
using System.Windows.Input;
using Dallenor.Controls;
using Dallenor.Models;
using Xamarin.Forms;
using Dallenor.Utils;
using Dallenor.Strings;
using Dallenor.Views;
using System.Threading.Tasks;

namespace Dallenor.ViewModels
{
    public class ProfileOverviewVM
    {
        IBaseView view;
        Profile profile;
        INavigation navigation;

        /// <summary>
        /// Deleting and loading go through separate loaders so each has its own loading state and
        /// success handling.
        /// </summary>
        BaseDataLoadVM<object> deleteLoader;
        BaseDataLoadVM<object> profileLoader;

        public ICommand DeleteCommand { get; private set; }
        public ICommand DuplicateCommand { get; private set; }

        public ProfileOverviewVM(IBaseView view, Profile profile, INavigation navigation)
        {
            this.view = view;
            this.profile = profile;
            this.navigation = navigation;

            deleteLoader = new DeleteLoader(this, view);
            profileLoader = new ProfileLoader(this, view);
            // Fills in the full profile as soon as the screen opens.
            profileLoader.LoadDataAsync();

            DeleteCommand = new Command(() =>
            {
                deleteLoader.LoadDataAsync();
            });

            DuplicateCommand = new Command(() =>
            {
                // The callback is the outer onProfileSaved, so saving the duplicate closes this
                // overview page.
                NavigationFactory.OpenDuplicateProfile(navigation, profile, onProfileSaved);
            });
        }

        void onProfileSaved()
        {
            // After a duplicate is saved the overview page closes.
            view.PopAsync();
        }

        class ProfileLoader : BaseDataLoadVM<object>
        {
            ProfileOverviewVM vm;
            /// <summary>
            /// Passes false to the base constructor where DeleteLoader passes true; this flag is
            /// the only difference in how the two loaders are set up.
            /// </summary>
            public ProfileLoader(ProfileOverviewVM vm, IBaseView view) : base(view, false)
            {
                this.vm = vm;
            }

            /// <summary>
            /// The load always yields null, so returning false keeps that null from being reported
            /// as an empty result.
            /// </summary>
            protected override bool IsEmptyResult(object result)
            {
                return false;
            }

            protected override async Task<object> loadDataAsyncImpl(bool silentUpdate)
            {
                // Works on the outer instance's profile object, so there is no result to hand on
                // and onLoadSuccess below stays empty.
                await DataManager.DefaultManager.LoadFullProfileAsync(vm.profile);
                return null;
            }

            protected override void onLoadSuccess(object result)
            {

            }
        }

        class DeleteLoader : BaseDataLoadVM<object>
        {
            ProfileOverviewVM vm;
            public DeleteLoader(ProfileOverviewVM vm, IBaseView view) : base(view, true)
            {
                this.vm = vm;
            }

            protected override bool IsEmptyResult(object result)
            {
                return false;
            }

            protected override async Task<object> loadDataAsyncImpl(bool silentUpdate)
            {
                await DataManager.DefaultManager.DeleteProfileAsync(vm.profile);
                return null;
            }

            protected override void onLoadSuccess(object result)
            {
                // Leaves the overview once the profile is deleted.
                View.PopAsync();
            }
        }
    }
}
