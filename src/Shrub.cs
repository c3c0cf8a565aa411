/*
 * A cuttable shrub. SetCut only sends a network cut event carrying the shrub index, the cutter and
 * whether it holds a gem, while DoSetCut performs the cut locally.
 */
using UnityEngine;

public class Shrub : MonoBehaviour
{
    public GameObject roots;
    public GameObject shrub;

    public bool cut;
    public int index = -1;
    public GameObject vfx;
    public int value;
    public void DoSetCut()
    {
        // Makes the cut happen only once; repeated calls do nothing.
        if (cut == true)
        {
            return;
        }
        
        AudioManager.instance.PlayCutGrass(transform);
        AudioManager.instance.PlaySwingSword(transform);

        cut = true;
        // Places the effect at the shrub's position before the shrub is swapped for its roots.
        GameObject obj = Instantiate(vfx);
        obj.transform.position = transform.position;
        roots.gameObject.SetActive(true);
        shrub.gameObject.SetActive(false);
        Destroy(shrub.gameObject.GetComponent<SphereCollider>());
        
    }

    public void SetCut(int cutter)
    {
        Game_CutShrubEvent evnt = Game_CutShrubEvent.Create();
        evnt.index = index;
        evnt.onlineIndex = cutter;
        // Any nonzero value counts as holding a gem.
        evnt.hasGem = value == 0?false:true;
        evnt.Send();
        
    }
}
