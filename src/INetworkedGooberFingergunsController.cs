using Bolt;
using UnityEngine;

/// <summary>
/// Bolt state of the Fingerguns goober, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedGooberFingergunsController : IState
{
    int onlineIndex { get; set; }
    Quaternion rotation { get; set; }
}
