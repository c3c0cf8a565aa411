using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lava Falls' manager, as far as the shared network code reaches it: floor blocks drop into the
/// lava when told (LavaBlocks_FallEvent), a knocked-out seat drops a head from its crosshair
/// (characterObjects) on the server, and a head that hits a goober scores for its dropper
/// (BubbleBumper_Pickup). As in Spleef, a goober that falls into the lava dies, a seat that goes
/// down gets a crosshair, and a head that hits a goober downs it; the round ends at its time limit.
/// </summary>
public class GameManager_LavaFalls : GameManagerBase
{
    public List<GameObject> blocks = new List<GameObject>();
    public int pointsPerPickup = 200;
    public float headHeight = 20f;
    public float crosshairsSpeed = 1;

    public override void Update()
    {
        base.Update();

        if (!gameStarted) return;

        for (int i = 0; i < 4; i++)
        {
            NetworkedGooberController goober = characters[i] == null ? null : characters[i].GetComponent<NetworkedGooberController>();
            if (goober == null) continue;

            // Below y = -7 a goober is in the lava: it dies, launched mostly upward.
            if (goober.transform.position.y < -7)
            {
                goober.Die(new Vector3(Random.Range(-10f, 10f), Random.Range(200f, 340f), Random.Range(-10f, 10f)));
            }

            // A local seat that goes down gets one crosshair (a HeadRockToken of zero scale), which
            // takes its place in characterObjects as it attaches.
            if ((goober.dead || goober.ragdolling) && PlayerManager.instance.players[i].isLocal && characterObjects[i] == null)
            {
                HeadRockToken token = new HeadRockToken();
                token.onlineIndex = i;
                token.scale = Vector3.zero;
                BoltNetwork.Instantiate(BoltPrefabs.Crosshairs, token, Vector3.zero, Quaternion.AngleAxis(90, Vector3.right));
            }
        }

        UpdateScores();

        if (gameTime > timeLimit)
        {
            GameOver(scores);
        }
    }

    public override void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionEnter(caller, other, id);

        NetworkedGooberController goober = other.transform.root.GetComponent<NetworkedGooberController>();
        if (id != "Ragdoll" || goober == null)
        {
            return;
        }

        // A head on a goober that is not ragdolling scores for the seat whose head it is; the goober
        // dies either way.
        if (!goober.ragdolling && gameTime < timeLimit && BoltNetwork.isServer)
        {
            BubbleBumper_Pickup evnt = BubbleBumper_Pickup.Create();
            evnt.onlineIndex = caller.GetComponentInChildren<SetHeadColor>().player;
            evnt.Send();
        }
        goober.Die(caller.GetComponent<Rigidbody>().velocity);
    }

    public void PickupCollectableCallback(int playerNum)
    {
        AddScore(playerNum, pointsPerPickup);
        if (scoresText != null)
        {
            scoresText.CreatePopupEvent(pointsPerPickup, playerNum);
        }
    }

    public void DropBlock(int index)
    {
        if (index < 0 || index >= blocks.Count || blocks[index] == null)
        {
            return;
        }
        Rigidbody body = blocks[index].GetComponent<Rigidbody>();
        if (body != null)
        {
            body.isKinematic = false;
            body.useGravity = true;
        }
        AudioManager.instance.PlayFallingSound(blocks[index].transform);
    }

    public void DropHead(int onlineIndex)
    {
        GameObject crosshair = characterObjects[onlineIndex];
        if (!BoltNetwork.isServer || crosshair == null)
        {
            return;
        }
        HeadRockToken token = new HeadRockToken();
        token.onlineIndex = onlineIndex;
        token.scale = Vector3.one;
        Vector3 position = new Vector3(crosshair.transform.position.x, headHeight, crosshair.transform.position.z);
        BoltNetwork.Instantiate(BoltPrefabs.Networked_Falling_Head_Hazard, token, position, Quaternion.identity);
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
    }
}
