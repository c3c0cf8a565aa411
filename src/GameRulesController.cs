/*
 * Shows and hides a rules panel through two MovementSequencer timelines, and keeps one rules
 * prefab under a container that matches the networked game state. Awake publishes the component as
 * a static instance, and Start can enable it and play the panel in. Each frame, a Y press on any
 * of four controllers toggles the panel. The network gameMode then picks which rules UI to load,
 * and loadedRules records what is loaded so the same UI isn't rebuilt every frame. Every show or
 * hide request is gated on canUse, which Enable and Disable set.
 */
using System;
using Chronos;
using TMPro;
using UnityEngine;

public class GameRulesController : MonoBehaviour
{
	private void Awake()
	{
		GameRulesController.instance = this;
	}

	private void Start()
	{
		if (this.enableAtStart)
		{
			this.Enable();
		}
		if (this.showAtStart)
		{
			this.sequencer.GotoAndPlay(0f);
		}
	}

	public void Enable()
	{
		this.canUse = true;
		this.textSequencer.GotoAndPlay(0f);
	}

	public void Disable()
	{
		this.canUse = false;
		// Going just past 1 plays the timeline's second half. ToggleRules treats that half as
		// hiding, since it mirrors times around 2.
		this.textSequencer.GotoAndPlay(1.001f);
		if (this.rulesVisible)
		{
			this.rulesVisible = false;
			this.sequencer.GotoAndPlay(1.001f);
		}
	}

	private void Update()
	{
		// Breaks after the first press, so two players pressing Y on the same frame toggle once
		// instead of cancelling each other.
		for (int i = 0; i < 4; i++)
		{
			if (ControllerInput.instance.GetButtonDown("Y", i))
			{
				this.ToggleRules();
				break;
			}
		}
		if (this.rulesVisible)
		{
			// Counts down only while visible, flipping longTimer on each expiry. Example: from
			// timer 8 with longTimer false, after 8 s longTimer becomes true and the timer reloads
			// to 8; after 8 more it becomes false and reloads to 10.
			this.timer -= Timekeeper.instance.Clock("Global Time").deltaTime;
			if (this.timer <= 0f)
			{
				this.longTimer = !this.longTimer;
				if (this.longTimer)
				{
					this.timer = 8f;
				}
				else
				{
					this.timer = 10f;
				}
			}
		}
		// Nothing is loaded while there is no network data. Modes 0 and 2 load per-game rules
		// chosen by nextGame, mode 1 loads the gauntlet UI and mode 3 the adventure UI; any other
		// mode leaves the current UI.
		if (PlayerManager.instance.networkData != null)
		{
			if (PlayerManager.instance.networkData.state.gameMode == 0 || PlayerManager.instance.networkData.state.gameMode == 2)
			{
				if (PlayerManager.instance.networkData.state.nextGame != this.loadedRules)
				{
					this.ChangeRulesUI(PlayerManager.instance.networkData.state.nextGame);
				}
			}
			else if (PlayerManager.instance.networkData.state.gameMode == 1)
			{
				this.ChangeRulesUIGauntlet();
			}
			else if (PlayerManager.instance.networkData.state.gameMode == 3)
			{
				this.ChangeRulesUIAdventure();
			}
		}
	}

