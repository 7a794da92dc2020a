/*
 * Runs the light-signal screens as scripted taps, signing in as alice through DALLENOR_ACCOUNT and
 * passing DALLENOR_DENIED to the permissions stub. Each test checks what the pages show at chosen
 * steps, found with At, and the bytes the light sensor decoded; each run gets a new data folder
 * and its own backend.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Dallenor.Tests
{
    /// <summary>
    /// Programming fixtures by light signal, as a user taps it; the torch is watched by the stand-in's
    /// light sensor, which prints the bytes it decoded. They run alone: the load of other tests
    /// would stretch the timed flashes.
    /// </summary>
    [Collection("Light")]
    public class LightSignalTests
    {
        /// <summary>
        /// Signs in and opens the VERTEX Series page, where every test here starts.
        /// </summary>
        static readonly string[] Vertex = { "wait 2", "tap Sign in", "wait 3", "tap VERTEX Series", "wait 2" };

        /// <summary>
        /// denied is a comma-separated list of permission names; an empty string denies none.
        /// </summary>
        static string Run(string denied, params string[] commands)
        {
            using var backend = new Phone.Backend();
            // The account is set by environment variable here rather than through Phone.As.
            var env = new Dictionary<string, string> { ["DALLENOR_ACCOUNT"] = "alice", ["DALLENOR_DENIED"] = denied };
            return Phone.Run(Phone.NewDataFolder(), backend.Url, env, commands);
        }

        /// <summary>The screen shown when the command was last typed.</summary>
        static string At(string output, string command) => Phone.LastScreen(output.Substring(0, output.LastIndexOf("\n> " + command, System.StringComparison.Ordinal)));

        [Fact]
        public void CustomSettingsNeedAThreeDigitPinAndClearReturnsTheDefaults()
        {
            // Each picker is changed twice, and Clear is tapped twice; the last four steps repeat
            // Clear with only the PIN typed.
            var output = Run("", Vertex.Concat(new[] { "type PIN 123", "tap On-Off Delay", "tap 10 min.", "tap 5 min.",
                "tap Trim High", "type \"Trim High\" 80", "tap Idle Time", "tap 0 sec", "tap 2.5 min.",
                "tap Mode", "tap Disabled.", "tap On-Off + ADC.", "tap Clear", "tap Clear", "wait 1",
                "type PIN 123", "tap Clear", "tap Clear", "wait 1" }).ToArray());
            // ticked keeps the output from before the second PIN was typed, so the checks below
            // look at the first half of the run.
            var ticked = output.Substring(0, output.LastIndexOf("\n> type PIN"));
            // Before any PIN is typed, Start is disabled.
            Assert.Contains("[ Start Programming fixtures ] (disabled)", At(ticked, "type PIN"));
            // Just before the second Clear, every chosen value is still shown together with the
            // Clear Setting dialog.
            var set = At(ticked, "tap Clear");
            foreach (var shown in new[] { "[entry ] 3", "[picker ] 5 min.\n", "80%", "[picker ] 2.5 min.\n", "[picker ] On-Off + ADC.\n", "[ Start Programming fixtures ]\n", "-- dialog: Clear Setting --" })
                Assert.Contains(shown, set);
            // After the first round of clearing, the defaults are back (10 min., 100%, 0 sec,
            // Disabled) and Start is disabled again.
            var screen = Phone.LastScreen(ticked);
            foreach (var shown in new[] { "[picker ] 10 min.", "100%", "[picker ] 0 sec", "[picker ] Disabled.", "[ Start Programming fixtures ] (disabled)" })
                Assert.Contains(shown, screen);
            // With only the PIN typed, nothing but Clear itself can turn Start off again.
            Assert.Contains("[ Start Programming fixtures ]\n", At(output, "tap Clear"));
            Assert.Contains("[ Start Programming fixtures ] (disabled)", Phone.LastScreen(output));
        }

        [Fact]
        public void SendFlashesSyncUnlockThenTheSettingsAndADeniedCameraSaysSo()
        {
            // After sync 0x55 and the unlock bytes 0xF0 0x0F, PIN 123 goes out as 0x00 0x7B; the
            // group header and the two chosen settings follow.
            var output = Run("", Vertex.Concat(new[] { "type PIN 123", "tap On-Off Delay", "tap 10 min.", "tap 5 min.",
                "tap Trim High", "type \"Trim High\" 80", "tap Start Programming", "wait 1", "tap Send", "wait 25" }).ToArray());
            // Trim comes before occupancy in CommandGenerator's order, unlike on the page.
            Assert.Contains("[light sensor] bytes: 0x55 0xF0 0x0F 0x00 0x7B 0xF2 0x0D 0x02 0xFD 0x09 0xF6 0x08 0xF7 0x04 0xFB 0x02 0xFD\n", output);
            Assert.Contains("Sent Successfully", output);

            // With Camera denied, the app shows the permission message and the light sensor prints
            // nothing, so nothing was flashed.
            var denied = Run("Camera", Vertex.Concat(new[] { "type PIN 123", "tap Start Programming", "wait 1", "tap Send", "wait 2" }).ToArray());
            Assert.Contains("Can not access camera. Please review Smooth Path application permissions.", Phone.LastScreen(denied));
            Assert.DoesNotContain("[light sensor]", denied);
        }

        [Fact]
        public void ASavedProfileIsPickedOnTheProfilesTabAndSent()
        {
            // Saves a profile named Night with a 5 min. delay, goes back to the start, then picks
            // Night on the Profiles tab and sends it.
            var output = Run("", Vertex.Concat(new[] { "type PIN 123", "tap On-Off Delay", "tap 10 min.", "tap 5 min.",
                "tap Start Programming", "wait 1", "tap Save Profile", "wait 2", "type Name Night", "tap Save New Profile", "wait 1",
                "tap Finished", "wait 1", "tap VERTEX Series", "wait 2", "tap Profiles", "wait 2", "tap Night", "wait 2",
                "tap Start Programming", "wait 1", "tap Send", "wait 12" }).ToArray());
            Assert.Contains("Night\n  Switch Profile\n  On-Off Delay\n  5 min.", At(output, "tap Start Programming"));
            // A profile with a single setting is sent bare after the unlock, without a group
            // header.
            Assert.Contains("[light sensor] bytes: 0x55 0xF0 0x0F 0x00 0x7B 0x04 0xFB 0x02 0xFD\n", output);
        }

        [Fact]
        public void FactoryResetSendsSyncUnlockAndTheResetValue()
        {
            var output = Run("", Vertex.Concat(new[] { "tap Factory Reset", "wait 1", "type PIN 123", "tap Start Programming", "wait 1", "tap Send", "wait 12" }).ToArray());
            // After the unlock with PIN 123 come the same reset bytes that GenerateVLPFactoryReset
            // produces.
            Assert.Contains("[light sensor] bytes: 0x55 0xF0 0x0F 0x00 0x7B 0x00 0xFF 0x02 0xFD\n", output);
            Assert.Contains("Sent Successfully", output);
        }

        [Fact]
        public void TryVlpAsksForThePinSendsTheCurtsyAndLeadsToTheSettings()
        {
            // A two-digit PIN is rejected first; with PIN 123 the curtsy is flashed, and Stop then
            // leads to the Settings page.
            var output = Run("", "wait 2", "tap Sign in", "wait 3", "tap HALEON / LSX Series", "wait 1", "tap Click here", "wait 2",
                "tap try VLP", "wait 1", "tap Try VLP", "type PIN 12", "tap OK", "tap Ok", "tap Try VLP", "type PIN 123", "tap OK", "wait 12", "tap Stop", "wait 2");
            Assert.Contains("Pin number is too short.", At(output, "tap Ok"));
            // These bytes are the unlock with PIN 123 followed by the same tail that
            // GenerateVLPCurtsyCommand produces.
            Assert.Contains("[light sensor] bytes: 0x55 0xF0 0x0F 0x00 0x7B 0x00 0xFF 0x00 0xFF\n", output);
            Assert.Contains("/ Settings ==", Phone.LastScreen(output));
            Assert.Contains("Security Access", Phone.LastScreen(output));
        }
    }

    [CollectionDefinition("Light", DisableParallelization = true)]
    public class LightCollection { }
}
