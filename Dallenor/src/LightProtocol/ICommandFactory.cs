/*
 * Generic factory for sensor configuration commands. The type parameter T lets one set of
 * settings, such as set points, lock, test mode, delays, trim, photocell and on mode, produce any
 * command type.
 */
using System.Collections.Generic;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;

namespace Dallenor.LightProtocol
{
    interface ICommandFactory<T>
    {
        T CreateGDHDaylightSetPoint(double value);
        T CreateGDHDarknessSetPoint(double value);
        T CreateFactoryResetCommand();
        T CreateCurtsyCommand();
        /// <summary>
        /// Lock and unlock both take the PIN code as a string.
        /// </summary>
        T CreateUnlockCommand(string pinCode);
        T CreateLockCommand(string pinCode);
        T CreateTestModeDisableCommand();
        T CreateTestModeEnableCommand();
        T CreateStartAutomaticCalibrationCommand();
        T CreateOccupancyTimeDelayCommand(TimeDelay timeDelay);
        /// <summary>
        /// Returns a list rather than one command, and both trim levels are nullable.
        /// </summary>
        List<T> CreateMaxAndLowDimLevelCommands(int? trimHigh, int? trimLow);
        T CreateDimToOffDelayCommand(TimeDelay timeDelay);
        T CreatePhotocellModeCommand(PhotoCellMode photoCellMode);
        T CreateWriteSetPointCommand(float calibrationFc);
        T CreateDarknessSetpointCommand(float calibrationFcDarkness);
        T CreateSetOnModeCommand(OnMode onMode);
    }
}
