namespace Dallenor.Views
{
    public partial class BLEPushProgramming : Dallenor.Controls.DallenorContentPage
    {
        public delegate Dallenor.ViewModels.BLEPushProgrammingBaseVM CreateViewModel(Dallenor.Controls.IBaseView view, Dallenor.Controls.ToastMessage toast, Dallenor.Views.BLEFixturesRowsView fixturesListView, Xamarin.Forms.ResourceDictionary resources);

	    private Dallenor.ViewModels.BLEPushProgrammingBaseVM model;

        public static void PageInitialize(Xamarin.Forms.Page page)
        {
            DallenorNavigationPage.SetCenterTitle(page, Strings.Localization.BLECustomSettings);
            DallenorNavigationPage.SetCenterSubtitle(page, Strings.Localization.PushProgramming);
            DallenorNavigationPage.SetCenterMode(page, DallenorNavigationPage.CenterMode.TitleSubtitle);
        }

        public override string HelpFile
        {
            get { return "vlp_legacy"; }
        }

        public BLEPushProgramming(CreateViewModel viewModelCreator)
		{
            Resources = new Xamarin.Forms.ResourceDictionary();

		    InitializeComponent ();
            var bleFixturesRowsView = new BLEFixturesRowsView(this, bleFixturesList, (baseView, fixture) =>
            {
                var view = new Dallenor.Controls.FixtureRowItem(baseView, bleFixturesList, model, fixture, true, false, model.Pin);
                view.CheckBox.CheckedChangedEvent += isChecked =>
                {
                    if (isChecked)
                        model.AddSelectedFicture(view.Fixture);
                    else
                        model.RemoveSelectedFixture(view.Fixture);
                };
                return view;
            });
            model = viewModelCreator(this, toast, bleFixturesRowsView, Resources);
            BindingContext = model;
            bleProgress.BindingContext = model;
            bleFinishToast.BindingContext = model;
            PageInitialize(this);
        }

        protected override void OnAppearing()
		{
			base.OnAppearing ();
		    model.OnAppearing();
            bleProgress.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing ();
		    model.OnDisappearing();
            bleFixturesList.DismissPopup();
            bleProgress.OnDisappearing();
		}

		public override void OnPopped()
		{
			base.OnPopped ();
            model.OnPopped();
		}
	}
}
