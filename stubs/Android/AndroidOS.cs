// Stand-in for the Android OS (Mono.Android): only the members that bAccessPhone calls. Broadcasts
// reach the registered receivers whose filter matches; a null receiver returns the sticky battery
// intent that the host set; MediaPlayer and Vibrator record what they play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();

        // A device gives every app its private files folder, which .NET names Personal ($HOME/Documents here).
        static Application() => System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
    }

    public class Activity : Android.Content.Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        public Android.Content.Context ApplicationContext => Application.Context;
        public Application Application => (Application)Application.Context;
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnBackPressed() => Finish();
        public void Finish() => IsFinishing = true;

        // What the device does to an activity: the host calls these.
        public void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformDestroy() => OnDestroy();
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string VibratorService = "vibrator";
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();

        /// <summary>
        /// With a receiver given, this stub only stores it and returns null; Android also returns
        /// the latest sticky intent matching the filter, such as the battery state.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver == null)
            {
                if (!filter.Actions.Contains(Intent.ActionBatteryChanged))
                    return null;
                return new Intent(Intent.ActionBatteryChanged)
                    .PutExtra(Android.OS.BatteryManager.ExtraLevel, StandIn.Device.BatteryLevel)
                    .PutExtra(Android.OS.BatteryManager.ExtraScale, 100)
                    .PutExtra(Android.OS.BatteryManager.ExtraPlugged, StandIn.Device.BatteryPlugged)
                    .PutExtra(Android.OS.BatteryManager.ExtraStatus, (int)(StandIn.Device.BatteryPlugged != 0 ? Android.OS.BatteryStatus.Charging : Android.OS.BatteryStatus.Discharging));
            }
            lock (receivers) receivers.Add((receiver, filter));
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers) receivers.RemoveAll(r => r.receiver == receiver);
        }

        /// <summary>
        /// Receivers run synchronously on the sending thread here, whereas Android delivers
        /// broadcasts asynchronously, on the main thread by default.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> matching;
            lock (receivers) matching = receivers.Where(r => r.filter.Actions.Contains(intent.Action)).Select(r => r.receiver).ToList();
            foreach (var receiver in matching)
                receiver.OnReceive(this, intent);
        }

        /// <summary>
        /// Any service other than the vibrator gives null in this stub, whereas Android returns the
        /// requested system service.
        /// </summary>
        public object GetSystemService(string name) => name == VibratorService ? new Android.OS.Vibrator() : null;

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var dir = System.IO.Path.Combine(home, "Android", "files", (type ?? "").Trim('/'));
            System.IO.Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }

    public class Intent : IDisposable
    {
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }
        public string Action { get; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public void Dispose() { }
    }

    public class IntentFilter : IDisposable
    {
        public IntentFilter(string action) { Actions.Add(action); }
        public List<string> Actions { get; } = new List<string>();
        public void Dispose() { }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    public class Configuration { }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            StandIn.Device.Record("process killed");
            if (pid == System.Environment.ProcessId)
            {
                Console.Out.Flush();
                System.Environment.Exit(0);
            }
        }
    }

    public class Vibrator : IDisposable
    {
        public void Vibrate(long milliseconds) => StandIn.Device.Record("vibrate " + milliseconds);
        public void Dispose() { }
    }

    public static class BatteryManager
    {
        public const string ExtraLevel = "level";
        public const string ExtraScale = "scale";
        public const string ExtraStatus = "status";
        public const string ExtraPlugged = "plugged";
    }

    public enum BatteryStatus { Unknown = 1, Charging = 2, Discharging = 3, NotCharging = 4, Full = 5 }

    public enum BatteryPlugged { Ac = 1, Usb = 2, Wireless = 4 }

    public static class Environment
    {
        public static Java.IO.File DownloadCacheDirectory { get; } = new Java.IO.File("/cache");
    }
}

namespace Android.Media
{
    public class MediaPlayer
    {
        string name;

        // The sound is named after the app's raw resource with that id (Resource.Raw in the app).
        public static MediaPlayer Create(Android.Content.Context context, int resid)
        {
            var raw = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .Where(t => t.Name == "Raw" && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields())
                .FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == resid);
            return new MediaPlayer { name = raw?.Name ?? resid.ToString() };
        }

        /// <summary>
        /// Always 0 here, whereas Android gives the sound's length in milliseconds.
        /// </summary>
        public int Duration => 0;
        public void Start() => StandIn.Device.Record("sound " + name);
        public void Release() { }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 0x80 }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
    }
}

namespace Android.Net
{
    public class Uri
    {
        public string Path { get; private set; }
        /// <summary>
        /// Throws for a relative string, unlike Android's Uri.parse, which does not; only Path is
        /// set.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri { Path = new System.Uri(uriString).AbsolutePath };
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// Any other setting name gives null in this stub, whereas Android returns that
            /// setting's stored value.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? StandIn.Device.AndroidId : null;
        }
    }
}

namespace Android.Content
{
    public class ContentResolver { }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
    }
}
