/*
 * Backs the screen for choosing between configuring and diagnosing a sensor over BLE. The two
 * commands push the matching page for the given sensor onto the supplied navigation, and the other
 * properties pass the sensor's image, name and description through unchanged.
 */
using Dallenor.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Форма выбора действия с датчиком по BLE: настройка или диагностика
    /// </summary>
    internal class BLECommunicationTypePickerVM
    {
        private Sensor sensor;
        public BLECommunicationTypePickerVM(Sensor sensor, INavigation navigation)
        {
            this.sensor = sensor;

            OpenBLESettings = new Command(() => NavigationFactory.OpenBLESettings(navigation, sensor));
            OpenBLEDiagnostics = new Command(() => NavigationFactory.OpenBLEDiagnosticsDeviceList(navigation, sensor));
        }

        public string SensorImage => sensor.Image;
        public string SensorName => sensor.Name;
        public string SensorDescription => sensor.Description;

        public ICommand OpenBLESettings { get; }
        public ICommand OpenBLEDiagnostics { get; }
    }
}
