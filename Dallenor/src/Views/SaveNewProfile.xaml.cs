/*
 * Builds the page for saving a new profile and highlights whichever of two mode labels is
 * selected. The constructor sets a view model over the profile as BindingContext before
 * InitializeComponent, then initializes it with the page's Resources. It binds the page's
 * OnModeSelected property two-way to the view model's, so each change recolors both labels and
 * their containers. It also sets the navigation bar title and subtitle.
 */
using Dallenor.Controls;
using Dallenor.Models;
using Dallenor.Strings;
using Dallenor.ViewModels;
using Xamarin.Forms;

namespace Dallenor.Views
{
    public partial class SaveNewProfile : DallenorContentPage
    {
        public override string HelpFile { get; } = "vlp_legacy";

        /// <summary>
        /// The default of -1 stands for no mode selected, which gives both labels the unselected
        /// colors.
        /// </summary>
        public BindableProperty OnModeSelectedProperty = BindableProperty.Create("OnModeSelected", typeof(int),
            typeof(SaveNewProfile), -1, BindingMode.TwoWay, propertyChanged: OnModeSelectedChanged);

        public SaveNewProfile(Sensor sensor, Profile profile)
        {
            var vm = new SaveNewProfileVM(this, Navigation, profile);
            BindingContext = vm;

            InitializeComponent();

            vm.Initialize(Resources);
            // A change in the bound value raises OnModeSelectedChanged; a value of -1 equals the
            // default and raises nothing.
            SetBinding(OnModeSelectedProperty, new Binding("OnModeSelected", source: BindingContext));

            onMode0.FontSize = (double)App.Current.Resources["SaveNewProfileModeFontSize"];
            onMode1.FontSize = (double)App.Current.Resources["SaveNewProfileModeFontSize"];

            PageInitialize(this, sensor);
            // Without this call, a view model starting at -1 would leave the labels with their
            // XAML colors.
            if ((BindingContext as SaveNewProfileVM).OnModeSelected == -1)
            {
                OnModeSelectedChanged(this, null, -1);
            }
        }

        private static void OnModeSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SaveNewProfile _this = (bindable as SaveNewProfile);
            // For example, 1 gives onMode1 the selected colors and onMode0 the unselected ones;
            // any value other than 0 or 1 leaves both unselected.
            int selectedMode = (int)newValue;
            _this.onMode0.TextColor = selectedMode == 0 ? (Color)App.Current.Resources["SaveNewProfileModeLabelSelected"] : (Color)App.Current.Resources["SaveNewProfileModeLabelUnselected"];
            _this.onMode1.TextColor = selectedMode == 1 ? (Color)App.Current.Resources["SaveNewProfileModeLabelSelected"] : (Color)App.Current.Resources["SaveNewProfileModeLabelUnselected"];
            _this.onMode0Container.BackgroundColor = selectedMode == 0 ? (Color)App.Current.Resources["SaveNewProfileModeLabelBackgroundSelected"]
                : (Color)App.Current.Resources["SaveNewProfileModeLabelBackgroundUnselected"];
            _this.onMode1Container.BackgroundColor = selectedMode == 1 ? (Color)App.Current.Resources["SaveNewProfileModeLabelBackgroundSelected"]
                : (Color)App.Current.Resources["SaveNewProfileModeLabelBackgroundUnselected"];
        }

        /// <summary>
        /// Title comes from the sensor, the subtitle is a fixed localized string, and both show
        /// together.
        /// </summary>
        public static void PageInitialize(Page page, Sensor sensor)
        {
            DallenorNavigationPage.SetCenterTitle(page, StringResources.GetSensorActionBarTitle(sensor));
            DallenorNavigationPage.SetCenterSubtitle(page, Strings.Localization.SaveNewProfile);
            DallenorNavigationPage.SetCenterMode(page, DallenorNavigationPage.CenterMode.TitleSubtitle);
        }
    }
}
