// Stand-in for Bolt.UpdateStage (Photon Bolt): named by a using alias in src and used nowhere, so it has no values.
namespace Bolt
{
    public enum UpdateStage
    {
    }
}
