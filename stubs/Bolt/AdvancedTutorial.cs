// Stand-in for the Bolt.AdvancedTutorial namespace (Photon Bolt's tutorial sample): src imports it but uses none of its types;
// this internal marker lets the import resolve.
namespace Bolt.AdvancedTutorial
{
    internal static class NamespaceMarker
    {
    }
}
