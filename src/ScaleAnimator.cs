using UnityEngine;
using Chronos;

/// <summary>
/// This drives a uniform local scale from the curve, with time measured on the Chronos "Global
/// Time" clock so it follows that clock's pause and slow-down.
/// </summary>
public class ScaleAnimator : MonoBehaviour
{
    public AnimationCurve scale;
    private float time = 0;

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Time is never reset, so the curve's wrap mode decides what happens after its last key.
        time += Singleton<Timekeeper>.instance.Clock("Global Time").deltaTime;
        float scaleValue = scale.Evaluate(time);
        transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
	}
}
