/*
 * Builds the app's pages and pushes them onto a Xamarin.Forms INavigation stack, choosing the page
 * and its view-model by BLE flag, sensor type or diagnostics mode. Create methods only return a
 * page for the caller to show, while Open methods push it themselves. Heavier pages go through
 * OpenNavigationWithLoading, which may push a LoadingPageWrapper that receives a page factory and
 * an initializer instead of the finished page. Login factories switch the iOS helper's
 * AnimationsEnabled off and CreateMainScreen switches it on, so the setting follows whichever of
 * these ran last.
 */
using Dallenor.iOSImpl;
using Dallenor.Models;
using Dallenor.ViewModels;
using Dallenor.Views;
using Xamarin.Forms;

namespace Dallenor {
    public class NavigationFactory {
        public delegate void OnResult<T>(T result);

        /// <summary>
        /// Either gives the targetPage factory, stack flag and pageInitialize to a
        /// LoadingPageWrapper pushed in the page's place, or calls the factory at once and pushes
        /// its result. pageInitialize is only handed to the wrapper, so on the direct path the page
        /// is initialized only if the factory does it, as the OpenProfileListSelector factory does.
        /// </summary>
        private static void OpenNavigationWithLoading(INavigation navigation, System.Func<Page> targetPage, bool stack, Utils.LoadingPageWrapper.PageInitialize pageInitialize)
        {
            if (Utils.LoadingPageWrapper.DoesPlatformNeedLoading())
            {
                navigation.PushAsync(new Utils.LoadingPageWrapper(targetPage, stack, pageInitialize));
                // Returning here stops the direct path below from pushing a second page.
                return;
            }

            // The push task is not awaited, so this method returns before the page is shown.
            navigation.PushAsync(targetPage());
        }

        private static void PushModal(INavigation navigation, Page page)
        {
            // The back-icon flag is set before the platform branch, so the page carries it whether
            // it ends up modal or pushed.
            DallenorNavigationPage.SetShowModalBackIcon(page, true);

            // On iOS the page is wrapped in its own DallenorNavigationPage and shown modally.
            // Other platforms push it onto the current navigation stack as an ordinary page.
            if (Device.OS == TargetPlatform.iOS)
            {
                var nav = new DallenorNavigationPage(page);
                navigation.PushModalAsync(nav);
            }
            else
            {
                navigation.PushAsync(page);
            }
        }

        /// <summary>
        /// The null check leaves platforms with no IiOSUtils implementation untouched.
        /// </summary>
        private static void onLoginPageOpened()
        {
            var iOSHelpers = DependencyService.Get<IiOSUtils>();
            if (iOSHelpers != null) iOSHelpers.AnimationsEnabled = false;
        }

        /// <summary>
        /// The three login factories differ only in LoginLanding's two flags: first page passes
        /// true, true; plain landing false, true; update-required landing false, false.
        /// </summary>
        public static Page CreateFirstPage() {
            onLoginPageOpened();
            return new LoginLanding(true, true);
        }

        public static Page CreateLoginLanding() {
            onLoginPageOpened();
            return new LoginLanding(false, true);
        }

        public static Page CreateUpdateRequiredLanding() {
            onLoginPageOpened();
            return new LoginLanding(false, false);
        }

        public static Page CreateMainScreen() {
            // Turns back on the animations that the login factories turned off.
            var iOSHelpers = DependencyService.Get<IiOSUtils>();
            if (iOSHelpers != null) iOSHelpers.AnimationsEnabled = true;
            return new MainPage();
        }

        public static Page CreateSensorsList() {
            return new SensorList();
        }

        public static Page CreateAboutPage() {
            return new AboutPage();
        }

        public static Page CreateAccountInfoPage()
        {
            return new MyAccount();
        }

        /// <summary>
        /// Uses the subtitle string as the centered title in TitleSubtitle mode; unlike
        /// OpenProfileListSelector it sets no separate subtitle.
        /// </summary>
        public static Page CreateProfileList() {
            var page = new ProfileList();
            DallenorNavigationPage.SetCenterTitle(page, Strings.Localization.ProfileListSubtitle);
            DallenorNavigationPage.SetCenterMode(page, DallenorNavigationPage.CenterMode.TitleSubtitle);
            return page;
        }

        public delegate void ProfileSelected(Profile profile);

        public static void OpenProfileListSelector(INavigation navigation, Sensor sensor, ProfileType profileType, ProfileSelected callback) {

            // One initializer serves both paths: the wrapper receives it, and the factory also
            // calls it on the real ProfileList before attaching callback, so the header matches
            // whether or not a loading page is used.
            var pageInit = new Utils.LoadingPageWrapper.PageInitialize((Page p) =>
            {
                DallenorNavigationPage.SetCenterTitle(p, Strings.Localization.ProfileListTitle);
                DallenorNavigationPage.SetCenterSubtitle(p, Strings.Localization.ProfileListSubtitle);
                DallenorNavigationPage.SetCenterMode(p, DallenorNavigationPage.CenterMode.TitleSubtitle);
            });

            OpenNavigationWithLoading(navigation, () => {
                var page = new ProfileList(sensor, profileType);
                pageInit(page);
                page.Callback = callback;
                return page;
            }, true, pageInit);
        }

        public static void OpenSensorCommunicationTypePickerPage(INavigation navigation, Sensor sensor) {
            navigation.PushAsync(new Views.CommunicationTypePicker(sensor));
        }

        /// <summary>
        /// BLE sensors go to the communication type picker; every other sensor goes straight to
        /// SensorSettings with the BLE flag false.
        /// </summary>
        public static void OpenSensorPage(INavigation navigation, Sensor sensor) {
            if (sensor.IsBLE) {
                OpenSensorCommunicationTypePickerPage(navigation, sensor);
            }
            else {
                OpenVLPSettings(navigation, sensor);
            }
        }

