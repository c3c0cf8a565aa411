using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the objects whose colliders are inside this trigger. An object enters once per collider
/// and leaves once per collider; destroyed objects are dropped every physics step.
/// </summary>
public class OverlappingTrigger : MonoBehaviour
{
    public List<GameObject> overlappingObjects = new List<GameObject>();

    public void OnTriggerEnter(Collider other)
    {
        overlappingObjects.Add(other.gameObject);
    }

    public void OnTriggerExit(Collider other)
    {
        overlappingObjects.Remove(other.gameObject);
    }

    private void FixedUpdate()
    {
        overlappingObjects.RemoveAll(o => o == null);
    }

    private void OnDisable()
    {
        // A disabled trigger gets no exit messages, so it starts empty when enabled again.
        overlappingObjects.Clear();
    }
}
