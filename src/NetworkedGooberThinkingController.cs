/*
 * Sets up and drives a networked character in a guessing mode. Attached takes the online index
 * from the Bolt attach token; on the owner, it also writes the index to state, takes control and
 * sends an unready notice. Start colors the model, adds a controller copied from the game
 * manager's template and calls SetupPlayer with the index Attached stored. On the owner,
 * SimulateOwner runs AI, plays random idle animations and maps jump, pickup and punch input to the
 * replicated show and guess values. Expression changes reach other peers through a state callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Bolt;

public class NetworkedGooberThinkingController : EntityBehaviour<INetworkedGooberThinkingController> {

	[Header("----- Refs -----")]
	public CharacterModel model;

	public ControllerLogicBase controller;
	public int onlineIndex = 0; // set by CharacterCustomization.

	public float timer;

	/// <summary>
	/// Local player slot for this character, or -1 when it has no local slot or is not owned here.
	/// </summary>
	public int localIndex = -1;

	public float footstepsVolume = 1f;
	public Vector2 timerRange = new Vector2(0, 0);


	void Start () {
		for (int i = 0; i < PlayerManager.instance.localToOnline.Count; i++) {
			if (PlayerManager.instance.localToOnline[i] == onlineIndex) {
				localIndex = i;
			}
		}
		model = GetComponentInChildren<CharacterModel>();
		model.characterColor = PlayerManager.instance.colors[PlayerManager.instance.players[onlineIndex].PlayerColorIndex].color;
		model.Initialize(onlineIndex);
		SetColorFromCharacter[] colors = GetComponentsInChildren<SetColorFromCharacter>();
		for (int i = 0; i < colors.Length; i++) {
			colors[i].playerNum = onlineIndex;
			// Start is called again after playerNum is set, so each component reapplies its color
			// for the right player.
			colors[i].Start();
		}
		// setup localcontroller
		// create a controller based on game type
		if (!entity.isOwner) {
			localIndex = -1;
		}

		// Adds a component of the template's runtime type, then copies the template's settings
		// into it. Owners set it up with their local slot and other peers with -1.
		controller = gameObject.AddComponent(GameManagerBase.instance.playerController.GetType()) as ControllerLogicBase;

		controller.Copy(GameManagerBase.instance.playerController);

		if (entity.isOwner) {
			controller.Setup(localIndex);
		} else {
			controller.Setup(-1);
		}
		
		// With no local slot, the controller is marked as a proxy.
		if (localIndex == -1) {
			controller.isProxy = true;
		}

	
		PlayerManager.instance.players[onlineIndex].player = gameObject;

		GameManagerBase.instance.SetupPlayer(onlineIndex);
		
	}

	public override void Attached () {
		base.Attached();

		if (state.onlineIndex == -1) {
			Debug.LogError("Trying to create a NPCC with an invalid (-1) online index " + name);
		}

		CharacterCustomization token = (CharacterCustomization)entity.attachToken;
		onlineIndex = token.onlineIndex;


		DLog.Log("Token: " + token.onlineIndex);
		if (entity.isOwner) {
			state.onlineIndex = token.onlineIndex;
			entity.TakeControl();
		}
		DLog.Log("NGC Totem::Attached() state.onlineIndex: " + state.onlineIndex);
		// Registers this object under its replicated index, which RunAI implementations use to
		// find it.
		GameManagerBase.instance.characters[state.onlineIndex] = gameObject;
		state.SetAnimator(GetComponent<Animator>());


		state.AddCallback("expressionFace", ChangedExpression);

		if (entity.isOwner) {
			InitializePlayerDataUnready s = InitializePlayerDataUnready.Create();
			s.onlineIndex = onlineIndex;
			s.Send();
		}
	}

	public void ChangedExpression() {
		model.ChangeExpression(state.expressionFace);
	}

	public override void SimulateOwner () {
		base.SimulateOwner();
		if (controller == null) {
			return;
		}


		if (Immobilized()) {
			return;
		}


		bool isAI = false;
		if (PlayerManager.instance.players[onlineIndex].isAI) {
			isAI = true;
			GameManagerBase.instance.RunAI(gameObject);

			
		}

		float delta = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;

		timer -= delta;
		if (timer <= 0) {
			// After a random delay, a random animation from 0 to 3 is triggered. With the default
			// timerRange of (0, 0), the timer resets to 0 and the trigger fires on every tick.
			timer = Random.Range(timerRange.x, timerRange.y);
			int animationState = Random.Range(0, 4);
			GetComponent<Animator>().SetTrigger("changeAnim");
			GetComponent<Animator>().SetInteger("anim", animationState);
		}


		if (controller.GetJump(isAI)) {
			// Jump toggles show, pickup raises guess by 1 and punch lowers it by 1, so pickup and
			// punch on the same tick cancel out.
			state.show = !state.show;
		}
		if (controller.GetPickupObject(isAI)) {
			state.guess += 1;
		}
		if (controller.GetPunch(isAI)) {
			state.guess -= 1;
		}
	}


	public bool Immobilized() {
		return false;
	}


    public void Update()
    {
        if (entity.isOwner) {
			if (model.changeExpression) {
			// Picks one of nine expressions (0 to 8) and writes it to state, so other peers apply
			// it in ChangedExpression.
			int count = 9;
			int expression = Random.Range(0, count);
			state.expressionFace = expression;
			model.ChangeExpression(expression);
			}
		}

		
	}

	

	public void FixedUpdate () {
		float delta = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").fixedDeltaTime;
		
		// Fixed-step AI runs only on the owner, and only for an enabled AI player.
		if (entity.isOwner && PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled) {
			GameManagerBase.instance.RunFixedUpdateAI(gameObject);
		}

		
	}

	public void LateUpdate () {
	}

	public void Event_SFX_Footsteps() {

	}

}
