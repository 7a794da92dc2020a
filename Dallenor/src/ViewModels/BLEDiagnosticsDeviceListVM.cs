using Dallenor.Controls;
using Dallenor.Models;
using Dallenor.Views;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Программирующая форма для подключения к прибору и измерения его параметров
    /// </summary>
    internal class BLEDiagnosticsDeviceListVM : BLEPushProgrammingProfileVM
    {
        public BLEDiagnosticsDeviceListVM(IBaseView view, ToastMessage toastMessage, Sensor sensor, BLEFixturesRowsView fixtureView, ResourceDictionary resources)
            : base(view, toastMessage, sensor, null, fixtureView, resources, false)
        {
        }

        public override bool SelectDeselectAllEnabled => false;
    }
}
