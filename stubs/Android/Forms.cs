// Stands in for Xamarin.Forms.Platform.Android (+ .AppCompat): Forms.Init, FormsAppCompatActivity,
// ExportRendererAttribute, the renderer bases the head derives from, and the Platform that shows the
// app's pages: it keeps the modal stack, sends Appearing/Disappearing, gives each shown element the
// renderer registered for it, shows DisplayAlert/DisplayActionSheet as dialogs and handles Back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using StandIn;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AContext = Android.Content.Context;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static AContext Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(AContext activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            IsInitialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            // The idiom is always Phone here; Xamarin.Forms on Android picks Tablet when the
            // smallest screen width is 600 dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PhoneInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes for a 1080 by 1920 display at scale 3, whatever device the activity runs
            /// on; Xamarin.Forms on Android reads them from the display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>Animation frames every 16 ms on the UI thread while animations run.</summary>
        class PhoneTicker : Ticker
        {
            int generation;
            bool running;
            protected override void EnableTimer() { if (!running) { running = true; Tick(++generation); } }
            protected override void DisableTimer() => running = false;
            void Tick(int g) => Looper.Main.Post(() => { if (running && g == generation) { SendSignals(16); Tick(g); } }, 16);
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Looper.Main.IsCurrent;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => Looper.Main.Post(action);
            public Ticker CreateTicker() => new PhoneTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) =>
                string.Concat(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 18, NamedSize.Large => 22, NamedSize.Title => 24, NamedSize.Header => 14, _ => 14 };
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
            /// <summary>
            /// Returns null, so no isolated storage is given; Xamarin.Forms on Android returns a
            /// store backed by .NET isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => null;
            /// <summary>
            /// Only prints the address; Xamarin.Forms on Android starts an ACTION_VIEW intent for
            /// it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Phone.Print("[phone] opened " + uri);
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                void Next() => Looper.Main.Post(() => { if (callback()) Next(); }, (long)interval.TotalMilliseconds);
                Next();
            }
            public void QuitApplication() => Phone.Top?.Finish();
            /// <summary>
            /// Every native size comes out 0 by 0 here; Xamarin.Forms on Android measures the
            /// renderer's view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The activity that hosts a Forms application: it starts it, sends it to sleep and
    /// back, and gives it the Back key.</summary>
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        Application application;
        Platform platform;
        bool started, paused;

        /// <summary>The layout navigation pages inflate for their toolbar; 0 for a plain Toolbar.</summary>
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            platform = new Platform(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started) application?.SendStart();
            started = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused) application?.SendResume();
            paused = false;
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (platform?.SendBackButtonPressed() != true) base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            platform?.Close();
        }
    }

    /// <summary>The window the app's pages show in.</summary>
    public class Platform : INavigation
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly Application application;
        readonly List<Page> modals = new List<Page>();
        readonly List<Page> removed = new List<Page>();
        readonly HashSet<Cell> appearedCells = new HashSet<Cell>();
        List<Page> shown = new List<Page>();
        Page mainPage;

        public static Platform Current { get; private set; }

        internal Platform(Application application)
        {
            Current?.Close();
            Current = this;
            this.application = application;
            application.NavigationProxy.Inner = this;
            mainPage = application.MainPage;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage)) return;
                removed.Add(mainPage);
                removed.AddRange(modals);
                modals.Clear();
                mainPage = application.MainPage;
            };
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) => Looper.Main.Post(() =>
            {
                var dialog = new global::Android.App.AlertDialog { Title = a.Title, Message = a.Message, CancelListener = new Cancelled(() => a.SetResult(false)) };
                if (a.Accept != null) dialog.AddButton(-1, a.Accept, () => a.SetResult(true));
                dialog.AddButton(-2, a.Cancel, () => a.SetResult(false));
                dialog.Show();
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) => Looper.Main.Post(() =>
            {
                var dialog = new global::Android.App.AlertDialog { Title = a.Title, CancelListener = new Cancelled(() => a.SetResult(a.Cancel)) };
                var items = new[] { a.Destruction }.Concat(a.Buttons ?? new string[0]).Where(b => b != null).ToList();
                for (var i = 0; i < items.Count; i++) { var item = items[i]; dialog.AddButton(i, item, () => a.SetResult(item)); }
                if (a.Cancel != null) dialog.AddButton(int.MaxValue, a.Cancel, () => a.SetResult(a.Cancel));
                dialog.Show();
            }));
            Looper.Main.Idle += Render;
            Phone.Invalidate();
        }

        /// <summary>The activity is gone or a new window replaces this one: it stops showing pages
        /// and dialogs.</summary>
        internal void Close()
        {
            if (Current == this) Current = null;
            Looper.Main.Idle -= Render;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
        }

        /// <summary>The page on top: the last modal, else the application's MainPage.</summary>
        public Page Root => modals.LastOrDefault() ?? mainPage;

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            renderers.TryGetValue(element, out var r) ? r : null;

        /// <summary>The pages on screen: the root and, inside containers, their current pages.</summary>
        public static IEnumerable<Page> Pages(Page page)
        {
            if (page == null) yield break;
            yield return page;
            var inner = page is FlyoutPage f ? new[] { f.Flyout, f.Detail } : page is IPageContainer<Page> c ? new[] { c.CurrentPage } : new Page[0];
            foreach (var p in inner.SelectMany(Pages)) yield return p;
        }

        /// <summary>The elements of the tree from the given one down, list rows included; with
        /// visibleOnly, hidden elements are left out with all they hold, and a flyout page shows
        /// its flyout when presented (covering the detail), else its detail.</summary>
        public static IEnumerable<Element> Walk(Element element, bool visibleOnly)
        {
            if (element == null || visibleOnly && element is VisualElement v && !v.IsVisible) yield break;
            yield return element;
            IEnumerable<Element> children;
            if (element is FlyoutPage f) children = !visibleOnly ? new[] { f.Flyout, f.Detail } : new[] { f.IsPresented ? f.Flyout : f.Detail };
            else if (element is IPageContainer<Page> c) children = new[] { c.CurrentPage };
            else if (element is ViewCell vc) children = new[] { vc.View };
            else if (element is ListView lv) children = Rows(lv);
            else children = ((IElementController)element).LogicalChildren;
            foreach (var child in children.ToList())
                foreach (var e in Walk(child, visibleOnly)) yield return e;
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ListView, Dictionary<object, Cell>> rowCells = new();

        static IEnumerable<Element> Rows(ListView list)
        {
            var controller = (IListViewController)list;
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var rows = new List<Element> { controller.HeaderElement };
            // With RecycleElement each lookup builds a new cell, so the cells shown are kept, one an
            // item, as the platform's recycled views are.
            var shown = rowCells.GetOrCreateValue(list);
            void Add(ITemplatedItemsList<Cell> from, int i)
            {
                var item = from.ListProxy[i];
                if (list.CachingStrategy == ListViewCachingStrategy.RetainElement || item == null) rows.Add(from[i]);
                else rows.Add(shown.TryGetValue(item, out var cell) ? cell : shown[item] = from[i]);
            }
            for (var i = 0; i < items.Count; i++)
            {
                Add(items, i);
                // A group's rows are kept the same way.
                var group = list.IsGroupingEnabled ? items.GetGroup(i) : null;
                for (var j = 0; j < (group?.Count ?? 0); j++) Add(group, j);
            }
            rows.Add(controller.FooterElement);
            return rows.Where(r => r != null);
        }

        /// <summary>Runs when the UI thread falls idle, as a layout pass would: pages that left the
        /// screen disappear, new ones appear, every element gets its renderer.</summary>
        void Render()
        {
            var now = Pages(Root).ToList();
            foreach (var p in Enumerable.Reverse(shown).Where(p => !now.Contains(p))) p.SendDisappearing();
            var before = shown;
            shown = now;
            foreach (var p in now.Where(p => !before.Contains(p))) p.SendAppearing();
            foreach (var page in removed.ToList())
                foreach (var e in Walk(page, false).OfType<VisualElement>())
                    if (renderers.TryGetValue(e, out var r)) { renderers.Remove(e); r?.Dispose(); }
            removed.Clear();
            foreach (var e in Walk(Root, false))
            {
                if (e is Cell cell && e.Parent is ListView list && appearedCells.Add(cell)) ((IListViewController)list).SendCellAppearing(cell);
                if (!(e is VisualElement ve) || renderers.TryGetValue(ve, out _)) continue;
                ve.IsPlatformEnabled = true;
                var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(ve);
                renderers.Add(ve, renderer);
                if (renderer == null) continue;
                renderer.SetElement(ve);
                // Each new renderer's view is attached and laid out once, always at 1080 by 1920,
                // and not again; Android lays views out at the bounds the Forms layout gives them,
                // each time those change.
                renderer.View.DispatchAttachedToWindow();
                (renderer.View as AViewGroup)?.DispatchLayout(1080, 1920);
            }
        }

        /// <summary>The element that has the focus (the one the keyboard types into).</summary>
        public static VisualElement Focused { get; private set; }

        internal static void SetFocus(VisualElement element, bool focus)
        {
            if (focus == (Focused == element)) return;
            var old = Focused;
            Focused = focus ? element : null;
            if (old != null) ((IElementController)old).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            if (focus) ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        /// <summary>Back: the top modal handles it or is closed; else the main page handles it.</summary>
        public bool SendBackButtonPressed()
        {
            var top = modals.LastOrDefault();
            if (top == null) return mainPage?.SendBackButtonPressed() == true;
            if (!top.SendBackButtonPressed()) PopModalAsync();
            return true;
        }

        public IReadOnlyList<Page> ModalStack => modals;
        public IReadOnlyList<Page> NavigationStack => new Page[0];
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task PushModalAsync(Page page, bool animated)
        {
            modals.Add(page);
            Phone.Invalidate();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals.Last();
            modals.Remove(page);
            removed.Add(page);
            Phone.Invalidate();
            return Task.FromResult(page);
        }

        static Exception NotSupported() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public void InsertPageBefore(Page page, Page before) => throw NotSupported();
        public Task<Page> PopAsync() => throw NotSupported();
        public Task<Page> PopAsync(bool animated) => throw NotSupported();
        public Task PopToRootAsync() => throw NotSupported();
        public Task PopToRootAsync(bool animated) => throw NotSupported();
        public Task PushAsync(Page page) => throw NotSupported();
        public Task PushAsync(Page page, bool animated) => throw NotSupported();
        public void RemovePage(Page page) => throw NotSupported();

        class Cancelled : Java.Lang.Object, global::Android.Content.IDialogInterfaceOnCancelListener
        {
            readonly Action action;
            public Cancelled(Action action) { this.action = action; }
            public void OnCancel(global::Android.Content.IDialogInterface dialog) => action();
        }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>A native view group standing for one Forms element; follows its property changes.
    /// A click on it (or on a control it listens to) is a tap on the element.</summary>
    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer, AView.IOnClickListener where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(Forms.Context) { }
        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;
        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) { old.PropertyChanged -= OnElementPropertyChanged; old.FocusChangeRequested -= OnFocusChangeRequested; }
            Element = element;
            if (element != null) { element.PropertyChanged += OnElementPropertyChanged; element.FocusChangeRequested += OnFocusChangeRequested; }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e) => Platform.SetFocus(Element, e.Focus);
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        public virtual void OnClick(AView v)
        {
            if (Element is View view)
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(view);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => null;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (Control == null && CreateNativeControl() is TNativeView control) SetNativeControl(control);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        protected override global::Android.Widget.TextView CreateNativeControl() => new global::Android.Widget.TextView(Context);
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
        public override void OnClick(AView v) => ((IButtonController)Element).SendClicked();

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            Control.SetOnClickListener(this);
        }
    }

    public class EntryEditText : global::Android.Widget.EditText { public EntryEditText(AContext context) : base(context) { } }

    public class EntryRenderer : ViewRenderer<Entry, EntryEditText>
    {
        protected override EntryEditText CreateNativeControl() => new EntryEditText(Context);
    }

    /// <summary>A tap on the picker opens a dialog listing its items; choosing one selects it.</summary>
    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            Control.SetOnClickListener(this);
        }

        public override void OnClick(AView v)
        {
            var dialog = new global::Android.App.AlertDialog { Title = Element.Title };
            for (var i = 0; i < Element.Items.Count; i++) { var index = i; dialog.AddButton(i, Element.Items[i], () => Element.SelectedIndex = index); }
            dialog.Show();
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, global::Android.Widget.SearchView>
    {
        protected override global::Android.Widget.SearchView CreateNativeControl() => new global::Android.Widget.SearchView(Context);
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        protected override global::Android.Widget.ListView CreateNativeControl() => new global::Android.Widget.ListView(Context);
    }

    public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView>
    {
        protected override global::Android.Widget.ImageView CreateNativeControl() => new global::Android.Widget.ImageView(Context);
    }

    public static class FontExtensions
    {
        public static float ToScaledPixel(this Font self) =>
            (float)(self.FontSize > 0 ? self.FontSize : Device.GetNamedSize(NamedSize.Default, typeof(Label)));
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            byte C(double v) => (byte)(Math.Max(0, Math.Min(1, v)) * 255);
            return new global::Android.Graphics.Color(C(self.R), C(self.G), C(self.B), C(self.A));
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    using global::Android.Support.V7.Widget;

    /// <summary>Shows a NavigationPage under a toolbar.</summary>
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        Toolbar _toolbar;

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && _toolbar == null)
            {
                // Only the toolbar becomes a child here and its title and buttons are never set;
                // the pages of the stack get renderers of their own from Platform.Render instead
                // of being shown inside this view as on Android.
                _toolbar = FormsAppCompatActivity.ToolbarResource == 0 ? new Toolbar(Context) : (Toolbar)Phone.Inflate(FormsAppCompatActivity.ToolbarResource, Context);
                AddView(_toolbar);
            }
        }
    }
}
