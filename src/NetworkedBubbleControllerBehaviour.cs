/*
 * Drives a networked bubble character over Bolt: Attached wires up state, ownership and
 * registration, and Start builds the model and copies the game's template controller. On the
 * owner, SimulateOwner or PollPhysicsInputs reads the stick and A button and pushes the rigidbody.
 * The several Apply methods use one force formula for different input sources, while localInputs
 * holds per-frame inputs that StoreLocalInput adds and CleanupOldInputs prunes. _dashTimer is
 * shared by the input readers and FixedUpdate as a dash cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetworkedBubbleControllerBehaviour : Bolt.EntityBehaviour<INetworkedGooberBubbleController>
{
	public Vector2 inputVector;
	public bool dash;

	public float moveSpeed = 10;
	public float dashSpeed = 3;

	/// <summary>
	/// Attached fills both r and rb with this object's Rigidbody; the force methods use r.
	/// </summary>
	public Rigidbody r;

	/// <summary>
	/// Keyed by frame number; ApplyLocalInput(int) reads from here.
	/// </summary>
	public Dictionary<int, PhysicsInputState> localInputs = new Dictionary<int, PhysicsInputState> ();
	public int localIndex = -1;

	[Header("----- Refs -----")]
	public CharacterModel model;
	public ControllerLogicBase controller;
	public int onlineIndex;

	public Rigidbody rb;
	public float forceScale = 80;
	public float maxSpeed = 100;

	[Header("----- Movement -----")]
	public Vector3 movement;
	public float deceleration = 10;

	public bool receivedFirstState = false;
	public Vector3 targetPosition;
	public bool sendInputs = true;

	public InputState last;
	public int emptyInputs = 0;
	public int nonEmptyInputs = 0;

	public NetworkedPhysicsProxy proxy;


	public Dictionary< int, InputState > inputs = new Dictionary<int, InputState> ();
	public List< Vector2 > queue = new List<Vector2>();

	public float latencyInterp = 0.75f;

	public float dashTimer = 2;
	/// <summary>
	/// Set to dashTimer when a dash fires and counted down in FixedUpdate; a dash is allowed again
	/// once it reaches 0 or below. With dashTimer 2 and a fixed step of 0.02, that is 100 steps.
	/// </summary>
	private float _dashTimer;

	public override void Attached()
	{
		base.Attached();

		r = GetComponent<Rigidbody>();

		// This reads state.onlineIndex before the owner copies it from the attach token below.
		if (state.onlineIndex == -1) {
			Debug.LogError ("Trying to create a Character Controller with an invalid (-1) online index" + name);
		}

		if (entity.isOwner) {
			// Only the owner takes the index from the CharacterCustomization attach token and
			// takes control of the entity.
			CharacterCustomization token	= (CharacterCustomization)entity.attachToken;
			state.onlineIndex				= token.onlineIndex;
			BoltConsole.Write ("Token: " + token.onlineIndex);
			entity.TakeControl();
		}

		BoltConsole.Write( "NPCC::Attached() state.onlineIndex: " + state.onlineIndex );

		// The online index must lie inside the characters array.
		GameManagerBase.instance.characters[state.onlineIndex]							= gameObject;

		rb = this.GetComponent<Rigidbody>();

		if (entity.isOwner) {
			// Only the owner announces this player with the InitializePlayerDataUnready event.
			var eInit	= InitializePlayerDataUnready.Create ();
			eInit.onlineIndex = state.onlineIndex;
			eInit.Send ();
		}

		proxy = GetComponent<PhysicsRewindData>().proxy;

		// Hack: clients move the bubble at half speed.
		if (BoltNetwork.isClient) {
			// With the defaults, moveSpeed 10 becomes 5 and dashSpeed 3 becomes 1.5.
			this.moveSpeed *= .5f;
			this.dashSpeed *= .5f;
		}
	}

	public void Start()
	{
		onlineIndex = state.onlineIndex;
		// localIndex ends as the last local slot mapped to this online index, or stays -1 if none
		// matches.
		for (int i = 0; i < PlayerManager.instance.localToOnline.Count; i ++) {
			if (PlayerManager.instance.localToOnline [i] == onlineIndex) {
				localIndex = i;
			}
		}

		// Initialize the color for this online character.
		// Required for all basic online games. 
		// Don't skip it!

		// Initialize online character model.
		model 			= GetComponentInChildren<CharacterModel>();
		model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
		model.costumeToLoad[0] = PlayerManager.instance.players[onlineIndex].playerCostume[0];
		model.costumeToLoad[1] = PlayerManager.instance.players[onlineIndex].playerCostume[1];
		model.costumeToLoad[2] = PlayerManager.instance.players[onlineIndex].playerCostume[2];
		model.Initialize (onlineIndex);

		SetColorFromCharacter[] cols = GetComponentsInChildren<SetColorFromCharacter> ();
		for (int i = 0; i < cols.Length; ++i) {
			cols [i].playerNum = onlineIndex;
			cols [i].Start ();
		}

		// Initialize a controller for this online character.
		if (!entity.isOwner) {
			// Non-owners drop the local index, so they get Setup(-1) and are marked as proxies
			// below.
			localIndex = -1;
		}
		// Adds a component of the template controller's runtime type, then copies the template's
		// settings into it.
		controller			= gameObject.AddComponent( GameManagerBase.instance.playerController.GetType() ) as ControllerLogicBase;
		controller.Copy( GameManagerBase.instance.playerController );
		if (entity.isOwner) {
			controller.Setup (localIndex);
		}
		else {
			controller.Setup (-1);
		}
		// An owner with no local slot mapping is also treated as a proxy.
		if (localIndex == -1) {
			controller.isProxy = true;
		}
		PlayerManager.instance.players[onlineIndex].player = gameObject;
		GameManagerBase.instance.SetupPlayer( onlineIndex );
	}

	public void OnDestroy() {
		if (proxy != null) {
			Destroy (proxy.gameObject);
		}
	}

	public override void SimulateOwner()
	{
		base.SimulateOwner ();

		if (controller == null) {
			return;
		}

		// Allow this online character to do AI stuff if it is AI.
		if (PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled) {
			GameManagerBase.instance.RunFixedUpdateAI(gameObject);
		}

		Vector2 inputVector = Vector2.zero;
		inputVector	= new Vector2( 
			ControllerInput.instance.GetAxis ("Left Stick X", localIndex),
			ControllerInput.instance.GetAxis ("Left Stick Y", localIndex)
		);

		bool dash = false;
		// GetButtonDown is true only on the press frame, and the press counts only once the
		// cooldown has expired.
		if (_dashTimer <= 0 && ControllerInput.instance.GetButtonDown ("A", localIndex)) {
			dash = true;
			_dashTimer = dashTimer;
		}

		Vector2 v = inputVector;
		float useMoveSpeed = moveSpeed;
		// ForceMode.Force pushes continuously, scaled by mass and step; VelocityChange adds
		// direction times dashSpeed straight to velocity, ignoring mass, so a stick at (1,0) with
		// dashSpeed 3 adds 3 units per second on x.
		r.AddForce (new Vector3 (v.x, 0, v.y) * useMoveSpeed, ForceMode.Force);

		if (dash) {
			r.AddForce (new Vector3 (v.x, 0, v.y) * dashSpeed, ForceMode.VelocityChange);
		}
	}

	public void FixedUpdate() {
		if (this._dashTimer > 0) {
			this._dashTimer -= Time.fixedDeltaTime;
		}
	}

	public bool CanDash() {
		return this._dashTimer <= 0;
	}

	public void PollPhysicsInputs(int frame) {
		if (!entity.isOwner) {
			return;
		}
		if (!sendInputs) {
			return;
		}

		// Enabled AI players are driven by RunFixedUpdateAI with this frame and skip stick input.
		if (entity.isOwner &&
			PlayerManager.instance.players [onlineIndex].isAI && 
			PlayerManager.instance.players [onlineIndex].isEnabled) {
			GameManagerBase.instance.RunFixedUpdateAI (gameObject, frame);
			return;
		}

		Vector2 inputVector = Vector2.zero;
		inputVector	= new Vector2( 
			ControllerInput.instance.GetAxis ("Left Stick X", localIndex),
			ControllerInput.instance.GetAxis ("Left Stick Y", localIndex)
		);

		bool dash = false;
		if (_dashTimer <= 0 && ControllerInput.instance.GetButtonDown ("A", localIndex)) {
			dash = true;
			_dashTimer = dashTimer;
		}

		// The cooldown is already set at this point, so a press uses up the dash even when r is
		// missing.
		if (r == null) {
			return;
		}

		Vector2 v = inputVector;
		float useMoveSpeed = moveSpeed;
		r.AddForce (new Vector3 (v.x, 0, v.y) * useMoveSpeed, ForceMode.Force);

		if (dash) {
			r.AddForce (new Vector3 (v.x, 0, v.y) * dashSpeed, ForceMode.VelocityChange);
		}
	}

	public void ApplyLocalInputOffline(Vector2 v, bool dash) {
		if (r == null) {
			return;
		}

		float useMoveSpeed = moveSpeed;
		r.AddForce (new Vector3 (v.x, 0, v.y) * useMoveSpeed, ForceMode.Force);

		if (dash) {
			r.AddForce (new Vector3 (v.x, 0, v.y) * dashSpeed, ForceMode.VelocityChange);
		}
	}

	public void ApplyLocalInput(PhysicsInputCommand e) {
		if (r == null) {
			return;
		}
		Vector2 v = e.inputDir;
		float useMoveSpeed = moveSpeed;
		r.AddForce (new Vector3 (v.x, 0, v.y) * useMoveSpeed, ForceMode.Force);

		if (e.dash) {
			r.AddForce (new Vector3 (v.x, 0, v.y) * dashSpeed, ForceMode.VelocityChange);
		}
	}

	public void ApplyLocalInput(int frame) {
		// Frames with no stored input apply nothing.
		if (!this.localInputs.ContainsKey (frame)) {
			return;
		}

		if (r == null) {
			return;
		}
		PhysicsInputState e = this.localInputs [frame];

		Vector2 v = e.inputDir;
		float useMoveSpeed = moveSpeed;
		r.AddForce (new Vector3 (v.x, 0, v.y) * useMoveSpeed, ForceMode.Force);

		if (e.dash) {
			r.AddForce (new Vector3 (v.x, 0, v.y) * dashSpeed, ForceMode.VelocityChange);
		}
	}

	public void ApplyLocalInput(PhysicsInputState e) {
		if (r == null) {
			return;
		}
		Vector2 v = e.inputDir;
		float useMoveSpeed = moveSpeed;
		r.AddForce (new Vector3 (v.x, 0, v.y) * useMoveSpeed, ForceMode.Force);

		if (e.dash) {
			r.AddForce (new Vector3 (v.x, 0, v.y) * dashSpeed, ForceMode.VelocityChange);
		}
	}

	public void ApplyServerInput(PhysicsInputState e) {
		if (r == null) {
			return;
		}
		Vector2 v = e.inputDir;
		float useMoveSpeed = moveSpeed;
		r.AddForce (new Vector3 (v.x, 0, v.y) * useMoveSpeed, ForceMode.Force);

		if (e.dash) {
			r.AddForce (new Vector3 (v.x, 0, v.y) * dashSpeed, ForceMode.VelocityChange);
		}
	}

	public void StoreLocalInput(PhysicsInputCommand e) {
		// The first input stored for a frame is kept; later ones for the same frame are ignored.
		if (localInputs.ContainsKey (e.frame)) {
			return;
		}

		localInputs.Add(e.frame, new PhysicsInputState() { 
			onlineIndex = e.onlineIndex, inputDir = e.inputDir, dash = e.dash, frame = e.frame
		});
	}

	public void CleanupOldInputs(int frame) {
		// Copies into a new dictionary instead of removing while enumerating. It keeps entries
		// whose stored frame is at or after the given frame, so cleaning at 50 keeps frames 50
		// onward.
		Dictionary<int, PhysicsInputState> newLocalInputs = new Dictionary<int, PhysicsInputState> ();
		foreach (KeyValuePair< int, PhysicsInputState > pair in localInputs) {
			if (pair.Value.frame >= frame) {
				newLocalInputs.Add (pair.Key, pair.Value);
			}
		}
		localInputs = newLocalInputs;
	}
}
