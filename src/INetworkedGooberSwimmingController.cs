using Bolt;
using UnityEngine;

/// <summary>
/// Bolt state of the swimming goober, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedGooberSwimmingController : IState
{
    int onlineIndex { get; set; }
    Vector3 position { get; set; }
    Quaternion rotation { get; set; }
}
