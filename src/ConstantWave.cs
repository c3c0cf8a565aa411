using UnityEngine;
using Chronos;
public class ConstantWave : MonoBehaviour
{

    public float speed = 1.0f;
    public float scale = 1.0f;
    public float deg = 0.0f;
    private Vector3 startPos;

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {       
        // deg is in degrees and speed in degrees per second on the Global Time clock.
        deg += Timekeeper.instance.Clock("Global Time").deltaTime * speed;
        // Wrapping to zero rather than subtracting 360 drops the overshoot, causing a tiny phase
        // jump each cycle.
        if(deg >= 360)
        {
            deg = 0;
            transform.position = startPos;
        }
        // Cosine starts at the top, so the object bobs between startPos + scale and startPos -
        // scale.
        transform.position = startPos + Vector3.up * scale * Mathf.Cos((Mathf.PI / 180) * deg);
    }
}
