/*
 * Caches, for each sensor id and each sensor kind (VLP or BLE), the list of settings shown for
 * that sensor and whether a stored order has been applied to it. GetSettings builds a list on
 * first request from what a SensorSettingsCustomVM reports as supported. Later calls return the
 * same list object, so UpdateOrder, SetVisibility and MoveSetting change it in place for every
 * holder. ClearOrder resets only the loaded marks, while ClearAllData also drops the lists so they
 * are rebuilt.
 */
using System.Collections.Generic;
using Dallenor.Utils;
using Dallenor.ViewModels;

namespace Dallenor.Models
{
    public class SensorSettingsData
    {
        /// <summary>
        /// Created on first access without locking; every caller shares this one instance.
        /// </summary>
        private static SensorSettingsData instance;
        public static SensorSettingsData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SensorSettingsData();
                }
                return instance;
            }
        }

        /// <summary>
        /// Kept in separate maps per kind, so one sensor id can hold distinct VLP and BLE lists.
        /// </summary>
        private Dictionary<int, List<SensorSetting>> settingsVlp = new Dictionary<int, List<SensorSetting>>();
        /// <summary>
        /// A missing key means not loaded, because setOrderLoaded removes keys instead of storing
        /// false.
        /// </summary>
        private Dictionary<int, bool> orderLoadedVlp = new Dictionary<int, bool>();

        private Dictionary<int, List<SensorSetting>> settingsBle = new Dictionary<int, List<SensorSetting>>();
        private Dictionary<int, bool> orderLoadedBle = new Dictionary<int, bool>();
        private SensorSettingsData()
        {
        }

        /// <summary>
        /// Returns the settings map for the given kind, or null for any other kind.
        /// </summary>
        private Dictionary<int, List<SensorSetting>> getSetting(int sensorType)
        {
            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_VLP)
            {
                return settingsVlp;
            }

            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE)
            {
                return settingsBle;
            }

            return null;
        }

        /// <summary>
        /// Gives false for an unknown kind or a sensor that has no entry.
        /// </summary>
        public bool IsOrderLoaded(int sensorId, int sensorType)
        {
             if (sensorType == SensorSettingsOrder.SENSOR_TYPE_VLP)
            {
                if (!orderLoadedVlp.ContainsKey(sensorId))
                {
                    return false;
                }
                return orderLoadedVlp[sensorId];
            }

            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE)
            {
                if (!orderLoadedBle.ContainsKey(sensorId))
                {
                    return false;
                }
                return orderLoadedBle[sensorId];
            }

            return false;
        }

        public void ClearOrder()
        {
            orderLoadedVlp.Clear();
            orderLoadedBle.Clear();
        }

        public void ClearAllData()
        {
            orderLoadedVlp.Clear();
            orderLoadedBle.Clear();
            settingsBle.Clear();
            settingsVlp.Clear();
        }

        /// <summary>
        /// Ignores unknown kinds. Passing false removes the entry, which IsOrderLoaded reads the
        /// same as never loaded.
        /// </summary>
        private void setOrderLoaded(int sensorId, int sensorType, bool loaded)
        {
            Dictionary<int, bool> map;

            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_VLP)
            {
                map = orderLoadedVlp;
            }
            else if (sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE)
            {
                map = orderLoadedBle;
            }
            else
            {
                return;
            }

            if (loaded)
            {
                if (map.ContainsKey(sensorId))
                {
                    map[sensorId] = true;
                }
                else
                {
                    map.Add(sensorId, true);
                }
            }
            else
            {
                map.Remove(sensorId);
            }
        }

        /// <summary>
        /// Gives each supported setting a fixed id and a default order slot: Pin 9/0, Testing 2/1,
        /// Occupancy 3/2, Trim 4/3, dim-to-off delay 7/4, on mode 8/5 and Photocell 6/6. Slots keep
        /// gaps when settings are missing. For example, a sensor supporting only Trim and Photocell
        /// gets orders 3 and 6. These ids are the keys UpdateOrder looks up in stored orders.
        /// </summary>
        private List<SensorSetting> createSettings(int sensorId, int sensorType)
        {
            Sensor sensor = DataManager.DefaultManager.GetSensorById(sensorId);

            var vm = new SensorSettingsCustomVM(null, sensor, sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE);
            vm.AllSettingsVisible = true;
            List<SensorSetting> settings = new List<SensorSetting>();
			if (vm.IsPinSupported)
			{
                settings.Add(new SensorSetting(sensorId, sensorType, 9, 0, SensorSettingType.Pin));
			}

            if (vm.IsTestModeSupported)
            {
                settings.Add(new SensorSetting(sensorId, sensorType, 2, 1, SensorSettingType.Testing));
            }

            if (vm.IsOccupancyTimeDelaySupported)
            {
                settings.Add(new SensorSetting(sensorId, sensorType, 3, 2, SensorSettingType.Occupancy));
            }

			if (vm.IsDimmingRangeSupported)
			{
                settings.Add(new SensorSetting(sensorId, sensorType, 4, 3, SensorSettingType.Trim));
			}

			if (vm.IsDimToOfDelaySupported)
			{
				settings.Add(new SensorSetting(sensorId, sensorType, 7, 4, SensorSettingType.DimmingDimToOfTimeDelay));
			}

            if (vm.IsOnModeSupported)
            {
                settings.Add(new SensorSetting(sensorId, sensorType, 8, 5, SensorSettingType.DimmingOnMode));
            }

			if (vm.IsPhotocellSupported)
			{
				settings.Add(new SensorSetting(sensorId, sensorType, 6, 6, SensorSettingType.Photocell));
			}

            // Marks the first and last items of the new list, so the flags are set even before any
            // stored order is applied.
            ReorderUtils.SetupUIFlags(settings);

            return settings;
        }


        /// <summary>
        /// Returns null for an unknown kind. Otherwise it builds and stores the list on first use
        /// and returns the same list afterwards.
        /// </summary>
        public List<SensorSetting> GetSettings(int sensorId, int sensorType)
        {
            Dictionary<int, List<SensorSetting>> map = null;
            if (sensorType == SensorSettingsOrder.SENSOR_TYPE_VLP)
            {
                map = settingsVlp;
            }
            else if (sensorType == SensorSettingsOrder.SENSOR_TYPE_BLE)
            {
                map = settingsBle;
            }

            if (map == null)
            {
                return null;
            }

            if (!map.ContainsKey(sensorId))
            {
                List<SensorSetting> newSettings = createSettings(sensorId, sensorType);
                map.Add(sensorId, newSettings);
                return newSettings;
            }
            return map[sensorId];
        }

        /// <summary>
        /// Orders are keyed by setting id. Each setting with a matching entry takes that entry's
        /// order and visibility, and the rest keep theirs. An empty dictionary skips all of this,
        /// but the order is still marked loaded.
        /// </summary>
        public void UpdateOrder(int sensorId, int sensorType, Dictionary<int, SensorSettingsOrder> orders)
        {
            if (orders.Count > 0)
            {
                List<SensorSetting> settings = GetSettings(sensorId, sensorType);
                foreach (SensorSetting setting in settings)
                {
                    int id = setting.Id;
                    if (orders.ContainsKey(id))
                    {
                        SensorSettingsOrder order = orders[id];
                        setting.UIOrder = order.Order;
                        setting.UIIsVisible = order.Visible;
                    }
                }
                // Sorting places visible settings first by UIOrder, then hidden ones. The
                // first/last flags are recomputed afterwards because positions may have changed.
                settings.Sort(new UIReorderElementComparer<SensorSetting>());

                ReorderUtils.SetupUIFlags(settings);
            }
            setOrderLoaded(sensorId, sensorType, true);
        }

        /// <summary>
        /// pos is an index into the cached list. The first/last flags are recomputed after the
        /// visibility change.
        /// </summary>
        public void SetVisibility(int sensorId, int sensorType, int pos, bool visible)
        {
            List<SensorSetting> settings = GetSettings(sensorId, sensorType);
            ReorderUtils.SetVisibility(pos, visible, settings);
            ReorderUtils.SetupUIFlags(settings);
        }

        /// <summary>
        /// The UI properties are swapped while from and to still point at the original items. Once
        /// Move has shifted the list, those indexes refer to different elements.
        /// </summary>
        public void MoveSetting(int sensorId, int sensorType, int from, int to)
        {
            List<SensorSetting> settings = GetSettings(sensorId, sensorType);
            ReorderUtils.SwapUiProperties(from, to, settings);
            ReorderUtils.Move(from, to, settings);
        }
    }

}
