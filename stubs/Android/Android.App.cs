// Stands in for Android.App, Android.Content (+ .PM, .Res) and Android.OS of Mono.Android: contexts,
// activities, intents, packages, resources and dialogs, as far as the Android head calls them.
// Dialogs show on the phone's text screen; their buttons are tapped like any other.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }
        internal bool Resumed { get; private set; }
        /// <summary>
        /// The lifecycle bodies are empty here, so a subclass that skips the base call goes
        /// unnoticed, while Android throws a SuperNotCalledException when OnCreate, OnResume and
        /// the like do not call through.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Phone.Finished(this);
        }

        internal void Create() => OnCreate(null);
        internal void Start() => OnStart();
        internal void Resume() { OnResume(); Resumed = true; }
        internal void Pause() { Resumed = false; OnPause(); }
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public View ContentView { get; internal set; }
        internal IDialogInterfaceOnCancelListener CancelListener;

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById(id) as T;

        public void Show()
        {
            if (ContentView != null && ContentView.LayoutParameters == null)
                ContentView.LayoutParameters = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            if (!Phone.Dialogs.Contains(this)) Phone.Dialogs.Add(this);
            Phone.Invalidate();
        }

        public void Dismiss()
        {
            Phone.Dialogs.Remove(this);
            Phone.Invalidate();
        }

        /// <summary>Back, or a tap outside: dismissed, then the cancel listener is told.</summary>
        public void Cancel()
        {
            Dismiss();
            CancelListener?.OnCancel(this);
        }
    }

    public class AlertDialog : Dialog
    {
        readonly List<(int which, string text, Action click)> buttons = new List<(int, string, Action)>();

        /// <summary>The buttons, as Android lays them out: negative, then positive.</summary>
        public IEnumerable<string> Buttons => buttons.OrderBy(b => b.which).Select(b => b.text);

        /// <summary>A tap on a button: its handler runs, then the dialog closes.</summary>
        public void Click(string text)
        {
            var button = buttons.First(b => b.text == text);
            button.click();
            Dismiss();
        }

        internal void AddButton(int which, string text, Action click) => buttons.Add((which, text, click));

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();
            readonly Context context;

            public Builder(Context context) { this.context = context; }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetView(View view) { dialog.ContentView = view; return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { dialog.CancelListener = listener; return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-1, textId, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-2, textId, handler);

            Builder Button(int which, int textId, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.AddButton(which, context.Resources.GetString(textId), () => handler?.Invoke(dialog, new DialogClickEventArgs(which)));
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string CameraService = "camera";
        public PackageManager PackageManager => new PackageManager();
        public string PackageName => Phone.ManifestValue("package");
        public Resources Resources => Resources.Current;
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// Any service name other than the camera gives null here, while Android returns a system
        /// service for each known name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == CameraService ? Android.Hardware.Camera2.CameraManager.Current : null;

        public void StartActivity(Type type) => Phone.Launch(type);

        /// <summary>An intent for another app (such as the system settings): the phone says it opened.</summary>
        public void StartActivity(Intent intent) => Phone.Print("[phone] opened " + intent.Action);

        /// <summary>
        /// The requested attributes are ignored and no theme is read; on Android the array holds
        /// the theme's values for them.
        /// </summary>
        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray();
    }

    public class ContentResolver : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public Intent(string action) { Action = action; }
        public string Action { get; }
        public ActivityFlags Flags { get; private set; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public interface IDialogInterface { void Cancel(); void Dismiss(); }
    public interface IDialogInterfaceOnCancelListener { void OnCancel(IDialogInterface dialog); }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    /// <summary>Answers about the one installed package, from its manifest.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Phone.ManifestValue("package")) throw new NameNotFoundException();
            return new PackageInfo { PackageName = packageName, VersionName = Phone.ManifestValue("versionName") };
        }

        public class NameNotFoundException : Exception { }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources, found by id through its Resource class; sizes in pixels.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Current = new Resources();
        /// <summary>
        /// Fixed at 1080 pixels wide and density 3 here, unlike Android, where both come from the
        /// device's display.
        /// </summary>
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 1080, Density = 3f };

        string Value(int id, string type)
        {
            if (Phone.ResourceNames.TryGetValue(id, out var n) && n.type == type && Phone.ResourceValues.TryGetValue(type + "/" + n.name, out var v)) return v;
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public float GetDimension(int id)
        {
            var v = Value(id, "dimen");
            var unit = new string(v.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            var number = float.Parse(v.Substring(0, v.Length - unit.Length), System.Globalization.CultureInfo.InvariantCulture);
            // Every unit other than px is multiplied by density here, while Android scales sp by
            // the font scale and in, mm and pt by the display's dots per inch.
            return unit == "px" ? number : number * DisplayMetrics.Density;
        }

        public string GetString(int id) =>
            id == Android.Resource.String.Ok ? "OK" : id == Android.Resource.String.Cancel ? "Cancel" : Value(id, "string");

        /// <summary>"package:type/name"; 0 when there is no such resource (the stand-in has no
        /// framework resources of its own).</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var colon = name.IndexOf(':');
            var package = colon >= 0 ? name.Substring(0, colon) : defPackage;
            var rest = name.Substring(colon + 1).Split('/');
            var type = rest.Length > 1 ? rest[0] : defType;
            if (package == "android") return 0;
            return Phone.ResourceNames.FirstOrDefault(r => r.Value == (type, rest.Last())).Key;
        }

        public class NotFoundException : Exception { public NotFoundException(string message) : base(message) { } }
    }

    public class TypedArray : Java.Lang.Object
    {
        public Drawable GetDrawable(int index) => new Drawable();
        public void Recycle() { }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always Android 9 (API 28) here, while Android reports the device's own API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}
