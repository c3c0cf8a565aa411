// Stand-in for UnityEngine.AudioClip (Unity engine): a sound asset; only its name and length in seconds are kept (no samples).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Seconds; the scene that makes the clip sets it.
        public float length { get; set; }
    }
}
