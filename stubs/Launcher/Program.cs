// Stand-in for Android's launcher (the OS's part): starts the app, then reads lines: a route
// navigates there, an empty line draws the screen again, a button's text presses it on the shown
// alert or action sheet, any other text taps the drawn line that contains it ("double TEXT" twice,
// "hold TEXT" or "hold lat,lon" long, "pull" pulls the list down), and the end of input destroys
// the activity.
using System;

namespace Android.Launcher
{
    static class Program
    {
        static void Main()
        {
            var device = AndroidDevice.Start();
            device.Draw(Console.Out);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Length > 0)
                    device.Enter(line);
                else
                    AndroidDevice.Settle();
                device.Draw(Console.Out);
            }

            device.Stop();
        }
    }
}
