using UnityEngine;

/// <summary>
/// One room of a gauntlet course: start and end markers to chain rooms, the respawn point, the
/// goober type used inside, the start or finish target (start and finish rooms only) and whether
/// it may be hidden. A goober walking into the room's trigger tells the game manager which room
/// that seat is in.
/// </summary>
public class GauntletChunk : MonoBehaviour
{
    public int chunkNum;
    public Transform start;
    public Transform end;
    public Transform spawnPos;
    public PlayerType type = PlayerType.GooberController;
    public GameObject target;
    public bool canCull = true;

    public void OnTriggerEnter(Collider other)
    {
        int seat = PlayerManager.instance.GetOnlineIndexFromController(other.transform.root.gameObject);
        GameManager_Gauntlet gauntlet = GameManagerBase.instance as GameManager_Gauntlet;
        if (seat != -1 && gauntlet != null)
        {
            gauntlet.OnEnterChunk(chunkNum, seat);
        }
    }
}
