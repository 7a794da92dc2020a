/*
 * Holds a sensor configuration profile whose typed options (pin, delays, dimming trims, modes,
 * photocell set points) are all stored as string key/value ProfileSetting entries in the Settings
 * list. Each typed property converts its value on the way in through setSetting and on the way out
 * through getSetting. The id-backed properties resolve their objects through
 * DataManager.DefaultManager on every read. The Sensor constructor seeds the settings from the
 * sensor's defaults, and the copy constructor deep-copies the settings list. Id, Name, Type and
 * SensorId are the public properties not marked JsonIgnore, so they are the ones Json.NET sees.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Globalization;

namespace Dallenor.Models
{
    public class Profile
    {
        /// <summary>
        /// Keys written to ProfileSetting.Key; each typed property below reads and writes its value
        /// under one of these strings.
        /// </summary>
        private const string KEY_PIN = "pin";
        private const string KEY_OC_TIME_DELAY_ID = "oc_timedelay_id";
        private const string KEY_DIM_RANGE_LOW_VALUE = "dim_range_low_value";
        private const string KEY_DIM_RANGE_HIGH_VALUE = "dim_range_high_value";
        private const string KEY_DIM_TO_OF_DELAY_ID = "dim_to_of_delay_id";
        private const string KEY_ON_MODE_ID = "on_mode_id";
        private const string KEY_TEST_MODE_ID = "test_mode_id";
        private const string KEY_PHOTOCELL_MODE = "photocell_mode";
        private const string KEY_PHOTOCELL_MODE_VALUE = "photocell_mode_value";
        private const string KEY_PHOTOCELL_MODE_CALIBRATION_MODE_VALUE = "photocell_mode_calibration_mode_value";
        private const string KEY_PHOTOCELL_MODE_FC_VALUE = "photocell_mode_fc_value";
        private const string KEY_PHOTOCELL_MODE_FC_VALUE_DARKNESS = "photocell_mode_fc_value_darkness";

        /// <summary>
        /// Cached sensor, filled by the Sensor constructor or the Sensor setter, otherwise loaded
        /// lazily from SensorId on the first read of Sensor.
        /// </summary>
        [JsonIgnore]
        private Sensor sensor;

        public string Id { get; set; }

        public string Name { get; set; }

        public ProfileType Type { get; set; }

        public int SensorId { get; set; }

        /// <summary>
        /// Starts with an empty settings list so the setting helpers can run before anything has
        /// been loaded.
        /// </summary>
        public Profile()
        {
            Settings = new List<ProfileSetting>();
        }

        /// <summary>
        /// Each assignment goes through a setting property, so a sensor default that is null leaves
        /// no entry, while the dimming trims, being plain doubles, are always stored. New entries
        /// take ProfileId from Id, which has not been assigned yet at this point. CalibrationMode
        /// always starts as Manual.
        /// </summary>
        public Profile(Sensor sensor) : this()
        {
            OccupancyTimeDelay = sensor.DefaultOccupancyTimeDelay;
            TrimHigh = sensor.DefaultDimmingRangeHigh;
            TrimLow = sensor.DefaultDimmingRangeLow;
            DimToOfDelay = sensor.DefaultDimToOfDelay;
            OnMode = sensor.DefaultOnMode;
            PhotoCellMode = sensor.DefaultPhotoCellMode;
            CalibrationFc = sensor.DefaultPhotoCellSetPoint1;
            CalibrationFcDarkness = sensor.DefaultPhotoCellSetPoint2;
            CalibrationMode = CalibrationMode.Manual;
            
            SensorId = sensor.Id;
            this.sensor = sensor;
        }

        /// <summary>
        /// Clones every ProfileSetting so later edits to either profile's settings leave the other
        /// untouched. The cached sensor is not carried over, so the copy reloads it from SensorId
        /// on first access.
        /// </summary>
        public Profile(Profile profile) : this()
        {
            this.Id = profile.Id;
            this.Name = profile.Name;
            this.Type = profile.Type;
            this.Pin = profile.Pin;
            this.SensorId = profile.SensorId;
            List<ProfileSetting> settings = profile.Settings;
            if (settings != null)
            {
                List<ProfileSetting> sets = new List<ProfileSetting>(settings.Count);
                foreach (ProfileSetting setting in settings)
                {
                    sets.Add(new ProfileSetting(setting));
                }
                Settings = sets;
            }
        }

        [JsonIgnore]
        public List<ProfileSetting> Settings { get; set; }

        /// <summary>
        /// Resolves the sensor by SensorId through DataManager once and caches it; the setter
        /// updates SensorId along with the cache so the two keep agreeing.
        /// </summary>
        [JsonIgnore]
        public Sensor Sensor
        {
            get
            {
                if (sensor == null)
                {
                    sensor = DataManager.DefaultManager.GetSensorById(SensorId);
                }
                return sensor;
            }
            set
            {
                this.sensor = value;
                SensorId = value.Id;
            }
        }

        // custom profile settings

        [JsonIgnore]
        public string Pin
        {
            get { return getSetting(KEY_PIN); }
            set { setSetting(KEY_PIN, value); }
        }

        /// <summary>
        /// Only the delay's Id is stored as text, and each read looks it up again through
        /// DataManager, so the getter never hands back the assigned object itself.
        /// </summary>
        [JsonIgnore]
        public TimeDelay OccupancyTimeDelay
        {
            get
            {
                var value = getSetting(KEY_OC_TIME_DELAY_ID);
                if (value == null)
                {
                    return null;
                }
                return DataManager.DefaultManager.GetOccupancyTimeDelay(Convert.ToInt32(value));
            }
            set { setSetting(KEY_OC_TIME_DELAY_ID, value == null ? null : Convert.ToString(value.Id)); }
        }

        /// <summary>
        /// Doubles round-trip through InvariantCulture: 0.75 is stored as "0.75" and parsed back as
        /// 0.75 even on a device locale that writes a comma as the decimal separator.
        /// </summary>
        [JsonIgnore]
        public double? TrimHigh
        {
            get
            {
                var value = getSetting(KEY_DIM_RANGE_HIGH_VALUE);
                if (value == null)
                {
                    return null;
                }
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            set { setSetting(KEY_DIM_RANGE_HIGH_VALUE, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture)); }
        }

        [JsonIgnore]
        public double? TrimLow
        {
            get
            {
                var value = getSetting(KEY_DIM_RANGE_LOW_VALUE);
                if (value == null)
                {
                    return null;
                }
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            set { setSetting(KEY_DIM_RANGE_LOW_VALUE, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture)); }
        }

        [JsonIgnore]
        public TimeDelay DimToOfDelay
        {
            get
            {
                var value = getSetting(KEY_DIM_TO_OF_DELAY_ID);
                if (value == null)
                {
                    return null;
                }
                return DataManager.DefaultManager.GetDimToOfTimeDelay(Convert.ToInt32(value));
            }
            set { setSetting(KEY_DIM_TO_OF_DELAY_ID, value == null ? null : Convert.ToString(value.Id)); }
        }

        [JsonIgnore]
        public OnMode OnMode
        {
            get
            {
                var value = getSetting(KEY_ON_MODE_ID);
                if (value == null)
                {
                    return null;
                }
                return DataManager.DefaultManager.GetOnMode(Convert.ToInt32(value));
            }
            set { setSetting(KEY_ON_MODE_ID, value == null ? null : Convert.ToString(value.Id)); }
        }

        /// <summary>
        /// Unlike the other id-backed modes, this one is resolved by a linear scan of
        /// TestMode.AllValues, and a stored id that matches no entry reads back as null.
        /// </summary>
        [JsonIgnore]
        public TestMode TestMode
        {
            get
            {
                var value = getSetting(KEY_TEST_MODE_ID);
                if (value == null)
                {
                    return null;
                }
                var modeId = Convert.ToInt32(value);
                foreach (var mode in TestMode.AllValues)
                {
                    if (mode.Id == modeId)
                        return mode;
                }
                return null;
            }
            set { setSetting(KEY_TEST_MODE_ID, value == null ? null : Convert.ToString(value.Id)); }
        }

        /// <summary>
        /// Stored as the enum's integer text, so a value whose underlying number is 2 is saved as
        /// "2", and Enum.Parse accepts that numeric text on the way back.
        /// </summary>
        [JsonIgnore]
        public PhotoCellMode? PhotoCellMode
        {
            get
            {
                var value = getSetting(KEY_PHOTOCELL_MODE_VALUE);
                if (value == null)
                {
                    return null;
                }
                return (PhotoCellMode)Enum.Parse(typeof(PhotoCellMode), value);
            }
            set { setSetting(KEY_PHOTOCELL_MODE_VALUE, value == null ? null : Convert.ToString((int)value.Value)); }
        }

        /// <summary>
        /// Not nullable: a missing entry reads as Manual, and the setter always writes one. It is
        /// kept under "photocell_mode", while PhotoCellMode uses "photocell_mode_value".
        /// </summary>
        [JsonIgnore]
        public CalibrationMode CalibrationMode
        {
            get
            {
                var value = getSetting(KEY_PHOTOCELL_MODE);
                if (value == null)
                {
                    return CalibrationMode.Manual;
                }
                return (CalibrationMode)Enum.Parse(typeof(CalibrationMode), value);
            }
            set { setSetting(KEY_PHOTOCELL_MODE, Convert.ToString((int)value)); }
        }

        /// <summary>
        /// Seeded from the sensor's first photocell set point; CalibrationFcDarkness below is
        /// seeded from the second.
        /// </summary>
        [JsonIgnore]
        public double? CalibrationFc
        {
            get
            {
                var value = getSetting(KEY_PHOTOCELL_MODE_CALIBRATION_MODE_VALUE);
                if (value == null)
                {
                    return null;
                }
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            set { setSetting(KEY_PHOTOCELL_MODE_CALIBRATION_MODE_VALUE, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture)); }
        }

        [JsonIgnore]
        public double? CalibrationFcDarkness
        {
            get
            {
                var value = getSetting(KEY_PHOTOCELL_MODE_FC_VALUE_DARKNESS);
                if (value == null)
                {
                    return null;
                }
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            set { setSetting(KEY_PHOTOCELL_MODE_FC_VALUE_DARKNESS, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture)); }
        }

        
        /// <summary>
        /// Picks the list icon file from the profile type: both VLP types share one image, and any
        /// other type gets an empty name.
        /// </summary>
        [JsonIgnore]
        public string Icon
        {
            get
            {
                switch (Type)
                {
                    case ProfileType.BLE: return "ic_bluetooth_list_2.png";
                    case ProfileType.VLP:
                    case ProfileType.VLP_PHOTOCELL_ONLY:
                        return "ic_bold_list_2.png";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Removes only the first entry with a matching key; a key that is not present leaves the
        /// list unchanged.
        /// </summary>
        private void removeSetting(string key)
        {
            List<ProfileSetting> profileSettings = Settings;
            for (int index = 0; index < profileSettings.Count; index++)
            {
                if (profileSettings[index].Key == key)
                {
                    profileSettings.RemoveAt(index);
                    return;
                }
            }
        }

        /// <summary>
        /// Null means unset and deletes the entry, which makes the nullable getters return null
        /// afterwards. Otherwise the first entry with the key is updated in place, or a new entry
        /// is appended, tagged with the profile's current Id.
        /// </summary>
        private void setSetting(string key, string value)
        {
            if (value == null)
            {
                removeSetting(key);
            } else {
                List<ProfileSetting> profileSettings = Settings;
                foreach (ProfileSetting setting in profileSettings)
                {
                    if (setting.Key == key)
                    {
                        setting.Value = value;
                        return;
                    }
                }
                profileSettings.Add(new ProfileSetting(Id, key, value));
            }
        }

        /// <summary>
        /// Returns the first matching entry's raw text, or null when the key is absent; the getters
        /// treat that null as not set, and CalibrationMode treats it as Manual.
        /// </summary>
        private string getSetting(string key)
        {
            foreach (ProfileSetting setting in Settings)
            {
                if (setting.Key == key)
                {
                    return setting.Value;
                }
            }
            return null;
        }

    }

}
