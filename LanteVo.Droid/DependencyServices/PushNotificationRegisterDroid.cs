/*
 * When a push token is already stored in App.Config, clears it to an empty string on a thread-pool
 * task; nothing happens when the token is null or empty. Errors inside the task and errors
 * starting it are each reported to Crashes rather than thrown.
 */
using System;
using System.Threading.Tasks;
using LanteVo.Droid.DependencyServices;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(PushNotificationRegisterDroid))]
namespace LanteVo.Droid.DependencyServices
{
    public class PushNotificationRegisterDroid : LanteVo.DependencyServices.IPushNotificationRegister
    {
        public void ExtractTokenAndRegister()
        {
            if (!string.IsNullOrEmpty(App.Config.PushToken))
            {
                ReRegistration();
            }
        }

        void ReRegistration()
        {
            try
            {
                // The task is not awaited, so ExtractTokenAndRegister can return before the token
                // has been cleared.
                Task.Run(() =>
                {
                    try
                    {
                        App.Config.PushToken = "";
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

    }
}
