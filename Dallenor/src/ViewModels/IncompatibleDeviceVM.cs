/*
 * Gives a page two commands over the INavigation passed in: ReturnHome pops the stack to its root
 * page, and TryProcessAgain pops back through UIUtils.PopToAsync to a page that is a
 * BLEDetermineType.
 */
using System.Windows.Input;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.Utils;
using Dallenor.Views;
using Xamarin.Forms;

namespace Dallenor.ViewModels
{
    class IncompatibleDeviceVM
    {
        private INavigation navigation;

        public IncompatibleDeviceVM(INavigation navigation)
        {
            this.navigation = navigation;
        }

        public ICommand ReturnHome => new Command(() =>
        {
            navigation.PopToRootAsync();
        });

        public ICommand TryProcessAgain => new Command(() =>
        {
            UIUtils.PopToAsync(navigation, (p) => p is BLEDetermineType);
        });
    }
}
