using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Android.Launcher;
using Android.OS;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanteVo.Tests
{
    /// <summary>
    /// The phone the tests run the app on: app data in a temporary folder, a loopback data server
    /// over a copy of stubs/data that tests may change, and the launcher's AndroidDevice.
    /// </summary>
    static class Phone
    {
        public const string Central = "22.2819,114.1582";

        public static readonly string DataFolder;

        static readonly Process server;

        static readonly System.Collections.Concurrent.ConcurrentQueue<string> serverLog = new System.Collections.Concurrent.ConcurrentQueue<string>();

        static readonly StringBuilder output = new StringBuilder();

        static readonly TextWriter console = TextWriter.Synchronized(new StringWriter(output));

        static Phone()
        {
            var root = Path.Combine(Path.GetTempPath(), "lantevo-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "home"));
            DataFolder = Path.Combine(root, "data");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var start = new ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {port} --directory {DataFolder}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => serverLog.Enqueue(e.Data);
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
            WaitForPort(port);
            Environment.SetEnvironmentVariable("LANTEVO_DATA_SERVER", $"http://127.0.0.1:{port}");
            Console.SetOut(console);
        }

        /// <summary>
        /// What the app and the device wrote to the console since the last call.
        /// </summary>
        public static string TakeOutput()
        {
            lock (console)
            {
                var text = output.ToString();
                output.Clear();
                return text;
            }
        }

        /// <summary>
        /// Installs the app afresh, unless told to keep its data, with the sample data on the
        /// server, and starts it with the device's language, GPS fix and location permission, and
        /// the language saved in the app's settings. Each start is a new process on a phone, so
        /// the last start's static state goes: its pages' subscriptions, the loaded config and
        /// the cached country of the fix.
        /// </summary>
        public static AndroidDevice Start(string lang = "en_US.UTF-8", string gps = Central, string permission = null, string savedLanguage = "", bool keepData = false)
        {
            if (!keepData)
            {
                Directory.Delete(FileSystem.AppDataDirectory, true);
                CopyFolder(Path.Combine(RepositoryRoot(), "stubs", "data"), DataFolder);
            }
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            typeof(App).GetField("_config", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(ViewModels.BaseViewModel).GetField("isInHK", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            App.Config.LanguageCode = savedLanguage;
            TakeOutput();
            Environment.SetEnvironmentVariable("LANG", lang);
            Environment.SetEnvironmentVariable("LANTEVO_GPS", gps);
            Environment.SetEnvironmentVariable("LANTEVO_LOCATION_PERMISSION", permission);
            return AndroidDevice.Start();
        }

        public static Page Screen(this AndroidDevice device)
        {
            return ((ShellRenderer)device.Activity.ContentView).CurrentPage;
        }

        /// <summary>
        /// Goes to the route, as the flyout or a tab does, and returns the page shown there.
        /// </summary>
        public static T Open<T>(this AndroidDevice device, string route) where T : Page
        {
            device.Enter(route);
            return Assert.IsType<T>(device.Screen());
        }

        /// <summary>
        /// Runs the app's main thread until the condition holds.
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            Assert.True(Looper.MainLooper.RunUntil(condition, TimeSpan.FromSeconds(10)), "timed out");
        }

        public static T Find<T>(this Element page, string name) where T : Element
        {
            return Assert.IsAssignableFrom<T>(page.FindByName(name));
        }

        /// <summary>
        /// The first view of the type in the page, for views the XAML doesn't name.
        /// </summary>
        public static T Find<T>(this Element element) where T : Element
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is T found)
                    return found;
                var inner = Find<T>(child);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>
        /// What the screen shows, as the renderer draws it.
        /// </summary>
        public static string Draw(this AndroidDevice device)
        {
            var screen = new StringWriter();
            device.Draw(screen);
            return screen.ToString();
        }

        public static void PressToolbar(this Page page)
        {
            ((IMenuItemController)page.ToolbarItems[0]).Activate();
        }

        /// <summary>
        /// How many requests the data server has answered for the path.
        /// </summary>
        public static int Requests(string path)
        {
            return serverLog.Count(line => line != null && line.Contains("GET /" + path + "?"));
        }

        public static void WriteData(string path, string text)
        {
            File.WriteAllText(Path.Combine(DataFolder, path), text);
        }

        static string RepositoryRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "data")))
                dir = dir.Parent;
            return dir.FullName;
        }

        static void CopyFolder(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        static void WaitForPort(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
    }
}
