// Stand-in for ExitGames.Client.Photon.LoadBalancing.LoadBalancingClient and ClientState (Photon Realtime): the Photon
// client's connection state (driven by PhotonPoller: made, in the lobby, in a room, disconnected) and leaving the room it is in.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingClient
    {
        public ClientState State { get; internal set; } = ClientState.PeerCreated;

        // Leaves the room and goes back to the lobby.
        public void OpLeaveRoom()
        {
            if (State == ClientState.Joined) State = ClientState.JoinedLobby;
        }
    }

    public enum ClientState
    {
        PeerCreated,
        Disconnected,
        JoinedLobby,
        Joined,
    }
}
