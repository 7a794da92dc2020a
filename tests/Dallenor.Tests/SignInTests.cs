using System.Collections.Generic;
using Xunit;

namespace Dallenor.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInOpensTheMainPage()
        {
            using var backend = new Phone.Backend();
            var screen = Phone.Run(Phone.NewDataFolder(), backend.Url, new Dictionary<string, string> { ["DALLENOR_ACCOUNT"] = "alice" },
                "wait 2", "tap Sign in", "wait 3");
            Assert.Contains("Start VLP Programming", screen);
        }
    }
}
