// A small replacement for the cross-platform input package: virtual axes and buttons by name,
// which the example and the tests set. No device is read.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> buttons = new HashSet<string>();

        public static float GetAxis(string name) { return axes.GetValueOrDefault(name); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static void SetButtonDown(string name) { buttons.Add(name); }
        public static void SetButtonUp(string name) { buttons.Remove(name); }
    }
}
