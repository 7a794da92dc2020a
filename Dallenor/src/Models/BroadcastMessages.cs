/*
 * Names the message keys for app-wide notifications about profile, sensor order, sensor data,
 * login, user detail and diagnostics permission changes.
 */
namespace Dallenor.Models
{
    class BroadcastMessages
    {
        public const string PROFILES_CHANGES = "profiles_changes";
        public const string SENSORS_SETTINGS_ORDER_CHANGES = "sensors_settings_order_changes";
        public const string SENSORS_DATA_CHANGED = "sensors_data_changed";

        public const string LOGIN_SUCCESS = "login_success";
        public const string USER_DETAILS_UPDATED = "user_details_updated";

        public const string USER_PERMISSION_CHANGE_BLE_DIAGNOSTICS = "user_admin_changed";

        public BroadcastMessages()
        {
        }
    }
}
