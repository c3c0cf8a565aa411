// Stand-in for Bolt.GlobalTargets (Photon Bolt): who receives a global event. Raised locally: Everyone always, OnlyServer on the
// server, AllClients on a client; sent on: Everyone and AllClients to the other peers, OnlyServer from a client to the server.
namespace Bolt
{
    public enum GlobalTargets
    {
        Everyone,
        OnlyServer,
        AllClients,
    }
}
