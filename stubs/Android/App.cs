// Stand-in for Mono.Android's app model (activities and their lifecycle, context, resources, the
// main thread's looper), Java.Lang, and OneSignal's push SDK (no server).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>One fixed phone screen.</summary>
    public class Resources
    {
        public static Resources System { get; } = new Resources();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 2, ScaledDensity = 2, WidthPixels = 720, HeightPixels = 1280 };

        /// <summary>The app's drawables: the constants of its Resource.Drawable class.</summary>
        internal static IEnumerable<FieldInfo> Drawables => AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return Type.EmptyTypes; } })
            .Where(t => t.Name == "Drawable" && t.DeclaringType?.Name == "Resource")
            .SelectMany(t => t.GetFields()).Where(f => f.IsLiteral);

        /// <summary>The name of the app's drawable with that id.</summary>
        public string GetResourceEntryName(int resid) => Drawables.First(f => (int)f.GetRawConstantValue() == resid).Name;
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";

        public Resources Resources => Resources.System;

        public object GetSystemService(string name) => name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type) { Type = type; }
        public Type Type { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
}

namespace Android.OS
{
    public class Bundle { }

    /// <summary>
    /// The main thread's message queue: work posted to it (continuations of the app's awaits,
    /// BeginInvokeOnMainThread) runs on the thread that prepared it, in RunUntilIdle.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly object gate = new object();
        Thread thread;
        int operations;

        public static Looper MainLooper { get; private set; }

        /// <summary>Runs whenever the queue has drained.</summary>
        public event Action Idle;

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public static void PrepareMainLooper()
        {
            MainLooper = new Looper { thread = Thread.CurrentThread };
            SetSynchronizationContext(MainLooper);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                queue.Enqueue(() => d(state));
                Monitor.PulseAll(gate);
            }
        }

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            lock (gate) Monitor.PulseAll(gate);
        }

        /// <summary>
        /// Runs posted work on the calling thread, which is the main thread meanwhile, until the
        /// queue is empty and no async void method started on it is still running; false when
        /// the timeout passed first.
        /// </summary>
        public bool RunUntilIdle(TimeSpan timeout)
        {
            var previous = Current;
            thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            try
            {
                return Pump(DateTime.UtcNow + timeout);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        bool Pump(DateTime end)
        {
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    if (queue.Count > 0)
                        next = queue.Dequeue();
                }
                if (next != null)
                {
                    Run(next);
                    continue;
                }
                Run(() => Idle?.Invoke());
                lock (gate)
                {
                    if (queue.Count > 0) continue;
                    if (operations <= 0) return true;
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(gate, left);
                }
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (Java.Lang.Thread.DefaultUncaughtExceptionHandler != null)
            {
                Java.Lang.Thread.DefaultUncaughtExceptionHandler.UncaughtException(Java.Lang.Thread.CurrentThread(), Java.Lang.Throwable.FromException(e));
            }
        }
    }
}

namespace Android.Net
{
    public class ConnectivityManager
    {
        /// <summary>Whether the phone has a network; the stand-in device switches it.</summary>
        public static bool NetworkAvailable { get; set; } = true;

        public NetworkInfo ActiveNetworkInfo => NetworkAvailable ? new NetworkInfo() : null;
    }

    public class NetworkInfo
    {
        public bool IsConnected => true;
    }
}

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class ActionBar
    {
        public void SetDisplayShowHomeEnabled(bool value) { }
        public void SetHomeButtonEnabled(bool value) { }
        public void SetDisplayHomeAsUpEnabled(bool value) { }

        /// <summary>The drawable id of the icon shown, as set; the stand-in phone reads it.</summary>
        public int Icon { get; private set; }
        public void SetIcon(int resId) => Icon = resId;
    }

    /// <summary>
    /// An activity on the stand-in host, which keeps the back stack: StartActivity creates and
    /// starts the new one over the caller and stops the caller; Finish returns to the caller.
    /// </summary>
    public class Activity : Context
    {
        static readonly List<Activity> stack = new List<Activity>();

        public static Activity Current => stack.LastOrDefault();

        public ActionBar ActionBar { get; } = new ActionBar();

        /// <summary>Creates, starts and resumes an activity of the type over the current one, which stops.</summary>
        public static Activity Launch(Type type)
        {
            var caller = Current;
            caller?.OnPause();
            var activity = (Activity)Activator.CreateInstance(type);
            stack.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            caller?.OnStop();
            return activity;
        }

        /// <summary>The user leaves the app (home key) or comes back to it.</summary>
        public static void SendToBackground() { Current?.OnPause(); Current?.OnStop(); }
        public static void BringToForeground() { Current?.OnStart(); Current?.OnResume(); }

        public void StartActivity(Intent intent) => Launch(intent.Type);

        public void Finish()
        {
            int index = stack.IndexOf(this);
            if (index < 0) return;
            bool top = index == stack.Count - 1;
            stack.RemoveAt(index);
            if (top)
            {
                OnPause();
                Current?.OnStart();
                Current?.OnResume();
                OnStop();
            }
            OnDestroy();
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }
}

namespace Java.Lang
{
    public class Throwable : Exception
    {
        public Throwable(string message, Exception inner) : base(message, inner) { }
        public static Throwable FromException(Exception e) => e as Throwable ?? new Throwable(e.Message, e);
    }

    public class Thread
    {
        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread thread, Throwable ex);
        }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }
        public static Thread CurrentThread() => new Thread();
    }

    public static class JavaSystem
    {
        public static void Gc() => GC.Collect();
        public static void Exit(int status) => Environment.Exit(status);
    }
}

namespace Com.OneSignal
{
    /// <summary>The push service: initialising does nothing here.</summary>
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();
        public OneSignal StartInit(string appId) => this;
        public void EndInit() { }
    }
}
