// Stand-in: the state of the Android device that the host (stubs/AndroidHost) and tests set and read:
// the identifier, battery, the code the camera will return, the answer to the next alert, and what the
// device showed or played (alerts, sounds, vibrations). It is not part of any Android API.
using System.Collections.Generic;

namespace StandIn
{
    public static class Device
    {
        public static string AndroidId = System.Environment.GetEnvironmentVariable("ANDROID_ID") ?? "a1b2c3d4e5f60718";
        public static int BatteryLevel = 100;
        public static int BatteryPlugged;
        public static string CameraCode;
        public static bool NextAnswer = true;
        public static readonly List<string> Events = new List<string>();

        public static void Record(string line)
        {
            lock (Events) Events.Add(line);
        }

        public static List<string> TakeEvents()
        {
            lock (Events)
            {
                var taken = new List<string>(Events);
                Events.Clear();
                return taken;
            }
        }
    }
}
