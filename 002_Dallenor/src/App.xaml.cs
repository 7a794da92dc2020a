using System.IO;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

using Dallenor.Http;
using Dallenor.Api;
using Dallenor.Ble;
using Dallenor.EncryptionService;
using Dallenor.Utilities;

namespace Dallenor
{
	public partial class App : Application
	{
        /// <summary>
        /// Static so one PagesManager, and the tabs OnSleep and OnResume reach, outlives any App
        /// instance; every App built in this process shares it.
        /// </summary>
        static readonly PagesManager _pagesManager;

        static App()
        {
            // This sets up our no-progress events and what to do if a FormsApplicationPage has no context.
            FileService.Instance.SetProgressDelegate(FileTransferProgress);
            // The alert shows a toast and returns true for any navigation whose root has no
            // context.
            FormsApplicationPage.Default.SetNavigationAlert(new DelegatedNavigationAlert(root => { var srv = new Helpers.DialogService(); srv.ToastAlert(root, "NOTIFICATION CANCELED", "ALERT"); return true; }));

            // This creates the primary view and navigation stack
            _pagesManager = new PagesManager();
        }

        /// <summary>
        /// MainPage is set from the static field, so the static constructor has always run first.
        /// </summary>
        public App ()
		{
            MainPage = _pagesManager;
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Null-conditional: sleep or resume before Tabs exists is skipped, not thrown.
            App._pagesManager?.Tabs?.BackgroundCleanup();
        }

        protected override void OnResume()
        {
            App._pagesManager?.Tabs?.ForegroundSetup();
        }

        /// <summary>
        /// This is the simple file transfer notifier.  You are free to override this and make
        /// a more useful visual notification if you prefer.  The percent is the last percentage 
        /// update the system sent to us.  The inBytes is the number of bytes so far transfered.
        /// The tag is the unique (probably GUID) tag handed to the FileTransfer by 
        /// FileService.UploadFile().
        /// </summary>
        /// <param name="percentComplete"><see cref="IDallenorFileService.FileTransferProgress"/> for value details.</param>
        /// <param name="bytesTransfered">Bytes transfered so far.</param>
        /// <param name="tag">Optionally settable identifier tag. Initialized by <see cref="FileTransfer"/> constructor.</param>
		static void FileTransferProgress(double percentComplete, long bytesTransfered, string tag)
        {
			// Only traces; the percent is logged as given, with no rounding or range check.
			Log.Trace(LoggingTag.HttpTransport, "File \"{0}\" is {1}% finished. bytes: {2}", tag, percentComplete, bytesTransfered);
        }
    }
}
