using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fingerguns' manager, as far as the shared network code and the fingerguns goober reach it: each
/// seat may shoot again once its timer runs out (sooner while it has a powerup), a special event
/// gives a seat a powerup, and a claimed target scores for the shooter.
/// </summary>
public class GameManager_Fingerguns : GameManagerBase
{
    /// <summary>
    /// Seconds of powerup left per seat.
    /// </summary>
    public List<float> hasPowerup = new List<float> { 0f, 0f, 0f, 0f };
    /// <summary>
    /// Seconds until each seat may shoot again.
    /// </summary>
    public List<float> shootTimers = new List<float> { 0f, 0f, 0f, 0f };
    public float shootDelay = 0.5f;
    public float powerupShootDelay = 0.15f;
    public float powerupTime = 5f;
    public List<TargetVFX> targets = new List<TargetVFX>();
    public int pointsPerTarget = 100;

    public override void Update()
    {
        base.Update();
        float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        for (int i = 0; i < 4; i++)
        {
            shootTimers[i] -= dt;
            hasPowerup[i] = Mathf.Max(0f, hasPowerup[i] - dt);
        }
    }

    public void ResetShootTimer(int onlineIndex)
    {
        shootTimers[onlineIndex] = hasPowerup[onlineIndex] > 0f ? powerupShootDelay : shootDelay;
    }

    public void ReceiveShootEvent(int onlineIndex)
    {
        AudioManager.instance.PlayFingergunsShoot(characters[onlineIndex] != null ? characters[onlineIndex].transform : transform);
    }

    public void ReceiveTileEvent(int onlineIndex, int tileNum)
    {
        if (tileNum < 0 || tileNum >= targets.Count || targets[tileNum] == null || !targets[tileNum].gameObject.activeSelf)
        {
            return;
        }
        targets[tileNum].owner = onlineIndex;
        targets[tileNum].gameObject.SetActive(false);
        AddScore(onlineIndex, pointsPerTarget);
    }

    public void RecieveSpecialEvent(int onlineIndex)
    {
        hasPowerup[onlineIndex] = powerupTime;
    }
}
