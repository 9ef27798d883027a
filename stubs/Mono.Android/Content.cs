// Stand-in for Android (the OS and device): Context, Intent and the package manager, which reads
// the app's AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content
{
    public class Context
    {
        static readonly Lazy<XElement> manifest = new Lazy<XElement>(() =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));

        internal static XElement Manifest
        {
            get { return manifest.Value; }
        }

        public string PackageName
        {
            get { return (string)Manifest.Attribute("package"); }
        }

        public PM.PackageManager PackageManager
        {
            get { return new PM.PackageManager(); }
        }

        /// <summary>
        /// The OS hands the intent on; here it is written to the console.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            // Any flags are accepted here, unlike Android, which throws when an activity is
            // started from a context that is not an activity without NewTask set.
            Console.WriteLine("Intent: {0} {1} flags={2}", intent.Action, intent.Data, intent.Flags);
        }
    }

    public class Intent
    {
        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }
}

namespace Android.Content.PM
{
    public class PackageManager
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        /// <summary>
        /// The version of the installed package, as its manifest gives it.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // The packageName and flags are ignored and this app's own manifest is always read,
            // whereas Android looks up the named package and throws NameNotFoundException when it
            // is not installed.
            var manifest = Context.Manifest;
            return new PackageInfo
            {
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = (int)manifest.Attribute(android + "versionCode"),
            };
        }
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return uriString;
        }
    }
}
