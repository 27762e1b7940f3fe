// Stand-in for the Android platform services of Xamarin.Forms.Platform.Android: the main thread is the device's UI
// thread (its SynchronizationContext), timers post to it, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Supplies Xamarin.Forms' platform services without drawing anything. Main-thread work and
    /// timer callbacks are posted to the SynchronizationContext given at construction, and
    /// IsInvokeRequired compares the current thread with the captured UI thread. The ticker
    /// finishes animations through that same posting. The other types answer with fixed screen
    /// metrics, Label styles sized by GetNamedSize, Application.Properties held in a static
    /// dictionary, and files kept under the local application-data folder.
    /// </summary>
    internal class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        readonly SynchronizationContext mainThread;
        readonly Thread uiThread;
        readonly Assembly appAssembly;
        Assembly[] assemblies;

        public HeadlessPlatformServices(SynchronizationContext mainThread, Thread uiThread, Assembly appAssembly)
        {
            this.mainThread = mainThread;
            this.uiThread = uiThread;
            this.appAssembly = appAssembly;
        }

        public bool IsInvokeRequired
        {
            get { return Thread.CurrentThread != uiThread; }
        }

        public OSAppTheme RequestedTheme
        {
            // Always Light in this stub, unlike Xamarin.Forms on Android, which follows the
            // device's night-mode setting.
            get { return OSAppTheme.Light; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            mainThread.Post(state => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker(this);
        }

        /// <summary>
        /// The loaded assemblies and every assembly the app's assembly references, loaded here as an
        /// app's are at start on Android.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            if (assemblies == null)
            {
                var found = new Dictionary<string, Assembly>();
                var pending = new Stack<Assembly>();
                pending.Push(appAssembly);
                while (pending.Count > 0)
                {
                    Assembly assembly = pending.Pop();
                    string name = assembly.GetName().Name;
                    if (found.ContainsKey(name))
                    {
                        continue;
                    }
                    found[name] = assembly;
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        if (found.ContainsKey(reference.Name) || reference.Name.StartsWith("System", StringComparison.Ordinal) || reference.Name.StartsWith("Microsoft", StringComparison.Ordinal) || reference.Name == "netstandard" || reference.Name == "mscorlib")
                        {
                            continue;
                        }
                        try
                        {
                            pending.Push(Assembly.Load(reference));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!assembly.IsDynamic && !found.ContainsKey(assembly.GetName().Name))
                    {
                        found[assembly.GetName().Name] = assembly;
                    }
                }
                assemblies = found.Values.ToArray();
            }
            return assemblies;
        }

        public string GetHash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        [Obsolete("GetMD5Hash is obsolete as of version 4.7.0")]
        public string GetMD5Hash(string input)
        {
            return GetHash(input);
        }

        /// <summary>
        /// The sizes of Android's text appearances, in scaled pixels.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default here, unlike Xamarin.Forms on Android, which looks
            // the name up among the platform's colour resources.
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new HeadlessIsolatedStorage(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), ".isolated-storage"));
        }

        /// <summary>
        /// Android would start a viewer for the address; the device reports it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            DeviceHost.Report?.Invoke("open uri: " + uri);
        }

        /// <summary>
        /// The callback runs on the main thread after each interval until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(state =>
            {
                mainThread.Post(s =>
                {
                    if (callback())
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        timer.Dispose();
                    }
                }, null);
            }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            DeviceHost.Report?.Invoke("application quit");
        }

        /// <summary>
        /// Nothing is drawn, so every view asks for the same small box within its constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = double.IsInfinity(widthConstraint) ? 100 : Math.Min(100, widthConstraint);
            double height = double.IsInfinity(heightConstraint) ? 20 : Math.Min(20, heightConstraint);
            return new SizeRequest(new Size(width, height));
        }
    }

    /// <summary>
    /// No frames are drawn: animations are finished at once on the main thread.
    /// </summary>
    internal class HeadlessTicker : Ticker
    {
        readonly IPlatformServices services;

        public HeadlessTicker(IPlatformServices services)
        {
            this.services = services;
        }

        public override bool SystemEnabled
        {
            get { return false; }
        }

        protected override void EnableTimer()
        {
            services.BeginInvokeOnMainThread(SendFinish);
        }

        protected override void DisableTimer()
        {
        }
    }

    internal class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        /// <summary>
        /// These metrics and the portrait orientation are fixed here, whatever the host is;
        /// Xamarin.Forms on Android reads them from the display.
        /// </summary>
        public override Size PixelScreenSize
        {
            get { return new Size(720, 1280); }
        }

        public override Size ScaledScreenSize
        {
            get { return new Size(360, 640); }
        }

        public override double ScalingFactor
        {
            get { return 2; }
        }
    }

    /// <summary>
    /// The system styles an Android app finds in its resources (Device.Styles keys).
    /// </summary>
    internal class HeadlessSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = TextStyle(NamedSize.Title);
            resources[Device.Styles.SubtitleStyleKey] = TextStyle(NamedSize.Subtitle);
            resources[Device.Styles.BodyStyleKey] = TextStyle(NamedSize.Body);
            resources[Device.Styles.CaptionStyleKey] = TextStyle(NamedSize.Caption);
            resources[Device.Styles.ListItemTextStyleKey] = TextStyle(NamedSize.Medium);
            resources[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(NamedSize.Small);
            return resources;
        }

        static Style TextStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }

    /// <summary>
    /// Application.Properties, kept for the life of the process.
    /// </summary>
    internal class HeadlessDeserializer : IDeserializer
    {
        static IDictionary<string, object> saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    internal class HeadlessIsolatedStorage : IIsolatedStorageFile
    {
        readonly string root;

        public HeadlessIsolatedStorage(string root)
        {
            this.root = root;
        }

        string Full(string path)
        {
            return Path.Combine(root, path);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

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
}
