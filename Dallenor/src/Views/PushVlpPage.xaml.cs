/*
 * Hosts a push-programming page for a sensor: a caller-supplied factory builds the view model from
 * the page and its toast, the view model then fills the page's resources and becomes the binding
 * context, and pop notifications are passed on to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.ViewModels;
using Dallenor.Controls;

namespace Dallenor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PushVlpPage : DallenorContentPage
    {
        public delegate PushVlpPageBaseVM CreateViewModel(IBaseView view, ToastMessage toast);

        public override string HelpFile { get; } = "vlp_legacy";

        PushVlpPageBaseVM vm;

        public PushVlpPage(CreateViewModel viewModelCreator, Sensor sensor)
		{
            Resources = new ResourceDictionary();
			InitializeComponent();
            // Runs after InitializeComponent so the toast element from the XAML exists when it is
            // handed to the factory.
            vm = viewModelCreator(this, toast);
            vm.Initialize(Resources);
			BindingContext = vm;
            DallenorNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
            DallenorNavigationPage.SetCenterSubtitle(this, Localization.PushProgramming);
            DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);
        }

		public override void OnPopped()
		{
			base.OnPopped();
			vm.OnPopped();
		}
	}
}
