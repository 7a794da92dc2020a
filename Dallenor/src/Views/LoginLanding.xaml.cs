/*
 * Login landing page that binds to its view model, can hide the sign-in and sign-up buttons, and
 * runs the view model's login check once on first appearance when asked. Appearing and
 * disappearing events are passed on to the view model.
 */
using System;

using Dallenor.Controls;
using Dallenor.ViewModels;

using Xamarin.Forms;

namespace Dallenor.Views
{
    public partial class LoginLanding : DallenorContentPage
    {
        LoginLandingVM vm;

        bool loginChecked;

		public LoginLanding (bool autoCheckLogin, bool showSignButtons)
		{
            vm = new LoginLandingVM(this);

            BindingContext = vm;

			InitializeComponent ();

            // Starting as true when no auto-check is wanted makes OnAppearing skip CheckLogin
            // entirely.
            loginChecked = !autoCheckLogin;

            if(!showSignButtons)
            {
                btnSignIn.IsVisible = false;
                btnSignUp.IsVisible = false;
            }
        }



        public void SetLoginLoading(bool loading)
        {
            // While loading, the root content is hidden and the loading indicator is shown
            // instead.
            if (loading)
            {
                root.IsVisible = false;
                ShowLoading();
            }
            else
            {
                root.IsVisible = true;
                HideLoading();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            vm.OnAppearing();

            if (!loginChecked)
            {
                // The flag is set before the await, so a reappearance during the check won't start
                // a second one.
                loginChecked = true;
                await vm.CheckLogin();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            vm.OnDisappearing();
        }
    }
}
