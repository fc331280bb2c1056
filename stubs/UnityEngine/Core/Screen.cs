// Stand-in for UnityEngine.Screen: a screen size a test can set (default 1920x1080), orientation flags, dpi.
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        const int DefaultWidth = 1920, DefaultHeight = 1080;
        public static int width { get; private set; } = DefaultWidth;
        public static int height { get; private set; } = DefaultHeight;
        public static float dpi { get; set; } = 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;

        // Stand-in only: the screen size in pixels.
        public static void SetSize(int w, int h) { width = w; height = h; }

        internal static void Reset()
        {
            width = DefaultWidth; height = DefaultHeight; dpi = 320f; orientation = ScreenOrientation.LandscapeLeft;
            sleepTimeout = SleepTimeout.SystemSetting; fullScreen = true;
        }
    }
}
