/*
 * Runs a target-painting minigame in which players hit targets to recolor them, and each frame
 * every player's score is recounted from the targets currently showing that player's color.
 * Collision and trigger callbacks, selected by their id string, handle coloring, forced ragdolls,
 * respawns and AI jumps. The game ends once gameTime passes timeLimit while no level is loading.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager_TargetThwack : GameManagerBase
{
    public GameObject sphereMarker;
    
    public float allDeadTimer = 2f;
    
    public List<float> playerDeathTimes = new List<float> { 0, 0, 0, 0 };
    /// <summary>
    /// Counted down each frame by the Global Time clock.
    /// </summary>
    public float startupDelay = 4f;

    public List<Transform> targets = new List<Transform>();

    public override void Awake()
    {
        base.Awake();

        AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        startupDelay -= Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;

        for (int i=0; i<4; i++)
        {
            // Scores are rebuilt from scratch each frame, so a target repainted by another player
            // moves its points immediately.
            scores[i] = 0;
            for (int j=0; j<targets.Count; j++)
            {
                // A target counts for a player only when its renderer color exactly equals that
                // player's color.
                if(targets[j].gameObject.GetComponent<TargetVFX>().r.material.color == PlayerManager.instance.players[i].playerColor)
                {
                    // Each owned target is worth 3000 divided by the number of targets, capped at
                    // 1000. With 6 targets each is worth 500, so two targets reach the 1000 total
                    // cap.
                    scores[i] += (int)Mathf.Min((1000f/targets.Count) * 3f, 1000f);
                    // A total above 1000 is held at 1000.
                    if (scores[i] > 1000)
                    {
                        scores[i] = 1000;
                    }
                }
            }
        }

        if (gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel)
        {

            GameOver(CalculateScores());
        }
    }

    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1f - (time / timeLimit));
    }

    public override void SetMusicTimescale()
    {
        //Pitch shift the music up as we progress through the game:
        AudioManager.instance.SetMusicSpeed(1f + (gameTime / timeLimit) * 0.5f);
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        PhysicalCharacterController controller = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();
        // A get-up delay of 1000 seconds effectively keeps a ragdolled player down for the rest of
        // the round.
        controller.ragdollingGetUpDelay = 1000f;
        controller.dissolveStartTime = 0.0f;
        controller.dissolveSpeed = 0.5f;
        controller.playHeadImpactSound = true;

        if(PlayerManager.instance.players[i].isAI)
        {
            // Each AI follows one target picked at random at setup, which requires targets to be
            // non-empty.
            PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<ControllerAI>().followThis = targets[Random.Range(0, targets.Count)];
        }
    }


    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);

        // Paints the hit object in the color of the character that hit it, makes it glow and plays
        // an impact sound.
        if (id == "Color" && other.gameObject.transform.root.gameObject.GetComponent<Character>() != null) //if a player hits the object change its color to their color
        {
            gameObject.GetComponent<Renderer>().material.color = other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<CharacterModel>().characterColor;
            gameObject.GetComponent<TargetVFX>().Glow();

            AudioManager.instance.PlaySillyImpactSound(base.gameObject.transform);
        }
    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);

        // Ragdoll triggers act on the body carrying the controller, while Respawn and AIJump look
        // up the Character on the root object.
        if(id == "Ragdoll" && other.gameObject.GetComponent<PhysicalCharacterController>() != null)
        {
            other.gameObject.GetComponent<PhysicalCharacterController>().EnterRagdoll();
        }

        if (id == "Respawn" && other.gameObject.transform.root.gameObject.GetComponent<Character>() != null) //if the enemy touches this object they respawn
        {
            other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().Die(DeathType.NONE, 0f, 0f, 0f);
        }

        if (id == "AIJump" && other.gameObject.transform.root.gameObject.GetComponent<Character>() != null
            && other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>() != null) //if it's an AI, it will jump
        {
            // Sets useJump on the AI controller, so only AI characters jump here.
            other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>().useJump = true;
        }
    }
}
