using System;
using System.Collections.Generic;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using System.Text;

namespace Dallenor.LightProtocol
{
    /// <summary>
    /// Each command pairs a GATT characteristic UUID with a payload. The GDH set point commands
    /// have no BLE form and return unsupported commands.
    /// </summary>
    public class BLECommandFactory : ICommandFactory<BLECommand>
    {
        public BLECommand CreateChangeDeviceName(String name)
        {
            return new BLECommand("58feaad1-d0b0-4585-8cb8-6a09031cce2d", Encoding.UTF8.GetBytes(name));
        }

        public BLECommand CreateGDHDaylightSetPoint(double value)
        {
            return new BLEUnsupportedCommand();
        }

        public BLECommand CreateGDHDarknessSetPoint(double value)
        {
            return new BLEUnsupportedCommand();
        }

        public BLECommand CreateFactoryResetCommand()
        {
            return new BLECommand("7104e873-7686-466d-a0d1-127a092f410c", ProtocolValues.BLE_RESTORE_DEFAULT_PARAMETERS_VALUE);
        }

        public BLECommand CreateCurtsyCommand()
        {
            return new BLECommand("7104d4b9-7686-466d-a0d1-127a092f410c", (byte)1);
        }

        public BLECommand CreateDarknessSetpointCommand(float fc)
        {
            return new BLECommand("7104e8f1-7686-466d-a0d1-127a092f410c", ProtocolValues.ConvertFootCandleToVLPTransmittableByte(fc));
        }

        public BLECommand CreateDimToOffDelayCommand(TimeDelay timeDelay)
        {
            return new BLECommand("7104f3a3-7686-466d-a0d1-127a092f410c", timeDelay.ProtocolValue);
        }

        public BLECommand CreateOccupancyTimeDelayCommand(TimeDelay timeDelay)
        {
            return new BLECommand("71041bbe-7686-466d-a0d1-127a092f410c", timeDelay.ProtocolValue);
        }

        public BLECommand CreatePhotocellModeCommand(PhotoCellMode photoCellMode)
        {
            return new BLECommand("710495a8-7686-466d-a0d1-127a092f410c", ProtocolValues.ConvertPhotoCellMode(photoCellMode));
        }

        public BLECommand CreateSetOnModeCommand(OnMode onMode)
        {
            return new BLECommand("71048df9-7686-466d-a0d1-127a092f410c", (byte)onMode.ProtocolValue);
        }

        public BLECommand CreateStartAutomaticCalibrationCommand()
        {
            return new BLECommand("7104fb5e-7686-466d-a0d1-127a092f410c", ProtocolValues.START_AUTOMATIC_CALIBRATION_VALUE);
        }

        public BLECommand CreateTestModeDisableCommand()
        {
            return new BLECommand("71047c4f-7686-466d-a0d1-127a092f410c", ProtocolValues.EXIT_TEST_MODE_VALUE);
        }

        /// <summary>
        /// Enable and disable share one characteristic; only the written value differs.
        /// </summary>
        public BLECommand CreateTestModeEnableCommand()
        {
            return new BLECommand("71047c4f-7686-466d-a0d1-127a092f410c", ProtocolValues.ENTER_TEST_MODE_VALUE);
        }

        public BLECommand CreateUnlockCommand(String pinCode)
        {
            return new BLEUnlockAndEncryptCommand(pinCode);
        }

        /// <summary>
        /// Locking sends the same unlock-and-encrypt command with the given PIN.
        /// </summary>
        public BLECommand CreateLockCommand(String pinCode)
        {
            return this.CreateUnlockCommand(pinCode);
        }

        public BLECommand CreateWriteSetPointCommand(float calibrationFc)
        {
            return new BLECommand("71048bec-7686-466d-a0d1-127a092f410c", ProtocolValues.ConvertFootCandleToVLPTransmittableByte(calibrationFc));
        }

        /// <summary>
        /// Both trim levels go out together in one command, even though the method returns a list.
        /// </summary>
        public List<BLECommand> CreateMaxAndLowDimLevelCommands(int? trimHigh, int? trimLow)
        {
            var result = new List<BLECommand>();
            result.Add(new BLESetTrimCommand(trimHigh, trimLow));
            return result;
        }
    }
}
