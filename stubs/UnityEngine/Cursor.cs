// Stand-in for UnityEngine.Cursor and CursorLockMode (Unity engine): the mouse pointer's visibility and lock, kept for the host to read.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
