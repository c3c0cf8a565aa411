/*
 * Runs a networked four-player eating race. The server sends a random seed, and every peer builds
 * the same 200-character button string from it. Each local player confirms, and AllReady holds the
 * start until every active slot has answered. Once a player's food has glided into their hands,
 * Update deals that player the next block of five buttons. Local presses, from sticks or the AI,
 * are sent as events. ReceivedEatingInput is the only place that scores those presses and advances
 * progress, so all peers apply the same events to the same shared per-slot lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Bolt;
using BehaviorDesigner;

public class GameManager_FoodRace : GameManagerBase
{
    public GameObject foodPrefab;

    public char[] inputSequence;
    public List<string> playerOneSequence;
    public List<string> playerTwoSequence;
    public List<string> playerThreeSequence;
    public List<string> playerFourSequence;
    private bool toggledIntros;
    private bool shownFirst;
    public bool sequenceSet;
    public bool sentSeed;

    /// <summary>
    /// Every per-player list here is indexed by online slot 0 to 3, so each needs at least four
    /// entries; the ones built here start with exactly four.
    /// </summary>
    public List<NetworkedGooberEatingController> controllers = new List<NetworkedGooberEatingController> { null, null, null, null };
    public string input = string.Empty;
    public int length = 200;
    public List<string> possibleCharacters = new List<string> { "A", "B", "X", "Y" };
    /// <summary>
    /// Index of the five-character block a player is on. Block n covers inputSequence[n*5] to
    /// [n*5+4], so with length 200 a player can finish at most 40 blocks.
    /// </summary>
    public List<int> sequencePos = new List<int> { 0, 0, 0, 0 };
    /// <summary>
    /// Index of the next button to press within the current block, from 0 to 5; reaching 5
    /// completes the block.
    /// </summary>
    public List<int> currentPosInSequence = new List<int> { 0, 0, 0, 0 };
    public List<EatingAnimationCallbacks> cb = new List<EatingAnimationCallbacks> { null, null, null, null };
    public List<GameObject> currentFood = new List<GameObject> { null, null, null, null };
    public List<float> lerpTime = new List<float> { 0, 0, 0, 0 };

    public List<Transform> foodSpawns = new List<Transform>();
    public List<ButtonComboUI> buttonUis = new List<ButtonComboUI>();
    public List<ParticleSystem> particles = new List<ParticleSystem>();

    public List<bool> ready = new List<bool> { false, false, false, false };

    public List<float> aiTimers = new List<float> { 0, 0, 0, 0 };
    public Vector2 aiTimerRange;

    private Chronos.Clock clock;

    /// <summary>
    /// A slot stays true until ReceivedConfirmationEvent clears it for that slot.
    /// </summary>
    public List<bool> waitingForResponse = new List<bool> { true, true, true, true };

    public int seed = -1;

    /// <summary>
    /// Last stick direction per human player: -1 is neutral, 0 left, 1 up, 2 right and 3 down. Only
    /// a change of this value produces a press.
    /// </summary>
    public List<int> localDirections = new List<int> { -1, -1, -1, -1 };

    /// <summary>
    /// Static, so it keeps counting across instances of this manager for the life of the process.
    /// </summary>
    public static int numsPlayed = 0;

    public override void Awake()
    {
        base.Awake();
        // Hands AllReady to the base class as the condition it checks.
        condition = AllReady;
        ++numsPlayed;
    }

    public bool AllReady()
    {
        for (int j = 0; j < waitingForResponse.Count; j++)
        {
        }
        // Only slots below totalPlayers matter. For example, with totalPlayers 2 and waiting
        // {false, true, true, true}, slot 1 is still waiting, so this returns false; slots 2 and 3
        // are ignored.
        for (int i = 0; i < waitingForResponse.Count; i++)
        {
            if (waitingForResponse[i] && i < PlayerManager.instance.totalPlayers)
            {
                return false;
            }
        }
        return true;
    }

    public override void Start()
    {
        base.Start();
        // Gives each AI a random first delay inside aiTimerRange so the AIs do not all press on
        // the same frame.
        for (int i = 0; i < aiTimers.Count; ++i)
        {
            aiTimers[i] = UnityEngine.Random.Range(aiTimerRange.x, aiTimerRange.y);
        }
        for (int i = 0; i < currentFood.Count; ++i)
        {
            // The currentFood and foodSpawns entries must already be assigned, since the list
            // starts with nulls and nothing here fills it.
            currentFood[i].transform.position = foodSpawns[i].transform.position;
        }
        // Update reads clock.deltaTime, so Start must have run before the first Update.
        clock = Chronos.Timekeeper.instance.Clock("Global Time");
    }

    /// <summary>
    /// Seeding System.Random makes the sequence deterministic: every peer that gets the same seed
    /// builds the same 200 characters from possibleCharacters.
    /// </summary>
    public void ReceivedRandomSeed(int seed)
    {
        this.seed = seed;
        System.Random rand = new System.Random(seed);
        string s = string.Empty;
        for (int j = 0; j < length; ++j)
        {
            string c = GetRandomCharacter(rand);
            s = s + c;
        }
        inputSequence = s.ToCharArray();
        // One confirmation goes out per local slot; the matching ReceivedConfirmationEvent calls
        // clear the waiting flags that AllReady checks.
        for (int j = 0; j < 4; ++j)
        {
            if (PlayerManager.instance.players[j].isLocal)
            {
                Game_ConfirmationEvent ev = Game_ConfirmationEvent.Create();
                ev.onlineIndex = j;
                ev.Send();
            }
        }
    }

    public void ReceivedConfirmationEvent(int onlineIndex)
    {
        waitingForResponse[onlineIndex] = false;
    }

    public string GetRandomCharacter(System.Random r)
    {
        // Next's upper bound is exclusive, so any of the four entries can be picked.
        int i = r.Next(0, possibleCharacters.Count);
        return possibleCharacters[i];
    }

    public override void Update()
    {
        // sentSeed makes the server send the seed once, and only after every player has attached.
        if ((numAttached == PlayerManager.instance.allPlayers && !sentSeed))
        {
            if (BoltNetwork.isServer)
            {
                sentSeed = true;
                Game_SendRandomSeed ev = Game_SendRandomSeed.Create();
                // The seed falls in the range 0 to 254.
                ev.seed = new System.Random().Next(255);
                ev.Send();
            }
        }
        base.Update();
        float d = clock.deltaTime;
        for (int i = 0; i < 4; ++i)
        {
            // cb[i] is set by PickupItem. From then on the food's physics is switched off and it
            // is pulled toward the hold point.
            if (cb[i] != null)
            {
                Rigidbody r = currentFood[i].gameObject.GetComponent<Rigidbody>();
                r.isKinematic = true;
                r.useGravity = false;
                r.detectCollisions = false;
                // Lerping from the current position with a growing t eases the food in. At 1.4 per
                // second, t reaches 1 after about 0.71 s.
                lerpTime[i] += d * 1.4f;
                currentFood[i].gameObject.transform.position = Vector3.Lerp(currentFood[i].gameObject.transform.position, cb[i].objectHoldPosition.position, lerpTime[i]);
                // cb[i] is never cleared, so ready[i] is set again on every frame while lerpTime
                // stays at or above 1. ReceivedEatingInput resets lerpTime to 0 after each
                // finished block.
                if (lerpTime[i] >= 1)
                {
                    ready[i] = true;
                }
            }
            // With aiSettings 0, AI players' food is hidden on every frame.
            if (OptionsManager.instance.aiSettings == 0)
            {
                if (PlayerManager.instance.players[i].isAI)
                {
                    currentFood[i].gameObject.SetActive(false);
                }
            }
        }
        if (!gameStarted)
            return;
        // Fires the IntroDone trigger once, on the first frame after the game has started.
        if (!toggledIntros)
        {
            toggledIntros = true;
            for (int i = 0; i < controllers.Count; ++i)
            {
                if (controllers[i] != null)
                {
                    controllers[i].anim.SetTrigger("IntroDone");
                }
            }
        }
        for (int i = 0; i < 4; ++i)
        {
            // Hands out a block only when the food has arrived and the player's list is empty. The
            // list is empty at the start or right after ReceivedEatingInput replaces it. Example:
            // sequencePos 2 gives p = 10, so characters 10 to 14 are shown.
            if (ready[i])
            {
                ready[i] = false;
                if (i == 0)
                {
                    if (playerOneSequence.Count == 0)
                    {
                        string seq = string.Empty;
                        for (int j = 0; j < 5; ++j)
                        {
                            int p = sequencePos[i] * 5;
                            seq += inputSequence[p + j];
                        }
                        buttonUis[i].SetCharacters(seq);
                        char[] c = seq.ToCharArray();
                        for (int k = 0; k < c.Length; ++k)
                        {
                            playerOneSequence.Add(c[k].ToString());
                        }
                    }
                }
                else if (i == 1)
                {
                    if (playerTwoSequence.Count == 0)
                    {
                        string seq = string.Empty;
                        for (int j = 0; j < 5; ++j)
                        {
                            int p = sequencePos[i] * 5;
                            seq += inputSequence[p + j];
                        }
                        buttonUis[i].SetCharacters(seq);
                        char[] c = seq.ToCharArray();
                        for (int k = 0; k < c.Length; ++k)
                        {
                            playerTwoSequence.Add(c[k].ToString());
                        }
                    }
                }
                else if (i == 2)
                {
                    if (playerThreeSequence.Count == 0)
                    {
                        string seq = string.Empty;
                        for (int j = 0; j < 5; ++j)
                        {
                            int p = sequencePos[i] * 5;
                            seq += inputSequence[p + j];
                        }
                        buttonUis[i].SetCharacters(seq);
                        char[] c = seq.ToCharArray();
                        for (int k = 0; k < c.Length; ++k)
                        {
                            playerThreeSequence.Add(c[k].ToString());
                        }
                    }
                }
                else if (i == 3)
                {
                    if (playerFourSequence.Count == 0)
                    {
                        string seq = string.Empty;
                        for (int j = 0; j < 5; ++j)
                        {
                            int p = sequencePos[i] * 5;
                            seq += inputSequence[p + j];
                        }
                        buttonUis[i].SetCharacters(seq);
                        char[] c = seq.ToCharArray();
                        for (int k = 0; k < c.Length; ++k)
                        {
                            playerFourSequence.Add(c[k].ToString());
                        }
                    }
                }
            }
        }
        for (int i = 0; i < 4; ++i)
        {
            // Only local players produce input here; remote players' presses arrive through
            // ReceivedEatingInput events.
            if (PlayerManager.instance.players[i].isLocal)
            {
                string buttonPressed = string.Empty;
                if (PlayerManager.instance.players[i].isAI)
                {
                    // The AI countdown freezes once time is up.
                    if (gameTime < timeLimit)
                        aiTimers[i] -= d;
                    if (aiTimers[i] <= 0)
                    {
                        // GetAICurve scales the next delay. In 5% of expirations no press is made,
                        // so the AI only loses time and never presses a wrong button.
                        aiTimers[i] = (UnityEngine.Random.Range(aiTimerRange.x, aiTimerRange.y) * GetAICurve(i));
                        if (UnityEngine.Random.value > 0.05f)
                        {
                            if (i == 0 && playerOneSequence.Count != 0)
                            {
                                buttonPressed = playerOneSequence[currentPosInSequence[i]];
                            }
                            if (i == 1 && playerTwoSequence.Count != 0)
                            {
                                buttonPressed = playerTwoSequence[currentPosInSequence[i]];
                            }
                            if (i == 2 && playerThreeSequence.Count != 0)
                            {
                                buttonPressed = playerThreeSequence[currentPosInSequence[i]];
                            }
                            if (i == 3 && playerFourSequence.Count != 0)
                            {
                                buttonPressed = playerFourSequence[currentPosInSequence[i]];
                            }
                        }
                    }
                }
                else
                {
                    // The left stick is read through the player's local index, converted from the
                    // online slot.
                    float x = ControllerInput.instance.GetAxis("Left Stick X", PlayerManager.instance.GetLocalFromOnline(i));
                    float y = ControllerInput.instance.GetAxis("Left Stick Y", PlayerManager.instance.GetLocalFromOnline(i));
                    bool switchedDirections = false;
                    // Dead zone of 0.2 on both axes. The dominant axis picks the direction.
                    // Example: x -0.8, y 0.1 gives left, which maps to "X".
                    if (Mathf.Abs(x) < 0.2f && Mathf.Abs(y) < 0.2f)
                    {
                        if (localDirections[i] != -1)
                        {
                            localDirections[i] = -1;
                            switchedDirections = true;
                        }
                    }
                    else if (Mathf.Abs(x) > Mathf.Abs(y))
                    {
                        // Past the dead-zone check with |x| > |y|, |x| is at least 0.2, so x < 0.2
                        // here means the stick is pushed left.
                        if (x < 0.2f)
                        {
                            if (localDirections[i] != 0)
                            {
                                localDirections[i] = 0;
                                switchedDirections = true;
                            }
                        }
                        else if (x > 0.2f)
                        {
                            if (localDirections[i] != 2)
                            {
                                localDirections[i] = 2;
                                switchedDirections = true;
                            }
                        }
                        else
                        {
                            if (localDirections[i] != -1)
                            {
                                localDirections[i] = -1;
                                switchedDirections = true;
                            }
                        }
                    }
                    else
                    {
                        if (y > 0.2f)
                        {
                            if (localDirections[i] != 1)
                            {
                                localDirections[i] = 1;
                                switchedDirections = true;
                            }
                        }
                        else if (y < 0.2f)
                        {
                            if (localDirections[i] != 3)
                            {
                                localDirections[i] = 3;
                                switchedDirections = true;
                            }
                        }
                        else
                        {
                            if (localDirections[i] != -1)
                            {
                                localDirections[i] = -1;
                                switchedDirections = true;
                            }
                        }
                    }
                    // A press is produced only on the frame the direction changes. Holding the
                    // stick does not repeat, so a doubled button needs a return to neutral in
                    // between.
                    if (switchedDirections)
                    {
                        if (localDirections[i] == -1)
                        {
                            buttonPressed = string.Empty;
                        }
                        if (localDirections[i] == 0)
                        {
                            buttonPressed = "X";
                        }
                        if (localDirections[i] == 1)
                        {
                            buttonPressed = "Y";
                        }
                        if (localDirections[i] == 2)
                        {
                            buttonPressed = "B";
                        }
                        if (localDirections[i] == 3)
                        {
                            buttonPressed = "A";
                        }
                    }
                }
                // The button string is turned into an index for the network event: A 0, B 1, X 2,
                // Y 3. ReceivedEatingInput maps the index back the same way.
                if (buttonPressed != string.Empty)
                {
                    Game_EatingInput ev = Game_EatingInput.Create();
                    ev.onlineIndex = i;
                    switch (buttonPressed)
                    {
                        case "A":
                            ev.input = 0;
                            break;
                        case "B":
                            ev.input = 1;
                            break;
                        case "X":
                            ev.input = 2;
                            break;
                        case "Y":
                            ev.input = 3;
                            break;
                    }
                    ev.Send();
                }
            }
        }
        // Buttons before the current position are darkened. While a player has no block, meaning
        // their food is still on its way, all of that player's buttons are darkened.
        for (int i = 0; i < controllers.Count; ++i)
        {
            for (int j = 0; j < buttonUis[i].characters.Count; ++j)
            {
                if (buttonUis[i].characters[j] == null)
                    continue;
                ControllerButton cb = buttonUis[i].characters[j].GetComponent<ControllerButton>();
                if (i == 0)
                {
                    if (playerOneSequence.Count == 0)
                    {
                        cb.Tint(Color.black, 0.5f);
                    }
                    else
                    {
                        if (j < currentPosInSequence[i])
                        {
                            cb.Tint(Color.black, 0.5f);
                        }
                        else
                        {
                            cb.ResetTint();
                        }
                    }
                }
                if (i == 1)
                {
                    if (playerTwoSequence.Count == 0)
                    {
                        cb.Tint(Color.black, 0.5f);
                    }
                    else
                    {
                        if (j < currentPosInSequence[i])
                        {
                            cb.Tint(Color.black, 0.5f);
                        }
                        else
                        {
                            cb.ResetTint();
                        }
                    }
                }
                if (i == 2)
                {
                    if (playerThreeSequence.Count == 0)
                    {
                        cb.Tint(Color.black, 0.5f);
                    }
                    else
                    {
                        if (j < currentPosInSequence[i])
                        {
                            cb.Tint(Color.black, 0.5f);
                        }
                        else
                        {
                            cb.ResetTint();
                        }
                    }
                }
                if (i == 3)
                {
                    if (playerFourSequence.Count == 0)
                    {
                        cb.Tint(Color.black, 0.5f);
                    }
                    else
                    {
                        if (j < currentPosInSequence[i])
                        {
                            cb.Tint(Color.black, 0.5f);
                        }
                        else
                        {
                            cb.ResetTint();
                        }
                    }
                }
            }
        }
        UpdateScores();
        // Checked on every frame once the elapsed game time is past timeLimit.
        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
        }
    }

    /// <summary>
    /// Applied on every peer for every player's press, so scores and progress stay in step across
    /// the network.
    /// </summary>
    public void ReceivedEatingInput(int onlineIndex, int buttonIndex)
    {
        // Presses that arrive after the time limit are ignored.
        if (gameTime > timeLimit)
            return;
        string str = string.Empty;
        switch (buttonIndex)
        {
            case 0:
                str = "A";
                break;
            case 1:
                str = "B";
                break;
            case 2:
                str = "X";
                break;
            case 3:
                str = "Y";
                break;
        }
        int i = onlineIndex;
        // A wrong button costs 25 points and restarts the block from its first button; a finished
        // block earns 50.
        float failPoints = 25;
        float progressPoints = 50;
        if (i == 0)
        {
            if (playerOneSequence.Count != 0)
            {
                if (str == playerOneSequence[currentPosInSequence[i]])
                {
                    particles[0].Emit(20);
                    AudioManager.instance.PlayEatSound(particles[0].transform);
                    // The food shrinks as the player eats: at position 0 the scale is 1.0, at 1 it
                    // is 0.8, and at 4 it is 0.2, before the position moves on to 5.
                    float s = 1f - (currentPosInSequence[i] / 5f);
                    currentFood[i].transform.localScale = new Vector3(s, s, s);
                    currentPosInSequence[i]++;
                }
                else
                {
                    // An unknown buttonIndex leaves str empty, so it neither scores nor penalises.
                    if (str != string.Empty)
                    {
                        currentFood[i].transform.localScale = Vector3.one;
                        currentPosInSequence[i] = 0;
                        scoresText.CreatePopupBad("-" + failPoints.ToString(), scoresText.text[i].transform.position, canvas.transform, PlayerManager.instance.players[i].playerColor, true);
                        scores[i] -= (int)failPoints;
                    }
                }
            }
        }
        else if (i == 1)
        {
            if (playerTwoSequence.Count != 0)
            {
                if (str == playerTwoSequence[currentPosInSequence[i]])
                {
                    particles[1].Emit(20);
                    AudioManager.instance.PlayEatSound(particles[1].transform);
                    float s = 1f - (currentPosInSequence[i] / 5f);
                    currentFood[i].transform.localScale = new Vector3(s, s, s);
                    currentPosInSequence[i]++;
                }
                else
                {
                    if (str != string.Empty)
                    {
                        currentFood[i].transform.localScale = Vector3.one;
                        currentPosInSequence[i] = 0;
                        scoresText.CreatePopupBad("-" + failPoints.ToString(), scoresText.text[i].transform.position, canvas.transform, PlayerManager.instance.players[i].playerColor, true);
                        scores[i] -= (int)failPoints;
                    }
                }
            }
        }
        else if (i == 2)
        {
            if (playerThreeSequence.Count != 0)
            {
                if (str == playerThreeSequence[currentPosInSequence[i]])
                {
                    particles[2].Emit(20);
                    AudioManager.instance.PlayEatSound(particles[2].transform);
                    float s = 1f - (currentPosInSequence[i] / 5f);
                    currentFood[i].transform.localScale = new Vector3(s, s, s);
                    currentPosInSequence[i]++;
                }
                else
                {
                    if (str != string.Empty)
                    {
                        currentFood[i].transform.localScale = Vector3.one;
                        currentPosInSequence[i] = 0;
                        scoresText.CreatePopupBad("-" + failPoints.ToString(), scoresText.text[i].transform.position, canvas.transform, PlayerManager.instance.players[i].playerColor, true);
                        scores[i] -= (int)failPoints;
                    }
                }
            }
        }
        else if (i == 3)
        {
            if (playerFourSequence.Count != 0)
            {
                if (str == playerFourSequence[currentPosInSequence[i]])
                {
                    particles[3].Emit(20);
                    AudioManager.instance.PlayEatSound(particles[3].transform);
                    float s = 1f - (currentPosInSequence[i] / 5f);
                    currentFood[i].transform.localScale = new Vector3(s, s, s);
                    currentPosInSequence[i]++;
                }
                else
                {
                    if (str != string.Empty)
                    {
                        currentFood[i].transform.localScale = Vector3.one;
                        currentPosInSequence[i] = 0;
                        scoresText.CreatePopupBad("-" + failPoints.ToString(), scoresText.text[i].transform.position, canvas.transform, PlayerManager.instance.players[i].playerColor, true);
                        scores[i] -= (int)failPoints;
                    }
                }
            }
        }
        // Finishing a block moves the player to the next one. An empty list lets Update deal the
        // next five buttons once the respawned food has glided back, since lerpTime restarts at 0.
        // The Rigidbody is re-enabled so the new food falls from its spawn.
        if (currentPosInSequence[i] >= 5)
        {
            currentPosInSequence[i] = 0;
            sequencePos[i]++;
            if (i == 0)
            {
                playerOneSequence = new List<string>();
            }
            if (i == 1)
            {
                playerTwoSequence = new List<string>();
            }
            if (i == 2)
            {
                playerThreeSequence = new List<string>();
            }
            if (i == 3)
            {
                playerFourSequence = new List<string>();
            }
            lerpTime[i] = 0;
            controllers[i].anim.SetTrigger("DoneEating");
            currentFood[i].transform.position = foodSpawns[i].transform.position;
            Rigidbody r = currentFood[i].GetComponent<Rigidbody>();
            r.isKinematic = false;
            r.useGravity = true;
            r.detectCollisions = true;
            currentFood[i].transform.localScale = Vector3.one;
            currentFood[i].GetComponent<RandomizeVisibleChildren>().ChangeVisibleChild();
            scores[i] += (int)progressPoints;
            scoresText.CreatePopup(progressPoints.ToString(), scoresText.text[i].transform.position, canvas.transform, PlayerManager.instance.players[i].playerColor, true, 1f);
        }
    }

    /// <summary>
    /// Only the first binding per player is kept; later calls are ignored while one is set.
    /// </summary>
    public void PickupItem(int playerNum, EatingAnimationCallbacks anim)
    {
        if (cb[playerNum] == null)
        {
            cb[playerNum] = anim;
        }
    }

    /// <summary>
    /// Counts only slots whose controller is set and which are neither dead nor ragdolling; returns
    /// -1 when there are none.
    /// </summary>
    public int GetRandomAlivePlayer()
    {
        List<int> alivePlayers = new List<int>();
        for (int i = 0; i < 4; ++i)
        {
            if (controllers[i] != null && !controllers[i].dead && !controllers[i].ragdolling)
            {
                alivePlayers.Add(i);
            }
        }
        if (alivePlayers.Count == 0)
            return -1;
        return alivePlayers[UnityEngine.Random.Range(0, alivePlayers.Count)];
    }

    /// <summary>
    /// Shows the time left, floored at 0, and fills the clock with the remaining fraction. Example:
    /// with timeLimit 60 and time 15, it shows 45 and the fill is 0.75.
    /// </summary>
    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    public List<int> CalculateScores()
    {
        // Returns the shared scores list itself, so changing the result changes the scores.
        return scores;
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);
    }

    public override void ProcessTriggerStay(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerStay(caller, other, id);
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);
        // Stores the controller so Update and ReceivedEatingInput can fire its animation triggers.
        NetworkedGooberEatingController c = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberEatingController>();

        c.model.doRandomExpressions = false;
        c.model.SetFaceAnimation(10);
        controllers[i] = c;

    }
}
