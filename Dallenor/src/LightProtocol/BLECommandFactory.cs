/*
 * Turns each device operation into a BLE command, either by pairing a BLEProfile characteristic
 * with a payload or by returning a dedicated command subclass (unsupported, unlock-and-encrypt,
 * set trim). The payload comes from the argument, a converter in ProtocolValues or a fixed
 * protocol constant. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using Dallenor.Bluetooth;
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
            // The name is sent as UTF-8 bytes, so the payload length can exceed the character
            // count: "é" becomes two bytes. An empty name gives an empty payload, and a null name
            // makes GetBytes throw.
            return new BLECommand(BLEProfile.CHARACTERISTIC_DEVICE_NAME_WRITABLE, Encoding.UTF8.GetBytes(name));
        }

        public BLECommand CreateGDHDaylightSetPoint(double value)
        {
            // The value argument is ignored, as it is in the darkness variant below.
            return new BLEUnsupportedCommand();
        }

        public BLECommand CreateGDHDarknessSetPoint(double value)
        {
            return new BLEUnsupportedCommand();
        }

        public BLECommand CreateFactoryResetCommand()
        {
            return new BLECommand(BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_RESTORE_DEFAULT_PARAMETERS, ProtocolValues.BLE_RESTORE_DEFAULT_PARAMETERS_VALUE);
        }

        public BLECommand CreateCurtsyCommand()
        {
            return new BLECommand(BLEProfile.CHARACTERISTIC_IDENTIFICATION_MODE_UUID, (byte)1);
        }

        public BLECommand CreateDarknessSetpointCommand(float fc)
        {
            // The darkness value goes to set point 2. CreateWriteSetPointCommand writes set point
            // 1 with the same foot-candle conversion.
            return new BLECommand(BLEProfile.CHARACTERISTIC_PHOTOCELL_SET_POINT_2_UUID, ProtocolValues.ConvertFootCandleToVLPTransmittableByte(fc));
        }

        public BLECommand CreateDimToOffDelayCommand(TimeDelay timeDelay)
        {
            // The byte written is the delay's ProtocolValue, not its Id. For the dim-to-off
            // "never" entry, with id 10, the value 0 is sent.
            return new BLECommand(BLEProfile.CHARACTERISTIC_DIM_TO_OFF_TIME_UUID, timeDelay.ProtocolValue);
        }

        public BLECommand CreateOccupancyTimeDelayCommand(TimeDelay timeDelay)
        {
            // Occupancy delays use the same ProtocolValue rule, which runs 0 to 12 in list order.
            return new BLECommand(BLEProfile.CHARACTERISTIC_OCCUPANCY_TIME_DELAY_UUID, timeDelay.ProtocolValue);
        }

        public BLECommand CreatePhotocellModeCommand(PhotoCellMode photoCellMode)
        {
            return new BLECommand(BLEProfile.CHARACTERISTIC_PHOTOCELL_MODE_UUID, ProtocolValues.ConvertPhotoCellMode(photoCellMode));
        }

        public BLECommand CreateSetOnModeCommand(OnMode onMode)
        {
            // The cast keeps only the low 8 bits of ProtocolValue. The listed on modes use 0 and
            // 1.
            return new BLECommand(BLEProfile.CHARACTERISTIC_ON_MODE_UUID, (byte)onMode.ProtocolValue);
        }

        public BLECommand CreateStartAutomaticCalibrationCommand()
        {
            return new BLECommand(BLEProfile.CHARACTERISTIC_AUTO_SET_POINT_UUID, ProtocolValues.START_AUTOMATIC_CALIBRATION_VALUE);
        }

        public BLECommand CreateTestModeDisableCommand()
        {
            return new BLECommand(BLEProfile.CHARACTERISTIC_TEST_MODE_UUID, ProtocolValues.EXIT_TEST_MODE_VALUE);
        }

        /// <summary>
        /// Enable and disable share one characteristic; only the written value differs.
        /// </summary>
        public BLECommand CreateTestModeEnableCommand()
        {
            return new BLECommand(BLEProfile.CHARACTERISTIC_TEST_MODE_UUID, ProtocolValues.ENTER_TEST_MODE_VALUE);
        }

        public BLECommand CreateUnlockCommand(String pinCode)
        {
            // The PIN is passed unchanged to the command object, which builds its own
            // characteristic and payload.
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
            return new BLECommand(BLEProfile.CHARACTERISTIC_PHOTOCELL_SET_POINT_1_UUID, ProtocolValues.ConvertFootCandleToVLPTransmittableByte(calibrationFc));
        }

        /// <summary>
        /// Both trim levels go out together in one command, even though the method returns a list.
        /// </summary>
        public List<BLECommand> CreateMaxAndLowDimLevelCommands(int? trimHigh, int? trimLow)
        {
            var result = new List<BLECommand>();
            // A null trim value is passed through as null to BLESetTrimCommand.
            result.Add(new BLESetTrimCommand(trimHigh, trimLow));
            return result;
        }
    }
}
