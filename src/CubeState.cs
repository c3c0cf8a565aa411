using Bolt;
using UnityEngine;

/// <summary>
/// The state object Bolt makes for an entity with ICubeState, generated from the project's Bolt assets.
/// </summary>
public class CubeState : NetworkState, ICubeState
{
    private Color _color;

    public Color color
    {
        get { return _color; }
        set { Set(ref _color, value, "color"); }
    }

    public NetworkTransform CubeTransform { get; } = new NetworkTransform();
}
