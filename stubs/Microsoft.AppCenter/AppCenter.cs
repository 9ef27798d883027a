// Stand-in for the Microsoft.AppCenter package: AppCenter start-up, log level and a per-install id kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        None,
    }

    public static class AppCenter
    {
        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        // The secret is not written out; only the started services are.
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine("AppCenter: started (" + string.Join(", ", services.Select(t => t.Name)) + ")");
        }

        // One id per install: made on the first call and kept in the app's local-data folder (the same one
        // Xamarin.Essentials' FileSystem.AppDataDirectory gives).
        public static Task<Guid?> GetInstallIdAsync()
        {
            var name = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), name);
            var path = Path.Combine(dir, "appcenter_install_id");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(dir);
                File.WriteAllText(path, Guid.NewGuid().ToString());
            }

            return Task.FromResult<Guid?>(Guid.Parse(File.ReadAllText(path)));
        }

        internal static string Describe(IDictionary<string, string> properties) =>
            properties == null ? string.Empty : " " + string.Join(",", properties.Select(p => p.Key + "=" + p.Value));
    }
}
