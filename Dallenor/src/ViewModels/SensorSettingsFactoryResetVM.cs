/*
 * Holds the PIN used to factory-reset a sensor over BLE or VLP, reads it from and writes it back
 * to the shared DataManager, and reports when it has the length needed to start programming.
 */
using Dallenor.Exceptions;
using Dallenor.Models;

namespace Dallenor.ViewModels
{
    public class SensorSettingsFactoryResetVM
    {
        public delegate void PinCodeChanged();
        public event PinCodeChanged PinCodeChangedEvent;

        private string pin, pinDefault;

        public Sensor Sensor { get; private set; }
        public bool IsBle { get; private set; }

        public SensorSettingsFactoryResetVM(Sensor sensor, bool ble)
        {
            Sensor = sensor;
            IsBle = ble;
            pin = DataManager.DefaultManager.GetSensorPin(ble);
            // Keeps the PIN stored at construction; later edits change pin but not this default.
            pinDefault = pin;
        }

        public string Pin
        {
            get
            {
                return pin;
            }
            set
            {
                // Only a real change is saved and raises PinCodeChangedEvent, so setting the same
                // text twice fires once.
                if (pin != value)
                {
                    pin = value;
                    DataManager.DefaultManager.SetSensorPin(IsBle, value);
                    PinCodeChangedEvent?.Invoke();
                }
            }
        }

        public string PinDefault
        {
            get {
                if (pinDefault == null)
                {
                    return "";
                }
                return pinDefault;
            }
        }

        public bool IsEditModeEnabled
        {
            get
            {
                return false;
            }
        }

        public bool IsProgrammingEnabled
        {
            get
            {
                // Requires exactly 6 characters for BLE and 3 otherwise; a null pin gives false.
                // Example: "123" enables VLP but not BLE.
                return pin?.Length == (IsBle ? 6 : 3);
            }
        }
    }
}
