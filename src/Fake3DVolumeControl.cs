/*
 * Fakes positional audio by scaling an AudioSource's volume by distance to the nearest player.
 * CalculateVolume scans AudioManager's player list and uses the position of a player's driven
 * object when there is one. The volume then falls off linearly to zero at a max distance, which is
 * either this component's override or AudioManager's value. Setup applies the result at once, and
 * Update recalculates it each frame and eases toward it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fake3DVolumeControl : MonoBehaviour
{
    public float volume;
    public float targetVolume;
    AudioSource clip;

    public int playerNum = -1;
    public float closestDistance;
    public bool overrideFake3DMaxDistance;
    public float fake3DMaxDistance = -1;

    /// <summary>
    /// One cached controller per player index, with four slots, so AudioManager's player list must
    /// not hold more than four entries.
    /// </summary>
    public List<NetworkedGooberAdventureController> ngac = new List<NetworkedGooberAdventureController> { null, null, null, null };
    
    public void Reset()
    {
        volume = 0;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void Setup()
    {
        CalculateVolume();

        if (clip == null)
            clip = GetComponent<AudioSource>();

        clip.volume = targetVolume;
    }

    public void CalculateVolume()
    {
        // With no players present, closest stays at float.MaxValue and exceeds any max distance,
        // so targetVolume becomes 0 and playerNum becomes -1.
        int closestPlayer = 0;
        float closest = float.MaxValue;
        for (int i = 0; i < AudioManager.instance.players.Count; i++)
        {
            if (AudioManager.instance.players[i] != null)
            {
                Vector3 playerPos = AudioManager.instance.players[i].position;
                if (ngac[i] == null)
                    ngac[i] = AudioManager.instance.players[i].GetComponent<NetworkedGooberAdventureController>();

                if (ngac[i] != null && ngac[i].driving != null)
                {
                    playerPos = ngac[i].driving.transform.position;
                }


                float distance = Vector3.Distance(transform.position, playerPos);
                if (distance < closest)
                {
                    closest = distance;

                    closestPlayer = i;
                }
            }
        }
        playerNum = closestPlayer;

        closestDistance = closest;

        if (overrideFake3DMaxDistance)
        {
            if (closest > fake3DMaxDistance)
            {
                targetVolume = 0;
                playerNum = -1;
            }
            else
            {
                // At 5 units with a max distance of 20, dTemp is 0.75, so targetVolume is 75% of
                // volume.
                float dTemp = 1.0f - (closest / fake3DMaxDistance);
                targetVolume = dTemp * volume;
            }
        }
        else
        {
            if (closest > AudioManager.instance.fake3DMaxDistance)
            {
                targetVolume = 0;
                playerNum = -1;
            }
            else
            {
                float dTemp = 1.0f - (closest / AudioManager.instance.fake3DMaxDistance);
                targetVolume = dTemp * volume;
            }
        }


    }

    // Update is called once per frame
    public void Update()
    {
        CalculateVolume();

        if (clip == null)
            clip = GetComponent<AudioSource>();

        // Lerping by speed times deltaTime eases the volume toward the target instead of jumping
        // to it.
        clip.volume = Mathf.Lerp(clip.volume, targetVolume, AudioManager.instance.fake3DVolumeChangeSpeed * Time.deltaTime);
    }
}
