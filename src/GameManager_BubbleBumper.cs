using UnityEngine;

/// <summary>
/// Bubble Bumper's manager, as far as the shared network code reaches it: a pickup collected by a
/// bubble scores for its seat, and a dash event bursts that seat's bubble along the stick direction.
/// A bubble takes a collectable it touches, as a goober does in Goober Grab, and the round ends at
/// its time limit.
/// </summary>
public class GameManager_BubbleBumper : GameManagerBase
{
    public int pointsPerPickup = 200;
    public float dashSpeed = 10f;

    public override void Update()
    {
        base.Update();

        if (!gameStarted) return;

        UpdateScores();

        if (gameTime > timeLimit)
        {
            GameOver(scores);
        }
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        // The server decides a pickup: the bubble that touches a collectable takes it for its seat
        // (BubbleBumper_Pickup), and the collectable goes.
        NetworkedBubbleControllerBehaviour bubble = other.transform.root.GetComponent<NetworkedBubbleControllerBehaviour>();
        BoltEntity ent = caller.transform.root.GetComponent<BoltEntity>();
        if (BoltNetwork.isServer && id == "Collectable" && bubble != null && ent != null && ent.isAttached)
        {
            BubbleBumper_Pickup evnt = BubbleBumper_Pickup.Create();
            evnt.onlineIndex = bubble.onlineIndex;
            evnt.Send();
            BoltNetwork.Destroy(ent.gameObject);
        }
    }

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

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
    }
}
