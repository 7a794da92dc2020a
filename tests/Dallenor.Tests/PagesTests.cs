/*
 * Opens the app's pages the way a user reaches them and checks what they show. The About and Help
 * tests start the app as its own process with Phone.Run and search everything it printed.
 * EveryPageOpens instead hosts the app in this process through Host and opens each
 * NavigationFactory page on the UI thread. The Phone collection keeps these tests from running
 * alongside others of that collection, because EveryPageOpens sets a process-wide variable and
 * listens on Looper.Crashed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using Dallenor.Models;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace Dallenor.Tests
{
    /// <summary>Every page opens, with its strings and resources; About and Help show what they hold.</summary>
    [Collection("Phone")]
    public class PagesTests
    {
        /// <summary>
        /// Environment for Phone.Run that makes alice the account that signs in; both scripted
        /// tests share it and neither changes it.
        /// </summary>
        static readonly Dictionary<string, string> alice = Phone.As("alice");

        [Fact]
        public void AboutShowsTheVersionAndOpensItsLinks()
        {
            using var backend = new Phone.Backend();
            // The Support links are tapped from the login page before signing in. After signing
            // in, About is opened from the menu, so both places must show the version.
            var screen = Phone.Run(Phone.NewDataFolder(), backend.Url, alice, "wait 1", "tap Support", "tap Privacy Policy", "back",
                "tap Terms", "back", "tap Contact", "tap Problem Report", "back", "tap Sign in", "wait 2", "tap menu", "tap About", "wait 1");
            Assert.Contains("[web] https://www.lighting-vendor.example/privacy-policy", screen);
            Assert.Contains("[web] https://www.lighting-vendor.example/site-terms", screen);
            Assert.Contains("[phone] opened tel:+1-555-0100", screen);
            Assert.Contains("[HockeyApp] feedback screen opened", screen);
            // Text before the Privacy Policy tap is the Support screen, which must also carry the
            // version.
            Assert.Contains("Version\n  1.0.0", screen.Split("> tap Privacy Policy")[0]);
            // Text after the About tap must begin with the About screen, its toolbar and its
            // General section.
            Assert.Contains("== Smooth Path ==\ntoolbar: [menu]\n  General\n  Version\n  1.0.0", screen.Split("> tap About")[1]);
        }

        [Fact]
        public void HelpShowsTheHelpFile()
        {
            using var backend = new Phone.Backend();
            var screen = Phone.Run(Phone.NewDataFolder(), backend.Url, alice, "tap Sign in", "wait 2", "tap Help");
            Assert.Contains("== Help ==\n  Help\n  This is a part of the Smooth Path fixture verification system", screen);
        }

        /// <summary>Opens each page NavigationFactory makes, on the phone's UI thread, after a diagnostics
        /// user has signed in; fails on anything the app throws and on a string key shown for its text.</summary>
        [Fact]
        public void EveryPageOpens()
        {
            using var backend = new Phone.Backend();
            // This is process-wide, so the sign-in hosted in this process signs in the diagnostics
            // account; it is cleared again after the loop.
            Environment.SetEnvironmentVariable("DALLENOR_ACCOUNT", "diag");
            var crashes = new List<Exception>();
            // Exceptions the UI thread reports are gathered here instead of ending the run, and
            // are asserted empty once every page has been tried.
            Looper.Crashed += crashes.Add;
            var host = Host.Start(Phone.NewDataFolder(), backend.Url);
            host.WaitFor("Sign in");
            host.Tap("Sign in");
            host.WaitFor("Fixture diagnostics");
            // The first non-BLE sensor and the first BLE sensor give each opener a sensor of the
            // kind it expects; First throws if either kind is missing.
            Sensor vlp = SensorsData.Instance.Sensors.First(s => !s.IsBLE), ble = SensorsData.Instance.Sensors.First(s => s.IsBLE);
            var profile = new Profile(vlp) { Name = "Office" };
            Bluetooth.IDevice device = null;
            // Only the first device found is kept, because ??= assigns only while device is null.
            // The scan runs on the UI thread and is awaited before any page opens.
            Bluetooth.BluetoothAdapter.Instance.DeviceDiscoveredEvent += d => device ??= d;
            Looper.Main.Run(() => Bluetooth.BluetoothAdapter.Instance.StartScanningDevicesAsync()).Wait();
            // Each entry opens one page on the navigation it is given, either by pushing a created
            // page or through a factory Open helper; every callback is empty.
            var opens = new Action<INavigation>[]
            {
                n => n.PushAsync(NavigationFactory.CreateLoginLanding()), n => n.PushAsync(NavigationFactory.CreateUpdateRequiredLanding()),
                n => n.PushAsync(NavigationFactory.CreateSensorsList()), n => n.PushAsync(NavigationFactory.CreateAboutPage()),
                n => n.PushAsync(NavigationFactory.CreateAccountInfoPage()), n => n.PushAsync(NavigationFactory.CreateProfileList()),
                n => NavigationFactory.OpenProfileListSelector(n, vlp, ProfileType.VLP, p => { }),
                n => NavigationFactory.OpenSensorCommunicationTypePickerPage(n, ble), n => NavigationFactory.OpenBLE(n, ble),
                n => NavigationFactory.OpenBLESettings(n, ble), n => NavigationFactory.OpenVLPSettings(n, vlp),
                n => n.PushAsync(NavigationFactory.CreateProfileOverviewPage(profile)), n => NavigationFactory.OpenDuplicateProfile(n, profile, () => { }),
                n => NavigationFactory.OpenFactoryResetPage(n, ble, "123456", true), n => NavigationFactory.OpenFactoryResetPage(n, vlp, "1234", false),
                n => NavigationFactory.OpenProgrammingPage(n, ble, profile, true, true), n => NavigationFactory.OpenProgrammingPage(n, vlp, profile, false, true),
                n => NavigationFactory.OpenSaveNewProfile(n, vlp, profile), n => NavigationFactory.OpenBLEDetermineDeviceType(n, ble),
                n => NavigationFactory.OpenBLEDiagnosticsDeviceList(n, ble), n => NavigationFactory.OpenBLEFixtureDiagnostics(n, ble, device, "123456"),
                n => n.PushAsync(NavigationFactory.CreateVLPDetermineDeviceType(vlp)), n => n.PushAsync(NavigationFactory.CreateIncompatibleDevice(vlp)),
                n => n.PushAsync(NavigationFactory.CreateHelpPage("vlp_legacy")), n => NavigationFactory.OpenHttpWebView(n, "Web", "https://example.com/"),
                n => NavigationFactory.OpenBLEDeviceNameEdit(n, device, () => { }, "123456"),
            };
            var screens = "";
            foreach (var open in opens)
            {
                var navigation = Looper.Main.Run(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation);
                Looper.Main.Run(() => { open(navigation); return 0; });
                // Waits at least three ticks and at most fifty, stopping early once no Loading
                // text remains. For example, if Loading clears after the seventh tick, the loop
                // ends with i at 7.
                for (var i = 0; i < 50 && (host.Screen().Contains("Loading") || i < 3); i++) host.Wait(0.1);
                screens += host.Screen();
                while (StandIn.Phone.Dialogs.Count > 0) host.Back();
                Looper.Main.Run(() => navigation.PopToRootAsync());
                host.Settle();
            }
            Looper.Crashed -= crashes.Add;
            Environment.SetEnvironmentVariable("DALLENOR_ACCOUNT", null);
            Assert.Empty(crashes);
            // Flags any screen line made of two spaces and then capitalised words run together
            // with no space, which is how a string key shows in place of its text. "  SaveProfile"
            // matches, while "  Save Profile" and "  Save" do not.
            Assert.DoesNotMatch(@"(?m)^  [A-Z][a-z]+(?:[A-Z][a-z]+)+$", screens);
        }
    }
}
