using System;
using Dallenor.Models;

namespace Dallenor.LightProtocol {
    public static class ProtocolValues {

        public static readonly int DARKNES_DAYLIGHT_SET_POINT_SET_NOW = -1000;
        public static byte CURSTY_COMMAND_VALUE= 0;
        public static byte ENTER_TEST_MODE_VALUE = 0;
        public static byte EXIT_TEST_MODE_VALUE = 1;

        public static byte START_AUTOMATIC_CALIBRATION_VALUE = 1;

        /// Toggle test mode.
        public static byte TOGGLE_TEST_MODE_COMMAND = 2;

        public static byte BLE_RESTORE_DEFAULT_PARAMETERS_VALUE = 1;
        public static byte VLP_RESTORE_DEFAULT_PARAMETERS_VALUE = 2;

        /// <summary>
        /// Integer division by ten truncates, e.g. 85% becomes level 8.
        /// </summary>
        public static byte ConvertToDimLevel(int dimPercentage) {
			return (byte)(dimPercentage / 10);
		}

        public static int ConvertFromDimLevel(byte[] value)  {
            if (value == null || value.Length == 0) {
                return 0;
            }
            // Inverse of ConvertToDimLevel. Level 8 gives 80, so the truncated digit is lost.
            // Empty or null input reads as 0.
            return value[0] * 10;
        }

        public static byte ConvertPhotoCellMode (PhotoCellMode mode) {
			return (byte)mode;
		}
				
		/// <summary>
		/// converts desired foot candle setting (0.1 to 200) to transmittable value (1 to 200), 1 given when value was at most 0.1.
		/// </summary>
		/// <returns>The foot candle to VLPTransmittable byte.</returns>
		/// <param name="footCandle">Foot candle.</param>
		public static byte ConvertFootCandleToVLPTransmittableByte(float footCandle){
			// Examples: 0.05 gives 1, 2.34 gives 23, 50 gives 140, 150 gives 195, and anything at
			// 1100 or above is capped at 200.
			if (footCandle <= 0.1) {
				return 1;
			}else if (footCandle < 10f) {
				return (byte) Math.Round (footCandle * 10f);
			}else if (footCandle <= 100f) {
				return (byte)(100f + footCandle - 10f);
			}else{
				return (byte) Math.Min (200, 190f + (footCandle-100f)/10f);
			}
		}

		/// <summary>
		/// Converts desired foot candle setting (given values below) to transmittable value. 0 given when value was different
		/// </summary>
		/// <returns>The FootCandle to VLPTransmittable byte.</returns>
		/// <param name="footCandle">Desired FC value.</param>
		public static byte ConvertGDHFootCandleToVLPTransmittableByte(double footCandle){
			// The index in this table is the byte sent. The SET_NOW marker maps to 0, which is
			// also what any unlisted value returns, and only an exact match counts.
			double[] allowableFc = new double[] {DARKNES_DAYLIGHT_SET_POINT_SET_NOW, 0.1, 1, 4, 8, 16, 24, 32, 48, 64, 80, 96, 128, 192, 256};
			for (int i=0; i<allowableFc.Length; i++) {
				if (allowableFc[i] == footCandle) {
					return (byte)i;
				}
			}
			return 0;
		}
    }
}
