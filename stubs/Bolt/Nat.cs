// Stand-in for Bolt's NAT types (Photon Bolt): the UPnP device and port mapping of PortMappingChanged and the probe result of
// ZeusNatProbeResult. Only a transport that maps ports or probes NAT reports them; none of their members is used.
namespace Bolt
{
    public interface INatDevice
    {
    }

    public interface IPortMapping
    {
    }

    public sealed class NatFeatures
    {
    }
}
