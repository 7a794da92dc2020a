/*
 * Enumerates sensor setting categories, calibration modes and photocell modes; the command factory
 * consumes PhotoCellMode directly.
 */
namespace Dallenor.Models
{
    public enum SensorSettingType
    {
        Pin,
        Testing,
        Occupancy,
        Trim,
        DimmingOnMode,
        DimmingDimToOfTimeDelay,
        Photocell
    }

    public enum CalibrationMode
    {
        Auto,
        Manual
    }

    public enum PhotoCellMode
    {
        Disabled,
        OnOffPlusAdc,
        NeverOffAdcOnly,
        InhibitOnly,
        FullControl
    }
}
