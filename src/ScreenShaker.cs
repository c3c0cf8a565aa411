/*
 * At start, triggers a shake with this intensity that fades as it runs.
 */
using UnityEngine;

public class ScreenShaker : MonoBehaviour
{
    public float intensity = 2;

    void Start()
    {
        ScreenShake.instance.Shake(intensity, 1, true);
    }
}
