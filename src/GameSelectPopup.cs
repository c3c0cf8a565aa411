/*
 * Controller-driven menu for choosing which minigames are enabled before play. Three rows are
 * selected by index: 0 toggles every game on or off, 1 applies, and 2 browses games one by one.
 * The left stick's Y axis moves between rows, its X axis cycles games on the browse row, and A
 * acts on the current row. Online, certain game entries are switched off and skipped. The
 * screenshot and rules preview are rebuilt whenever the selected game changes and on each enable.
 */
using System;
using Chronos;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameSelectPopup : MonoBehaviour
{
	public void Awake()
	{
		GameSelectPopup.instance = this;
		// Outside single-player, entries whose gameIndex is 5, 6, 7, 8 or 26 start disabled.
		if (!NetworkManager.instance.isSinglePlayer)
		{
			for (int i = 0; i < GamesManager.instance.games.Count; i++)
			{
				if (GamesManager.instance.games[i].gameIndex == 5 || GamesManager.instance.games[i].gameIndex == 6 || GamesManager.instance.games[i].gameIndex == 7 || GamesManager.instance.games[i].gameIndex == 8 || GamesManager.instance.games[i].gameIndex == 26)
				{
					GamesManager.instance.games[i].enabled = false;
				}
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		int value = 0;
		int value2 = 0;
		float num = 0f;
		float num2 = 0f;
		// The three debounce timers all tick on the "Global Time" clock.
		float deltaTime = Timekeeper.instance.Clock("Global Time").deltaTime;
		this.toggleTimer -= deltaTime;
		this.yAxisDelay -= deltaTime;
		this.xAxisDelay -= deltaTime;
		for (int i = 0; i < 4; i++)
		{
			// The first controller whose stick passes 0.75 resets the delay, which blocks the rest
			// for that frame. This allows at most one step per 0.2 s.
			if (this.yAxisDelay <= 0f)
			{
				num = ControllerInput.instance.GetAxis("Left Stick Y", i);
				// Pushing the stick down (negative Y) moves to the next row. The index wraps
				// within 0..2, so moving down from row 2 lands on row 0.
				if (num <= -0.75f)
				{
					value = 1;
					this.yAxisDelay = 0.2f;
				}
				if (num >= 0.75f)
				{
					value = -1;
					this.yAxisDelay = 0.2f;
				}
			}
			if (this.xAxisDelay <= 0f)
			{
				num2 = ControllerInput.instance.GetAxis("Left Stick X", i);
				if (num2 <= -0.75f)
				{
					value2 = -1;
					this.xAxisDelay = 0.2f;
				}
				if (num2 >= 0.75f)
				{
					value2 = 1;
					this.xAxisDelay = 0.2f;
				}
			}
		}
		if (value != 0)
		{
			this.index += value;
			if (this.index > 2)
			{
				this.index = 0;
			}
			if (this.index < 0)
			{
				this.index = 2;
			}
		}
		// Keeps selectedGame in [0, Count). For example, -1 with 20 games becomes 19.
		this.selectedGame = (int)Mathf.Repeat((float)this.selectedGame, (float)GamesManager.instance.games.Count);
		if (GamesManager.instance.games[this.selectedGame].enabled)
		{
			this.onText.gameObject.SetActive(true);
			this.offText.gameObject.SetActive(false);
		}
		else
		{
			this.onText.gameObject.SetActive(false);
			this.offText.gameObject.SetActive(true);
		}
		if (GamesManager.instance.games[this.selectedGame].gameIndex == 5 || GamesManager.instance.games[this.selectedGame].gameIndex == 6 || GamesManager.instance.games[this.selectedGame].gameIndex == 7 || GamesManager.instance.games[this.selectedGame].gameIndex == 8 || GamesManager.instance.games[this.selectedGame].gameIndex == 26)
		{
			this.disabledText.gameObject.SetActive(false);
		}
		else
		{
			this.disabledText.gameObject.SetActive(false);
		}
		bool flag = false;
		if (this.index == 0)
		{
			this.screenshotOverlay.color = new Color(0f, 0f, 0f, 0.93f);
			this.rightArrow.color = this.unselectedColor;
			this.leftArrow.color = this.unselectedColor;
			this.applyText.color = this.unselectedColor;
			this.toggleText.color = this.selectedColor;
			bool flag2 = false;
			// toggleTimer holds back repeated toggle-all presses for 0.3 s after each one.
			if (this.toggleTimer <= 0f)
			{
				for (int j = 0; j < 4; j++)
				{
					if (ControllerInput.instance.GetButtonDown("A", j))
					{
						flag2 = true;
					}
				}
			}
			if (flag2)
			{
				flag2 = false;
				this.toggleTimer = 0.3f;
				this.toggleOnOffState = !this.toggleOnOffState;
				if (this.toggleOnOffState)
				{
					GamesManager.instance.ToggleAllOn();
				}
				else
				{
					GamesManager.instance.ToggleAllOff();
				}
			}
		}
		else if (this.index == 1)
		{
			this.applyText.color = this.selectedColor;
			for (int k = 0; k < 4; k++)
			{
				// Apply is accepted only when at least one game is enabled.
				if (ControllerInput.instance.GetButtonDown("A", k) && GamesManager.instance.NumGamesEnabled() > 0)
				{
					flag = true;
				}
			}
			this.rightArrow.color = this.unselectedColor;
			this.leftArrow.color = this.unselectedColor;
			this.toggleText.color = this.unselectedColor;
			if (flag)
			{
				// The popup deactivates itself before invoking onAccept.
				base.gameObject.SetActive(false);
				if (this.onAccept != null)
				{
					this.onAccept.Invoke();
				}
			}
			else
			{
				this.screenshotOverlay.color = new Color(0f, 0f, 0f, 0.93f);
			}
		}
		else
		{
			this.applyText.color = this.unselectedColor;
			this.rightArrow.color = this.selectedColor;
			this.leftArrow.color = this.selectedColor;
			this.toggleText.color = this.unselectedColor;
			this.screenshotOverlay.color = new Color(0f, 0f, 0f, 0f);
			if (value2 != 0)
			{
				this.selectedGame += value2;
				if (!NetworkManager.instance.isSinglePlayer)
				{
					// Skips list positions 5–8 and 26 in the direction of travel, marking each
					// skipped entry disabled, before wrapping. Moving right from 4 lands on 9.
					while (this.IsDisabledOnline(this.selectedGame))
					{
						GamesManager.instance.games[this.selectedGame].enabled = false;
						this.selectedGame += value2;
					}
				}
				this.selectedGame = (int)Mathf.Repeat((float)this.selectedGame, (float)GamesManager.instance.games.Count);
				this.ChangeRules(this.selectedGame);
				this.ChangeGame(this.selectedGame);
			}
			for (int l = 0; l < 4; l++)
			{
				if (ControllerInput.instance.GetButtonDown("A", l))
				{
					GamesManager.instance.games[this.selectedGame].enabled = !GamesManager.instance.games[this.selectedGame].enabled;
				}
			}
		}
	}

	public bool IsDisabledOnline(int selectedGame)
	{
		return selectedGame == 5 || selectedGame == 6 || selectedGame == 7 || selectedGame == 8 || selectedGame == 26;
	}

	public void OnEnable()
	{
		// Each opening starts on the apply row and rebuilds the preview for the remembered game.
		this.index = 1;
		this.ChangeRules(this.selectedGame);
		this.ChangeGame(this.selectedGame);
	}

	public void ChangeRules(int gameIndex)
	{
		if (this.spawnedRules != null)
		{
			// DestroyImmediate removes the old rules object at once, before the new one is created
			// in the same frame.
			UnityEngine.Object.DestroyImmediate(this.spawnedRules);
		}
		// Reads selectedGame rather than the gameIndex argument.
		this.spawnedRules = UnityEngine.Object.Instantiate<GameObject>(GamesManager.instance.games[this.selectedGame].gameRulesUI, this.rulesContainer.transform, false);
	}

	public void ChangeGame(int gameIndex)
	{
		this.screenshotContainer.GetComponent<Image>().sprite = GamesManager.instance.games[this.selectedGame].gameScreenshot;
	}

	public static GameSelectPopup instance;

	public Image screenshotContainer;

	public Image screenshotOverlay;

	public GameObject rulesContainer;

	/// <summary>
	/// Position in GamesManager.games, not a gameIndex value.
	/// </summary>
	public int selectedGame;

	public int index;

	public TextMeshProUGUI applyText;

	public TextMeshProUGUI toggleText;

	public Color selectedColor;

	public Color unselectedColor;

	public GameObject arrows;

	public TextMeshProUGUI leftArrow;

	public TextMeshProUGUI rightArrow;

	public Action onAccept;

	private float yAxisDelay = 0.2f;

	private float xAxisDelay = 0.2f;

	public GameObject spawnedRules;

	public GameObject onText;

	public GameObject offText;

	public GameObject disabledText;

	/// <summary>
	/// Starts false, so the first toggle-all press turns every game on.
	/// </summary>
	public bool toggleOnOffState;

	/// <summary>
	/// Starting at 0.3 makes the toggle-all row ignore A for the component's first 0.3 s.
	/// </summary>
	public float toggleTimer = 0.3f;
}
