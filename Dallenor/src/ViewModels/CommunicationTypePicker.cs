/*
 * Exposes one sensor's name, image and BLE support to a page, and offers commands that navigate to
 * the BLE or VLP setup pages or to BLE device-type detection, each passing the sensor and
 * navigation given to the constructor.
 */
using Dallenor.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    class CommunicationTypePicker
    {
        private Sensor sensor;
        private INavigation navigation;

        public CommunicationTypePicker(Sensor sensor, INavigation navigation)
        {
            this.sensor = sensor;
            this.navigation = navigation;

            OpenBleCommand = new Command(() => { NavigationFactory.OpenBLE(navigation, sensor); });
            OpenVlpCommand = new Command(() => { NavigationFactory.OpenVLPSettings(navigation, sensor); });
        }

        public bool SensorSupportsBle
        {
            get
            {
                return sensor.IsBLE;
            }
        }

        public string SensorTitle
        {
            get
            {
                return sensor.Name;
            }
        }

        public ImageSource SensorImage
        {
            get
            {
                return sensor.Image;
            }
        }

        public ICommand OpenBleCommand { get; }
        public ICommand OpenVlpCommand { get; }
        /// <summary>
        /// A new Command is built on every read, so each time a binding fetches this property it
        /// gets a fresh instance.
        /// </summary>
        public ICommand OpenDetermineDeviceType
        {
            get
            {
                return new Command(() => 
                {
                    NavigationFactory.OpenBLEDetermineDeviceType(navigation, sensor);
                });
            }
        }
    }
}
