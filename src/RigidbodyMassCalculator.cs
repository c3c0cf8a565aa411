using UnityEngine;
using System.Linq;

/*
USAGE:
Simply add this to an object with children that have colliders and it will automatically calculate
and set the mass of the rigidbody.  Simple as that.
*/

[RequireComponent(typeof(Rigidbody))]
public class RigidbodyMassCalculator : MonoBehaviour
{
	Rigidbody rb;

	public float density = 1;
	public bool recalculateOnAwake = true;

	// Use this for initialization
	void Awake()
	{
		rb = GetComponent<Rigidbody>();

		if (recalculateOnAwake)
		{
			RecalculateMass();
		}
	}

	/// <summary>
	/// Mass is the summed volume of every collider on this object and its children, times density;
	/// with no colliders the mass becomes zero.
	/// </summary>
	public void RecalculateMass()
	{
		Collider[] colliders = GetComponentsInChildren<Collider>();
		// Only this object's own local scale is passed in, so scales set on child transforms are not
		// counted, except in a mesh collider's world bounds, which hold every scale.
		float volume = colliders.Sum(x => GetVolume(x, transform.localScale));
		rb.mass = volume * density;
	}

	static float GetVolume(Collider c, Vector3 scale)
	{
		if (c is BoxCollider)
		{
			return BoxVolume(Vector3.Scale((c as BoxCollider).size, scale));
		}
		else if (c is MeshCollider)
		{
			// Mesh colliders are treated as their world-space bounding box, which already holds the
			// scale, so hollow or concave meshes come out heavier than their true volume.
			return BoxVolume(c.bounds.extents * 2);
		}
		else
		{
			// Radii take the largest axis of the scale, so a uniform scale of 2 doubles the radius.
			float scaleFactor = Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z));
			if (c is SphereCollider)
			{
				return SphereVolume((c as SphereCollider).radius * scaleFactor);
			}
			else if (c is CapsuleCollider)
			{
				CapsuleCollider cc = c as CapsuleCollider;
				// The capsule's direction index (0, 1 or 2) picks the x, y or z scale axis for its
				// height.
				return CapsuleVolume(cc.height * scale[cc.direction], cc.radius * scaleFactor);
			}
			else if (c is CharacterController)
			{
				CharacterController cc = c as CharacterController;
				return CapsuleVolume(cc.height * scale.y, cc.radius * scaleFactor);
			}
		}

		// Wheel and terrain colliders, or any other type, land here and add nothing to the mass.
		Debug.Log("Invalid attempt to get volume of " + c.GetType().Name, c.gameObject);
		return 0;
	}

	static float BoxVolume(Vector3 size)
	{
		return size.x * size.y * size.z;
	}
	static float SphereVolume(float r)
	{
		return r * r * r * Mathf.PI * (4f / 3f);
	}
	static float CylinderVolume(float h, float r)
	{
		return h * r * r * Mathf.PI;
	}
	static float CapsuleVolume(float h, float r)
	{
		// The height includes both end caps, e.g. h=3, r=1 leaves a 1-unit cylinder between two
		// hemispheres.
		float totalHeightOfCylinders = h - (2f * r);
		float sphereVolume = SphereVolume(r);
		if (totalHeightOfCylinders <= 0)
		{
			return sphereVolume;
		}
		else
		{
			float cylinderVolume = CylinderVolume(totalHeightOfCylinders, r);
			return sphereVolume + cylinderVolume;
		}
	}
}
