/*
 * Every frame, puts this object and all its descendants on the named layer, so children added
 * later are moved too.
 */
using UnityEngine;

public class SetLayer : MonoBehaviour
{
    public string layer;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        SetLayerRecursively( this.gameObject, LayerMask.NameToLayer(layer) );
    }

    private void SetLayerRecursively( GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }
    
        obj.layer = newLayer;

        // Depth-first: each parent is set before its children.
        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
