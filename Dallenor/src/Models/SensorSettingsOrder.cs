/*
 * Stores one setting's saved position and visibility for a sensor. It matches a SensorSetting
 * through SettingId, and SensorType holds one of the two constants below to tell VLP sensors from
 * BLE sensors.
 */
using System;
namespace Dallenor.Models
{
    public class SensorSettingsOrder
    {
        public static int SENSOR_TYPE_VLP = 1;
        public static int SENSOR_TYPE_BLE = 2;

        public String Id { get; set; }
        public int SensorId { get; set; }
        public int SensorType { get; set; }
        public int SettingId { get; set; }
        public int Order { get; set; }
        public Boolean Visible { get; set; }


        public SensorSettingsOrder()
        {}

        public SensorSettingsOrder(int sensorId, int sensorType, int settingId, int order, bool visible)
        {
            SensorId = sensorId;
            SensorType = sensorType;
            SettingId = settingId;
            Order = order;
            Visible = visible;
        }
    }
}
