// Stand-in for the Photon platform of UdpKit (Photon Bolt's Photon platform): Bolt on this platform finds and publishes
// sessions through a Photon lobby (see PhotonPoller).
using Bolt.Photon;

namespace UdpKit
{
    public class PhotonPlatform : UdpPlatform
    {
        internal readonly PhotonPlatformConfig config;

        public PhotonPlatform(PhotonPlatformConfig config)
        {
            this.config = config;
        }
    }
}
