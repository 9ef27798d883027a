// Stand-in for the Xamarin.Essentials package: FileSystem.AppDataDirectory as a folder under the user's local data.
using System;
using System.IO;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        // Computed on every access (not cached) so a changed XDG_DATA_HOME takes effect at once.
        public static string AppDataDirectory
        {
            get
            {
                var name = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";

                var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                var dir = Path.Combine(root, name);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
