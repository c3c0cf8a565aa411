/*
 * At start, multiplies the volume of every AudioSource on this object by the shared SFX volume, so
 * inspector volumes act as relative levels.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFXVolume : MonoBehaviour
{
    void Start()
    {
        AudioSource[] sources = GetComponents<AudioSource>();
        for (int i = 0; i < sources.Length; i ++)
        {
            sources[i].volume = sources[i].volume * AudioManager.instance.sfxVolume;
        }
    }
}
