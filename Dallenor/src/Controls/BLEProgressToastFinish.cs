/*
 * Reacts to the view model's SendingStatusFinished change with one toast summarizing the send: a
 * failure toast with the failed and total counts if any send failed, otherwise a success toast
 * with the success count.
 */
using Dallenor.ViewModels;
using Dallenor.Strings;

namespace Dallenor.Controls
{
    class BLEProgressToastFinish : BLEProgressToast
    {
        protected override void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);
            if (e.PropertyName == "SendingStatusFinished")
            {
                var finished = ViewModel.SendingStatusFinished;
                // For example, 1 failure out of 10 shows the fail text formatted with 1 and 10.
                if (finished.Fail > 0)
                {
                    Show(string.Format(Localization.BLEProgressToastFail, finished.Fail, finished.Total), false);
                }
                else
                {
                    Show(string.Format(Localization.BLEProgressToastSuccess, finished.Success), true);
                }
            }
        }
    }
}
