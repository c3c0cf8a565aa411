using UnityEngine;

/// <summary>
/// Bubble Bumper's manager, as far as the shared network code reaches it: a pickup collected by a
/// bubble scores for its seat, and a dash event bursts that seat's bubble along the stick direction.
/// </summary>
public class GameManager_BubbleBumper : GameManagerBase
{
    public int pointsPerPickup = 200;
    public float dashSpeed = 10f;

    public void PickupCollectableCallback(int playerNum)
    {
        AddScore(playerNum, pointsPerPickup);
        if (scoresText != null)
        {
            scoresText.CreatePopupEvent(pointsPerPickup, playerNum);
        }
    }

    public void ReceiveDashEvent(int onlineIndex, Vector2 direction)
    {
        if (characters[onlineIndex] == null)
        {
            return;
        }
        Rigidbody body = characters[onlineIndex].GetComponent<Rigidbody>();
        if (body != null)
        {
            body.AddForce(new Vector3(direction.x, 0f, direction.y) * dashSpeed, ForceMode.VelocityChange);
        }
    }
}
