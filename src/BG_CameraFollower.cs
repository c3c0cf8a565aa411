using UnityEngine;

/// <summary>
/// The board camera rig. It eases toward the active cutscene element's camera target, else the
/// overview point while showOverview is on, else the seat in target (offset behind and above
/// and looking at the goober). Snap jumps there at once.
/// </summary>
public class BG_CameraFollower : MonoBehaviour
{
    public int target;
    public bool showOverview;
    public Transform overviewPosition;
    public Vector3 offset = new Vector3(0f, 8f, -8f);
    public float lerpSpeed = 3f;

    private void LateUpdate()
    {
        Move(Mathf.Clamp01(lerpSpeed * Time.deltaTime));
    }

    public void Snap()
    {
        Move(1f);
    }

    private void Move(float f)
    {
        Vector3 position;
        Quaternion rotation;
        if (!GetGoal(out position, out rotation))
        {
            return;
        }
        transform.position = Vector3.Lerp(transform.position, position, f);
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, f);
    }

    private bool GetGoal(out Vector3 position, out Quaternion rotation)
    {
        position = transform.position;
        rotation = transform.rotation;
        BG_CutsceneManager cutscenes = BG_CutsceneManager.instance;
        if (cutscenes != null && cutscenes.activeElement != null && cutscenes.activeElement.cameraTarget != null)
        {
            position = cutscenes.activeElement.cameraTarget.position;
            rotation = cutscenes.activeElement.cameraTarget.rotation;
            return true;
        }
        if (showOverview && overviewPosition != null)
        {
            position = overviewPosition.position;
            rotation = overviewPosition.rotation;
            return true;
        }
        if (target < 0 || target >= PlayerManager.instance.players.Count || PlayerManager.instance.players[target].player == null)
        {
            return false;
        }
        Vector3 goober = PlayerManager.instance.players[target].player.transform.position;
        position = goober + offset;
        rotation = Quaternion.LookRotation(goober - position);
        return true;
    }
}
