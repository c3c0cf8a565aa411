using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lava Falls' manager, as far as the shared network code reaches it: floor blocks drop into the
/// lava when told (LavaBlocks_FallEvent), a knocked-out seat drops a head from its crosshair
/// (characterObjects) on the server, and a head that hits a goober scores for its dropper
/// (BubbleBumper_Pickup).
/// </summary>
public class GameManager_LavaFalls : GameManagerBase
{
    public List<GameObject> blocks = new List<GameObject>();
    public int pointsPerPickup = 200;
    public float headHeight = 20f;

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
}
