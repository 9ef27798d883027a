// Stand-in for Android's launcher (the OS's part): starts the MainLauncher activity of LanteVo.Droid
// on this thread, which becomes the main thread, and passes on what the user does: routes, the
// buttons of alerts and action sheets, and taps, double taps, long presses and pulls on the screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Launcher
{
    public class AndroidDevice
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

        AndroidDevice(FormsAppCompatActivity activity)
        {
            Activity = activity;
        }

        public FormsAppCompatActivity Activity { get; private set; }

        /// <summary>
        /// Creates the app's MainLauncher activity and runs it until it has settled.
        /// </summary>
        public static AndroidDevice Start()
        {
            Looper.PrepareMainLooper();
            var type = Assembly.Load("LanteVo.Droid").GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (FormsAppCompatActivity)Activator.CreateInstance(type);
            activity.PerformCreate(null);
            Settle();
            return new AndroidDevice(activity);
        }

        /// <summary>
        /// Runs what the app has posted to the main thread until it goes quiet.
        /// </summary>
        public static void Settle()
        {
            Looper.MainLooper.RunUntilIdle(Quiet, Limit);
        }

        /// <summary>
        /// A route such as //driving/fuel/gas navigates there; "pull" pulls the shown list down;
        /// "double TEXT" taps the text twice in quick succession and "hold TEXT" long-presses it, or
        /// the map at "hold lat,lon"; any other text presses that button of the shown alert or action
        /// sheet, else taps the first drawn line that contains it.
        /// </summary>
        public void Enter(string line)
        {
            var screen = (ShellRenderer)Activity.ContentView;
            bool done = true;
            if (line.StartsWith("//"))
                Navigate(line);
            else if (line == "pull")
                done = screen.Pull();
            else if (line.StartsWith("double "))
                done = screen.Tap(line.Substring(7)) && screen.Tap(line.Substring(7));
            else if (line.StartsWith("hold "))
                done = screen.Hold(line.Substring(5));
            else
                done = Activity.PressAlertButton(line) || UserDialogs.Instance.Choose(line) || screen.Tap(line);
            if (!done)
                Console.WriteLine("Nothing to press: {0}", line);
            Settle();
        }

        async void Navigate(string route)
        {
            try
            {
                await Shell.Current.GoToAsync(route);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Navigation failed: {0}", ex.Message);
            }
        }

        public void Draw(TextWriter screen)
        {
            Activity.ContentView.Draw(screen);
        }

        public void Stop()
        {
            Activity.PerformDestroy();
        }
    }
}
