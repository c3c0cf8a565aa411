/*
 * On attach, it makes itself PlayerManager's network data. The server then marks every player
 * slot's online index as -1 and sets the player total.
 */
using Bolt;

public class NetworkedPlayerManagerBehaviour : Bolt.EntityBehaviour<INetworkedPlayerManager>
{
    public override void Attached()
    {
        base.Attached();

        PlayerManager.instance.networkData = this;

        if (BoltNetwork.isServer)
        {
            for (int i = 0; i < state.playerData.Length; ++i)
            {
                state.playerData[i].onlineIndex = -1;
            }

            if (NetworkManager.instance.isTesting || NetworkManager.instance.isSinglePlayer)
            {
                state.totalPlayers = PlayerManager.instance.totalPlayers;
            }
            else
            {
                // Outside testing or single player, the total is always four.
                state.totalPlayers = 4;
            }
        }
    }

}
