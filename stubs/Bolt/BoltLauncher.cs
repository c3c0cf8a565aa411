// Stand-in for BoltLauncher (Photon Bolt): starts Bolt as a server or a client and shuts it down (see Bolt.BoltRuntime).
using System.Net;
using Bolt;
using UdpKit;

public static class BoltLauncher
{
    public static void StartServer(UdpEndPoint endpoint)
    {
        BoltRuntime.Start(true, endpoint, null);
    }

    public static void StartServer(UdpEndPoint endpoint, BoltConfig config)
    {
        BoltRuntime.Start(true, endpoint, config);
    }

    public static void StartServer(int port)
    {
        BoltRuntime.Start(true, new UdpEndPoint(IPAddress.Any, port), null);
    }

    public static void StartClient(int port)
    {
        BoltRuntime.Start(false, new UdpEndPoint(IPAddress.Any, port), null);
    }

    public static void StartClient(BoltConfig config)
    {
        BoltRuntime.Start(false, new UdpEndPoint(IPAddress.Any, 0), config);
    }

    public static void Shutdown()
    {
        BoltRuntime.Shutdown();
    }

    // The platform used by the next starts (the Photon cloud platform, for online play).
    public static void SetUdpPlatform(UdpPlatform platform)
    {
        BoltRuntime.platform = platform;
    }
}
