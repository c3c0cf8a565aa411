using UnityEngine;

/// <summary>
/// Candy Brawl's manager, as far as the shared network code reaches it: a candy a goober collects
/// (BubbleBumper_Pickup, sent by the server) scores for that seat. A goober takes a candy it
/// touches, as in Goober Grab, and the round ends at its time limit.
/// </summary>
public class GameManager_CandyBrawl : GameManagerBase
{
    public int pointsPerPickup = 50;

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

        // The server decides a pickup: the goober that touches a candy takes it for its seat, and
        // the candy goes.
        NetworkedGooberController goober = other.transform.root.GetComponent<NetworkedGooberController>();
        BoltEntity ent = caller.transform.root.GetComponent<BoltEntity>();
        if (BoltNetwork.isServer && id == "Collectable" && goober != null && ent != null && ent.isAttached)
        {
            BubbleBumper_Pickup evnt = BubbleBumper_Pickup.Create();
            evnt.onlineIndex = goober.onlineIndex;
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

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
    }
}
