using Bolt;
using UnityEngine;

/// <summary>
/// Bolt state of the tutorial cube, generated from the project's Bolt assets.
/// </summary>
public interface ICubeState : IState
{
    Color color { get; set; }
    NetworkTransform CubeTransform { get; }
}
