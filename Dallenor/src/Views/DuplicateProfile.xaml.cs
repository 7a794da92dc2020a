/*
 * Lets the user save a copy of an existing profile under a new name. The constructor first builds
 * a SensorSettingsCustomVM around a new Profile made from the given one. It wraps that in a
 * DuplicateProfileVM, which becomes the binding context, then inflates the XAML and shows the
 * loading view. LoadHelper later replaces that view in the content area with a name field and the
 * sensor settings editor, and then reveals the save button. Appearing and disappearing are passed
 * on to the helper and the custom view model.
 */
using Dallenor.Controls;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;
using Dallenor.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dallenor.Views
{
    public partial class DuplicateProfile : DallenorContentPage
    {
        private SensorSettingsCustomVM customVM;
        private DelayLoadingHelper loadHelper;

        public override string HelpFile
        {
            get;
        } = "vlp_legacy";

        public DuplicateProfile(Profile fullProfile, ViewModels.SaveNewProfileLoader.OnProfileSaved profileSavedCallback)
        {
            // This must happen first, and the compiler isn't guaranteed to generate code in this order, so an explicit ordering is required
            Resources = new ResourceDictionary();

            // Initialize the view model first.
            customVM = new SensorSettingsCustomVM(this, new Profile(fullProfile));
            var vm = new DuplicateProfileVM(this, Navigation, customVM, customVM, profileSavedCallback);
            BindingContext = vm;

            // Now initialize the XAML components
            InitializeComponent();

            // give the vm access to the resources
            vm.Initialize(Resources);

            DallenorNavigationPage.SetCenterTitle(this, Localization.DuplicateProfile);
            DallenorNavigationPage.SetCenterSubtitle(this, Localization.NewProfile);
            DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);

            ShowLoading();

            // The helper takes over the content area's children, which it clears and refills;
            // OnConstruct starts the delayed load.
            loadHelper = new LoadHelper(content.Children, customVM, this);
            loadHelper.OnConstruct();
        }

        // Private class to manage async loading
        private class LoadHelper : DelayLoadingHelper
        {
            private IList<View> container;
            private SensorSettingsCustomVM customViewModel;
            private DuplicateProfile page;

            public LoadHelper(IList<View> container, SensorSettingsCustomVM customViewModel, DuplicateProfile page)
            {
                this.container = container;
                this.customViewModel = customViewModel;
                this.page = page;
            }

            public override void attachLoadingView(View loadingView)
            {
                // Clearing first keeps the loading view as the only child, whatever was there
                // before.
                container.Clear();
                container.Add(loadingView);
            }



            public override void continueInitializing()
            {
                // Removes the loading view before the real editors are added.
                container.Clear();

                // Profile Name
                SettingsProfileItem profileName = new SettingsProfileItem();
                // OneWayToSource means text typed here updates ProfileName on the page's view
                // model, but changes to ProfileName are never pushed back into the field.
                profileName.SetBinding(SettingsProfileItem.ValueProperty, new Binding("ProfileName", BindingMode.OneWayToSource, source: page.BindingContext));
                container.Add(profileName);

                var sensorCustomDialog = new SensorSettingsCustom(customViewModel);
                container.Add(sensorCustomDialog);

                // The save button appears only once the name field and settings editor are in
                // place.
                page.saveButton.IsVisible = true;
            }
        }

        protected override void OpenHelp()
        {
            IsVisibleToUser = false;
            base.OpenHelp();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The helper is told about appearing before the custom view model.
            loadHelper.OnAppearing();

            customVM.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only the custom view model is told about disappearing, since the helper has no
            // matching hook here.
            customVM.OnDisappearing();
        }
    }
}
