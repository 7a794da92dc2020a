/*
 * Holds the flags granted to the signed-in user; BLEDiagnostics broadcasts a message only when its
 * value actually changes.
 */
using Dallenor.Utils;
namespace Dallenor.Models
{
    public class UserPermissions
    {
        bool _BLEDiagnostics;
        public bool BLEDiagnostics { 
            get => _BLEDiagnostics;
            set
            {
                if (_BLEDiagnostics != value)
                {
                    _BLEDiagnostics = value;
                    BroadcastManager.Instance.SendMessage(BroadcastMessages.USER_PERMISSION_CHANGE_BLE_DIAGNOSTICS);
                }
            }
        }

        /// <summary>
        /// Not stored here: it reads and writes SensorsData.Instance, so setting it can rebuild the
        /// sensor list.
        /// </summary>
        public bool ShowAllSensors { 
            get => SensorsData.Instance.ShowAllSensors;
            set => SensorsData.Instance.ShowAllSensors = value; 
        }

    }
}
