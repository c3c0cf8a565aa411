/*
 * Bobs the object up and down around its starting local position as a cosine wave of height scale.
 * The phase deg advances by speed degrees per second of the Chronos "Global Time" clock.
 */
using UnityEngine;
using Chronos;
public class ConstantWaveLocal : MonoBehaviour
{

    public float speed = 1.0f;
    public float scale = 1.0f;
    [HideInInspector]
    public float deg = 0.0f;
    [HideInInspector]
    public Vector3 startPos;
    public bool randomizeOnStart;

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.localPosition;

        if (randomizeOnStart)
        {
            // A random start phase means copies that start together do not move in step.
            deg = Random.Range(0f, 360f);
        }
    }

    // Update is called once per frame
    void Update()
    {       
        deg += Timekeeper.instance.Clock("Global Time").deltaTime * speed;
        if(deg >= 360)
        {
            deg = 0;
            transform.localPosition = startPos;
        }
        // The offset is scale × cos(deg): +scale at 0°, 0 at 90° and -scale at 180°.
        transform.localPosition = startPos + Vector3.up * scale * Mathf.Cos((Mathf.PI / 180) * deg);
    }
}
