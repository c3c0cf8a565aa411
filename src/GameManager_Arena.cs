/*
 * Runs a four-slot arena match. Start creates characters for human slots (or for every slot when
 * useAi is set), one coloured fire effect per slot and the HUD, then calls base.Start.
 * PostSetupPlayers and SetupPlayer then give each character a camera, a respawn callback and its
 * entry in controllers. During play, Update drives the fire weapon for human slots and ends the
 * match once gameTime passes timeLimit with no tie among human scores. The Process* callbacks turn
 * collisions and triggers into pickups, damage, knockback and score changes through AddScore.
 * After GameOver, Update fades a colour overlay over every camera, then reuses camera 0 to show
 * the top scorer at winnerPos, whom LateUpdate keeps dancing; controllers, fires, fireSounds,
 * playerCameras, spawnedOnce and fireColliderSpawnDelay are all indexed by player slot 0-3.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Chronos;
using Rewired;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Expects GameManagerBase.instance to be this object: the hammer and spike handlers cast it to
/// GameManager_Arena.
/// </summary>
public class GameManager_Arena : GameManagerBase
{
    /// <summary>
    /// Number of screen splits rather than of humans alone: with useAi and useAiSplitscreen every
    /// slot adds one, otherwise only non-AI slots do. PostSetupPlayers and RespawnCamera pick their
    /// camera layout from it, and a value of 1 makes Start switch to the top clock and score bar.
    /// </summary>
    public int numPlayers;
    /// <summary>
    /// Start adds one per slot only when both useAi and useAiSplitscreen are set; otherwise it
    /// keeps its assigned value, which PostSetupPlayers and RespawnCamera use to place AI cameras.
    /// </summary>
    public int numAi;
    /// <summary>
    /// One entry per player slot, null until SetupPlayer fills it; loops here check for null before
    /// using an entry.
    /// </summary>
    public List<PhysicalCharacterControllerFPS> controllers = new List<PhysicalCharacterControllerFPS>() { null, null, null, null };
    /// <summary>
    /// Slot indices for which Start created a character, in ascending order.
    /// </summary>
    List<int> players = new List<int>();
    /// <summary>
    /// Split-screen followers; indices 0 to 6 are addressed, with 0 used for the winner shot and 1
    /// to 6 for the layouts in PostSetupPlayers.
    /// </summary>
    public List<CameraFollower> cameras = new List<CameraFollower>();

    public GameObject bombPrefab;
    public int snowballDmg = 25;
    public int bombDmg = 50;

    public GameObject snowballPrefab;
    public GameObject hammerPrefab;

    /// <summary>
    /// Multiplier from a hammer or hazard's measured velocity to knockback, e.g. a velocity of (2,
    /// 1, 0) with scale 5 gives (10, 5, 0).
    /// </summary>
    public float hammerForceScale = 5;

    /// <summary>
    /// Candidate points ranked by FindValidRespawn; a slot's first spawn uses the base's spawns
    /// instead.
    /// </summary>
    public List<Transform> respawns = new List<Transform>();

    public Image clockTop;
    public GameScores scoresTop;

    public Transform audioListener;

    /// <summary>
    /// Set once the game-over colour overlay reaches 1; it gates the winner presentation in Update.
    /// </summary>
    public bool transDone;
    /// <summary>
    /// Makes the winner scene get built on one frame only; later frames run the fade and menu
    /// branch.
    /// </summary>
    public bool doneGameOverSetup;
    public GameObject winnerCanvas;
    public TextMeshProUGUI winnerText;

    public Image fader;
    /// <summary>
    /// Maps each slot to the follower SetupPlayerCamera last gave it.
    /// </summary>
    public List<CameraFollower> playerCameras = new List<CameraFollower>() { null, null, null, null };
    /// <summary>
    /// False until SetupPlayer has run for the slot; from the second setup on, the character is
    /// moved to FindValidRespawn's pick.
    /// </summary>
    public List<bool> spawnedOnce = new List<bool>() { false, false, false, false };
    public float gameOverFadeSpeed = 1;

    /// <summary>
    /// How far the winner camera sits back along the winner's negative forward axis; see the camera
    /// placement in Update.
    /// </summary>
    public float distanceFromFace = 0;
    /// <summary>
    /// While true, LateUpdate calls StartDancing on the current winner every frame.
    /// </summary>
    public bool doDance;
    public Transform winnerPos;
    public bool movedWinner;
    public Vector3 winnerCameraOffset = new Vector3();

    public List<GameObject> fires = new List<GameObject>();
    public GameObject firePrefab;
    public GameObject fireColliderPrefab;
    /// <summary>
    /// Looping fire sound per slot, created lazily in Update and silenced by setting its volume to
    /// 0.
    /// </summary>
    public List<GameObject> fireSounds = new List<GameObject>() { null, null, null, null };
    /// <summary>
    /// Seconds until the slot may drop its next fire collider; it counts down only while the slot
    /// holds the fire item.
    /// </summary>
    public List<float> fireColliderSpawnDelay = new List<float>() { 0, 0, 0, 0};

    public bool createdWinnerMusic;

    /// <summary>
    /// Ramps from 0 to 1 over about one second of global time after game over and drives
    /// _ColorOverlayPercent on every camera.
    /// </summary>
    float colorOverlayPercent;
    public List<Transform> target = new List<Transform>() { null, null, null, null };
    public AudioListener listener;

    public bool useAi;
    public bool useAiSplitscreen;

    public override void Start()
    {
        // Match length comes from GamesManager; the time-limit check in Update and
        // UpdateGameTimeText measure against it.
        timeLimit = GamesManager.instance.gameTime;

        // All four score labels start hidden; only the slots that get a character are shown again
        // below.
        for (int i = 0; i < 4; i++)
        {
            scoresText.text[i].gameObject.SetActive(false);
        }

        // Resets the overlay that the game-over fade raises, so each camera starts with none.
        for (int i = 0; i < cameras.Count; i++)
        {
            cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", 0);
        }

        // With useAi every slot gets a character, AI or not; without it only human slots do. In
        // splitscreen AI mode each slot counts as both a screen and an AI, so four slots add 4 to
        // numPlayers and 4 to numAi.
        for (int i = 0; i < 4; i++)
        {
            if (useAi)
            {
                if (useAiSplitscreen)
                {
                    numPlayers += 1;
                    numAi += 1;
                }else
                {
                    if (PlayerManager.instance.players[i].isAI == false)
                    {
                        numPlayers += 1;
                    }
                }
                players.Add(i);
                CreatePlayer(i, spawns[i]);
                scoresText.text[i].gameObject.SetActive(true);
            }else
            {
                if (PlayerManager.instance.players[i].isAI == false)
                {
                    numPlayers += 1;
                    players.Add(i);
                    CreatePlayer(i, spawns[i]);
                    scoresText.text[i].gameObject.SetActive(true);
                }
            }
        }

        // One fire effect per slot, including slots without a character, so fires[i] is valid for
        // any slot; it stays inactive until that player first holds B with the fire item.
        for (int i = 0; i < 4; i++)
        {
            GameObject fire = Instantiate(firePrefab);
            fire.GetComponent<ParticleSystem>().startColor = PlayerManager.instance.players[i].playerColor;
            fire.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor("_Color", PlayerManager.instance.players[i].playerColor);
            fire.SetActive(false);
            fires.Add(fire);

        }

        // A single screen swaps the split-screen clock and score bar for the top versions, and
        // gameTimer then points at the text on the clock's third child.
        if (numPlayers == 1)
        {
            gameTimerClock.gameObject.SetActive(false);
            gameTimerClock = clockTop;
            clockTop.gameObject.SetActive(true);

            scoresText.gameObject.SetActive(false);
            scoresText = scoresTop;
            scoresTop.gameObject.SetActive(true);

            gameTimer = clockTop.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        }

        // Runs after the swap, so any use the base makes of gameTimerClock, scoresText or
        // gameTimer sees the single-screen versions.
        base.Start();

        if (numPlayers > 1)
        {
            AudioManagerContainer.instance.useVirtualListeners = true;
        }

        AudioManager.instance.useMixer = true;

        Debug.Log("We have " + numPlayers + " players, we need to split the screen into that many splits");
    }

	// Update is called once per frame
	public override void Update () {

        base.Update();

        // Runs even before the match starts: any slot without a fire sound gets one attached to
        // its fire effect, so fireSounds[i] is normally set by the time the fire branch below
        // changes its volume.
        for (int i = 0; i < fireSounds.Count; i++)
        {
            if (fireSounds[i] == null)
            {
                fireSounds[i] = AudioManager.instance.PlayUseFire(fires[i].transform);
            }
        }

        // Nothing below runs until the base marks the game as started.
        if (gameStarted == false) return;

        // Uses the Chronos "Global Time" clock, so the overlay, the fade and the fire timer all
        // follow that clock's time scale.
        float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        // Game over runs in three stages: the overlay ramps up until transDone, one setup frame
        // builds the winner scene, then every later frame runs the fade and menu wait. The return
        // at the end skips fire handling and the time-limit check.
        if (gameOver)
        {
            fadingOut = true;

            if (transDone == true)
            {
                // The fanfare plays once, at camera 0, which becomes the only active camera below.
                if (createdWinnerMusic == false)
                {
                    AudioManager.instance.PlayVictoryFanfareSound(cameras[0].gameObject.transform);
                    createdWinnerMusic = true;
                }

                if (doneGameOverSetup == false)
                {
                    doneGameOverSetup = true;

                    scoresText.gameObject.SetActive(false);
                    gameTimerClock.gameObject.SetActive(false);

                    // Turns off every follower, then brings back camera 0 alone and clears its
                    // overlay, death and tint effects for the winner shot.
                    for (int i = 0; i < cameras.Count; i++)
                    {
                        cameras[i].gameObject.SetActive(false);
                    }

                    cameras[0].gameObject.SetActive(true);
                    cameras[0].gameObject.GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", 0);
                    cameras[0].gameObject.GetComponent<DeathScreenEffect>().effect.SetFloat("_Percent", 0);
                    cameras[0].gameObject.GetComponent<ScreenTint>().effect.SetFloat("_Tint", 0);

                    winnerCanvas.SetActive(true);

                    // GetWinner counts AI slots too and breaks ties toward the lower slot.
                    int winner = GetWinner();
                    winnerText.text = PlayerManager.instance.players[winner].playerName;         
                    winnerText.color = PlayerManager.instance.players[winner].playerColor;

                    // Re-creates the winner's character and spawns it, then forces its position to
                    // winnerPos after those calls, so it ends up there whatever position they gave
                    // it.
                    if(movedWinner == false)
                    {
                        movedWinner = true;
                        PlayerManager.instance.CreatePlayer(winner, gamePlayerPrefab, winnerPos);
                        AssignController(winner);
                        SpawnPlayer(winner);

                        controllers[winner].transform.position = winnerPos.position;
                        // The first ragdoll muscle is moved as well, so the physical body and the
                        // controller start at the same spot.
                        controllers[winner].ragdoll.muscles[0].joint.transform.position = winnerPos.position;

                        doDance = true;

                        // The camera sits at the winner's position, pushed back by
                        // distanceFromFace along the negative forward axis and shifted by
                        // winnerCameraOffset, and looks at the position plus the offset. Example:
                        // winner at the origin facing +z, distance 2, offset (0, 1, 0) puts the
                        // camera at (0, 1, -2) looking at (0, 1, 0).
                        Vector3 lookAt = controllers[winner].transform.position;
                        Vector3 camPos = lookAt + winnerCameraOffset;

                        lookAt -= controllers[winner].transform.forward * distanceFromFace;
                        lookAt += winnerCameraOffset;

                        cameras[0].transform.position = lookAt;
                        cameras[0].transform.LookAt(camPos);
                        // Input is on only during this setup frame; on the next frame the other
                        // branch turns it off for every slot.
                        controllers[winner].controller.enableInput = true;

                    }
                }else
                {
                    // Fader alpha drops by one per second of global time and stops at 0, so a
                    // fully opaque fader clears in about one second.
                    float alpha = fader.color.a;
                    alpha -= deltaTime;
                    alpha = Mathf.Clamp01(alpha);

                    Color col = fader.color;
                    col.a = alpha;
                    fader.color = col;

                    //Go to main menu
                    int winner = GetWinner();

                    // Only the winner's controller can leave for the menu.
                    if (ControllerInput.instance.GetButtonDown("A", winner))
                    {
                        GamesManager.instance.LoadMenuScreen();
                    }

                    // Runs every frame after setup, keeping all characters, the winner included,
                    // without input.
                    for (int i = 0; i < 4; i++)
                    {
                        if (controllers[i] != null)
                        {
                            controllers[i].controller.enableInput = false;
                        }
                    }

                    //Do dance
                    if (controllers[winner] != null)
                    {
                        doDance = true;
                    }
                }
            }else
            {
                // Overlay rises by deltaTime each frame and reaches 1 after about one second; at
                // 60 fps each frame adds roughly 0.017.
                colorOverlayPercent += deltaTime;
                colorOverlayPercent = Mathf.Clamp01(colorOverlayPercent);

                for (int i = 0; i < cameras.Count; i++)
                {
                    cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", colorOverlayPercent);
                }

                if (colorOverlayPercent >= 1)
                {
                    transDone = true;
                }
            }
            return;
        }

        // Fire weapon handling covers only human slots that are alive and not ragdolling; AI slots
        // and downed players are skipped and keep their last fire state.
        for (int i = 0; i < controllers.Count; i++)
        {
            if (controllers[i] != null)
            {
                if (PlayerManager.instance.players[i].isAI == false)
                {
                    if (!controllers[i].dead && !controllers[i].ragdolling)
                    {
                        // The fire effect follows the player whether or not they hold the fire
                        // item, so it is already in place when they switch to fire.
                        fires[i].transform.position = controllers[i].transform.position;

                        if (controllers[i].itemType == ItemType.FIRE)
                        {
                            fireColliderSpawnDelay[i] -= deltaTime;

                            // Holding B activates the effect, sets the fire sound to the fire
                            // volume times the sfx volume, and drops a collider whenever the delay
                            // has run out.
                            if (ControllerInput.instance.GetButton("B", i))
                            {
                                fires[i].gameObject.SetActive(true);

                                fireSounds[i].GetComponent<AudioManagerClip>().source.volume = AudioManager.instance.useFireVolume * AudioManager.instance.sfxVolume;

                                var em = fires[i].GetComponent<ParticleSystem>().emission;

                                Debug.Log("Dropping fire!");

                                // Example: a delay of 0 on the first held frame spawns a collider
                                // and resets the delay to 0.1, so holding B drops about ten
                                // colliders per second of global time.
                                if (fireColliderSpawnDelay[i] <= 0)
                                {

                                    fireColliderSpawnDelay[i] = 0.1f;
                                    // Each collider ignores its owner's collider, sits 0.7 above
                                    // the player and carries the slot in Owner.index, which
                                    // ProcessTriggerStay uses to skip self-damage and credit the
                                    // score.
                                    GameObject col = Instantiate(fireColliderPrefab);
                                    Physics.IgnoreCollision(col.GetComponent<Collider>(), controllers[i].GetComponent<Collider>());
                                    col.transform.position = controllers[i].transform.position + (Vector3.up * 0.7f);
                                    col.GetComponent<Owner>().index = i;
                                }

                                em.enabled = true;
                            }else
                            {
                                // When B is released, emission stops and the sound is muted, but
                                // the effect object stays active.
                                var em = fires[i].GetComponent<ParticleSystem>().emission;
                                em.enabled = false;

                                fireSounds[i].GetComponent<AudioManagerClip>().source.volume = 0;
                            }

                        }else
                        {
                            var em = fires[i].GetComponent<ParticleSystem>().emission;
                            em.enabled = false;

                            fireSounds[i].GetComponent<AudioManagerClip>().source.volume = 0;
                        }
                    }
                }
            }
        }

        // The match ends past the limit only when Tied is false; while human scores stay tied the
        // game runs on, and UpdateGameTimeText, when called past the limit, shows the tie string.
        if (gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel)
        {
            if (Tied() == false)
            {
                GameOver(CalculateScores());
            }
        }
    }

    /// <summary>
    /// Runs after the frame's Update calls; while doDance is set it reissues StartDancing(false) to
    /// the current winner every frame.
    /// </summary>
    public void LateUpdate()
    {
        //Do dance
        if (doDance)
        {
            int winner = GetWinner();
             
            if (controllers[winner] != null)
            {
                controllers[winner].StartDancing(false);
            }
        }
    }

    /// <summary>
    /// True exactly when two or more human slots share the highest human score; AI scores are
    /// ignored. Example: human scores 4, 7 and 7 with an AI on 9 give true. With no human slots the
    /// result is false.
    /// </summary>
    public bool Tied()
    {
        bool result = false;

        // Seeded with the last human slot's score, so the maximum never comes from an AI slot even
        // when an AI leads.
        int maxPlayer = 0;
        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isAI == false)
            {
                maxPlayer = scores[i];
            }
        }

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isAI == false)
            {
                if (scores[i] > maxPlayer)
                {
                    maxPlayer = scores[i];
                }
            }
        }

        int num = 0;
        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isAI == false)
            {
                if (scores[i] == maxPlayer)
                {
                    num++;
                }
            }
        }

        //One winner, not tied
        if (num == 1)
        {
            return false;
        }

        //Multiple "winners"
        for (int i = 0; i < 4; i++)
        {
            // Reached only with zero or at least two top humans: the pair check finds a matching
            // pair in the second case and returns false in the first, where no slot is human.
            for (int k = 0; k < 4; k++)
            {
                if (i != k)
                {
                    if (PlayerManager.instance.players[i].isAI == false)
                    {
                        if (scores[i] == scores[k])
                        {
                            result = true;
                            return result;
                        }
                    }
                } 
            }
        }

        return result;
    }

    /// <summary>
    /// Highest score over all four slots, AI included; the strict &gt; keeps the lower slot on
    /// ties, e.g. scores 2, 5, 5, 1 give 1.
    /// </summary>
    public int GetWinner()
    {
        int winner = 0;
        for (int i = 0; i < 4; i++)
        {
            if (scores[i] > scores[winner])
            {
                winner = i;
            }
        }

        return winner;
    }

    /// <summary>
    /// Picks uniformly among slots whose character exists and is neither dead nor ragdolling;
    /// returns -1 when none qualify.
    /// </summary>
    public int GetRandomAlivePlayer()
    {
        List<int> alive = new List<int>();

        for (int i = 0; i < 4; i++)
        {
            // Empty slots are skipped.
            if (controllers[i] != null && !controllers[i].dead && !controllers[i].ragdolling)
            {
                alive.Add(i);
            }
        }

        if (alive.Count == 0) return -1;

        return alive[Random.Range(0, alive.Count)];
    }

    /// <summary>
    /// The base gets the remaining time, floored at 0, and the clock image fills from 1 down to 0.
    /// Example: timeLimit 120 and time 30 give 90 remaining and a fill of 0.75.
    /// </summary>
    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));

        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time/timeLimit));
        // Past the limit with tied human scores, the text is replaced by a localized string; it is
        // written after the base call, so it replaces whatever the base put in gameTimer.
        if (time >= timeLimit)
        {
            if (Tied() == true)
            {
                gameTimer.text = OptionsManager.instance.GetLocalizedString("SCO8");
            }
        }
    }

    /// <summary>
    /// Hands the base's score list to GameOver unchanged, with no ranking applied.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    /// <summary>
    /// Ignores the scores argument and only raises gameOver; the overlay, the winner scene and the
    /// return to the menu all happen in Update.
    /// </summary>
    public override void GameOver(List<int> scores)
    {
        Debug.Log("Game Over");

        gameOver = true;
    }

    /// <summary>
    /// Hitting yourself always costs one point, whatever score was passed, e.g. AddScore(2, 2, 1)
    /// records -1 for slot 2. Self-hits and environment hits (target -1) then show the signed value
    /// as a bad popup; other hits show "+score".
    /// </summary>
    public override void AddScore(int player, int target, int score)
    {
        if (player == target)
        {
            score = -1;
        }

        base.AddScore(player, target, score);


        if (player == target || target == -1)
        {
            // Popups start at the scoring player's label and are parented to the canvas.
            scoresText.CreatePopupBad(score.ToString(), scoresText.text[player].transform.position, canvas.transform, PlayerManager.instance.players[player].playerColor, true);
        }else
        {
            scoresText.CreatePopup("+" + score, scoresText.text[player].transform.position, canvas.transform, PlayerManager.instance.players[player].playerColor, true, 1);
        }
    }

    public override void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionEnter(caller, other, id);

        if (id == "Bomb")
        {
            // The bomb explodes along the normal of the first contact point.
            caller.GetComponent<Bomb>().Explode(other.contacts[0].normal);
        }

        if (id == "Snowball")
        {
            Projectile projectile = caller.GetComponent<Projectile>();
            projectile.Impact();
            AudioManager.instance.PlaySnowballImpact(this.transform);

            // Hits are resolved at the root object, so any collider inside a character's hierarchy
            // counts as that character.
            Character target = other.transform.root.GetComponent<Character>();

            if (target != null)
            {
                // Knockback is the projectile's forward direction times 50, plus 10 upward; a
                // forward of (0, 0, 1) gives (0, 10, 50).
                Vector3 dir = new Vector3(projectile.transform.forward.x, projectile.transform.forward.y, projectile.transform.forward.z);

                PhysicalCharacterControllerFPS character = target.character.GetComponent<PhysicalCharacterControllerFPS>();

                dir *= 50;
                dir += Vector3.up * 10;
                bool success = character.TakeDamage(snowballDmg, dir.x, dir.y, dir.z);

                // Scores only when TakeDamage reports success; a player hit by their own snowball
                // goes through AddScore's self-hit rule and loses a point.
                if (success)
                {
                    GameManagerBase.instance.AddScore(projectile.owner, character.controller.playerNum, 1);
                }
            }
        }
    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);

        if (id == "Pickup_Bomb")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if(character != null)
            {
                PhysicalCharacterControllerFPS fps = character.character.GetComponent<PhysicalCharacterControllerFPS>();

                // The pickup sound plays only when the held projectile changes; the rest is
                // reapplied on every touch.
                if (fps.projectilePrefab != bombPrefab)
                {
                    AudioManager.instance.PlayPickupWeapon(this.transform);
                }

                fps.projectilePrefab = bombPrefab;
                fps.itemType = ItemType.PROJECTILE;

                // Switching to a projectile drops any held weapon; accel is set per item, 80 here
                // and for the hammer, 120 for fire.
                fps.DestroyWeapon();
                fps.accel = 80;
            }
        }

        if (id == "Pickup_Snowball")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if (character != null)
            {
                PhysicalCharacterControllerFPS fps = character.character.GetComponent<PhysicalCharacterControllerFPS>();

                if (fps.projectilePrefab != snowballPrefab)
                {
                    AudioManager.instance.PlayPickupWeapon(this.transform);
                }

                fps.projectilePrefab = snowballPrefab;
                fps.itemType = ItemType.PROJECTILE;

                fps.DestroyWeapon();
                fps.accel = 80;
            }
        }

        if (id == "Pickup_Fire")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if (character != null)
            {
                PhysicalCharacterControllerFPS fps = character.character.GetComponent<PhysicalCharacterControllerFPS>();

                if (fps.itemType != ItemType.FIRE)
                {
                    AudioManager.instance.PlayPickupWeapon(this.transform);
                }

                fps.itemType = ItemType.FIRE;

                fps.DestroyWeapon();
                fps.accel = 120;
            }
        }
        if (id == "Pickup_Hammer")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if (character != null)
            {
                PhysicalCharacterControllerFPS fps = character.character.GetComponent<PhysicalCharacterControllerFPS>();

                // Attaching happens only when the item changes, so touching the pickup again while
                // holding the hammer neither reattaches it nor replays the sound.
                if (fps.itemType != ItemType.HAMMER)
                {
                    AudioManager.instance.PlayPickupWeapon(this.transform);

                    fps.AttachWeapon(hammerPrefab);
                    fps.itemType = ItemType.HAMMER;
                }

                fps.accel = 80;
            }
        }

        if (id == "Pickup_Health")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if(character != null)
            {
                character.character.GetComponent<PhysicalCharacterControllerFPS>().health  = 100;
                AudioManager.instance.PlayPickupWeapon(this.transform);

                // The trigger's own HealthModel swaps its model after use; health is set to 100
                // even when already full.
                gameObject.GetComponent<HealthModel>().ChangeModel();
            }
        }

        if (id == "Respawn")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if (character != null)
            {
                // Touching a respawn volume deals 25 damage with no knockback.
                character.character.GetComponent<PhysicalCharacterControllerFPS>().TakeDamage(25, 0, 0, 0);
            }
        }

        if (id == "Hammer")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if (character != null)
            {
                VelocityCalculator velColl = gameObject.GetComponent<VelocityCalculator>();

                PhysicalCharacterControllerFPS fps = character.character.GetComponent<PhysicalCharacterControllerFPS>();

                float scale = hammerForceScale;

                int target = fps.controller.playerNum;
                // The attacker is the Weapon owner two parents above the hitting object, so the
                // hammer's hierarchy must keep that depth.
                int attacker = velColl.gameObject.transform.parent.parent.GetComponent<Weapon>().owner;

                // A point is given only for a target that is standing and alive, so repeated
                // contacts with a downed player add nothing, while knockback still applies;
                // hitting yourself costs a point through AddScore.
                if (!fps.ragdolling && !fps.dead)
                {
                   ((GameManager_Arena)GameManagerBase.instance).AddScore(attacker, target, 1);
                }

                if (!fps.dead)
                {
                    AudioManager.instance.PlaySillyImpactSound(fps.transform);
                }
                // Knockback is the hammer's measured velocity times hammerForceScale.
                fps.TakeMaxDamage(velColl.velocity.x * scale, velColl.velocity.y * scale, velColl.velocity.z * scale);
            }
        }

        if (id == "Hazard_Hammer")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if (character != null)
            {
                VelocityCalculator velColl = gameObject.GetComponent<VelocityCalculator>();

                PhysicalCharacterControllerFPS fps = character.character.GetComponent<PhysicalCharacterControllerFPS>();

                float scale = hammerForceScale;

                // Environmental hits cost the victim one point through AddScore with target -1,
                // again only if the victim was up.
                if (!fps.dead && !fps.ragdolling)
                {
                    AddScore(fps.controller.playerNum, -1, -1);
                }

                if (!fps.dead)
                {
                    AudioManager.instance.PlaySillyImpactSound(fps.transform);
                }
                // Adds 10 upward on top of the scaled velocity, so even a flat swing lifts the
                // victim.
                fps.TakeMaxDamage(velColl.velocity.x * scale, 10 + velColl.velocity.y * scale, velColl.velocity.z * scale);
            }
        }

        if (id == "Hazard_Spinner")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if (character != null)
            {
                VelocityCalculator velColl = gameObject.GetComponent<VelocityCalculator>();

                PhysicalCharacterControllerFPS fps = character.character.GetComponent<PhysicalCharacterControllerFPS>();

                float scale = hammerForceScale;

                if (!fps.dead && !fps.ragdolling)
                {
                    AddScore(fps.controller.playerNum, -1, -1);
                }

                if (!fps.dead)
                {
                    AudioManager.instance.PlaySillyImpactSound(fps.transform);
                }
                fps.TakeMaxDamage(velColl.velocity.x * scale, velColl.velocity.y * scale, velColl.velocity.z * scale);
            }
        }

        if(id == "Hazard_Spikes")
        {
            Character character = other.transform.root.GetComponent<Character>();

            if (character != null)
            {
                PhysicalCharacterControllerFPS fps = character.character.GetComponent<PhysicalCharacterControllerFPS>();

                int target = fps.controller.playerNum;

                if (!fps.ragdolling && !fps.dead)
                {
                    ((GameManager_Arena)GameManagerBase.instance).AddScore(target, -1, -1);
                }

                if (!fps.dead)
                {
                    AudioManager.instance.PlaySillyImpactSound(fps.transform);
                }
                // Spikes apply maximum damage with no knockback.
                fps.TakeMaxDamage(0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Fire colliders deal 10 damage on every call while a living, standing player other than the
    /// owner is inside, and each successful hit gives the owner a point.
    /// </summary>
    public override void ProcessTriggerStay(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerStay(caller, other, id);

        if (id == "Hazard_Fire")
        {
            Character targetCharacter = other.transform.root.GetComponent<Character>();

            if (targetCharacter != null)
            {
                PhysicalCharacterControllerFPS target = targetCharacter.character.GetComponent<PhysicalCharacterControllerFPS>();

                if (target != null)
                {
                    if (!target.dead && !target.ragdolling)
                    {
                        int attacker = caller.GetComponent<Owner>().index;

                        if (attacker != target.controller.playerNum)
                        {
                            bool success = targetCharacter.character.GetComponent<PhysicalCharacterControllerFPS>().TakeDamage(10, 0, 0, 0);

                            if (success)
                            {
                                AddScore(attacker, targetCharacter.character.GetComponent<PhysicalCharacterControllerFPS>().controller.playerNum, 1);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the respawn point whose nearest living, standing player is furthest away. Example:
    /// nearest distances of 4 and 9 pick the second point. With nobody up, every distance stays
    /// float.MaxValue and the strict &gt; keeps index 0.
    /// </summary>
    public Transform FindValidRespawn()
    {
        List<float> distances = new List<float>();

        for (int i = 0; i < respawns.Count; i++)
        {
            distances.Add(float.MaxValue);
        }

        for (int i = 0; i < respawns.Count; i++)
        {
            // Dead, ragdolling and empty slots are ignored, so a downed player doesn't block a
            // nearby point.
            for (int k = 0; k < controllers.Count; k++)
            {
                if (controllers[k] != null && !controllers[k].dead && !controllers[k].ragdolling)
                {
                    float dist = Vector3.Distance(respawns[i].position, controllers[k].transform.position);

                    if (dist < distances[i])
                    {
                        distances[i] = dist;
                    }
                }
            }
        }

        int index = 0;
        float furthest = 0;
        for (int i = 0; i < distances.Count; i++)
        {
            Debug.Log("Respawn : " + i + " : has distance: " + distances[i]);

            if (distances[i] > furthest)
            {
                furthest = distances[i];
                index = i;
            }
        }

        return respawns[index];
    }



    /// <summary>
    /// Assigns cameras by screen count: two screens use cameras 1 and 2, three use 1, 5 and 6, and
    /// four use 3 to 6, each given to the n-th player index from PlayerManager.GetPlayerIndex.
    /// </summary>
    protected override void PostSetupPlayers()
    {
        base.PostSetupPlayers();

        if (numPlayers == 2)
        {
            int one = PlayerManager.instance.GetPlayerIndex(1);
            int two = PlayerManager.instance.GetPlayerIndex(2);

            SetupPlayerCamera(one, 1);
            SetupPlayerCamera(two, 2);
        }
        else if (numPlayers == 3)
        {
            int one = PlayerManager.instance.GetPlayerIndex(1);
            int two = PlayerManager.instance.GetPlayerIndex(2);
            int three = PlayerManager.instance.GetPlayerIndex(3);

            SetupPlayerCamera(one, 1);
            SetupPlayerCamera(two, 5);
            SetupPlayerCamera(three, 6);
        }
        else if (numPlayers == 4)
        {
            int one = PlayerManager.instance.GetPlayerIndex(1);
            int two = PlayerManager.instance.GetPlayerIndex(2);
            int three = PlayerManager.instance.GetPlayerIndex(3);
            int four = PlayerManager.instance.GetPlayerIndex(4);

            SetupPlayerCamera(one, 3);
            SetupPlayerCamera(two, 4);
            SetupPlayerCamera(three, 5);
            SetupPlayerCamera(four, 6);
        }

        // AI cameras: slot i below numAi gets camera 7 - (numAi - i), i.e. 7 - numAi + i, and only
        // if that slot is AI. With numAi 2, slots 0 and 1 get cameras 5 and 6.
        if (useAi)
        {
            for (int i = 0; i < numAi; i++)
            {
                int index = (numAi - i);

                if (PlayerManager.instance.players[i].isAI)
                {
                    SetupPlayerCamera(i, 7 - index);
                }
            }
        }
    }

    /// <summary>
    /// Registered as each slot's onRespawn callback in SetupPlayer; it reapplies only the respawned
    /// player's camera from the same layout as PostSetupPlayers, so the two must be changed
    /// together.
    /// </summary>
    public void RespawnCamera(int playerIndex)
    {
        Debug.Log("Respawn: " + playerIndex);

        if (numPlayers == 2)
        {
            int one = PlayerManager.instance.GetPlayerIndex(1);
            int two = PlayerManager.instance.GetPlayerIndex(2);

            if (playerIndex == one)
            {
                SetupPlayerCamera(one, 1);
            }
            else if (playerIndex == two)
            {
                SetupPlayerCamera(two, 2);
            }
        }
        else if (numPlayers == 3)
        {
            int one = PlayerManager.instance.GetPlayerIndex(1);
            int two = PlayerManager.instance.GetPlayerIndex(2);
            int three = PlayerManager.instance.GetPlayerIndex(3);

            if (playerIndex == one)
            {
                SetupPlayerCamera(one, 1);
            }
            if (playerIndex == two)
            {
                SetupPlayerCamera(two, 5);
            }
            if (playerIndex == three)
            {
                SetupPlayerCamera(three, 6);
            }
        }
        else if (numPlayers == 4)
        {
            int one = PlayerManager.instance.GetPlayerIndex(1);
            int two = PlayerManager.instance.GetPlayerIndex(2);
            int three = PlayerManager.instance.GetPlayerIndex(3);
            int four = PlayerManager.instance.GetPlayerIndex(4);

            if (playerIndex == one)
            {
                SetupPlayerCamera(one, 3);
            }
            if (playerIndex == two)
            {
                SetupPlayerCamera(two, 4);
            }
            if (playerIndex == three)
            {
                SetupPlayerCamera(three, 5);
            }
            if (playerIndex == four)
            {
                SetupPlayerCamera(four, 6);
            }
        }
        // The AI pass reruns for every AI camera on any respawn, not only for playerIndex.
        if (useAi)
        {
            for (int i = 0; i < numAi; i++)
            {
                int index = (numAi - i);

                if (PlayerManager.instance.players[i].isAI)
                {
                    SetupPlayerCamera(i, 7 - index);
                }
            }
        }
    }

    /// <summary>
    /// Requires controllers[playerIndex] to be set, since the camera's target comes from it.
    /// </summary>
    void SetupPlayerCamera(int playerIndex, int cameraIndex)
    {
        Debug.Log("setting up camera for player " + playerIndex + " : camera " + cameraIndex);

        cameras[cameraIndex].Respawn();

        cameras[cameraIndex].target = controllers[playerIndex].transform;
        cameras[cameraIndex].playerNum = playerIndex;
        cameras[cameraIndex].gameObject.SetActive(true);
        cameras[cameraIndex].canvas.gameObject.SetActive(true);

        Camera cam = cameras[cameraIndex].GetComponent<Camera>();
        // Both the input component and the character controller get the Camera, and playerCameras
        // records the follower for the slot.
        controllers[playerIndex].GetComponent<ControllerPlayerFPS>().camera = cam;
        controllers[playerIndex].camera = cam;

        playerCameras[playerIndex] = cameras[cameraIndex];

        // AI cameras without splitscreen keep their follower and canvas active but stop rendering,
        // so they add no view to the human layout.
        if(PlayerManager.instance.players[playerIndex].isAI == true && useAiSplitscreen == false)
        {
            cam.enabled = false;
        }
    }

    /// <summary>
    /// Runs after the base setup for slot i and needs the slot's player to have a Character whose
    /// character holds a PhysicalCharacterControllerFPS.
    /// </summary>
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        Debug.Log("Setup player: " + i);

        PhysicalCharacterControllerFPS character = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterControllerFPS>();
        // Arena tuning applied to every character: a get-up delay of 1000 and a jump strength of 9
        // on y.
        character.ragdollingGetUpDelay = 1000;
        character.jumpStrength.y = 9;

        controllers[i] = character;

        // AudioManager tracks the slot's character transform, and RespawnCamera is hooked so that
        // later respawns refresh the camera.
        AudioManager.instance.players[i] = character.transform;

        Debug.Log("setting onrepawn");
        onRespawn[i] = RespawnCamera;

        Debug.Log("Setting position");
        // The first setup keeps the base spawn position; later ones move both the transform and
        // the first ragdoll muscle to FindValidRespawn's pick.
        if (spawnedOnce[i] == true)
        {
            Transform respawn = FindValidRespawn();
            character.transform.position = respawn.position;
            character.transform.rotation = respawn.rotation;

            character.ragdoll.muscles[0].joint.transform.position = respawn.position;
        }

        spawnedOnce[i] = true;
    }
}
