// Stand-in for Xamarin.Forms.Platform.Android (FormsAppCompatActivity, Forms.Init): not served for net10.0.
// Forms.Init gives Xamarin.Forms its platform services (a main thread with a message queue, timers,
// named sizes), its device info and a system resources provider; LoadApplication shows the app's
// MainPage; page alerts, which Forms sends as the message "Xamarin.SendAlert", are answered here with the
// answer the host set (yes unless told otherwise) and recorded.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace StandIn
{
    /// <summary>The device's UI thread: everything that touches pages runs here, one action at a time.</summary>
    public static class MainThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;

        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
        }

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Start()
        {
            if (thread != null) return;
            thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new Context());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Device.Record("error " + e.GetType().Name + ": " + e.Message); }
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static void Post(Action action) => queue.Add(action);

        public static void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error);
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Only the platform services, device info and system resources provider are set up here;
        /// Xamarin.Forms' own Android Init also registers the renderers that draw pages.
        /// </summary>
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            StandIn.MainThread.Start();
            Device.PlatformServices = new StandIn.PlatformServices();
            Device.Info = new StandIn.DeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, StandIn.SystemResourcesProvider>();
            IsInitialized = true;
        }
    }
}

namespace StandIn
{
    using Xamarin.Forms;

    public class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainThread.IsCurrent;
        public string RuntimePlatform => Xamarin.Forms.Device.Android;
        /// <summary>
        /// The theme is fixed at Light; on Android, Xamarin.Forms reads the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        public Ticker CreateTicker() => new MainThreadTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
                return new System.IO.MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>
        /// Throws in this stub, where Xamarin.Forms on Android gives an isolated storage file.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Records the link instead of opening it; on a device, Xamarin.Forms starts a view intent
        /// for the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => StandIn.Device.Record("open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (!callback()) timer.Dispose();
                else timer.Change(interval, Timeout.InfiniteTimeSpan);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Android.OS.Process.KillProcess(Android.OS.Process.MyPid());

        /// <summary>
        /// Every view measures 100 by 20 here; on Android, the native control is measured.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    public class MainThreadTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    public class DeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        /// <summary>
        /// The screen sizes are fixed here; on a device they come from the display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(720, 1280);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 2;
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using Xamarin.Forms;

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            // No dialog is shown: the alert is answered at once and recorded, where a device waits
            // for the user to pick a button.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                bool answer = alert.Accept == null || StandIn.Device.NextAnswer;
                if (alert.Accept != null) StandIn.Device.NextAnswer = true;
                StandIn.Device.Record("alert " + alert.Title + ": " + alert.Message + (alert.Accept == null ? " [" + alert.Cancel + "]" : " [" + alert.Accept + "/" + alert.Cancel + "] -> " + (answer ? alert.Accept : alert.Cancel)));
                alert.SetResult(answer);
            });
            Xamarin.Forms.Application.Current = application;
            // As the page renderers do on a device: the page shown is on the platform and appears, and
            // the detail page it replaces disappears.
            Show(application.MainPage);
            if (application.MainPage is MasterDetailPage masterDetail)
            {
                Show(masterDetail.Master);
                Page shown = masterDetail.Detail;
                Show(shown);
                masterDetail.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName != nameof(MasterDetailPage.Detail)) return;
                    shown.SendDisappearing();
                    shown = masterDetail.Detail;
                    Show(shown);
                };
            }
        }

        static void Show(Page page)
        {
            page.IsPlatformEnabled = true;
            if (page is NavigationPage navigation)
                navigation.CurrentPage.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        public override void OnBackPressed()
        {
            if (Xamarin.Forms.Application.Current?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }
}
