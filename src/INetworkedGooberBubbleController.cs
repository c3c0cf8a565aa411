using Bolt;
using UnityEngine;

/// <summary>
/// Bolt state of the physics-ball and bubble goobers, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedGooberBubbleController : IState
{
    int onlineIndex { get; set; }
    Vector3 position { get; set; }
    Vector3 velocity { get; set; }
}
