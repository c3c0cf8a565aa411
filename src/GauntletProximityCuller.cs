/*
 * Turns hazard box colliders on only near players: Process, run from the context menu, gathers the
 * colliders, and Update toggles each one by its distance to the closest active player.
 */
using UnityEngine;
using System.Collections.Generic;

public class GauntletProximityCuller : MonoBehaviour {

	public List<GameObject> hazards = new List<GameObject>();
	public List<BoxCollider> colliders = new List<BoxCollider>();

	public List<GameObject> players = new List<GameObject>();
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		for (int i = 0; i < colliders.Count; i ++)
		{
			// GetRange returns 1000 when no player slot qualifies, so with nobody present every
			// collider ends up disabled.
			float range = GetRange( colliders[i].gameObject );

			if (range > 7.5f)
				colliders[i].enabled = false;			
			else
				colliders[i].enabled = true;

		}
	
	}

	[ContextMenu("PreprocessColliders")]
	public void Process()
	{
		if (this.hazards == null)
			return;

		if (hazards.Count == 0)
			return;

		for (int i = 0; i < hazards.Count; i ++)
		{
			BoxCollider[] cols =  hazards[i].GetComponentsInChildren<BoxCollider>();
			for (int j =0;j < cols.Length; j ++)
			{
				// Contains skips a collider already listed, so running Process again adds no
				// duplicates.
				if (!colliders.Contains( cols[j]))
					colliders.Add( cols[j]);
			}
		}
	}


	public float GetRange(GameObject go)
	{
		float range = 1000;
		// Checks player slots 0 to 3; a slot counts only when enabled and holding a player object.
		for (int j = 0; j < 4; j ++)
		{
			if (PlayerManager.instance.players[j].isEnabled == false)
				continue;
			
			if (PlayerManager.instance.players[j].player == null)
				continue;

			float dist = Vector3.Distance( PlayerManager.instance.players[j].player.transform.position, go.transform.position );

			if (dist < range)			
				range = dist;

		}

		return range;
	}
}
