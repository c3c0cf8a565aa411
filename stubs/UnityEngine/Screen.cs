// Stand-in for UnityEngine.Screen and Resolution (Unity engine): the window size and mode, changed by SetResolution; no window exists.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        // The display modes offered (a common 16:9 set), smallest first as in Unity.
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
