// Stand-in for the Xamarin.Essentials package: Launcher that can open only web links and reports what it opens on the console.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        // The last line written by OpenAsync, e.g. "Launcher: opening https://example.com".
        public static string LastOpened { get; set; }

        // Only a browser is installed, so only http and https can be opened (no Google Maps app).
        public static Task<bool> CanOpenAsync(string uri)
        {
            return CanOpenAsync(Uri.TryCreate(uri, UriKind.Absolute, out var parsed) ? parsed : null);
        }

        public static Task<bool> CanOpenAsync(Uri uri)
        {
            var scheme = uri != null && uri.IsAbsoluteUri ? uri.Scheme : null;
            return Task.FromResult(scheme == Uri.UriSchemeHttp || scheme == Uri.UriSchemeHttps);
        }

        public static Task OpenAsync(string uri)
        {
            var line = "Launcher: opening " + uri;
            Console.Out.WriteLine(line);
            LastOpened = line;
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri.OriginalString);
        }
    }
}
