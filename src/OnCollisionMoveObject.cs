/*
 * While another rigidbody stays in contact, pushes it by velocity per second through MovePosition,
 * first turning velocity from this object's local axes into world space when local is set.
 */
using UnityEngine;

public class OnCollisionMoveObject : MonoBehaviour {
	public Vector3 velocity;
	public bool local;

	public void OnCollisionStay(Collision c) {
		Rigidbody r = c.gameObject.GetComponent<Rigidbody>();

		if (r != null) {
			Vector3 finalVelocity = velocity;

			if (local) {
				finalVelocity = transform.TransformVector(finalVelocity);
			}

			r.MovePosition(c.gameObject.transform.position + finalVelocity * Time.deltaTime);
		}
	}
}
