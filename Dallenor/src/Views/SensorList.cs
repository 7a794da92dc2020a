/*
 * Code-behind for the sensor list page, which binds a list view to a SensorListVM and forwards
 * edit-mode buttons and appearance events to it. The on/off state of edit mode is read and written
 * through the shared EditMode.Instance sensor flag, not held on the page.
 */
using Dallenor.ViewModels;
using Xamarin.Forms;


using Dallenor.Controls;
using Dallenor.Models;


namespace Dallenor.Views
{
    public partial class SensorList : EditContentPage
    {
        SensorListVM model;

        public override string HelpFile { get; } = "vlp_legacy";

        public static void PageInitialize(Page page)
        {
            DallenorNavigationPage.SetCenterMode(page, DallenorNavigationPage.CenterMode.Logo);
        }

        public SensorList()
        {
            InitializeComponent();
            // Each row template receives this page through parentValues.
            SensorListView.ItemTemplate = new DataTemplate(new SensorRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

			// The model is created after InitializeComponent because it needs SensorListView,
			// which exists only once the XAML is loaded.
			model = new SensorListVM(this, this, SensorListView);
            BindingContext = model;
            model.InterPageNavigation = this.Navigation;

            PageInitialize(this);
        }

        protected override void onEditModeEnabledClicked()
        {
            // The base handler runs before the model's, the same order the save and cancel
            // overrides use.
            base.onEditModeEnabledClicked();
            model.onEditModeEnableClicked();
        }

        protected override void onEditModeSaveClicked()
        {
            base.onEditModeSaveClicked();
            model.onEditModeSaveClicked();
        }

        protected override void onEditModeCancelClicked()
        {
            base.onEditModeCancelClicked();

            model.onEditModeCancelClicked();
        }

        protected override bool IsEditModeEnabled()
        {
            return EditMode.Instance.IsSensorEditEnabled;
        }

        protected override void SetEditModeEnabled(bool enabled)
        {
            EditMode.Instance.IsSensorEditEnabled = enabled;
        }

        protected override void CancelEditMode()
        {
            EditMode.Instance.CancelSensorEditMode();
        }

		/// <summary>
		/// Lifecycle events reach the model after the base page has handled them.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			model.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			model.OnDisappearing();
		}


    }
}
