// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): exposed mixer parameters are kept by name (no mixing).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        // Unity only accepts the parameters the mixer exposes; any name is taken here.
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
