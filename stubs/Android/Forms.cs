// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android), which can't be had
// here: one main thread with a message loop as Android's Looper, the platform services Forms needs,
// and a screen that shows one page at a time, naming it on standard output. Alerts are written to
// standard output and answered as if their button was pressed.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Platform.Android.PlatformServices();
            // The idiom is always Phone here; Forms on Android picks Tablet on large screens.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
        }

        static Forms() => MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName, (page, alert) =>
        {
            Console.WriteLine($"Alert: {alert.Title}: {alert.Message}");
            alert.SetResult(alert.Accept != null);
        });
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application m_Application;

        public int ToolbarResource { get; set; }
        public int TabLayoutResource { get; set; }

        protected void LoadApplication(Application application)
        {
            m_Application = application;
            Screen.Attach(application);
            application.SendStart();
        }

        protected override void OnPause() => m_Application?.SendSleep();
        protected override void OnResume() => m_Application?.SendResume();
    }

    /// <summary>
    /// Shows the page on top: the last modal, else the main page, through a master-detail page's
    /// Detail and a navigation page's current page. The page it shows gets SendAppearing, the one it
    /// covers SendDisappearing.
    /// </summary>
    public static class Screen
    {
        private static Application s_Application;
        public static Page Visible { get; private set; }

        internal static void Attach(Application application)
        {
            s_Application = application;
            Visible = null;
            application.PropertyChanged += (s, e) => Update();
            application.ModalPushed += (s, e) => Update();
            application.ModalPopped += (s, e) => Update();
            Update();
        }

        private static void Update()
        {
            var page = s_Application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? s_Application.MainPage;
            while (true)
            {
                page.IsPlatformEnabled = true;
                page.PropertyChanged -= OnContainerChanged;
                page.PropertyChanged += OnContainerChanged;
                if (page is FlyoutPage flyout)
                {
                    flyout.Flyout.IsPlatformEnabled = true;
                    page = flyout.Detail;
                }
                else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                else
                    break;
            }

            if (page == Visible)
                return;
            Visible?.SendDisappearing();
            Visible = page;
            Console.WriteLine($"Page: {page.GetType().Name} «{page.Title}»");
            page.SendAppearing();
        }

        private static void OnContainerChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail) || e.PropertyName == nameof(NavigationPage.CurrentPage))
                Update();
        }
    }

    /// <summary>Android's Looper: the main thread and its message queue.</summary>
    public sealed class MainLooper : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> m_Queue = new BlockingCollection<(SendOrPostCallback, object)>();
        public Thread Thread { get; }

        public MainLooper()
        {
            // What the app throws here is not caught: it ends the process through
            // AppDomain.UnhandledException, as on a device.
            Thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in m_Queue.GetConsumingEnumerable())
                    callback(state);
            }) { Name = "main", IsBackground = true };
            Thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => m_Queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
                if (error != null)
                    throw error;
            }
        }
    }

    public sealed class PlatformServices : IPlatformServices
    {
        public static MainLooper Looper { get; } = new MainLooper();

        public bool IsInvokeRequired => Thread.CurrentThread != Looper.Thread;
        /// <summary>
        /// Always Light here; on Android, Forms reports the theme that the device's night mode asks
        /// for.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => Looper.Post(_ => action(), null);
        public Ticker CreateTicker() => new LooperTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// Throws here, where Forms on Android hands out the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Only prints the URI here; on Android it starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("OpenUri: " + uri);
        public void QuitApplication() => Environment.Exit(0);
        /// <summary>
        /// Every view measures 100 by 40 here, whatever its content and constraints; on Android the
        /// native control is measured.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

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

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Looper.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }

        private sealed class LooperTicker : Ticker
        {
            private Timer m_Timer;
            protected override void EnableTimer() => m_Timer = new Timer(_ => Looper.Post(__ => SendSignals(), null), null, 0, 16);
            protected override void DisableTimer() => m_Timer?.Dispose();
        }
    }

    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
