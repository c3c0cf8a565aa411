/*
 * Each LateUpdate, after animation, copies a character model's bone poses onto the matching
 * hierarchy under root, pairing bones by name through model.bones and recursing into children. If
 * the model is gone, the object destroys itself.
 */
using UnityEngine;

public class PoseMatcher : MonoBehaviour {
	public Transform root;
	public CharacterModel model;
	public bool inheritVelocityToJiggleBones = true;
	public float dampening = 1f;

	public void LateUpdate()
	{
		PositionBone(root.name, root);
	}

	private void PositionBone(string name, Transform boneToPosition)
	{
		if(model == null)
		{
			Destroy(gameObject);
			return;
		}

		if(boneToPosition==null)
		{
			return;
		}
		
		// A bone whose name is missing from model.bones ends the walk on that branch, so its
		// children keep their pose.
		if (model.bones.ContainsKey(name) && model.bones[name] != null)
		{
			if (boneToPosition != null)
			{
				if (boneToPosition.transform != null)
				{
					boneToPosition.transform.position = model.bones[name].position;
					boneToPosition.transform.rotation = model.bones[name].rotation;
					boneToPosition.transform.localScale = model.bones[name].localScale;
				}
			}

			for (int i = 0; i < boneToPosition.childCount; i++)
			{
				PositionBone(boneToPosition.GetChild(i).name, boneToPosition.GetChild(i));
			}
		}
	}
}
