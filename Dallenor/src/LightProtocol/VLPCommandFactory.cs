using System.Collections.Generic;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;

namespace Dallenor.LightProtocol {
    /// <summary>
    /// Every VLP setting is a four-byte command of a parameter number and one value byte. Parameter
    /// 0 is shared by curtsy, factory reset and automatic calibration, which differ only in value.
    /// </summary>
    public class VLPCommandFactory : ICommandFactory<VLPCommand> {
        #region Commands for sensor with GDH54 chip (UDSW, IDSW)

        ///new command for setting dim/hold parameter for each sensor. 
		///pass in value of -1000 for werever you would pass in -1 in the BLE mobile app. This value was chosen because the pass-in array of fc values has -1 as index 0.
        public VLPCommand CreateGDHDaylightSetPoint(double value){
            return new VLPFourByteCommand(12, ProtocolValues.ConvertGDHFootCandleToVLPTransmittableByte(value));
        }
        
        public VLPCommand CreateGDHDarknessSetPoint(double value){
            return new VLPFourByteCommand(13, ProtocolValues.ConvertGDHFootCandleToVLPTransmittableByte(value));
        }

        #endregion

        public VLPCommand CreateFactoryResetCommand() {
			return new VLPFourByteCommand(0, ProtocolValues.VLP_RESTORE_DEFAULT_PARAMETERS_VALUE);
        }

        public VLPCommand CreateCurtsyCommand() {
            return new VLPFourByteCommand(0, ProtocolValues.CURSTY_COMMAND_VALUE);
        }

        /// Set the desired lux level to be used
        public VLPCommand CreateDarknessSetpointCommand(float fc) {
			return new VLPFourByteCommand(7, ProtocolValues.ConvertFootCandleToVLPTransmittableByte(fc));
        }

        /// Set the time to be spent at low dim level before turning off
        public VLPCommand CreateDimToOffDelayCommand(TimeDelay timeDelay) {
            return new VLPFourByteCommand(10, timeDelay.ProtocolValue);
        }

        /// Set the time the sensor should turn on for when it detects occupancy
        public VLPCommand CreateOccupancyTimeDelayCommand(TimeDelay timeDelay) {
            return new VLPFourByteCommand(4, timeDelay.ProtocolValue);
        }
        
        /// Turn photocell on and off, passing it a 0 or 1
		public VLPCommand CreatePhotocellModeCommand(PhotoCellMode photoCellMode) {
            return new VLPFourByteCommand(6, ProtocolValues.ConvertPhotoCellMode(photoCellMode));
        }

        /// Set the on mode of the sensor
        public VLPCommand CreateSetOnModeCommand(OnMode onMode) {
            return new VLPFourByteCommand(11, (byte) onMode.ProtocolValue);
        }

        /// Sets the sensor into automatic calibration mode
        public VLPCommand CreateStartAutomaticCalibrationCommand() {
            return new VLPFourByteCommand(0, ProtocolValues.START_AUTOMATIC_CALIBRATION_VALUE);
        }

        /// Take the sensor out of test mode
        public VLPCommand CreateTestModeDisableCommand() {
            return new VLPFourByteCommand(2, ProtocolValues.EXIT_TEST_MODE_VALUE);
        }

        /// put the sensor into test mode
        public VLPCommand CreateTestModeEnableCommand() {
            return new VLPFourByteCommand(2, ProtocolValues.ENTER_TEST_MODE_VALUE);
        }

        /// Unlock the sensor. The sensor will only listen if it has been unlocked
        public VLPCommand CreateUnlockCommand(string pinCode) {
            // short.Parse throws on a non-numeric PIN or one outside the 16-bit signed range.
            return new VLPUnlockCommand(short.Parse(pinCode));
        }

        public VLPCommand CreateLockCommand(string pinCode) {
            return new VLPLockCommand(short.Parse(pinCode));
        }

        /// Set the set point for the current fc calibration, only to be used in manual mode
        public VLPCommand CreateWriteSetPointCommand(float calibrationFc) {
            return new VLPFourByteCommand (1, ProtocolValues.ConvertFootCandleToVLPTransmittableByte (calibrationFc));
        }

		/// <summary>
		/// High comes before low in the list. Either value may be null and is then skipped.
		/// </summary>
		public List<VLPCommand> CreateMaxAndLowDimLevelCommands(int? trimHigh, int? trimLow) {
			var result = new List<VLPCommand>();
            if (trimHigh != null) {
				result.Add(CreateMaxDimLevelCommand(trimHigh.Value));
			}
			if (trimLow != null) {
				result.Add(CreateMinDimLevelCommand(trimLow.Value));
			}
            return result;
		}

		private VLPCommand CreateMaxDimLevelCommand(int trimHigh) {
			// Max trim is parameter 9 and min trim is parameter 8, both in tens of percent.
			return new VLPFourByteCommand(9, ProtocolValues.ConvertToDimLevel(trimHigh));
		}

		private VLPCommand CreateMinDimLevelCommand(int trimLow) {
			return new VLPFourByteCommand(8, ProtocolValues.ConvertToDimLevel(trimLow));
		}
    }
}