	public void ChangeRulesUIGauntlet()
	{
		// Update calls this every frame in mode 1, so the -3 sentinel stops it from creating a
		// copy each frame.
		if (this.loadedRules == -3)
		{
			return;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(GamesManager.instance.gauntletUI);
		if (gameObject != null)
		{
			if (this.container.transform.childCount != 0)
			{
				// Object.Destroy defers removal to the end of the frame, so childCount stays the
				// same during the loop and every child is visited.
				for (int i = 0; i < this.container.transform.childCount; i++)
				{
					GameObject gameObject2 = this.container.transform.GetChild(i).gameObject;
					if (gameObject2 != null)
					{
						UnityEngine.Object.Destroy(gameObject2);
					}
				}
			}
			gameObject.transform.SetParent(this.container.transform, false);
			this.loadedRules = -3;
		}
	}

	public void ChangeRulesUIAdventure()
	{
		// -2 marks the adventure UI as loaded, which likewise stops a rebuild every frame in mode
		// 3.
		if (this.loadedRules == -2)
		{
			return;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(GamesManager.instance.adventureUI);
		if (gameObject != null)
		{
			if (this.container.transform.childCount != 0)
			{
				for (int i = 0; i < this.container.transform.childCount; i++)
				{
					GameObject gameObject2 = this.container.transform.GetChild(i).gameObject;
					if (gameObject2 != null)
					{
						UnityEngine.Object.Destroy(gameObject2);
					}
				}
			}
			gameObject.transform.SetParent(this.container.transform, false);
			this.loadedRules = -2;
		}
	}

	public void ChangeRulesUI(int nextGameIndex)
	{
		// The container is cleared even when the index matches loadedRules, so that case leaves it
		// empty. The initial -1 makes the first call always load.
		if (this.container.transform.childCount != 0)
		{
			for (int i = 0; i < this.container.transform.childCount; i++)
			{
				GameObject gameObject = this.container.transform.GetChild(i).gameObject;
				if (gameObject != null)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
		}
		GameObject gameObject2;
		if (nextGameIndex != this.loadedRules)
		{
			this.loadedRules = nextGameIndex;
			// nextGameIndex indexes GamesManager.games directly.
			gameObject2 = UnityEngine.Object.Instantiate<GameObject>(GamesManager.instance.games[nextGameIndex].gameRulesUI).gameObject;
		}
		else
		{
			gameObject2 = null;
		}
		if (gameObject2 != null)
		{
			// This sweep sees the same pending children as the first one. The new instance is
			// parented only afterwards, so it is never swept.
			if (this.container.transform.childCount != 0)
			{
				for (int j = 0; j < this.container.transform.childCount; j++)
				{
					GameObject gameObject3 = this.container.transform.GetChild(j).gameObject;
					if (gameObject3 != null)
					{
						UnityEngine.Object.Destroy(gameObject3);
					}
				}
			}
			gameObject2.transform.SetParent(this.container.transform, false);
		}
	}

	/// <summary>
	/// loadedRules is left unchanged, so in modes 0 and 2 the next Update replaces this board UI if
	/// nextGame differs from loadedRules.
	/// </summary>
	public void ChangeRulesUIBoardGame(int boardGameIndex)
	{
		if (this.container.transform.childCount != 0)
		{
			for (int i = 0; i < this.container.transform.childCount; i++)
			{
				GameObject gameObject = this.container.transform.GetChild(i).gameObject;
				if (gameObject != null)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
		}
		GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(GamesManager.instance.boards[boardGameIndex].gameRulesUI).gameObject;
		if (gameObject2 != null)
		{
			if (this.container.transform.childCount != 0)
			{
				for (int j = 0; j < this.container.transform.childCount; j++)
				{
					GameObject gameObject3 = this.container.transform.GetChild(j).gameObject;
					if (gameObject3 != null)
					{
						UnityEngine.Object.Destroy(gameObject3);
					}
				}
			}
			gameObject2.transform.SetParent(this.container.transform, false);
		}
	}

	public void ShowRules()
	{
		if (!this.canUse)
		{
			return;
		}
		// Going through ToggleRules only when the state differs means the woosh sound and
		// sequencer jump happen only on a real change.
		if (!this.rulesVisible)
		{
			this.ToggleRules();
		}
	}

	public void HideRules()
	{
		if (!this.canUse)
		{
			return;
		}
		if (this.rulesVisible)
		{
			this.ToggleRules();
		}
	}

	public void ToggleRules()
	{
		if (!this.canUse)
		{
			return;
		}
		AudioManager.instance.PlayUIWoosh(base.gameObject.transform);
		this.rulesVisible = !this.rulesVisible;
		if (this.rulesVisible)
		{
			// At time 0 the panel has never moved. Otherwise it mirrors the position: a hide
			// interrupted at 1.4 resumes showing from 2 − 1.4 = 0.6.
			if (this.sequencer.time == 0f)
			{
				this.sequencer.GotoAndPlay(0f);
			}
			else
			{
				this.sequencer.GotoAndPlay(2f - this.sequencer.time);
			}
			// Every show restarts the alternating timer with an 8 s period.
			this.timer = 8f;
		}
		else
		{
			// Mirrors into the hide half. When fully shown at time 1, the target is 2 − 1 + 0.001
			// = 1.001, the same point Disable uses. At time 0 the value 2.001 is clamped to 2.
			float destinationTime = Mathf.Clamp(2f - this.sequencer.time + 0.001f, 0f, 2f);
			this.sequencer.GotoAndPlay(destinationTime);
		}
	}

	public MovementSequencer sequencer;

	public MovementSequencer textSequencer;

	public bool rulesVisible;

	public bool canUse;

	public GameObject container;

	public bool enableAtStart;

	public bool showAtStart;

	public static GameRulesController instance;

	public bool longTimer;

	public float timer = 5f;

	/// <summary>
	/// -1 means nothing is loaded, -3 the gauntlet UI and -2 the adventure UI; any other value is a
	/// GamesManager.games index.
	/// </summary>
	public int loadedRules = -1;
}
