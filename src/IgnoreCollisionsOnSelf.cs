using UnityEngine;

/// <summary>
/// Makes this object's colliders pass through the goober of one seat (e.g. a balloon carried by
/// that goober).
/// </summary>
public class IgnoreCollisionsOnSelf : MonoBehaviour
{
    public int player = -1;

    public void Init(int player)
    {
        this.player = player;
        GameObject goober = PlayerManager.instance.players[player].player;
        if (goober == null)
        {
            return;
        }
        foreach (Collider mine in GetComponentsInChildren<Collider>())
        {
            foreach (Collider theirs in goober.GetComponentsInChildren<Collider>())
            {
                if (mine != theirs)
                {
                    Physics.IgnoreCollision(mine, theirs, true);
                }
            }
        }
    }
}
