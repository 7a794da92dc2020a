/*
 * Runs a sensor settings screen with three tabbed pages (custom settings, profile presets, factory
 * reset), each built only the first time its tab is selected. The constructor creates the three
 * page view models and a coordinating view model that becomes the binding context. It then either
 * builds the selected page at once, when both configured delays are zero or less, or leaves that
 * to OnAppearing. InflatePage can wait a configured delay behind a loading indicator, adds the new
 * page to the pages container, and binds the page's visibility to a flag on the coordinating view
 * model. The edit mode flag lives in the shared EditMode singleton and is forwarded to the view
 * models.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Dallenor.Models;
using Dallenor.ViewModels;
using Dallenor.Converters;
using Dallenor.Controls;
using Dallenor.Strings;
using Dallenor.Config;
using System.Threading.Tasks;

namespace Dallenor.Views {
	public partial class SensorSettings : EditContentPage {
		private SensorSettingsCustomVM customViewModel;
		private SensorSettingsProfilePresetsVM profilePresetsViewModel;
		private SensorSettingsFactoryResetVM factoryResetViewModel;
		private readonly SensorSettingsVM vm;

		private SensorSettingsCustom customPage;
		private SensorSettingsProfilePresets profilePresetsPage;
		private SensorSettingsFactoryReset factoryResetPage;

		public override string HelpFile { get; } = "vlp_legacy";

		/// <summary>
		/// Both delays come from IConfig and are in milliseconds; a value of zero or less means no
		/// wait.
		/// </summary>
		private int delayInflateActivities; // [ms]
		private int delayInflateViews; // [ms]

		/// <summary>
		/// Becomes true once any page has been built; onBeforeInflate uses it to switch to the
		/// shorter view delay.
		/// </summary>
		private bool isAnyPageInflated { get { return customPage != null || profilePresetsPage != null || factoryResetPage != null; } }

		public SensorSettings(Sensor sensor, bool ble) {
			#region Init tweak
			IConfig config = DependencyService.Get<IConfig>();
			delayInflateActivities = config.DelayBeforeInflatingHeavyActivities;
			delayInflateViews = config.DelayBeforeInflatingHeavyViews;
			#endregion

			// Model
			customViewModel = new SensorSettingsCustomVM(this, sensor, ble);
			customViewModel.EditContentPage = this; // Pointer to allow to delegate Edit method.

			this.factoryResetViewModel = new SensorSettingsFactoryResetVM(sensor, ble);

			// A BLE sensor gets the BLE profile whatever its photocell flag is.
			ProfileType profileType = ble ? ProfileType.BLE : (sensor.IsPhotoCellOnly ? ProfileType.VLP_PHOTOCELL_ONLY : ProfileType.VLP);
			this.profilePresetsViewModel = new SensorSettingsProfilePresetsVM(this, sensor, profileType);

			// The coordinating view model gets all three page view models; InflatePage treats its
			// Page value 0 as custom, 1 as presets and 2 as factory reset.
			this.vm = new SensorSettingsVM(this, sensor, ble, this.Navigation, customViewModel, profilePresetsViewModel, factoryResetViewModel);
			this.BindingContext = vm;

			// View
			ShowLoading();

			InitializeComponent();

			// Initialize the view before inflating
			vm.Initialize(Resources);

			DallenorNavigationPage.SetCenterTitle(this, StringResources.GetSensorActionBarTitle(sensor));
			DallenorNavigationPage.SetCenterSubtitle(this, Localization.SensorSettings);
			DallenorNavigationPage.SetCenterMode(this, DallenorNavigationPage.CenterMode.TitleSubtitle);

			// When either delay is positive, building is left to OnAppearing, so the wait happens
			// after the page is on screen.
			if (delayInflateActivities <= 0 && delayInflateViews <= 0) {
				InflatePage(this.vm.Page);
			}

			// Workaround: Send the Reset&Program message when the user clicks on "Clear" label
			this.labelResetToDefault.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => {
				if (await DisplayAlert(
					Localization.SensorSettingsClearDialogTitle,
					Localization.SensorSettingsClearDialogDescription,
					Localization.SensorSettingsClearButton,
					Localization.Cancel)) {

					(BindingContext as SensorSettingsVM).ResetToDefault.Execute(null);
					this.customPage.resetPin();
				}
			} ) });
		}
		protected override void OnAppearing() {
			base.OnAppearing();

			// This handles the deferred case from the constructor; once any page exists, later
			// appearances do not build again.
			if (!isAnyPageInflated) {
				InflatePage(this.vm.Page);
			}

			customViewModel.OnAppearing();
		}
		protected override void OnDisappearing() {
			base.OnDisappearing();
			customViewModel.OnDisappearing();
		}

		public void RemoveProfilePresetsPage() {
			if (this.profilePresetsPage != null) {
				this.pages.Children.Remove(this.profilePresetsPage);
				this.profilePresetsPage = null;
			}
		}

		public void SetupToolbar() {
			// The edit toolbar item shows only on the custom tab, and only after its view model
			// has loaded; any other tab removes it.
			if (this.vm.Page == 0) {
				// Custom settings page
				if (this.customViewModel.IsLoaded) {
					// The page content has been loaded. Load the edit mode button
					AddEditToolbarItem(this.customViewModel.UIElements.Count);
				}
			} else {
				RemoveEditToolbarItem();
			}
		}

		/// <summary>
		/// This is async void, so callers cannot await it and exceptions are not returned to them.
		/// Rapid tab switches can interleave across the delays; each page is still built once.
		/// </summary>
		public async void InflatePage(int page) {			
			SetupToolbar();

			if (page == 0) {
				// Page: Custom                
				if (this.customPage == null) {
					// The await can yield, so the null check is repeated after it.
					await this.onBeforeInflate(false);
					// A reselect during the delay may have built the page already.
					if (this.customPage != null) return;

					this.customPage = new SensorSettingsCustom(this.customViewModel);
					this.customPage.SetBinding(IsVisibleProperty, new Binding(nameof(SensorSettingsVM.IsCustomPageOpened)) { Source = this.BindingContext });
					this.pages.Children.Add(this.customPage);
				} else {
					// For a custom page that already exists, reselecting it notifies its view
					// model instead of building it again.
					this.customViewModel.OnPageSelected();
				}
			} else {
				// Another page is selected: hide messages
				HideAllMesages();

				if (page == 1) {
					// Page: Profile presets
					if (this.profilePresetsPage == null) {
						// Passing true makes presets always wait delayInflateActivities, even when
						// other pages already exist.
						await this.onBeforeInflate(true);
						if (this.profilePresetsPage != null) return;

						this.profilePresetsPage = new SensorSettingsProfilePresets(this.profilePresetsViewModel);
						this.profilePresetsPage.SetBinding(IsVisibleProperty, new Binding(nameof(SensorSettingsVM.IsProfilePresetsPageOpened)) { Source = this.BindingContext });
						this.pages.Children.Add(this.profilePresetsPage);

						this.onAfterInflate();
					}
				} else if (page == 2) {
					// Page: Factory Reset
					if (this.factoryResetPage == null) {
						await this.onBeforeInflate(false);
						if (this.factoryResetPage != null) return;

						this.factoryResetPage = new SensorSettingsFactoryReset(this, this.factoryResetViewModel);
						this.factoryResetPage.SetBinding(IsVisibleProperty, new Binding(nameof(SensorSettingsVM.IsFactoryResetPageOpened)) { Source = this.BindingContext });
						this.pages.Children.Add(this.factoryResetPage);

						this.onAfterInflate();
					}
				}
			}
		}

		private async Task onBeforeInflate(bool longDelay) {
			// Example: with a views delay of 100 and an activities delay of 400, the first page
			// built waits 400, a later custom or factory reset page waits 100, and presets always
			// wait 400.
			int delay = this.isAnyPageInflated && !longDelay ? this.delayInflateViews : this.delayInflateActivities; // [ms]

			// With no delay there is no loading indicator and the task completes at once, so the
			// page is built in the same call.
			if (delay > 0) {
				ShowLoading();
				await Task.Delay(delay);
			}
		}
		private void onAfterInflate() {
			HideLoading();
		}

		protected override bool IsEditModeEnabled() {
			return EditMode.Instance.IsSensorSettingsEditEnabled;
		}

		/// <summary>
		/// The flag is stored in the singleton first, so both view models read the new value when
		/// they are notified.
		/// </summary>
		protected override void SetEditModeEnabled(bool enabled) {
			EditMode.Instance.IsSensorSettingsEditEnabled = enabled;
			this.customViewModel.onEditModeEnabledChanged();
			this.vm.OnEditModeChanged();
		}

		protected override void CancelEditMode() {
			EditMode.Instance.CancelSensorSettingsEditMode();
		}

		/// <summary>
		/// The base handling runs before the custom view model handles the save.
		/// </summary>
		protected override void onEditModeSaveClicked() {
			base.onEditModeSaveClicked();
			this.customViewModel.onEditModeSaveClicked();
		}
	}
}
