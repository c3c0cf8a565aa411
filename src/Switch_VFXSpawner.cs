using UnityEngine;

/// <summary>
/// A goal marker that, the first time it is reached, spawns its effect here in the colour of the
/// seat that reached it (-1 leaves the effect's own colours).
/// </summary>
public class Switch_VFXSpawner : MonoBehaviour
{
    public GameObject vfxPrefab;
    public bool activated;

    public void Activate(int onlineIndex)
    {
        if (activated)
        {
            return;
        }
        activated = true;
        if (vfxPrefab == null)
        {
            return;
        }

        GameObject vfx = Instantiate(vfxPrefab, transform.position, transform.rotation);
        if (onlineIndex >= 0)
        {
            foreach (SetColorFromCharacter c in vfx.GetComponentsInChildren<SetColorFromCharacter>())
            {
                c.playerNum = onlineIndex;
            }
        }
    }
}
