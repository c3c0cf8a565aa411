/*
 * Shakes one camera by setting random positive local offsets every frame for a set duration, timed
 * by the Global Time clock. Shake starts a shake or replaces the current one, and Update counts it
 * down and moves the camera. StopShake, or the screenshake option being off, zeroes the shake and
 * returns the camera to local zero.
 */
using UnityEngine;
using Chronos;

public class ScreenShake : MonoBehaviour
{
    public static ScreenShake instance;

	private float intensity         = 0.0f;
    private float duration          = 0.0f;
    private bool scaleWithTime      = false;
    public static float globalIntensityScale = 0.25f;
    public static float globalDurationScale = 2f;

    public Camera camera            = null;

    private Clock                   clock;

    // Use this for initialization
    void Awake ()
    {
        instance = this;

        clock = Singleton<Timekeeper>.instance.Clock("Global Time");
	}

    public void Shake( float intensity = 1, float duration = 1, bool scaleWithTime = false )
    {
        // Replaces any running shake instead of adding to it. The global scale doubles the time,
        // so Shake(1, 1) lasts 2 clock seconds.
        this.duration = duration * globalDurationScale;
        this.intensity = intensity;
        this.scaleWithTime = scaleWithTime;
    }
	
	// Update is called once per frame
	public void Update ()
    {
        // Checked every frame, so turning the option off stops a running shake and cancels new
        // ones.
        if (OptionsManager.instance.useScreenshake == false)
        {
            StopShake();
        }

        // Counts down even when no camera is set, so a shake can run out before a camera is
        // assigned.
        duration -= clock.deltaTime;

        if (camera == null)
        {
            return;
        }


        if( duration <= 0 )
        {
            camera.transform.localPosition = Vector3.zero;
            return;
        }

        float scale = 1;

        if( scaleWithTime )
        {
            // Offsets shrink as the shake runs: intensity 2 with 1.5 s left allows up to 2 × 1.5 ×
            // 0.25 = 0.75 per axis. Random.value lies between 0 and 1, so each axis only moves in
            // the positive direction.
            camera.transform.localPosition = new Vector3( Random.value * intensity * duration * scale * globalIntensityScale, 
                                                          Random.value * intensity * duration * scale * globalIntensityScale, 
                                                          Random.value * intensity * duration * scale * globalIntensityScale  );
        }
        else
        {
            camera.transform.localPosition = new Vector3( Random.value * intensity * scale * globalIntensityScale, 
                                                          Random.value * intensity * scale * globalIntensityScale, 
                                                          Random.value * intensity * scale * globalIntensityScale );
        }
    }

    public void StopShake()
    {
        intensity = 0;
        duration = 0f;
        if (camera != null)
        {
		    camera.transform.localPosition = Vector3.zero;
        }
    }
}
