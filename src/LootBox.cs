using TMPro;
using UnityEngine;

/// <summary>
/// A loot box being opened in a setup scene: once its lid opens, the two lid halves fly to the
/// scene's left and right hat positions and the won hat's name is shown.
/// </summary>
public class LootBox : MonoBehaviour
{
    public Transform lidLeft;
    public Transform lidRight;
    public TextMeshProUGUI hatName;
    public float openDelay = 0.5f;
    public int hat = -1;
    public float openTime;

    /// <summary>
    /// hat is the costume index won, -1 when every hat was already unlocked.
    /// </summary>
    public void Setup(int hat)
    {
        this.hat = hat;
        if (hatName != null)
        {
            hatName.text = hat >= 0 ? PlayerManager.instance.costumes[hat].name : string.Empty;
        }
    }

    private void Update()
    {
        openTime += Time.deltaTime;
    }

    public void UpdateModelPos(Transform left, Transform right, float speed)
    {
        if (openTime < openDelay)
        {
            return;
        }
        float f = Mathf.Clamp01(speed * Time.deltaTime);
        if (lidLeft != null)
        {
            lidLeft.position = Vector3.Lerp(lidLeft.position, left.position, f);
        }
        if (lidRight != null)
        {
            lidRight.position = Vector3.Lerp(lidRight.position, right.position, f);
        }
    }
}