        public static void OpenBLE(INavigation navigation, Sensor sensor) {
            // Diagnostics mode adds a BLECommunicationTypePicker step; otherwise BLE settings open
            // directly.
            if (DataManager.DefaultManager.IsDiagnosticsModeEnabled) {
                navigation.PushAsync(new BLECommunicationTypePicker(sensor));
            }
            else {
                OpenBLESettings(navigation, sensor);
            }

        }

        /// <summary>
        /// The boolean given to SensorSettings is the only difference between the BLE and VLP
        /// settings openers.
        /// </summary>
        public static void OpenBLESettings(INavigation navigation, Sensor sensor) {
            navigation.PushAsync(new SensorSettings(sensor, true));
        }

        public static void OpenVLPSettings(INavigation navigation, Sensor sensor) {
            navigation.PushAsync(new SensorSettings(sensor, false));
        }

        public static Page CreateProfileOverviewPage(Profile profile) {
            return new ProfileOverview(profile);
        }

        public static void OpenDuplicateProfile(INavigation navigation, Profile fullProfile, SaveNewProfileLoader.OnProfileSaved profileSavedCallback)
        {
            // Through PushModal this is a modal page in its own navigation page on iOS and an
            // ordinary push elsewhere.
            PushModal(navigation, new DuplicateProfile(fullProfile, profileSavedCallback));
        }

        public static void OpenFactoryResetPage(INavigation navigation, Sensor sensor, string pin, bool ble)
        {
            // Each branch passes a lambda that builds a factory-reset view-model from the
            // arguments the page supplies plus the captured pin; sensor is used only by the VLP
            // branch.
            if (ble)
            {
                onBleScreenOpen();
                OpenNavigationWithLoading(navigation, () => {
                    return new BLEPushProgramming((view, toast, list, res) =>
                    {
                        return new BLEPushProgrammingFactoryResetVM(view, toast, pin, list, res);
                    });
                }, true, BLEPushProgramming.PageInitialize);
            }
            else
            {
                navigation.PushAsync(new PushVlpPage((view, toast) =>
                {
                    return new PushVlpPageFactoryResetVM(view, toast, pin);
                }, sensor));
            }
        }

        public static void OpenProgrammingPage(INavigation navigation, Sensor sensor, Profile profile, bool ble, bool enableSaveProfile) {
            // Same BLE/VLP split as OpenFactoryResetPage, but the view-models are profile ones
            // that also receive sensor, profile and enableSaveProfile.
            if (ble) {
                onBleScreenOpen();
                OpenNavigationWithLoading(navigation, () => {
                    return new BLEPushProgramming((view, toast, list, res) => {
                        return new BLEPushProgrammingProfileVM(view, toast, sensor, profile, list, res, enableSaveProfile);
                    });
                }, true, BLEPushProgramming.PageInitialize);
            }
            else {
                navigation.PushAsync(new PushVlpPage((view, toast) => {
                    return new PushVlpPageProfileVM(view, toast, sensor, profile, enableSaveProfile);
                }, sensor));
            }
        }


        public static void OpenSaveNewProfile(INavigation navigation, Sensor sensor, Profile profile) {
            OpenNavigationWithLoading(navigation, () => {
                return new SaveNewProfile(sensor, profile);
            }, true, (p) => SaveNewProfile.PageInitialize(p, sensor));
        }

        public static void OpenBLEDetermineDeviceType(INavigation navigation, Sensor sensor)
        {
            onBleScreenOpen();
            // Goes through the loading wrapper with BLEDetermineType's own initializer, after the
            // iOS BLE step.
            OpenNavigationWithLoading(navigation, () =>
            {
                return new BLEDetermineType(sensor);
            }, true, BLEDetermineType.PageInitialize);
        }

        public static void OpenBLEDiagnosticsDeviceList(INavigation navigation, Sensor sensor)
        {
            onBleScreenOpen();
            // Pushed directly, with no loading wrapper.
            navigation.PushAsync(new BLEDiagnosticsDeviceList(sensor));
        }

        public static void OpenBLEFixtureDiagnostics(INavigation navigation, Sensor sensor, Bluetooth.IDevice device, string pinCode)
        {
            onBleScreenOpen();
            navigation.PushAsync(new BLEFixtureDiagnostics(sensor, device, pinCode));
        }

        /// <summary>
        /// Returns the page without pushing it; the caller decides how to show it.
        /// </summary>
        public static Page CreateVLPDetermineDeviceType(Sensor sensor)
        {
            return new VLPDetermineType(sensor);
        }

        public static Page CreateIncompatibleDevice(Sensor sensor)
        {
            return new IncompatibleDevice(sensor);
        }

        public static Page CreateHelpPage(string helpFile)
        {
            return new HelpPage(helpFile);
        }

        public static void OpenHttpWebView(INavigation navigation, string title, string url)
        {
            // title and url are passed to the web view unchanged.
            navigation.PushAsync(new HttpWebView(title, url));
        }

        public static void OpenBLEDeviceNameEdit(INavigation navigation, Bluetooth.IDevice device, System.Action actionDisplayNameChanged, string pinCode)
        {
            onBleScreenOpen();
            navigation.PushAsync(new BLEDeviceNameEdit(device, actionDisplayNameChanged, pinCode));
        }

        /// <summary>
        /// On iOS it reads the shared BluetoothAdapter instance's State before a BLE page is built;
        /// on other platforms it does nothing.
        /// </summary>
        private static void onBleScreenOpen()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                var state = Dallenor.Bluetooth.BluetoothAdapter.Instance.State;
            }
        }
    }
}
