/*
 * Runs a four-slot race mode on the Bolt network. On Start the server broadcasts a random seed;
 * each peer, on receiving it, seeds a System.Random and sends one confirmation per local slot, and
 * AllReady (assigned to the base's condition) reports true only once all four waiting flags are
 * cleared. After gameStarted, Update ticks timers each frame and, for human slots, swaps the
 * character type to match the chunk reached and moves progress sliders by z position. Touching a
 * finish tile marks a slot done, which starts a colour-overlay fade, then one camera framed on the
 * winner until that player presses A to load the menu. Collision and trigger callbacks, keyed by a
 * string id, apply damage, knockback, pickups and splash effects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;

/// <summary>
/// Serializable so Unity can store it in the inspector; pairs a progress value with an online
/// player slot.
/// </summary>
[System.Serializable]
public class GauntletPosition
{
	public float progress;
	public int onlineIndex; 
}
public class GameManager_Gauntletold : GameManagerBase
{

	public float timeSinceStart;
	/// <summary>
	/// Four slots indexed by player number; entries may stay null, and Update indexes it with
	/// GetWinner during the win sequence.
	/// </summary>
	public List<PhysicalCharacterControllerFPS> controllers = new List<PhysicalCharacterControllerFPS>{null,null,null,null};
	public int numPlayers;
	public int numAi;

	public GameObject gameCamera;
	public GameObject bombPrefab;
	public GameObject snowballPrefab;
	public GameObject hammerPrefab;
	
	public int snowballDmg = 25;
	public int bombDmg = 50;
    public float hammerForceScale = 5f;
	public Image clockTop;
	public GameScores scoresTop;
	public Transform audioListener;
	
	
	List<int> players = new List<int>();
	public List<CameraFollower> cameras = new List<CameraFollower>();
	public bool transDone;
	public List<CameraFollower> playerCameras = new List<CameraFollower>{null,null,null,null};
	
	public bool doneGameOverSetup;
	public float gameOverFadeSpeed = 1f;
	public GameObject firePrefab;
	public GameObject fireColliderPrefab;
	public List<GameObject> fires = new List<GameObject>();
	public List<float> fireColliderSpawnDelay = new List<float>{0,0,0,0};
	public Transform spawnStartPosition;
	
	public List<GauntletChunk> chunkPrefabs = new List<GauntletChunk>();
	public GauntletChunk startRoomPrefab;
	public GauntletChunk finishRoomPrefab;
	public bool generateSeedOnStart = true;
	public int randomSeed;
	public System.Random rnd;
	
	public List<GauntletChunk> spawnedChunks = new List<GauntletChunk>();
	public int numRooms;
	/// <summary>
	/// Character type each slot currently uses; ChangeGoober writes it and Respawn reads it to pick
	/// the controller logic.
	/// </summary>
	public List<PlayerType> currentGooberType = new List<PlayerType>{PlayerType.GooberController,PlayerType.GooberController,PlayerType.GooberController,PlayerType.GooberController};
	/// <summary>
	/// A value of -1 means the slot has not entered any chunk yet, which makes ChangeGoober return
	/// early.
	/// </summary>
	public List<int> currentChunk = new List<int>{-1,-1,-1,-1};
	/// <summary>
	/// Only ever rises in OnEnterChunk, so walking back into an earlier chunk never moves the
	/// slot's spawn point.
	/// </summary>
	public List<int> highestChunk = new List<int>{-1,-1,-1,-1};
	public GameObject changeCharacterVFXPrefab;
	
    public GameObject gooberFPSPrefab;
    public GameObject gooberBubblePrefab;
	
	public ControllerLogicBase gooberFPSController;
	public ControllerLogicBase gooberBubbleController;
    public float bubbleMaxSpeed;
    public float bubbleDeceleration;
	
	public List<GameObject> player = new List<GameObject>{null,null,null,null};
	public List<bool> playerDone = new List<bool>{false,false,false,false};
	/// <summary>
	/// Stays -1 until the first finish-tile touch and is set only once, so later finishers cannot
	/// take the win.
	/// </summary>
	int firstFinisher = -1;
	public List<int> spawnOrder;
	
	public List<Slider> progressMarkers = new List<Slider>{null,null,null,null};
	public GameObject start;
	public GameObject end;
	public RectTransform topPos;
	public RectTransform clockMidPos;
	public GameObject winnerCanvas;
	public TextMeshProUGUI winnerText;
	public Image fader;
	public float distanceFromFace;
	public bool doDance;
	public Transform winnerPos;
	public bool movedWinner;
	public List<CharacterModel> playerHeads = new List<CharacterModel>();
	public Vector3 winnerCameraOffset;

	float colorOverlayPercent;

	public List<AudioSource> gooberRollSounds = new List<AudioSource>{null,null,null,null};

	public AudioListener listener;
	
	public int seed = -1;
	
	/// <summary>
	/// Per-slot cooldowns counted down by Update; a Splash hit sets one to 4, allowing at most one
	/// splash effect per slot every 4 seconds of Global Time.
	/// </summary>
	public List<float> splashTimers = new List<float>{0,0,0,0};
	public GameObject splashVFX;
	
	public bool useAi;
	public bool useAiSplitscreen;
	
	public bool sequenceSet;

	/// <summary>
	/// Every slot starts as waiting; ReceivedConfirmationEvent clears one flag per confirmation.
	/// </summary>
	public List<bool> waitingForResponse = new List<bool>{true,true,true,true};
	
	public override void Awake()
	{
		base.Awake();
		// Installs the readiness check on the base class, so it is in place before Start sends the
		// seed.
		condition = AllReady;
	}
	
	/// <summary>
	/// Stops at the first slot still waiting and returns false; true only when all four flags are
	/// cleared.
	/// </summary>
	public bool AllReady()
	{
		for (int i = 0; i < waitingForResponse.Count; i++)
		{
			if (waitingForResponse[i])
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Seeded from the networked seed, so peers given the same seed draw the same sequence.
	/// </summary>
	public System.Random r;
	
	/// <summary>
	/// Sends one confirmation per local slot; with slots 0 and 2 local, two events go out with
	/// onlineIndex 0 and 2.
	/// </summary>
	public void ReceivedRandomSeed(int seed)
	{
		this.seed = seed;
		r = new System.Random(seed);
		
		for (int i = 0; i < 4; i++)
		{
			if (PlayerManager.instance.players[i].isLocal)
			{
				Game_ConfirmationEvent evnt = Game_ConfirmationEvent.Create();
				evnt.onlineIndex = i;
				evnt.Send();
			}
		}
		
		Debug.Log("Received Random Seed: " + seed);
	}
	
	public void ReceivedConfirmationEvent(int onlineIndex)
	{
		// onlineIndex must be 0 to 3, otherwise the List indexer throws
		// ArgumentOutOfRangeException.
		waitingForResponse[onlineIndex] = false;
		
		
		Debug.Log("Received Confirmation event");
	}
	
	public override void Start()
	{
		// Only the server picks the seed; Next(255) yields 0 to 254 and the event carries it to
		// every peer.
		if (BoltNetwork.isServer)
		{
			Game_SendRandomSeed seedThing = Game_SendRandomSeed.Create();
			seedThing.seed = new System.Random().Next(255);
			seedThing.Send();
			BoltConsole.Write ("Seed: " + seedThing.seed);
		}
    }
	
	/// <summary>
	/// Spreads the four slots one unit apart on x around the chunk's spawn point.
	/// </summary>
	public void SetSpawn(int spawnNum, Transform pos)
	{
		float margin = 1;
		Vector3 pos2 = pos.position;
		// Offset is -1.5 + spawnNum, so slots 0 to 3 land at x offsets -1.5, -0.5, 0.5 and 1.5.
		pos2.x += -((margin*3/2))+((margin*spawnNum));
		spawns[spawnNum].transform.position = pos2;
	}
	
	public override void Update()
	{
        base.Update();
		
		// Set before the gameStarted check, so the trap sound modifier also applies before the
		// race begins.
		AudioManager.instance.trapSFXMod = AudioManager.instance.gauntletTrapMod;
        if (!gameStarted)
        {
            return;
        }
		
		// Timers follow the Chronos Global Time clock, so they respect that clock's time scale
		// rather than Unity's.
		float deltaTime = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
		timeSinceStart += deltaTime;

        for (int i = 0; i < splashTimers.Count; i++)
		{
			splashTimers[i] -= deltaTime;
		}
		// Any done flag triggers the win sequence; which slot won is resolved separately by
		// GetWinner.
		bool hasWinner = false;
		for (int i = 0; i < playerDone.Count; i++)
		{
			if (playerDone[i])
			{
				hasWinner = true;
			}
		}

	
		// Three phases: ramp the overlay while transDone is false, one frame of end-screen setup,
		// then the fade and wait for input.
		if (hasWinner)
		{
			if (transDone)
			{
				if (!doneGameOverSetup)
				{
					doneGameOverSetup = true;
					scoresText.gameObject.SetActive(false);
					gameTimerClock.gameObject.SetActive(false);
					for (int i = 0; i < cameras.Count; i++)
					{
						cameras[i].gameObject.SetActive(false);
					}
					// All cameras are switched off first so only the first one is left showing the
					// winner.
					cameras[0].gameObject.SetActive(true);
					cameras[0].gameObject.GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", 0f);
					cameras[0].gameObject.GetComponent<DeathScreenEffect>().effect.SetFloat("_Percent", 0f);
					cameras[0].gameObject.GetComponent<ScreenTint>().effect.SetFloat("_Tint", 0f);
					winnerCanvas.SetActive(true);
						
					int winner = GetWinner();
					winnerText.text = PlayerManager.instance.players[winner].playerName;
					winnerText.color = PlayerManager.instance.players[winner].playerColor;
					// Guarded so the fanfare and camera placement happen once.
					if (!movedWinner)
					{
						movedWinner = true;
						AudioManager.instance.PlayVictoryFanfareSound(this.transform);
						fadingOut = true;
						doDance = true;
						Vector3 camPos = controllers[winner].transform.position;
						Vector3 lookPos = camPos + winnerCameraOffset;
						// Places the camera distanceFromFace behind the winner along its forward,
						// both points raised by winnerCameraOffset; position (0,0,0), forward
						// (0,0,1), distance 3 and offset (0,1,0) give a camera at (0,1,-3) looking
						// at (0,1,0).
						camPos += -((controllers[winner].transform.forward*distanceFromFace));
						camPos += winnerCameraOffset;
						// The follower component is disabled before the transform is set by hand.
						cameras[0].enabled = false;
						cameras[0].transform.position = camPos;
						cameras[0].transform.LookAt(lookPos);
						controllers[winner].controller.enableInput = true;
					}
				}
				else
				{
					// Alpha drops by deltaTime each frame and is clamped, so a fully opaque fader
					// clears in one second.
					float alpha = fader.color.a;
					alpha -= deltaTime;
					alpha = Mathf.Clamp01(alpha);
					
					Color fade = fader.color;
					fade.a = alpha;
					fader.color = fade;
					
					int winner = GetWinner();
					// Only the winning slot's A button leaves for the menu.
					if (ControllerInput.instance.GetButtonDown("A", winner))
					{GamesManager.instance.LoadMenuScreen();}
					
					// Runs every frame of this phase, so any input enabled during setup is
					// switched off again from the next frame.
					for (int i = 0; i < 4; i++)
					{
						if (controllers[i] != null)
						{
							controllers[i].controller.enableInput = false;
						}
					}
					
					if (controllers[winner] != null)
					{
						doDance = true;
						
					}
				}
			}
			else
			{
				// Overlay rises from 0 to 1 over one second on all cameras; reaching 1 moves to
				// the setup phase.
				colorOverlayPercent += deltaTime;
				colorOverlayPercent = Mathf.Clamp01(colorOverlayPercent);
				for (int i = 0; i < cameras.Count; i++)
				{
					cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", colorOverlayPercent);
				}
				if (colorOverlayPercent >= 1f)
				{
					transDone = true;
				}
			}
		}
		else
		{
			// AI slots are skipped, so they get no character swap or progress marker update.
			for (int i = 0; i < 4; i++)
			{
				if (PlayerManager.instance.players[i].isAI == false)
				{
					ChangeGoober(i);	
					
					// Re-read after ChangeGoober so the reference reflects any respawn it just
					// triggered.
					player[i] = PlayerManager.instance.players[i].player.GetComponent<Character>().character;
					UpdatePlayerControl(i);
					
					float progress = player[i].transform.position.z;
					// InverseLerp clamps to 0..1; with start z 0, end z 200 and the player at z 50
					// the marker reads 0.25.
					progressMarkers[i].value = Mathf.InverseLerp(start.transform.position.z, end.transform.position.z, progress);
				}
			}
		}
    }

	
	public int GetWinner()
	{
		// Returns the first slot to finish, else the highest slot whose done flag is set, or 0
		// when none is set.
		if (firstFinisher >= 0)
		{
			return firstFinisher;
		}
		int winNum = 0;
		for (int i = 0; i < 4; i++)
		{
			if (playerDone[i])
			{
				winNum = i;
			}
		}
		return winNum;
	}
	public override void FixedUpdate()
    {
        base.FixedUpdate();
	}
	
	public void LateUpdate()
	{
	}

	/// <summary>
	/// Applies an impulse opposite the velocity scaled by deceleration and fixed delta time, and a
	/// second one when speed exceeds maxSpeed*100*fixedDeltaTime; with fixed step 0.02 and maxSpeed
	/// 10 that threshold is 20. ignoreY drops vertical velocity from the force only, while the
	/// threshold checks full velocity.
	/// </summary>
	public void ManageSpeed(Rigidbody rb, float deceleration, float maxSpeed, bool ignoreY)
	{
		Vector3 vel = rb.velocity;
		if (ignoreY)
		{
			vel.y = 0;
		}
		float deltaTime = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").fixedDeltaTime;
		if (vel.magnitude > 0)
		{
			rb.AddForce(vel * -1 * deceleration * deltaTime, ForceMode.Impulse);
			if (rb.velocity.magnitude > maxSpeed*(100*deltaTime))
			{
				rb.AddForce(vel * -1 * deceleration * deltaTime, ForceMode.Impulse);
			}
		}
	}
	public void UpdatePlayerControlFixedUpdate(int playerNum)
	{
	}
	
	/// <summary>
	/// Returns early when the slot has no character or the character is ragdolling or dead.
	/// </summary>
	public void UpdatePlayerControl(int playerNum)
	{
		if (player[playerNum] == null)
		{
			return;
		}
		
		if (player[playerNum].GetComponent<CharacterControllerBase>() != null)
		{
			CharacterControllerBase controller = player[playerNum].GetComponent<CharacterControllerBase>();
			if (controller.ragdolling || controller.dead)
			{
				return;
			}
		}
		
		
		if (currentGooberType[playerNum] == PlayerType.GooberBubble)
		{
			//Do nothing
		}
		
		if (currentGooberType[playerNum] == PlayerType.GooberController)
		{
		}
		
	}
	
	/// <summary>
	/// Records the chunk entered; only a new highest chunk moves the slot's spawn and sets
	/// playerController, a single inherited field not kept per slot. Entering chunks 0, 1, then 0
	/// leaves highestChunk at 1. spawnedChunks must hold an entry at chunkNum.
	/// </summary>
	public void OnEnterChunk(int chunkNum, int playerNum)
	{
		Debug.Log("Player: " + playerNum + " Entered new chunk: " + chunkNum);
		currentChunk[playerNum] = chunkNum;
		if (currentChunk[playerNum] > highestChunk[playerNum])
		{
			highestChunk[playerNum] = currentChunk[playerNum];
			SetSpawn(playerNum, spawnedChunks[highestChunk[playerNum]].spawnPos);
			playerController = GetGooberController(spawnedChunks[highestChunk[playerNum]].type);
		}
	}
	
	public override void Respawn(int playerNum)
	{
		// Set before the base call so it is already in place when the base respawn runs.
		playerController = GetGooberController(currentGooberType[playerNum]);
        base.Respawn(playerNum);
		
	}
	
	/// <summary>
	/// Acts only when the slot is in a chunk and that chunk is its highest, so backtracking never
	/// swaps type. Position is captured one unit up before Respawn and written back afterwards, so
	/// the new character appears where the old one was.
	/// </summary>
	public void ChangeGoober(int playerNum)
	{
		if (currentChunk[playerNum] == -1)
		{
			return;
		}
		
		if (currentChunk[playerNum] != highestChunk[playerNum])
		{
			return;
		}
		
		if (currentGooberType[playerNum] != spawnedChunks[currentChunk[playerNum]].type)
		{
			Vector3 pos = PlayerManager.instance.players[playerNum].player.GetComponent<Character>().character.transform.position + Vector3.up;
			PlayerType newType = spawnedChunks[currentChunk[playerNum]].type;
			
			Debug.Log("PLayer: " + playerNum);
			Debug.Log("Changing goober to : " + newType);
			Debug.Log("Player position: " + pos);
			
			currentGooberType[playerNum] = newType;
			Respawn(playerNum);
			
			PlayerManager.instance.players[playerNum].player.GetComponent<Character>().character.transform.position = pos;
			
			if (newType == PlayerType.GooberController)
			{
				// The FPS character is a ragdoll, so its first muscle joint is moved too, along
				// with the root.
				PlayerManager.instance.players[playerNum].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterControllerFPS>().ragdoll.muscles[0].joint.transform.position = pos;
			}
			
			GameObject vfx = Instantiate(changeCharacterVFXPrefab, pos, Quaternion.identity);
		}
	}
	
	public GameObject GetGooberPrefab(PlayerType type)
	{
		// Any type other than the two listed falls back to the FPS prefab.
		switch(type)
		{
            case PlayerType.GooberController:
                return gooberFPSPrefab;
            case PlayerType.GooberBubble:
                return gooberBubblePrefab;
		}
		
		return gooberFPSPrefab;
	}
	
	public ControllerLogicBase GetGooberController(PlayerType type)
	{
		// Same fallback as GetGooberPrefab: unlisted types get the FPS controller logic.
		switch(type)
		{
            case PlayerType.GooberController:
                return gooberFPSController;
            case PlayerType.GooberBubble:
                return gooberBubbleController;
		}
		
		return gooberFPSController;
	}
	
	public override void UpdateGameTimeText(float time)
	{
		// Negative time is shown as zero; Clamp01(1) is 1, so the clock image always shows full.
		base.UpdateGameTimeText(Mathf.Max(0, time));
		
		gameTimerClock.fillAmount = Mathf.Clamp01(1);
	}
	
	public List<int> CalculateScores()
	{
		// Returns the inherited list itself, not a copy, so callers changing it change the game's
		// scores.
		return scores;
	}
	
	public override void GameOver(List<int> scores)
	{
		// Only sets the gameOver flag; the scores argument is not read here.
		gameOver = true;
	}
	
    public override void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
		// The base handler runs first, and each id below is tested by its own if.
		base.ProcessCollisionEnter(caller, other, id);
		
		if (id == "Bomb")
		{
			// Explodes along the normal of the first contact point.
			caller.GetComponent<Bomb>().Explode(other.contacts[0].normal);
		}
		
		if (id == "Snowball")
		{
			Projectile projectileThis = caller.GetComponent<Projectile>();
            projectileThis.Impact();
            
			AudioManager.instance.PlaySnowballImpact(this.transform);
			
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				Vector3 hitVelocity = new Vector3(projectileThis.transform.forward.x, projectileThis.transform.forward.y, projectileThis.transform.forward.z);
				
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				
				// Knockback is the projectile's forward times 50 plus 10 up; forward (0,0,1) gives
				// (0,10,50).
				hitVelocity *= 50;
				hitVelocity += Vector3.up*10;
				
				bool killedPlayer = hitPlayer.TakeDamage(snowballDmg, hitVelocity.x, hitVelocity.y, hitVelocity.z);
			}
		}
		
		if (id == "Bouncer_Ball")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				
				// Only characters under a Character root get bounced; other hits do nothing.
				hitPlayer.BounceOnPlayer(1.4f);
			}
			
		}
		
		if (id == "Color_Tile")
		{
			if (other.gameObject.transform.root.gameObject.GetComponent<Character>() != null)
			{
				// Tile takes the colour of the slot whose character touched it, looked up by its
				// playerNum.
				int group = other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerLogicBase>().playerNum;
				caller.gameObject.GetComponent<Renderer>().material.color = PlayerManager.instance.players[group].playerColor;
				caller.gameObject.GetComponent<TargetVFX>().Glow();
			}
		}
		if (id == "Color_Tile_Finish")
		{
			if (other.gameObject.transform.root.gameObject.GetComponent<Character>() != null)
			{
				int group = other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerLogicBase>().playerNum;
				// Each slot can finish once; the first slot to get here also becomes
				// firstFinisher.
				if (!playerDone[group])
				{
					caller.gameObject.GetComponent<Renderer>().material.color = PlayerManager.instance.players[group].playerColor;
					caller.gameObject.GetComponent<TargetVFX>().Glow();
					if (firstFinisher < 0)
					{
						firstFinisher = group;
					}
					playerDone[group] = true;
				}
			}
		}
	}
	
	public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {	
		// The base handler runs first; each id below is tested on its own.
		base.ProcessTriggerEnter(gameObject, other, id);
		
		if (id=="Pickup_Bomb")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				// The pickup sound plays only when the item actually changes, but the item and
				// accel are set on every touch.
				if (hitPlayer.projectilePrefab != bombPrefab)
				{
					AudioManager.instance.PlayPickupSpecial(this.transform);
				}
				hitPlayer.projectilePrefab = bombPrefab;
				hitPlayer.itemType = ItemType.PROJECTILE;
				hitPlayer.DestroyWeapon();
				hitPlayer.accel = 80;
			}
		}
		
		if (id=="Pickup_Snowball")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				if (hitPlayer.projectilePrefab != snowballPrefab)
				{
					AudioManager.instance.PlayPickupSpecial(this.transform);
				}
				hitPlayer.projectilePrefab = snowballPrefab;
				hitPlayer.itemType = ItemType.PROJECTILE;
				hitPlayer.DestroyWeapon();
				hitPlayer.accel = 80;
			}
		}
		
		if (id=="Pickup_Fire")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				if (hitPlayer.itemType != ItemType.FIRE)
				{
					AudioManager.instance.PlayPickupSpecial(this.transform);
				}
				hitPlayer.itemType = ItemType.FIRE;
				hitPlayer.DestroyWeapon();
				hitPlayer.accel = 120;
			}
		}
		
		if (id=="Pickup_Hammer")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				// The hammer is attached only when the slot is not already holding one, so
				// touching again does not stack weapons.
				if (hitPlayer.itemType != ItemType.HAMMER)
				{
					AudioManager.instance.PlayPickupSpecial(this.transform);
					hitPlayer.AttachWeapon(hammerPrefab);
					hitPlayer.itemType = ItemType.HAMMER;
				}
				
				hitPlayer.accel = 80;
			}
		}
		
		if (id=="Pickup_Health")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				// Health is reset to 100 and the pickup's model is changed through its
				// HealthModel.
				otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>().health = 100;
				AudioManager.instance.PlayPickupSpecial(this.transform);
				gameObject.GetComponent<HealthModel>().ChangeModel();
			}
		}
		
		if (id=="Respawn")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				// Kills the character with its velocity kept and no extra impulse, handing it to
				// the usual death path.
				otherCharacter.character.GetComponent<CharacterControllerBase>().Die(DeathType.MAINTAIN_VELOCITY, 0, 0, 0);
				Debug.Log("Respawning player: " + otherCharacter.character.GetComponent<CharacterControllerBase>().controller.playerNum);
			}
		}
		
		if (id=="Hammer")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				VelocityCalculator thisVelocity = gameObject.GetComponent<VelocityCalculator>();
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				float force = hammerForceScale;
				
				int thisPlayer = hitPlayer.controller.playerNum;
				int owner = thisVelocity.gameObject.transform.parent.parent.GetComponent<Weapon>().owner;
				
				if (!hitPlayer.dead)
				{
					AudioManager.instance.PlaySillyImpactSound(hitPlayer.transform);
				}
				
				// Knockback is the weapon's measured velocity times hammerForceScale; velocity
				// (2,0,4) with scale 5 gives (10,0,20).
				hitPlayer.TakeMaxDamage(thisVelocity.velocity.x*force, thisVelocity.velocity.y*force, thisVelocity.velocity.z*force);
			}
		}
		
		if (id == "Hazard_Hammer")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				VelocityCalculator thisVelocity = gameObject.GetComponent<VelocityCalculator>();
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				float force = hammerForceScale * thisVelocity.velocityMultiplier;
				
				if (!hitPlayer.dead)
				{
					AudioManager.instance.PlaySillyImpactSound(hitPlayer.transform);
				}
				
				// Like the player hammer but scaled by the hazard's velocityMultiplier and lifted
				// by an extra 10 on y.
				hitPlayer.TakeMaxDamage(thisVelocity.velocity.x*force, 10 + thisVelocity.velocity.y*force, thisVelocity.velocity.z*force);
			}
		}
		
		if (id == "Hazard_Spinner")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				VelocityCalculator thisVelocity = gameObject.GetComponent<VelocityCalculator>();
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				if (hitPlayer != null)
				{
					float force = hammerForceScale * thisVelocity.velocityMultiplier;
					
					if (!hitPlayer.dead)
					{
						AudioManager.instance.PlaySillyImpactSound(hitPlayer.transform);
					}
					
					hitPlayer.TakeMaxDamage(thisVelocity.velocity.x*force, thisVelocity.velocity.y*force, thisVelocity.velocity.z*force);
				}
			}
		}
		
		if (id == "Hazard_Spikes")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				int thisPlayer = hitPlayer.controller.playerNum;
				
				if (!hitPlayer.dead)
				{
					AudioManager.instance.PlaySillyImpactSound(hitPlayer.transform);
				}
				
				// Kills outright with a zero impulse, so the character drops in place.
				hitPlayer.TakeMaxDamage(0, 0, 0);
			}
		}
		
		if (id == "Splash")
		{
			// Splashes in the first second after the race starts are ignored.
			if (timeSinceStart < 1f)
			{
				return;
			}
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				PhysicalCharacterControllerFPS character = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				if (character != null)
				{
					int thisPlayer = character.controller.playerNum;
					if (splashTimers[thisPlayer] <= 0)
					{
						GameObject vfx = Instantiate(splashVFX, other.transform.position, Quaternion.identity);
						splashTimers[thisPlayer] = 4;
					}
				}
				else
				{
					// Characters without the FPS controller still get slot-based splash cooldowns
					// through their ControllerLogicBase.
					ControllerLogicBase fpsController = otherCharacter.character.GetComponent<ControllerLogicBase>();
					if (fpsController != null)
					{
						int thisPlayer = otherCharacter.character.GetComponent<ControllerLogicBase>().playerNum;
						if (splashTimers[thisPlayer] <= 0)
						{
							GameObject vfx = Instantiate(splashVFX, other.transform.position, Quaternion.identity);
							splashTimers[thisPlayer] = 4;
						}
					}
				}
			}
			else
			{
				// Non-character objects always spawn a splash, with no cooldown.
				GameObject vfx = Instantiate(splashVFX, other.transform.position, Quaternion.identity);
			}
		}
    }
	
	public override void ProcessTriggerStay(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerStay(caller, other, id);

        // Deals 10 damage on every stay callback, so damage accumulates for as long as the
        // character stays in the fire.
        if (id == "Hazard_Fire")
		{
			Character otherCharacter = other.transform.root.GetComponent<Character>();
			if (otherCharacter != null)
			{
				PhysicalCharacterControllerFPS hitPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();
				
				if (hitPlayer != null)
				{
					if (!hitPlayer.dead || !hitPlayer.ragdolling)
					{
						int owner = caller.GetComponent<Owner>().index;
						// Fire never damages the slot recorded as its owner.
						if (owner != hitPlayer.controller.playerNum)
						{
							bool killedPlayer = otherCharacter.character.GetComponent<PhysicalCharacterControllerFPS>().TakeDamage(10, 0, 0, 0);
						}
					}
				}
			}
		}
	}
	
	public Transform FindValidRespawn(int playerNum)
	{
		// Returns the slot's spawn transform, which SetSpawn moves as new chunks are reached.
		return spawns[playerNum];
	}
	
	protected override void PostSetupPlayers()
	{
	}
	
	public void RespawnCamera(int playerIndex)
	{
	}
	
	void SetupPlayerCamera(int playerIndex, int cameraIndex)
	{
	}
	
	public override void SetupPlayer(int i)
	{
		base.SetupPlayer(i);
	}
};
