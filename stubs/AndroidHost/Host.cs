// The host that plays the phone (DESIGN.md): launches the app's MainLauncher activity, prints the
// screen as text, and taps, types and presses Back as a user would. The console loop (Program.cs)
// and the tests drive the app through this class. One app per process: the stand-in's state is static.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public class Host
    {
        readonly object printGate = new object();
        string lastPrinted;

        /// <summary>Starts the app as the launcher would, with HOME (the app's data folder) set to
        /// dataDir when given, and waits until its first screen has settled.</summary>
        public static Host Start(string dataDir = null, string serviceUrl = null)
        {
            if (dataDir != null)
            {
                Directory.CreateDirectory(dataDir);
                Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(dataDir));
            }
            // The app's one service-address setting, pointed at the backend replacement.
            if (serviceUrl != null) Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("ServiceUrl", serviceUrl);
            Looper.Main.Start();
            // A second start in the same process first closes the app that runs.
            Looper.Main.Run(() => { Phone.Dialogs.Clear(); Phone.Activities.ForEach(a => a.Finish()); return 0; });
            Phone.Launch(FindLauncher());
            var host = new Host();
            host.Settle();
            return host;
        }

        /// <summary>The activity marked MainLauncher, found in the app beside the program, as
        /// Android finds it through the manifest.</summary>
        static Type FindLauncher()
        {
            var android = typeof(Activity).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try { assembly = Assembly.LoadFrom(file); } catch (BadImageFormatException) { continue; }
                if (!assembly.GetReferencedAssemblies().Any(r => r.Name == android)) continue;
                var launcher = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher != null) return launcher;
            }
            throw new InvalidOperationException("no activity with MainLauncher = true");
        }

        /// <summary>Waits until the UI thread has had nothing to do for a while (at most maxMs).</summary>
        public void Settle(int maxMs = 10000)
        {
            var quiet = 0;
            for (var waited = 0; waited < maxMs && quiet < 4; waited += 25)
            {
                Thread.Sleep(25);
                quiet = Looper.Main.IsIdle(25) ? quiet + 1 : 0;
            }
        }

        /// <summary>The screen as text: title, toolbar items, what is shown, then any open dialog.</summary>
        public string Screen() => Looper.Main.Run(() =>
        {
            var text = new StringBuilder();
            var root = Platform.Current?.Root;
            if (root != null)
            {
                var pages = Platform.Walk(root, true).OfType<Page>().ToList();
                var title = pages.Select(p => ToolbarText(p) ?? p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t));
                text.AppendLine("== " + (title ?? "") + " ==");
                var items = pages.SelectMany(p => p.ToolbarItems).Where(i => !string.IsNullOrEmpty(i.Text)).Select(i => i.Text + (i.IsEnabled ? "" : " (disabled)")).ToList();
                if (ClosedFlyout(pages) != null) items.Insert(0, Menu);
                if (items.Count > 0) text.AppendLine("toolbar: " + string.Join(" | ", items.Select(i => "[" + i + "]")));
                Cell row = null;
                var rowText = new List<string>();
                foreach (var e in Platform.Walk(root, true))
                {
                    var cell = e as Cell ?? RowOf(e);
                    if (cell != row) { Flush(text, rowText); row = cell; }
                    var shown = Describe(e);
                    if (shown == null) continue;
                    if (row != null) rowText.Add(shown);
                    else text.AppendLine("  " + shown);
                }
                Flush(text, rowText);
            }
            foreach (var dialog in Phone.Dialogs)
            {
                text.AppendLine("-- dialog: " + dialog.Title + " --");
                if (!string.IsNullOrEmpty(dialog.Message)) text.AppendLine("  " + dialog.Message);
                if (dialog.ContentView is Android.Widget.EditText edit) text.AppendLine("  [entry] " + edit.Text);
                if (dialog is AlertDialog alert) text.AppendLine("  " + string.Join(" ", alert.Buttons.Select(b => "[ " + b + " ]")));
            }
            return text.ToString();
        });

        /// <summary>The drawer toggle the toolbar shows while a flyout page's detail is at its root.</summary>
        const string Menu = "menu";

        static FlyoutPage ClosedFlyout(List<Page> pages) => pages.OfType<FlyoutPage>().FirstOrDefault(f =>
            !f.IsPresented && f.Flyout != null && !(f.Detail is NavigationPage n && n.StackDepth > 1));

        /// <summary>The texts a page's native toolbar shows (its renderer's), if it has one.</summary>
        static string ToolbarText(Page page)
        {
            var toolbar = Native(Platform.GetRenderer(page)?.View).OfType<Android.Support.V7.Widget.Toolbar>().FirstOrDefault();
            var texts = Native(toolbar).OfType<Android.Widget.TextView>().Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();
            return texts.Count > 0 ? string.Join(" / ", texts) : null;
        }

        static IEnumerable<Android.Views.View> Native(Android.Views.View view)
        {
            if (view == null || view.Visibility == Android.Views.ViewStates.Gone) yield break;
            yield return view;
            if (view is Android.Views.ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var v in Native(group.GetChildAt(i))) yield return v;
        }

        static void Flush(StringBuilder text, List<string> row)
        {
            if (row.Count > 0) text.AppendLine("  - " + string.Join(" | ", row));
            row.Clear();
        }

        static Cell RowOf(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent) if (e is Cell c && c.Parent is ListView) return c;
            return null;
        }

        static object Get(object o, string property) =>
            o.GetType().GetProperties().FirstOrDefault(p => p.Name == property && p.GetIndexParameters().Length == 0)?.GetValue(o);

        /// <summary>How one element shows on the text screen; null for what shows no text.</summary>
        static string Describe(Element e)
        {
            // A layout draws no text of its own; its children show it (a TabView's label).
            var text = e is Layout ? null : Get(e, "Text") as string ?? (e as Label)?.FormattedText?.ToString();
            var state = Get(e, "IsToggled") ?? Get(e, "IsChecked") ?? Get(e, "Checked") ?? Get(e, "On");
            var disabled = e is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (e)
            {
                case Button _: return "[ " + text + " ]" + disabled;
                case Picker p: return "[picker " + p.Title + "] " + p.SelectedItem + disabled;
                case InputView input:
                    var value = e is Entry entry && entry.IsPassword ? new string('*', text?.Length ?? 0) : text;
                    return "[entry " + Get(e, "Placeholder") + "] " + value + disabled;
                case ActivityIndicator a: return a.IsRunning ? "(busy)" : null;
                case TextCell cell: return cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " | " + cell.Detail);
                case WebView web: return WebText((web.Source as UrlWebViewSource)?.Url);
                // An icon that is a button of its own, or a mark laid over a control (a fixture row's
                // result), shows as its image's name, e.g. (ic_up).
                case Image i when (i.InputTransparent || i.Parent is ContentView p && p.GestureRecognizers.Count > 0) && i.Source is FileImageSource f:
                    return "(" + Path.GetFileNameWithoutExtension(f.File) + ")";
            }
            if (state is bool on) return "[" + (on ? "x" : " ") + "] " + text + disabled;
            return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
        }

        /// <summary>What a web view shows: a packaged asset's text (file:///android_asset/ is the
        /// head's Assets folder beside the program), else the address it loads.</summary>
        static string WebText(string url)
        {
            const string assets = "file:///android_asset/";
            var file = url?.StartsWith(assets) == true ? Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(assets.Length)) : null;
            if (file == null || !File.Exists(file)) return "[web] " + url;
            var text = Regex.Replace(File.ReadAllText(file), "<head.*?</head>|<[^>]*>", "", RegexOptions.Singleline);
            return Regex.Replace(text.Trim(), @"\s*\n\s*", "\n  ");
        }

        /// <summary>Prints the screen if it changed since it was last printed.</summary>
        public void PrintIfChanged()
        {
            var screen = Screen();
            lock (printGate)
            {
                if (screen == lastPrinted) return;
                lastPrinted = screen;
                Phone.Print(screen.TrimEnd());
            }
        }

        /// <summary>Taps the first visible dialog button, toolbar item or element whose text matches
        /// (exactly, else as a part): its button, tappable frame, switch or list row gets the tap.</summary>
        public void Tap(string text)
        {
            Looper.Main.Run(() =>
            {
                if (Phone.Dialogs.LastOrDefault() is AlertDialog dialog)
                {
                    var button = Match(dialog.Buttons, b => b, text) ?? throw new ArgumentException("no dialog button " + text);
                    dialog.Click(button);
                    return 0;
                }
                var pages = Platform.Walk(Root, true).OfType<Page>().ToList();
                if (string.Equals(text, Menu, StringComparison.OrdinalIgnoreCase) && ClosedFlyout(pages) is FlyoutPage flyout)
                {
                    flyout.IsPresented = true;
                    return 0;
                }
                var item = Match(pages.SelectMany(p => p.ToolbarItems), i => i.Text, text);
                if (item != null && !item.IsEnabled) throw new InvalidOperationException(item.Text + " is disabled");
                if (item != null) { ((IMenuItemController)item).Activate(); return 0; }
                var shown = Platform.Walk(Root, true).ToList();
                // "SHOWN TEXT", SHOWN as the screen prints it ("[ ]", "[ Identify ]", "(ic_arrow)"): that
                // element in the row that shows TEXT (a fixture's name).
                var inRow = Regex.Match(text, @"^(\[[^\]]*\]|\([^)]*\)) (.+)$");
                if (inRow.Success)
                {
                    var label = Match(shown.OfType<Label>(), l => l.Text, inRow.Groups[2].Value) ?? throw new ArgumentException("nothing shown reads " + text);
                    TapElement(Beside(label, shown, x => Describe(x)?.Trim() == inRow.Groups[1].Value) ?? throw new ArgumentException("no " + text), shown);
                    return 0;
                }
                var target = Match(shown.Where(e => Describe(e) != null), e => Get(e, "Text") as string ?? Describe(e), text)
                    ?? throw new ArgumentException("nothing shown reads " + text);
                TapElement(target, shown);
                return 0;
            });
            Settle();
        }

        static Page Root => Platform.Current?.Root ?? throw new InvalidOperationException("the app shows no page");

        static T Match<T>(IEnumerable<T> items, Func<T, string> text, string wanted) where T : class
        {
            var list = items.ToList();
            bool Is(T x, Func<string, bool> test) => text(x) is string s && test(s.Trim());
            return list.FirstOrDefault(x => Is(x, s => string.Equals(s, wanted, StringComparison.OrdinalIgnoreCase)))
                ?? list.FirstOrDefault(x => Is(x, s => s.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        static void TapElement(Element target, List<Element> shown)
        {
            for (var e = target; e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled) throw new InvalidOperationException(Describe(target) + " is disabled");
                var renderer = e is VisualElement r ? Platform.GetRenderer(r) : null;
                var native = (Get(renderer ?? new object(), "Control") as Android.Views.View) ?? renderer?.View;
                if (e is Button || e is Picker || e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                    || Get(e, "IsToggled") is bool || Get(e, "IsChecked") is bool || Get(e, "Checked") is bool)
                {
                    if (native != null && native.PerformClick()) return;
                    if (e is Button b) ((IButtonController)b).SendClicked();
                    else if (e is View tapped) foreach (var g in tapped.GestureRecognizers.OfType<TapGestureRecognizer>()) g.SendTapped(tapped);
                    if (e is Switch s) s.IsToggled = !s.IsToggled;
                    if (e is CheckBox c) c.IsChecked = !c.IsChecked;
                    return;
                }
                if (e is Cell cell && cell.Parent is ListView list)
                {
                    var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    var at = items.GetGroupAndIndexOfItem(cell.BindingContext);
                    if (list.IsGroupingEnabled) ((IListViewController)list).NotifyRowTapped(at.Item1, at.Item2, cell);
                    else ((IListViewController)list).NotifyRowTapped(at.Item2, cell);
                    return;
                }
            }
            // A label beside a switch or check box: the tap goes to that control.
            var beside = Beside(target, shown, x => Get(x, "IsToggled") is bool || Get(x, "IsChecked") is bool || Get(x, "Checked") is bool);
            if (beside == null) throw new InvalidOperationException(Describe(target) + " is not tappable");
            TapElement(beside, shown);
        }

        /// <summary>The first element after the given one, within its parent's subtree, that fits.</summary>
        static Element Beside(Element e, List<Element> shown, Func<Element, bool> fits)
        {
            var scope = Platform.Walk(e.Parent, true).ToList();
            return scope.SkipWhile(x => x != e).FirstOrDefault(fits) ?? scope.FirstOrDefault(fits);
        }

        /// <summary>Types into the entry whose placeholder or label beside it matches the field (in an
        /// open dialog, its only entry): focuses it, selects its text and types over it key by key,
        /// as a keyboard would, then presses Done.</summary>
        public void Type(string field, string text)
        {
            Looper.Main.Run(() =>
            {
                if (Phone.Dialogs.LastOrDefault()?.ContentView is Android.Widget.EditText edit)
                {
                    edit.Text = "";
                    edit.Type(text);
                    return 0;
                }
                var shown = Platform.Walk(Root, true).ToList();
                // A slider beside the label is dragged to the number typed.
                if (shown.Where(e => e is Label && Match(new[] { e }, l => ((Label)l).Text, field) != null)
                    .Select(l => Beside(l, shown, x => x is Slider)).FirstOrDefault(s => s != null) is Slider slider)
                {
                    if (!slider.IsEnabled) throw new InvalidOperationException("slider " + field + " is disabled");
                    slider.Value = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                    return 0;
                }
                var input = Match(shown.OfType<InputView>(), i => Get(i, "Placeholder") as string, field)
                    ?? shown.Where(e => e is Label && Match(new[] { e }, l => ((Label)l).Text, field) != null)
                        .Select(l => Beside(l, shown, x => x is InputView) as InputView).FirstOrDefault(i => i != null)
                    ?? throw new ArgumentException("no entry " + field);
                if (!input.IsEnabled) throw new InvalidOperationException("entry " + field + " is disabled");
                input.Focus();
                if (text.Length == 0) input.Text = "";
                // Key by key into the focused entry, which may move on as the app moves the focus;
                // the first key replaces the field's text, as after selecting all of it.
                for (var i = 0; i < text.Length; i++)
                {
                    var into = Platform.Focused as InputView ?? input;
                    if (i == 0) into.Text = text.Substring(0, 1);
                    else if ((into.Text?.Length ?? 0) < into.MaxLength) into.Text += text[i];
                }
                ((Platform.Focused ?? input) as IEntryController)?.SendCompleted();
                return 0;
            });
            Settle();
        }

        /// <summary>The Back key.</summary>
        public void Back()
        {
            Phone.Back();
            Settle();
        }

        /// <summary>Waits (at most timeoutSeconds) until the screen shows the text; returns the screen.</summary>
        public string WaitFor(string text, double timeoutSeconds = 15)
        {
            var until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            string screen;
            while (!(screen = Screen()).Contains(text) && DateTime.UtcNow < until) Thread.Sleep(50);
            return screen;
        }

        public void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Settle();
        }

        /// <summary>Runs one command line: tap TEXT, type FIELD TEXT ("quoted" when it has spaces),
        /// back, wait SECONDS, quit. Returns false for quit.</summary>
        public bool Run(string line)
        {
            var words = Words(line);
            if (words.Count == 0) return true;
            var rest = string.Join(" ", words.Skip(1));
            switch (words[0].ToLowerInvariant())
            {
                case "quit": return false;
                case "tap": Tap(rest); break;
                case "type": Type(words.ElementAtOrDefault(1) ?? "", string.Join(" ", words.Skip(2))); break;
                case "back": Back(); break;
                case "wait": Wait(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                default: throw new ArgumentException("unknown command " + words[0]);
            }
            return true;
        }

        static List<string> Words(string line)
        {
            var words = new List<string>();
            var rest = line.Trim();
            while (rest.Length > 0)
            {
                var quoted = rest[0] == '"';
                var end = quoted ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
                if (end < 0) end = rest.Length;
                words.Add(quoted ? rest.Substring(1, end - 1) : rest.Substring(0, end));
                rest = rest.Substring(Math.Min(rest.Length, end + 1)).TrimStart();
            }
            return words;
        }
    }
}
