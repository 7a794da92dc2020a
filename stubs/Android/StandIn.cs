// The stand-in phone itself (no Android API): its main thread (a queue with a SynchronizationContext
// and timers), the activity stack, open dialogs, the installed package (manifest and resources
// copied beside the program) and the torch watched as a fixture's light sensor would watch it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace StandIn
{
    /// <summary>The UI thread: runs posted work in order, and delayed work when it falls due.</summary>
    public sealed class Looper : SynchronizationContext
    {
        public static readonly Looper Main = new Looper();
        readonly object gate = new object();
        readonly Queue<Action> ready = new Queue<Action>();
        readonly List<(long due, Action work)> delayed = new List<(long, Action)>();
        readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        Thread thread;
        bool busy;

        /// <summary>Milliseconds since the phone started.</summary>
        public long Now => clock.ElapsedMilliseconds;
        public long LastWork { get; private set; }
        public bool IsCurrent => Thread.CurrentThread == thread;
        public static event Action<Exception> Crashed;
        /// <summary>Runs each time the queue runs dry after work, as Android's idle handlers do.</summary>
        public event Action Idle;

        public void Start()
        {
            lock (gate)
            {
                if (thread != null) return;
                thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            }
            thread.Start();
        }

        public void Post(Action work, long delayMs = 0)
        {
            lock (gate)
            {
                if (delayMs <= 0) ready.Enqueue(work);
                else delayed.Add((Now + delayMs, work));
                Monitor.PulseAll(gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Run(() => { d(state); return 0; });

        /// <summary>Runs the work on the UI thread and waits for its result.</summary>
        public T Run<T>(Func<T> work)
        {
            if (IsCurrent) return work();
            T result = default; Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { result = work(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        static void Run(Action work)
        {
            try { work(); }
            catch (Exception e) { Phone.Print("[crash] " + e); Crashed?.Invoke(e); }
        }

        /// <summary>True when nothing is queued or running, and nothing falls due within the given time.</summary>
        public bool IsIdle(long withinMs = 0)
        {
            lock (gate) return !busy && ready.Count == 0 && !delayed.Any(d => d.due <= Now + withinMs);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action work;
                lock (gate)
                {
                    busy = false;
                    while (true)
                    {
                        var i = delayed.FindIndex(d => d.due <= Now);
                        if (i >= 0 && ready.Count == 0) { ready.Enqueue(delayed[i].work); delayed.RemoveAt(i); }
                        if (ready.Count > 0) break;
                        var next = delayed.Count == 0 ? 1000 : Math.Max(1, delayed.Min(d => d.due) - Now);
                        Monitor.Wait(gate, (int)Math.Min(next, 1000));
                    }
                    work = ready.Dequeue();
                    busy = true;
                    LastWork = Now;
                }
                Run(work);
                bool dry;
                lock (gate) dry = ready.Count == 0;
                if (dry && Idle != null) Run(Idle);
            }
        }
    }

    /// <summary>The phone: activity stack, open dialogs, the installed package and what it prints.</summary>
    public static class Phone
    {
        public static readonly List<Android.App.Activity> Activities = new List<Android.App.Activity>();
        public static readonly List<Android.App.Dialog> Dialogs = new List<Android.App.Dialog>();
        /// <summary>Secure settings (Settings.Secure) as the phone has them: location on.</summary>
        public static readonly Dictionary<string, string> SecureSettings = new Dictionary<string, string>
            { ["location_mode"] = "3", ["location_providers_allowed"] = "gps,network" };
        public static TextWriter Out = Console.Out;
        static readonly object outGate = new object();

        public static void Print(string line) { lock (outGate) { Out.WriteLine(line); Out.Flush(); } }
        /// <summary>Wakes the UI thread, so that what is shown is laid out again when it falls idle.</summary>
        public static void Invalidate() => Looper.Main.Post(() => { });
        public static Android.App.Activity Top => Activities.LastOrDefault();

        /// <summary>Starts an activity as Android does: created, then started and resumed, the one
        /// below paused and stopped.</summary>
        public static void Launch(Type activityType) => Looper.Main.Post(() =>
        {
            var below = Activities.LastOrDefault(a => a.Resumed);
            LoadResources(activityType.Assembly);
            var activity = (Android.App.Activity)Activator.CreateInstance(activityType);
            below?.Pause();
            Activities.Add(activity);
            activity.Create();
            if (activity.IsFinishing) return;
            activity.Start();
            activity.Resume();
            below?.Stop();
            Invalidate();
        });

        internal static void Finished(Android.App.Activity activity) => Looper.Main.Post(() =>
        {
            if (!Activities.Remove(activity)) return;
            if (activity.Resumed) { activity.Pause(); activity.Stop(); }
            activity.Destroy();
            var top = Top;
            if (top != null && !top.Resumed) { top.Start(); top.Resume(); }
            if (top == null) Print("[phone] the app closed");
            Invalidate();
        });

        /// <summary>The Back key: the top dialog is cancelled, else the top activity handles it.</summary>
        public static void Back() => Looper.Main.Post(() =>
        {
            if (Dialogs.Count > 0) Dialogs.Last().Cancel();
            else Top?.OnBackPressed();
        });

        static XElement manifest;
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        internal static XElement Manifest => manifest ??= XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
        internal static string ManifestValue(string attribute) =>
            (string)Manifest.Attribute(attribute) ?? (string)Manifest.Attribute(android + attribute);

        /// <summary>The app's resources: ids from its generated Resource class (named by
        /// ResourceDesignerAttribute), values from Resources/values/*.xml beside the program.</summary>
        internal static readonly Dictionary<int, (string type, string name)> ResourceNames = new Dictionary<int, (string, string)>();
        internal static readonly Dictionary<string, string> ResourceValues = new Dictionary<string, string>();
        static readonly Dictionary<string, string> typeNames = new Dictionary<string, string>
            { ["Dimension"] = "dimen", ["String"] = "string", ["Drawable"] = "drawable", ["Id"] = "id", ["Style"] = "style", ["Color"] = "color", ["Layout"] = "layout" };

        static Assembly app;

        /// <summary>Builds a layout's root view: the class its element names (an app class, found by
        /// its .NET name, made with its (Context, IAttributeSet) constructor), with its android:id.</summary>
        internal static Android.Views.View Inflate(int layout, Android.Content.Context context)
        {
            var name = ResourceNames[layout].name;
            var file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "layout"), name + ".*")[0];
            var root = XElement.Load(file);
            var view = (Android.Views.View)Activator.CreateInstance(app.GetType(root.Name.LocalName, true), context, null);
            var id = ((string)root.Attribute(android + "id"))?.Split('/').Last();
            view.Id = ResourceNames.FirstOrDefault(r => r.Value == ("id", id)).Key;
            return view;
        }

        internal static void LoadResources(Assembly app)
        {
            Phone.app = app;
            if (ResourceNames.Count > 0) return;
            var designer = app.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            var resource = designer == null ? null : app.GetType(designer.FullName);
            foreach (var nested in resource?.GetNestedTypes() ?? new Type[0])
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    ResourceNames[(int)f.GetValue(null)] = (typeNames.TryGetValue(nested.Name, out var t) ? t : nested.Name.ToLowerInvariant(), f.Name);
            var values = Path.Combine(AppContext.BaseDirectory, "Resources", "values");
            if (!Directory.Exists(values)) return;
            foreach (var file in Directory.GetFiles(values, "*.xml"))
                foreach (var e in XElement.Load(file).Elements().Where(e => e.Attribute("name") != null))
                    ResourceValues[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e.Value.Trim();
        }
    }

    /// <summary>A fixture's light sensor pointed at the torch: times each flash (long = 1, short = 0,
    /// split at 90 ms), packs the bits least significant first, and prints the bytes once the light
    /// has stayed off for more than 300 ms.</summary>
    public static class LightSensor
    {
        public const int SplitMs = 90, GapMs = 300;
        public static readonly List<byte[]> Received = new List<byte[]>();
        static readonly object gate = new object();
        static readonly List<bool> bits = new List<bool>();
        static long onSince = -1, lastChange;
        static Timer gapTimer;

        public static void Torch(bool on)
        {
            lock (gate)
            {
                var now = Looper.Main.Now;
                if (on && onSince < 0) onSince = now;
                else if (!on && onSince >= 0)
                {
                    bits.Add(now - onSince >= SplitMs);
                    onSince = -1;
                    gapTimer?.Dispose();
                    gapTimer = new Timer(_ => Flush(), null, GapMs + 10, Timeout.Infinite);
                }
                lastChange = now;
            }
        }

        static void Flush()
        {
            byte[] bytes;
            int extra;
            lock (gate)
            {
                if (onSince >= 0 || bits.Count == 0 || Looper.Main.Now - lastChange <= GapMs) return;
                bytes = new byte[bits.Count / 8];
                for (var i = 0; i < bytes.Length * 8; i++) if (bits[i]) bytes[i / 8] |= (byte)(1 << (i % 8));
                extra = bits.Count % 8;
                bits.Clear();
                Received.Add(bytes);
            }
            Phone.Print("[light sensor] bytes: " + string.Join(" ", bytes.Select(b => "0x" + b.ToString("X2"))) + (extra > 0 ? $" (+{extra} bits)" : ""));
        }
    }
}
