using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Missing art and sound: fills an asset's or script's empty clip and curve fields with blank placeholders, as the
    /// game's assets would hold something there.
    /// </summary>
    public static class Placeholders
    {
        public static T Fill<T>(T target)
        {
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.FieldType == typeof(AudioClip) && f.GetValue(target) == null)
                    f.SetValue(target, Clip(f.Name));
                else if (f.FieldType == typeof(List<AudioClip>) && (f.GetValue(target) as List<AudioClip> ?? new List<AudioClip>()).Count == 0)
                    f.SetValue(target, new List<AudioClip> { Clip(f.Name) });
                else if (f.FieldType == typeof(AudioClip[]) && (f.GetValue(target) as AudioClip[] ?? new AudioClip[0]).Length == 0)
                    f.SetValue(target, new[] { Clip(f.Name) });
                else if (f.FieldType == typeof(AnimationCurve) && f.GetValue(target) == null)
                    f.SetValue(target, new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
            }
            return target;
        }

        public static AudioClip Clip(string name)
        {
            return new AudioClip { name = name, length = 1f };
        }
    }
}
