/*
 * Binds a networked crosshair to a player slot from its attach token, tints it that player's
 * colour, and copies each replicated position change onto its transform.
 */
using UnityEngine;
using Bolt;
using UdpKit;

public class FingergunsCrosshairsBehaviour : EntityBehaviour<INetworkedFingergunsCrosshairs>
{
    public int onlineIndex = -1;

    public override void Attached()
    {
        base.Attached();

        IntToken index = (IntToken)entity.attachToken;
        // A missing token or a slot outside 0–3 leaves onlineIndex at -1 and skips every later
        // step.
        if (index == null || index.value < 0 || index.value >= 4)
            return;

        onlineIndex = index.value;

        state.AddCallback("position", PositionChanged);

        GetComponent<Renderer>().material.color = PlayerManager.instance.players[onlineIndex].playerColor;

        if(entity.isOwner)
        {
            state.position = transform.position;
        }

        GameManagerBase.instance.characterObjects[onlineIndex] = gameObject;
    }

    public void PositionChanged()
    {
        transform.position = state.position;
    }
}
