using Android.App;
using Android.Content;
using LanteVo.Droid.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(SettingsService))]
namespace LanteVo.Droid.DependencyServices
{
    /// <summary>
    /// Opens this app's page in the system settings, where the location permission is granted.
    /// </summary>
    public class SettingsService : LanteVo.DependencyServices.ISettingsService
    {
        public void OpenSettings()
        {
            Context context = Application.Context;
            var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + context.PackageName));
            intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }
    }
}
