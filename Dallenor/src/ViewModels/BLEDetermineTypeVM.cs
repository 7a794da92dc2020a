/*
 * Reuses BLEPushProgrammingProfileVM for a screen that reads device information over BLE, with
 * select and deselect all turned off. It adds commands that lead to BLE settings or to determining
 * the device type over VLP for the same sensor.
 */
using Dallenor.Controls;
using Dallenor.Models;
using Dallenor.Views;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Форма, в которой можно получить информацию об устройстве путем подключения к устройству. 
    /// </summary>
    public class BLEDetermineTypeVM : BLEPushProgrammingProfileVM
    {
        public BLEDetermineTypeVM(IBaseView view, ToastMessage toastMessage, Sensor sensor, BLEFixturesRowsView fixturesView, ResourceDictionary res)
            : base(view, toastMessage, sensor, null, fixturesView, res, false)
        {
        }

        public override bool SelectDeselectAllEnabled => false;

        /// <summary>
        /// A new Command is built on each read of this property and of OpenVLPDetermineType.
        /// </summary>
        public ICommand OpenBLESettings => new Command(() => NavigationFactory.OpenBLESettings(View.Navigation, Sensor));

        public ICommand OpenVLPDetermineType => new Command(() => { View.Navigation.PushAsync(NavigationFactory.CreateVLPDetermineDeviceType(Sensor)); });
    }
}
