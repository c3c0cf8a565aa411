/*
 * Drives the score screen shown between games. Start records each player's gain since the last
 * screen and flags the humans with the smallest gain for hydration mode. Update first waits out
 * waitTimer, then counts displayed scores up one player at a time. In hydration mode it runs the
 * drinking prompts next, and then either celebrates a sole winner or runs the hold-to-ready flow
 * that loads the next game. SetupPlayer stores each character in controllers; Start and Update
 * treat a null slot as an absent player. LateUpdate keeps a chosen winner dancing.
 */
using BehaviorDesigner.Runtime.Tasks.Unity.UnityGameObject;
using Chronos;
using RootMotion.FinalIK;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameManager_ScoreScene : GameManagerBase
{
	private bool started;

	/// <summary>
	/// One flag per slot. Start sets AI slots to true, a human sets theirs by holding A for
	/// readyThreshold seconds, and pressing B clears it.
	/// </summary>
	public List<bool> ready = new List<bool>() { false, false, false, false };
	/// <summary>
	/// Seconds A has been held without a break; releasing A resets it to zero.
	/// </summary>
	public List<float> readyTimer = new List<float>() { 0, 0, 0, 0 };
	public float readyThreshold = 0.5f;
	public List<TextMeshProUGUI> winsText = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> readyTexts = new List<TextMeshProUGUI>();
	public float transitionDelay = 3.0f;
	/// <summary>
	/// Reset to transitionDelay on any frame where a slot is not ready, and counted down on the
	/// others.
	/// </summary>
	public float _transitionDelay;

	public float _hatDelay = 0.26f;
	public bool setHats;

	public GameRulesController gameRules;
	public bool forcedGameRules;
	public MovementSequencer pressReady;
	public bool pressReadyDone;


	public int updateScorePerTick = 300;
	public List<PointsPodium> podiums = new List<PointsPodium>();

	public float distanceFromFace;
	public float lerpSpeed;

	public MovementSequencer winnerText;
	public bool startedWinnerText;
	public TextMeshProUGUI winnerNameText;

	public bool playedWinMusic;
	public GameObject lights;
	public GameObject partyLights;

	/// <summary>
	/// Seconds during which Update only counts down and returns, so no scoring, drinking or ready
	/// input happens yet.
	/// </summary>
	public float waitTimer = 3;

	/// <summary>
	/// Stays -1 until Update finds a sole winner; LateUpdate checks it.
	/// </summary>
	public int winner = -1;

	/// <summary>
	/// Shared progress from 0 to 1 for the score count, gaining scoreLerpSpeed per second. At 0.5,
	/// each player's count takes about 2 s, and it resets to 0 so the next player starts fresh.
	/// </summary>
	public float scoreLerp;
	public float scoreLerpSpeed = 0.5f;
	/// <summary>
	/// Displayed scores captured in Start, used as the fixed start point of each count.
	/// </summary>
	public List<int> displayedScores = new List<int>() { 0, 0, 0, 0 };

	/// <summary>
	/// True when all humans with a controller share the smallest gain and there is more than one of
	/// them; it selects the group drinking popup.
	/// </summary>
	public bool allDrink;
	public List<bool> doDrink = new List<bool>() { false, false, false, false };
	public GameObject drinkPrefab;
	GameObject _drinkPrefab;
	public GameObject drinkAllPrefab;
	GameObject _drinkAllPrefab;

	public List<PhysicalCharacterController> controllers = new List<PhysicalCharacterController>() { null, null, null, null };
	/// <summary>
	/// True until the drinking animation has been started for that slot, so the trigger fires only
	/// once.
	/// </summary>
	public List<bool> drinkingAnim = new List<bool>() { true, true, true, true };

	/// <summary>
	/// Camera rig root position taken in Start; the camera eases back here after individual
	/// drinking.
	/// </summary>
	Vector3 cameraPos;
	public GameObject tiebreaker;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		cameraPos = Camera.main.transform.root.position;

		// AI slots start ready, so only humans have to confirm.
		for (int i = 0; i < PlayerManager.instance.players.Count; i++)
		{
			if (PlayerManager.instance.players[i].isAI)
			{
				ready[i] = true;
			}
		}
		SetScoreText();

		GamesManager.instance.ChooseNextGame();

		for(int i = 0; i < 4; i++)
		{
			displayedScores[i] = PlayerManager.instance.players[i].displayedScore;
		}

		// Gain per slot since the score last shown; the drink selection below compares these.
		List<int> scoreDifference = new List<int>();

		for(int i = 0; i < 4; i++)
		{
			scoreDifference.Add(PlayerManager.instance.players[i].score - PlayerManager.instance.players[i].displayedScore);
		}

		List<int> playersToDrink = new List<int>();

		// A human with a controller is picked when no other slot with a controller gained strictly
		// less, AI slots included. Gains of 5, 3, 3, 8 pick slots 1 and 2.
		for(int i = 0; i < 4; i++)
		{
			if(!PlayerManager.instance.players[i].isAI && controllers[i] != null)
			{
				bool added = true;
				for(int j = 0; j < 4; j ++)
				{
					if (i == j)
					{
						continue;
					}

					if(controllers[j] == null)
					{
						continue;
					}

					if (scoreDifference[j] < scoreDifference[i])
					{
						added = false;
					}
				}

				if (added)
				{
					playersToDrink.Add(i);
				}
			}
		}

		for(int i = 0; i < playersToDrink.Count; i++)
		{
			doDrink[playersToDrink[i]] = true;
		}

		int realPlayers = 0;

		for(int i = 0; i < 4; i ++)
		{
			if (!PlayerManager.instance.players[i].isAI && controllers[i] != null)
			{
				realPlayers ++;
			}
		}

		// With one human, the count is 1, so allDrink stays false and the individual prompt is
		// used even if that human is picked.
		if(realPlayers == playersToDrink.Count && playersToDrink.Count != 1)
		{
			allDrink = true;
		}

		menuMusic = AudioManager.instance.CreateMusic(AudioManager.instance.menuMusic, AudioManager.instance.menuMusicVolume * AudioManager.instance.gameMusicVolume, true).source;
	}

	public AudioSource menuMusic;

	/// <summary>
	/// For each slot, colours the text and podium, shows the displayed score as four digits, hides
	/// the ready text and sizes the podium. An AI's score is hidden when aiSettings is 0.
	/// </summary>
	public void SetScoreText()
	{
		for (int i = 0; i < PlayerManager.instance.players.Count; i++)
		{
			winsText[i].color = PlayerManager.instance.players[i].playerColor;
			winsText[i].text = string.Format("{0}", PlayerManager.instance.players[i].displayedScore.ToString("0000"));
			readyTexts[i].gameObject.SetActive(false);
			podiums[i].GetComponent<Renderer>().material.color = PlayerManager.instance.players[i].playerColor;
			SetPodiumHeight(i, PlayerManager.instance.players[i].displayedScore);
			if (PlayerManager.instance.players[i].isAI)
			{
				if (OptionsManager.instance.aiSettings == 0)
				{
					winsText[i].gameObject.SetActive(false);
				}
				else
				{
					winsText[i].gameObject.SetActive(true);
				}
			}
		}
	}

	public void SetPodiumHeight(int player, float value)
	{
		// The Y scale is 2 × value / scoreNeeded: with scoreNeeded 1000, a score of 500 gives 1,
		// and reaching scoreNeeded gives 2.
		podiums[player].transform.localScale = new Vector3(1, 2 * value / GamesManager.instance.scoreNeeded, 1);
	}

	public override void Update()
	{
		base.Update();

		// Every timer in Update advances by the Chronos "Global Time" clock's delta.
		float dt = Timekeeper.instance.Clock("Global Time").deltaTime;

		if (waitTimer > 0)
		{
			waitTimer -= dt;
			return;
		}

		inputDelay -= dt;

		// The return inside the branch means only the first slot whose displayed score lags is
		// counted in a frame, so the counts run one player after another.
		for(int i = 0; i < PlayerManager.instance.players.Count; i++)
		{
			if(PlayerManager.instance.players[i].displayedScore != PlayerManager.instance.players[i].score)
			{
				// The "+gain" popup and the sound start only while the podium's AudioSource is
				// silent, so they repeat only if the sound ends before the count does.
				if (!podiums[i].GetComponent<AudioSource>().isPlaying)
				{
					scoresText.CreatePopup("+" + (PlayerManager.instance.players[i].score - PlayerManager.instance.players[i].displayedScore), winsText[i].transform.position, canvas.transform, PlayerManager.instance.players[i].playerColor, false, 0.3f);
					podiums[i].GetComponent<AudioSource>().Play();
				}

				int diff = PlayerManager.instance.players[i].score - PlayerManager.instance.players[i].displayedScore;

				scoreLerp += dt * scoreLerpSpeed;
				// From 100 to 300 with scoreLerp at 0.25, this gives 150; the int cast truncates.
				PlayerManager.instance.players[i].displayedScore = (int)Mathf.Lerp(displayedScores[i], PlayerManager.instance.players[i].score, Mathf.Clamp01(scoreLerp));

				// Snaps to the exact score once the lerp is complete and frees the progress for
				// the next slot.
				if(scoreLerp >= 1)
				{
					PlayerManager.instance.players[i].displayedScore = PlayerManager.instance.players[i].score;
					scoreLerp = 0;
				}

				SetPodiumHeight(i, PlayerManager.instance.players[i].displayedScore);
				winsText[i].text = string.Format("{0}", PlayerManager.instance.players[i].displayedScore.ToString("0000"));
				return;
			}
			else
			{
				SetPodiumHeight(i, PlayerManager.instance.players[i].displayedScore);
				winsText[i].text = string.Format("{0}", PlayerManager.instance.players[i].displayedScore.ToString("0000"));
			}

			// Reached only for slots that are already up to date, stopping their counting sound.
			podiums[i].GetComponent<AudioSource>().Stop();
		}

		// Runs only after every count has finished, because any lagging slot returned earlier.
		if (OptionsManager.instance.hydrationMode)
		{
			for (int i = 0; i < 4; i++)
			{
				winsText[i].gameObject.SetActive(false);
			}

			if (allDrink)
			{
				// The group popup is made once; each icon takes its player's colour and is hidden
				// for AI or absent slots.
				if (_drinkAllPrefab == null)
				{
					_drinkAllPrefab = Instantiate(drinkAllPrefab);

					HydrationModePopup popup = _drinkAllPrefab.GetComponent<HydrationModePopup>();

					popup.p1.color = PlayerManager.instance.players[0].playerColor;
					popup.p2.color = PlayerManager.instance.players[1].playerColor;
					popup.p3.color = PlayerManager.instance.players[2].playerColor;
					popup.p4.color = PlayerManager.instance.players[3].playerColor;

					if (PlayerManager.instance.players[0].isAI || controllers[0] == null)
					{
						popup.p1.gameObject.SetActive(false);
					}
					if (PlayerManager.instance.players[1].isAI || controllers[1] == null)
					{
						popup.p2.gameObject.SetActive(false);
					}
					if (PlayerManager.instance.players[2].isAI || controllers[2] == null)
					{
						popup.p3.gameObject.SetActive(false);
					}
					if (PlayerManager.instance.players[3].isAI || controllers[3] == null)
					{
						popup.p4.gameObject.SetActive(false);
					}
				}

				for (int i = 0; i < 4; i++)
				{
					// Starts the drinking animation once per present human, with look-at IK weight
					// set to 0 so the head is not turned away from the animation.
					if (drinkingAnim[i] && !PlayerManager.instance.players[i].isAI && controllers[i] != null)
					{
						controllers[i].anim.SetTrigger("StartDrinking");

						LookAtIK lookAt = controllers[i].GetComponent<LookAtIK>();
						if(lookAt != null)
						{
							lookAt.solver.IKPositionWeight = 0;
						}

						drinkingAnim[i] = false;
					}


					// Unlike the individual prompt, this path does not check inputDelay; an A
					// press hides that icon, restores the look-at weight and stops drinking.
					if (doDrink[i])
					{
						if (ControllerInput.instance.GetButtonDown("A", i))
						{
                            if (_drinkAllPrefab != null)
                            {
								HydrationModePopup popup = _drinkAllPrefab.GetComponent<HydrationModePopup>();

								switch (i)
								{
									case 0:
										popup.p1.gameObject.SetActive(false);
										break;
									case 1:
										popup.p2.gameObject.SetActive(false);
										break;
									case 2:
										popup.p3.gameObject.SetActive(false);
										break;
									case 3:
										popup.p4.gameObject.SetActive(false);
										break;
								}
							}

							LookAtIK lookAt = controllers[i].GetComponent<LookAtIK>();
							if (lookAt != null)
							{
								lookAt.solver.IKPositionWeight = 1;
							}

							controllers[i].anim.SetTrigger("StopDrinking");
							doDrink[i] = false;
						}
					}
				}

				// Update returns here every frame until every doDrink flag is cleared; only then
				// is the popup destroyed and the rest of Update allowed to run.
				bool exit = true;

				for(int i = 0; i < 4; i++)
				{
					if (doDrink[i])
					{
						exit = false;
					}
				}

				if (!exit)
				{
					return;
				}
                else
                {
                    if (_drinkAllPrefab != null)
                    {
						Destroy(_drinkAllPrefab);
                    }
				}
			}
            else
            {
				// Only the first slot still flagged is handled each frame before the return, so
				// individual prompts run in slot order, each popup named after its player.
				for (int i = 0; i < 4; i++)
				{
					if (doDrink[i])
					{
						if(_drinkPrefab == null)
						{
							_drinkPrefab = Instantiate(drinkPrefab);
							_drinkPrefab.GetComponent<HydrationModePopup>().text.text = PlayerManager.instance.players[i].playerName;
							_drinkPrefab.GetComponent<HydrationModePopup>().text.color = PlayerManager.instance.players[i].playerColor;
						}

						if (drinkingAnim[i] && !PlayerManager.instance.players[i].isAI && controllers[i] != null)
						{
							controllers[i].anim.SetTrigger("StartDrinking");

							LookAtIK lookAt = controllers[i].GetComponent<LookAtIK>();
							if(lookAt != null)
							{
								lookAt.solver.IKPositionWeight = 0;
							}
							
							drinkingAnim[i] = false;
						}

						// The camera target is in front of the head: back along Z by half of
						// distanceFromFace and 1 unit up, since subtracting up × -1 adds 1.
						Vector3 headPos = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<CharacterModel>().headBone.transform.position;

						headPos -= Vector3.forward * distanceFromFace * 0.5f;
						headPos -= Vector3.up * -1;

						Camera.main.GetComponent<CameraContainer>().container.transform.position = Vector3.Lerp(Camera.main.GetComponent<CameraContainer>().container.transform.position, headPos, Timekeeper.instance.Clock("Global Time").deltaTime * lerpSpeed);

						// After a press, inputDelay is 0.4, so the next flagged player's prompt
						// ignores A for that long.
						if(inputDelay <= 0)
						{
							if (ControllerInput.instance.GetButtonDown("A", i))
							{
								doDrink[i] = false;
								controllers[i].anim.SetTrigger("StopDrinking");

								LookAtIK lookAt = controllers[i].GetComponent<LookAtIK>();
								if (lookAt != null)
								{
									lookAt.solver.IKPositionWeight = 1;
								}

								if (_drinkPrefab != null)
								{
									DestroyImmediate(_drinkPrefab);
								}

								inputDelay = 0.4f;
							}
						}

						return;
					}
				}
			}

			// Once no one is drinking, the camera eases back to the rig position saved in Start on
			// each frame.
			Camera.main.GetComponent<CameraContainer>().container.transform.position = Vector3.Lerp(Camera.main.GetComponent<CameraContainer>().container.transform.position, cameraPos, Timekeeper.instance.Clock("Global Time").deltaTime * lerpSpeed);
		}

		// Restores the score texts hidden during hydration mode; AI texts again follow aiSettings.
		for (int i = 0; i < 4; i++)
		{
			if (PlayerManager.instance.players[i].isAI)
			{
				if (OptionsManager.instance.aiSettings == 0)
				{
					winsText[i].gameObject.SetActive(false);
				}
				else
				{
					winsText[i].gameObject.SetActive(true);
				}
			}
			else
			{
				winsText[i].gameObject.SetActive(true);
			}
		}

		// Gives back the input that SetupPlayer turned off, now that counting and drinking are
		// over.
		for (int i = 0; i < 4; i++)
        {
			if(controllers[i] != null)
			{
				controllers[i].GetComponent<ControllerLogicBase>().enableInput = true;
			}
		}

		if (SomeoneWon())
		{
			if (!Tie())
			{
				winner = GetWinner();

				Vector3 headPos = PlayerManager.instance.players[winner].player.GetComponent<Character>().character.GetComponent<CharacterModel>().headBone.transform.position;

				Vector3 lookPos = headPos;

				float lerpOffest = 0;

				// Slot 3's camera stops 1 unit nearer than distanceFromFace, and slot 0's is
				// shifted 2 units along X.
				if (winner == 3)
				{
					lerpOffest = -1;
				}

				headPos -= Vector3.forward * (distanceFromFace + lerpOffest);
				headPos -= Vector3.up * -1;

				if (winner == 0)
				{
					headPos += new Vector3(2, 0, 0);
				}

				lights.gameObject.SetActive(false);
				partyLights.gameObject.SetActive(true);

				// Position eases in over frames while LookAt keeps the rig aimed at the head it is
				// moving toward.
				Camera.main.GetComponent<CameraContainer>().container.transform.position = Vector3.Lerp(Camera.main.GetComponent<CameraContainer>().container.transform.position, headPos, Timekeeper.instance.Clock("Global Time").deltaTime * lerpSpeed);
				Camera.main.GetComponent<CameraContainer>().container.transform.LookAt(lookPos);

				// The guard makes the name, colour, winner sequence, music stop and fanfare happen
				// once.
				if (!startedWinnerText)
				{
					startedWinnerText = true;

					winnerNameText.text = PlayerManager.instance.players[winner].playerName;
					winnerNameText.color = PlayerManager.instance.players[winner].playerColor;

					winnerText.GotoAndPlay(0);

					menuMusic.Stop();
					AudioManager.instance.PlayVictoryFanfareSound(PlayerManager.instance.players[winner].player.GetComponent<Character>().character.GetComponent<CharacterModel>().headBone.transform);
				}

				// When the winner sequence is done, any player's A returns to the menu; the return
				// keeps the ready flow from running.
				if (winnerText.done)
				{
					for (int i = 0; i < 4; i++)
					{
						if (ControllerInput.instance.GetButtonDown("A", i))
						{
							GamesManager.instance.LoadMenuScreen();
						}
					}
				}

				return;
			}
			else
			{
				// On a tie, the tiebreaker object is shown and control falls through to the ready
				// flow, so another game is played.
				tiebreaker.gameObject.SetActive(true);

				if (!pressReadyDone)
				{
					pressReadyDone = true;
					pressReady.GotoAndPlay(0);
				}
			}
		}
		else
		{
			if (!pressReadyDone)
			{
				pressReadyDone = true;
				pressReady.GotoAndPlay(0);
			}

		}

		// The rules panel is enabled and toggled once, on the first frame that reaches here.
		if (!forcedGameRules)
		{
			forcedGameRules = true;
			gameRules.Enable();
			gameRules.ToggleRules();
		}

		// Ready labels mirror the ready flags, but AI labels stay hidden when aiSettings is 0.
		for (int i = 0; i < readyTexts.Count; i++)
		{
			if (ready[i])
			{
				readyTexts[i].gameObject.SetActive(true);
			}
			else
			{
				readyTexts[i].gameObject.SetActive(false);
			}

			if (PlayerManager.instance.players[i].isAI)
			{
				if (OptionsManager.instance.aiSettings == 0)
				{
					readyTexts[i].gameObject.SetActive(false);
				}
			}
		}

		if (!started)
		{
			for (int i = 0; i < PlayerManager.instance.players.Count; i++)
			{
				// This unbraced if governs the whole if/else below, so ready state cannot change
				// while the quit menu is open or its delay is still counting.
				if(!QuitGameMenu.on && QuitGameMenu.delay < 0)
				if (!ready[i])
				{
					if (ControllerInput.instance.GetButton("A", i))
					{
						readyTimer[i] += dt;
					}
					else
					{
						readyTimer[i] = 0;
					}

					// Holding A past readyThreshold (0.5 s) marks the slot ready; letting go
					// sooner starts the count again.
					if (readyTimer[i] > readyThreshold)
					{
						ready[i] = true;
					}
				}
                else
                {
					if (ControllerInput.instance.GetButtonDown("B", i))
					{
						ready[i] = false;
					}
				}
			}

			int readyTotal = 0;

			for (int i = 0; i < ready.Count; i++)
			{
				if (ready[i])
				{
					readyTotal++;
				}
			}

			bool playersReady = true;

			// Every slot, AI included, must be ready; Start has already set the AI slots.
			for(int i = 0; i < ready.Count; i++)
            {
				if (!ready[i])
					playersReady = false;
            }

			if (!playersReady)
			{
				_transitionDelay = transitionDelay;
			}


			_transitionDelay -= Timekeeper.instance.Clock("Global Time").deltaTime;

			// started stops LoadNextGame from being called again on later frames.
			if (playersReady && !started)
			{
				started = true;
				GamesManager.instance.LoadNextGame();
			}
		}
	}

	public void LateUpdate()
	{
		// StartDancing is called on every frame once a winner has been set.
		if (winner != -1)
		{
			PlayerManager.instance.players[winner].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().StartDancing();
		}
	}

	/// <summary>
	/// Only in LASTTOLOSE or SINGLEGAME mode, true when any slot's score reaches scoreNeeded; in
	/// every other mode it returns false.
	/// </summary>
	bool SomeoneWon()
    {
		bool won = false;
		int winner = -1;
		if (GamesManager.instance.gameMode == GameMode.LASTTOLOSE || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
		{
			for (int i = 0; i < 4; i++)
			{
				if (PlayerManager.instance.players[i].score >= GamesManager.instance.scoreNeeded)
				{
					won = true;
					winner = i;
					break;
				}
			}
		}
		return won;
	}

	/// <summary>
	/// With scoreNeeded 100, scores of 120, 120, 90 and 50 give a tie, while 120 and 110 do not. It
	/// is false when no one has qualified or in other modes.
	/// </summary>
	bool Tie()
    {
		bool won = false;
		bool tie = false;
		int winner = -1;
		if (GamesManager.instance.gameMode == GameMode.LASTTOLOSE || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
		{
			for (int i = 0; i < 4; i++)
			{
				if (PlayerManager.instance.players[i].score >= GamesManager.instance.scoreNeeded && (!won || PlayerManager.instance.players[i].score > PlayerManager.instance.players[winner].score))
				{
					won = true;
					winner = i;
				}
			}

			if (!won)
				return false;

			// Ties are checked against the top score among players at or above scoreNeeded.
			for(int i = 0; i < 4; i++)
            {
				if (i == winner)
					continue;

				if(PlayerManager.instance.players[i].score == PlayerManager.instance.players[winner].score)
                {
					tie = true;
                }
            }
		}

		return tie;
    }

	/// <summary>
	/// Picks the highest score with a strict comparison, so the lowest slot wins equal scores, and
	/// slot 0 comes back if all scores are 0 or the mode does not match. Update calls it only after
	/// SomeoneWon and not Tie.
	/// </summary>
	int GetWinner()
    {
		int winner = 0;
		int highest = 0;

		if(GamesManager.instance.gameMode == GameMode.LASTTOLOSE || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
        {
			for (int i = 0; i < 4; i++)
			{
				if (PlayerManager.instance.players[i].score > highest)
				{
					winner = i;
					highest = PlayerManager.instance.players[i].score;
				}
			}
		}

		return winner;
    }

	/// <summary>
	/// Gives the character a jump of 10 up and a spin ragdoll, and turns off its input until Update
	/// turns it back on after counting and drinking. It stores the character in controllers for the
	/// drink checks.
	/// </summary>
	public override void SetupPlayer(int i)
	{
		base.SetupPlayer(i);
		PhysicalCharacterController newCharacter = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();
		newCharacter.jumpStrength = new Vector3(0, 10, 0);
		newCharacter.GetComponent<ControllerLogicBase>().enableInput = false;

		controllers[i] = newCharacter;

		newCharacter.doSpinRagdoll = true;
	}
}
