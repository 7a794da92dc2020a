/*
 * Drives the app through scripted taps and checks both the log lines printed by the simulated
 * fixtures and the last screen shown. Each run gets a new data folder and its own backend, so no
 * state carries over between tests. The SmartHub steps sign in and open BLE programming; the
 * Programming steps go on to pick Smart Hub - BLE, and most tests then append their own taps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Dallenor.Tests
{
    /// <summary>
    /// Programming fixtures over Bluetooth, as a user taps it; the fixtures are the simulated ones
    /// of stubs/Plugin.BLE/fixtures.json.
    /// </summary>
    public class BluetoothJobTests
    {
        /// <summary>
        /// Tests that reach the fixtures through "Click here", rather than through a programming
        /// mode, use these steps as they are.
        /// </summary>
        static readonly string[] SmartHub = { "wait 2", "tap Sign in", "wait 5", "tap Start BLE Programming", "wait 1" };
        static readonly string[] Programming = SmartHub.Concat(new[] { "tap Smart Hub - BLE", "wait 2" }).ToArray();

        static string Run(string account, params string[] commands)
        {
            // The backend is disposed as soon as the run returns, so it lives for one run only.
            using var backend = new Phone.Backend();
            return Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As(account), commands);
        }

        [Fact]
        public void PushingSettingsProgramsTheTickedFixturesAndAWrongPinIsNotRetried()
        {
            // The first send, with PIN 123456, goes to SensorSwitch00042 and Lobby-00107; the
            // second goes to SensorSwitch00311, whose fixture refuses that PIN.
            var output = Run("alice", Programming.Concat(new[] { "type PIN 123456", "tap On-Off Delay", "tap Start Programming", "wait 4",
                "tap [ ] SensorSwitch00042", "tap [ ] Lobby-00107", "tap Send to", "wait 4",
                "tap [ ] SensorSwitch00311", "tap Send to", "wait 3" }).ToArray());
            Assert.Contains("[fixture SensorSwitch00042] applied occupancy time delay=4", output);
            Assert.Contains("[fixture Lobby-00107] applied occupancy time delay=4", output);
            Assert.Contains("Successful 2", output);
            // A single "connected" line for SensorSwitch00311 shows that the refused PIN was not
            // retried, unlike the three attempts made for other failures.
            Assert.Single(Regex.Matches(output, @"\[fixture SensorSwitch00311\] connected"));
            Assert.Contains("[fixture SensorSwitch00311] PIN refused", output);
            Assert.Contains("Failed 1", output);
            var screen = Phone.LastScreen(output);
            // Each result icon sits on the line just above its fixture's name.
            Assert.Contains("(ic_checkbox_success)\n  SensorSwitch00042", screen);
            Assert.Contains("(ic_checkbox_error)\n  SensorSwitch00311", screen);
        }

        [Fact]
        public void FactoryResetResetsTheTickedFixture()
        {
            // Factory Reset is picked before the PIN is typed; ticking one fixture and sending
            // should reset just that one.
            var output = Run("alice", Programming.Concat(new[] { "tap Factory Reset", "type PIN 123456", "tap Start Programming", "wait 4",
                "tap [ ] SensorSwitch00042", "tap Send to", "wait 3" }).ToArray());
            Assert.Contains("[fixture SensorSwitch00042] factory reset: settings back to defaults", output);
            Assert.Contains("Successful 1", output);
        }

        [Fact]
        public void IdentifyAsksForThePinThenTheFixtureBlinks()
        {
            // The five-digit PIN 12345 is rejected as too short; the retry with six digits makes
            // Lobby-00107 flash.
            var output = Run("alice", SmartHub.Concat(new[] { "tap Click here", "wait 3",
                "tap [ Identify ] Lobby-00107", "type PIN 12345", "tap OK", "tap OK",
                "tap [ Identify ] Lobby-00107", "type PIN 123456", "tap OK", "wait 3" }).ToArray());
            Assert.Contains("Pin number is too short.", output);
            Assert.Contains("[fixture Lobby-00107] identify: flashing its light", output);
            Assert.Contains("Identify signal sent on 1 device(s)", output);
        }

        [Fact]
        public void DiagnosticsShowWhatTheFixtureHolds()
        {
            var output = Run("diag", "wait 2", "tap Sign in", "wait 5", "tap Fixture diagnostics", "wait 1", "tap Smart Hub - BLE", "wait 1",
                "tap Get Diagnostics", "wait 3", "tap [ Diagnostics ] Lobby-00107", "type PIN 123456", "tap OK", "wait 3");
            var screen = Phone.LastScreen(output);
            // Each label, such as Thermal Foldback Engaged, is followed on the next line by its
            // value.
            foreach (var shown in new[] { "Lobby-00107", "40000 hours", "44 °C", "Thermal Foldback Engaged\n  1", "2.4.1.0", "BLE-SOC 1.4", "1.9.0.3", "SH-200-A", "SNS-410" })
                Assert.Contains(shown, screen);
        }

        [Fact]
        public void RenameWritesNewFirmwareAndKeepsACustomNameForOldFirmware()
        {
            // SensorSwitch00042 and Lobby-00107 are opened and closed with their names unchanged;
            // Lobby-00107 is then cleared and renamed "Main Hall East"; SmartHub01234 is given
            // "Back door".
            var output = Run("alice", Programming.Concat(new[] { "type PIN 123456", "tap On-Off Delay", "tap Start Programming", "wait 4",
                "tap (ic_arrow) SensorSwitch00042", "tap Done", "wait 2", "tap (ic_arrow) Lobby-00107", "tap Done", "wait 2",
                "tap (ic_arrow) Lobby-00107", "tap (ic_times_circle)", "type Name \"Main Hall East\"", "tap Done", "wait 3",
                "tap (ic_arrow) SmartHub01234", "type Name \"Back door\"", "tap Done", "wait 2" }).ToArray());
            Assert.Contains("toolbar: [Done (disabled)]", output);
            // "Main Hall East" is cut to its first 11 characters, and the fixture's digits follow
            // the dash.
            Assert.Contains("[fixture Lobby-00107] renamed to Main Hall E-00107", output);
            // The SmartHub rename never reaches that fixture, yet the screen shows "Back door".
            Assert.DoesNotContain("[fixture SmartHub01234]", output);
            // Done with the name unchanged closes the page without connecting.
            Assert.DoesNotContain("[fixture SensorSwitch00042]", output);
            // Lobby-00107 connects once, for the real rename only.
            Assert.Single(Regex.Matches(output, @"\[fixture Lobby-00107\] connected"));
            var screen = Phone.LastScreen(output);
            Assert.Contains("Main Hall E-00107", screen);
            Assert.Contains("Back door", screen);
        }

        [Fact]
        public void TheScanListsFixturesAndNotListedLeadsToTheLightTestThenIncompatible()
        {
            var output = Run("alice", SmartHub.Concat(new[] { "tap Click here", "wait 3", "tap Fixture is not listed", "tap If your sensor is not listed" }).ToArray());
            // Cutting from the last scan header limits the name checks to what the scan page
            // printed.
            var scan = output.Substring(output.LastIndexOf("== Scan device type / BLE Test =="));
            foreach (var name in new[] { "SensorSwitch00042", "Lobby-00107", "SensorSwitch00311", "SmartHub01234" })
                Assert.Contains(name, scan);
            Assert.Contains("== Scan device type / VLP Test ==", output);
            Assert.Contains("This device appears to not be compatible", Phone.LastScreen(output));
        }
    }
}
