using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>
    /// Puts this UI element where the other one is laid out: its local position, rotation and scale
    /// (the two are expected to share a parent).
    /// </summary>
    public static void CopyFrom(this RectTransform rectTransform, RectTransform other)
    {
        rectTransform.localPosition = other.localPosition;
        rectTransform.localRotation = other.localRotation;
        rectTransform.localScale = other.localScale;
    }
}
