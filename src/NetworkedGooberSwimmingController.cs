/*
 * Runs a networked swimming character. On attach, it reads the online index from the attach token
 * and registers the object with the game manager; the owner also takes control and announces the
 * player. Start finds the local slot, dresses the model and gives the character its own copy of
 * the game's controller. On each owner tick, controller input becomes a replicated rotation and,
 * while jump is held, a push force, with speed capped at 10. Update eases every peer toward the
 * replicated rotation and moves proxies toward the replicated position. Death goes out as an
 * event; DoDie sets dead, which stops movement, updates and position callbacks.
 */
using UnityEngine;
using Rewired;
using Chronos;

using Bolt;

public class NetworkedGooberSwimmingController : Bolt.EntityBehaviour<INetworkedGooberSwimmingController>, INetworkedGooberCallbacks
{
	/// <summary>
	/// Stays -1 unless Start finds this online index in localToOnline on the owning peer; -1 later
	/// marks the controller as a proxy.
	/// </summary>
	public int localIndex = -1;

	[Header("----- Refs -----")]
	public CharacterModel model;
	public ControllerLogicBase controller;

	public int onlineIndex;

	public Vector3 targetPosition;
	public Rigidbody rb;
	/// <summary>
	/// Set only by DoDie; once true, Immobilized returns true and movement, Update and the position
	/// callback all stop.
	/// </summary>
	public bool dead = false;
	public bool stunned = false;
	/// <summary>
	/// Counted down by Update with the global clock; SimulateOwner ignores input while it is above
	/// zero.
	/// </summary>
	public float stunTime;

	public float footstepsVolume = 1f;

	public Transform backAttach;
	public bool holdingSomething;

	/// <summary>
	/// Update multiplies this by the frame delta to get the Slerp fraction toward the replicated
	/// rotation.
	/// </summary>
	public float swimRotationSpeedLerp = 1f;
	public float swimPositionSpeedLerp = 1f;
	/// <summary>
	/// swimSpeed and swimForceScale both multiply the push force applied while jump is held.
	/// </summary>
	public float swimSpeed = 1f;
	public float swimForceScale = 1f;

	public override void Attached()
	{
		base.Attached ();

		if(state.onlineIndex == -1)
		{
			Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + name);
		}
        // The attach token must be a CharacterCustomization; every peer copies its index into the
        // field, but only the owner writes it into the replicated state.
        CharacterCustomization cc = (CharacterCustomization)entity.attachToken;
        this.onlineIndex = cc.onlineIndex;
        DLog.Log("Token: " + cc.onlineIndex);
		if(entity.isOwner)
		{
			state.onlineIndex = cc.onlineIndex;
            // we want to gain control over our own entity, we will do this by calling TakeControl()
            // the other option is to request control over the entity, this is done by calling entity.AssignControl(someConnection) on the server

            // We own this entity
            entity.TakeControl();
        }

        DLog.Log("NGC Totem::Attached() state.onlineIndex: " + state.onlineIndex);
		// Indexes by the replicated state.onlineIndex, so on proxies this depends on the owner's
		// value having arrived.
		GameManagerBase.instance.characters[state.onlineIndex] = this.gameObject;

		// Binds the Animator to the entity state so its parameters replicate.
		state.SetAnimator(GetComponent<Animator>());

        if (entity.isOwner)
        {
            InitializePlayerDataUnready initEvnt = InitializePlayerDataUnready.Create();
            initEvnt.onlineIndex = onlineIndex;
            initEvnt.Send();
        }

        // Each position update moves a proxy halfway toward the new value, on top of the per-frame
        // lerp in Update.
        state.AddCallback("position", PositionChanged);

