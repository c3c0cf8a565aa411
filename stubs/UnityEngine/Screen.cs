// Stand-in for UnityEngine.Screen and Resolution (Unity engine): the window size and mode, changed by SetResolution and kept for the next start; no window exists.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        // As Unity does, the player keeps the window's size and mode in PlayerPrefs for its next start.
        public static int width { get { return PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920); } }
        public static int height { get { return PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080); } }
        public static bool fullScreen
        {
            get { return PlayerPrefs.GetInt("Screenmanager Fullscreen mode", 1) != 0; }
            set { PlayerPrefs.SetInt("Screenmanager Fullscreen mode", value ? 1 : 0); }
        }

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
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            fullScreen = fullscreen;
        }
    }
}
