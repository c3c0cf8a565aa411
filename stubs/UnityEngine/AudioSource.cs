// Stand-in for UnityEngine.AudioSource (Unity engine): playback state on the game clock (Time.time); no sound is output.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }

    public class AudioSource : Behaviour
    {
        private float volumeValue = 1f, spatialBlendValue;
        [System.NonSerialized] private bool playing;
        // Game time at which the clip's position was 0 (Play) and at which the last one-shot ends.
        [System.NonSerialized] private float playStart, oneShotEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public float spatialBlend { get { return spatialBlendValue; } set { spatialBlendValue = Mathf.Clamp01(value); } }

        // The curve set for each AudioSourceCurveType.
        private AnimationCurve[] customCurves = new AnimationCurve[4];

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { customCurves[(int)type] = curve; }

        // Seconds of the clip's length that pass per second of game time.
        private float Rate { get { return Mathf.Max(Mathf.Abs(pitch), 0.01f); } }

        // Playing since Play() until Stop(); a clip that does not loop ends once its length has passed. One-shots count too.
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                if (Time.time < oneShotEnd) return true;
                return playing && clip != null && (loop || (Time.time - playStart) * Rate < clip.length);
            }
        }

        // For the host: each sound started, with its clip and the volume it plays at (a one-shot's own clip and scale).
        public static event System.Action<AudioSource, AudioClip, float> Played;

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            playStart = Time.time;
            Played?.Invoke(this, clip, volume);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length / Rate);
            Played?.Invoke(this, clip, volume * volumeScale);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = float.NegativeInfinity;
        }
    }
}
