/*
 * Runs a pre-game setup menu driven by up to four controllers. Each frame Update fades the panel
 * toward shown or hidden and lets a held X reopen it. It then moves a five-row selection with the
 * left stick's Y axis, changes the selected row's value with the X axis, and rewrites each row's
 * left/right label pair. The chosen values stay in fields until A on the ready row hides the
 * popup, calls ApplySettings and then invokes onAccept. ApplySettings writes them to the networked
 * player state and to the current character setup manager.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using Chronos;

public class GameSetupPopup : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, so the most recently started popup is the one held here; Update only
	/// reads X-button holds while it is set.
	/// </summary>
	public static GameSetupPopup instance;
	/// <summary>
	/// Timelines seeked by ToggleVisible; button is seeked with the time derived from sequencer, so
	/// both are expected to share the same timing.
	/// </summary>
	public MovementSequencer sequencer;
	public MovementSequencer button;
	public TextMeshProUGUI readyText;
	public Image panel;

	/// <summary>
	/// Row labels indexed by selectedIndex 0 to 4; left is indexed directly without a range check,
	/// so it needs at least five entries, while right is guarded by WithinRange.
	/// </summary>
	public List<TextMeshProUGUI> left;
	public List<TextMeshProUGUI> right;

	public int selectedIndex = 0;

	public Color selectedColor;
	public Color unselectedColor;

	/// <summary>
	/// Seconds left before the stick may step again; counts down by dt and is reset to 0.2 after a
	/// step, so a held stick repeats about five times a second.
	/// </summary>
	float axisDelay = 0.2f;
	float xAxisDelay = 0.2f;

	/// <summary>
	/// One X-hold timer per controller 0 to 3.
	/// </summary>
	public List<float> holdTimers = new List<float>{0, 0, 0, 0};

	public bool visible = true;

	/// <summary>
	/// Panel alpha change per second while fading, capped at fadeMax.
	/// </summary>
	public float fadeSpeed = 1;
	public float fadeMax = 1;

	/// <summary>
	/// When set, Update still fades the panel but ignores all input.
	/// </summary>
	public bool disabled = false;

	/// <summary>
	/// Mode 0 to 4; the meaning of numGames and gameToPlay depends on it, and in mode 4
	/// drinkingGame holds a turn count from 10 to 50 instead of a 0/1 toggle.
	/// </summary>
	public int gameMode = 0;
	public int numGames = 0;
	public int bots = 0;
	public int drinkingGame = 0;

	/// <summary>
	/// Index into GamesManager islands in mode 3 or boards in mode 4.
	/// </summary>
	public int gameToPlay = 0;
	public bool showAtStart = true;

	public Action onAccept;

	public void Start() {
		instance = this;

		// When hidden at start, both timelines are seeked near their ends and the panel alpha is
		// zeroed at once, so nothing fades out on the first frames.
		if(showAtStart) {
			sequencer.GotoAndPlay(0);
			button.GotoAndPlay(0);
		}
		else {
			SetVisible(false, false);
			sequencer.GotoAndPlay(1.9f);
			button.GotoAndPlay(0.9f);

			var c = panel.color;
			c.a = 0;
			panel.color = c;
		}

		for(int i = 0; i < left.Count; i ++) {
			OptionsManager.instance.SetLocalizedFont(left[i].gameObject);
		}

		for(int i = 0; i < right.Count; i ++) {
			OptionsManager.instance.SetLocalizedFont(right[i].gameObject);
		}
	}

	/// <summary>
	/// Board settings are reset first, before any state is written.
	/// </summary>
	public void ApplySettings() {
		GamesManager.instance.ResetBoardGameSettings();
		Debug.Log("Applying settings");

		// Only the owning entity writes the shared state.
		if(PlayerManager.instance.networkData.entity.isOwner) {
			PlayerManager.instance.networkData.state.gameMode = gameMode;
			PlayerManager.instance.networkData.state.numRounds = numGames;
			PlayerManager.instance.networkData.state.bots = bots;
			PlayerManager.instance.networkData.state.drinkingGame = drinkingGame;

			// In board mode the turn count goes to boardNumTurns and the board index to both
			// mapNum and numRounds, replacing the numGames value written just above.
			if(gameMode == 4) {
				PlayerManager.instance.networkData.state.boardNumTurns = drinkingGame;
				PlayerManager.instance.networkData.state.mapNum = gameToPlay;
				PlayerManager.instance.networkData.state.numRounds = gameToPlay;
			}
			
			PlayerManager.instance.SetupAI();
		}

		// Reads the mode from the networked state rather than the local field, so every peer
		// follows the owner's choice; mode 2 opens the game selection popup and wires its accept
		// to ChooseNextGame.
		if(PlayerManager.instance.networkData.state.gameMode == 2) {
			((OnlineCharacterSetup)GameManagerBase.instance).gameSelectPopup.SetActive(true);
			((OnlineCharacterSetup)GameManagerBase.instance).gameSelectPopup.GetComponent<GameSelectPopup>().onAccept = ChooseNextGame;

			DLog.Log("Applying settings, need to show games selection popup");
		}
		else {
			// Exact type comparison, so subclasses of CharacterSetupGame or OnlineCharacterSetup
			// do not match these branches.
			if(GameManagerBase.instance.GetType() == typeof(CharacterSetupGame)) {
				((CharacterSetupGame)GameManagerBase.instance).minigameToPlay = gameToPlay;
				((CharacterSetupGame)GameManagerBase.instance).UpdateGameRules();

				if(gameMode == 4) {
					GameRulesController.instance.ChangeRulesUIBoardGame(gameToPlay);
				}
			}

			if(GameManagerBase.instance.GetType() == typeof(OnlineCharacterSetup)) {
				((OnlineCharacterSetup)GameManagerBase.instance).minigameToPlay = gameToPlay;
				((OnlineCharacterSetup)GameManagerBase.instance).UpdateGameRules();

				if(gameMode == 4) {
					GameRulesController.instance.ChangeRulesUIBoardGame(gameToPlay);
				}
			}
		}
	}

	/// <summary>
	/// Callback for the game selection popup's accept; only refreshes the rules.
	/// </summary>
	public void ChooseNextGame() {
		((OnlineCharacterSetup)GameManagerBase.instance).UpdateGameRules();
	}

	/// <summary>
	/// gameMode before this frame's stick input, compared after the mode row runs so per-mode
	/// defaults apply once per change.
	/// </summary>
	public int lastGameMode = 0;

	public void Update() {
		// Uses the Chronos "Global Time" clock, so fades, holds and stick delays follow that
		// clock's time scale.
		Clock timeOfDayManager = Timekeeper.instance.Clock("Global Time");
    float dt = timeOfDayManager.deltaTime;

		if(visible) {
			var color = panel.color;
			// With fadeSpeed 1 and a 0.016 s frame, alpha rises by 0.016 per frame and reaches
			// fadeMax 1 in about one second.
			color.a += dt * fadeSpeed;
			color.a = Mathf.Clamp(color.a, 0, fadeMax);
			panel.color = color;
		}
		else {
			var color = panel.color;
			color.a -= dt * fadeSpeed;
			color.a = Mathf.Clamp(color.a, 0, fadeMax);
			panel.color = color;
		}

		if(disabled) {
			return;
		}

		// The host-ready check only applies when the current game manager is an
		// OnlineCharacterSetup; other scenes skip it.
		if(GameManagerBase.instance is OnlineCharacterSetup && (GameManagerBase.instance as OnlineCharacterSetup).hostReady) {
			return;
		}

		bool show = false;

		if(instance != null) {
			
			// Holding X for more than 0.5 s on any controller opens the popup if hidden; the timer
			// resets and the loop stops, so a long hold retriggers every 0.5 s but never closes
			// it.
			for(int i = 0; i < 4; i ++) {
				show = ControllerInput.instance.GetButton("X", i);

				if(show) {
					holdTimers[i] += dt;
				}
				else {
					holdTimers[i] = 0;
				}

				if(holdTimers[i] > 0.5f) {
					if(!visible) {
						ToggleVisible();
					}

					holdTimers[i] = 0;

					break;
				}
			}
		}



		if(!visible) {
			return;
		}

		int sign = 0;
		int xSign = 0;
		float axisY = 0;
		float axisX = 0;

		axisDelay -= dt;
		xAxisDelay -= dt;

		// Once one controller steps, its delay reset blocks the other controllers for the rest of
		// the frame, so the lowest-indexed controller past the 0.75 threshold wins.
		for(int i = 0; i < 4; i ++) {
			if(axisDelay <= 0) {
				axisY = ControllerInput.instance.GetAxis("Left Stick Y", i);

				// Pushing down gives +1, moving the selection to the next row.
				if(axisY <= -0.75f) {
					sign = 1;
					axisDelay = 0.2f;
				}

				if(axisY >= 0.75f) {
					sign = -1;
					axisDelay = 0.2f;
				}
			}

			if(xAxisDelay <= 0) {
				axisX = ControllerInput.instance.GetAxis("Left Stick X", i);

				if(axisX <= -0.75f) {
					xSign = -1;
					xAxisDelay = 0.2f;
				}

				if(axisX >= 0.75f) {
					xSign = 1;
					xAxisDelay = 0.2f;
				}
			}
		}

		selectedIndex += sign;

		// Rows wrap: stepping down from 4 goes to 0 and up from 0 goes to 4.
		if(selectedIndex >= 5) selectedIndex = 0;
		if(selectedIndex < 0) selectedIndex = 4;

		// All labels are reset to unselected, then only the selected row is highlighted.
		for(int i = 0; i < left.Count; i ++) {
			if(left[i] != null) {
				left[i].color = unselectedColor;
			}

			if(right.WithinRange(i)) {
				right[i].color = unselectedColor;
			}
		}

		if(left[selectedIndex] != null) {
			left[selectedIndex].color = selectedColor;
		}

		if(right.WithinRange(selectedIndex)) {
			right[selectedIndex].color = selectedColor;
		}

		lastGameMode = gameMode;

		if(selectedIndex == 0) { // choose game mode
			var maxNum = 4;

			// Without adventure there are three modes (0 to 2); the board toggle adds mode 4,
			// skipping adventure slot 3 when it is off, and indices past the last mode wrap to 0.
			if(GamesManager.instance.adventureEnabled) {
				maxNum = 4;
			}
			else {
				maxNum = 3;
			}

			if(GamesManager.instance.boardGameEnabled) {
				maxNum = 5;
			}

			// With adventure off and boards on, maxNum is 5; stepping right from 2 gives 3, which
			// is bumped to 4, and stepping left from 0 gives -1, which wraps to 4.
			gameMode += xSign;

			if(gameMode >= maxNum) gameMode = 0;
			if(gameMode < 0) gameMode = maxNum - 1;
			if(gameMode == 3 && !GamesManager.instance.adventureEnabled) gameMode += xSign < 0 ? -1 : 1;


			var str = GamesManager.instance.GetGameModeString(gameMode);
			var text = OptionsManager.instance.GetLocalizedString("TIT14");
			left[0].text = "< " + text + " :"; // GAME MODE
			right[0].text = str + " >";
		}
		else {
			var str = GamesManager.instance.GetGameModeString(gameMode);
			var text = OptionsManager.instance.GetLocalizedString("TIT14");
			left[0].text = text + ":"; // GAME MODE
			right[0].text = str;
		}


		// Defaults apply only on the frame the mode changes; entering mode 4, for example, sets 2
		// bots, 20 turns and board index 1.
		if(lastGameMode != gameMode) {
			if(gameMode == 0) {
				bots = 2;
				numGames = 4;
			}
			else if(gameMode == 1) {
				numGames = 5;
			}
			else if(gameMode == 2) {
				bots = 2;
			}
			else if(gameMode == 3) {
				numGames = 0;
			}
			else if(gameMode == 4) {
				bots = 2;
				drinkingGame = 20;
				gameToPlay = 1;
			}
		}

		// In modes 0 and 2 numGames wraps over 0 to 14 and is shown as a rank of 3000 + numGames ×
		// 500, so 4 shows 5000 and 14 shows 10000. The rank is inserted with a '+' prefix and the
		// text is split on '+', putting the words on the left and the number on the right.
		if(selectedIndex == 1) { // choose num games
			if(gameMode == 0) {
				numGames += xSign;

				var max = 15;
				if(numGames >= max) numGames = 0;
				if(numGames < 0) numGames = max - 1;

				var rank = 3000 + numGames * 500;
				var str = string.Format(OptionsManager.instance.GetLocalizedString("TIT5"), "+"+rank.ToString());

				var tokens = str.Split('+');
				left[1].text = "< " + tokens[0] + ":"; // NUM GAMES
				right[1].text = tokens[1] + " >";
			}
			else if(gameMode == 1) {
				// Mode 1 wraps numGames over 5 to 25: 25 stepped right becomes 5, and 5 stepped
				// left becomes 25.
				numGames += xSign;

				var max = 26;
				var min = 5;
				if(numGames >= max) numGames = min;
				if(numGames < min) numGames = max - 1;

				var str = numGames;
				var str2 = string.Format(OptionsManager.instance.GetLocalizedString("TIT12"), "");
				left[1].text = "<" + str2 + " :"; // NUM GAMES
				right[1].text = str.ToString() + " >";
			}
			else if(gameMode == 2) {
				numGames += xSign;

				var max = 15;
				if(numGames >= max) numGames = 0;
				if(numGames < 0) numGames = max - 1;

				var rank = 3000 + numGames * 500;
				var str = string.Format(OptionsManager.instance.GetLocalizedString("TIT5"), "+"+rank.ToString());

				var tokens = str.Split('+');
				left[1].text = "< " + tokens[0] + ":"; // NUM GAMES
				right[1].text = tokens[1] + " >";
			}
			else if(gameMode == 3) {
				gameToPlay += xSign;

				var max = GamesManager.instance.islands.Count;
				if(gameToPlay >= max) gameToPlay = 0;
				if(gameToPlay < 0) gameToPlay = max - 1;

				var text = OptionsManager.instance.GetLocalizedString("TIT21");
				var localized = OptionsManager.instance.GetLocalizedString(GamesManager.instance.islands[gameToPlay].localizedName);
				left[1].text = "< " + text + " :"; // GAME TO PLAY
				right[1].text = localized + " >"; // MINIGAME NAME
			}
			else if(gameMode == 4) {
				gameToPlay += xSign;

				var max = GamesManager.instance.boards.Count;
				if(gameToPlay >= max) gameToPlay = 0;
				if(gameToPlay < 0) gameToPlay = max - 1;

				var text = OptionsManager.instance.GetLocalizedString("TIT27");
				var localized = OptionsManager.instance.GetLocalizedString(GamesManager.instance.boards[gameToPlay].localizedName);
				left[1].text = "< " + text + " :"; // GAME TO PLAY
				right[1].text = localized + " >"; // BOARD NAME
			}
		}
		else {
			// The same range clamps run when row 1 is not selected, so values left out of range by
			// a mode change are corrected without input.
			if(gameMode == 0) {
				var max = 15;
				if(numGames >= max) numGames = 0;
				if(numGames < 0) numGames = max - 1;

				var rank = 3000 + numGames * 500;
				var str = string.Format(OptionsManager.instance.GetLocalizedString("TIT5"), "+"+rank.ToString());

				var tokens = str.Split('+');
				left[1].text = tokens[0] + ":"; // NUM GAMES
				right[1].text = tokens[1];
			}
			else if(gameMode == 1) {
				var num = numGames;

				var max = 26;
				var min = 5;
				if(numGames >= max) numGames = min;
				if(numGames < min) numGames = max - 1;

				var str = string.Format(OptionsManager.instance.GetLocalizedString("TIT12"), "");
				left[1].text = str + ":"; // NUM GAMES
				right[1].text = ""+num + "";
			}
			else if(gameMode == 2) {
				var max = 15;
				if(numGames >= max) numGames = 0;
				if(numGames < 0) numGames = max - 1;

				var rank = 3000 + numGames * 500;
				var str = string.Format(OptionsManager.instance.GetLocalizedString("TIT5"), "+"+rank.ToString());

				var tokens = str.Split('+');
				left[1].text = tokens[0] + ":"; // NUM GAMES
				right[1].text = tokens[1];
			}
			else if(gameMode == 3){
				var max = GamesManager.instance.islands.Count;
				if(gameToPlay >= max) gameToPlay = 0;
				if(gameToPlay < 0) gameToPlay = max - 1;

				var text = OptionsManager.instance.GetLocalizedString("TIT21");
				var localized = OptionsManager.instance.GetLocalizedString(GamesManager.instance.islands[gameToPlay].localizedName);
				left[1].text = text + " :"; // GAME TO PLAY
				right[1].text = localized + " >";
			}
			else if(gameMode == 4){
				var max = GamesManager.instance.boards.Count;
				if(gameToPlay >= max) gameToPlay = 0;
				if(gameToPlay < 0) gameToPlay = max - 1;

				var text = OptionsManager.instance.GetLocalizedString("TIT27");
				var localized = OptionsManager.instance.GetLocalizedString(GamesManager.instance.boards[gameToPlay].localizedName);
				left[1].text = text + " :"; // GAME TO PLAY
				right[1].text = localized;
			}
		}

		// Modes 1 and 3 force bots and drinkingGame to 0 every frame, and their rows show the
		// TIT18 text instead of a value.
		if(gameMode == 1 || gameMode == 3) {
			bots = 0;
			drinkingGame = 0;
		}

		if(selectedIndex == 2) { // choose bots
			// Bots wrap over 0 to 3.
			bots += xSign;

			var max = 4;
			if(bots >= max) bots = 0;
			if(bots < 0) bots = max - 1;

			var str = GamesManager.instance.GetBotsString(bots);
			var text = OptionsManager.instance.GetLocalizedString("TIT15");
			left[2].text = "< " + text + ":"; // BOTS
			right[2].text = str + " >";

			var text2 = OptionsManager.instance.GetLocalizedString("TIT18");
			if(gameMode == 1 || gameMode == 3) {
				right[2].text = text2 + " >";
			}
		}
		else {
			var str = GamesManager.instance.GetBotsString(bots);
			var text = OptionsManager.instance.GetLocalizedString("TIT15");
			left[2].text = text + ":"; // BOTS
			right[2].text = str + "";

			var text2 = OptionsManager.instance.GetLocalizedString("TIT18");
			if(gameMode == 1 || gameMode == 3) {
				right[2].text = text2;
			}
		}

		if(selectedIndex == 3) { // choose drinking mode
			// Outside board mode the drinking value toggles between 0 and 1.
			if(gameMode != 4) {
				drinkingGame += xSign;

				var max = 2;
				if(drinkingGame >= max) drinkingGame = 0;
				if(drinkingGame < 0) drinkingGame = max - 1;

				var str = GamesManager.instance.GetDrinkingModeString(drinkingGame);
				var text = OptionsManager.instance.GetLocalizedString("OPT10");
				var text2 = OptionsManager.instance.GetLocalizedString("TIT18");
				left[3].text = "< " + text + ":"; // DRINKING GAME
				right[3].text = str + " >";

				if(gameMode == 1 || gameMode == 3 || gameMode == 4) {
					right[3].text = text2 + " >";
				}
			}
			else {
				drinkingGame += xSign;

				// Turns wrap over 10 to 50 inclusive, since the check uses > rather than >=: 50
				// stepped right becomes 10, and 10 stepped left becomes 50.
				var max = 50;
				var min = 10;
				if(drinkingGame > max) drinkingGame = min;
				if(drinkingGame < min) drinkingGame = max;

				var str = "Turns";
				left[3].text = "< " + str + ":"; // TURNS
				right[3].text = drinkingGame + " >";
			}
		}
		else {
			if(gameMode != 4) {
				var str = GamesManager.instance.GetDrinkingModeString(drinkingGame);
				var text = OptionsManager.instance.GetLocalizedString("OPT10");
				var text2 = OptionsManager.instance.GetLocalizedString("TIT18");

				var max = 2;
				if(drinkingGame >= max) drinkingGame = 0;
				if(drinkingGame < 0) drinkingGame = max - 1;

				left[3].text = text + ":"; // DRINKING GAME
				right[3].text = str + "";

				if(gameMode == 1 || gameMode == 3 || gameMode == 4) {
					right[3].text = text2;
				}
			}
			else {
				var max = 50;
				var min = 10;
				if(drinkingGame > max) drinkingGame = min;
				if(drinkingGame < min) drinkingGame = max;

				var str = "Turns";
				left[3].text = "" + str + ":"; // TURNS
				right[3].text = drinkingGame + "";
			}
		}

		// A on any of the four controllers accepts; the popup hides first, the settings are
		// applied, then onAccept runs.
		if(selectedIndex == 4) { // ready

			for(int i = 0; i < 4; i ++) {

				if(ControllerInput.instance.GetButton("A", i)) {
					SetVisible(false);
					ApplySettings();

					if(onAccept != null) {
						onAccept();
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// Forces a state instead of flipping it; passing false for the second argument leaves the
	/// button timeline untouched.
	/// </summary>
	public void SetVisible(bool visible, bool transitionShowButtonIn = true) {
		ToggleVisible(true, visible, transitionShowButtonIn);
	}

	/// <summary>
	/// Seeks the button timeline to 0.9 and deactivates its object.
	/// </summary>
	public void HideButton() {
		var time = Mathf.Abs(button.time - 1);
		button.GotoAndPlay(0.9f);
		button.gameObject.SetActive(false);
	}

	/// <summary>
	/// Flips visible unless overrided, in which case _visible is used. Either way both timelines
	/// are seeked to 2 minus the sequencer's current time plus 0.001; with sequencer.time at 0.5
	/// that is 1.501. The button is skipped when showButton is false.
	/// </summary>
	public void ToggleVisible(bool overrided = false, bool _visible = false, bool showButton = true) {
		Debug.Log("Toggle Visible");

		visible = !visible;

		if(overrided) {
			visible = _visible;
		}

		if(visible) {
			var delta = 2f - sequencer.time + 0.001f;
			sequencer.GotoAndPlay(delta);

			if(showButton) {
				button.GotoAndPlay(delta);
			}
		}
		else {
			var delta = 2f - sequencer.time + 0.001f;
			sequencer.GotoAndPlay(delta);

			if(showButton) {
				button.GotoAndPlay(delta);
			}
		}
	}
}
