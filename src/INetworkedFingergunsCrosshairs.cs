using Bolt;
using UnityEngine;

/// <summary>
/// Bolt state of a Fingerguns crosshair, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedFingergunsCrosshairs : IState
{
    Vector3 position { get; set; }
}
