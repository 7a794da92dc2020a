/*
 * Collects a sensor model's description step by step and turns it into a Sensor. Each Set method
 * stores one value and returns the same builder, so calls chain in any order. Build then passes
 * every field to the Sensor constructor. Id, UI order and name are required up front. Everything
 * else is optional and, if never set, falls back to the field's default: null for lists, objects
 * and nullable numbers, false for flags, and 0 for the dimming-range doubles.
 */
using System.Collections.Generic;

namespace Dallenor.Models
{
    internal class SensorBuilder
    {
        private int id;
        private int uiOrder;
        private string name;
        private string description;
        private string image;

        private bool isBle;
        private bool isVlp;
        private bool isPhotoCellOnly;
        private bool supportsAutomaticSetpointCalibration;
        private bool supportsTestMode;
        private bool gdh;

        /// <summary>
        /// Lists are stored by reference, so later changes to a list that was passed in show up in
        /// every Sensor built from it.
        /// </summary>
        private List<TimeDelay> avOcTimeDelays;
        private TimeDelay defOcTimeDelay;

        /// <summary>
        /// Nullable so that a value that was never set reaches Sensor as null rather than as a real
        /// value.
        /// </summary>
        private PhotoCellMode? defPhotoCellMode;
        private List<double> avPhotoCellSetPoints1;
        private double? defPhotoCellSetPoint1;
        private List<double> avPhotoCellSetPoints2;
        private double? defPhotoCellSetPoint2;

        private bool dimmingRangeSupport;
        /// <summary>
        /// Plain doubles: if never set they stay 0, and a Profile built from the resulting sensor
        /// then stores trims of "0".
        /// </summary>
        private double defDimmingRangeLow;
        private double defDimmingRangeHigh;
        private double minDimmingRangeLow;
        private double minDimmingRangeHigh;
        private List<TimeDelay> avDimToOfDelays;
        private TimeDelay defDimToOfDelay;

        private OnMode defOnMode;
        private List<OnMode> avOnModes;

        private List<PhotoCellMode> avPhotoCellModes;

        /// <summary>
        /// Takes only the three required values; every flag and option starts unset.
        /// </summary>
        public SensorBuilder(int id, int uiOrder, string name)
        {
            this.id = id;
            this.uiOrder = uiOrder;
            this.name = name;
        }

        public SensorBuilder SetDescription(string description)
        {
            this.description = description;
            return this;
        }

        public SensorBuilder SetImage(string image)
        {
            this.image = image;
            return this;
        }

        public SensorBuilder SetBLE(bool isBle)
        {
            this.isBle = isBle;
            return this;
        }

        public SensorBuilder SetVLP(bool isVlp)
        {
            this.isVlp = isVlp;
            return this;
        }

        public SensorBuilder SetPhotoCellOnly(bool isPhotoCellOnly)
        {
            this.isPhotoCellOnly = isPhotoCellOnly;
            return this;
        }

        public SensorBuilder SetSupportsAutomaticSetpointCalibration(bool supportsAutomaticSetpointCalibration)
        {
            this.supportsAutomaticSetpointCalibration = supportsAutomaticSetpointCalibration;
            return this;
        }

        public SensorBuilder SetAvailableOccupancyTimeDelays(List<TimeDelay> avOcTimeDelays)
        {
            this.avOcTimeDelays = avOcTimeDelays;
            return this;
        }

        public SensorBuilder SetDefaultOccupancyTimeDelay(TimeDelay defOcTimeDelay)
        {
            this.defOcTimeDelay = defOcTimeDelay;
            return this;
        }

        public SensorBuilder SetAvailablePhotoCellModes(List<PhotoCellMode> avPhotoCellModes)
        {
            this.avPhotoCellModes = avPhotoCellModes;
            return this;
        }

        /// <summary>
        /// Takes a non-nullable mode but stores it in the nullable field, so calling this is the
        /// only way DefaultPhotoCellMode becomes non-null.
        /// </summary>
        public SensorBuilder SetDefaultPhotoCellMode(PhotoCellMode defPhotoCellMode)
        {
            this.defPhotoCellMode = defPhotoCellMode;
            return this;
        }

