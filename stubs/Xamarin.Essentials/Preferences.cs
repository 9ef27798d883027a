// Stand-in for the Xamarin.Essentials package: Preferences kept in XML files under AppDataDirectory/shared_prefs/, one per sharedName.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only string, bool, int and long overloads exist here; the Essentials Preferences also
    /// handles double, float and DateTime and offers ContainsKey, Remove and Clear.
    /// </summary>
    public static class Preferences
    {
        const string DefaultSharedName = "xamarinessentials";

        static readonly object gate = new object();

        public static string Get(string key, string defaultValue) => Get(key, defaultValue, null);

        public static bool Get(string key, bool defaultValue) => Get(key, defaultValue, null);

        public static int Get(string key, int defaultValue) => Get(key, defaultValue, null);

        public static long Get(string key, long defaultValue) => Get(key, defaultValue, null);

        public static void Set(string key, string value) => Set(key, value, null);

        public static void Set(string key, bool value) => Set(key, value, null);

        public static void Set(string key, int value) => Set(key, value, null);

        public static void Set(string key, long value) => Set(key, value, null);

        public static string Get(string key, string defaultValue, string sharedName) => Read(key, sharedName) ?? defaultValue;

        public static bool Get(string key, bool defaultValue, string sharedName)
        {
            var value = Read(key, sharedName);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public static int Get(string key, int defaultValue, string sharedName)
        {
            var value = Read(key, sharedName);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static long Get(string key, long defaultValue, string sharedName)
        {
            var value = Read(key, sharedName);
            return value == null ? defaultValue : long.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A null value is stored as an empty entry, so Get then returns an empty string; in
        /// Essentials a null value removes the key and Get returns the default.
        /// </summary>
        public static void Set(string key, string value, string sharedName) => Write(key, value, sharedName);

        public static void Set(string key, bool value, string sharedName) => Write(key, value ? "True" : "False", sharedName);

        public static void Set(string key, int value, string sharedName) => Write(key, value.ToString(CultureInfo.InvariantCulture), sharedName);

        public static void Set(string key, long value, string sharedName) => Write(key, value.ToString(CultureInfo.InvariantCulture), sharedName);

        static string Read(string key, string sharedName)
        {
            lock (gate)
            {
                return (string)Load(PathFor(sharedName)).Elements("entry").FirstOrDefault(e => (string)e.Attribute("name") == key);
            }
        }

        static void Write(string key, string value, string sharedName)
        {
            lock (gate)
            {
                var path = PathFor(sharedName);
                var map = Load(path);
                map.Elements("entry").Where(e => (string)e.Attribute("name") == key).Remove();
                map.Add(new XElement("entry", new XAttribute("name", key), value));
                map.Save(path);
            }
        }

        static XElement Load(string path)
        {
            return File.Exists(path) ? XElement.Load(path, LoadOptions.PreserveWhitespace) : new XElement("map");
        }

        static string PathFor(string sharedName)
        {
            var dir = Path.Combine(FileSystem.AppDataDirectory, "shared_prefs");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, (sharedName ?? DefaultSharedName) + ".xml");
        }
    }
}
