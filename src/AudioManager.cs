/*
 * Central sound service kept as a ScriptableObject singleton. Most Play methods pick a clip, often
 * at random from a list, multiply sfxVolume by a per-sound volume and pass the result to one of
 * three spawners. CreateSoundAtPosition plays the sound fully 3D unless virtual listeners are on.
 * CreateSoundAtPosition2D plays it flat, scaled by the splitscreen multiplier.
 * CreateSoundAtPositionFake3D starts the source silent and hands the level to a
 * Fake3DVolumeControl. Every spawner builds its object through GetObjectFromPool, sets up the
 * AudioSource before Play and returns the object, and Update must be called each frame to drive
 * the master volume and the UI and impact throttles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : ScriptableObject
{
	/// <summary>
	/// Set in Awake. Every Play method is reached through this static, so whichever asset ran Awake
	/// last serves all callers.
	/// </summary>
	public static AudioManager instance;

	/// <summary>
	/// Multiplied with globalVolumeScale and written to AudioListener.volume on every Update call,
	/// so changing either takes effect on the next Update.
	/// </summary>
	public float globalVolume = 1;

	public float globalVolumeScale = 1;

	/// <summary>
	/// Base factor in most Play methods. At the default 2 with a per-sound volume of 1, a
	/// positional sound gets a source volume of 2 before any extra factor.
	/// </summary>
	public float sfxVolume = 2;

	/// <summary>
	/// Read in this class only by PlayReadySound, which uses it in place of sfxVolume.
	/// </summary>
	public float gameMusicVolume = 0.1f;

	/// <summary>
	/// Applied only in CreateMusic, as a factor on the volume passed in.
	/// </summary>
	public float gameMusicVolumeScale = 1;

	public float physSoundMultiplier = 0.5f;

	/// <summary>
	/// Indexed by the owner argument when useMixer is on, so it needs an entry for every owner
	/// index a caller passes.
	/// </summary>
	public List<AudioMixerGroup> playerMixerGroups = new List<AudioMixerGroup>();

	/// <summary>
	/// Starts with four empty slots, indices 0 to 3.
	/// </summary>
	public List<Transform> players = new List<Transform>()
	{
		null,
		null,
		null,
		null
	};

	/// <summary>
	/// Applied only in CreateSoundAtPosition2D. For example, PlayUIGetPoints2D asks for 2 × 5 = 10,
	/// which ends up as 10 × 0.1 = 1.
	/// </summary>
	[Range(0f, 1f)]
	public float splitscreenSoundMultiplier = 0.1f;

	/// <summary>
	/// Custom rolloff curve given to the 2D and Fake3D spawners.
	/// </summary>
	public AnimationCurve volumeFalloff;

	/// <summary>
	/// Custom rolloff curve given to both positional spawners and to CreateMusic.
	/// </summary>
	public AnimationCurve noVolumeFalloff;

	/// <summary>
	/// A parameter of the same name on CreateSoundAtPositionFake3D hides this field inside that
	/// method.
	/// </summary>
	public float fake3DMaxDistance = 5;
	public float fake3DVolumeChangeSpeed = 5;

	/// <summary>
	/// Written only by PlayMusic and StopMusic. It records the last call made, not whether the
	/// source is still sounding.
	/// </summary>
	public bool musicPlaying;

	/// <summary>
	/// Routing to playerMixerGroups happens only when this is on and a caller passes an owner other
	/// than -1. Reset turns it off.
	/// </summary>
	public bool useMixer;

	/// <summary>
	/// Extra factor on the four trap sounds (spike trap, axe, spike spinner, large spike spinner).
	/// Reset puts it back to 1.
	/// </summary>
	public float trapSFXMod = 1;

	[Range(0, 1)]
	public float gauntletTrapMod = 0.2f;

	/// <summary>
	/// Extra factor on land and jump sounds only. Reset puts it back to 1.
	/// </summary>
	public float gameJumpLandMod = 1;

	public AudioClip menuMusic;

	public AudioClip defaultGameMusic;

	public AudioClip transitionIn;

	public AudioClip transitionOut;

	public float menuMusicVolume = 1f;

	[Range(0, 1)]
	[Space(20)]
	public float introVolume;
	public AudioClip intro;

	[Range(0, 1)]
	[Space(20)]
	public float gooberScreamsVolume = 1;
	public List<AudioClip> gooberScreams = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberLoseVolume = 1;
	public List<AudioClip> gooberLose = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberWinVolume = 1;
	public List<AudioClip> gooberWin = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberDizzyVolume = 1;
	public List<AudioClip> gooberDizzy = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberGruntVolume = 1;
	public List<AudioClip> gooberGrunt = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberGetHitVolume = 1;
	public List<AudioClip> gooberGetHit = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberLaughVolume = 1;
	public List<AudioClip> gooberLaugh = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberLiftVolume = 1;
	public List<AudioClip> gooberLift = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberScaredVolume = 1;
	public List<AudioClip> gooberScared = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberRandomSoundVolume = 1;
	public List<AudioClip> gooberRandom = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float sillyImpactVolume = 1;
	public List<AudioClip> sillyImpacts = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float footstepsVolume = 0.5f;
	public List<AudioClip> footsteps = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float uiWooshVolume = 1;
	public List<AudioClip> uiWoosh = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float uiVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float uiGetLosePointsVolume = 0.1f;

	/// <summary>
	/// Reload value for _uiDelay, counted in Update calls rather than seconds.
	/// </summary>
	public int uiDelay = 5;
	/// <summary>
	/// Live countdown shared by PlayUIClick and PlayUILosePoints. Either one plays only when it has
	/// reached 0 or below.
	/// </summary>
	public int _uiDelay = 5;

	[Range(0, 1)]
	[Space(20)]
	public float uiTimerWarningVolume = 0.05f;

	[Range(0, 1)]
	[Space(20)]
	public float chickenSoundsVolume = 1;
	public List<AudioClip> chickenSounds = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float crusherSmsahVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float landVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float jumpVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float impactVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float pickupVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float dropVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float victoryFanfareVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float victoryFanfareVolume2 = 1;

	[Range(0, 1)]
	[Space(20)]
	public float openLootBoxVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float gameReadyVolume = 1;
	public List<AudioClip> gameReady = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float lavaSplashVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float metalImpactVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float eatVolume = 0.7f;
	public List<AudioClip> eatSFX = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float metalRattleVolume = 0.6f;

	[Range(0, 2)]
	[Space(20)]
	public float forkliftVolume = 1.4f;

	[Range(0, 2)]
	[Space(20)]
	public float brainPickupVolume = 1.4f;

	[Range(0, 2)]
	public float brainEatVolume = 1;

	[Range(0, 2)]
	public float brainImpactVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float pickupSpecialVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float swingSwordVolume = 1;
	public List<AudioClip> swingSword = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float cutGrassVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float getRupeeVolume = 1;

	[Range(0, 2)]
	[Space(20)]
	public float zombieReadyVolume = 1.6f;
	public List<AudioClip> zombieReady = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float fallingSoundVolume = 0.3f;

	[Range(0, 1)]
	[Space(20)]
	public float whaleCloseVolume = 1;

	[Range(0, 1)]
	[Space(20)]
	public float whaleOpenVolume = 1;
	public List<AudioClip> whaleOpen = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float crumblingBlockVolume = 0.25f;
	public List<AudioClip> crumblingBlock = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float activateTileVolume = 0.1f;

	[Range(0, 1.5f)]
	[Space(20)]
	public float shootHeadVolume = 1.5f;

	[Range(0, 1)]
	[Space(20)]
	public float balloonPopVolume = 0.1f;
	public List<AudioClip> balloonPop = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float bumpercarBumpVolume = 0.1f;
	public List<AudioClip> bumpercarBump = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float explosionVolume = 0.1f;
	public List<AudioClip> explosion = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float bombExplosionVolume = 0.1f;
	public List<AudioClip> bombExplosion = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float bombExplosionCandyBrawlVolume = 0.1f;
	public List<AudioClip> bombExplosionCandyBrawl = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float snowballImpactVolume = 0.1f;
	public List<AudioClip> snowballImpact = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float collisionImpactPlasticVolume = 1;
	public List<AudioClip> collisionImpactPlastic = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float collisionImpactGlassVolume = 1;
	public List<AudioClip> collisionImpactGlass = new List<AudioClip>();

	public List<AudioClip> collisionSlide = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float pickupWeaponVolume = 1;
	public List<AudioClip> pickupWeapon = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float throwSnowballVolume = 1;
	public List<AudioClip> throwSnowball = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float throwBombVolume = 1;
	public List<AudioClip> throwBomb = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float swingHammerVolume = 1;
	public List<AudioClip> swingHammer = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float useFireVolume = 1;
	public List<AudioClip> useFire = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float spiketrapVoume = 1;
	public List<AudioClip> spiketrap = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float axeSwingVolume = 1;
	public List<AudioClip> axeSwing = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float spikeSpinnerVolume = 1;

	[Range(0, 2)]
	public float spikeSpinnerLargeVolume = 1;
	public List<AudioClip> spikeSpinner = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float punchVolume = 1;
	public List<AudioClip> punch = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float kickVolume = 1;
	public List<AudioClip> kick = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float poofVolume = 1;
	public List<AudioClip> poof = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberGlobeImpactVolume = 1;
	public List<AudioClip> gooberGlobeImpact = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float gooberRollVolume = 1;
	public List<AudioClip> gooberRoll = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float splashVolume = 1;
	public List<AudioClip> splash = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float rockRumbleVolume = 1;
	public List<AudioClip> rockRumble = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float carAlarmVolume = 1;
	public List<AudioClip> carAlarm = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float fingergunsShootVolume = 1;
	public List<AudioClip> fingergunsShoot = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float carEngineVolume = 1;
	public List<AudioClip> carEngineSFX = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float placedTrophyVolume = 1;
	public List<AudioClip> placedTrophyVFX = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float houseVoiceVolume = 1;
	public List<AudioClip> houseVoice = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float ghostDieVolume = 1;
	public List<AudioClip> ghostDie = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float fingergunsGhostDieVolume = 1;


	[Range(0, 1)]
	[Space(20)]
	public float minigameVictoryVolume = 1f;
	public List<AudioClip> minigameVictory = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float minigameTieVolume = 1f;
	public List<AudioClip> minigameTie = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float diceHitVolume = 1f;
	public List<AudioClip> diceHit = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float bgTextPopupVolume = 1f;
	public List<AudioClip> bgTextPopup = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float diceRollVolume = 1f;
	public List<AudioClip> diceRoll = new List<AudioClip>();

	[Range(0, 1)]
	[Space(20)]
	public float buyItemVolume = 1f;
	public List<AudioClip> buyItem = new List<AudioClip>();

	public AudioClip uiClick;

	public AudioClip uiRollover;

	public AudioClip uiGetPoints;

	public AudioClip uiLosePoints;

	/// <summary>
	/// Incremented only by PlayUIClick, each time a click actually plays.
	/// </summary>
	public int numUISounds;

	public AudioClip uiTimerWarning;

	public AudioClip crusherSmash;

	public AudioClip landSFX;

	public AudioClip jumpSFX;

	public AudioClip impactSound;

	public AudioClip pickupSound;

	public AudioClip dropSound;

	public AudioClip victoryFanfare;

	public AudioClip victoryFanfare2;

	public AudioClip openLootBox;

	public AudioClip lavaSplash;

	public AudioClip metalImpact;

	public AudioClip metalRattle;

	public AudioClip forkliftDriveby;

	public AudioClip forkliftScreech;

	public AudioClip brainPickup;

	public AudioClip brainEat;

	public AudioClip brainImpact;

	public AudioClip pickupSpecial;

	public AudioClip cutGrass;

	public AudioClip getRupee;

	public AudioClip fallingSound;

	public AudioClip whaleClose;

	public AudioClip activateTile;

	public AudioClip shootHead;

	public AudioClip houseMusic;

	public AudioClip hallMusic;

	public AudioClip caveMusic;

	public AudioClip mountainMusic;

	public AudioClip forestMusic;

	public AudioClip arenaMusic;
	public AudioClip mountainTopMusic;
	public AudioClip cityMusic;
	public AudioClip ghostMusic;

	public AudioClip whaleMusic;

	/// <summary>
	/// Seconds left before PlayImpactSound will play again. It is drained in Update on the Chronos
	/// Global Time clock.
	/// </summary>
	public float sillyImpactsLimitTimer;

	/// <summary>
	/// Returns the runtime switches to neutral: mixer routing off, virtual listeners off on the
	/// container, both gameplay modifiers at 1 and the impact throttle open. It writes through
	/// AudioManagerContainer.instance, so that instance must exist.
	/// </summary>
	public void Reset()
	{
		sillyImpactsLimitTimer = 0;
		useMixer = false;
		AudioManagerContainer.instance.useVirtualListeners = false;
		trapSFXMod = 1;
		gameJumpLandMod = 1;
	}

	/// <summary>
	/// Publishes this asset as the shared instance. Nothing here clears it, so it keeps pointing at
	/// this asset until another AudioManager runs Awake.
	/// </summary>
	public void Awake()
	{
		instance = this;
	}
	public void Start()
	{

	}
	/// <summary>
	/// Plays flat through the 2D spawner, so with the defaults (introVolume 0, sfxVolume 2) the
	/// source starts at 0 × 2 × 0.1 = 0 until introVolume is raised.
	/// </summary>
	public void PlayIntro(Transform position)
    {
		CreateSoundAtPosition2D(intro, position, introVolume * sfxVolume);
    }
	/// <summary>
	/// Plays the running game's music at scale times its speed (the pitch): the games raise it from 1
	/// at the round's start to 1.5 at its time limit, and GameManagerBase keeps it at 1.
	/// </summary>
	public void SetMusicSpeed(float scale)
	{
		// Returns without effect when there is no game manager or it holds no music clip.
		if (GameManagerBase.instance != null && GameManagerBase.instance.musicClip != null)
			GameManagerBase.instance.musicClip.source.pitch = scale;
	}
	/// <summary>
	/// Drives the AudioSource on the container object. That source is separate from the per-sound
	/// objects the spawners build, so PlayMusic and StopMusic do not touch clips made by
	/// CreateMusic.
	/// </summary>
	public void PlayMusic()
	{
		AudioManagerContainer.instance.GetComponent<AudioSource>().Play();
		musicPlaying = true;
	}
	public void StopMusic()
	{
		AudioManagerContainer.instance.GetComponent<AudioSource>().Stop();
		musicPlaying = false;
	}
	/// <summary>
	/// A ScriptableObject gets no per-frame message from Unity, so this runs only when other code
	/// calls it. The UI delay is therefore measured in those calls.
	/// </summary>
	public void Update()
	{
		// AudioListener.volume is the engine-wide master level, so these two fields scale every
		// sound and music source at once.
		AudioListener.volume = globalVolume * globalVolumeScale;

		// The guard stops the counter at -1, so a long idle spell leaves it there instead of
		// counting down without end.
		if (_uiDelay >= 0)
			_uiDelay--;

		// Can end slightly below 0. PlayImpactSound checks for > 0, so a negative value counts as
		// open.
		if (sillyImpactsLimitTimer > 0)
			sillyImpactsLimitTimer -= Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
	}
	/// <summary>
	/// Passes through PlayGooberSound, so the final level is sfxVolume × landVolume ×
	/// gameJumpLandMod × 0.8, which is 1.6 with the defaults.
	/// </summary>
	public void PlayLandSFX(Transform position)
    {
		PlayGooberSound(landSFX, position, landVolume * gameJumpLandMod);
    }
	public void PlayJumpSFX(Transform position)
    {
		PlayGooberSound(jumpSFX, position, jumpVolume * gameJumpLandMod);
    }
	/// <summary>
	/// Plays the jump clip rather than a poof clip, with a pitch between 0.9 and 1.1 and a fake-3D
	/// distance of 10.
	/// </summary>
	public void PlayPoofFake3D(Transform position)
    {
		CreateSoundAtPositionFake3D(jumpSFX, position, jumpVolume * sfxVolume, false, UnityEngine.Random.Range(0.9f, 1.1f), -1, 10);
    }
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count-1.
	/// An empty list gives index 0 and throws. The same pattern holds for every list-based Play
	/// method below.
	/// </summary>
	public void PlayScream(Transform position)
	{
		PlayGooberSound(gooberScreams[UnityEngine.Random.Range(0, gooberScreams.Count)], position, gooberScreamsVolume);
	}
	public void PlayLose(Transform position)
    {
		PlayGooberSound(gooberLose[UnityEngine.Random.Range(0, gooberLose.Count)], position, gooberLoseVolume);
    }
	public void PlayWin(Transform position)
	{
		PlayGooberSound(gooberWin[UnityEngine.Random.Range(0, gooberWin.Count)], position, gooberWinVolume);
	}
	public void PlayDizzy(Transform position)
    {
		PlayGooberSound(gooberDizzy[UnityEngine.Random.Range(0, gooberDizzy.Count)], position, gooberDizzyVolume);
	}
	public void PlayGrunt(Transform position)
    {
		PlayGooberSound(gooberGrunt[UnityEngine.Random.Range(0, gooberGrunt.Count)], position, gooberGruntVolume);
	}
	public void PlayGetHit(Transform position)
	{
		PlayGooberSound(gooberGetHit[UnityEngine.Random.Range(0, gooberGetHit.Count)], position, gooberGetHitVolume);
	}
	public void PlayLaugh(Transform position)
    {
		PlayGooberSound(gooberLaugh[UnityEngine.Random.Range(0, gooberLaugh.Count)], position, gooberLaughVolume);
	}
	/// <summary>
	/// Random.value lies in [0,1], so this returns early on about 70 percent of calls and plays the
	/// lift vocal on the other 30 percent.
	/// </summary>
	public void PlayLift(Transform position)
    {
		if (UnityEngine.Random.value < 0.7f)
			return;
			
		PlayGooberSound(gooberLift[UnityEngine.Random.Range(0, gooberLift.Count)], position, gooberLiftVolume);
	}
	public void PlayScared(Transform position)
    {
		PlayGooberSound(gooberScared[UnityEngine.Random.Range(0, gooberScared.Count)], position, gooberScaredVolume);
	}
	public void PlayFWAPAPAPAPOW(Transform position)
    {
		PlayGooberSound(gooberRandom[UnityEngine.Random.Range(0, gooberRandom.Count)], position, gooberRandomSoundVolume);
	}

	/// <summary>
	/// Needs GameManagerBase.instance to be set. The exact-type check means a subclass of
	/// GameManager_Adventure takes the positional branch. Both branches apply the same 0.8 factor,
	/// so only the spatial treatment differs: fake-3D at distance 30 or true 3D.
	/// </summary>
	public void PlayGooberSound(AudioClip clip, Transform position, float volMod = 1)
    {
		if (GameManagerBase.instance.GetType() == typeof(GameManager_Adventure))
			CreateSoundAtPositionFake3D(clip, position, sfxVolume * volMod * 0.8f, false, 1, -1, 30);
		else
			CreateSoundAtPosition(clip, position, sfxVolume * volMod * 0.8f);
		
	}
	/// <summary>
	/// Not gated by sillyImpactsLimitTimer; only PlayImpactSound checks that timer. The pitch
	/// varies between 0.8 and 1.1 per call.
	/// </summary>
	public void PlaySillyImpactSound(Transform position)
    {
		CreateSoundAtPosition(sillyImpacts[UnityEngine.Random.Range(0, sillyImpacts.Count)], position, sfxVolume * sillyImpactVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	public void PlayChickenSound(Transform position)
    {
		CreateSoundAtPosition(chickenSounds[UnityEngine.Random.Range(0, chickenSounds.Count)], position, sfxVolume * chickenSoundsVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	/// <summary>
	/// Same clip pick and level as PlayChickenSound, but spawned fake-3D with a distance of 50.
	/// </summary>
	public void PlayChickenSound_Adventure(Transform position)
	{
		CreateSoundAtPositionFake3D(chickenSounds[UnityEngine.Random.Range(0, chickenSounds.Count)], position, sfxVolume * chickenSoundsVolume, false, UnityEngine.Random.Range(0.8f, 1.1f), -1, 50);
	}
	public void PlayCrusherSound(Transform position)
    {
		CreateSoundAtPosition(crusherSmash, position, sfxVolume * crusherSmsahVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	public void PlayLavaSplash(Transform position)
    {
		CreateSoundAtPosition(lavaSplash, position, sfxVolume * lavaSplashVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	public void PlayMetalRattle(Transform position)
    {
		CreateSoundAtPosition(metalRattle, position, sfxVolume * metalRattleVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	public void PlayEatSound(Transform position)
    {
		CreateSoundAtPosition(eatSFX[UnityEngine.Random.Range(0, eatSFX.Count)], position, sfxVolume * eatVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	/// <summary>
	/// The Vector3 overload places the object once at this point and does not follow any Transform.
	/// </summary>
	public void PlayEatSound(Vector3 position)
	{
		CreateSoundAtPosition(eatSFX[UnityEngine.Random.Range(0, eatSFX.Count)], position, sfxVolume * eatVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	public void PlayMetalImpact(Transform position)
    {
		CreateSoundAtPosition(metalImpact, position, sfxVolume * metalImpactVolume, false, UnityEngine.Random.Range(0.7f, 1.3f));
	}
	public void PlayMetalImpact(Vector3 position)
	{
		CreateSoundAtPosition(metalImpact, position, sfxVolume * metalImpactVolume, false, UnityEngine.Random.Range(0.7f, 1.3f));
	}
	public void PlayForkliftDriveby(Transform position)
    {
		CreateSoundAtPosition(forkliftDriveby, position, sfxVolume * forkliftVolume, false);
	}
	public void PlayForkliftDrivebyScreech(Transform position)
    {
		CreateSoundAtPosition(forkliftScreech, position, sfxVolume * forkliftVolume, false);
	}
	/// <summary>
	/// The brain sounds use ranges up to 2, so their per-sound factor can double the sfxVolume
	/// level.
	/// </summary>
	public void PlayBrainImpact(Transform position)
    {
		CreateSoundAtPosition(brainImpact, position, sfxVolume * brainImpactVolume, false);
	}
	public void PlayBrainPickup(Transform position)
    {
		CreateSoundAtPosition(brainPickup, position, sfxVolume * brainPickupVolume, false);
	}
	public void PlayPickupSpecial(Transform position)
    {
		CreateSoundAtPosition(pickupSpecial, position, sfxVolume * pickupSpecialVolume, false);
	}
	public void PlayPickupSpecialFake3D(Transform position)
    {
		CreateSoundAtPositionFake3D(pickupSpecial, position, sfxVolume * pickupSpecialVolume, false, 1, -1, 40);
    }
	/// <summary>
	/// Plays as a loop through the positional spawner. This method does not return the object.
	/// </summary>
	public void PlayBrainEat(Transform position)
    {
		CreateSoundAtPosition(brainEat, position, sfxVolume * brainEatVolume, true);
	}
	public void PlaySwingSword(Transform position)
    {
		CreateSoundAtPosition(swingSword[UnityEngine.Random.Range(0, swingSword.Count)], position, sfxVolume * swingSwordVolume, false, UnityEngine.Random.Range(0.7f, 1.3f));
	}
	public void PlayCutGrass(Transform position)
    {
		CreateSoundAtPosition(cutGrass, position, sfxVolume * cutGrassVolume, false, UnityEngine.Random.Range(0.7f, 1.3f));
	}
	public void PlayGetRupee(Transform position)
    {
		CreateSoundAtPosition(getRupee, position, sfxVolume * getRupeeVolume, false);
	}
	public void PlayZombieReady(Transform position)
    {
		CreateSoundAtPosition(zombieReady[UnityEngine.Random.Range(0, zombieReady.Count)], position, sfxVolume * zombieReadyVolume);
	}
	public void PlayFallingSound(Transform position)
    {
		CreateSoundAtPosition(fallingSound, position, sfxVolume * fallingSoundVolume);
	}
	/// <summary>
	/// Same clip as PlayFallingSound at 0.3 of its level. With the defaults that is 2 × 0.3 × 0.3 =
	/// 0.18.
	/// </summary>
	public void PlayFallingSoundQuiet(Transform position)
	{
		CreateSoundAtPosition(fallingSound, position, sfxVolume * fallingSoundVolume * 0.3f);
	}
    public void PlayWhaleClose(Transform position)
    {
		CreateSoundAtPosition(whaleClose, position, sfxVolume * whaleCloseVolume);
	}
	public void PlayWhaleCloseAdventure(Transform position)
    {
		CreateSoundAtPositionFake3D(whaleClose, position, sfxVolume * whaleCloseVolume, false, 1, -1, 50);
    }
	/// <summary>
	/// Loops, and the object is returned so the caller keeps the only reference to the running roll
	/// sound.
	/// </summary>
	public GameObject PlayGooberRoll(Vector3 position)
    {
		return CreateSoundAtPosition(gooberRoll[UnityEngine.Random.Range(0, gooberRoll.Count)], position, sfxVolume * gooberRollVolume, true);
	}
	public void PlayWhaleOpen(Transform position)
    {
		CreateSoundAtPosition(whaleOpen[UnityEngine.Random.Range(0, whaleOpen.Count)], position, sfxVolume * whaleOpenVolume);
	}
	public void PlayWhaleOpenAdventure(Transform position)
    {
		CreateSoundAtPositionFake3D(whaleOpen[UnityEngine.Random.Range(0, whaleOpen.Count)], position, sfxVolume * whaleOpenVolume, false, 1, -1, 50);
    }
	public void PlayCrumblingBlock(Transform position)
    {
		CreateSoundAtPosition(crumblingBlock[UnityEngine.Random.Range(0, crumblingBlock.Count)], position, sfxVolume * crumblingBlockVolume, false, UnityEngine.Random.Range(0.9f, 1.1f));
	}
	/// <summary>
	/// The volume factor is drawn between volumeRange.x and volumeRange.y and then multiplied by
	/// sfxVolume. The pitch is drawn lower than for the crumbling block, between 0.4 and 0.9.
	/// </summary>
	public void PlayTotemSmash(Transform position, Vector2 volumeRange)
    {
		CreateSoundAtPosition(crumblingBlock[UnityEngine.Random.Range(0, crumblingBlock.Count)], position, sfxVolume * UnityEngine.Random.Range(volumeRange.x, volumeRange.y), false, UnityEngine.Random.Range(0.4f, 0.9f));
	}
	public void PlayBalloonPop(Transform position)
    {
		CreateSoundAtPosition(balloonPop[UnityEngine.Random.Range(0, balloonPop.Count)], position, sfxVolume * balloonPopVolume, false, UnityEngine.Random.Range(0.9f, 1.1f));
	}
	public void PlayBumperCarBump(Transform position)
    {
		CreateSoundAtPosition(bumpercarBump[UnityEngine.Random.Range(0, bumpercarBump.Count)], position, sfxVolume * bumpercarBumpVolume, false, UnityEngine.Random.Range(0.9f, 1.1f));
	}
	public void PlayActivateTile(Transform position)
    {
		CreateSoundAtPosition(activateTile, position, sfxVolume * activateTileVolume, false, UnityEngine.Random.Range(0.9f, 1.1f));
	}
	public void PlayThrowSnowball(Transform position)
    {
		CreateSoundAtPosition(throwSnowball[UnityEngine.Random.Range(0, throwSnowball.Count)], position, sfxVolume * throwSnowballVolume, false, UnityEngine.Random.Range(0.9f, 1.1f));
	}
	public void PlayThrowBomb(Transform position)
    {
		CreateSoundAtPosition(throwBomb[UnityEngine.Random.Range(0, throwBomb.Count)], position, sfxVolume * throwBombVolume, false, UnityEngine.Random.Range(0.9f, 1.1f));
	}
	public void PlayPickupWeapon(Transform position)
    {
		CreateSoundAtPosition(pickupWeapon[UnityEngine.Random.Range(0, pickupWeapon.Count)], position, sfxVolume * pickupWeaponVolume, false, UnityEngine.Random.Range(0.9f, 1.1f));
	}
	/// <summary>
	/// Starts looping at volume 0. Any audible level must be set by the caller through the returned
	/// object.
	/// </summary>
	public GameObject PlayUseFire(Transform position)
    {
		return CreateSoundAtPosition(useFire[UnityEngine.Random.Range(0, useFire.Count)], position, 0f, true);
	}
	/// <summary>
	/// The trap sounds pass no distance, so the spawner gets -1 and Fake3DVolumeControl keeps its
	/// own max distance.
	/// </summary>
	public void PlaySpikeTrap(Transform position)
    {
		CreateSoundAtPositionFake3D(spiketrap[UnityEngine.Random.Range(0, spiketrap.Count)], position, trapSFXMod * sfxVolume * spiketrapVoume);
    }
	public void PlayAxeSwing(Transform position)
    {
		CreateSoundAtPositionFake3D(axeSwing[UnityEngine.Random.Range(0, axeSwing.Count)], position, trapSFXMod * sfxVolume * axeSwingVolume);
    }
	public void PlaySpikeSpinner(Transform position)
    {
		CreateSoundAtPositionFake3D(spikeSpinner[UnityEngine.Random.Range(0, spikeSpinner.Count)], position, trapSFXMod * sfxVolume * spikeSpinnerVolume);
    }
	public void PlaySpikeSpinnerLarge(Transform position)
    {
		CreateSoundAtPositionFake3D(spikeSpinner[UnityEngine.Random.Range(0, spikeSpinner.Count)], position, trapSFXMod * sfxVolume * spikeSpinnerLargeVolume);
    }
	/// <summary>
	/// Logs the list size and the chosen index on every punch.
	/// </summary>
	public void PlayPunch(Transform position)
    {
		int randPunch = UnityEngine.Random.Range(0, punch.Count);

		Debug.Log("Count: " + punch.Count + " : " + randPunch);
		CreateSoundAtPosition(punch[randPunch], position, sfxVolume * punchVolume);
	}
	public void PlayKick(Transform position)
    {
		CreateSoundAtPosition(kick[UnityEngine.Random.Range(0, kick.Count)], position, sfxVolume * kickVolume);
	}
	/// <summary>
	/// The click is gated on _uiDelay. After a click sets it to 5, the next five Update calls count
	/// it down to 0, and only then can another click or lose-points sound play.
	/// </summary>
	public void PlayUIClick(Transform position)
	{
		if (_uiDelay > 0)
			return;
		_uiDelay = uiDelay;
		CreateSoundAtPosition(uiClick, position, sfxVolume * 0.3f * uiVolume);

		numUISounds++;

	}
	/// <summary>
	/// Plays as a one-shot on the AudioSource at the root of the main camera. With the defaults the
	/// level is 2 × 0.01 × 1 = 0.02, and nothing plays if that root has no AudioSource.
	/// </summary>
	public void PlayUIRollover(Transform position, float volMod = 1)
	{
		AudioSource aS = Camera.main.transform.root.GetComponent<AudioSource>();
		if (aS != null)
			aS.PlayOneShot(uiRollover, sfxVolume * 0.01f * uiVolume);
	}
	/// <summary>
	/// Not gated by _uiDelay. With virtual listeners on it switches to the 2D path, which uses
	/// sfxVolume × 5 instead of uiGetLosePointsVolume.
	/// </summary>
	public void PlayUIGetPoints(Transform position)
	{
		if (AudioManagerContainer.instance.useVirtualListeners == false)
			CreateSoundAtPosition(uiGetPoints, position, sfxVolume * uiGetLosePointsVolume);
		else
			PlayUIGetPoints2D(position);
	}
	/// <summary>
	/// Shares the _uiDelay gate with PlayUIClick, so a recent click suppresses this sound and this
	/// sound suppresses the next click.
	/// </summary>
	public void PlayUILosePoints(Transform position)
	{
		if (_uiDelay > 0)
			return;
		_uiDelay = uiDelay;

		if (AudioManagerContainer.instance.useVirtualListeners == false)
			CreateSoundAtPosition(uiLosePoints, position, sfxVolume * uiGetLosePointsVolume);
		else
			PlayUILosePoints2D(position);
	}

	/// <summary>
	/// A one-argument call binds to this overload, because C# prefers the candidate that needs no
	/// default filled in. It gives the same level as calling the two-argument version with 5.
	/// </summary>
	public void PlayUIGetPoints2D(Transform position)
	{
		CreateSoundAtPosition2D(uiGetPoints, position, sfxVolume * 5);
	}
	public void PlayUILosePoints2D(Transform position)
	{
		CreateSoundAtPosition2D(uiLosePoints, position, sfxVolume * 5);
	}
	public void PlayUIGetPoints2D(Transform position, float volumeMod = 5)
	{
		CreateSoundAtPosition2D(uiGetPoints, position, sfxVolume * volumeMod);
	}
	public void PlayUILosePoints2D(Transform position, float volumeMod = 5)
	{
		CreateSoundAtPosition2D(uiLosePoints, position, sfxVolume * volumeMod);
	}
	public void PlayUITimerWarning(Transform position)
	{
		CreateSoundAtPosition(uiTimerWarning, position, sfxVolume * uiTimerWarningVolume);
	}
	public void PlayImpactSound(Vector3 position, float volumeScale = 1)
	{
		// Impact throttle. The timer runs down every frame in Update, so after a quiet spell the
		// next impact plays.
		if (sillyImpactsLimitTimer > 0)
		{
			// Update uses the Chronos "Global Time" clock, so time scaling on that clock stretches
			// the throttle window.
			return;
		}
		// Re-arms the throttle for 0.1 seconds before playing, so a second impact in the same
		// frame is dropped.
		sillyImpactsLimitTimer = 0.1f;

		CreateSoundAtPosition(impactSound, position, sfxVolume * volumeScale * impactVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	/// <summary>
	/// Plays as a loop in 2D, while the second fanfare does not loop. The object is not returned
	/// from here.
	/// </summary>
	public void PlayVictoryFanfareSound(Transform position)
	{
		CreateSoundAtPosition2D(victoryFanfare, position, sfxVolume * victoryFanfareVolume, true);
	}
	public void PlayVictoryFanfareSound2(Transform position)
	{
		CreateSoundAtPosition2D(victoryFanfare2, position, sfxVolume * victoryFanfareVolume2, false);
	}
	public void PlayOpenLootBox(Transform position)
	{
		CreateSoundAtPosition2D(openLootBox, position, sfxVolume * openLootBoxVolume, false);
	}
	/// <summary>
	/// An owner of -1 skips mixer routing. Any other value indexes playerMixerGroups when useMixer
	/// is on.
	/// </summary>
	public void PlayFootstepsSound(Transform position, float volumeMultiplier = 1, int owner = -1)
	{
		CreateSoundAtPosition(footsteps[UnityEngine.Random.Range(0, footsteps.Count)], position, sfxVolume * footstepsVolume * volumeMultiplier, false, 1, owner);
	}
	/// <summary>
	/// Scaled by gameMusicVolume (default 0.1) and not by sfxVolume. The object is returned to the
	/// caller.
	/// </summary>
	public GameObject PlayReadySound(Transform position)
	{
		return CreateSoundAtPosition(gameReady[UnityEngine.Random.Range(0, gameReady.Count)], position, gameMusicVolume);
	}
	public void PlayUIWoosh(Transform position)
	{
		CreateSoundAtPosition2D(uiWoosh[UnityEngine.Random.Range(0, uiWoosh.Count)], position, sfxVolume * uiWooshVolume, false, UnityEngine.Random.Range(0.95f, 1.05f));
	}
	public void PlayShootHead(Transform position)
	{
		CreateSoundAtPosition(shootHead, position, sfxVolume * shootHeadVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	/// <summary>
	/// Logs the owner on every call. The owner selects a per-player mixer group in the spawner.
	/// </summary>
	public void PlayExplosionSound(Transform position, int owner = -1)
	{
		Debug.Log("Playing explosion sfx with owner: " + owner);
		CreateSoundAtPosition(explosion[UnityEngine.Random.Range(0, explosion.Count)], position, sfxVolume * explosionVolume, false, UnityEngine.Random.Range(0.8f, 1.1f), owner);
	}
	public void PlayExplosionSoundFake3D(Transform position)
    {
		CreateSoundAtPositionFake3D(bombExplosion[UnityEngine.Random.Range(0, bombExplosion.Count)], position, sfxVolume * bombExplosionVolume, false, UnityEngine.Random.Range(0.8f, 1.1f), -1, 50);
    }
	/// <summary>
	/// sfxIndex selects the clip directly, so it must be a valid index into houseVoice.
	/// </summary>
	public void PlayHouseVoiceFake3D(Transform position, int sfxIndex)
    {
		CreateSoundAtPositionFake3D(houseVoice[sfxIndex], position, sfxVolume * houseVoiceVolume, false, 1, -1, 70);
    }
	public void PlayGhostDieFake3D(Transform position)
    {
		CreateSoundAtPositionFake3D(ghostDie[UnityEngine.Random.Range(0, ghostDie.Count)], position, sfxVolume * ghostDieVolume, false, 1, -1, 70);
	}
	public void PlayGhostDieFingerguns(Transform position)
    {
		CreateSoundAtPosition(ghostDie[UnityEngine.Random.Range(0, ghostDie.Count)], position, sfxVolume * fingergunsGhostDieVolume);
	}
	/// <summary>
	/// A one-argument call resolves here, not to the overload with an optional owner, and forwards
	/// -1 so no mixer routing happens.
	/// </summary>
	public void PlayExplosionSound(Transform position)
	{
		PlayExplosionSound(position, -1);
	}
	public void PlaySnowballImpact(Transform position)
	{
		CreateSoundAtPositionFake3D(snowballImpact[UnityEngine.Random.Range(0, snowballImpact.Count)], position, sfxVolume * snowballImpactVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	public void PlayCollisionImpactPlastic(Transform position)
	{
		CreateSoundAtPosition(collisionImpactPlastic[UnityEngine.Random.Range(0, collisionImpactPlastic.Count)], position, sfxVolume * collisionImpactPlasticVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	public void PlayCollisionImpactPlasticFake3D(Transform position)
	{
		CreateSoundAtPositionFake3D(collisionImpactPlastic[UnityEngine.Random.Range(0, collisionImpactPlastic.Count)], position, sfxVolume * collisionImpactPlasticVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
    }
	public void PlayCollisionImpactGlass(Transform position)
	{
		CreateSoundAtPosition(collisionImpactGlass[UnityEngine.Random.Range(0, collisionImpactGlass.Count)], position, sfxVolume * collisionImpactGlassVolume, false, UnityEngine.Random.Range(0.8f, 1.1f));
	}
	public void PlayPickup(Transform position)
	{
		CreateSoundAtPosition(pickupSound, position, sfxVolume * pickupVolume, false, UnityEngine.Random.Range(0.9f, 1.05f));
	}
	public void PlayDrop(Transform position)
	{
		CreateSoundAtPosition(dropSound, position, sfxVolume * dropVolume, false, UnityEngine.Random.Range(0.9f, 1.05f));
	}
	public void PlayPoof(Transform position)
	{
		CreateSoundAtPosition(poof[UnityEngine.Random.Range(0, poof.Count)], position, sfxVolume * poofVolume, false, UnityEngine.Random.Range(0.9f, 1.05f));
	}
	public void PlayConfettiFake3D(Transform position)
    {
		CreateSoundAtPositionFake3D(poof[UnityEngine.Random.Range(0, poof.Count)], position, sfxVolume * poofVolume, false, UnityEngine.Random.Range(0.9f, 1.05f), -1, 50);
	}
	public void PlaySwingHammer(Transform position)
	{
		CreateSoundAtPosition(swingHammer[UnityEngine.Random.Range(0, swingHammer.Count)], position, sfxVolume * swingHammerVolume, false, UnityEngine.Random.Range(0.9f, 1.05f));
	}
	public void PlayGooberGlobeImpact(Vector3 position)
	{
		CreateSoundAtPosition(gooberGlobeImpact[UnityEngine.Random.Range(0, gooberGlobeImpact.Count)], position, sfxVolume * gooberGlobeImpactVolume, false, UnityEngine.Random.Range(0.9f, 1.05f));
	}
	public void PlaySplash(Transform position)
	{
		CreateSoundAtPosition(splash[UnityEngine.Random.Range(0, splash.Count)], position, sfxVolume * splashVolume, false, UnityEngine.Random.Range(0.9f, 1.05f));
	}
	public void PlaySplashFake3D(Transform position)
	{
		CreateSoundAtPositionFake3D(splash[UnityEngine.Random.Range(0, splash.Count)], position, sfxVolume * splashVolume, false, UnityEngine.Random.Range(0.9f, 1.05f), -1, 50);
    }
	/// <summary>
	/// Loops at fake-3D distance 30 and returns the AudioManagerClip component instead of the
	/// GameObject.
	/// </summary>
	public AudioManagerClip PlayEngineSFX(Transform position)
	{
		return CreateSoundAtPositionFake3D(carEngineSFX[UnityEngine.Random.Range(0, carEngineSFX.Count)], position, carEngineVolume * sfxVolume, true, 1, -1, 30).GetComponent<AudioManagerClip>();
	}
	public void PlayCarAlarm(Transform position)
    {
		CreateSoundAtPosition(carAlarm[UnityEngine.Random.Range(0, carAlarm.Count)], position, sfxVolume * carAlarmVolume, false, UnityEngine.Random.Range(0.95f, 1.05f));
	}
	public void PlayCarAlarmFake3D(Transform position)
    {
		CreateSoundAtPositionFake3D(carAlarm[UnityEngine.Random.Range(0, carAlarm.Count)], position, sfxVolume * carAlarmVolume, false, UnityEngine.Random.Range(0.95f, 1.05f), -1, 20);
	}
	public void PlayRockRumble(Transform position)
    {
		CreateSoundAtPosition(rockRumble[UnityEngine.Random.Range(0, rockRumble.Count)], position, sfxVolume * rockRumbleVolume, false, UnityEngine.Random.Range(0.9f, 1.05f));
    }
	/// <summary>
	/// Loops at three times the rumble level, with attachedTransform set, so the sound's clip
	/// component keeps a reference to the given Transform.
	/// </summary>
	public void PlayRockRumbleFake3D(Transform position)
    {
		CreateSoundAtPositionFake3D(rockRumble[UnityEngine.Random.Range(0, rockRumble.Count)], position, sfxVolume * rockRumbleVolume * 3, true, 1, -1, 60, true);
	}
	public GameObject PlayRockRumbleFake3DAdventure(Transform position)
    {
		return CreateSoundAtPositionFake3D(rockRumble[UnityEngine.Random.Range(0, rockRumble.Count)], position, sfxVolume * rockRumbleVolume * 2.5f, true, 1, -1, 60, true);
	}

	public void PlayFingergunsShoot(Transform position)
    {
		CreateSoundAtPosition(fingergunsShoot[UnityEngine.Random.Range(0, fingergunsShoot.Count)], position, sfxVolume * fingergunsShootVolume, false, UnityEngine.Random.Range(0.8f, 1.05f));
    }
	/// <summary>
	/// Always plays the first entry of placedTrophyVFX, so that list must not be empty.
	/// </summary>
	public void PlayPlacedTrophy(Transform position)
    {
		DLog.Log("PLay Placed Trophy");
		CreateSoundAtPosition2D(placedTrophyVFX[0], position, sfxVolume * placedTrophyVolume);
    }
	/// <summary>
	/// The GameMusicType value is cast to an index, so minigameVictory needs an entry for each
	/// value passed in. The same holds for minigameTie below.
	/// </summary>
	public void PlayMinigameVictory(Transform position, GameMusicType type)
	{
		DLog.Log("Play minigame victory");
		CreateSoundAtPosition2D(minigameVictory[(int)type], position, sfxVolume * minigameVictoryVolume);
	}
	public void PlayMinigameTie(Transform position, GameMusicType type)
	{
		DLog.Log("Play minigame tie");
		CreateSoundAtPosition2D(minigameTie[(int)type], position, sfxVolume * minigameTieVolume);
	}
	public void PlayDiceHit(Transform position)
    {
		CreateSoundAtPosition2D(diceHit[UnityEngine.Random.Range(0, diceHit.Count)], position, sfxVolume * diceHitVolume);
	}
	public void PlayBuyItem(Transform position)
    {
		CreateSoundAtPosition2D(buyItem[UnityEngine.Random.Range(0, buyItem.Count)], position, sfxVolume * buyItemVolume);
	}
	/// <summary>
	/// Loops in 2D and returns the object, which is the caller's handle to the rolling sound.
	/// </summary>
	public GameObject PlayDiceRoll(Transform position)
    {
		return CreateSoundAtPosition2D(diceRoll[UnityEngine.Random.Range(0, diceRoll.Count)], position, sfxVolume * diceRollVolume, true);
	}
	public void PlayBGTextPopup(Transform position)
    {
		CreateSoundAtPosition2D(bgTextPopup[UnityEngine.Random.Range(0,bgTextPopup.Count)], position, sfxVolume * bgTextPopupVolume);
	}
	/// <summary>
	/// Splits [0,1] into four quarters. A value of exactly 0.25 goes to the scream, and the scared
	/// vocal covers (0.75, 1].
	/// </summary>
	public void PlayRandomVocal(Transform position)
    {
		float rand = UnityEngine.Random.value;
		if (rand <= 0.25f)
            PlayScream(position);
		else if (rand > 0.25f && rand <= 0.5f)
			PlayLaugh(position);
		else if (rand > 0.5f && rand <= 0.75f)
			PlayDizzy(position);
		else 
			PlayScared(position);
	}

	//AUDIO UTILITY
	public void ReturnToPool(GameObject g)
    {
		// Deactivates the object, mutes the source, restores pitch 1 and disables the clip
		// component, then reparents it under the container so it leaves the scene object it was
		// attached to.
		g.SetActive(false);
		g.GetComponent<AudioSource>().enabled = false;
		g.GetComponent<AudioSource>().volume = 0;
		g.GetComponent<AudioSource>().pitch = 1;
		g.GetComponent<AudioManagerClip>().enabled = false;
		g.transform.SetParent(AudioManagerContainer.instance.gameObject.transform);
    }
	/// <summary>
	/// Builds a fresh GameObject on every call, with an AudioManagerClip and a Fake3DVolumeControl.
	/// The Fake3DVolumeControl is disabled so that only the Fake3D spawner turns it on.
	/// </summary>
	public GameObject GetObjectFromPool()
    {
		GameObject g = new GameObject("AudioManagerSound - ");
		AudioManagerClip a = g.AddComponent<AudioManagerClip>();
		Fake3DVolumeControl fv = g.AddComponent<Fake3DVolumeControl>();
		fv.enabled = false;

		g.SetActive(true);	

		return g;
	}
	/// <summary>
	/// Places a fixed-position sound. It plays fully 3D (spatialBlend 1), or flat when the
	/// container's virtual listeners are on, and uses the no-falloff curve.
	/// </summary>
	public GameObject CreateSoundAtPosition(AudioClip clip, Vector3 position, float volume = 1, bool loop = false, float pitch = 1, int owner = -1)
	{
		GameObject g = GetObjectFromPool();
		AudioManagerClip src = g.GetComponent<AudioManagerClip>();
		g.name = "AudioManagerSound - " + clip.name;
		src.source.clip = clip;
		src.source.volume = volume;
		src.source.loop = loop;
		src.source.pitch = pitch;
		src.source.spatialBlend = 1;
		g.transform.position = position;
		// Looping sounds have destroyWithTimer cleared, while one-shots keep the default set by
		// AudioManagerClip.
		if (loop)
			src.destroyWithTimer = false;
		// owner must index playerMixerGroups here, or the lookup throws before Play.
		if (useMixer && owner != -1)
			src.source.outputAudioMixerGroup = playerMixerGroups[owner];

		// This overrides the 3D blend set above, so the same call plays flat whenever virtual
		// listeners are on.
		if (AudioManagerContainer.instance.useVirtualListeners)
			src.source.spatialBlend = 0;
		// The rolloff mode and curve are set last, just before Play, so every sound from this
		// spawner uses noVolumeFalloff.
		src.source.rolloffMode = AudioRolloffMode.Custom;
		src.source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, noVolumeFalloff);
		src.source.dopplerLevel = 0;

		src.source.Play();
		return g;
	}
	/// <summary>
	/// Flat sound that records the Transform in trans but never sets the object's position. The
	/// volume set first is replaced by the splitscreen-scaled value before Play.
	/// </summary>
	public GameObject CreateSoundAtPosition2D(AudioClip clip, Transform position, float volume = 1, bool loop = false, float pitch = 1, int owner = -1)
	{
		GameObject g = GetObjectFromPool();
		AudioManagerClip src = g.GetComponent<AudioManagerClip>();
		g.name = "AudioManagerSound - " + clip.name;
		src.source.clip = clip;
		src.source.volume = volume;
		src.source.loop = loop;
		src.source.pitch = pitch;
		src.trans = position;
		if (loop)
			src.destroyWithTimer = false;
		if (useMixer && owner != -1)
			src.source.outputAudioMixerGroup = playerMixerGroups[owner];

		// The final level is volume × splitscreenSoundMultiplier. For example, a victory fanfare
		// asks for 2 × 1 and plays at 0.2 with the default 0.1.
		src.source.volume = volume * splitscreenSoundMultiplier;
		src.source.spatialBlend = 0;
		src.source.rolloffMode = AudioRolloffMode.Custom;
		src.source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, volumeFalloff);
		src.source.dopplerLevel = 0;

		src.source.Play();
		return g;
	}
	/// <summary>
	/// Fake-3D sound: the source plays flat at volume 0, and the requested volume and distance go
	/// to the Fake3DVolumeControl. owner is accepted but not used for mixer routing here.
	/// </summary>
	public GameObject CreateSoundAtPositionFake3D(AudioClip clip, Transform position, float volume = 1, bool loop = false, float pitch = 1, int owner = -1, float fake3DMaxDistance = -1, bool attachedTransform = false)
    {
		GameObject g = GetObjectFromPool();
		AudioManagerClip src = g.GetComponent<AudioManagerClip>();
		g.name = "AudioManagerSound - " + clip.name;
		src.source.clip = clip;
		// The source starts silent. The target level is stored on the Fake3DVolumeControl below.
		src.source.volume = 0;
		src.source.loop = loop;
		src.source.pitch = pitch;
		// Only with attachedTransform is the Transform recorded. Otherwise the object stays where
		// it was spawned.
		if (attachedTransform)
			src.trans = position;
		// Copies the position once at spawn time, so a null Transform throws here.
		g.transform.position = position.position;

		Fake3DVolumeControl fv = g.GetComponent<Fake3DVolumeControl>();
		fv.volume = volume;
		fv.enabled = true;
		// -1 means keep the control's own max distance. Any other value, such as 50 from the
		// splash helper, replaces it.
		if (fake3DMaxDistance == -1)
			fv.overrideFake3DMaxDistance = false;
		else
        {
			fv.overrideFake3DMaxDistance = true;
			fv.fake3DMaxDistance = fake3DMaxDistance;
		}
		// Setup runs after volume and distance are assigned and before Play, so it sees the final
		// settings.
		fv.Setup();


		if (loop)
			src.destroyWithTimer = false;

		src.source.spatialBlend = 0;
		src.source.rolloffMode = AudioRolloffMode.Custom;
		src.source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, volumeFalloff);
		src.source.dopplerLevel = 0;

		src.source.Play();
		return g;

	}
	
	/// <summary>
	/// Positional sound that records the Transform in trans and does not set the object's own
	/// position. The blend, mixer and curve rules are the same as in the Vector3 overload.
	/// </summary>
	public GameObject CreateSoundAtPosition(AudioClip clip, Transform position, float volume = 1, bool loop = false, float pitch = 1, int owner = -1)
	{
		GameObject g = GetObjectFromPool();
		AudioManagerClip src = g.GetComponent<AudioManagerClip>();
		g.name = "AudioManagerSound - " + clip.name;
		src.source.clip = clip;
		src.source.volume = volume;
		src.source.loop = loop;
		src.source.pitch = pitch;
		src.trans = position;
		src.source.spatialBlend = 1;
		if (loop)
			src.destroyWithTimer = false;
		if (useMixer && owner != -1)
			src.source.outputAudioMixerGroup = playerMixerGroups[owner];

		if (AudioManagerContainer.instance.useVirtualListeners)
			src.source.spatialBlend = 0;
		src.source.rolloffMode = AudioRolloffMode.Custom;
		src.source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, noVolumeFalloff);
		src.source.dopplerLevel = 0;

		src.source.Play();
		return g;
	}


	/// <summary>
	/// Builds a music object that is never timer-destroyed, with pitch 1, flat output, and volume ×
	/// gameMusicVolumeScale. For example, 0.1 becomes 0.1 at the default scale of 1. It returns the
	/// clip component rather than the GameObject.
	/// </summary>
	public AudioManagerClip CreateMusic(AudioClip clip, float volume, bool loop = false)
	{
		GameObject g = GetObjectFromPool();
		AudioManagerClip src = g.GetComponent<AudioManagerClip>();
		g.name = "AudioManagerSound - " + clip.name;
		src.destroyWithTimer = false;
		src.source.clip = clip;
		src.source.volume = volume * gameMusicVolumeScale;
		src.source.loop = loop;
		src.source.pitch = 1;
		// Ties the music object to the container's Transform instead of any scene position.
		src.trans = AudioManagerContainer.instance.transform;
		src.source.spatialBlend = 0;
		src.source.rolloffMode = AudioRolloffMode.Custom;
		src.source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, noVolumeFalloff);
		src.source.dopplerLevel = 0;

		src.source.Play();
		return src;
	}
}