        public SensorBuilder SetAvailablePhotoCellSetPoints1(List<double> avPhotoCellSetPoints1)
        {
            this.avPhotoCellSetPoints1 = avPhotoCellSetPoints1;
            return this;
        }

        /// <summary>
        /// Without this call, defPhotoCellSetPoint1 stays null, so Sensor.DefaultPhotoCellSetPoint1
        /// is null. Profile(Sensor) then assigns CalibrationFc = null, which removes the setting,
        /// so CalibrationFc reads back null.
        /// </summary>
        public SensorBuilder SetDefaultPhotoCellSetPoint1(double defPhotoCellSetPoint1)
        {
            this.defPhotoCellSetPoint1 = defPhotoCellSetPoint1;
            return this;
        }

        public SensorBuilder SetAvailablePhotoCellSetPoints2(List<double> avPhotoCellSetPoints2)
        {
            this.avPhotoCellSetPoints2 = avPhotoCellSetPoints2;
            return this;
        }

        public SensorBuilder SetDefaultPhotoCellSetPoint2(double defPhotoCellSetPoint2)
        {
            this.defPhotoCellSetPoint2 = defPhotoCellSetPoint2;
            return this;
        }

        /// <summary>
        /// Only records the flag; the dimming defaults and minimums are passed on whether or not it
        /// is true.
        /// </summary>
        public SensorBuilder SetDimmingRangeSupport(bool supported)
        {
            this.dimmingRangeSupport = supported;
            return this;
        }

        public SensorBuilder SetDefaultDimmingRangeLow(double defDimmingRangeLow)
        {
            this.defDimmingRangeLow = defDimmingRangeLow;
            return this;
        }

        public SensorBuilder SetDefaultDimmingRangeHigh(double defDimmingRangeHigh)
        {
            this.defDimmingRangeHigh = defDimmingRangeHigh;
            return this;
        }

        public SensorBuilder SetMinDimmingRangeLow(double minDimmingRangeLow)
        {
            this.minDimmingRangeLow = minDimmingRangeLow;
            return this;
        }

        public SensorBuilder SetMinDimmingRangeHigh(double minDimmingRangeHigh)
        {
            this.minDimmingRangeHigh = minDimmingRangeHigh;
            return this;
        }

        public SensorBuilder SetAvailableDimToOfDelays(List<TimeDelay> avDimToOfDelays)
        {
            this.avDimToOfDelays = avDimToOfDelays;
            return this;
        }

        public SensorBuilder SetDefaultDimToOfDelay(TimeDelay defDimToOfDelay)
        {
            this.defDimToOfDelay = defDimToOfDelay;
            return this;
        }

        /// <summary>
        /// If the default on-mode is null or never set, Profile(Sensor) stores no on-mode entry.
        /// </summary>
        public SensorBuilder SetDefaultOnMode(OnMode defOnMode)
        {
            this.defOnMode = defOnMode;
            return this;
        }

        public SensorBuilder SetAvailableOnModes(List<OnMode> avOnModes)
        {
            this.avOnModes = avOnModes;
            return this;
        }

        public SensorBuilder SetSupportsTestMode(bool supportsTestMode)
        {
            this.supportsTestMode = supportsTestMode;
            return this;
        }

        public SensorBuilder SetGDH(bool gdh)
        {
            this.gdh = gdh;
            return this;
        }

        /// <summary>
        /// Can be called repeatedly: each call makes a new Sensor from the current fields, and all
        /// of them share the same list objects. Arguments are positional and many neighbours share
        /// a type (bools, doubles), so a swapped pair would still compile. This order must stay
        /// matched to the Sensor constructor's parameters.
        /// </summary>
        public Sensor Build()
        {
            return new Sensor(id, uiOrder, name, description, image, isBle, isVlp, isPhotoCellOnly, supportsAutomaticSetpointCalibration, supportsTestMode, gdh, avOcTimeDelays, defOcTimeDelay, avPhotoCellModes, defPhotoCellMode, dimmingRangeSupport, defDimmingRangeLow, defDimmingRangeHigh, minDimmingRangeLow, minDimmingRangeHigh, avDimToOfDelays, defDimToOfDelay, avOnModes, defOnMode, avPhotoCellSetPoints1, defPhotoCellSetPoint1, avPhotoCellSetPoints2, defPhotoCellSetPoint2);
        }
    }
}
