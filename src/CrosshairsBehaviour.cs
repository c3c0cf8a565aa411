using Bolt;
using UnityEngine;

/// <summary>
/// The crosshair of a seat that went down in Spleef or Lava Falls (BoltPrefabs.Crosshairs, instantiated by its seat's
/// peer with a HeadRockToken naming the seat). It stands in the manager's characterObjects, and in Spleef's crosshairs
/// list, where DropHead reads its position. Its owner steers it over the floor with the seat's stick and drops a head
/// below it on a jump press (Game_DropHeadEvent); in Spleef a bot's crosshair follows a goober still standing
/// (crosshairsTargets) and drops when over it, one bot drop at most every aiDropDelay seconds (timeSinceLastAiDrop).
/// Lava Falls has no AI: a bot's crosshair there stays where it is.
/// </summary>
public class CrosshairsBehaviour : EntityBehaviour
{
    public int onlineIndex = -1;
    public float aiDropDelay = 1f;

    public override void Attached()
    {
        HeadRockToken token = (HeadRockToken)entity.attachToken;
        onlineIndex = token.onlineIndex;
        GameManagerBase.instance.characterObjects[onlineIndex] = gameObject;
        GameManager_Spleef spleef = GameManagerBase.instance as GameManager_Spleef;
        if (spleef != null)
            spleef.crosshairs[onlineIndex] = gameObject;
    }

    public override void SimulateOwner()
    {
        GameManager_Spleef game = GameManagerBase.instance as GameManager_Spleef;
        GameManager_LavaFalls lavaFalls = GameManagerBase.instance as GameManager_LavaFalls;
        if ((game == null && lavaFalls == null) || GameManagerBase.instance.gameTime > GameManagerBase.instance.timeLimit)
            return;

        Vector3 movement;
        bool drop;

        if (PlayerManager.instance.players[onlineIndex].isAI)
        {
            if (game == null)
                return;

            GameObject target = game.crosshairsTargets[onlineIndex];
            if (target == null || target.GetComponent<NetworkedGooberController>().dead)
            {
                int alive = game.GetRandomAlivePlayer();
                target = alive == -1 ? null : game.controllers[alive].gameObject;
                game.crosshairsTargets[onlineIndex] = target;
            }

            if (target == null)
                return;

            Vector3 toTarget = target.transform.position - transform.position;
            toTarget.y = 0;
            movement = toTarget.magnitude > 0.5f ? toTarget.normalized : Vector3.zero;
            drop = toTarget.magnitude < 1f && game.timeSinceLastAiDrop > aiDropDelay;
            if (drop)
                game.timeSinceLastAiDrop = 0;
        }
        else
        {
            ControllerLogicBase controller = PlayerManager.instance.players[onlineIndex].player.GetComponent<NetworkedGooberController>().controller;
            movement = controller.GetMovement(false);
            drop = controller.GetJump(false);
        }

        transform.position += movement * (game != null ? game.crosshairsSpeed : lavaFalls.crosshairsSpeed) * BoltNetwork.frameDeltaTime;

        if (drop)
        {
            Game_DropHeadEvent evnt = Game_DropHeadEvent.Create();
            evnt.onlineIndex = onlineIndex;
            evnt.Send();
        }
    }
}
