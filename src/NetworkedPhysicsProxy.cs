/*
 * Makes this transform trail a target rigidbody each physics step, easing position and rotation
 * toward it. posLerp rises toward posLerpTarget, which Start copies from posLerp.
 */
using UnityEngine;

public class NetworkedPhysicsProxy : MonoBehaviour {

	public Rigidbody rigidbodyTarget;
	public float posLerpTarget;

	public float posLerp = 0.9f;
	public float rotLerp = 0.9f;
	public float posLerpLerpSpeed = 1f;

	// Use this for initialization
	void Start () {
		posLerpTarget = posLerp;
	}

	void FixedUpdate() {
		if (posLerp < posLerpTarget) {
			posLerp = Mathf.Lerp (posLerp, posLerpTarget, posLerpLerpSpeed * Time.fixedDeltaTime);
		}
		if (rigidbodyTarget != null) {
			// The factor is posLerp times the step: 0.9 × 0.02 = 0.018, so each step closes about
			// 1.8% of the gap.
			transform.position = Vector3.Lerp (transform.position, rigidbodyTarget.transform.position, this.posLerp * Time.fixedDeltaTime);
			transform.rotation = Quaternion.Slerp (transform.rotation, rigidbodyTarget.transform.rotation, this.rotLerp * Time.fixedDeltaTime);
		}
	}

	public void SnapPosition() {
		// Needs rigidbodyTarget set, unlike FixedUpdate, which checks it.
		transform.position = rigidbodyTarget.transform.position;
		transform.rotation = rigidbodyTarget.transform.rotation;
	}
}
