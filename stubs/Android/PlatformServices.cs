// Stands in for the Forms platform services that Xamarin.Forms.Platform.Android installs: the main
// thread, timers, the animation ticker, named font sizes, the screen, the app's isolated storage and
// the system styles.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidStandIn
{
    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => Thread.CurrentThread != MainLoop.Current.Thread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub; Forms on Android reads the night-mode bits of the app's
        /// current configuration, so a phone in dark mode gives Dark there.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Current.Post(_ => action(), null);

        public Ticker CreateTicker() => new LoopTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                default: return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication()
            => new FolderStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "IsolatedStorage"));

        /// <summary>
        /// Only reported in this stub; Forms on Android starts a view intent so that the phone
        /// opens the address.
        /// </summary>
        public void OpenUriAction(Uri uri) => AndroidSystem.Report("browser " + uri);

        /// <summary>Runs the callback on the main loop after each interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var loop = MainLoop.Current;
            Timer timer = null;
            loop.TimerArmed(interval);
            timer = new Timer(_ => loop.Post(__ =>
            {
                loop.TimerFired(interval);
                if (callback())
                {
                    loop.TimerArmed(interval);
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => AndroidSystem.Report("quit");

        /// <summary>
        /// Always zero by zero in this stub; on Android, Forms measures the view's native renderer
        /// against the given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>Animation frames every 16 ms on the main loop while an animation runs.</summary>
    class LoopTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer()
        {
            MainLoop.Animating = true;
            _timer = new Timer(_ => MainLoop.Current.Post(__ => SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
            MainLoop.Animating = false;
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        readonly DisplayMetrics _metrics;

        public PhoneDeviceInfo(DisplayMetrics metrics)
        {
            _metrics = metrics;
        }

        public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / _metrics.Density, _metrics.HeightPixels / _metrics.Density);
        public override double ScalingFactor => _metrics.Density;
    }

    /// <summary>The app's isolated storage, kept in one folder.</summary>
    class FolderStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public FolderStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>The system text styles, one Label style under each Device.Styles key.</summary>
    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var styles = new ResourceDictionary();
            foreach (string key in new[] { Device.Styles.BodyStyleKey, Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey,
                Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
            {
                // Each style is empty in this stub, with no setters; Forms on Android fills these
                // styles with setters taken from the theme's text appearances, such as font size
                // and text colour.
                styles[key] = new Style(typeof(Label));
            }
            return styles;
        }
    }
}
