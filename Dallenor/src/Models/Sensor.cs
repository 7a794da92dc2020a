/*
 * Describes one sensor model: its fixed capabilities, the options it offers and the defaults a new
 * Profile copies from it. All of these are get-only properties, set once by the internal
 * constructor, which SensorBuilder calls. The only mutable part is the UI ordering state (order,
 * visibility, first and last flags), whose setters raise PropertyChanged so listeners see each
 * change.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Dallenor.Models
{
    public class Sensor : UIReorderElement, INotifyPropertyChanged
    {
        public int Id { get; }
        public string Name { get; }
        public string Description { get; }
        public string Image { get; }
        public bool IsBLE { get; }
        public bool IsVLP { get; }
        public bool IsPhotoCellOnly { get; }

        /// <summary>
        /// Option lists are kept by reference rather than copied, so the list handed to the builder
        /// is the same object exposed here.
        /// </summary>
        public List<TimeDelay> AvailableOccupancyTimeDelays { get; }
        public TimeDelay DefaultOccupancyTimeDelay { get; }

        // PHOTOCELL
        public List<PhotoCellMode> AvailablePhotoCellModes { get; }
        public PhotoCellMode? DefaultPhotoCellMode { get; }
        public bool SupportsAutomaticSetpointCalibration { get; }

        // PHOTOCELL CALIBRATION
        public List<double> AvailablePhotoCellSetPoints1 { get; }
        /// <summary>
        /// A nullable default stays null when the builder never set it, and Profile(Sensor) then
        /// stores no entry for that option.
        /// </summary>
        public double? DefaultPhotoCellSetPoint1 { get; }

        // PHOTOCELL SETPOINT 2
        public List<double> AvailablePhotoCellSetPoints2 { get; }
        public double? DefaultPhotoCellSetPoint2 { get; }

        // OPTIONAL DIMMING RANGE
        public bool DimmingRangeSupport { get; }

        /// <summary>
        /// Not nullable: a default the builder never set arrives here as 0, and Profile(Sensor)
        /// stores that 0 as a trim value.
        /// </summary>
        public double DefaultDimmingRangeLow { get; }
        public double DefaultDimmingRangeHigh { get; }

        /// <summary>
        /// Minimums are stored exactly as given; nothing here checks them against the defaults.
        /// </summary>
        public double MinDimmingRangeLow { get; }
        public double MinDimmingRangeHigh { get; }

        public List<TimeDelay> AvailableDimToOfDelays { get; }
        public TimeDelay DefaultDimToOfDelay { get; }

        public List<OnMode> AvailableOnModes { get; }
        public OnMode DefaultOnMode { get; }

        public bool SupportsTestMode { get; }

        // Global Daylight Harvesting
        public bool IsGDH { get; }


        // things needed for the ordering screen
        private int uiOrder;
        private bool uiIsFirstItem;
        private bool uiIsLastItem;
        /// <summary>
        /// Visible by default; the other UI fields start at false or 0 until they are assigned.
        /// </summary>
        private bool uiIsVisible = true;

        /// <summary>
        /// Each UI setter raises PropertyChanged with the property's name even when the new value
        /// equals the old one.
        /// </summary>
        public int UIOrder
        {
            get { return uiOrder; }
            set
            {
                uiOrder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIOrder"));
            }
        }

        public bool UIIsVisible
        {
            get { return uiIsVisible; }
            set
            {
                uiIsVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIIsVisible"));
            }
        }

        public bool UIIsFirstItem
        {
            get { return uiIsFirstItem; }
            set
            {
                uiIsFirstItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIIsFirstItem"));
            }
        }

        public bool UIIsLastItem
        {
            get { return uiIsLastItem; }
            set
            {
                uiIsLastItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIIsLastItem"));
            }
        }

        /// <summary>
        /// Removal is allowed for every sensor.
        /// </summary>
        public bool UIAllowRemove => true;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// UIOrder is assigned through its property, which raises PropertyChanged, but no handler
        /// can be attached yet, so the ?.Invoke does nothing here.
        /// </summary>
        internal Sensor(int id, int uiOrder, string name, string desc, string image, bool isBle, bool isVLP, bool isPhotoCellOnly, bool supportsAutomaticSetpointCalibration, bool supportsTestMode, bool gdh,
            List<TimeDelay> availableOcTimeDelays, TimeDelay defaultOcTimeDelay,
            List<PhotoCellMode> avPhotoCellModes, PhotoCellMode? defPhotoCellMode,
            bool dimmingRangeSupport, double defaultLowTrim, double defaultHighTrim,
            double minLowTrim, double minHighTrim, List<TimeDelay> availableDimTimes,
            TimeDelay defaultDimTime, List<OnMode> avOnModes, OnMode defaultOnMode,
            List<double> aPhotoPoints1, double? defPhotoPoint1, List<double> aPhotoPoints2, double? defPhotoPoint2)
        {
            this.Id = id;
            this.UIOrder = uiOrder;
            this.Name = name;
            this.Description = desc;
            this.Image = image;
            this.IsBLE = isBle;
            this.IsVLP = isVLP;
            this.IsPhotoCellOnly = isPhotoCellOnly;
            this.SupportsAutomaticSetpointCalibration = supportsAutomaticSetpointCalibration;
            this.SupportsTestMode = supportsTestMode;
            this.IsGDH = gdh;
            this.AvailableOccupancyTimeDelays = availableOcTimeDelays;
            this.DefaultOccupancyTimeDelay = defaultOcTimeDelay;
            this.AvailablePhotoCellModes = avPhotoCellModes;
            this.DefaultPhotoCellMode = defPhotoCellMode;
            this.DimmingRangeSupport = dimmingRangeSupport;
            this.DefaultDimmingRangeLow = defaultLowTrim;
            this.DefaultDimmingRangeHigh = defaultHighTrim;
            this.MinDimmingRangeLow = minLowTrim;
            this.MinDimmingRangeHigh = minHighTrim;
            this.AvailableDimToOfDelays = availableDimTimes;
            this.DefaultDimToOfDelay = defaultDimTime;
            this.AvailableOnModes = avOnModes;
            this.DefaultOnMode = defaultOnMode;
            this.AvailablePhotoCellSetPoints1 = aPhotoPoints1;
            this.DefaultPhotoCellSetPoint1 = defPhotoPoint1;
            this.AvailablePhotoCellSetPoints2 = aPhotoPoints2;
            this.DefaultPhotoCellSetPoint2 = defPhotoPoint2;
        }
    }
}
