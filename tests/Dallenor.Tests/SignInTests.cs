/*
 * Checks sign-in, sign-up, password reset, resumed sessions, My Account, logout and the version
 * check. Each Phone.Run call runs the app as its own process, against a new backend for each test.
 * A reused data folder stands for a restart of one phone, and a new folder stands for another
 * phone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Dallenor.Tests
{
    public class SignInTests
    {
        /// <summary>Stores a profile of the user's in the backend, as another phone of theirs would have.</summary>
        internal static void AddProfile(Phone.Backend backend, string user, string name)
            => backend.Table(user, "Profile", "{\"Name\":\"" + name + "\",\"SensorId\":1}");

        [Fact]
        public void SignInOpensTheMainPage()
        {
            using var backend = new Phone.Backend();
            // The menu must list the signed-in user's display name above its entries.
            var screen = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap menu");
            Assert.Contains("Start VLP Programming", screen);
            Assert.Contains("Alice Archer\n  - Sensors\n  - Saved Profiles\n  - My Account\n  - About VLP\n  Logout", screen);

            // A fresh phone with no account set must report the sign-in policy as cancelled and
            // never reach the menu.
            var cancelled = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As(""), "wait 2", "tap Sign in", "wait 3");
            Assert.Contains("[sign-in] B2C_1_SignInUp: cancelled", cancelled);
            Assert.DoesNotContain("[menu]", cancelled);
        }

        [Fact]
        public void SignUpOpensTheMainPage()
        {
            using var backend = new Phone.Backend();
            var screen = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("demo"), "wait 2", "tap Sign up", "wait 3", "tap menu");
            Assert.Contains("[sign-in] B2C_1_SignUp: demo", screen);
            Assert.Contains("Dana Demo", screen);
        }

        [Fact]
        public void ForgottenPasswordRunsTheResetAndSignsIn()
        {
            using var backend = new Phone.Backend();
            // The true flag sets DALLENOR_FORGOT_PASSWORD, and the reset policy must follow the
            // sign-in policy in that order.
            var screen = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice", true), "wait 2", "tap Sign in", "wait 3");
            Assert.Contains("[sign-in] B2C_1_SignInUp: alice\n[sign-in] B2C_1_PwdReset: alice", screen);
            Assert.Contains("Start VLP Programming", screen);
        }

        [Fact]
        public void StoredTokenResumesOnTheMainPage()
        {
            using var backend = new Phone.Backend();
            var phone = Phone.NewDataFolder();
            Phone.Run(phone, backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3");
            // This run uses the same data folder, sets no account and does not tap Sign in, so the
            // user shown must come from what the first run stored.
            var screen = Phone.Run(phone, backend.Url, Phone.As(""), "wait 3", "tap menu");
            Assert.DoesNotContain("[ Sign in ]", screen);
            Assert.Contains("Alice Archer", screen);
        }

        [Fact]
        public void MyAccountShowsTheUserAndRunsItsPolicies()
        {
            using var backend = new Phone.Backend();
            // Edit Profile and Reset Password on My Account each run their own sign-in policy for
            // the current user.
            var screen = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap menu",
                "tap My Account", "wait 2", "tap Edit Profile", "wait 2", "tap Reset Password", "wait 2");
            Assert.Contains("Last Name\n  Archer\n  First Name\n  Alice\n  Display Name\n  Alice Archer\n  Email\n  alice@example.com", screen);
            Assert.Contains("[sign-in] B2C_1_Profile: alice", screen);
            Assert.Contains("[sign-in] B2C_1_PwdReset: alice", screen);
        }

        [Fact]
        public void LogOutReturnsToTheLoginPageAndEmptiesTheLocalTables()
        {
            using var backend = new Phone.Backend();
            // Alice's profile exists only in the backend before this phone first signs in, so it
            // can reach the list only through a pull.
            AddProfile(backend, "alice", "Hallway");
            var phone = Phone.NewDataFolder();
            var screen = Phone.Run(phone, backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap menu", "tap Saved Profiles", "wait 3",
                "tap menu", "tap Logout", "wait 1");
            Assert.Contains("Hallway", screen);
            Assert.Contains("[ Sign in ]", screen.Split("> tap Logout")[1]);

            // demo signs in on the same data folder. The menu must be absent before that sign-in,
            // showing the logout dropped the session, and alice's Hallway must not show, showing
            // the local tables were emptied.
            var next = Phone.Run(phone, backend.Url, Phone.As("demo"), "wait 3", "tap Sign in", "wait 3", "tap menu", "tap Saved Profiles", "wait 3");
            Assert.DoesNotContain("[menu]", next.Split("> tap Sign in")[0]);
            Assert.Contains("Dana Demo", next);
            Assert.DoesNotContain("Hallway", next);
        }

        [Fact]
        public void StartChecksTheVersionReported()
        {
            using var backend = new Phone.Backend();
            // The backend reads version.json from its data folder, and this copy is written before
            // the app starts; with it the service message is expected.
            File.WriteAllText(Path.Combine(backend.DataFolder, "version.json"), "{ \"apiVersion\": 2, \"appVersion\": \"1.0.0\" }");
            var screen = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice"), "wait 3", "tap Download", "wait 2");
            Assert.Contains("A new version of the service is available.", screen);
            // After tapping Download, the screen must still offer Support but no longer offer Sign
            // in.
            Assert.Contains("[ Support ]", screen.Split("> tap Download")[1]);
            Assert.DoesNotContain("[ Sign in ]", screen.Split("> tap Download")[1]);

            File.WriteAllText(Path.Combine(backend.DataFolder, "version.json"), "{ \"apiVersion\": 1, \"appVersion\": \"1.0.1\" }");
            // Another fresh phone reads the second version file and must name the application
            // rather than the service.
            screen = Phone.Run(Phone.NewDataFolder(), backend.Url, Phone.As("alice"), "wait 3", "tap Download", "wait 2");
            Assert.Contains("A new version of the application is available.", screen);
        }
    }
}
