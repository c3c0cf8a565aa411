/*
 * Tracks a held weapon's velocity from frame-to-frame movement. On the server it destroys a weapon
 * that stays below a height threshold for too long.
 */
using UnityEngine;

public class HoldableSword : HoldableObjectGravity {
	public WeaponType type = WeaponType.MASTER_SWORD;
	public Vector3 velocity;
	Vector3 lastPos;
	public float velocityScale = 1f;
	public float holdOffset;

	public bool autoCleanup = true;
	public float destroyTreshold = -23;
	public float destroyTimer = 5;

	public override void DropObject ()
	{
		base.DropObject ();
	}

	public override void PickupObject ()
	{
		base.PickupObject ();
	}

	public void LateUpdate(){
		// Velocity is the position change divided by the Global Time clock's deltaTime, so it
		// follows that clock's time scale.
		this.velocity = (this.transform.position - this.lastPos )/ Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
		this.lastPos = transform.position;
	}

	public Vector3 GetWeaponVelocity(){
		return velocity * velocityScale;
	}

	public override void Update ()
	{
		base.Update();
		// The timer only counts down and is never reset, so time spent below the threshold adds up
		// across separate sinkings.
		if(BoltNetwork.isServer && autoCleanup && holdable) {
			if(transform.position.y <= destroyTreshold) {
				destroyTimer -= Time.deltaTime;
				if(destroyTimer <= 0) {
					DLog.Log("Destroying Weapon because it's sitting in the ocean floor");
					BoltNetwork.Destroy(gameObject);
				}
			}
		}
	}
}
