/*
 * Shows one profile's overview page with a centered title and subtitle, bound to a
 * ProfileOverviewVM. The presets section is handed to a nested delay-loading helper, which is
 * started in the constructor and notified when the page appears. Its overrides put either a
 * loading view or the presets view into the page's scroll view. Deleting the profile asks for
 * confirmation before the view model's delete command runs.
 */
using System;
using Xamarin.Forms;
using Dallenor.ViewModels;
using Dallenor.Models;
using Dallenor.Controls;
using Dallenor.Strings;
using Dallenor.Utils;

namespace Dallenor.Views
{
	public partial class ProfileOverview : DallenorContentPage
	{
		/// <summary>
		/// Set in the constructor; OnAppearing relies on it being non-null.
		/// </summary>
		private DelayLoadingHelper loadHelper;

		public override string HelpFile { get; } = "vlp_legacy";

		public ProfileOverview(Profile profile)
		{
			BindingContext = new ProfileOverviewVM(this, profile, Navigation);

			InitializeComponent();

			DallenorNavigationPage.SetCenterTitle(this, Localization.ProfileListSubtitle);
			DallenorNavigationPage.SetCenterSubtitle(this, Localization.ProfileOverviewActionBarTitle);
			DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);

            this.loadHelper = new LoadHelper(this.content, new SensorSettingsProfilePresetsVM(this, profile));
            this.loadHelper.OnConstruct();

            // ask for confirmation before deleting the profile
            this.deleteLabel.Command = new Command(async () => {
                
                // DisplayAlert returns true for the Delete button and false for Cancel; the
                // profile name fills the description's format placeholder.
                bool response = await DisplayAlert(Localization.DeleteProfile, string.Format(Localization.DeleteProfileDialogDescription, profile.Name), Localization.Delete, Localization.Cancel);

                if (response)
                {
                    var profileOverview = BindingContext as ProfileOverviewVM;
                    profileOverview.DeleteCommand.Execute(null);
                }
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Passes the page's appearance on to the helper after the base handling.
            this.loadHelper.OnAppearing();
        }


        /// <summary>
        /// Ties the generic delayed loader to this page's scroll view and to the presets view model
        /// built in the constructor.
        /// </summary>
        private class LoadHelper : DelayLoadingHelper
        {
            private ScrollView container;
            private SensorSettingsProfilePresetsVM profilePresetsVM;

            public LoadHelper(ScrollView container, SensorSettingsProfilePresetsVM profilePresetsVM)
            {
                this.container = container;
                this.profilePresetsVM = profilePresetsVM;
            }

            public override void attachLoadingView(View loadingView)
            {
                this.container.Content = loadingView;
            }

            public override void continueInitializing()
            {
                // Replaces whatever the scroll view holds, including a loading view, with the
                // presets view.
                this.container.Content = new SensorSettingsProfilePresets(this.profilePresetsVM);
            }
        }
    }
}
