/*
 * Reports this app's own version to shared code through Xamarin.Forms DependencyService, which
 * finds it through the assembly attribute below. Both methods look up the running package's info
 * with no extra flags. One returns the version name and the other returns the numeric version code
 * as text.
 */
using Android.App;
using Android.Content;
using LanteVo.Droid.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(AppVersion))]
namespace LanteVo.Droid.DependencyServices
{
    public class AppVersion : LanteVo.DependencyServices.IAppVersion
    {
        public string GetVersion()
        {
            Context context = Application.Context;
            Android.Content.PM.PackageManager manager = context.PackageManager;
            Android.Content.PM.PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }

        public string GetBuild()
        {
            Context context = Application.Context;
            Android.Content.PM.PackageManager manager = context.PackageManager;
            Android.Content.PM.PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionCode.ToString();
        }
    }
}
