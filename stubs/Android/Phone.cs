// Stand-in for the phone itself: one UI thread with its queue and SynchronizationContext, the
// activity stack, permissions, the last location, and the layout inflater over the app's own
// Resource class and embedded layouts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Phone
{
    internal static class Device
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        internal static Assembly App;
        internal static string StorageDir;
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<AlertDialog> Dialogs = new List<AlertDialog>();
        internal static Android.Locations.Location LastLocation;
        internal static readonly List<Android.Gms.Location.LocationCallback> LocationCallbacks = new List<Android.Gms.Location.LocationCallback>();
        internal static Dictionary<int, string> IdNames = new Dictionary<int, string>();
        internal static Dictionary<string, int> Ids = new Dictionary<string, int>();
        static Dictionary<int, string> layouts = new Dictionary<int, string>();
        static readonly HashSet<string> granted = new HashSet<string>();
        static readonly List<string> events = new List<string>();

        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static bool running, stopping;
        static Thread ui;
        static int baseline_busy;

        internal static bool OnUiThread { get { return Thread.CurrentThread == ui; } }

        /// <summary>Sets the phone up afresh for the app: nothing granted, no location, empty calendars; a Facebook account only as kept in the storage folder.</summary>
        internal static void Start(Assembly app, string storageDir)
        {
            Stop();
            App = app;
            StorageDir = storageDir;
            Directory.CreateDirectory(storageDir);
            Type res = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null);
            layouts = Consts(res.GetNestedType("Layout")).ToDictionary(kv => kv.Value, kv => kv.Key);
            Ids = Consts(res.GetNestedType("Id"));
            IdNames = Ids.ToDictionary(kv => kv.Value, kv => kv.Key);
            Stack.Clear();
            Dialogs.Clear();
            lock (events) events.Clear();
            lock (granted) granted.Clear();
            LastLocation = null;
            lock (LocationCallbacks) LocationCallbacks.Clear();
            Android.Provider.CalendarProvider.Reset();
            Xamarin.Facebook.ProfileTracker.Restore();
            baseline_busy = int.MaxValue;
            for (int i = 0; i < 10; i++, Thread.Sleep(5))
                baseline_busy = Math.Min(baseline_busy, BusyWorkers());
            stopping = false;
            ui = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            ui.Start();
        }

        static Dictionary<string, int> Consts(Type t)
        {
            return t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral).ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue());
        }

        internal static void Stop()
        {
            if (ui == null) return;
            lock (gate)
            {
                stopping = true;
                queue.Clear();
                Monitor.PulseAll(gate);
            }
            if (!OnUiThread) ui.Join(5000);
            ui = null;
        }

        internal static void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>An exception thrown here would end the app on a phone; it is recorded for the screen print instead.</summary>
        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0 && !stopping) Monitor.Wait(gate);
                    if (stopping) return;
                    action = queue.Dequeue();
                    running = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Record("crash: " + Describe(e));
                }
                finally
                {
                    lock (gate) running = false;
                }
            }
        }

        internal static string Describe(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            MethodBase at = new StackTrace(e).GetFrame(0)?.GetMethod();
            return e.GetType().FullName + ": " + e.Message + (at == null ? "" : " (in " + at.DeclaringType?.Name + "." + at.Name + ")");
        }

        /// <summary>Thread-pool workers at work (max minus available), less the caller's own.</summary>
        static int BusyWorkers()
        {
            int max_workers, free_workers, max_io, free_io;
            ThreadPool.GetMaxThreads(out max_workers, out max_io);
            ThreadPool.GetAvailableThreads(out free_workers, out free_io);
            return max_workers - free_workers - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        /// <summary>
        /// Idle: the UI queue empty and nothing running on it, and no more busy thread-pool workers
        /// than before the app started (a test runner keeps some busy), for 150 ms on end. False
        /// when that has not happened within the time limit.
        /// </summary>
        internal static bool WaitIdle(int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            int quiet = 0;
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                bool idle;
                lock (gate) idle = queue.Count == 0 && !running;
                quiet = (idle && BusyWorkers() <= baseline_busy) ? quiet + 1 : 0;
                if (quiet >= 15) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        internal static void Record(string line)
        {
            lock (events) events.Add(line);
        }

        internal static List<string> TakeEvents(bool clear)
        {
            lock (events)
            {
                var list = new List<string>(events);
                if (clear) events.Clear();
                return list;
            }
        }

        /// <summary>Creates the activity of the intent, hands it the intent, runs OnCreate, builds its options menu, runs OnResume.</summary>
        internal static void Launch(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
            activity.Intent = intent;
            activity.Title = intent.ActivityType.GetCustomAttribute<ActivityAttribute>()?.Label ?? intent.ActivityType.Name;
            Stack.Add(activity);
            activity.PhoneCreate();
        }

        /// <summary>Pops a finished activity; when it was on top, the one below resumes; then the finished one is destroyed.</summary>
        internal static void Remove(Activity activity)
        {
            int i = Stack.IndexOf(activity);
            if (i < 0) return;
            Stack.RemoveAt(i);
            Dialogs.RemoveAll(d => d.Owner == activity);
            if (i == Stack.Count && Stack.Count > 0)
                Stack[Stack.Count - 1].PhoneResume();
            activity.PhoneDestroy();
        }

        internal static bool IsGranted(string permission)
        {
            lock (granted) return granted.Contains(permission);
        }

        /// <summary>
        /// The user taps Allow: the permissions are granted, the activity gets its
        /// OnRequestPermissionsResult and, as the system's dialog closes, OnResume.
        /// </summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Post(() =>
            {
                lock (granted) granted.UnionWith(permissions);
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray());
                if (Stack.Count > 0 && Stack[Stack.Count - 1] == activity) activity.PhoneResume();
            });
        }

        /// <summary>The new location becomes the last one and goes to every registered callback.</summary>
        internal static void SetLocation(double latitude, double longitude)
        {
            var location = new Android.Locations.Location("fused") { Latitude = latitude, Longitude = longitude };
            LastLocation = location;
            lock (LocationCallbacks)
                foreach (var callback in LocationCallbacks)
                    Post(() => callback.OnLocationResult(new Android.Gms.Location.LocationResult { LastLocation = location }));
        }

        internal static View Inflate(int layoutId, Context context)
        {
            string name;
            if (!layouts.TryGetValue(layoutId, out name))
                throw new InvalidOperationException("No layout resource 0x" + layoutId.ToString("X"));
            var doc = new XmlDocument();
            using (Stream s = App.GetManifestResourceStream("layout/" + name + ".axml"))
                doc.Load(s);
            return Build(doc.DocumentElement, context);
        }

        /// <summary>One view for the element by its tag, with its id, text and visibility.</summary>
        static View Build(XmlElement e, Context context)
        {
            View view;
            switch (e.LocalName)
            {
                case "TextView": view = new TextView(context); break;
                case "Button": view = new Button(context); break;
                case "EditText": view = new EditText(context); break;
                case "CheckBox": view = new CheckBox(context); break;
                case "Switch": view = new Android.Widget.Switch(context); break;
                case "Spinner": view = new Spinner(context); break;
                case "ListView": view = new ListView(context); break;
                case "ProgressBar": view = new ProgressBar(context); break;
                case "ImageView": view = new ImageView(context); break;
                case "SearchView": view = new SearchView(context); break;
                case "Toolbar": view = new Toolbar(context); break;
                case "WebView": view = new Android.Webkit.WebView(context); break;
                case "com.facebook.login.widget.LoginButton": view = new Xamarin.Facebook.Login.Widget.LoginButton(context); break;
                case "fragment": view = new FragmentView(context, new Android.Gms.Maps.MapFragment()); break;
                default: view = new ViewGroup(context); break;
            }
            string id = e.GetAttribute("id", AndroidNs);
            int value;
            if (Ids.TryGetValue(id.Substring(id.IndexOf('/') + 1), out value))
                view.Id = value;
            if (view is TextView && e.HasAttribute("text", AndroidNs))
                ((TextView)view).Text = e.GetAttribute("text", AndroidNs);
            if (e.GetAttribute("visibility", AndroidNs) == "gone")
                view.Visibility = ViewStates.Gone;
            foreach (XmlNode child in e.ChildNodes)
                if (child is XmlElement && view is ViewGroup)
                    ((ViewGroup)view).AddView(Build((XmlElement)child, context));
            return view;
        }
    }

    /// <summary>Runs posted work on the UI thread, so async methods resume there as on a phone.</summary>
    class UiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            Device.Post(() => d(state));
        }
    }

    /// <summary>The place of a layout's &lt;fragment&gt; (the map), holding the fragment.</summary>
    internal class FragmentView : View
    {
        internal readonly Android.Gms.Maps.MapFragment Fragment;

        internal FragmentView(Context context, Android.Gms.Maps.MapFragment fragment) : base(context)
        {
            Fragment = fragment;
        }
    }
}
