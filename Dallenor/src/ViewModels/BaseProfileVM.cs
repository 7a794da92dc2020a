/*
 * Read-only projection of a Profile for binding. The Is...Supported flags are true when the
 * profile carries the matching optional setting, value properties pass settings through, and the
 * photocell flags decide which calibration fields to show. Profile is settable and every property
 * reads it live, so a replaced profile shows on the next read.
 */
using Dallenor.Converters;
using Dallenor.Models;

namespace Dallenor.ViewModels
{
    public class BaseProfileVM
    {
        public BaseProfileVM(Profile profile)
        {
            Profile = profile;
        }

        /// <summary>
        /// Created on first use of a formatted calibration value and reused afterwards.
        /// </summary>
        private FcConverter _fcConverter;

        private FcConverter fcConverter 
        {
            get
            {
                if(_fcConverter == null)
                {
                    _fcConverter = new FcConverter();
                }

                return _fcConverter;
            }
        }

        public Profile Profile { get; set; }

        public bool IsOccupancyTimeDelaySupported => Profile.OccupancyTimeDelay != null;
        public bool IsDimmingAtLeastOneSupported => Profile.TrimHigh != null || Profile.TrimLow != null;
        public bool IsDimmingRangeLowSupported => Profile.TrimLow != null;
        public bool IsDimmingRangeHighSupported => Profile.TrimHigh != null;
        public bool IsDimmingRangeBothSupported => Profile.TrimHigh != null && Profile.TrimLow != null;
        public bool IsDimToOfDelaySupported => Profile.DimToOfDelay != null;
        public bool IsOnModeSupported => Profile.OnMode != null;
        public bool IsTestModeSupported => Profile.TestMode != null;

        public TimeDelay OccupancyTimeDelay => Profile.OccupancyTimeDelay;
        /// <summary>
        /// Missing trim values read as 0; check IsDimmingRangeHighSupported or
        /// IsDimmingRangeLowSupported to tell an absent value from a real zero.
        /// </summary>
        public double TrimHigh => Profile.TrimHigh ?? 0;
        public double TrimLow => Profile.TrimLow ?? 0;
        public TimeDelay DimToOfDelay => Profile.DimToOfDelay;
        public OnMode OnMode => Profile.OnMode;
        public TestMode TestMode => Profile.TestMode;

        public PhotoCellMode? PhotoCellMode => Profile.PhotoCellMode;

        /// <summary>
        /// True when a photocell mode or either calibration value is present, even without a mode.
        /// </summary>
        public bool IsAnyPhotoCellModesSelected => Profile.PhotoCellMode != null || Profile.CalibrationFc != null || Profile.CalibrationFcDarkness != null;

        public bool IsPhotoCellModeSelected => Profile.PhotoCellMode != null;
        public bool IsPhotoCellModeAndFcSelected => IsPhotoCellModeSelected && (Profile.CalibrationFc != null || Profile.CalibrationFcDarkness != null);
        /// <summary>
        /// Single and dual photocell sensors show CalibrationFc under different flags. A sensor
        /// with only set points 1 gets IsCalibrationFcSelected; one with both lists non-empty gets
        /// IsCalibrationDaylightFcSelected instead.
        /// </summary>
        public bool IsCalibrationFcSelected => !IsDualPhotoCellModeSupported && Profile.CalibrationFc != null;
        public bool IsCalibrationDaylightFcSelected => IsDualPhotoCellModeSupported && Profile.CalibrationFc != null;
        public bool IsCalibrationDarknessFcSelected => IsDualPhotoCellModeSupported && Profile.CalibrationFcDarkness != null;
        public bool IsCalibrationBothTimesSelected => Profile.CalibrationFc != null && Profile.CalibrationFcDarkness != null;
        /// <summary>
        /// A null list makes the comparison null, which counts as false, so both lists must exist
        /// and contain items.
        /// </summary>
        private bool IsDualPhotoCellModeSupported => Profile.Sensor.AvailablePhotoCellSetPoints1?.Count > 0 && Profile.Sensor.AvailablePhotoCellSetPoints2?.Count > 0;

        /// <summary>
        /// Null when no calibration value is set; otherwise formatted by the shared converter.
        /// </summary>
        public string CalibrationFcFormatted => Profile.CalibrationFc == null ? null : fcConverter.GetFormattedString(Profile.CalibrationFc.Value);
        public string CalibrationFcDarknessFormatted => Profile.CalibrationFcDarkness == null ? null : fcConverter.GetFormattedString(Profile.CalibrationFcDarkness.Value);

        public double? CalibrationFc => Profile.CalibrationFc;
        public double? CalibrationFcDarkness => Profile.CalibrationFcDarkness;

        public string Pin => Profile.Pin;
        public bool IsPinSet => Profile.Pin != null;
        public bool IsAutoCalibrateMode => Profile.CalibrationMode == CalibrationMode.Auto;


    }
}
