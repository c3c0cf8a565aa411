// Stand-in for UnityEngine.AudioListener (Unity engine): the ears in the scene and the global volume (kept, nothing is heard).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
