/*
 * Backs a sensor's custom settings page. It holds an editable copy of a sensor profile, a set of
 * on/off flags that decide which profile fields are sent, and the per-sensor list of setting rows
 * whose order and visibility the user can edit. One constructor builds a fresh profile for a
 * sensor; the other edits an existing profile after filling its missing values with the sensor's
 * defaults, and both keep a baseline for ResetToDefault. Assigning Page starts loading the ordered
 * rows, and onLoadSuccess maps them to the fields that the visibility and support properties read.
 * In edit mode, moveCallback and visibilityCallback reorder or hide rows, SaveOrderLoader stores
 * the order, and the Profile getter turns the working copy plus the flags into the profile to
 * program.
 */
using ViewState = Dallenor.Controls.ViewState;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Dallenor.Models;
using Dallenor.Utils;
using Dallenor.Controls;
using Dallenor.Config;
using Xamarin.Forms;
using Dallenor.Views;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Implements BroadcastReceiver so that order changes broadcast elsewhere can mark the loaded
    /// row list dirty; BaseDataLoadVM supplies the load cycle that ends in onLoadSuccess.
    /// </summary>
    public class SensorSettingsCustomVM : BaseDataLoadVM<List<SensorSetting>>, INotifyPropertyChanged, BroadcastReceiver
    {
        private Sensor sensor;
        private bool bleOnly;
        /// <summary>
        /// Each of these holds the row of its type from the last applied load and stays null until
        /// then; isUiVisible and isAddedOnUi treat null as visible.
        /// </summary>
        private SensorSetting pinModeSetting;
        private SensorSetting testingSetting;
        private SensorSetting occupancySetting;
        private SensorSetting trimSetting;
        private SensorSetting dimmingOnModeSetting;
        private SensorSetting dimmingDimToOfTimeDelaySetting;
        private SensorSetting photocellSetting;
        /// <summary>
        /// Baseline that ResetToDefault copies back into profile; in the profile constructor it is
        /// the caller's own object, after defaults were filled into it.
        /// </summary>
        private Profile orgProfile;
        /// <summary>
        /// Working copy that the bound value properties read and write; the Profile getter never
        /// hands it out directly, only a filtered copy.
        /// </summary>
        private Profile profile;
        /// <summary>
        /// Pin held when the view model was built, exposed through PinDefault; later Pin changes do
        /// not update it.
        /// </summary>
        private string pinDefault;
        private SaveOrderLoader saveLoader;
        /// <summary>
        /// True when the device width is 320 or less, which switches the title-width properties to
        /// narrower fixed values.
        /// </summary>
        private bool is320dpDevice;

        /// <summary>
        /// Raised by the enable-flag setters, by Pin when the pin really changes, and once by
        /// ResetToDefault; value setters such as TrimHigh or OnMode do not raise it.
        /// </summary>
        public delegate void OptionsChanged();
        public event OptionsChanged OptionsChangedEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts from a fresh profile: the stored pin for this sensor kind, test mode Enable, and
        /// a type chosen in order BLE, then photocell-only, then VLP. All enable flags keep their
        /// default false.
        /// </summary>
        public SensorSettingsCustomVM(IBaseView view, Sensor sensor, bool ble)
            : base(view, false)
        {
            this.sensor = sensor;
            this.bleOnly = ble;

            // init runs before profile exists; it only sets up the width check, save loader,
            // reorder command and broadcast registration, none of which read the profile.
            init(view);
            profile = new Profile(sensor);
            profile.Pin = DataManager.DefaultManager.GetSensorPin(bleOnly);
            profile.TestMode = TestMode.Enable;
            if (ble)
            {
                profile.Type = ProfileType.BLE;
            } else if (sensor.IsPhotoCellOnly)
            {
                profile.Type = ProfileType.VLP_PHOTOCELL_ONLY;
            }
            else
            {
                profile.Type = ProfileType.VLP;
            };

            // The baseline copy is taken after pin, test mode and type are set, so ResetToDefault
            // restores these too.
            orgProfile = new Profile(profile);
            pinDefault = profile.Pin;
        }

        /// <summary>
        /// Edits an existing profile: enable flags are derived from which fields the caller's
        /// profile has set, then missing fields are filled with the sensor's defaults so every
        /// bound editor has a value.
        /// </summary>
        public SensorSettingsCustomVM(IBaseView view, Profile p)
            : base(view, false)
        {
            this.sensor = p.Sensor;
            this.bleOnly = p.Type == ProfileType.BLE;

            init(view);
            var s = p.Sensor;
            // A null or empty pin is replaced with the stored pin for this sensor kind, written
            // into the caller's profile.
            if (string.IsNullOrEmpty(p.Pin))
            {
                p.Pin = DataManager.DefaultManager.GetSensorPin(bleOnly);
            }
            
            // The flags must be read before the defaults below fill the nulls, or every option
            // would look enabled. Photocell mode counts as enabled when a mode is set, or when a
            // daylight value is set on a sensor that offers no mode list.
            IsModeEnabled = p.PhotoCellMode != null || (p.CalibrationFc != null && s.AvailablePhotoCellModes == null);
            IsTimeDelayEnabled = p.OccupancyTimeDelay != null;
            IsTrimHighEnabled = p.TrimHigh != null;
            IsTrimLowEnabled = p.TrimLow != null;
            IsIdleUnitDimEnabled = p.DimToOfDelay != null;
            IsOnModeEnabled = p.OnMode != null;
            IsTestModeEnabled = p.TestMode != null;
            // profile is still null here, so the IsAutoCalibrateEnabled setter skips writing
            // CalibrationMode; the copy made below keeps the caller's own mode.
            IsAutoCalibrateEnabled = p.CalibrationMode == CalibrationMode.Auto;

            if (p.OccupancyTimeDelay == null)
            {
                p.OccupancyTimeDelay = s.DefaultOccupancyTimeDelay;
            }
            if (p.TrimHigh == null)
            {
                p.TrimHigh = s.DefaultDimmingRangeHigh;
            }
            if (p.TrimLow == null)
            {
                p.TrimLow = s.DefaultDimmingRangeLow;
            }
            if (p.DimToOfDelay == null)
            {
                p.DimToOfDelay = s.DefaultDimToOfDelay;
            }
            if (p.OnMode == null)
            {
                p.OnMode = s.DefaultOnMode;
            }
            if (p.TestMode == null)
            {
                p.TestMode = TestMode.Enable;
            }
            if (p.PhotoCellMode == null)
            {
                p.PhotoCellMode = s.DefaultPhotoCellMode;
            }
            if (p.CalibrationFc == null)
            {
                p.CalibrationFc = s.DefaultPhotoCellSetPoint1;
            }
            if (p.CalibrationFcDarkness == null)
            {
                p.CalibrationFcDarkness = s.DefaultPhotoCellSetPoint2;
            }

            // The caller's object, now carrying the defaults, becomes the reset baseline, and the
            // page edits a separate copy.
            this.orgProfile = p;
            this.profile = new Profile(p);
            pinDefault = profile.Pin;
        }

        /// <summary>
        /// Shared by both constructors. The save loader is built with dialogOnError true, and the
        /// reorder command is wired to moveCallback and visibilityCallback.
        /// </summary>
        private void init(IBaseView view)
        {
            is320dpDevice = DependencyService.Get<IConfig>().DeviceWidth <= 320;
            saveLoader = new SaveOrderLoader(this, view, true);
            this.OrderCommand = new OrderCommand(moveCallback, visibilityCallback);
            BroadcastManager.Instance.RegisterWeak(this);
        }

        /// <summary>
        /// Pin length that IsProgrammingEnabled requires: 6 characters for BLE, 3 for VLP.
        /// </summary>
        private int getRequiredPinLength()
        {
            return bleOnly ? 6 : 3;
        }

        /// <summary>
        /// Order lists are kept separately per sensor kind; this key goes to every load, move,
        /// visibility and save call.
        /// </summary>
        private int getSensorOrderType()
        {
            return bleOnly ? SensorSettingsOrder.SENSOR_TYPE_BLE : SensorSettingsOrder.SENSOR_TYPE_VLP;
        }

        public SensorSettings EditContentPage { get; set; }
        /// <summary>
        /// Each assignment starts a settings load; the call is not awaited, so rows appear later
        /// through onLoadSuccess, which calls back into this page.
        /// </summary>
        public SensorSettingsCustom Page { 
            get { return page; } 
            set { 
                page = value; 
                LoadDataAsync(false); 
            } 
        }

        /// <summary>
        /// Holds the loaded SensorSetting rows; position indices into it are used alongside
        /// Page.Children by the move and visibility callbacks.
        /// </summary>
        public List<UIReorderElement> UIElements { get; set; }
        public OrderCommand OrderCommand { get; private set; }
        /// <summary>
        /// On devices 320 wide or less these fixed widths replace
        /// SettingsBaseItem.DEFAULT_TITLE_WIDTH.
        /// </summary>
        public int UITestModeTitleWidth
        {
            get
            {
                return is320dpDevice ? 68 : SettingsBaseItem.DEFAULT_TITLE_WIDTH;
            }
        }
        public int UITimeDelayTitleWidth
        {
            get
            {
                return is320dpDevice ? 90 : SettingsBaseItem.DEFAULT_TITLE_WIDTH;
            }
        }
        public int UIDimToOfTimeDelayTitleWidth
        {
            get
            {
                return is320dpDevice ? 80 : SettingsBaseItem.DEFAULT_TITLE_WIDTH;
            }
        }

        /// <summary>
        /// When true, every row counts as visible and added, whatever its stored visibility and the
        /// edit mode.
        /// </summary>
        public bool AllSettingsVisible { get; set; }


        /// <summary>
        /// Test mode is greyed out while auto-calibration is on; the occupancy, trim, on-mode and
        /// dim rows below are greyed out while either test mode or auto-calibration is on.
        /// </summary>
        public ViewState IsTestModeUiVisible
        {
            get
            {
                return convUiVisible(!IsAutoCalibrateEnabled && isUiVisible(testingSetting), testingSetting);
            }
        }
        public ViewState IsOccupancyUiVisible
        {
            get
            {
                return convUiVisible(AreAllOptionsUiVisible && isUiVisible(occupancySetting), occupancySetting);
            }
        }
        public ViewState IsDimminRangeUiVisible
        {
            get
            {
                return convUiVisible(AreAllOptionsUiVisible && isUiVisible(trimSetting), trimSetting);
            }
        }
        public ViewState IsDimmingOnModeUiVisible
        {
            get
            {
                return convUiVisible(AreAllOptionsUiVisible && isUiVisible(dimmingOnModeSetting), dimmingOnModeSetting);
            }
        }
        public ViewState IsDimmingDimToOfDelayUiVisible
        {
            get
            {
                return convUiVisible(AreAllOptionsUiVisible && isUiVisible(dimmingDimToOfTimeDelaySetting), dimmingDimToOfTimeDelaySetting);
            }
        }
        /// <summary>
        /// Besides test mode being off, needs photocell mode enabled with a mode other than
        /// Disabled. Example: mode enabled with Disabled chosen gives DisabledDimmedOverrideAll.
        /// </summary>
        public ViewState IsPhotocellAutoCalibrateUiVisible
        {
            get
            {
                return convUiVisible(!IsTestModeEnabled && isUiVisible(photocellSetting) && IsModeEnabled && (PhotoCellMode != Dallenor.Models.PhotoCellMode.Disabled), photocellSetting);
            }
        }
        public ViewState IsPhotocellOtherUiVisible
        {
            get
            {
                return convUiVisible(!IsTestModeEnabled && isUiVisible(photocellSetting), photocellSetting);
            }
        }

        private bool AreAllOptionsUiVisible
        {
            get
            {
                return !IsTestModeEnabled && !IsAutoCalibrateEnabled;
            }
        }

        // callers must check if the option is hidden for ui
        private ViewState convUiVisible(bool visible, SensorSetting setting)
        {
            // Checked first, so a row hidden by the user stays dimmed even in edit mode. In edit
            // mode a shown row gets DisabledOverrideAll, the non-dimmed variant, whatever its
            // option state.
            if (!isUiVisible(setting))
            {
                return ViewState.DisabledDimmedOverrideAll;
            }
            else if (IsEditModeEnabled)
            {
                return ViewState.DisabledOverrideAll;
            }
            else if (visible)
            {
                return ViewState.Enabled;
            }
            else
            {
                return ViewState.DisabledDimmedOverrideAll;
            }
        }
        public bool IsPinSupported
        {
            get
            {
                return true; // this pin (agent pin) is used for every devices (lanterns need this to login before update sensors)
            }
        }
        /// <summary>
        /// ?.Count &gt; 0 is false when the list is null, so a sensor without the list never
        /// supports the option. isAddedOnUi also counts a hidden row while edit mode is on.
        /// </summary>
        public bool IsOccupancyTimeDelaySupported
        {
            get
            {
                return sensor.AvailableOccupancyTimeDelays?.Count > 0 && isAddedOnUi(occupancySetting);
            }
        }
        public bool IsDimmingRangeSupported
        {
            get
            {
                return sensor.DimmingRangeSupport && isAddedOnUi(trimSetting);
            }
        }
        public bool IsDimToOfDelaySupported
        {
            get
            {
                return sensor.AvailableDimToOfDelays?.Count > 0 && isAddedOnUi(dimmingDimToOfTimeDelaySetting);
            }
        }
        public bool IsOnModeSupported
        {
            get
            {
                return sensor.AvailableOnModes?.Count > 0 && isAddedOnUi(dimmingOnModeSetting);
            }
        }
        public bool IsPhotoCellModesSupported
        {
            get
            {
                return sensor.AvailablePhotoCellModes?.Count > 0;
            }
        }
        /// <summary>
        /// Needs at least one daylight set point and at least three darkness set points; a null
        /// list on either side gives false.
        /// </summary>
        public bool IsDualPhotoCellModeSupported
        {
            get
            {
                return sensor.AvailablePhotoCellSetPoints1?.Count > 0 && (sensor.AvailablePhotoCellSetPoints2?.Count > 2);
            }
        }
        public bool IsAutomaticSetpointCalibrationSupported
        {
            get
            {
                return sensor.SupportsAutomaticSetpointCalibration;
            }
        }
        public bool IsTestModeSupported
        {
            get
            {
                return sensor.SupportsTestMode && isAddedOnUi(testingSetting);
            }
        }
        public bool IsPhotocellSupported
        {
            get
            {
                return isAddedOnUi(photocellSetting);
            }
        }
        public double MinDimmingRangeLow
        {
            get
            {
                return sensor.MinDimmingRangeLow;
            }
        }
        public double MinDimmingRangeHigh
        {
            get
            {
                return sensor.MinDimmingRangeHigh;
            }
        }
        /// <summary>
        /// Each read returns a new object list copied from the sensor's list, or null when the
        /// sensor has none.
        /// </summary>
        public List<object> OccupancyTimeDelays
        {
            get
            {
                var delays = sensor?.AvailableOccupancyTimeDelays;
                if (delays == null)
                {
                    return null;
                }
                else
                {
                    return new List<object>(delays);
                }
            }
        }
        public List<object> DimToOfDelays
        {
            get
            {
                var delays = sensor?.AvailableDimToOfDelays;
                if (delays == null)
                {
                    return null;
                }
                else
                {
                    return new List<object>(delays);
                }
            }
        }
        public List<object> OnModeValues
        {
            get
            {
                var onModes = sensor?.AvailableOnModes;
                if (onModes == null)
                {
                    return null;
                }
                else
                {
                    return new List<object>(onModes);
                }
            }
        }
        /// <summary>
        /// Same shape as the lists above, built with Cast&lt;object&gt;: a fresh list on each read,
        /// null when the sensor lists no modes.
        /// </summary>
        public List<object> PhotoCellModes
        {
            get
            {
                var modes = sensor.AvailablePhotoCellModes;
                if (modes == null)
                {
                    return null;
                }
                else
                {
                    return modes.Cast<object>().ToList();
                }

            }
        }
        public List<object> SetpointValues1
        {
            get
            {
                var modes = sensor.AvailablePhotoCellSetPoints1;
                if (modes == null)
                {
                    return null;
                }
                else
                {
                    return modes.Cast<object>().ToList();
                }
            }
        }
        public List<object> SetpointValues2
        {
            get
            {
                var modes = sensor.AvailablePhotoCellSetPoints2;
                if (modes == null)
                {
                    return null;
                }
                else
                {
                    return modes.Cast<object>().ToList();
                }
            }
        }
        public List<object> TestModeValues
        {
            get
            {
                return SensorsData.Instance.TestModes.Cast<object>().ToList();
            }
        }

        /// <summary>
        /// Turning test mode on or off changes which rows are greyed out, so every visibility
        /// property is re-raised; OptionsChangedEvent fires before PropertyChanged here.
        /// </summary>
        public bool IsTestModeEnabled
        {
            get { return testModeEnabled; }
            set
            {
                testModeEnabled = value;
                OptionsChangedEvent?.Invoke();
                onPropertyChanged(nameof(IsTestModeEnabled));
                onUiVisiblePropertyChanged();
            }
        }
        public bool IsTimeDelayEnabled
        {
            get { return timeDelayEnabled;}
            set 
            {
                timeDelayEnabled = value;
                onPropertyChanged(nameof(IsTimeDelayEnabled));
                OptionsChangedEvent?.Invoke();
            }
        }
        public bool IsTrimHighEnabled
        {
            get { return trimHighEnabled; }
            set { trimHighEnabled = value; OptionsChangedEvent?.Invoke(); onPropertyChanged(nameof(IsTrimHighEnabled)); }
        }
        public bool IsTrimLowEnabled
        {
            get { return trimLowEnabled; }
            set { trimLowEnabled = value; onPropertyChanged(nameof(IsTrimLowEnabled)); OptionsChangedEvent?.Invoke(); }
        }
        public bool IsIdleUnitDimEnabled
        {
            get { return idleUnitDimEnabled; }
            set { idleUnitDimEnabled = value; onPropertyChanged(nameof(IsIdleUnitDimEnabled)); OptionsChangedEvent?.Invoke(); }
        }
        public bool IsOnModeEnabled
        {
            get { return onModeEnabled; }
            set { onModeEnabled = value; OptionsChangedEvent?.Invoke(); onPropertyChanged(nameof(IsOnModeEnabled)); }
        }        
        
        public bool IsModeEnabled
        {
            get { return modeEnabled; }
            set 
            {
                modeEnabled = value;
                onPropertyChanged(nameof(IsModeEnabled));
                OptionsChangedEvent?.Invoke();
            }
        }

        /// <summary>
        /// Also mirrors the flag into profile.CalibrationMode once a profile exists. Turning it on
        /// calls onPhotoCellModePropertyChanged, which turns it straight back off if photocell mode
        /// is off or Disabled.
        /// </summary>
        public bool IsAutoCalibrateEnabled
        {
            get { return autoCalibrateEnabled; }
            set 
            {
                autoCalibrateEnabled = value;
                if (profile != null)
                {
                    if (value)
                    {
                        profile.CalibrationMode = CalibrationMode.Auto;
                    } 
                    else
                    {
                        profile.CalibrationMode = CalibrationMode.Manual;
                    }
                }
                onPropertyChanged(nameof(IsAutoCalibrateEnabled));
                onUiVisiblePropertyChanged();
                onPhotoCellModePropertyChanged();
                OptionsChangedEvent?.Invoke();
            }
        }

        /// <summary>
        /// Compares against getRequiredPinLength, and a null pin gives false. Example: "123" is
        /// enough for VLP but not for BLE, which needs 6.
        /// </summary>
        public bool IsProgrammingEnabled
        {
            get
            {
                return profile.Pin?.Length == getRequiredPinLength();
            }
        }


        public string Name
        {
            get { return profile.Name; }
            set { profile.Name = value; }
        }
        /// <summary>
        /// Keeps TrimLow at most TrimHigh. Example: TrimLow 40, set TrimHigh to 30: TrimLow becomes
        /// 30, and its own check 30 &gt; 30 fails, so the setters stop there. A null stored value
        /// reads as 0.
        /// </summary>
        public double TrimHigh
        {
            get { return profile.TrimHigh == null ? 0 : profile.TrimHigh.Value; }
            set 
            {
                profile.TrimHigh = value;
                if (value < TrimLow)
                {
                    TrimLow = value;
                    onPropertyChanged(nameof(TrimLow));
                }
            }
        }
        /// <summary>
        /// Mirror of TrimHigh: raising TrimLow above TrimHigh pulls TrimHigh up to the same value.
        /// </summary>
        public double TrimLow
        {
            get { return profile.TrimLow == null ? 0 : profile.TrimLow.Value; }
            set 
            { 
                profile.TrimLow = value;
                if (value > TrimHigh)
                {
                    TrimHigh = value;
                    onPropertyChanged(nameof(TrimHigh));
                }
            }
        }
        /// <summary>
        /// Write-only; the page takes its start value from PinDefault. A changed pin is stored for
        /// this sensor kind at once, not only when a profile is sent.
        /// </summary>
        public string Pin { 
            set
            {
                if (profile.Pin != value)
                {
                    profile.Pin = value;
                    DataManager.DefaultManager.SetSensorPin(bleOnly, value);
                    OptionsChangedEvent?.Invoke();
                }
            } 
        }
        public string PinDefault
        {
            get
            {
                return pinDefault == null ? "" : pinDefault;
            }
        }
        public OnMode OnMode
        {
            get { return profile.OnMode; }
            set { profile.OnMode = value; }
        }
        public TestMode TestMode
        {
            get { return profile.TestMode; }
            set { profile.TestMode = value; }
        }
        public TimeDelay OccupancyTimeDelay
        {
            get { return profile.OccupancyTimeDelay; }
            set { profile.OccupancyTimeDelay = value; }
        }
        public TimeDelay DimToOfDelay
        {
            get { return profile.DimToOfDelay; }
            set { profile.DimToOfDelay = value; }
        }
        /// <summary>
        /// During the profile constructor the auto-calibrate setter can reach this getter before
        /// profile is assigned; the null-conditional then yields null. Setting it re-evaluates
        /// calibration availability and may turn auto-calibration off.
        /// </summary>
        public PhotoCellMode? PhotoCellMode
        {
            get { return profile?.PhotoCellMode; }
            set { profile.PhotoCellMode = value; onPhotoCellModePropertyChanged(); }
        }
        public double? PhotoCellCalibrationFc
        {
            get { return profile.CalibrationFc; }
            set { profile.CalibrationFc = value; }
        }
        public double? PhotoCellCalibrationFcDarkness
        {
            get { return profile.CalibrationFcDarkness; }
            set { profile.CalibrationFcDarkness = value; }
        }
        /// <summary>
        /// Daylight value applies when the sensor lists no modes or the chosen mode is
        /// OnOffPlusAdc; it is false while photocell mode is off or auto-calibration is on.
        /// </summary>
        public bool PhotoCellCalibrationSettingsDaylightAvailable
        {
            get
            {
                return IsModeEnabled && !IsAutoCalibrateEnabled &&
                        (IsPhotoCellModesSupported ? (PhotoCellMode == Models.PhotoCellMode.OnOffPlusAdc) : true);
            }
        }
        /// <summary>
        /// Darkness value applies for OnOffPlusAdc or InhibitOnly, or for any state when the sensor
        /// lists no modes.
        /// </summary>
        public bool PhotoCellCalibrationSettingsDarknessAvailable
        {
            get
            {
                return IsModeEnabled && !IsAutoCalibrateEnabled &&
                    (IsPhotoCellModesSupported ? 
                        ((PhotoCellMode == Models.PhotoCellMode.OnOffPlusAdc) || (PhotoCellMode == Models.PhotoCellMode.InhibitOnly)) : true);
            }
        }
        /// <summary>
        /// Any chosen mode except Disabled qualifies, under the same mode-enabled and
        /// no-auto-calibration conditions.
        /// </summary>
        public bool PhotoCellCalibrationSettingsAvailable
        {
            get
            {
                return IsModeEnabled && !IsAutoCalibrateEnabled &&
                        (IsPhotoCellModesSupported ? (PhotoCellMode != Models.PhotoCellMode.Disabled) : true);
            }
        }
        /// <summary>
        /// Every raise passes through here, so a change of IsModeEnabled always also re-raises the
        /// calibration availability properties.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            // Notifies changes to automatically refresh the UI.
            if (nameof(IsModeEnabled) == propertyName)
            {
                onPhotoCellModePropertyChanged();
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void onPhotoCellModePropertyChanged()
        {
            onPropertyChanged(nameof(PhotoCellCalibrationSettingsAvailable));
            onPropertyChanged(nameof(PhotoCellCalibrationSettingsDaylightAvailable));
            onPropertyChanged(nameof(PhotoCellCalibrationSettingsDarknessAvailable));
            // Re-entrant: setting IsAutoCalibrateEnabled false calls back into this method, where
            // the flag is now false, so the nested call raises its events and stops.
            if (IsAutoCalibrateEnabled && (!IsModeEnabled || (PhotoCellMode == Models.PhotoCellMode.Disabled)))
            {
                // pirh photocell turns of automatically if there is IsAutoCalibrateEnabled == true
                // usually this will call this method when IsModeEnabled == false is set
                IsAutoCalibrateEnabled = false;
            }
            onPropertyChanged(nameof(IsPhotocellAutoCalibrateUiVisible));
        }

        private void onUiVisiblePropertyChanged()
        {
            // all of them are same hence we don't check the differences and fire all events.
            onPropertyChanged(nameof(IsTestModeUiVisible));
            onPropertyChanged(nameof(IsOccupancyUiVisible));
            onPropertyChanged(nameof(IsDimminRangeUiVisible));
            onPropertyChanged(nameof(IsDimmingOnModeUiVisible));
            onPropertyChanged(nameof(IsDimmingDimToOfDelayUiVisible));
            onPropertyChanged(nameof(IsPhotocellAutoCalibrateUiVisible));
            onPropertyChanged(nameof(IsPhotocellOtherUiVisible));
        }

        /// <summary>
        /// Restores the baseline profile and clears every enable flag, so afterwards the Profile
        /// getter drops every optional field it handles and reports Manual calibration.
        /// </summary>
        public void ResetToDefault()
        {
            profile = new Profile(orgProfile);
            timeDelayEnabled = false;
            trimHighEnabled = false;
            trimLowEnabled = false;
            idleUnitDimEnabled = false;
            onModeEnabled = false;
            testModeEnabled = false;
            modeEnabled = false;
            autoCalibrateEnabled = false;
            // An empty property name tells bindings that every property changed. The backing
            // fields are set directly so that no per-setter events or cascades fire while the
            // profile is only partly reset; the options-changed event fires once, after the reset.
            onPropertyChanged(string.Empty);
            OptionsChangedEvent?.Invoke();
        }

        /// <summary>
        /// Re-evaluates the empty view against the current rows and edit mode.
        /// </summary>
        public void OnPageSelected()
        {
            checkEmptyContent();
        }

        /// <summary>
        /// Builds the profile to send from a copy, so the working copy keeps the user's values when
        /// an option is turned off and on again. Test mode or auto-calibration drops every
        /// occupancy, trim, dim and on-mode value, whatever its own flag.
        /// </summary>
        public Profile Profile
        {
            get
            {
                var p = new Profile(profile);
                var calibrationEnabled = testModeEnabled || autoCalibrateEnabled;
                if (!testModeEnabled)
                {
                    p.TestMode = null;
                }
                if (!timeDelayEnabled || calibrationEnabled)
                {
                    p.OccupancyTimeDelay = null;
                }
                if (!trimHighEnabled || calibrationEnabled)
                {
                    p.TrimHigh = null;
                }
                if (!trimLowEnabled || calibrationEnabled)
                {
                    p.TrimLow = null;
                }
                if (!idleUnitDimEnabled || calibrationEnabled)
                {
                    p.DimToOfDelay = null;
                }
                if (!onModeEnabled || calibrationEnabled)
                {
                    p.OnMode = null;
                }
                // Photocell values go only with photocell mode enabled and test mode off. With
                // dual set points, values the chosen mode does not use are dropped; for example,
                // InhibitOnly keeps darkness but drops daylight, and auto-calibration drops both.
                if (!modeEnabled || testModeEnabled)
                {
                    p.PhotoCellMode = null;
                    p.CalibrationFc = null;
                    p.CalibrationFcDarkness = null;
                }
                else
                {
                    if (IsDualPhotoCellModeSupported)
                    {
                        if (!PhotoCellCalibrationSettingsDaylightAvailable)
                        {
                            p.CalibrationFc = null;
                        }
                        if (!PhotoCellCalibrationSettingsDarknessAvailable)
                        {
                            p.CalibrationFcDarkness = null;
                        }
                    }
                }
                // A Disabled mode clears both values even on sensors without dual set points.
                if (p.PhotoCellMode == Dallenor.Models.PhotoCellMode.Disabled || testModeEnabled)
                {
                    p.CalibrationFc = null;
                    p.CalibrationFcDarkness = null;
                }
                // Always set, from the flag rather than from the working copy.
                p.CalibrationMode = autoCalibrateEnabled ? CalibrationMode.Auto : CalibrationMode.Manual;
                return p;
            }
        }

        /// <summary>
        /// Set only when a load delivers a row list that differs from the current one.
        /// </summary>
        public bool IsLoaded { get; private set; }

        protected override bool IsEmptyResult(List<SensorSetting> result)
        {
            return result.Count == 0;
        }

        /// <summary>
        /// The third argument is !silentUpdate, so a silent refresh passes false.
        /// </summary>
        protected override async Task<List<SensorSetting>> loadDataAsyncImpl(bool silentUpdate)
        {
            return await DataManager.DefaultManager.GetSensorSettingsAsync(sensor.Id, getSensorOrderType(), !silentUpdate);
        }

        protected override void onLoadSuccess(List<SensorSetting> result)
        {
            // An unchanged list leaves the built views in place; only the empty-state message is
            // re-checked.
            if (ReorderUtils.CheckIfSameUIReorderElements(result, UIElements))
            {
                checkEmptyContent();
                return;
            }
            IsLoaded = true;
            // Rows of any other type are ignored, and if a type occurs twice the later row wins.
            foreach (var setting in result)
            {
                switch (setting.Type)
                {
                    case SensorSettingType.Pin:
                        this.pinModeSetting = setting;
                        break;
                    case SensorSettingType.Testing:
                        this.testingSetting = setting;
                        break;
                    case SensorSettingType.Occupancy:
                        this.occupancySetting = setting;
                        break;
                    case SensorSettingType.Trim:
                        this.trimSetting = setting;
                        break;
                    case SensorSettingType.DimmingOnMode:
                        this.dimmingOnModeSetting = setting;
                        break;
                    case SensorSettingType.DimmingDimToOfTimeDelay:
                        this.dimmingDimToOfTimeDelaySetting = setting;
                        break;
                    case SensorSettingType.Photocell:
                        this.photocellSetting = setting;
                        break;
                    default:
                        break;
                }
            }
            this.UIElements = new List<UIReorderElement>(result);
            this.Page.ShowSettings(result, bleOnly);
            checkEmptyContent();
            EditContentPage?.SetupToolbar();
        }

        /// <summary>
        /// In edit mode hidden rows are still listed for reordering, so the empty view is never
        /// shown then. Otherwise it appears only when no child of Page is visible, including when
        /// Page has no children; each child is cast to UIReorderElement.
        /// </summary>
        private void checkEmptyContent()
        {
            if (EditMode.Instance.IsSensorSettingsEditEnabled)
            {
                hideAllMessages();
                return;
            };
            foreach (var child in Page.Children)
            {
                if (((UIReorderElement)child).UIIsVisible)
                {
                    hideAllMessages();
                    return;
                }
            }
            showEmptyView();
        }

        /// <summary>
        /// isAddedOnUi and convUiVisible read the edit-mode flag, so every property depending on
        /// them is re-raised when it toggles.
        /// </summary>
        public void onEditModeEnabledChanged()
        {
            onUiVisiblePropertyChanged();
            onPropertyChanged(nameof(IsPinSupported));
            onPropertyChanged(nameof(IsTestModeSupported));
            onPropertyChanged(nameof(IsOccupancyTimeDelaySupported));
            onPropertyChanged(nameof(IsDimmingRangeSupported));
            onPropertyChanged(nameof(IsDimToOfDelaySupported));
            onPropertyChanged(nameof(IsOnModeSupported));
            onPropertyChanged(nameof(IsPhotocellSupported));
            onPropertyChanged(nameof(IsEditModeEnabled));
            checkEmptyContent();
        }

        public bool IsEditModeEnabled
        {
            get
            {
                return EditMode.Instance.IsSensorSettingsEditEnabled;
            }
        }

        /// <summary>
        /// Runs the order save through the separate loader; its onLoadSuccess closes edit mode.
        /// </summary>
        public void onEditModeSaveClicked()
        {
            saveLoader.LoadDataAsync(false);
        }

        /// <summary>
        /// A second BaseDataLoadVM used only to save the order, so the save goes through the same
        /// load machinery without touching the row list. Its result is null, which IsEmptyResult
        /// never reports as empty.
        /// </summary>
        private class SaveOrderLoader : BaseDataLoadVM<object>
        {
            private SensorSettingsCustomVM vm;
            public SaveOrderLoader(SensorSettingsCustomVM vm, IBaseView view, bool dialogOnError) : base(view, dialogOnError)
            {
                this.vm = vm;
            }

            protected override bool IsEmptyResult(object result)
            {
                return false;
            }

            protected override async Task<object> loadDataAsyncImpl(bool silentUpdate)
            {
                await DataManager.DefaultManager.SaveSensorSettingsOrderToAzure(vm.sensor.Id, vm.getSensorOrderType());
                return null;
            }

            protected override void onLoadSuccess(object result)
            {
                vm.EditContentPage?.CloseEditMode();
            }
        }

        /// <summary>
        /// Applies a move in step to the stored order, the views in Page.Children and UIElements,
        /// then switches the toolbar to save. Example: from 0 to 2 removes the first view and
        /// inserts it at index 2, so index 0 then holds the former second view; the reordering
        /// controls at both indices are told to refresh.
        /// </summary>
        private void moveCallback(int from, int to)
        {
            DataManager.DefaultManager.MoveSensorSetting(sensor.Id, getSensorOrderType(), from, to);
            var layout = Page.Children;
            var view = layout[from];
            layout.RemoveAt(from);

            layout.Insert(to, view);
            ReorderUtils.Move(from, to, UIElements);
            onPropertyChanged(nameof(UIElements));
            EditContentPage.ChangeEditModeToSave();
            ((layout[from] as BaseSensorSetting).ReorderingControls).NotifyChange();
            ((layout[to] as BaseSensorSetting).ReorderingControls).NotifyChange();
        }

        /// <summary>
        /// Turns off the row's options before hiding it, so a hidden row contributes nothing to
        /// Profile. Then the stored flag, the view and UIElements are updated at the same position,
        /// and all visibility states are re-raised.
        /// </summary>
        private void visibilityCallback(int pos, bool visible)
        {
            if (!visible)
            {
                turnOfElement(UIElements[pos]);
            }
            DataManager.DefaultManager.SetSensorSettingVisibility(sensor.Id, getSensorOrderType(), pos, visible);
            ReorderUtils.SetVisibilityViews(pos, visible, Page.Children);
            ReorderUtils.SetVisibility(pos, visible, UIElements);
            onPropertyChanged(nameof(UIElements));
            onUiVisiblePropertyChanged();
            EditContentPage.ChangeEditModeToSave();
        }

        /// <summary>
        /// Clearing goes through the setters so their events and cascades run. Pin rows and any
        /// other types have no flag here and are left alone.
        /// </summary>
        private void turnOfElement(UIReorderElement uIReorderElement)
        {
            switch (((SensorSetting)uIReorderElement).Type)
            {
                case SensorSettingType.Testing:
                    IsTestModeEnabled = false;
                    break;
                case SensorSettingType.Occupancy:
                    IsTimeDelayEnabled = false;
                    break;
                case SensorSettingType.Trim:
                    IsTrimLowEnabled = false;
                    IsTrimHighEnabled = false;
                    break;
                case SensorSettingType.DimmingOnMode:
                    IsOnModeEnabled = false;
                    break;
                case SensorSettingType.DimmingDimToOfTimeDelay:
                    IsIdleUnitDimEnabled = false;
                    break;
                case SensorSettingType.Photocell:
                    IsModeEnabled = false;
                    IsAutoCalibrateEnabled = false;
                    break;
            };
        }

        /// <summary>
        /// Also requires a Page, since applying loaded rows calls Page.ShowSettings; the Page
        /// setter starts a load once one is assigned.
        /// </summary>
        protected override bool shouldRefreshDirtyData()
        {
            return base.shouldRefreshDirtyData() && Page != null;
        }

        private SensorSettingsCustom page;
        private bool testModeEnabled;
        private bool timeDelayEnabled;
        private bool trimHighEnabled;
        private bool trimLowEnabled;
        private bool idleUnitDimEnabled;
        private bool onModeEnabled;
        private bool modeEnabled;
        private bool autoCalibrateEnabled;

        /// <summary>
        /// Before a load the row fields are null and count as visible, so options behave as shown.
        /// </summary>
        private bool isUiVisible(SensorSetting setting)
        {
            if (AllSettingsVisible)
            {
                return true;
            }
            else
            {
                return setting == null || setting.UIIsVisible;
            }
        }
        /// <summary>
        /// Like isUiVisible, but edit mode also counts a hidden row as added, so it can be listed
        /// to be shown again.
        /// </summary>
        private bool isAddedOnUi(SensorSetting setting)
        {
            if (AllSettingsVisible)
            {
                return true;
            }
            else
            {
                return setting == null || setting.UIIsVisible || EditMode.Instance.IsSensorSettingsEditEnabled;
            }
        }

        /// <summary>
        /// Only the order-change broadcast is handled; it marks the data dirty instead of reloading
        /// here, and any other message is ignored.
        /// </summary>
        public void OnBroadcastReceived(string message)
        {
            if (message == BroadcastMessages.SENSORS_SETTINGS_ORDER_CHANGES)
            {
                IsDataDirty = true;
            }
        }
    }
}
