// Stand-in for Xamarin.Forms' Android platform: Forms.Init installs the platform services, with the
// calling thread, whose looper the OS prepared, as the main thread, and registers the
// [ExportRenderer] handlers and dependencies.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(Looper.MainLooper);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        readonly Looper looper;

        public AndroidPlatformServices(Looper looper)
        {
            this.looper = looper;
        }

        public bool IsInvokeRequired
        {
            get { return Thread.CurrentThread != looper.Thread; }
        }

        public OSAppTheme RequestedTheme
        {
            // Always Light here; the Android platform reads the device's night-mode setting to
            // report Light or Dark.
            get { return OSAppTheme.Light; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            looper.Post(s => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new LooperTicker(looper);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        public string GetMD5Hash(string input)
        {
            return GetHash(input);
        }

        /// <summary>
        /// The sizes Android gives the named font sizes, in dp.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Medium:
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Large:
                case NamedSize.Title:
                    return 22;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await new HttpClient().GetAsync(uri, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // Throws here; the Android platform returns an isolated-storage file for the
            // application.
            throw new NotSupportedException();
        }

        public void OpenUriAction(Uri uri)
        {
            // Only prints the link here; the Android platform starts an activity to view it.
            Console.WriteLine("Open: {0}", uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(s => looper.Post(_ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void QuitApplication()
        {
            Console.WriteLine("Quit");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Always a zero size here; the Android platform measures the native view.
            return new SizeRequest(new Size(0, 0));
        }
    }

    /// <summary>
    /// Animation frames, about sixty a second, delivered on the main thread.
    /// </summary>
    class LooperTicker : Ticker
    {
        readonly Looper looper;
        Timer timer;

        public LooperTicker(Looper looper)
        {
            this.looper = looper;
        }

        protected override void EnableTimer()
        {
            timer = new Timer(s => looper.Post(_ => SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
