using UnityEngine;

/// <summary>
/// A door that swings toward its open rotation while something stands in its trigger and back to
/// its closed rotation otherwise; forcedClosed keeps it shut.
/// </summary>
public class RotateTowards : MonoBehaviour
{
    public Vector3 openEulerAngles = new Vector3(0f, 90f, 0f);
    public float speed = 5f;
    public bool triggered;
    public bool forcedClosed;

    private Quaternion closedRotation;
    private int inside;

    private void Awake()
    {
        closedRotation = transform.localRotation;
    }

    private void OnTriggerEnter(Collider other)
    {
        inside++;
        triggered = true;
    }

    private void OnTriggerExit(Collider other)
    {
        inside = Mathf.Max(0, inside - 1);
        triggered = inside > 0;
    }

    private void Update()
    {
        Quaternion target = triggered && !forcedClosed ? closedRotation * Quaternion.Euler(openEulerAngles) : closedRotation;
        transform.localRotation = Quaternion.Slerp(transform.localRotation, target, Mathf.Clamp01(speed * Time.deltaTime));
    }
}
