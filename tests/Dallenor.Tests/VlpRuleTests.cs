/*
 * Checks how VLP settings become bytes: foot-candle conversions, per-setting parameter commands,
 * set-point commands built from a profile, and that closing the camera stops a send. Hex joins the
 * data of every command into one upper-case hex string for comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dallenor.Camera;
using Dallenor.Exceptions;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Xunit;

namespace Dallenor.Tests;

public class VlpRuleTests
{
    static string Hex(IEnumerable<VLPCommand> c) => Convert.ToHexString(c.SelectMany(x => x.Data).ToArray());

    /// <summary>
    /// The expected bytes rise with the input, from 1 for 0.05 to 200 for 5000.
    /// </summary>
    [Theory]
    [InlineData(0.05f, 1)]
    [InlineData(2.34f, 23)]
    [InlineData(150f, 195)]
    [InlineData(5000f, 200)]
    public void FootCandlesMapToOneByteInThreeBands(float fc, byte value) => Assert.Equal(value, ProtocolValues.ConvertFootCandleToVLPTransmittableByte(fc));

    [Theory]
    [InlineData(256, 14)]
    [InlineData(5, 0)]
    public void GdhSendsTheTableIndexAndZeroForUnlisted(double fc, byte value) => Assert.Equal(value, ProtocolValues.ConvertGDHFootCandleToVLPTransmittableByte(fc));

    static readonly VLPCommandFactory F = new();
    /// <summary>
    /// Each expected string holds two byte pairs, and in each pair a byte is followed by its ones'
    /// complement, as 04 then FB. The pairs differ by setting and by value.
    /// </summary>
    public static TheoryData<VLPCommand, string> Parameters => new() {
        { F.CreateOccupancyTimeDelayCommand(new TimeDelay(1, 3, 0)), "04FB03FC" },
        { F.CreateDimToOffDelayCommand(new TimeDelay(1, 3, 0)), "0AF503FC" },
        { F.CreateSetOnModeCommand(new OnMode(9, 2, "x")), "0BF402FD" },
        { F.CreateTestModeDisableCommand(), "02FD01FE" },
    };

    [Theory]
    [MemberData(nameof(Parameters))]
    public void EachSettingHasItsParameterNumber(VLPCommand command, string hex) => Assert.Equal(hex, Convert.ToHexString(command.Data));

    [Theory]
    [InlineData(false, "55F20D02FD01FE6A9507F828D7")]
    [InlineData(true, "55F20D02FD0CF305FA0DF203FC")]
    public void SetPointsUseTheLinearOrTheGdhEncoding(bool gdh, string hex)
    {
        // The first sensor with or without GDH decides the encoding. Both expected strings share
        // their first five bytes and differ after them.
        var profile = new Profile { Sensor = SensorsData.Instance.Sensors.First(s => s.IsGDH == gdh), CalibrationFc = 16, CalibrationFcDarkness = 4 };
        Assert.Equal(hex, Hex(CommandGenerator.GenerateVLPCommands(profile)));
    }

    [Theory]
    [InlineData(PhotoCellMode.Disabled, CalibrationMode.Manual, 16.0, "5506F900FF")]
    [InlineData(null, CalibrationMode.Auto, 16.0, "5500FF01FE")]
    [InlineData(null, CalibrationMode.Manual, null, "55")]
    public void SetPointsGoOnlyInManualWithPhotocellOnAndADaylightValue(PhotoCellMode? cell, CalibrationMode mode, double? fc, string hex)
    {
        // Only the photocell mode, calibration mode and daylight value vary here; the manual case
        // with no daylight value expects just 55.
        var profile = new Profile { PhotoCellMode = cell, CalibrationMode = mode, CalibrationFc = fc, CalibrationFcDarkness = 4 };
        Assert.Equal(hex, Hex(CommandGenerator.GenerateVLPCommands(profile)));
    }

    class ClosingCamera : ICamera
    {
        public CameraHelper Helper;
        public int Ons, Offs;
        public bool Open() => true;
        public void Close() { }
        /// <summary>
        /// Closes the helper from inside the first flash-on, so the send meets the close before its
        /// next toggle.
        /// </summary>
        public void TurnFlashLightOn() { Ons++; Helper.Close(); }
        public void TurnFlashLightOff() => Offs++;
    }

    [Fact]
    public async Task ClosingTheCameraMidSendStopsBeforeTheNextToggle()
    {
        var camera = new ClosingCamera();
        camera.Helper = new CameraHelper(camera);
        camera.Helper.Open();
        await Assert.ThrowsAsync<CameraClosedException>(() => new LightDataSender(camera.Helper).SendAsync(new() { 1, 1, 1, 1 }));
        // One flash-on and no flash-off means the sender threw before the following off.
        Assert.Equal((1, 0), (camera.Ons, camera.Offs));
    }
}
