/*
 * Page that creates its view model, binds to it, sets the navigation titles, and hands page
 * popping and a dialog-entered PIN on to the view model.
 */
using Xamarin.Forms;
using Dallenor.Strings;
using Dallenor.ViewModels;
using Dallenor.Models;
using Dallenor.Controls;

namespace Dallenor.Views
{
	public partial class VLPDetermineType : DallenorContentPage
	{
		private VLPDetermineTypeVM vm;

		public override string HelpFile
		{
			get	{ return "vlp_legacy"; }
		}

		public VLPDetermineType(Sensor sensor)
		{
			// A fresh dictionary is created before the view model is given it, so the view model
			// fills the dictionary this page owns.
			Resources = new ResourceDictionary();

			vm = new VLPDetermineTypeVM(this, sensor);
			BindingContext = vm;

			InitializeComponent();

			// Runs after InitializeComponent, so the XAML-built elements already exist.
			vm.Initialize(Resources);

			DallenorNavigationPage.SetCenterTitle(this, Localization.DetermineDeviceType);
			DallenorNavigationPage.SetCenterSubtitle(this, Localization.VLPTest);
			DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
		}

		public override void OnPopped()
		{
			base.OnPopped();

			vm.OnPopped();
		}

		public void OpenPinDialog()
		{
			EntryDialog dialog = new EntryDialog();
			dialog.MaxLength = 3;
			dialog.Title = Localization.VLPPinDialogTitle;
			dialog.KeyboardType = Keyboard.Numeric;
			dialog.OnDialogDismissed += Dialog_OnDialogDismissed;
			dialog.Show();
		}

		private void Dialog_OnDialogDismissed(DialogClosedEventArgs e)
		{
			// A cancelled dialog sends nothing; only confirmed text reaches SendVLPSignal.
			if (e.ResultOK)
			{
				vm.SendVLPSignal(e.ResultText);
			}
		}

    }
}
