using System;
using System.IO;
using AndroidHost;
using Xunit;

namespace Dallenor.Tests
{
    /// <summary>
    /// The program started the way the host starts it: the launcher activity (SplashActivity), then
    /// MainActivity, then App, on the Android stand-in.
    /// </summary>
    [Collection("Phone")]
    public class StartTests
    {
        [Fact]
        public void StartReachesTheLoginLandingPage()
        {
            var host = Host.Start(Path.Combine(Path.GetTempPath(), "dallenor-start-" + Guid.NewGuid().ToString("N")));

            var screen = host.WaitFor("[ Sign in ]");
            Assert.Contains("[ Sign in ]", screen);
            Assert.Contains("[ Sign up ]", screen);
            Assert.Contains("[ Support ]", screen);

            host.Tap("Support");
            Assert.Contains("Privacy Policy", host.WaitFor("Privacy Policy"));
        }
    }
}
