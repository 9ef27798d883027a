// Stand-in for the Microsoft.AppCenter package: handled errors reported by Crashes written to standard error.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("Crashes: " + exception.GetType().FullName + ": " + exception.Message + AppCenter.Describe(properties));
        }
    }
}
