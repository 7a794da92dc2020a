/*
 * Provides the app's Xamarin.Forms building blocks: a base content page, themed layouts and views
 * that fade and enable or disable themselves, a blinking image, a check box and a picker whose
 * selection is bindable as a string. The base page takes its background colour and control
 * template from application resources, and keeps loading and message state in bindable properties
 * that callers set through its Show/Hide/OnError methods. Its pop methods act only when the app is
 * in the foreground and this page is visible and on top of the relevant stack. Every animated view
 * registers its State and StateVisible properties through one helper, which holds the callbacks
 * that fade the view and then set its enabled state. Setting StateVisible only writes State, so
 * State drives every transition.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dallenor.Controls;

namespace Dallenor.Controls
{
	/// <summary>
	/// Button that adds four integer padding values, each defaulting to 0; this class stores them
	/// without reacting to changes.
	/// </summary>
	public class DallenorButton : Xamarin.Forms.Button
	{
		public static readonly BindableProperty PaddingTopProperty = BindableProperty.Create (
			propertyName : "PaddingTop",
			returnType : typeof(int),
			declaringType : typeof(DallenorButton),
			defaultValue : 0,
			defaultBindingMode : BindingMode.OneWay);

		public int PaddingTop
		{
			get { return (int)GetValue(PaddingTopProperty);}
			set { SetValue(PaddingTopProperty, value); }
		}

		public static readonly BindableProperty PaddingBottomProperty = BindableProperty.Create (
			propertyName : "PaddingBottom",
			returnType : typeof(int),
			declaringType : typeof(DallenorButton),
			defaultValue : 0,
			defaultBindingMode : BindingMode.OneWay);

		public int PaddingBottom
		{
			get { return (int)GetValue(PaddingBottomProperty);}
			set { SetValue(PaddingBottomProperty, value); }
		}

		public static readonly BindableProperty PaddingLeftProperty = BindableProperty.Create (
			propertyName : "PaddingLeft",
			returnType : typeof(int),
			declaringType : typeof(DallenorButton),
			defaultValue : 0,
			defaultBindingMode : BindingMode.OneWay);

		public int PaddingLeft
		{
			get { return (int)GetValue(PaddingLeftProperty);}
			set { SetValue(PaddingLeftProperty, value); }
		}

		public static readonly BindableProperty PaddingRightProperty = BindableProperty.Create (
			propertyName : "PaddingRight",
			returnType : typeof(int),
			declaringType : typeof(DallenorButton),
			defaultValue : 0,
			defaultBindingMode : BindingMode.OneWay);

		public int PaddingRight
		{
			get { return (int)GetValue(PaddingRightProperty);}
			set { SetValue(PaddingRightProperty, value); }
		}
	}

	public class DallenorStackLayout : Xamarin.Forms.StackLayout
	{
		public DallenorStackLayout() : base()
		{
			// The indexer and cast need a "WindowBackground" resource holding a Color, and
			// Application.Current must already exist when the layout is constructed.
			this.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources ["WindowBackground"];
		}
	}

	public class DallenorContentView : Xamarin.Forms.ContentView
	{
		public DallenorContentView() : base()
		{
			this.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources ["WindowBackground"];
		}
	}

	/// <summary>
	/// Base page whose loading and message flags are bindable properties, so the page's markup or
	/// template can bind to them while code switches them through the methods below.
	/// </summary>
	public class DallenorContentPage : Xamarin.Forms.ContentPage, IBaseView
	{
		public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(
			propertyName : "IsLoading",
			returnType : typeof(bool),
			declaringType : typeof(DallenorContentPage),
			defaultValue : false,
			defaultBindingMode : BindingMode.OneWay);

		public static readonly BindableProperty IsMessageShownProperty = BindableProperty.Create(
			propertyName: "IsMessageShown",
			returnType: typeof(bool),
			declaringType: typeof(DallenorContentPage),
			defaultValue: false,
			defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty MessageProperty = BindableProperty.Create(
			propertyName: "Message",
			returnType: typeof(string),
			declaringType: typeof(DallenorContentPage),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Set by OnAppearing and OnDisappearing; the pop methods read it to skip pages that are
		/// not on screen.
		/// </summary>
		public bool IsVisibleToUser { get; set; }

		public DallenorContentPage()
		{
			BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources ["WindowBackground"];
			// HelpFile is virtual and read inside the base constructor, so a subclass override
			// runs before that subclass's own constructor body; it must not depend on fields set
			// there.
			if (HelpFile != null){
				ToolbarItems.Add (new ToolbarItem(Dallenor.Strings.Localization.Help, "ic_support.png", OpenHelp, ToolbarItemOrder.Default, 0));
			} else {
				// With no help file, a toolbar item with an empty title, the "empty.png" icon and
				// a no-op action is added in place of the help button.
				ToolbarItems.Add (new ToolbarItem("", "empty.png", () => { }, ToolbarItemOrder.Default, 0));
			}

			ControlTemplate = (ControlTemplate)Application.Current.Resources ["AppTemplate"];
		}

		protected override void OnAppearing ()
		{
			// The flag is updated before base.OnAppearing runs, so anything the base call triggers
			// already sees the page as visible.
			IsVisibleToUser = true;
			base.OnAppearing ();
		}

		protected override void OnDisappearing ()
		{
			IsVisibleToUser = false;
			base.OnDisappearing ();
		}

		/// <summary>
		/// Null by default, which gives the placeholder toolbar item; subclasses return a value to
		/// get a Help button that calls OpenHelp.
		/// </summary>
		public virtual string HelpFile { get; }

		public virtual void OnPopped()
		{
		}

		protected virtual void OpenHelp()
		{
			// The returned task is not awaited, so the push finishes after this method returns.
			Navigation.PushAsync(NavigationFactory.CreateHelpPage(HelpFile));
		}

		public void ShowLoading()
		{
			IsLoading = true;
		}

		public void HideLoading()
		{
			IsLoading = false;
		}

		/// <summary>
		/// Shows inline text rather than a dialog by filling Message and setting IsMessageShown;
		/// HideAllMesages undoes both.
		/// </summary>
		private void ShowMessage(string message)
		{
			Message = message;
			IsMessageShown = true;
		}

		public async Task ShowMessageDialog(string title, string message, string button)
		{
			await DisplayAlert(title, message, button);
		}

		public Task<bool> ShowConfirmMessageDialog(string title, string message, string buttonYes, string buttonNo)
		{
			return DisplayAlert(title, message, buttonYes, buttonNo);
		}

		public void OnEmptyContent()
		{
			ShowMessage(Dallenor.Strings.Localization.NoContent);
		}

		public void OnEmptyContent(string customMessage)
		{
			ShowMessage(customMessage);
		}

		/// <summary>
		/// async void, so callers cannot await the dialog, and an exception thrown here is not
		/// returned to them. The error is turned into a title and description; true shows them in
		/// an alert with an OK button, false shows only the description inline.
		/// </summary>
		public async void OnError(Exception e, bool dialog){
			var error = Dallenor.Models.ErrorMessage.CreateMessage(e);
			if (dialog) await ShowMessageDialog(error.Title, error.Description, Dallenor.Strings.Localization.OK);
			else ShowMessage(error.Description);
		}

		/// <summary>
		/// Same choice as the overload above, but a dialog uses the localized Error title with the
		/// given text.
		/// </summary>
		public async void OnError(string message, bool dialog){
			if (dialog) await ShowMessageDialog(Dallenor.Strings.Localization.Error, message, Dallenor.Strings.Localization.OK);
			else ShowMessage(message);
		}

		public void HideAllMesages()
		{
			Message = null;
			IsMessageShown = false;
		}

		/// <summary>
		/// async void, so the caller gets no completion or result. The call returns at once when
		/// the app is in the background or this page is not visible.
		/// </summary>
		public async void PopAsync()
		{
			if(!ApplicationState.Instance.IsForeground || !IsVisibleToUser)
				return;

			var navigation = Navigation;
			// Walks the enumerator to its last element, which is the top of the navigation stack;
			// an empty stack leaves page null, so nothing is popped.
			var stack = navigation.NavigationStack.GetEnumerator();
			Page page = null;
			while(stack.MoveNext()){
				page = stack.Current;
			}

			// Pops only when this page is on top. A second call after the pop finds another page
			// on top and does nothing.
			if(page == this){
				try{
					await navigation.PopAsync ();
				}catch(Exception e){
					// Failures from the pop are logged as warnings rather than rethrown.
					Dallenor.Utils.Logger.W("could't pop page from navigation: " + e.ToString());
				}
			}
		}

		/// <summary>
		/// Same foreground and visibility guard as PopAsync; on Android it delegates to PopAsync,
		/// and on other platforms it works on the modal stack.
		/// </summary>
		public async void PopModalAsync()
		{
			if(!ApplicationState.Instance.IsForeground || !IsVisibleToUser)
				return;

			if(Device.OS == TargetPlatform.Android){
				//Android donesn't support PopModalAsync for DallenorNavigationPage instance
				PopAsync();
			}else{
				bool shouldBeRemoved = false;
				var navigation = Navigation;
				// Takes the last element of the modal stack, i.e. the top modal page.
				var stack = navigation.ModalStack.GetEnumerator();
				Page page = null;
				while(stack.MoveNext()){
					page = stack.Current;
				}

				// A modal DallenorNavigationPage counts as this page when its CurrentPage is this.
				// Otherwise the top modal must be this page itself. Either match allows the pop.
				if(page is Dallenor.Views.DallenorNavigationPage){
					if((page as Dallenor.Views.DallenorNavigationPage).CurrentPage == this)
						shouldBeRemoved = true;
				}else if(page == this){
					shouldBeRemoved = true;
				}

				if(shouldBeRemoved){
					try{
						await navigation.PopModalAsync();
					}catch(Exception e){
						Dallenor.Utils.Logger.W("could't pop page from navigation: " + e.ToString());
					}
				}
			}
		}

		public bool IsLoading
		{
			get { return (bool)GetValue(IsLoadingProperty);}
			set { SetValue(IsLoadingProperty, value); }
		}

		public bool IsMessageShown
		{
			get { return (bool)GetValue(IsMessageShownProperty);}
			set { SetValue(IsMessageShownProperty, value); }
		}

		public string Message
		{
			get { return (string)GetValue(MessageProperty);}
			set { SetValue(MessageProperty, value); }
		}

		/// <summary>
		/// Returns the page itself, so code written against IBaseView can reach the Xamarin.Forms
		/// Page.
		/// </summary>
		public Page Page
		{
			get { return this; }
		}

		/// <summary>
		/// Explicit implementation that hands the interface the page's own Navigation from the base
		/// class.
		/// </summary>
		INavigation IBaseView.Navigation
		{
			get {
				return base.Navigation;
			}
		}
	}

	/// <summary>
	/// Custom ContentPresenter, animate Opacity and IsEnabled by its State property
	/// </summary>
	class AnimatedContentPresenter: Xamarin.Forms.ContentPresenter, AnimatedView
	{
		/// <summary>
		/// Both properties come from AnimatedContentViewHelper, which attaches the fade and enable
		/// callbacks.
		/// </summary>
		public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<AnimatedContentPresenter>();
		public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<AnimatedContentPresenter>();

		/// <summary>
		/// Always 0, so a dimmed presenter fades to fully transparent.
		/// </summary>
		public double OpacityDisabled{ get { return 0d; } }

		public ViewState State
		{
			get { return (ViewState)GetValue(StateProperty) ;}
			set { SetValue(StateProperty, value); }
		}

		public bool StateVisible
		{
			get { return (bool)GetValue(StateVisibleProperty) ;}
			set { SetValue(StateVisibleProperty, value); }
		}
	}

	class AnimatedContentViewHelper
	{
		/// <summary>
		/// Builds the State property for any view that implements AnimatedView. The default is
		/// Enabled, and the property-changed callback is not run for a default value, so a new view
		/// starts without an animation.
		/// </summary>
		public static BindableProperty CreateStateProperty<T>() where T : Xamarin.Forms.View, AnimatedView{
			return BindableProperty.Create (
				propertyName : "State",
				returnType : typeof(ViewState),
				declaringType : typeof(T),
				defaultValue : ViewState.Enabled,
				defaultBindingMode: BindingMode.OneWay,
				propertyChanged: OnStateChanged);
		}

		/// <summary>
		/// Defaults to true, which matches the Enabled default of State.
		/// </summary>
		public static BindableProperty CreateStateVisibleProperty<T>() where T : Xamarin.Forms.View, AnimatedView{
			return BindableProperty.Create (
				propertyName : "StateVisible",
				returnType : typeof(bool),
				declaringType : typeof(T),
				defaultValue : true,
				defaultBindingMode: BindingMode.OneWay,
				propertyChanged: OnStateVisibleChanged);
		}

		/// <summary>
		/// Fades first and sets the enabled state only after the 250 ms fade completes. For
		/// example, DisabledDimmed on a default DisabledGrid fades it to 0.5 and then disables it.
		/// The two "OverrideAll" cases pass true as the second flag to SetIsEnabled where the other
		/// cases pass false, and only the dimmed variants lower opacity. async void, so a quick
		/// second change can start while the first fade is still running.
		/// </summary>
		private async static void OnStateChanged(BindableObject obj, object oldValue, object newValue)
		{
			var control = obj as View;
			switch((ViewState)newValue){
			case ViewState.Enabled:
				await control.FadeTo(1, 250);
				Dallenor.Utils.UIUtils.SetIsEnabled<View>(control, true, false, true);
				break;
			case ViewState.DisabledDimmed:
				await control.FadeTo((control as AnimatedView).OpacityDisabled, 250);
				Dallenor.Utils.UIUtils.SetIsEnabled<View>(control, false, false, true);
				break;
			case ViewState.DisabledOverrideAll:
				await control.FadeTo(1, 250);
				Dallenor.Utils.UIUtils.SetIsEnabled<View>(control, false, true, true);
				break;
			case ViewState.DisabledDimmedOverrideAll:
				await control.FadeTo((control as AnimatedView).OpacityDisabled, 250);
				Dallenor.Utils.UIUtils.SetIsEnabled<View>(control, false, true, true);
				break;
			}
		}

		/// <summary>
		/// Maps true to Enabled and false to DisabledDimmed. The write to State then fires
		/// OnStateChanged, which does the animation.
		/// </summary>
		private static void OnStateVisibleChanged(BindableObject obj, object oldValue, object newValue)
		{
			((AnimatedView)obj).State = ((bool)newValue ? ViewState.Enabled : ViewState.DisabledDimmed);
		}
	}

	/// <summary>
	/// Custom Label, animate Opacity and IsEnabled by its State property
	/// </summary>
	class AnimatedLabel: Xamarin.Forms.Label, AnimatedView
	{
		public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<AnimatedLabel>();
		public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<AnimatedLabel>();

		/// <summary>
		/// Always 0, so a dimmed label disappears completely.
		/// </summary>
		public double OpacityDisabled{ get{ return 0d; } }

		public ViewState State
		{
			get { return (ViewState)GetValue(StateProperty) ;}
			set { SetValue(StateProperty, value); }
		}

		public bool StateVisible
		{
			get { return (bool)GetValue(StateVisibleProperty) ;}
			set { SetValue(StateVisibleProperty, value); }
		}
	}

	/// <summary>
	/// Custom Image, animate image
	/// </summary>
	class BlinkingImage: Xamarin.Forms.Image
	{
		/// <summary>
		/// Last seen IsVisible value; OnPropertyChanged compares against it so that only a change
		/// from hidden to visible starts a loop.
		/// </summary>
		private bool animate = false;
		// Counts started loops, so a loop stops once a newer one has started.
		private int animations = 0;

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (VisualElement.IsVisibleProperty.PropertyName == propertyName)
			{
				var previous_animate = animate;
				animate = this.IsVisible;
				// Starts a loop only on the hidden-to-visible edge. Repeated notifications while
				// visible are ignored, and hiding needs no call, because the loop checks animate.
				if (animate && !previous_animate)
				{
					startAnimation();
				}
			}
		}

		private async void startAnimation() {
			// Each start takes a new number. A loop keeps running only while it holds the latest
			// number and the image is visible. For example, after hide then show, the first loop
			// (1) sees animations == 2 and ends after its current fade-out/fade-in pair, leaving
			// loop 2 running.
			var animation = ++animations;
			await Task.Run (async () => {
				while (animate && animation == animations) {
					// Each pass fades to 0 and back to 1 over 250 ms each, giving one 500 ms
					// blink.
					await this.FadeTo (0, 250);
					await this.FadeTo (1, 250);
				}
			});
		}
	}

	public class CheckBox : View
	{
		/// <summary>
		/// TwoWay by default, so a binding also picks up changes made to Checked from the control
		/// side.
		/// </summary>
		public static readonly BindableProperty CheckedProperty = BindableProperty.Create (
			propertyName : "Checked",
			returnType : typeof(bool),
			declaringType : typeof(CheckBox),
			defaultValue : false,
			defaultBindingMode : BindingMode.TwoWay,
			validateValue : null,
			propertyChanged : OnCheckedChanged);

		public bool Checked{
			get { return (bool)GetValue (CheckedProperty); }
			set { SetValue (CheckedProperty, value); }
		}

		/// <summary>
		/// Runs after Checked changes and passes the new value to CheckedChangedEvent subscribers,
		/// if any.
		/// </summary>
		private static void OnCheckedChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			CheckBox chBox = (CheckBox)bindable;
			chBox.Checked = (bool)newvalue;
			if(chBox.CheckedChangedEvent != null) {
				chBox.CheckedChangedEvent ((bool)newvalue);
			}
		}

		public event CheckChanged CheckedChangedEvent;

		public delegate void CheckChanged(bool isChecked);
	}

	public class DisabledContentView: AnimatedContentView
	{
		/// <summary>
		/// An AnimatedContentView whose dimmed states use 0.5 opacity instead of 0.
		/// </summary>
		public DisabledContentView() : base(0.5d){}
	}

	public class DisabledGrid: Grid, AnimatedView
	{
		public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<DisabledGrid>();
		public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<DisabledGrid>();

		private double opacityDisabled;
		/// <summary>
		/// The parameterless constructor uses 0.5 as the dimmed opacity.
		/// </summary>
		public DisabledGrid() : this(0.5d){}
		public DisabledGrid(double opacityDisabled): base(){
			this.opacityDisabled = opacityDisabled;
		}

		public double OpacityDisabled{ get { return opacityDisabled ;} }

		public ViewState State
		{
			get { return (ViewState)GetValue(StateProperty) ;}
			set { SetValue(StateProperty, value); }
		}

		public bool StateVisible
		{
			get { return (bool)GetValue(StateVisibleProperty) ;}
			set { SetValue(StateVisibleProperty, value); }
		}
	}

	public class AnimatedStackLayout : StackLayout, AnimatedView
	{
		public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<AnimatedStackLayout>();
		public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<AnimatedStackLayout>();

		/// <summary>
		/// Always 0, so dimmed states hide the layout completely.
		/// </summary>
		public double OpacityDisabled{ get{ return 0d; }}

		public ViewState State
		{
			get { return (ViewState)GetValue(StateProperty) ;}
			set { SetValue(StateProperty, value); }
		}

		public bool StateVisible
		{
			get { return (bool)GetValue(StateVisibleProperty) ;}
			set { SetValue(StateVisibleProperty, value); }
		}
	}

	public class DisabledStackLayout : StackLayout, AnimatedView
	{
		public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<DisabledStackLayout>();
		public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<DisabledStackLayout>();

		private double disabledOpacity;

		public DisabledStackLayout() : this(0.5d){
		}

		public DisabledStackLayout(double disabledOpacity) : base(){
			this.disabledOpacity = disabledOpacity;
			// State still holds its Enabled default at this point unless something already changed
			// it. Only a non-Enabled value disables the layout and applies the dimmed opacity
			// without animation.
			if(State != ViewState.Enabled) {
				IsEnabled = false;
				Opacity = OpacityDisabled;
			}
		}

		public double OpacityDisabled{ get { return disabledOpacity ;} }

		public ViewState State
		{
			get { return (ViewState)GetValue(StateProperty) ;}
			set { SetValue(StateProperty, value); }
		}

		public bool StateVisible
		{
			get { return (bool)GetValue(StateVisibleProperty) ;}
			set { SetValue(StateVisibleProperty, value); }
		}
	}

	class ClickableContentView: ContentView
	{
		public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create (
			propertyName : "ClickCommand",
			returnType : typeof(ICommand),
			declaringType : typeof(ClickableContentView),
			defaultValue : null,
			defaultBindingMode : BindingMode.OneWay);

		public ICommand ClickCommand
		{
			get { return (ICommand)GetValue(ClickCommandProperty) ;}
			set { SetValue(ClickCommandProperty, value); }
		}

		public ClickableContentView() : base()
		{
			GestureRecognizers.Add (new TapGestureRecognizer {
				Command = new Command (() => {
					// A tap executes ClickCommand with a null parameter; a null command makes taps
					// do nothing.
					ClickCommand?.Execute(null);
				})
			});
		}
	}

	public class AnimatedContentView : ContentView, AnimatedView
	{
		public static readonly BindableProperty StateProperty = AnimatedContentViewHelper.CreateStateProperty<AnimatedContentView>();
		public static readonly BindableProperty StateVisibleProperty = AnimatedContentViewHelper.CreateStateVisibleProperty<AnimatedContentView>();

		/// <summary>
		/// The opacity used for the dimmed states; the parameterless constructor makes dimmed views
		/// fully transparent.
		/// </summary>
		private double opacityDisabled;
		public AnimatedContentView() : base(){
			opacityDisabled = 0d;
		}

		public AnimatedContentView(double opacityDisabled) : base(){
			this.opacityDisabled = opacityDisabled;
		}

		public double OpacityDisabled{ get { return opacityDisabled ;} }

		public ViewState State
		{
			get { return (ViewState)GetValue(StateProperty) ;}
			set { SetValue(StateProperty, value); }
		}

		public bool StateVisible
		{
			get { return (bool)GetValue(StateVisibleProperty) ;}
			set { SetValue(StateVisibleProperty, value); }
		}
	}

	public class BindablePicker : Xamarin.Forms.Picker
	{
		/// <summary>
		/// Holds the selected entry as its text. Setting it finds the matching item and selects its
		/// index; changing the index writes the text back.
		/// </summary>
		public static Xamarin.Forms.BindableProperty SelectedItemProperty = Xamarin.Forms.BindableProperty.Create(
				propertyName : "SelectedItem",
				returnType : typeof(string),
				declaringType : typeof(BindablePicker),
				defaultValue : null,
				defaultBindingMode : BindingMode.OneWay,
				propertyChanged : OnSelectedItemPropertyChanged);

		/// <summary>
		/// Stored only; this class has no change callback for it.
		/// </summary>
		public static Xamarin.Forms.BindableProperty FontSizeProperty = Xamarin.Forms.BindableProperty.Create(
				propertyName : "FontSize",
				returnType : typeof(double),
				declaringType : typeof(BindablePicker),
				defaultValue : 14d,
				defaultBindingMode : BindingMode.OneWay,
				propertyChanged : null);

		public event SelectedItemChanged SelectedItemChangedEvent;

		public BindablePicker() : base() {
			// Subscribed in the constructor so every index change, from the user or from code,
			// updates SelectedItem and raises SelectedItemChangedEvent.
			this.SelectedIndexChanged += OnSelectedIndexChanged;
		}

		public string SelectedItem {
			get { return (string)GetValue (SelectedItemProperty); }
			set { SetValue (SelectedItemProperty, value); }
		}

		public double FontSize
		{
			get { return (double)GetValue (FontSizeProperty); }
			set { SetValue (FontSizeProperty, value); }
		}

		private void OnSelectedIndexChanged(object sender, EventArgs eventArgs) {
			// An index outside 0..Items.Count-1, such as -1 for no selection, becomes a null
			// SelectedItem. For example, index 2 with items ["a","b","c"] gives "c".
			if (SelectedIndex < 0 || SelectedIndex > Items.Count - 1) {
				this.SelectedItem = null;
			}else{
				this.SelectedItem = this.Items[this.SelectedIndex];
			}

			// Raised on every index change, even when SelectedItem ends up the same value.
			if(SelectedItemChangedEvent != null){
				SelectedItemChangedEvent (this.SelectedItem);
			}
		}

		private static void OnSelectedItemPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			BindablePicker picker = bindable as BindablePicker;

			// A null value leaves SelectedIndex unchanged. Items are compared as strings and the
			// first match wins, so with duplicate entries the earlier index is chosen. A value
			// with no match also leaves the index unchanged.
			if (newvalue != null)
			{
				string newstringvalue = newvalue as string;
				int index = 0;
				foreach (var item in picker.Items)
				{
					if (item == newstringvalue)
					{
						// Setting the index raises SelectedIndexChanged, which writes the same
						// string back into SelectedItem.
						picker.SelectedIndex = index;
						return;
					}
					index ++;
				}
			}
		}

		public delegate void SelectedItemChanged(string item);
	}
}
