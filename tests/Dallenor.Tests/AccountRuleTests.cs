/*
 * Checks account and version rules and one sign-in flow. A User's token counts as expired by its
 * expiry instant, whatever UTC offset that instant is written with. A server Version compares app
 * version strings part by part as numbers and API versions by plain size. A simulated phone, run
 * twice on one data folder against a local backend, shows that a second account signing in no
 * longer sees the first account's saved profiles.
 */
using System;
using Dallenor.Models;
using Xunit;

namespace Dallenor.Tests;

public class AccountRuleTests
{
    [Theory]
    [InlineData(-30, 14, true)]
    [InlineData(30, -12, false)]
    [InlineData(null, 0, false)]
    public void TokenExpiresOnceItsUtcTimeHasPassed(int? minutes, int offsetHours, bool expired)
    {
        // Shifting the offset changes only the clock time written, not the instant. An expiry 30
        // minutes ahead shown at UTC-12 still counts as not expired, one 30 minutes back at UTC+14
        // counts as expired, and a null expiry never expires.
        DateTimeOffset? expires = minutes == null ? null : DateTimeOffset.UtcNow.AddMinutes(minutes.Value).ToOffset(TimeSpan.FromHours(offsetHours));
        Assert.Equal(expired, new User("id", "name", "token", expires).TokenExpired);
    }

    /// <summary>
    /// Cases: "1.10" beats "1.9", so parts compare as numbers and not as text; "1.2.1" beats "1.2",
    /// but "1.2" does not beat "1.2.0"; a null on either side and a part that is not a number such
    /// as "beta" give false.
    /// </summary>
    [Theory]
    [InlineData("1.2", "1.2.0", false)]
    [InlineData("1.2.1", "1.2", true)]
    [InlineData("1.10", "1.9", true)]
    [InlineData("1.9", "1.10", false)]
    [InlineData(null, "1.0", false)]
    [InlineData("2.0", null, false)]
    [InlineData("1.2.beta", "1.2", false)]
    public void AppVersionIsComparedNumericallyPartByPart(string server, string current, bool newer) =>
        Assert.Equal(newer, new Dallenor.Models.Version { appVersion = server }.IsApplicationVersionNewer(current));

    /// <summary>
    /// Against a current API version of 1, only 2 is newer; an equal 1 is not.
    /// </summary>
    [Theory]
    [InlineData(2, true)]
    [InlineData(1, false)]
    public void ApiVersionIsNewerOnlyWhenGreater(int server, bool newer) =>
        Assert.Equal(newer, new Dallenor.Models.Version { apiVersion = server }.IsApiVersionNewer(1));

    [Fact]
    public void AnotherUserSigningInClearsTheLocalDatabase()
    {
        // One backend serves both runs, and both runs share one data folder, so the second run
        // starts from whatever the first left in the local database.
        using var backend = new Phone.Backend();
        SignInTests.AddProfile(backend, "alice", "Hallway");
        var phone = Phone.NewDataFolder();
        // As alice, the profile Hallway is shown under Saved Profiles, which proves it reached
        // local storage before the second account arrives.
        Assert.Contains("Hallway", Phone.Run(phone, backend.Url, Phone.As("alice"), "wait 2", "tap Sign in", "wait 3", "tap menu", "tap Saved Profiles", "wait 3"));
        var screen = Phone.Run(phone, backend.Url, Phone.As("demo"), "wait 3", "tap menu", "tap My Account", "wait 2",
            "tap Reset Password", "wait 2", "tap menu", "tap Saved Profiles", "wait 3");
        // The demo account's own name is shown while alice's Hallway is gone from Saved Profiles.
        Assert.Contains("Dana Demo", screen);
        Assert.DoesNotContain("Hallway", screen);
    }
}
