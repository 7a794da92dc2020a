/*
 * Shows the view model's latest in-progress error as a failure toast whenever
 * SendingStatusLastInProgressError changes.
 */
using Dallenor.ViewModels;
using Dallenor.Strings;

namespace Dallenor.Controls
{
    class BLEProgressToastProgress : BLEProgressToast
    {
        protected override void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);
            if (e.PropertyName == "SendingStatusLastInProgressError")
            {
                var error = ViewModel.SendingStatusLastInProgressError;
                // A change to null shows nothing and leaves any visible toast to its own timer.
                if (error != null)
                {
                    Show(error, false);
                }
            }
        }
    }
}
