// Stands in for a Xamarin.Forms platform project (what Forms.Init and a phone's renderers supply):
// platform services with a main-thread loop, the page lifecycle (start, appearing, disappearing)
// and alert dialogs. Nothing is drawn: pages that come on screen and alerts are written out.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    public static class HeadlessPlatform
    {
        static readonly MainLoop Loop = new MainLoop();
        static readonly object Gate = new object();
        static readonly List<AlertArguments> alerts = new List<AlertArguments>();
        static readonly List<Exception> errors = new List<Exception>();
        static readonly ManualResetEventSlim quit = new ManualResetEventSlim();
        static List<Page> shown = new List<Page>();
        static bool refreshing, initialized;
        static Uri lastUri;

        /// <summary>Where pages, alerts and opened links are written.</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>The answer given to alerts that have an accept button.</summary>
        public static bool ConfirmAnswer { get; set; } = true;

        public static Application Application { get; private set; }

        public static Uri LastOpenedUri { get { lock (Gate) return lastUri; } }

        public static IReadOnlyList<AlertArguments> Alerts { get { lock (Gate) return alerts.ToArray(); } }

        /// <summary>Exceptions that escaped work on the main thread (on a phone, the app would crash).</summary>
        public static IReadOnlyList<Exception> Errors { get { lock (Gate) return errors.ToArray(); } }

        /// <summary>The innermost page on screen: the top modal page, or MainPage, down through its current pages.</summary>
        public static Page CurrentPage { get { return Invoke(() => shown.LastOrDefault()); } }

        public static bool IsMainThread { get { return Thread.CurrentThread == Loop.Thread; } }

        /// <summary>Starts the main thread and installs the platform services, as Forms.Init does.</summary>
        public static void Init()
        {
            if (initialized)
                return;
            initialized = true;
            Device.PlatformServices = new Services();
            Device.Info = new Info();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new Resources());
            MessagingCenter.Subscribe<Page, AlertArguments>(Loop, Page.AlertSignalName, (page, args) => OnAlert(args));
        }

        /// <summary>Shows the app as a phone's activity does: its main page comes on screen, and it is started.</summary>
        public static void LoadApplication(Application app)
        {
            Invoke(() =>
            {
                Application = app;
                app.NavigationProxy.Inner = new Modals();
                app.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != "MainPage")
                        return;
                    // A new main page gets a new screen, without the modal pages of the old one.
                    app.NavigationProxy.Inner = new Modals();
                    Refresh();
                };
                app.ModalPushed += (s, e) => Refresh();
                app.ModalPopped += (s, e) => Refresh();
                app.SendStart();
                Refresh();
            });
        }

        /// <summary>Ends the app (Application.Quit, or the host's close).</summary>
        public static void Quit() { quit.Set(); }

        public static bool WaitForQuit(TimeSpan? timeout = null)
        {
            return quit.Wait(timeout ?? Timeout.InfiniteTimeSpan);
        }

        public static void BeginInvoke(Action action) { Loop.Post(_ => action(), null); }

        /// <summary>Runs the function on the main thread and waits for it.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            var done = new TaskCompletionSource<T>();
            BeginInvoke(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action) { Invoke(() => { action(); return true; }); }

        /// <summary>Starts the work on the main thread (its awaits resume there) and waits until it ends.</summary>
        public static T Run<T>(Func<Task<T>> work, TimeSpan? timeout = null)
        {
            if (IsMainThread)
                throw new InvalidOperationException("Run waits for the main thread; call it from another thread.");
            var task = Invoke(work);
            try
            {
                if (!task.Wait(timeout ?? Timeout.InfiniteTimeSpan))
                    throw new TimeoutException("The work on the main thread did not end in time.");
            }
            catch (AggregateException) { }
            return task.GetAwaiter().GetResult();
        }

        public static void Run(Func<Task> work, TimeSpan? timeout = null)
        {
            Run(async () => { await work(); return true; }, timeout);
        }

        /// <summary>Waits until the main thread has nothing queued (work running elsewhere, as a request, is not counted).</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            return Poll(() => Loop.Pending == 0, timeout);
        }

        /// <summary>Waits until the condition, checked on the main thread between its work items, holds.</summary>
        public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            return Poll(() => Invoke(condition), timeout);
        }

        static bool Poll(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        internal static void Fail(Exception e)
        {
            lock (Gate) errors.Add(e);
            Console.Error.WriteLine("[error] " + e);
        }

        /// <summary>
        /// Alerts are answered at once, with no one to tap a button: the accept button when there
        /// is one and ConfirmAnswer is true, otherwise the cancel button. On a phone the dialog
        /// stays open until the user taps a button.
        /// </summary>
        static void OnAlert(AlertArguments args)
        {
            var answer = args.Accept != null && ConfirmAnswer;
            lock (Gate) alerts.Add(args);
            Out.WriteLine("[alert] \"{0}\" \"{1}\" [{2}] -> {3}", args.Title, args.Message,
                string.Join("|", new[] { args.Accept, args.Cancel }.Where(b => b != null)), answer ? args.Accept : args.Cancel);
            BeginInvoke(() => args.SetResult(answer));
        }

        /// <summary>
        /// The link is only recorded and written out here; on Android it is handed to another app
        /// to open.
        /// </summary>
        internal static void OpenUri(Uri uri)
        {
            lock (Gate) lastUri = uri;
            Out.WriteLine("[uri] " + uri);
        }

        // The pages on screen: the top modal page (or MainPage) and, inside it, the current page of
        // each container, and both the menu and the detail of a flyout.
        static void OnScreen(Page page, List<Page> into)
        {
            if (page == null)
                return;
            into.Add(page);
            var flyout = page as FlyoutPage;
            if (flyout != null)
            {
                OnScreen(flyout.Flyout, into);
                OnScreen(flyout.Detail, into);
            }
            else if (page is IPageContainer<Page>)
                OnScreen(((IPageContainer<Page>)page).CurrentPage, into);
        }

        // Sends Disappearing to the pages that went off screen (innermost first), then Appearing to
        // those that came on (outermost first), and looks again, since a page's handler may navigate.
        static void Refresh()
        {
            if (refreshing || Application == null)
                return;
            refreshing = true;
            try
            {
                while (true)
                {
                    var modals = Application.NavigationProxy.ModalStack;
                    var now = new List<Page>();
                    OnScreen(modals.Count > 0 ? modals[modals.Count - 1] : Application.MainPage, now);
                    var gone = shown.LastOrDefault(p => !now.Contains(p));
                    if (gone != null)
                    {
                        shown.Remove(gone);
                        gone.PropertyChanged -= OnPageChanged;
                        ((IPageController)gone).SendDisappearing();
                        continue;
                    }
                    var come = now.Where(p => !shown.Contains(p)).ToList();
                    if (come.Count == 0)
                        break;
                    shown = now;
                    foreach (var page in come)
                    {
                        page.PropertyChanged += OnPageChanged;
                        Out.WriteLine("[page] {0} \"{1}\"", page.GetType().FullName, page.Title);
                    }
                    foreach (var page in come)
                    {
                        // As when its renderer is made: an alert the page raised before it showed is shown now.
                        page.IsPlatformEnabled = true;
                        ((IPageController)page).SendAppearing();
                    }
                }
            }
            finally
            {
                refreshing = false;
            }
        }

        static void OnPageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "Flyout")
                Refresh();
        }

        // The modal stack of the screen, which Application's navigation hands modal pages to.
        sealed class Modals : INavigation
        {
            readonly List<Page> modals = new List<Page>();

            public IReadOnlyList<Page> ModalStack { get { return modals.ToArray(); } }

            public IReadOnlyList<Page> NavigationStack { get { return new Page[0]; } }

            public Task PushModalAsync(Page page) { return PushModalAsync(page, true); }

            public Task PushModalAsync(Page page, bool animated)
            {
                modals.Add(page);
                return Task.FromResult(true);
            }

            public Task<Page> PopModalAsync() { return PopModalAsync(true); }

            public Task<Page> PopModalAsync(bool animated)
            {
                if (modals.Count == 0)
                    throw new InvalidOperationException("PopModalAsync failed because the modal stack is empty.");
                var page = modals[modals.Count - 1];
                modals.RemoveAt(modals.Count - 1);
                return Task.FromResult(page);
            }

            public Task PushAsync(Page page) { throw Outside(); }
            public Task PushAsync(Page page, bool animated) { throw Outside(); }
            public Task<Page> PopAsync() { throw Outside(); }
            public Task<Page> PopAsync(bool animated) { throw Outside(); }
            public Task PopToRootAsync() { throw Outside(); }
            public Task PopToRootAsync(bool animated) { throw Outside(); }
            public void InsertPageBefore(Page page, Page before) { throw Outside(); }
            public void RemovePage(Page page) { throw Outside(); }

            static InvalidOperationException Outside()
            {
                return new InvalidOperationException("Page navigation needs a NavigationPage; outside one only modal pages can be pushed.");
            }
        }

        sealed class MainLoop : SynchronizationContext
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            int pending;
            public readonly Thread Thread;

            public MainLoop()
            {
                Thread = new Thread(Work) { IsBackground = true, Name = "main" };
                Thread.Start();
            }

            public int Pending { get { return Volatile.Read(ref pending); } }

            void Work()
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Fail(e); }
                    finally { Interlocked.Decrement(ref pending); }
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref pending);
                queue.Add(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state) { Invoke(() => d(state)); }

            public override SynchronizationContext CreateCopy() { return this; }
        }

        sealed class Services : IPlatformServices
        {
            public bool IsInvokeRequired { get { return !IsMainThread; } }

            public string RuntimePlatform { get { return Device.Android; } }

            /// <summary>
            /// This is always Light here, whatever the host uses; on Android it follows the
            /// system's dark mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }

            public void BeginInvokeOnMainThread(Action action) { BeginInvoke(action); }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Task.Delay(interval).ContinueWith(_ => BeginInvoke(() => { if (callback()) StartTimer(interval, callback); }));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public void OpenUriAction(Uri uri) { OpenUri(uri); }

            public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public string GetHash(string input) { return GetMD5Hash(input); }

            public Color GetNamedColor(string name) { return Color.Default; }

            /// <summary>
            /// This only releases WaitForQuit; on Android the activity is finished.
            /// </summary>
            public void QuitApplication() { Quit(); }

            /// <summary>
            /// This always gives an empty size here; on a phone the native view is measured.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                return new SizeRequest();
            }

            /// <summary>
            /// This throws, so any Forms animation fails here; on a phone a ticker drives
            /// animations.
            /// </summary>
            public Ticker CreateTicker() { throw new NotSupportedException("The headless platform runs no animations."); }

            /// <summary>
            /// This throws, so an image or stream loaded from a URL fails here; on a phone the URL
            /// is downloaded.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                throw new NotSupportedException("The headless platform loads no images.");
            }

            public IIsolatedStorageFile GetUserStoreForApplication() { return new Store(); }
        }

        // The app's private storage (UriImageSource keeps its image cache there), in a temporary folder.
        sealed class Store : IIsolatedStorageFile
        {
            /// <summary>
            /// Every app on the host shares this one folder under the temp path, and it is kept
            /// between runs; on a phone each app has its own private store.
            /// </summary>
            static readonly string Root = Path.Combine(Path.GetTempPath(), "headless-platform-store");

            static string Full(string path) { return Path.Combine(Root, path); }

            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.FromResult(true); }

            public Task<bool> GetDirectoryExistsAsync(string path) { return Task.FromResult(Directory.Exists(Full(path))); }

            public Task<bool> GetFileExistsAsync(string path) { return Task.FromResult(File.Exists(Full(path))); }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            {
                return OpenFileAsync(path, mode, access, FileShare.Read);
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }

        // A portrait phone screen of 360x640 at twice the density.
        sealed class Info : DeviceInfo
        {
            public Info() { CurrentOrientation = DeviceOrientation.Portrait; }
            /// <summary>
            /// These sizes are fixed whatever the host; on a phone they are read from its display.
            /// </summary>
            public override Size PixelScreenSize { get { return new Size(720, 1280); } }
            public override Size ScaledScreenSize { get { return new Size(360, 640); } }
            public override double ScalingFactor { get { return 2; } }
        }

        sealed class Resources : ISystemResourcesProvider
        {
            /// <summary>
            /// This is an empty dictionary, so the Device.Styles keys find nothing here; on a phone
            /// the platform supplies these styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
        }
    }
}