		rb = GetComponent<Rigidbody> ();
    }

    public void Start()
    {
        // If several local slots map to this online index, the last match wins.
        for (int i = 0; i < PlayerManager.instance.localToOnline.Count; ++i)
        {
            if (PlayerManager.instance.localToOnline[i] == onlineIndex)
            {
                localIndex = i;
            }
        }

        model = GetComponentInChildren<CharacterModel>();
        // Colour is looked up through the player's colour index, and the three costume slots are
        // copied before Initialize uses them.
        model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
        model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
        model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
        model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        model.Initialize(onlineIndex);

        SetColorFromCharacter[] setColorCharacters = this.GetComponentsInChildren<SetColorFromCharacter>();
        for(int i = 0; i < setColorCharacters.Length; ++i)
        {
            setColorCharacters[i].playerNum = onlineIndex;
            // Called directly so each child takes the new playerNum at once.
            setColorCharacters[i].Start();
        }

        if(!entity.isOwner)
        {
            localIndex = -1;
        }
        // Adds a new component of the template controller's runtime type and copies its settings,
        // so each character reads input through its own instance.
        controller = this.gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase;
        controller.Copy(GameManagerBase.instance.playerController);

        if (entity.isOwner)
        {
            controller.Setup(localIndex);       // Local index
        }
        else
        {
            controller.Setup(-1);               // Masked as a proxy
        }

        // this is because of a temp hack. (isProxy)
        if (localIndex == -1)
        {
            controller.isProxy = true;
        }

        PlayerManager.instance.players[onlineIndex].player = this.gameObject;

        // Runs last, after the player object is stored in PlayerManager.
        GameManagerBase.instance.SetupPlayer(onlineIndex);
    }

	public override void SimulateOwner()
	{
		base.SimulateOwner ();

		if(controller == null)
		{
			return;
		}

		if(Immobilized())
		{
			return;
		}

		float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

		// A stun skips the whole tick, so no rotation or force is written.
		if (stunTime > 0)
		{
			return;
		}

		// For AI players RunAI runs first, then GetMovement and GetJump are asked for AI input.
		bool ai = false;
		if (PlayerManager.instance.players[onlineIndex].isAI)
		{
			ai = true;
			GameManagerBase.instance.RunAI(this.gameObject);
		}

		Vector3 movement = controller.GetMovement(ai);

		float vertical = movement.z;
		float horizontal = movement.x;

        // Each axis maps from -1..1 to a 0..1 blend: horizontal -1 gives 270° yaw and +1 gives
        // 90°; vertical -1 gives 90° pitch about x, 0 leaves it level, and +1 gives -90°.
        state.rotation = Quaternion.Slerp(Quaternion.AngleAxis(270, Vector3.up), Quaternion.AngleAxis(90, Vector3.up), (horizontal + 1) / 2) *
            Quaternion.Slerp(Quaternion.AngleAxis(90, Vector3.right), Quaternion.AngleAxis(-90, Vector3.right), (vertical + 1) / 2);

        if (controller.GetJump(ai))
        {
            // Horizontal input drives world x and vertical input drives world y; with both scales
            // at 1, full input gives a force of 0.03 per axis (0.15 × 0.2).
            Vector3 localMovement = new Vector3(horizontal * swimSpeed, vertical * swimSpeed, 0);
            rb.AddForce(localMovement * swimForceScale * 0.15f * 0.2f, ForceMode.Force);
        }

        float speedCap = 10f;
        // Scales velocity back to magnitude 10 and keeps its direction; for example, speed 20 is
        // multiplied by 0.5.
        if (rb.velocity.magnitude > speedCap)
        {
            rb.velocity *= speedCap / rb.velocity.magnitude;
        }
	}

	public bool Immobilized()
	{
		return dead;
	}

	public void Update()
	{
		if(Immobilized())
		{
			return;
		}

		float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        // Runs on every peer, so the owner also eases toward the rotation SimulateOwner just set.
        transform.rotation = Quaternion.Slerp(transform.rotation, state.rotation, dt * swimRotationSpeedLerp);

        // Only the owner publishes its position to the replicated state.
        if (entity.isOwner) {
			state.position = transform.position;
		}

		// Keeps falling below zero; only whether it is positive matters.
		stunTime -= dt;

		if (!entity.isOwner)
		{
			// Proxies close half the remaining gap each frame.
			transform.position = Vector3.Lerp(transform.position, state.position, 0.5f);
		}
	}

    public void OnDrawGizmos()
    {
        // Marks the replicated position in the editor.
        Gizmos.DrawSphere(state.position, 0.3f);
    }

	public void FixedUpdate ()
	{
		float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").fixedDeltaTime;

        // AI fixed-step logic runs only on the owner, and only for enabled AI players.
        if (entity.isOwner && PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled == true)
        {
            GameManagerBase.instance.RunFixedUpdateAI(this.gameObject);
        }
    }

	public void PositionChanged()
	{
		if(Immobilized())
		{
			return;
		}

		if (!entity.isOwner)
		{
			transform.position = Vector3.Lerp(transform.position, state.position, 0.5f);
		}
    }

	public void LateUpdate()
	{
	}

	public void Event_SFX_Footsteps()
	{
	}



	//****************************************************************
	//---------------------BEGIN GAME LOGIC-------------------
	//****************************************************************

	public void Die()
	{
		// Repeat calls after death are ignored.
		if (dead)
			return;

		// Death is broadcast as an event.
		SendDieEvent(onlineIndex);
	}
	public void Stun(float time)
	{
		stunTime = time;
	}

	public void SendDieEvent(int onlineIndex, Vector3 ragdollForce = default(Vector3))
	{
		// Only the owner sends; on proxies the call does nothing.
		if(!entity.isOwner)
		{
			return;
		}
		// Targets everyone.
		var evnt = PlayerDieEvent.Create(Bolt.GlobalTargets.Everyone);
		evnt.onlineIndex = onlineIndex;
        evnt.ragdollForce = ragdollForce;
		evnt.Send();
	}
	//****************************************************************
	//---------------------END GAME LOGIC---------------------
	//****************************************************************


	//****************************************************************
	//---------------------BEGIN CALLBACK LOGIC-------------------
	//****************************************************************

	public void DoJump()
	{
	}

	public void DoPound()
	{
	}

	public void DoDie(int i, Vector3 ragdollForce)
	{
		// Guards against handling the same death twice.
		if(dead)
        {
            return;
        }
        dead = true;
        // Marks the player dead in PlayerManager and spawns an explosion through the swimming-race
        // game manager at the character's position.
        PlayerManager.instance.players[onlineIndex].isDead = true;
        (GameManagerBase.instance as GameManager_SwimmingRace).CreateExplosion(transform.position);
    }

    public void DoPunch()
	{
	}

	public void DoKick()
	{
	}

	public void DoEnterRagdoll(Vector3 ragdollForce, bool doVFX)
	{
		
	}

	public void DoPickupServerResponse(int objectIndex)
	{
		
	}

	public void DoDrop()
	{

	}

	public void PunchedEventCallback(int puncher, int onlineIndex)
	{
		
	}

	public void KickedEventCallback(int puncher, int onlineIndex)
	{
		
    }

    public void DoRespawn(Vector3 pos)
    {
        
    }
    //****************************************************************
    //---------------------END CALLBACK LOGIC---------------------
    //****************************************************************
    public int GetOnlineIndex()
    {
        // The index taken from the attach token in Attached.
        return onlineIndex;
    }
}
