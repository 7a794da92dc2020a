/*
 * Checks Bluetooth rules with hand-made fakes: which advertisements count as fixtures and how
 * their names are derived, the new firmware name format, the order of trim writes, how often a
 * failing command is retried, and how the timeout helper treats a failed task.
 * SendCommandsConnection is reached only by reflection, through its type name, its two-argument
 * constructor and its Execute and IsError members, so a rename there breaks this test only at run
 * time. The class belongs to the "Phone" collection, so it does not run in parallel with the other
 * tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Dallenor.Bluetooth;
using Dallenor.Exceptions;
using Dallenor.LightProtocol.Commands;
using Plugin.BLE.Abstractions;
using Xamarin.Forms.Internals;
using Xunit;

namespace Dallenor.Tests;

[Collection("Phone")]
public class BleRuleTests
{
    /// <summary>
    /// Traced cases: "sensorswitch65535" with no records is kept as its own original name, with no
    /// custom name and no renaming; SmartHub names are refused; with exactly our header, the
    /// complete local name "Lobby-12345" becomes the custom name and "SensorSwitch12345" the
    /// original; a header followed by an extra byte is refused, and so is an empty device name.
    /// </summary>
    [Theory]
    [InlineData("sensorswitch65535", 0, null, "sensorswitch65535||False")]
    [InlineData("SmartHub65536", 0, null, null)]
    [InlineData("SmartHub1234", 0, null, null)]
    [InlineData("Any", 1, "Lobby-12345", "SensorSwitch12345|Lobby-12345|True")]
    [InlineData("Lobby", 1, null, "Lobby|Lobby|True")]
    [InlineData("Lobby-12345", 2, null, null)] // header plus a trailing byte
    [InlineData("", 1, "Lobby-12345", null)]
    public void OnlyOurHeaderOrAFactoryNameIsAccepted(string name, int header, string localName, string expected)
    {
        List<AdvertisementRecord> records = new();
        // header counts bytes: 1 means exactly BLEProfile's manufacturer data, and 2 adds one zero
        // byte after it.
        if (header > 0)
            records.Add(new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData,
                BLEProfile.ADVERTISEMENT_MANUFACTURER_SPECIFIC_DATA.Concat(new byte[header - 1]).ToArray()));
        if (localName != null)
            records.Add(new AdvertisementRecord(AdvertisementRecordType.CompleteLocalName, Encoding.UTF8.GetBytes(localName)));
        var info = BLEProfile.GetDeviceInfo(name, records);
        // Joining the three fields into one string lets a single Assert.Equal cover both the null
        // result and every field.
        Assert.Equal(expected, info == null ? null : $"{info.OriginalName}|{info.CustomName}|{info.IsNameChangingSupported}");
    }

    // The custom part is cut to 11 characters and keeps the digits after a dash; "SensorSwitch" is the original name.
    [Theory]
    [InlineData("SensorSwitch00042", "ConferenceRoomA", "ConferenceR-00042")]
    [InlineData("SensorSwitch00107", "SensorSwitch", "SensorSwitch00107")]
    [InlineData("Lobby", "Hall", "Hall")]
    public void ANewFirmwareNameKeepsTheFixtureDigits(string previousName, string name, string expected)
    {
        // A previous name with no digits, such as "Lobby", gives the new name exactly as typed.
        Assert.Equal(expected, BLEProfile.FormatNewFirmwareName(previousName, name));
    }

    /// <summary>
    /// A fake characteristic that logs each write as its Name followed by the first byte written,
    /// and that reads back the fixed level it was given; Value is null and handlers added to
    /// ValueUpdated are dropped.
    /// </summary>
    class Trim : ICharacteristic
    {
        public Trim(string uuid, string name, byte level, List<string> log) { Uuid = uuid; Name = name; this.level = level; this.log = log; }
        readonly byte level; readonly List<string> log;
        public string Uuid { get; }
        public string Name { get; }
        public byte[] Value => null;
        public event ValueUpdatedEvent ValueUpdated { add { } remove { } }
        public Task<bool> WriteAsync(byte[] data) { log.Add(Name + data[0]); return Task.FromResult(true); }
        public Task<byte[]> ReadAsync() => Task.FromResult(new[] { level });
        public Task StartUpdatesAsync() => Task.CompletedTask;
        public Task StopUpdatesAsync() => Task.CompletedTask;
    }

    // The sensor holds high 50 %, low 20 %; no write may leave low above high.
    [Theory]
    [InlineData(95, 60, "H9 L6")] // percent truncates to tens
    [InlineData(40, 10, "L1 H4")]
    [InlineData(10, null, "L1 H1")]
    [InlineData(80, null, "H8")]
    [InlineData(null, 70, "H7 L7")]
    [InlineData(null, 30, "L3")]
    public async Task TrimsAreWrittenInTheOrderThatKeepsLowUnderHigh(int? high, int? low, string expected)
    {
        List<string> log = new();
        // Each fake carries the UUID of one limit; their read levels 5 and 2 give the current high
        // and low in tens of percent.
        var characteristics = new List<ICharacteristic> { new Trim(BLEProfile.CHARACTERISTIC_RANGE_MAX_UUID, "H", 5, log),
            new Trim(BLEProfile.CHARACTERISTIC_DIMMING_RANGE_MIN_UUID, "L", 2, log) };
        // A null connection is passed, so the command has to work from the characteristic list
        // alone. Raising high to 95 writes high first, and lowering it to 40 writes low first. The
        // side left out is also written when the other would cross it: high 10 alone first brings
        // low down to 1, and low 70 alone first brings high up to 7.
        Assert.True(await new BLESetTrimCommand(high, low).WriteAsync(null, characteristics));
        Assert.Equal(expected, string.Join(" ", log));
    }

    /// <summary>
    /// A fake device that is also its own service: every connect succeeds and is counted, and no
    /// characteristics are offered.
    /// </summary>
    class Device : IDevice, IBluetoothService
    {
        public int Connects;
        public string Name => "SmartHub00001";
        public string DisplayName { get; set; }
        public double Rssi => 0;
        public bool IsNameChangingSupported => false;
        public Task<bool> ConnectAsync() { Connects++; return Task.FromResult(true); }
        public Task DisconnectAsync() => Task.CompletedTask;
        public Task<IBluetoothService> GetServiceAsync(string uuid) => Task.FromResult<IBluetoothService>(this);
        public Task<List<ICharacteristic>> GetCharacteristicsAsync(Connection c) => Task.FromResult(new List<ICharacteristic>());
    }

    /// <summary>
    /// A command whose every write throws the given exception, so each attempt fails in the same
    /// way.
    /// </summary>
    class Failing : BLECommand
    {
        readonly Exception error;
        public Failing(Exception error) : base("x", 0) { this.error = error; }
        public override Task<bool> WriteAsync(Connection c, List<ICharacteristic> cs) => throw error;
    }

    // Errors are reported on the UI thread; without Forms.Init this stands in and runs them at once.
    public class MainThread : DispatchProxy
    {
        /// <summary>
        /// Only BeginInvokeOnMainThread does anything, running its action at once on the calling
        /// thread; every other member returns null.
        /// </summary>
        protected override object Invoke(MethodInfo m, object[] args) { if (m.Name == "BeginInvokeOnMainThread") ((Action)args[0])(); return null; }
    }

    [Theory]
    [InlineData(false, 3)]
    [InlineData(true, 1)]
    public async Task FailuresAreRetriedThreeTimesButAWrongPasswordIsNot(bool wrongPassword, int attempts)
    {
        // The proxy is installed only when reading PlatformServices throws; services that are
        // already set are left as they are.
        try { _ = Xamarin.Forms.Device.PlatformServices; }
        catch (InvalidOperationException) { Xamarin.Forms.Device.PlatformServices = DispatchProxy.Create<IPlatformServices, MainThread>(); }
        var device = new Device();
        var type = typeof(BLEProfile).Assembly.GetType("Dallenor.Bluetooth.SendCommandsConnection");
        // The error callback does nothing, so the test observes only the result, the count of
        // connects and IsError.
        var connection = Activator.CreateInstance(type, device, (ErrorCallback<IDevice>)((d, e) => { }));
        var commands = new List<BLECommand> { new Failing(wrongPassword ? new BLEWrongPasswordException() : new Exception()) };
        // Execute is chosen by its List<BLECommand> parameter and awaited as Task<object>; the
        // failed command yields null.
        Assert.Null(await (Task<object>)type.GetMethod("Execute", new[] { commands.GetType() }).Invoke(connection, new object[] { commands }));
        // A plain exception is tried three times, reconnecting each time, while
        // BLEWrongPasswordException stops after the first connect.
        Assert.Equal(attempts, device.Connects);
        Assert.True((bool)type.GetProperty("IsError").GetValue(connection));
    }

    /// <summary>A read, write or connect that fails before its timeout counts as no result.</summary>
    [Fact]
    public async Task AFailedTaskWithinTheTimeoutGivesNoResult()
    {
        Assert.Null(await Dallenor.Utils.TaskUtils.TaskWithTimeout(Task.FromException(new Exception("lost")), 5000));
        // A task that has already completed comes back as the very same task instance.
        Assert.Same(Task.CompletedTask, await Dallenor.Utils.TaskUtils.TaskWithTimeout(Task.CompletedTask, 5000));
    }
}
