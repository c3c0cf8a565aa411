/*
 * Holds a brain at a zombie's mouth. GrabBrain freezes the brain's physics, holdable gravity and
 * timeline, starts its particle emission and sets the head animation.
 */
using UnityEngine;

public class ZombieEating : MonoBehaviour
{
	public GameObject eating;
	public GameObject eatingAttach;
	public Animator headAnim;
	public bool canEat;

	public void GrabBrain(GameObject brain) {
		eating = brain;
		eating.transform.position = eatingAttach.transform.position;
		eating.GetComponent<Rigidbody>().isKinematic = true;
		brain.GetComponent<HoldableObjectGravity>().holdable = false;
		brain.GetComponent<HoldableObjectGravity>().enabled = false;
		eating.GetComponent<Chronos.Timeline>().enabled = false;
		headAnim.SetInteger("Anim", 10);
		headAnim.SetBool("ChangeAnim", true);

		ParticleSystem.EmissionModule ps = eating.GetComponentInChildren<ParticleSystem>().emission;
		ps.enabled = true;
		
		// Clearing canEat does not stop Update from snapping the held brain to the mouth each frame.
		canEat = false;
	}

	/// <summary>
	/// Re-snaps the held brain to eatingAttach every frame, so it follows the head animation.
	/// </summary>
	public void Update() {
		if(!canEat && eating == null)
			return;
		
		if(eating != null) {
			eating.transform.position = eatingAttach.transform.position;
		}
	}
}
