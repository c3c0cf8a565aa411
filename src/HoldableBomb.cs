/*
 * Turns a held object into a bomb whose fuse starts once it has been picked up and then burns on
 * the Chronos "Global Time" clock. When the fuse runs out it explodes once: it spawns an effect
 * and pushes ragdolls and rigidbodies found by an OverlappingTrigger. The bomb is then removed
 * over Bolt, directly on the server or through a destroy event on clients. Drop, pickup and Update
 * share frameDelay to control when the fuse particles emit.
 */
using UnityEngine;
using System;
using RootMotion.Dynamics;

public class HoldableBomb : HoldableObjectGravity
{
	public GameObject explodePrefab;
	public bool exploded;
	public GameObject fuseParticles;
	public float fuseTimeOnDrop = 1.0f;
	public float explosionRadius = 1f;
	public float explosionForce = 1f;
	public float upForce = 100f;
	public bool hasBeenPickedUp = false;
	/// <summary>
	/// Fuse time stays counted down across drops and pickups, so each period while holdable spends
	/// from the same budget.
	/// </summary>
	public override void Update ()
	{
		base.Update ();
		if(holder != null) {
			hasBeenPickedUp = true;
		}
		float _deltaTime = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
		if(hasBeenPickedUp && holdable) {
			fuseTimeOnDrop -= _deltaTime;
			// The exploded flag keeps Explode and the destroy request to a single time, even if
			// Update runs again before the object is gone.
			if(fuseTimeOnDrop <= 0.0f && !exploded) {
				exploded = true;
				Explode();
				if(BoltNetwork.isServer) {
					BoltNetwork.Destroy(gameObject);
				} else {
					NetworkCallbacks.SendDestroyEvent(GetComponent<BoltEntity>());
				}
			}
		}
		// The counter stops at -1. After a drop it goes 2 → 1 → 0 over two Updates, so emission
		// comes back on only on the second one.
		if(frameDelay >= 0) {
			frameDelay--;
		}
		if(holdable && frameDelay <= 0) {
			ParticleSystem.EmissionModule _emissionModule = fuseParticles.GetComponent<ParticleSystem>().emission;
			_emissionModule.enabled = true;
		}
	}

	public override void DropObject ()
	{
		base.DropObject ();
		// Emission stays off until Update counts frameDelay down to zero.
		ParticleSystem.EmissionModule _emissionModule = fuseParticles.GetComponent<ParticleSystem>().emission;
		_emissionModule.enabled = false;
		frameDelay = 2;//bugfix, otherwise it flickers on the holders hand
	}

	public override void PickupObject ()
	{
		base.PickupObject ();
		hasBeenPickedUp = true;
		ParticleSystem.EmissionModule _emissionModule = fuseParticles.GetComponent<ParticleSystem>().emission;
		_emissionModule.enabled = true;
	}

	int frameDelay = 0;

	/// <summary>
	/// The fuse particles are unparented first so they outlive the bomb and finish on their own
	/// DestroyAfterTime timer.
	/// </summary>
	public void Explode()
	{
		if(fuseParticles != null) {
			fuseParticles.gameObject.transform.parent = null; 
			fuseParticles.GetComponent<DestroyAfterTime>().paused = false;
		}
		Instantiate(explodePrefab, this.transform.position, UnityEngine.Random.rotation);
		OverlappingTrigger _overlappingTrigger = GetComponent<OverlappingTrigger>();
		if(_overlappingTrigger == null) {
			return;	
		}
		GameObject _GO;
		for (int i = 0; i < _overlappingTrigger.overlappingObjects.Count; i++)
		{
			_GO = _overlappingTrigger.overlappingObjects [i];
			if(_GO == null) {
				continue;
			}
			if(_GO.gameObject.GetComponent<NetworkedGooberAdventureController>() != null) {
				NetworkedGooberAdventureController _enemyKI = _GO.gameObject.transform.root.GetComponent<NetworkedGooberAdventureController>();
				float _dist = Vector3.Distance(_enemyKI.transform.position, this.transform.position);
				Vector3 forceDirection = _enemyKI.transform.position - gameObject.transform.position;
				// The push grows with distance up to the radius. With explosionRadius 1 and
				// explosionForce 1, a target 0.5 away gets magnitude 0.5, and anything at 1 or
				// farther gets the full 1.
				Vector3 _ragdollForce = forceDirection.normalized * Mathf.Clamp01(_dist / explosionRadius) * explosionForce;
				DLog.Log("ragdollForce: " + _ragdollForce);
				Vector3 _upForceSum = _ragdollForce + new Vector3(0.0f, upForce, 0.0f);

				_enemyKI.EnterRagdoll(_upForceSum, true);
			} else if (_GO.gameObject.GetComponent<NetworkedGooberController>() != null) {
				NetworkedGooberController _enemyKI = _GO.gameObject.transform.root.GetComponent<NetworkedGooberController>();
				float _dist = Vector3.Distance(_enemyKI.transform.position, this.transform.position);
				Vector3 forceDirection = _enemyKI.transform.position - gameObject.transform.position;
				Vector3 _ragdollForce = forceDirection.normalized * Mathf.Clamp01(_dist / explosionRadius) * explosionForce;
				DLog.Log("ragdollForce: " + _ragdollForce);
				Vector3 _upForceSum = _ragdollForce + new Vector3(0.0f, upForce, 0.0f);

				_enemyKI.EnterRagdoll(_upForceSum, true);
			} else if (_GO.gameObject.transform.root.GetComponent<PuppetMaster>() != null) {
				PuppetMaster _enemyPuppet = _GO.gameObject.transform.root.gameObject.GetComponent<PuppetMaster>();
				float _dist = Vector3.Distance(_enemyPuppet.transform.position, this.transform.position);
				Vector3 forceDirection = _enemyPuppet.transform.position - gameObject.transform.position;
				Vector3 _ragdollForce = forceDirection.normalized * Mathf.Clamp01(_dist / explosionRadius) * explosionForce;
				DLog.Log("ragdollForce:  (on puppetmaster)" + _ragdollForce);
				Vector3 _upForceSum = _ragdollForce + new Vector3(0.0f, upForce, 0.0f);
				Rigidbody _partBody = _GO.GetComponentInParent<Rigidbody>();
				if(_partBody != null) {
					_partBody.AddForce(_upForceSum, ForceMode.VelocityChange);
				}
			}
			// This check runs for every overlapping object, whatever branch above it took.
			StringID _strId = _GO.gameObject.transform.root.GetComponent<StringID>();
			if(_strId != null && _strId.id == "DestructableRock") {
				if(BoltNetwork.isServer) {
					BoltEntity _boltEntity = _GO.gameObject.transform.root.GetComponent<BoltEntity>();
					if(_boltEntity.isAttached) {
						BoltNetwork.Destroy(_boltEntity.gameObject);
					}
				}
			}
		}
	}
}
