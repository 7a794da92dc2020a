/*
 * Exercises sync between the phone's local tables and the backend: sensor and setting row order,
 * saved profiles, BLE device names, offline pushes and incremental pulls. Each test seeds or reads
 * the backend through Backend.Table, as another phone of the user's would, then runs scripted
 * sessions with Phone.Run. A reused data folder counts as a restart and a new folder as a second
 * phone. Before picks out the screen that was showing when a given scripted command was typed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Dallenor.Tests
{
    /// <summary>
    /// Profiles, sensor and setting orders and device names kept by the phone and synced with the
    /// backend replacement, as a user taps it.
    /// </summary>
    public class SyncTests
    {

        /// <summary>
        /// SignIn suits a fresh phone. SavedProfiles assumes a phone that is already signed in and
        /// opens the list from the menu.
        /// </summary>
        static readonly string[] SignIn = { "wait 2", "tap Sign in", "wait 3" };
        static readonly string[] SavedProfiles = { "wait 3", "tap menu", "tap Saved Profiles", "wait 3" };

        /// <summary>The screen shown when the given command (counted from 0) was typed.</summary>
        static string Before(string output, int command)
        {
            var at = -1;
            // Finds the echo of the given command, counting from 0. For command 2 the loop finds
            // the first, second and third "\n> ". The output must hold at least command + 1
            // echoes, or at ends at -1 and the Substring below throws.
            for (var i = 0; i <= command; i++) at = output.IndexOf("\n> ", at + 1);
            // Cuts the output at that echo and returns the last screen printed before it.
            return Phone.LastScreen(output.Substring(0, at));
        }

        [Fact]
        public void SensorOrderIsPushedAndComesBackAfterARestartAndOnAnotherPhone()
        {
            using var backend = new Phone.Backend();
            var phone = Phone.NewDataFolder();
            var first = Phone.Run(phone, backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap Edit", "tap ic_minus", "tap ic_up", "tap Save", "wait 2");
            Assert.Contains("- Wall Mount On/Off | WSX PDT Series | Start VLP Programming\n  - Cabinet Multi", first);
            Assert.DoesNotContain("MSD, nES Series", first);
            const string order = "- Ceiling | CM PDT, CMR PDT Series | Start VLP Programming\n  - Cabinet Multi | WSX PDT D Series";
            // The new order must come back both on a restart of this phone and on a new phone
            // signed in as alice, so the fresh phone can only have it from the backend.
            foreach (var screen in new[] { Phone.Run(phone, backend.Url, Phone.As("alice"), "wait 3"), Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice"), SignIn) })
            {
                Assert.Contains(order, Phone.LastScreen(screen));
                Assert.DoesNotContain("Wall Mount", Phone.LastScreen(screen));
            }

            // demo's list still shows the MSD and CMB rows, so the changed order applies only to
            // alice.
            var demo = Phone.LastScreen(Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("demo"), SignIn));
            Assert.Contains("MSD, nES Series", demo);
            Assert.Contains("CMB, CMRB Series", demo);
        }

        [Fact]
        public void SettingRowOrderIsPushedAndComesBack()
        {
            using var backend = new Phone.Backend();
            var phone = Phone.NewDataFolder();
            // Opens the Wall Mount settings and changes the order of its rows with the same Edit,
            // minus, up and Save taps.
            Phone.Run(phone, backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap Wall Mount", "wait 2", "tap Edit",
                "tap ic_minus", "tap ic_up", "tap Save", "wait 2");
            foreach (var data in new[] { phone, Phone.NewDataFolder() })
            {
                var screen = Phone.LastScreen(Phone.Run(data, backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap Wall Mount", "wait 2"));
                Assert.Contains("  On Mode Dimming", screen);
                // On Mode Dimming must come before Security Access, and On-Off Delay must no
                // longer show.
                Assert.True(screen.IndexOf("On Mode Dimming") < screen.IndexOf("Security Access"));
                Assert.DoesNotContain("On-Off Delay", screen);
            }
        }

        [Fact]
        public void SaveProfileSavesItWithItsSettingsAndRefusesANameInUse()
        {
            using var backend = new Phone.Backend();
            // Saves Night, then tries NIGHT, which must be refused as a name in use; by this test,
            // the name check ignores letter case.
            var output = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap Wall Mount", "wait 2",
                "type PIN 123", "tap Start Programming", "wait 1", "tap Save Profile", "wait 2", "type \"E.g\" Night", "tap Save New Profile", "wait 2",
                "tap Save Profile", "wait 2", "type \"E.g\" NIGHT", "tap Save New Profile", "wait 2");
            // While the name entry is still empty, Save New Profile shows as disabled.
            Assert.Contains("[entry E.g Night or Day] \n  [ Save New Profile ] (disabled)", output);
            Assert.Contains("Unable to create new profile. Attempted to save over an existing profile.", Phone.LastScreen(output));
            var profile = JsonNode.Parse(backend.Table("alice", "Profile")).AsArray();
            Assert.Equal("Night", (string)Assert.Single(profile)["Name"]);
            // The pin setting row must point at the saved profile through the id the backend gave
            // it.
            Assert.Contains("\"ProfileId\":\"" + (string)profile[0]["id"] + "\",\"Key\":\"pin\"", backend.Table("alice", "ProfileSetting"));
        }

        [Fact]
        public void SavedProfilesAreGroupedBySensorAndNarrowedBySearchAndFilters()
        {
            using var backend = new Phone.Backend();
            // The two profiles differ in both type and sensor, so each filter can hide one of
            // them.
            backend.Table("alice", "Profile", "{\"Name\":\"Night\",\"Type\":0,\"SensorId\":2}");
            backend.Table("alice", "Profile", "{\"Name\":\"Morning\",\"Type\":1,\"SensorId\":0}");
            var output = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap menu", "tap Saved Profiles", "wait 3",
                "tap ic_bluetooth_filter", "wait 1", "tap ic_bluetooth_filter", "tap ic_bold_filter", "wait 1", "tap ic_bold_filter", "type Search nig", "wait 1",
                "type Search xyz", "wait 1");
            // Command 6 is the first filter tap, so this screen is the unfiltered list grouped by
            // sensor. Screen 8 follows the Bluetooth filter, 11 the bold filter, 14 the search for
            // nig, and the last screen the search for xyz.
            Assert.Contains("- WSX PDT Series\n  - Night\n  - HALEON / LSX Series\n  - Morning", Before(output, 6));
            Assert.DoesNotContain("Night", Before(output, 8));
            Assert.DoesNotContain("Morning", Before(output, 11));
            Assert.DoesNotContain("Morning", Before(output, 14));
            Assert.Contains("Save a sensor profile to see it here!", Phone.LastScreen(output));
        }

        [Fact]
        public void OverviewDuplicatesAndDeletesAProfile()
        {
            using var backend = new Phone.Backend();
            // The POST answers with the stored row, and the settings rows below refer to its id.
            var id = (string)JsonNode.Parse(backend.Table("alice", "Profile", "{\"Name\":\"Night\",\"Type\":0,\"SensorId\":2}"))["id"];
            backend.Table("alice", "ProfileSetting", "{\"ProfileId\":\"" + id + "\",\"Key\":\"pin\",\"Value\":\"233\"}");
            // A photocell mode with automatic calibration: the duplicate opens with both set.
            backend.Table("alice", "ProfileSetting", "{\"ProfileId\":\"" + id + "\",\"Key\":\"photocell_mode\",\"Value\":\"0\"}");
            backend.Table("alice", "ProfileSetting", "{\"ProfileId\":\"" + id + "\",\"Key\":\"photocell_mode_value\",\"Value\":\"3\"}");
            var output = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap menu", "tap Saved Profiles", "wait 3",
                "tap Night", "wait 2", "tap Duplicate", "wait 2", "type \"E.g\" Copy", "type PIN 456", "tap Save New Profile", "wait 2",
                "tap Night", "wait 2", "tap Delete", "tap Delete", "wait 2");
            Assert.Contains("Night\n  Mode\n  Inhibit Only.\n  Setting\n  Auto\n  PIN(4 digits)\n  233", output);
            Assert.Contains("Set new calibration point\n  [x]", output);
            // Saving the duplicate closes the overview too: the list shows, with the copy in it.
            var saved = Phone.LastScreen(output.Substring(0, output.LastIndexOf("\n> tap Night")));
            Assert.StartsWith("== Access your saved profiles. ==", saved);
            Assert.Contains("- Copy", saved);
            Assert.Contains("Do you want to delete \"Night\"?", output);
            Assert.DoesNotContain("Night", Phone.LastScreen(output));
            var profiles = backend.Table("alice", "Profile");
            // The deleted profile keeps its row and fields in the backend, now with an updatedAt
            // time, and a deleted flag must appear among the rows.
            Assert.Contains("\"Name\":\"Night\",\"Type\":0,\"SensorId\":2,\"id\":\"" + id + "\",\"updatedAt\":", profiles);
            Assert.Contains("\"deleted\":true", profiles);
            Assert.Contains("\"Name\":\"Copy\"", profiles);
            // The copy carries the PIN typed for it, not the 233 of the profile it came from.
            Assert.Contains("\"Key\":\"pin\",\"Value\":\"456\"", backend.Table("alice", "ProfileSetting"));
        }

        [Fact]
        public void ACustomNameForOldFirmwareIsPushedAndShownAfterARestart()
        {
            using var backend = new Phone.Backend();
            var phone = Phone.NewDataFolder();
            // These steps reach the BLE device list and are shared by both runs. The second run
            // begins with them directly because that phone is already signed in.
            string[] fixtures = { "wait 3", "tap Start BLE Programming", "wait 1", "tap Smart Hub", "wait 2", "type PIN 123456", "tap Start Programming", "wait 5" };
            Phone.Run(phone, backend.Url, Phone.As("alice"), new[] { "wait 2", "tap Sign in" }.Concat(fixtures).Concat(new[] {
                "tap (ic_arrow) SmartHub01234", "wait 1", "type Name Lobby", "tap Done", "wait 2" }).ToArray());
            // The rename is pushed as a row mapping the device's original name to the custom one.
            Assert.Contains("\"OriginalName\":\"SmartHub01234\",\"CustomName\":\"Lobby\"", backend.Table("alice", "BLEDeviceName"));
            // A restart on the same folder must show Lobby in place of the device's own name.
            var screen = Phone.LastScreen(Phone.Run(phone, backend.Url, Phone.As("alice"), fixtures));
            Assert.Contains("Lobby\n  [ Identify ]", screen);
            Assert.DoesNotContain("SmartHub01234", screen);
        }

        [Fact]
        public void AnEditMadeOfflineIsPushedOnTheNextStart()
        {
            using var backend = new Phone.Backend();
            var phone = Phone.NewDataFolder();
            Phone.Run(phone, backend.Url, Phone.As("alice"), SignIn);
            // The signed-in phone is pointed at a different address from the backend's, so saving
            // the edit cannot reach the backend.
            var offline = Phone.Run(phone, "http://127.0.0.1:9/", Phone.As("alice"), "wait 2", "tap Edit", "tap ic_minus", "tap Save", "wait 2");
            Assert.DoesNotContain("Wall Mount", Phone.LastScreen(offline));
            // The failed push is recorded in the phone's settings file, and the backend's
            // SensorOrder table stays empty.
            Assert.Contains("\"AzurePushFailed\": true", File.ReadAllText(Path.Combine(phone, "Documents", "settings.json")));
            Assert.Equal("[]", backend.Table("alice", "SensorOrder"));

            // A plain start against the real backend URL is enough for the pending order to be
            // pushed.
            Phone.Run(phone, backend.Url, Phone.As("alice"), "wait 3");
            Assert.Contains("\"SensorId\":2,\"Order\":7,\"Visible\":false", backend.Table("alice", "SensorOrder"));
        }

        [Fact]
        public void LaterPullsTakeOnlyNewerRowsAndARejectedTokenLeadsToASilentSignInAndAFullPull()
        {
            using var backend = new Phone.Backend();
            backend.Table("alice", "Profile", "{\"Name\":\"Hallway\",\"Type\":0,\"SensorId\":2}");
            backend.Table("alice", "Profile", "{\"Name\":\"Porch\",\"Type\":0,\"SensorId\":2}");
            var phone = Phone.NewDataFolder();
            Assert.Contains("Hallway", Phone.Run(phone, backend.Url, Phone.As("alice"), new[] { "wait 2", "tap Sign in" }.Concat(SavedProfiles).ToArray()));
            // The service changes the older row but keeps its time: a pull since the last one does not see it.
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(backend.DataFolder, "rows.db")))
            {
                db.Open();
                using var command = db.CreateCommand();
                command.CommandText = "UPDATE rows SET json = replace(json, 'Hallway', 'Lobby')";
                command.ExecuteNonQuery();
            }
            Assert.Contains("Hallway", Phone.LastScreen(Phone.Run(phone, backend.Url, Phone.As("alice"), SavedProfiles)));

            // The token the app holds runs out during the next run; the sign-in cache holds a newer one.
            var settings = Path.Combine(phone, "Documents", "settings.json");
            var values = JsonNode.Parse(File.ReadAllText(settings));
            // The token expires six seconds out, and the script's first wait of 8 passes that
            // point, so the token lapses during the run.
            var expires = DateTimeOffset.UtcNow.AddSeconds(6);
            // Token builds an unsigned token whose payload names alice and this expiry. Both the
            // token and its expiry time are replaced in the app's settings.
            values["UserToken"] = Phone.Token("alice", expires.ToUnixTimeSeconds());
            values["UserTokenExpire"] = expires.ToString("o");
            File.WriteAllText(settings, values.ToJsonString());
            var output = Phone.Run(phone, backend.Url, Phone.As("alice"), new[] { "wait 8", "tap menu", "tap Saved Profiles", "wait 3", "tap menu", "tap Sensors" }
                .Concat(SavedProfiles).ToArray());
            // No interactive sign-in may be printed, yet Lobby must appear. So the silent sign-in
            // produced a new token, and the pull that followed was a full one.
            Assert.DoesNotContain("[sign-in]", output);
            Assert.Contains("Lobby", Phone.LastScreen(output));
        }
    }
}
