/*
 * Declares showing an entry dialog and reporting its closing through a callback.
 */
using System;

namespace Dallenor.Views
{
    public interface IDialogCreator
    {
        void DisplayEntryDialog(EntryDialog dialog, Action<DialogClosedEventArgs> closedCallback);
    }
}
