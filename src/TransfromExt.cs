/*
 * Extension that moves every descendant of a transform onto a named layer by recursing through its
 * children, while the root transform keeps its own layer.
 */
using UnityEngine;

public static class TransfromExt
{
    public static void SetLayersRecursively(this Transform transform, string layerName)
    {
        ChangeLayersRecursively(transform, layerName);
    }

    private static void ChangeLayersRecursively(Transform transform, string layerName)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.layer = LayerMask.NameToLayer(layerName);
            SetLayersRecursively(child, layerName);
        }
    }
}
