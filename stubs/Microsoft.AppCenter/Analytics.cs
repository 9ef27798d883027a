// Stand-in for the Microsoft.AppCenter package: Analytics events written to standard error.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("Analytics: " + name + AppCenter.Describe(properties));
        }
    }
}
