// A stand-in for the engine's ad service, not a rebuild: a test ad is always loaded, and showing
// it writes one line to standard output.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady() { return true; }

        public static void Show() { Console.WriteLine($"ad shown at {Time.time:F2} s"); }
    }
}
