/*
 * Shows a message in a colored frame for five seconds and then hides it. The frame's binding
 * context must be a BLEPushProgrammingBaseVM, and the frame listens to that view model's property
 * changes. Subclasses override the change handler to decide when to call Show. Each Show cancels
 * the hide still pending from the previous call, so a newer message keeps its full five seconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dallenor.ViewModels;
using Xamarin.Forms;
using Dallenor.Strings;

namespace Dallenor.Controls
{
    public partial class BLEProgressToast : ExtendedFrame
    {
        protected BLEPushProgrammingBaseVM ViewModel;
        private CancellationTokenSource cancelToken;

        public BLEProgressToast()
        {
            InitializeComponent();
        }

        public async void Show(string message, bool success)
        {
            // Cancelling makes the earlier call's Task.Delay throw, and its empty catch swallows
            // that, so the old timer cannot hide this new message.
            cancelToken?.Cancel();
            IsVisible = true;
            box.BackgroundColor = (Color)Application.Current.Resources[success ? "BLEProgressToastBoxSuccess" : "BLEProgressToastBoxFail"];
            labelText.Text = message;
            cancelToken = new CancellationTokenSource();
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(5), cancelToken.Token);
                IsVisible = false;
            }
            catch
            {
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var vm = BindingContext;
            if (vm != null && !(vm is BLEPushProgrammingBaseVM))
            {
                throw new Exception("Wrong view model");
            }

            // Detach from the previous view model first, otherwise both the old and the new one
            // would keep triggering this toast.
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            ViewModel = vm as BLEPushProgrammingBaseVM;
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        protected virtual void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
