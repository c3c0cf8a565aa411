/*
 * Holds the player's options as a singleton. Awake loads localization, finds the screen's
 * resolution entry and reads each setting from PlayerPrefs, writing defaults back so the keys
 * exist. Apply takes menu choices as int codes, pushes them into quality, frame rate, screen,
 * audio and icon settings, and saves them. Other code reads the results through lookups for
 * localized strings and fonts, per-player invert and button prompts. Update switches those prompts
 * between sprite and keyboard form on a timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using System;

/// <summary>
/// One entry of languages. Its position must match the index GetLanguageByID returns and the order
/// of translations on each localization line, and font, when set, replaces text fonts.
/// </summary>
[System.Serializable]
public class LanguageID
{
	[SerializeField]
	public string id;
	[SerializeField]
	public TMP_FontAsset font;
}	

/// <summary>
/// Look of one button prompt. ApplyControllerButtonConfig copies its sprite, overlay and label,
/// with their colors, onto the UI, and picks the entry by the index GetConfig computes.
/// </summary>
[System.Serializable]
public class ButtonConfig
{
	[SerializeField]
	public Rewired.ControllerType id;
	[SerializeField]
	public ControllerLogicBase.Button button;
	[SerializeField]
	public Sprite sprite;
	[SerializeField]
	public Color spriteColor;
	[SerializeField]
	public Sprite overlay;
	[SerializeField]
	public Color overlayColor;
	[SerializeField]
	public string buttonLabel;
	[SerializeField]
	public Color buttonLabelColor;
}

public class OptionsManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it is null until this component wakes.
	/// </summary>
	public static OptionsManager instance;

	//Player Options Stuffs
	public int currentResolution;
	public bool currentFullscreen;
	public bool currentCamEffects = true;
	public int currentGraphics = 3;
	public int[] graphics = new int[] {0,1,2,3,4,5};
	public int currentFPS = 0;
	public int[] fps = new int[] {0,1,2};
	/// <summary>
	/// Volumes are kept as 0-100 percents. The AudioManager values are percent/100 times
	/// maxMusicVol or maxSFXVol, so an SFX percent of 50 gives 1.0.
	/// </summary>
	public int currentMusicVol = 100;
	public int currentSFXVol = 100;
	public float maxSFXVol = 2.0f;
	public float maxMusicVol = 0.3f;
	public bool colorblindModeOn = false;

	/// <summary>
	/// Index into languages and into each localization list.
	/// </summary>
	public int currentLanguage = 0;
	public LanguageID[] languages;
	public bool hydrationMode = true;
	public bool p1Invert = false;
	public bool p2Invert = false;
	public bool p3Invert = false;
	public bool p4Invert = false;

	public int[] controllerIconsType = new int[] {0,1,2};
	/// <summary>
	/// Icon style set by Apply. Styles 0 and 1 hide keyboard labels, 2 and 3 show them, and the
	/// style picks the buttonConfigs block in GetConfig.
	/// </summary>
	public int currentControllerIconsType = 0;
	/// <summary>
	/// Laid out in blocks of four (A, B, X, Y), one block per icon style; see GetConfig.
	/// </summary>
	public List<ButtonConfig> buttonConfigs = new List<ButtonConfig>();
	public List<Sprite> arrowSprites = new List<Sprite>();
	public GameObject buttonPrefab;

	public bool firstPlayerUsesKeyboard = false;
	public string steamLang = "none";
	public float controllerDeadZone = 0.1f;
	public string date = "Feb 10 2017";
	public string version = "0.9.8";

	public int aiSettings = 2;
	public bool disableUI = false;
	public bool useScreenshake = true;
	public bool hasLanguageKey = false;
	public float currentLabelDisplayTime = 5.0f;
	public bool showKeyboardLabels = true;
	/// <summary>
	/// A value of 0 shows prompts as sprites, and any other value shows grey keyboard text. Update
	/// recomputes it each time currentLabelDisplayTimer runs out.
	/// </summary>
	public int currentLabelDisplay = 0;
	public float currentLabelDisplayTimer = 0;

	/// <summary>
	/// Parallel lists filled from Screen.resolutions in Awake; currentResolution indexes both.
	/// </summary>
	public List<int> width = new List<int>();
	public List<int> height = new List<int>();

	/// <summary>
	/// Maps a key to its translations, one per language in languages order; LoadLocalization fills
	/// it.
	/// </summary>
	public Dictionary<string,List<string>> localization = new Dictionary<string, List<string>>();
	public TextAsset textFile;

	/// <summary>
	/// AudioManager and PlayerManager must have set their instances before this runs, since the
	/// audio and colorblind steps use them, and a main camera must exist.
	/// </summary>
	void Awake()
	{
		DLog.Log("Platform: " + Application.platform);
		Application.backgroundLoadingPriority = ThreadPriority.High;
		instance = this;
		DLog.Log("Party Panic Version: " + version + " - " + date);
		LoadLocalization();
		//Hide the cursor on play
		Cursor.visible = false;
		Cursor.lockState=CursorLockMode.Confined;

		// The main camera's pixel size stands for the current screen size when matching a
		// resolution entry.
		int currentHeight = Camera.main.pixelHeight;
		int currentWidth = Camera.main.pixelWidth;

		Debug.Log("Current Screen size: " + currentHeight + " x " + currentWidth);

		for(int i =0; i < Screen.resolutions.Length; i++)
		{
			width.Add(Screen.resolutions[i].width);
			height.Add(Screen.resolutions[i].height);
		}

		List<int> temp1 = new List<int>();
		List<int> temp2 = new List<int>();

		for(int i = 0; i < width.Count; i++)
		{
			if(width[i] == currentWidth)
			{
				temp2.Add(i);
			}
		}

		for(int i = 0; i < height.Count; i++)
		{
			if(height[i] == currentHeight)
			{
				temp1.Add(i);
			}
		}

		// Takes an index whose width and height both match; with several matches, the last one
		// assigned wins. Example: entries 1280x720, 1920x1080, 1920x1080 and a 1920x1080 camera
		// give width matches 1,2 and height matches 1,2, so the result is 2. With no match,
		// currentResolution keeps its prior value.
		for(int i = 0; i < temp1.Count; i++)
		{
			for(int j = 0;  j < temp2.Count; j++)
			{
				if(temp1[i] == temp2[j])
				{
					currentResolution = temp2[j]; // = the resolution of the current screen in our list of resolutions
				}
			}
		}
			
		//check for stored values in playerprefs
		//graphic settings
		if(PlayerPrefs.HasKey("Graphics"))
		{
			currentGraphics = PlayerPrefs.GetInt("Graphics",3);
		}else
		{
			currentGraphics = 3;
		}

		// The value is written back even after a read, so a first run stores the defaults; the
		// settings below follow the same pattern.
		PlayerPrefs.SetInt("Graphics",currentGraphics);
		QualitySettings.SetQualityLevel(currentGraphics,true);

		//Screen mode
		currentFullscreen = Screen.fullScreen;

		//frame rate
		int prevTarget =Application.targetFrameRate;
		Debug.Log("Target framerate : " + prevTarget);
		Application.targetFrameRate = -1;
		QualitySettings.vSyncCount =0;
		if(prevTarget == -1)
		{
			currentFPS = 2;
		}else if(prevTarget == 30)
		{
			currentFPS = 0;
		}	else
		{
			currentFPS = 1;
		}

		// currentFPS comes from the stored FPS key and defaults to 0; it is not applied to the
		// frame rate here.
		currentFPS = 0;
		if(PlayerPrefs.HasKey("FPS"))
		{
			currentFPS = PlayerPrefs.GetInt("FPS");
		}
		PlayerPrefs.SetInt("FPS",currentFPS);

		//Language
		if(PlayerPrefs.HasKey("Language"))
		{
			currentLanguage = PlayerPrefs.GetInt("Language",0);
			hasLanguageKey = true;
		}else
		{
			// With no stored language, Steam's game language name goes through GetLanguageByID
			// when Steam is up; otherwise the index is 0.
			if(SteamManager.Initialized)
			{
				string steamLang = Steamworks.SteamApps.GetCurrentGameLanguage();
				this.steamLang = steamLang;
				currentLanguage = GetLanguageByID(steamLang);
			}else
			{
				currentLanguage = 0;
			}

			hasLanguageKey = false;
		}

		PlayerPrefs.SetInt("Language",currentLanguage);


		hydrationMode = false;
		if(PlayerPrefs.HasKey("DrinkingGame"))
		{
			int cachedValue = PlayerPrefs.GetInt("DrinkingGame",0);
			// Stored as 1 for on and 0 for off.
			hydrationMode = cachedValue == 0 ? false : true;
		}else
		{
			hydrationMode = false;
		}

		PlayerPrefs.SetInt("DrinkingGame",hydrationMode ? 1 : 0 );

		if(PlayerPrefs.HasKey("ControllerIcons"))
		{
			currentControllerIconsType = PlayerPrefs.GetInt("ControllerIcons",0);
		}
		else
		{
			currentControllerIconsType = 0;
		}

		// Styles 0 and 1 show sprite prompts only, and other styles allow keyboard labels, as
		// Apply does.
		if(currentControllerIconsType == 0 || currentControllerIconsType == 1)
		{
			showKeyboardLabels = false;
		}
		else
		{
			showKeyboardLabels = true;
		}

		PlayerPrefs.SetInt("ControllerIcons",currentControllerIconsType);

		// AI Options
		if(PlayerPrefs.HasKey("AISettings"))
		{
			aiSettings = PlayerPrefs.GetInt("AISettings",2);
		}
		else
		{
			aiSettings = 2;
		}

		PlayerPrefs.SetInt("AISettings", aiSettings);



		//Audio
		if(PlayerPrefs.HasKey("SFX"))
		{
			DLog.Log("Has key SFX");
			AudioManager.instance.sfxVolume = PlayerPrefs.GetFloat("SFX");
			// Prefs hold the scaled volume, so dividing by the max recovers the percent: SFX 1.0
			// with a max of 2.0 gives 50. The int cast drops fractions.
			currentSFXVol =(int)(100*(AudioManager.instance.sfxVolume /maxSFXVol));
		}

		if(PlayerPrefs.HasKey("Music"))
		{
			AudioManager.instance.gameMusicVolume = PlayerPrefs.GetFloat("Music");
			currentMusicVol = (int)(100*(AudioManager.instance.gameMusicVolume / maxMusicVol));
		}	

		if(PlayerPrefs.HasKey("Screenshake"))
		{
			DLog.Log("has key screenshake");
			int screenShakeValue = PlayerPrefs.GetInt("Screenshake", 0);
			DLog.Log("Key: " + screenShakeValue);
			// Screenshake and ColorblindMode use the opposite encoding to DrinkingGame: stored 0
			// means on, matching Apply's codes.
			useScreenshake = screenShakeValue == 0 ? true : false;
		}else
		{
			DLog.Log("does not have screenshake key");
		}

		if(PlayerPrefs.HasKey("ColorblindMode"))
		{
			colorblindModeOn = PlayerPrefs.GetInt("ColorblindMode", 0) == 0 ? true : false;
		}
			
		// Runs even with no stored key, so the default flag still reaches PlayerManager.
		ApplyColorblindSettings(colorblindModeOn);

	}

	/// <summary>
	/// Sends colorblindModeOn to PlayerManager; both callers pass that same field.
	/// </summary>
	void ApplyColorblindSettings(bool colorblindMode)
	{
		PlayerManager.instance.UpdateColorblindColors(colorblindModeOn);
	}

	public void Start()
	{
		// NetworkManager.instance must be set by the time Start runs; the version string is
		// reported as an event.
		NetworkManager.instance.LogGoogleEvent("Version", version, string.Empty);
	}


		

	//GLOBAL KEY DISPlAY SYSTEM

	public string GetButtonStringForTMP(RulesButtons button)
	{
		// Mode 0 gives a TextMeshPro sprite tag indexed by GetSpriteIDFromButton; any other mode
		// gives the keyboard binding in grey parentheses.
		if(currentLabelDisplay == 0)
		{
			return "<sprite=" + GetSpriteIDFromButton(button) + ">";
		}
		else
		{
			return "<#AAAAAA>(" + GetKeyboardFromButton(button) + ")</color>";
		}
	}

	public string GetKeyboardFromButton(RulesButtons button)
	{
		// Reads bindings only from the first keyboard map and the first mouse map of Rewired
		// player 0.
		List<Rewired.ControllerMap> keyboardMap = Rewired.ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps(Rewired.ControllerType.Keyboard).ToList();
		List<Rewired.ControllerMap> mouseMap = Rewired.ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps(Rewired.ControllerType.Mouse).ToList();
		int actionID;
		string action = string.Empty;
		string input = string.Empty;
		Rewired.ActionElementMap[] actionMap;

		switch(button)
		{
		case RulesButtons.A:
			action = "A";
			actionID = Rewired.ReInput.mapping.GetAction(action).id;
			if(keyboardMap.Count > 0)
			{
				actionMap = keyboardMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					// Element names are appended with no separator, so two bound keys run
					// together.
					input += actionMap[i].elementIdentifierName;
				}
			}

			if(mouseMap.Count > 0)
			{
				actionMap = mouseMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input += actionMap[i].elementIdentifierName;
				}
			}


			break;

		case RulesButtons.B:
			action = "B";

			actionID = Rewired.ReInput.mapping.GetAction(action).id;
			if(keyboardMap.Count > 0)
			{
				actionMap = keyboardMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input += actionMap[i].elementIdentifierName;
				}
			}

			if(mouseMap.Count > 0)
			{
				actionMap = mouseMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input += actionMap[i].elementIdentifierName;
				}
			}

			break;

		case RulesButtons.X:
			action = "X";
			actionID = Rewired.ReInput.mapping.GetAction(action).id;
			if(keyboardMap.Count > 0)
			{
				actionMap = keyboardMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input += actionMap[i].elementIdentifierName;
				}
			}

			if(mouseMap.Count > 0)
			{
				actionMap = mouseMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input += actionMap[i].elementIdentifierName;
				}
			}


			break;

		case RulesButtons.Y:
			action = "Y";
			actionID = Rewired.ReInput.mapping.GetAction(action).id;
			if(keyboardMap.Count > 0)
			{
				actionMap = keyboardMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input += actionMap[i].elementIdentifierName;
				}
			}

			if(mouseMap.Count > 0)
			{
				actionMap = mouseMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input += actionMap[i].elementIdentifierName;
				}
			}


			break;

			// For the stick, the X bindings collect into input1 and the Y bindings into action1,
			// and the result puts the Y names before the X names.
			case RulesButtons.LStick:
			action = "Left Stick X";
			string action1 = string.Empty;
			string input1 = string.Empty;
		
			actionID = Rewired.ReInput.mapping.GetAction(action).id;
			if(keyboardMap.Count > 0)
			{
				actionMap = keyboardMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input1 += actionMap[i].elementIdentifierName;
				}
			}

			if(mouseMap.Count > 0)
			{
				actionMap = mouseMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					input1 += actionMap[i].elementIdentifierName;
				}
			}

			action = "Left Stick Y";
			actionID = Rewired.ReInput.mapping.GetAction(action).id;
			actionID = Rewired.ReInput.mapping.GetAction(action).id;
			if(keyboardMap.Count > 0)
			{
				actionMap = keyboardMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					action1 += actionMap[i].elementIdentifierName;
				}
			}

			if(mouseMap.Count > 0)
			{
				actionMap = mouseMap[0].GetElementMapsWithAction(actionID);
				for(int i =0; i < actionMap.Length; i++)
				{
					action1 += actionMap[i].elementIdentifierName;
				}
			}
				
			input = action1 + input1;
			break;
		}

		// When all four arrow names appear, the whole string becomes "Arrows" and any other names
		// are dropped; for example, X on Left/Right Arrow and Y on Up/Down Arrow gives "Arrows".
		// Otherwise each arrow name is shortened in place.
		if (input.Contains ("Left Arrow") && input.Contains ("Right Arrow") && input.Contains ("Up Arrow") && input.Contains ("Down Arrow")) 
		{
			input = input.Replace ("Left Arrow", string.Empty);
			input = input.Replace ("Right Arrow", string.Empty);
			input = input.Replace ("Down Arrow", string.Empty);
			input = input.Replace ("Up Arrow", string.Empty);
			input = "Arrows";
		} 
		else {
			input= input.Replace("Left Arrow","Left");
			input = input.Replace("Right Arrow","Right");
			input = input.Replace("Down Arrow","Down");
			input = input.Replace("Up Arrow","Up");
		}

		input = input.Replace("Right Mouse Button","RMB");
		input = input.Replace("Left Mouse Button","LMB");
		input = input.Replace("Middle Mouse Button","MMB");
		input = input.Replace("Left Shift","LShift");
		input = input.Replace("Right Shift","RShift");

		return input;
	}

	public void Update()
	{
		// Uses the Chronos "Global Time" clock, so the cycle follows that clock's time scale.
		float deltaTime = Chronos.Timekeeper.instance.Clock ("Global Time").deltaTime;
		currentLabelDisplayTimer -= deltaTime;
		// Every currentLabelDisplayTime seconds the mode is recomputed. With no joysticks it is 1;
		// with joysticks it is 0 when keyboard labels are off, or else it alternates between 0 and
		// 1 because Repeat wraps 2 back to 0.
		if(currentLabelDisplayTimer <= 0)
		{
			currentLabelDisplayTimer = currentLabelDisplayTime;
			currentLabelDisplay++;

			if(!showKeyboardLabels)
			{
				if(GetConnectedControllerCount() == 0)
				{
					currentLabelDisplay =1;
				}else
				{
					currentLabelDisplay = 0;
				}
			}
			else
			{
				if(GetConnectedControllerCount() == 0)
				{
					currentLabelDisplay =1;
				}else
				{
					currentLabelDisplay =(int) Mathf.Repeat(currentLabelDisplay,2);

				}
			}
		}
	}

	public int GetConnectedControllerCount()
	{
		// Counts the joysticks Rewired knows; keyboard and mouse are not counted.
		return Rewired.ReInput.controllers.joystickCount;
	}


	//END
	//GAME SPECIFIC BUTTON CONFIG SYSTEM


	public int GetSpriteIDFromButton(RulesButtons button)
	{
		// Returns sprite indices for the TextMeshPro sprite tag. Styles 0 and 2 share one set,
		// style 1 and any other style use the second set, and LStick gives the same index for
		// every style.
		int iconType = OptionsManager.instance.currentControllerIconsType;
		//0 = Xbox
		//1 = Xbox Color
		//2 = PS
		switch(button)
		{
		case RulesButtons.A:
			{
				switch(iconType)
				{
				case 0:
					return 5;
				case 1:
					return 4;
				case 2:
					return 5;
				default:
					return 4;
				}			
			}

		case RulesButtons.B:
			{
				switch(iconType)
				{
				case 0:
					return 6;
				case 1:
					return 1;
				case 2:
					return 6;
				default:
					return 1;
				}	
			}

		case RulesButtons.X:
			{
				switch(iconType)
				{
				case 0:
					return 7;
				case 1:
					return 2;
				case 2:
					return 7;
				default:
					return 2;
				}	
			}

		case RulesButtons.Y:
			{
				switch(iconType)
				{
				case 0:
					return 8;
				case 1:
					return 3;
				case 2:
					return 8;
				default:
					return 3;
				}	
			}

		case RulesButtons.LStick:
			{
				return 9;
			}

		}

		// Buttons without a case get sprite 0.
		return 0;	
	}

	public string GetControllerButton(string xboxButton)
	{
		return "ERR";
	}

	public void ApplyControllerButtonConfig(Image image,TextMeshProUGUI label,Image overlay,ControllerLogicBase.Button button)
	{
		// The button's look for the current icon type, from the config GetConfig picks; without one, or before the
		// prompt is built, the prompt keeps its look.
		int config = GetConfig(button);
		if(image == null || config < 0 || config >= buttonConfigs.Count)
		{
			return;
		}

		ButtonConfig c = buttonConfigs[config];
		image.sprite = c.sprite;
		image.color = c.spriteColor;
		overlay.sprite = c.overlay;
		overlay.color = c.overlayColor;
		label.text = c.buttonLabel;
		label.color = c.buttonLabelColor;
	}

	/// <summary>
	/// Index into buttonConfigs, computed as style times 4 plus A=0, B=1, X=2, Y=3: style 1 with X
	/// gives 6. Style 3, any other style, or any other button gives -1, which
	/// ApplyControllerButtonConfig treats as no config.
	/// </summary>
	public int GetConfig(ControllerLogicBase.Button button)
	{
		switch(currentControllerIconsType)
		{
		case 0:
			switch(button)
			{
			case ControllerLogicBase.Button.A:
				return 0;
			
			case ControllerLogicBase.Button.B:
				return 1;

			case ControllerLogicBase.Button.X:
				return 2;

			case ControllerLogicBase.Button.Y:
				return 3;
			}
			break;

		case 1:
			switch(button)
			{
			case ControllerLogicBase.Button.A:
				return 4;

			case ControllerLogicBase.Button.B:
				return 5;

			case ControllerLogicBase.Button.X:
				return 6;

			case ControllerLogicBase.Button.Y:
				return 7;
			}
			break;

		case 2:
			switch(button)
			{
			case ControllerLogicBase.Button.A:
				return 8;

			case ControllerLogicBase.Button.B:
				return 9;

			case ControllerLogicBase.Button.X:
				return 10;

			case ControllerLogicBase.Button.Y:
				return 11;
			}
			break;
		}
		return -1;
	}

	/// <summary>
	/// Maps a Steam language name to an index into languages; null, empty or unlisted names fall
	/// back to 0.
	/// </summary>
	public int GetLanguageByID(string id)
	{
		Debug.Log("Get Current game language: [" + id + "]");
		if(string.IsNullOrEmpty(id)) //English
		{
			return 0;
		}

		switch(id)
		{
		case "english":
			return 0;

		case "french":
			return 1;

		case "german":
			return 2;

		case "spanish":
			return 3;

		case "japanese":
			return 4;
		}



		return 0;
	}

	/// <summary>
	/// Converts the percents to AudioManager volumes, stores the scaled floats rather than the
	/// percents, and saves at once: music 50 with a max of 0.3 stores 0.15.
	/// </summary>
	public void ApplyAudio(int music, int sfx)
	{
		currentMusicVol = music;
		currentSFXVol = sfx;
		AudioManager.instance.sfxVolume = ((float)currentSFXVol/100) * maxSFXVol;
		AudioManager.instance.gameMusicVolume = ((float)currentMusicVol/100)* maxMusicVol;
		PlayerPrefs.SetFloat("SFX",AudioManager.instance.sfxVolume);
		PlayerPrefs.SetFloat("Music",AudioManager.instance.gameMusicVolume);
		PlayerPrefs.Save();
		DLog.Log("OptionsManager::Saved prefs");
	}


	/// <summary>
	/// Player numbers 0-3 map to p1-p4, and any other number reads as not inverted.
	/// </summary>
	public bool GetInvert(int playerNum)
	{
		switch(playerNum)
		{
		case 0:
			return p1Invert;
		case 1:
			return p2Invert;
		case 2:
			return p3Invert;
		case 3:
			return p4Invert;
		}

		return false;
	}

	/// <summary>
	/// The codes are menu option indices; for fullscreen, cam, screenshake and colorblindMode, 0
	/// means on. res must index the width and height lists from Awake, and lang must index the
	/// languages array.
	/// </summary>
	public void Apply(int res, int fullscreen, int quality, int fps, int cam, int music, int sfx, int lang, int controller, int screenshake, int colorblindMode)
	{
		DLog.Log("Applly::controller: " + controller);
		currentResolution = res;
		if(fullscreen == 0)
		{
			currentFullscreen = true;
		}else
		{
			currentFullscreen = false;
		}

		currentGraphics = quality;
		currentLanguage = lang;

		currentMusicVol = music;
		currentSFXVol = sfx;

		if(cam == 0)
		{
			currentCamEffects = true;
		}else
		{
			currentCamEffects = false;
		}

		if(screenshake == 0)
		{
			useScreenshake = true;
		}else
		{
			useScreenshake = false;
		}

		colorblindModeOn = colorblindMode == 0 ? true : false;
		ApplyColorblindSettings(colorblindModeOn);

		QualitySettings.SetQualityLevel(currentGraphics,true);
		// fps 0 caps at 30 with vSync every second frame, 1 caps at 60 with vSync every frame, and
		// anything else removes the cap and turns vSync off.
		if(fps == 0)
		{
			Application.targetFrameRate =30;
			QualitySettings.vSyncCount =2;
		}else if(fps == 1)
		{
			Application.targetFrameRate =60;
			QualitySettings.vSyncCount = 1;
		}else
		{
			Application.targetFrameRate = -1;
			QualitySettings.vSyncCount =0;
		}


		currentFPS = fps;
		PlayerPrefs.SetInt("FPS",currentFPS);
		PlayerPrefs.SetInt("Graphics",currentGraphics);
		Screen.SetResolution(width[currentResolution],height[currentResolution],currentFullscreen);
		//Pass values to audiomanager hre instead of bolt global event listener
		AudioManager.instance.sfxVolume = ((float)currentSFXVol/100) * maxSFXVol;
		AudioManager.instance.gameMusicVolume = ((float)currentMusicVol/100)* maxMusicVol;
		Debug.Log("Applying new settings beep boop");
		PlayerPrefs.SetFloat("SFX",AudioManager.instance.sfxVolume);
		PlayerPrefs.SetFloat("Music",AudioManager.instance.gameMusicVolume);
		PlayerPrefs.SetInt("Language",currentLanguage);

		//Set the controller icon type
		currentControllerIconsType = controller;

		// Styles 0 and 1 use sprite prompts only, and 2 and 3 turn on keyboard labels; any other
		// value is stored as given, with showKeyboardLabels unchanged.
		if(controller == 0)
		{
			currentControllerIconsType = 0; //Xbox
			showKeyboardLabels = false;
		}
		else if(controller == 1)
		{
			currentControllerIconsType = 1; //XboxColor
			showKeyboardLabels = false;
		}
		else if(currentControllerIconsType == 2)
		{
			currentControllerIconsType = 2; //Ps
			showKeyboardLabels = true;
		}
		//CurrentControllerIconsType currently represents the icon style to use.

		else if(currentControllerIconsType == 3)
		{
			currentControllerIconsType = 3;
			showKeyboardLabels = true;
		}

		PlayerPrefs.SetInt("ControllerIcons",currentControllerIconsType);
		// The raw codes are stored, so Awake reads them back with the same 0-means-on rule.
		PlayerPrefs.SetInt("Screenshake",screenshake);
		PlayerPrefs.SetInt("ColorblindMode", colorblindMode);
		PlayerPrefs.Save();


		if(ChatManager.instance != null)
		{
			// Only when ChatManager exists, reruns Awake on each SetLocalizedFont component under
			// the chat object.
			SetLocalizedFont[] fonts = ChatManager.instance.gameObject.GetComponentsInChildren<SetLocalizedFont>();

			for(int i =0; i < fonts.Length; i++)
			{
				fonts[i].Awake(); //updating language changing 
			}
		}
	}

	public void LoadLocalization()
	{
		if(textFile == null)
		{
			Debug.LogError("No localization file found!! - This is super bad!");
		}

		string data = textFile .text;
		// Lines split on \n or \r separately, so CRLF files yield empty lines in between; these
		// give an empty key and are skipped below.
		string[] temp = Regex.Split(data, "\n|\r|\r\n");

		for(int i =0; i < temp.Length; i++)
		{
			//skip line 1
			if(i == 0) //Skip English (English, English = """,,,,,,,""")
			{
				continue;
			}

			// Fields split on every '=': field 0 is the key, fields 1 and 2 are skipped, and the
			// rest are per-language strings. Example: Hello=a=b=Hello=Bonjour stores Hello ->
			// [Hello, Bonjour]. A translation containing '=' splits into extra fields.
			string[] entries = Regex.Split(temp[i],"=");
			List<string> l = new List<string>();
			string key = string.Empty;

			for(int j =0; j < entries.Length; j++)
			{
				if(j == 0) //Key (Hello etc)
				{
					key = entries[j];
				}
				else if(j == 1 || j == 2) //skip desc
				{
					continue;
				}
				else
				{
					l.Add(entries[j]);
				}
			}
				
			if(!string.IsNullOrEmpty(key))
			{
				// Dictionary.Add throws on a repeated key, so each key may appear only once in the
				// file.
				localization.Add(key,l);
			}

		}

		Debug.Log("Localization Created");
	}

	/// <summary>
	/// Swaps in the current language's font when one is set. For the language with id "JA" it also
	/// lowers the size by 2, and each further call lowers it again.
	/// </summary>
	public void SetLocalizedFont(GameObject g)
	{
		TMP_FontAsset newFont = OptionsManager.instance.GetLocalizedFont();
		if(newFont != null)
		{
			g.GetComponent<TextMeshProUGUI>().font = newFont;
		}

		if(instance.languages[instance.currentLanguage].id == "JA")
		{
			//If current lang is JA, reduce
			g.GetComponent<TextMeshProUGUI>().fontSize -= 2;
		}
	}


	public string GetLocalizedString(string id)
	{
		
		int currentLanguage = this.currentLanguage;

		if(localization.ContainsKey(id))
		{
			// A known key whose list does not cover the language index returns "error", and an
			// unknown key returns an empty string.
			if(localization[id].WithinRange(currentLanguage))
			{
				return localization[id][currentLanguage];
			}else
			{
				DLog.Log("OptionsManager::GetLocalizedString error: id: " + id + " - lang: " + currentLanguage);
				return "error";
			}
		}

		return string.Empty;
	}

	public TMP_FontAsset GetLocalizedFont()
	{
		// Null when the language entry has no font, and SetLocalizedFont then keeps the current
		// font.
		return languages[currentLanguage].font;
	}

}
