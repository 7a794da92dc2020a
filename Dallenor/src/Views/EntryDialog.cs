/*
 * Describes a text-entry dialog and asks the platform's IDialogCreator, fetched from
 * DependencyService, to display it. The platform reports the outcome through a callback, which is
 * raised again as OnDialogDismissed with whether OK was chosen and the text entered.
 */
using System;
using Xamarin.Forms;

namespace Dallenor.Views
{
    public class EntryDialog
    {

        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsPassword { get; set; }

        public Keyboard KeyboardType { get; set; } = Keyboard.Default;
        public int MaxLength { get; set; } = -1;

        public delegate void DialogClosedEvent(DialogClosedEventArgs e);

        public event DialogClosedEvent OnDialogDismissed;

        private void dialogDismissedInternal(DialogClosedEventArgs e)
        {
            // If nothing has subscribed, the dismissal is ignored.
            OnDialogDismissed?.Invoke(e);
        }

        public void Show()
        {
            DependencyService.Get<IDialogCreator>().DisplayEntryDialog(this, dialogDismissedInternal);
        }
    }

    public class DialogClosedEventArgs : EventArgs
    {
        public DialogClosedEventArgs(bool resultOk, string resultText)
        {
            ResultOK = resultOk;
            ResultText = resultText;
        }

        public bool ResultOK { get; }
        public string ResultText { get; }
    }
}
