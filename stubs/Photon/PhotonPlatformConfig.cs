// Stand-in for Bolt.Photon.PhotonPlatformConfig (Photon Bolt's Photon platform): the Photon application id, region and
// punch-through choice the platform is made with.
namespace Bolt.Photon
{
    public class PhotonPlatformConfig
    {
        public string AppId { get; set; }
        public string RegionMaster { get; set; }
        public bool UsePunchThrough { get; set; }
    }
}
