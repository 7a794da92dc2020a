/*
 * Drives the login landing page. The sign-in and sign-up commands check connectivity and then run
 * a DataManager authentication flow, and the support command pushes an about page modally. A
 * successful login, or an existing one found by CheckLogin, does not switch pages at once. It
 * stores a pending action that replaces Application.Current.MainPage with the main screen, and
 * that action runs straight away only while ApplicationState reports the app in the foreground.
 * Otherwise it waits for a foreground change event, which is only received between the view's
 * calls to OnAppearing and OnDisappearing.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dallenor.Models;
using Xamarin.Forms;
using Dallenor.Views;
using Dallenor.Exceptions;
using Dallenor.Utils;
using Plugin.Connectivity;

namespace Dallenor.ViewModels
{
    public class LoginLandingVM
    {
        /// <summary>
        /// Lets openAzure run either the sign-in or the sign-up flow through one code path.
        /// </summary>
        private delegate Task<AuthResult> Authenticate();

        LoginLanding view;

        /// <summary>
        /// Holds at most one deferred page switch; a newer assignment replaces an older one that
        /// has not run yet.
        /// </summary>
        Action pendingAction;

        public LoginLandingVM(LoginLanding view)
        {
            this.view = view;

            OpenSignIn = new Command(() =>
            {
                openAzure(async () => await DataManager.DefaultManager.AuthenticateLoginAsync(true));
            });

            OpenSignUp = new Command(() =>
            {
                openAzure(async () => await DataManager.DefaultManager.AuthenticateSignUpAsync());
            });

            // The about page and its navigation wrapper are built once here, so every OpenSupport
            // tap pushes this same instance.
            var aboutPage = NavigationFactory.CreateAboutPage();
            var aboutNavigationPage = new DallenorNavigationPage(aboutPage);

            if (Device.OS == TargetPlatform.iOS)
            {
                DallenorNavigationPage.SetShowModalBackIcon(aboutPage, true);
            }

            OpenSupport = new Command(() =>
            {
                view.Navigation.PushModalAsync(aboutNavigationPage);
            });
        }

        public ICommand OpenSignIn { get; private set; }
        public ICommand OpenSignUp { get; private set; }
        public ICommand OpenSupport { get; private set; }

        public void OnAppearing()
        {
            // Must be paired with OnDisappearing, or the singleton's event keeps this view model
            // subscribed.
            ApplicationState.Instance.ApplicationStateChangedEvent += Instance_ApplicationStateChangedEvent;
        }

        public void OnDisappearing()
        {
            ApplicationState.Instance.ApplicationStateChangedEvent -= Instance_ApplicationStateChangedEvent;
        }

        /// <summary>
        /// The foreground flag passed in is ignored; IsForeground is read again, after a 10 ms wait
        /// on Android only.
        /// </summary>
        async void Instance_ApplicationStateChangedEvent(bool foreground)
        {
            if (Device.OS == TargetPlatform.Android)
            {
                await Task.Delay(10);
            }
            if (ApplicationState.Instance.IsForeground)
            {
                runPendingAction();
            }
        }

        void runPendingAction()
        {
            if (pendingAction != null)
            {
                // The action is cleared only after it returns, so an action that throws stays
                // pending and is retried on the next foreground event.
                pendingAction();
                pendingAction = null;
            }
        }

        void checkPendingAction()
        {
            if (ApplicationState.Instance.IsForeground)
            {
                runPendingAction();
            }
        }

        /// <summary>
        /// When already logged in, the loading state is left on, because the pending action
        /// replaces the whole page.
        /// </summary>
        public async Task CheckLogin()
        {
            view.SetLoginLoading(true);
            if (await DataManager.DefaultManager.IsLoggedInAsync())
            {
                pendingAction = () =>
                {
                    Application.Current.MainPage = NavigationFactory.CreateMainScreen();
                };
            }
            else
            {
                view.SetLoginLoading(false);
            }
            checkPendingAction();
        }

        /// <summary>
        /// async void: the caller cannot await this, and the loading state is reset at the end on
        /// every path that passed the network check.
        /// </summary>
        async void openAzure(Authenticate auth)
        {
            if (!checkNetworkConnection()) return;

            view.SetLoginLoading(true);

            var result = await auth.Invoke();

            if (result.Success)
            {
                pendingAction = () =>
                {
                    Application.Current.MainPage = NavigationFactory.CreateMainScreen();
                };
                checkPendingAction();
            }
            else if (!result.IsCancelled)
            {
                // A cancelled authentication returns silently, and only other failures are
                // reported to the view.
                view.OnError(result.Exception, true);
            }

            view.SetLoginLoading(false);
        }

        bool checkNetworkConnection()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            // Reports a DallenorException built from the NetworkError key, and no authentication
            // is attempted.
            view.OnError(new DallenorException("NetworkError"), true);
            return false;
        }
    }
}
