using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fingerguns' manager, as far as the shared network code and the fingerguns goober reach it: each
/// seat may shoot again once its timer runs out, and shoots at once while it has a powerup; a shot
/// finds the target under its crosshair, and a hit target takes the shooter's colour. The first
/// commit holds no score rule for it, so every seat keeps 0.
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
    public float powerupTime = 5f;
    public List<TargetVFX> targets = new List<TargetVFX>();

    public override void Update()
    {
        base.Update();
        float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        for (int i = 0; i < 4; i++)
        {
            shootTimers[i] -= dt;
            hasPowerup[i] = Mathf.Max(0f, hasPowerup[i] - dt);
        }

        UpdateScores();

        if (gameTime > timeLimit)
        {
            GameOver(scores);
        }
    }

    public void ResetShootTimer(int onlineIndex)
    {
        shootTimers[onlineIndex] = shootDelay;
    }

    /// <summary>
    /// Every peer shows the shot; the crosshair's owner sends the target the shot meets on its way
    /// from the goober's hand through the crosshair.
    /// </summary>
    public void ReceiveShootEvent(int onlineIndex)
    {
        NetworkedGooberFingergunsController shooter = characters[onlineIndex].GetComponent<NetworkedGooberFingergunsController>();
        AudioManager.instance.PlayFingergunsShoot(shooter.transform);
        shooter.SpawnMuzzleFlash();

        GameObject crosshair = characterObjects[onlineIndex];
        if (crosshair == null || !crosshair.GetComponent<FingergunsCrosshairsBehaviour>().entity.isOwner)
        {
            return;
        }

        Vector3 from = shooter.muzzleFlashSpawn.position;
        RaycastHit hit;
        if (Physics.Raycast(from, crosshair.transform.position - from, out hit, 100f) && hit.collider.GetComponent<TargetVFX>() != null)
        {
            TileBrawl_TargetEvent ev = TileBrawl_TargetEvent.Create();
            ev.onlineIndex = onlineIndex;
            ev.tileNum = hit.collider.GetComponent<TargetVFX>().index;
            ev.Send();
        }
    }

    public void ReceiveTileEvent(int onlineIndex, int tileNum)
    {
        characters[onlineIndex].GetComponent<NetworkedGooberFingergunsController>().SpawnImpactFlash();

        Renderer r = targets[tileNum].r;
        if (PlayerManager.instance.players[onlineIndex].playerColor != r.material.color)
        {
            r.material.color = PlayerManager.instance.players[onlineIndex].playerColor;
            targets[tileNum].owner = onlineIndex;
            targets[tileNum].Glow();
        }
    }

    public void RecieveSpecialEvent(int onlineIndex)
    {
        hasPowerup[onlineIndex] = powerupTime;
        characters[onlineIndex].GetComponent<NetworkedGooberFingergunsController>().SpawnSpecialImpactFlash();
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
    }
}
