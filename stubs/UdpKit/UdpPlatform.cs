// Stand-in for UdpKit.UdpPlatform (UdpKit, Photon Bolt's socket layer): the network platform Bolt runs on (see BoltLauncher.SetUdpPlatform).
namespace UdpKit
{
    public abstract class UdpPlatform
    {
    }
}
