/*
 * Contract a page implements so that shared code can show loading, message and confirm dialogs,
 * empty-content and error states, and navigate back. The confirm dialog resolves to a bool that
 * reflects the button chosen. Each error overload takes a flag for whether to show a dialog.
 */
using Dallenor;
using Dallenor.Controls;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public interface IBaseView
    {
        void ShowLoading();
        
        void HideLoading();

        Task ShowMessageDialog(string title,
            string message, string button);
        
        Task<bool> ShowConfirmMessageDialog(string title,
            string message, string buttonYes, string buttonNo);

        void OnEmptyContent();

        void OnEmptyContent(string customMessage);

        void OnError(Exception e, bool dialog);

        void OnError(string message, bool dialog);

        void HideAllMesages();

        Page Page { get; }
        INavigation Navigation { get; }
        void PopAsync();
        void PopModalAsync();
    }    
}
