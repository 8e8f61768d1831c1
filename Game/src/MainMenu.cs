/*
 * Builds and runs a two-page front-end menu: a main page with seven buttons under a logo, and an
 * options page of toggle buttons under a header. Every sprite is created hidden when the menu
 * starts. A page appears and disappears one sprite at a time through chains of delayed Invoke
 * calls that move the shared _btnIndex cursor. The CheckForInput coroutine starts reading keys
 * only once a page is fully shown. Touch events and keyboard selection both end in
 * HandleButtonClick, which toggles a preference in place, shows or hides the win/loss stats row,
 * or starts the page's exit animation with a pending destination. Leaving the menu fades the
 * camera and audio, detaches listeners, stores the destination in GameManager and loads the Loader
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using ObtaNo;
using UnityEngine;

/// <summary>
/// Only one page is active at a time: the base class's _currentBtns points at either _mainMenuBtns
/// or _optionsMenuBtns. Index 0 of each array is a title sprite that can't be clicked, so keyboard
/// selection starts at 1 and never goes below it.
/// </summary>
public class MainMenu : Menu
{
	/// <summary>
	/// Each button's id is set to one of these strings, and HandleButtonClick switches on it, so a
	/// new button needs both a constant and a matching case.
	/// </summary>
	private const string SINGLE_PLAYER = "singlePlayer";
	private const string SPLIT_SCREEN = "splitScreen";
	private const string PRACTICE_MODE = "practiceMode";
	private const string STATS = "stats";
	private const string OPTIONS = "options";
	private const string CREDITS = "credits";
	private const string EXIT = "exit";
	private const string CONTROLS_LIST = "controlsList";
	private const string PRETTY_EFFECTS_ON = "prettyEffectsOn";
	private const string PRETTY_EFFECTS_OFF = "prettyEffectsOff";
	private const string CPU_EASY = "cpuEasy";
	private const string CPU_MEDIUM = "cpuMedium";
	private const string CPU_HARD = "cpuHard";
	private const string CPU_INSANE = "cpuInsane";
	private const string MATCH_LENGTH_5 = "matchLength5";
	private const string MATCH_LENGTH_10 = "matchLength10";
	private const string MATCH_LENGTH_15 = "matchLength15";
	private const string MATCH_LENGTH_20 = "matchLength20";
	private const string MODIFIERS_ON = "modifiersOn";
	private const string MODIFIERS_OFF = "modifiersOff";
	private const string CONTROLS_MOUSE = "controlsMouse";
	private const string CONTROLS_KEYBOARD = "controlsKeyboard";
	private const string SOUND_ON = "soundOn";
	private const string SOUND_OFF = "soundOff";
	private const string BACK = "back";
	/// <summary>
	/// _mainMenuBtns stays fixed once built. _optionsMenuBtns holds only the currently visible
	/// variant of each option row and is rebuilt every time the options page opens.
	/// </summary>
	private UISprite[] _mainMenuBtns;
	private UISprite[] _optionsMenuBtns;
	/// <summary>
	/// Cursor for the staggered show and hide animations, shared by both pages, so only one
	/// animation chain may run at a time.
	/// </summary>
	private int _btnIndex;
	/// <summary>
	/// Destination chosen when a page starts leaving. It is read when the hide animation ends to
	/// choose between loading a scene and switching page.
	/// </summary>
	private string _pendingLevel;
	/// <summary>
	/// One marker sprite that sits beside the selected entry of whichever page is shown.
	/// </summary>
	private UISprite _indicator;
	/// <summary>
	/// True only while a page is fully shown. It keeps the CheckForInput loop running and gates
	/// both Transition*Out methods.
	/// </summary>
	private bool _inputEnabled;

	// stats
	private UISprite[] _statsItems;
	/// <summary>
	/// Whether the stats row sprites currently exist; RemoveAllStats resets it.
	/// </summary>
	private bool _statsShowing;

	// main menu
	private UISprite _logo;
	private UIButton _singlePlayer;
	private UIButton _splitScreen;
	private UIButton _practiceMode;
	private UIButton _stats;
	private UIButton _options;
	private UIButton _credits;
	private UIButton _exit;

	// options menu
	private UISprite _optionsHeader;
	private UIButton _controlsList;
	/// <summary>
	/// Toggle options come as on/off pairs or cycling sets placed on the same pixel row. Only one
	/// of each set is visible, so pressing one swaps it for the next in place.
	/// </summary>
	private UIButton _prettyEffectsOn;
	private UIButton _prettyEffectsOff;
	private UIButton _cpuDiffEasy;
	private UIButton _cpuDiffMedium;
	private UIButton _cpuDiffHard;
	private UIButton _cpuDiffInsane;
	private UIButton _matchLength5;
	private UIButton _matchLength10;
	private UIButton _matchLength15;
	private UIButton _matchLength20;
	private UIButton _modifiersOn;
	private UIButton _modifiersOff;
	private UIButton _controlsMouse;
	private UIButton _controlsKeyboard;
	private UIButton _soundOn;
	private UIButton _soundOff;
	private UIButton _back;

	/// <summary>
	/// Makes sure this object has an AudioSource for button sounds, and stops it from playing a
	/// clip as soon as it is added.
	/// </summary>
	private void Awake()
	{
		if (GetComponent<AudioSource>() == null)
		{
			gameObject.AddComponent<AudioSource>();
			audio.playOnAwake = false;
		}
	}

	protected override void Start()
	{
		base.Start();
		// Sets the shared UI audio source volume before any button sound plays.
		UI.instance.GetComponent<AudioSource>().volume = 0.35f;
		// Both pages must be built before any transition, because the transitions and
		// SetCurrentOptionButtons index into their sprites.
		CreateMainMenu();
		CreateOptionsMenu();

		// The flag is cleared at once so it only affects this one menu load; without it set, the
		// main page opens.
		if (GameManager.ShowOptionsFirst)
		{
			GameManager.ShowOptionsFirst = false;
			TransitionOptionsMenuIn();
		}
		else
		{
			TransitionMainMenuIn();
		}
	}

	/// <summary>
	/// Polls the input buttons once per frame while _inputEnabled stays true. At most one branch
	/// acts per frame, checked in the order down, up, select, back. Example on the main page: with
	/// _currentBtn at 7 (exit), pressing down does nothing; with it at 1, pressing up does nothing,
	/// because index 0 is the logo.
	/// </summary>
	private IEnumerator CheckForInput()
	{
		while (_inputEnabled)
		{
			if (Input.GetButtonDown(Constants.MENU_NAVIGATE_DOWN) && _currentBtn < _currentBtns.Length - 1)
			{
				_currentBtn++;
				SetIndicatorPosition(_currentBtns[_currentBtn].position);
				PlayButtonAppearSound();
			}
			else if (Input.GetButtonDown(Constants.MENU_NAVIGATE_UP) && _currentBtn > 1)
			{
				_currentBtn--;
				SetIndicatorPosition(_currentBtns[_currentBtn].position);
				PlayButtonAppearSound();
			}
			else if (Input.GetButtonUp(Constants.MENU_SELECT))
			{
				// The navigation bounds keep _currentBtn between 1 and the last index, so this
				// selects a button rather than the title sprite.
				HandleButtonClick(_currentBtns[_currentBtn] as UIButton);
				PlayButtonSelectSound();
			}
			else if (Input.GetButtonUp(Constants.MENU_BACK) && !_back.hidden)
			{
				HandleButtonClick(_back);
				PlayButtonSelectSound();
			}

			// Yielding null waits one frame, so GetButtonDown and GetButtonUp each register once
			// per press.
			yield return null;
		}
	}

	/// <summary>
	/// Back request from the base class. It is ignored on the main page, where _back is hidden;
	/// otherwise it is handled exactly like pressing the back button.
	/// </summary>
	protected override void GoBack()
	{
		if (_back.hidden)
			return;

		HandleButtonClick(_back);
		PlayButtonSelectSound();
	}

	protected override void SetIndicatorPosition(Vector3 pos)
	{
		// Moves the marker 19 units left of the button's position so it sits beside the entry
		// rather than on top of it.
		pos.x -= 19;
		_indicator.position = pos;
	}

	//////////////////////////////////////////////////////////////////////MAIN MENU - START////////////////////////////////////////////////////////////////////////////////

	private void CreateMainMenu()
	{
		// logo
		_logo = UI.firstToolkit.addSprite("gui_logo.png", 0, 0);
		// pixelsFromBottomLeft takes the distance from the bottom first and from the left second.
		// Every entry shares a left edge of 50, and the rows step down by 40, from the logo at 330
		// to exit at 50.
		_logo.pixelsFromBottomLeft(330, 50);
		// Everything starts hidden; the staggered animations reveal it.
		_logo.hidden = true;

		// singlePlayer
		_singlePlayer = UIButton.create("gui_singlePlayer.png", "gui_singlePlayer_down.png", 0, 0);
		_singlePlayer.pixelsFromBottomLeft(290, 50);
		_singlePlayer.touchDownSound = buttonSound;
		_singlePlayer.id = SINGLE_PLAYER;
		_singlePlayer.hidden = true;


		// splitScreen
		_splitScreen = UIButton.create("gui_splitScreen.png", "gui_splitScreen_down.png", 0, 0);
		_splitScreen.pixelsFromBottomLeft(250, 50);
		_splitScreen.touchDownSound = buttonSound;
		_splitScreen.id = SPLIT_SCREEN;
		_splitScreen.hidden = true;


		// practiceMode
		_practiceMode = UIButton.create("gui_practiceMode.png", "gui_practiceMode_down.png", 0, 0);
		_practiceMode.pixelsFromBottomLeft(210, 50);
		_practiceMode.touchDownSound = buttonSound;
		_practiceMode.id = PRACTICE_MODE;
		_practiceMode.hidden = true;


		// stats
		_stats = UIButton.create("gui_stats.png", "gui_stats_down.png", 0, 0);
		_stats.pixelsFromBottomLeft(170, 50);
		_stats.touchDownSound = buttonSound;
		_stats.id = STATS;
		_stats.hidden = true;


		// options
		_options = UIButton.create("gui_options.png", "gui_options_down.png", 0, 0);
		_options.pixelsFromBottomLeft(130, 50);
		_options.touchDownSound = buttonSound;
		_options.id = OPTIONS;
		_options.hidden = true;


		// credits
		_credits = UIButton.create("gui_credits.png", "gui_credits_down.png", 0, 0);
		_credits.pixelsFromBottomLeft(90, 50);
		_credits.touchDownSound = buttonSound;
		_credits.id = CREDITS;
		_credits.hidden = true;


		// exit
		_exit = UIButton.create("gui_exit.png", "gui_exit_down.png", 0, 0);
		_exit.pixelsFromBottomLeft(50, 50);
		_exit.touchDownSound = buttonSound;
		_exit.id = EXIT;
		_exit.hidden = true;

		// This order is both the reveal order and the keyboard order. Index 0 being the logo is
		// why selection starts at 1.
		_mainMenuBtns = new UISprite[]{
			_logo,
			_singlePlayer, _splitScreen, _practiceMode, _stats, _options, _credits, _exit
		};

		// Both pages share this indicator, and it is created here, so CreateMainMenu must run
		// before any transition.
		_indicator = UI.firstToolkit.addSprite("gui_indicator.png", 0, 0);
		_indicator.hidden = true;

		AddMainMenuListeners(true);
	}

	/// <summary>
	/// Passing false detaches the handlers before the scene changes.
	/// </summary>
	private void AddMainMenuListeners(bool doAdd)
	{
		// Each button subscribes once per call with true, so calling it twice with true would make
		// HandleButtonClick fire twice per touch.
		if (doAdd)
		{
			_singlePlayer.onTouchUpInside += HandleButtonClick;
			_splitScreen.onTouchUpInside += HandleButtonClick;
			_practiceMode.onTouchUpInside += HandleButtonClick;
			_stats.onTouchUpInside += HandleButtonClick;
			_options.onTouchUpInside += HandleButtonClick;
			_credits.onTouchUpInside += HandleButtonClick;
			_exit.onTouchUpInside += HandleButtonClick;
		}
		else
		{
			_singlePlayer.onTouchUpInside -= HandleButtonClick;
			_splitScreen.onTouchUpInside -= HandleButtonClick;
			_practiceMode.onTouchUpInside -= HandleButtonClick;
			_stats.onTouchUpInside -= HandleButtonClick;
			_options.onTouchUpInside -= HandleButtonClick;
			_credits.onTouchUpInside -= HandleButtonClick;
			_exit.onTouchUpInside -= HandleButtonClick;
		}
	}
	//////////////////////////////////////////////////////////////////////MAIN MENU - END//////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////OPTIONS MENU - START/////////////////////////////////////////////////////////////////////////////

	private void CreateOptionsMenu()
	{
		// optionsHeader
		_optionsHeader = UI.firstToolkit.addSprite("gui_optionsHeader.png", 0, 0);
		// The header sits one row above the logo's row (370 against 330) because the options page
		// has one more row.
		_optionsHeader.pixelsFromBottomLeft(370, 50);
		_optionsHeader.hidden = true;

		// controls
		_controlsList = UIButton.create("gui_controls.png", "gui_controls_down.png", 0, 0);
		_controlsList.pixelsFromBottomLeft(330, 50);
		_controlsList.touchDownSound = buttonSound;
		_controlsList.id = CONTROLS_LIST;
		_controlsList.hidden = true;


		// prettyEffectsOn
		_prettyEffectsOn = UIButton.create("gui_effectsOn.png", "gui_effectsOn_down.png", 0, 0);
		// The on and off variants share row 290; only the one matching the saved preference is
		// shown.
		_prettyEffectsOn.pixelsFromBottomLeft(290, 50);
		_prettyEffectsOn.touchDownSound = buttonSound;
		_prettyEffectsOn.id = PRETTY_EFFECTS_ON;
		_prettyEffectsOn.hidden = true;


		// prettyEffectsOff
		_prettyEffectsOff = UIButton.create("gui_effectsOff.png", "gui_effectsOff_down.png", 0, 0);
		_prettyEffectsOff.pixelsFromBottomLeft(290, 50);
		_prettyEffectsOff.touchDownSound = buttonSound;
		_prettyEffectsOff.id = PRETTY_EFFECTS_OFF;
		_prettyEffectsOff.hidden = true;


		// cpuDiffEasy
		_cpuDiffEasy = UIButton.create("gui_cpuDifficultyEasy.png", "gui_cpuDifficultyEasy_down.png", 0, 0);
		_cpuDiffEasy.pixelsFromBottomLeft(250, 50);
		_cpuDiffEasy.touchDownSound = buttonSound;
		_cpuDiffEasy.id = CPU_EASY;
		_cpuDiffEasy.hidden = true;


		// cpuDiffMedium
		_cpuDiffMedium = UIButton.create("gui_cpuDifficultyMedium.png", "gui_cpuDifficultyMedium_down.png", 0, 0);
		_cpuDiffMedium.pixelsFromBottomLeft(250, 50);
		_cpuDiffMedium.touchDownSound = buttonSound;
		_cpuDiffMedium.id = CPU_MEDIUM;
		_cpuDiffMedium.hidden = true;


		// cpuDiffHard
		_cpuDiffHard = UIButton.create("gui_cpuDifficultyHard.png", "gui_cpuDifficultyHard_down.png", 0, 0);
		_cpuDiffHard.pixelsFromBottomLeft(250, 50);
		_cpuDiffHard.touchDownSound = buttonSound;
		_cpuDiffHard.id = CPU_HARD;
		_cpuDiffHard.hidden = true;


		// cpuDiffInsane
		_cpuDiffInsane = UIButton.create("gui_cpuDifficultyInsane.png", "gui_cpuDifficultyInsane_down.png", 0, 0);
		_cpuDiffInsane.pixelsFromBottomLeft(250, 50);
		_cpuDiffInsane.touchDownSound = buttonSound;
		_cpuDiffInsane.id = CPU_INSANE;
		_cpuDiffInsane.hidden = true;


		// matchLength 5
		_matchLength5 = UIButton.create("gui_matchLength5.png", "gui_matchLength5_down.png", 0, 0);
		_matchLength5.pixelsFromBottomLeft(210, 50);
		_matchLength5.touchDownSound = buttonSound;
		_matchLength5.id = MATCH_LENGTH_5;
		_matchLength5.hidden = true;


		// matchLength 10
		_matchLength10 = UIButton.create("gui_matchLength10.png", "gui_matchLength10_down.png", 0, 0);
		_matchLength10.pixelsFromBottomLeft(210, 50);
		_matchLength10.touchDownSound = buttonSound;
		_matchLength10.id = MATCH_LENGTH_10;
		_matchLength10.hidden = true;


		// matchLength 15
		_matchLength15 = UIButton.create("gui_matchLength15.png", "gui_matchLength15_down.png", 0, 0);
		_matchLength15.pixelsFromBottomLeft(210, 50);
		_matchLength15.touchDownSound = buttonSound;
		_matchLength15.id = MATCH_LENGTH_15;
		_matchLength15.hidden = true;


		// matchLength 20
		_matchLength20 = UIButton.create("gui_matchLength20.png", "gui_matchLength20_down.png", 0, 0);
		_matchLength20.pixelsFromBottomLeft(210, 50);
		_matchLength20.touchDownSound = buttonSound;
		_matchLength20.id = MATCH_LENGTH_20;
		_matchLength20.hidden = true;


		// modifiersOn
		_modifiersOn = UIButton.create("gui_modifiersOn.png", "gui_modifiersOn_down.png", 0, 0);
		_modifiersOn.pixelsFromBottomLeft(170, 50);
		_modifiersOn.touchDownSound = buttonSound;
		_modifiersOn.id = MODIFIERS_ON;
		_modifiersOn.hidden = true;


		// modifiersOff
		_modifiersOff = UIButton.create("gui_modifiersOff.png", "gui_modifiersOff_down.png", 0, 0);
		_modifiersOff.pixelsFromBottomLeft(170, 50);
		_modifiersOff.touchDownSound = buttonSound;
		_modifiersOff.id = MODIFIERS_OFF;
		_modifiersOff.hidden = true;


		// controlsMouse
		_controlsMouse = UIButton.create("gui_singlePlayerControlsMouse.png", "gui_singlePlayerControlsMouse_down.png", 0, 0);
		_controlsMouse.pixelsFromBottomLeft(130, 50);
		_controlsMouse.touchDownSound = buttonSound;
		_controlsMouse.id = CONTROLS_MOUSE;
		_controlsMouse.hidden = true;


		// controlsKeyboard
		_controlsKeyboard = UIButton.create("gui_singlePlayerControlsKeyboard.png", "gui_singlePlayerControlsKeyboard_down.png", 0, 0);
		_controlsKeyboard.pixelsFromBottomLeft(130, 50);
		_controlsKeyboard.touchDownSound = buttonSound;
		_controlsKeyboard.id = CONTROLS_KEYBOARD;
		_controlsKeyboard.hidden = true;


		// soundOn
		_soundOn = UIButton.create("gui_soundOn.png", "gui_soundOn_down.png", 0, 0);
		_soundOn.pixelsFromBottomLeft(90, 50);
		_soundOn.touchDownSound = buttonSound;
		_soundOn.id = SOUND_ON;
		_soundOn.hidden = true;


		// soundOff
		_soundOff = UIButton.create("gui_soundOff.png", "gui_soundOff_down.png", 0, 0);
		_soundOff.pixelsFromBottomLeft(90, 50);
		_soundOff.touchDownSound = buttonSound;
		_soundOff.id = SOUND_OFF;
		_soundOff.hidden = true;


		// back
		_back = UIButton.create("gui_back.png", "gui_back_down.png", 0, 0);
		_back.pixelsFromBottomLeft(50, 50);
		_back.touchDownSound = buttonSound;
		_back.id = BACK;
		_back.hidden = true;

		AddOptionsMenuListeners(true);
	}

	/// <summary>
	/// Reads each saved preference and picks the matching variant button for each row, then
	/// rebuilds _optionsMenuBtns in display order. Values that match no case keep the defaults set
	/// first, medium difficulty and match length 5. For example, a stored MatchLength of 7 shows
	/// the 5 button.
	/// </summary>
	private void SetCurrentOptionButtons()
	{
		Debug.Log("PrefManager.EffectsOn: " + PrefManager.EffectsOn);
		UIButton currentEffectsBtn = PrefManager.EffectsOn == 1 ? _prettyEffectsOn : _prettyEffectsOff;

		// diff difficulty
		UIButton currentDiffBtn = _cpuDiffMedium;
		if (PrefManager.Difficulty == Constants.DIFF_EASY)
		{
			currentDiffBtn = _cpuDiffEasy;
		}
		else if (PrefManager.Difficulty == Constants.DIFF_MEDIUM)
		{
			currentDiffBtn = _cpuDiffMedium;
		}
		else if (PrefManager.Difficulty == Constants.DIFF_HARD)
		{
			currentDiffBtn = _cpuDiffHard;
		}
		else if (PrefManager.Difficulty == Constants.DIFF_INSANE)
		{
			currentDiffBtn = _cpuDiffInsane;
		}

		// match length
		UIButton currentLengthBtn = _matchLength5;
		if (PrefManager.MatchLength == 5)
		{
			currentLengthBtn = _matchLength5;
		}
		else if (PrefManager.MatchLength == 10)
		{
			currentLengthBtn = _matchLength10;
		}
		else if (PrefManager.MatchLength == 15)
		{
			currentLengthBtn = _matchLength15;
		}
		else if (PrefManager.MatchLength == 20)
		{
			currentLengthBtn = _matchLength20;
		}

		// modifiers
		UIButton currentModifiersBtn = PrefManager.ModifiersOn == 1 ? _modifiersOn : _modifiersOff;

		// controls
		UIButton currentControlsBtn = PrefManager.ControlsAreMouse == 1 ? _controlsMouse : _controlsKeyboard;

		// sound
		UIButton currentSoundBtn = PrefManager.SoundOn == 1 ? _soundOn : _soundOff;

		// HandleButtonClick overwrites these slots when a toggle swaps variants, so reordering
		// this array means changing the indices there too.
		_optionsMenuBtns = new UISprite[]{
			_optionsHeader, //0
			_controlsList, //1
			currentEffectsBtn, //2
			currentDiffBtn, //3
			currentLengthBtn, //4
			currentModifiersBtn, //5
			currentControlsBtn, //6
			currentSoundBtn, //7
			_back //8
		};
	}

	/// <summary>
	/// Same attach and detach pattern as the main page. Every variant is subscribed even while
	/// hidden, so a swap needs no rewiring.
	/// </summary>
	private void AddOptionsMenuListeners(bool doAdd)
	{
		if (doAdd)
		{
			_controlsList.onTouchUpInside += HandleButtonClick;
			_prettyEffectsOn.onTouchUpInside += HandleButtonClick;
			_prettyEffectsOff.onTouchUpInside += HandleButtonClick;
			_cpuDiffEasy.onTouchUpInside += HandleButtonClick;
			_cpuDiffMedium.onTouchUpInside += HandleButtonClick;
			_cpuDiffHard.onTouchUpInside += HandleButtonClick;
			_cpuDiffInsane.onTouchUpInside += HandleButtonClick;
			_matchLength5.onTouchUpInside += HandleButtonClick;
			_matchLength10.onTouchUpInside += HandleButtonClick;
			_matchLength15.onTouchUpInside += HandleButtonClick;
			_matchLength20.onTouchUpInside += HandleButtonClick;
			_modifiersOn.onTouchUpInside += HandleButtonClick;
			_modifiersOff.onTouchUpInside += HandleButtonClick;
			_controlsMouse.onTouchUpInside += HandleButtonClick;
			_controlsKeyboard.onTouchUpInside += HandleButtonClick;
			_soundOn.onTouchUpInside += HandleButtonClick;
			_soundOff.onTouchUpInside += HandleButtonClick;
			_back.onTouchUpInside += HandleButtonClick;
		}
		else
		{
			_controlsList.onTouchUpInside -= HandleButtonClick;
			_prettyEffectsOn.onTouchUpInside -= HandleButtonClick;
			_prettyEffectsOff.onTouchUpInside -= HandleButtonClick;
			_cpuDiffEasy.onTouchUpInside -= HandleButtonClick;
			_cpuDiffMedium.onTouchUpInside -= HandleButtonClick;
			_cpuDiffHard.onTouchUpInside -= HandleButtonClick;
			_cpuDiffInsane.onTouchUpInside -= HandleButtonClick;
			_matchLength5.onTouchUpInside -= HandleButtonClick;
			_matchLength10.onTouchUpInside -= HandleButtonClick;
			_matchLength15.onTouchUpInside -= HandleButtonClick;
			_matchLength20.onTouchUpInside -= HandleButtonClick;
			_modifiersOn.onTouchUpInside -= HandleButtonClick;
			_modifiersOff.onTouchUpInside -= HandleButtonClick;
			_controlsMouse.onTouchUpInside -= HandleButtonClick;
			_controlsKeyboard.onTouchUpInside -= HandleButtonClick;
			_soundOn.onTouchUpInside -= HandleButtonClick;
			_soundOff.onTouchUpInside -= HandleButtonClick;
			_back.onTouchUpInside -= HandleButtonClick;
		}
	}
	
	//////////////////////////////////////////////////////////////////////OPTIONS MENU - END///////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////MAIN MENU ANIMATION - START/////////////////////////////////////////////////////////////////////

	public void TransitionMainMenuIn()
	{
		// The active page is switched before the reveal starts, so the indicator and CheckForInput
		// use the main buttons.
		_currentBtns = _mainMenuBtns;
		_currentBtn = 1;
		_btnIndex = 0;
		// Everything is hidden first, so the reveal starts from an empty page even if some sprites
		// were left visible.
		for (int i = 0; i < _mainMenuBtns.Length; i++)
		{
			_mainMenuBtns[i].hidden = true;
		}
		_indicator.hidden = true;

		// Invoke finds the method by its name as a string, so renaming AnimateMainMenuBtnIn breaks
		// the chain without a compile error. The first sprite appears after half a second.
		Invoke("AnimateMainMenuBtnIn", 0.5f);
	}

	/// <summary>
	/// Reveals one sprite per call and reschedules itself every 0.1 s until the array ends, then
	/// enables input. For the eight main entries, keys are read after 0.5 + 7 × 0.1 = 1.2 s.
	/// </summary>
	private void AnimateMainMenuBtnIn()
	{
		_mainMenuBtns[_btnIndex].hidden = false;
		PlayButtonAppearSound();

		// At index 1 the first button has just appeared, so the indicator can be placed beside it.
		if (_btnIndex == 1)
		{
			SetIndicatorPosition(_currentBtns[_currentBtn].position);
			_indicator.hidden = false;
		}

		_btnIndex++;
		if (_btnIndex < _mainMenuBtns.Length)
		{
			Invoke("AnimateMainMenuBtnIn", 0.1f);
		}
		else
		{
			_inputEnabled = true;
			// The coroutine is started by name so that StopCoroutine("CheckForInput") in the out
			// transitions can stop it; Unity stops a coroutine by name only when it was started by
			// name.
			StartCoroutine("CheckForInput");
		}
	}

	/// <summary>
	/// Starts hiding the main page from the bottom entry upward and remembers where to go
	/// afterwards.
	/// </summary>
	private void TransitionMainMenuOut(string level)
	{
		// A touch while the buttons are still animating is ignored, so only one animation walks _btnIndex.
		if (!_inputEnabled) return;
		// The stats sprites are not part of _mainMenuBtns, so they are removed here or they would
		// stay on screen.
		RemoveAllStats();
		StopCoroutine("CheckForInput");
		_inputEnabled = false;
		_pendingLevel = level;
		_btnIndex = _mainMenuBtns.Length - 1;
		AnimateMainMenuBtnOut();
	}

	/// <summary>
	/// Hides sprites from the last index down to 0, one every 0.1 s. The indicator disappears when
	/// the hide reaches the selected entry.
	/// </summary>
	private void AnimateMainMenuBtnOut()
	{
		if (_btnIndex == _currentBtn)
		{
			_indicator.hidden = true;
		}

		_mainMenuBtns[_btnIndex].hidden = true;
		PlayButtonAppearSound();

		_btnIndex--;
		if (_btnIndex >= 0)
		{
			Invoke("AnimateMainMenuBtnOut", 0.1f);
		}
		else
		{
			// "Options" is not a scene: it switches to the options page. Any other destination
			// loads after a 0.25 s pause.
			if (_pendingLevel != "Options")
			{
				Invoke("LoadLevel", 0.25f);
			}
			else
			{
				TransitionOptionsMenuIn();
			}
		}
	}
	//////////////////////////////////////////////////////////////////////MAIN MENU ANIMATION - END///////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////OPTIONS MENU ANIMATION - START///////////////////////////////////////////////////////////////////
	
	public void TransitionOptionsMenuIn()
	{
		// This must run before _currentBtns is set, because it rebuilds the array so each row
		// shows the variant matching the saved preferences.
		SetCurrentOptionButtons();
		_currentBtns = _optionsMenuBtns;
		_currentBtn = 1;
		_btnIndex = 0;
		for (int i = 0; i < _optionsMenuBtns.Length; i++)
		{
			_optionsMenuBtns[i].hidden = true;
		}
		_indicator.hidden = true;

		Invoke("AnimateOptionsMenuBtnIn", 0.5f);
	}

	/// <summary>
	/// Same staggered reveal as the main page; the nine options entries enable input after 0.5 + 8
	/// × 0.1 = 1.3 s.
	/// </summary>
	private void AnimateOptionsMenuBtnIn()
	{
		_optionsMenuBtns[_btnIndex].hidden = false;
		PlayButtonAppearSound();

		if (_btnIndex == 1)
		{
			SetIndicatorPosition(_currentBtns[_currentBtn].position);
			_indicator.hidden = false;
		}

		_btnIndex++;
		if (_btnIndex < _optionsMenuBtns.Length)
		{
			Invoke("AnimateOptionsMenuBtnIn", 0.1f);
		}
		else
		{
			_inputEnabled = true;
			StartCoroutine("CheckForInput");
		}
	}

	/// <summary>
	/// Works like TransitionMainMenuOut but skips the stats cleanup, since the stats button is only
	/// on the main page.
	/// </summary>
	private void TransitionOptionsMenuOut(string level)
	{
		if (!_inputEnabled) return;
		StopCoroutine("CheckForInput");
		_inputEnabled = false;
		_pendingLevel = level;
		_btnIndex = _optionsMenuBtns.Length - 1;
		AnimateOptionsMenuBtnOut();
	}

	private void AnimateOptionsMenuBtnOut()
	{
		if (_btnIndex == _currentBtn)
		{
			_indicator.hidden = true;
		}

		_optionsMenuBtns[_btnIndex].hidden = true;
		PlayButtonAppearSound();

		_btnIndex--;
		if (_btnIndex >= 0)
		{
			Invoke("AnimateOptionsMenuBtnOut", 0.1f);
		}
		else
		{
			// Only "Controls" leaves the menu scene; "Back" and any other value return to the main
			// page.
			if (_pendingLevel == "Controls")
			{
				Invoke("LoadLevel", 0.25f);
			}
			else
			{
				TransitionMainMenuIn();
			}
		}
	}
	////////////////////////////////////////////////////////////////////OPTIONS MENU ANIMATION - END//////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////STATS - START/////////////////////////////////////////////////////////////////////////////////////

	private void ToggleStats()
	{
		// Each call either builds the row of sprites beside the stats button or removes it, so
		// alternate calls show and hide it.
		if (!_statsShowing)
		{
			_statsShowing = true;

			// Each count is drawn digit by digit from its decimal string. For example, 12 wins
			// gives the characters '1' and '2', which pick gui_number_1 and gui_number_2 below.
			string wins = PrefManager.GetTotalCPUWins().ToString();
			char[] winsChars = wins.ToCharArray();
			
			string losses = PrefManager.GetTotalCPULosses().ToString();
			char[] lossesChars = losses.ToCharArray();
			
			// The index in this array equals the digit value.
			string[] numImageStrings = new string[]{
					"gui_number_0.png",	"gui_number_1.png",
					"gui_number_2.png",	"gui_number_3.png","gui_number_4.png",
					"gui_number_5.png",	"gui_number_6.png","gui_number_7.png", 
					"gui_number_8.png",	"gui_number_9.png"
			};
		
			// The row starts 3 units past the stats button's right edge (its left edge of 50 plus
			// its width), and each sprite moves xPos on by its own width.
			int xPos = 53 + (int)_stats.width;
			UISprite winsLabel = UI.firstToolkit.addSprite("gui_wins.png", 0, 0);
			winsLabel.pixelsFromBottomLeft(170, xPos);
			// Twenty slots hold two labels, two spaces and up to sixteen digits in total; unused
			// slots stay null.
			_statsItems = new UISprite[20];
			_statsItems[0] = winsLabel;
			xPos += (int)winsLabel.width;
			
			UISprite winsSpace = UI.firstToolkit.addSprite("gui_number_space.png", 0, 0);
			winsSpace.pixelsFromBottomLeft(170, xPos);
			_statsItems[1] = winsSpace;
			xPos += (int)winsSpace.width;
			
			int statsIndex = 2;
			foreach (char winChar in winsChars)
			{
				int winInt = int.Parse(winChar.ToString());
				UISprite winDigit = UI.firstToolkit.addSprite(numImageStrings[winInt], 0, 0);
				winDigit.pixelsFromBottomLeft(170, xPos);
				xPos += (int)winDigit.width;
				_statsItems[statsIndex] = winDigit;
				statsIndex++;
			}
			
			// A 3-unit gap separates the wins digits from the losses label.
			xPos += 3;
			UISprite lossesLabel = UI.firstToolkit.addSprite("gui_losses.png", 0, 0);
			lossesLabel.pixelsFromBottomLeft(170, xPos);
			_statsItems[statsIndex] = lossesLabel;
			statsIndex++;
			xPos += (int)lossesLabel.width;
			
			UISprite lossesSpace = UI.firstToolkit.addSprite("gui_number_space.png", 0, 0);
			lossesSpace.pixelsFromBottomLeft(170, xPos);
			_statsItems[statsIndex] = lossesSpace;
			xPos += (int)lossesSpace.width;
			statsIndex++;
			
			foreach (char lossChar in lossesChars)
			{
				int lossInt = int.Parse(lossChar.ToString());
				UISprite lossDigit = UI.firstToolkit.addSprite(numImageStrings[lossInt], 0, 0);
				lossDigit.pixelsFromBottomLeft(170, xPos);
				xPos += (int)lossDigit.width;
				_statsItems[statsIndex] = lossDigit;
				statsIndex++;
			}
		}
		else
		{
			RemoveAllStats();
		}
	}

	/// <summary>
	/// Returns at once when no stats are shown, so TransitionMainMenuOut can call it every time.
	/// Null slots are skipped because the array is larger than the number of sprites it holds.
	/// </summary>
	private void RemoveAllStats()
	{
		if (_statsItems == null)
		{
			return;
		}
		foreach (UISprite sprite in _statsItems)
		{
			if (sprite != null)
				sprite.destroy();
		}
		// Setting the array to null makes a second call do nothing.
		_statsItems = null;
		_statsShowing = false;
	}
	//////////////////////////////////////////////////////////////////////STATS - END///////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////OPTIONS HANDLING - START///////////////////////////////////////////////////////////////////////
	
	protected override void HandleButtonClick(UIButton sender)
	{
		// Touch events and keyboard selection both land here. Navigation cases start a page's
		// exit. Toggle cases change a preference at once and swap which variant is visible,
		// writing the new one into its _optionsMenuBtns slot so keyboard selection and the hide
		// animation act on the visible sprite.
		switch (sender.id)
		{
			case SINGLE_PLAYER:
				TransitionMainMenuOut("OnePlayer");
				break;
			case SPLIT_SCREEN:
				TransitionMainMenuOut("TwoPlayerSplitScreen");
				break;
			case PRACTICE_MODE:
				TransitionMainMenuOut("Practice");
				break;
			case STATS:
				ToggleStats();
				break;
			case OPTIONS:
				TransitionMainMenuOut("Options");
				break;
			case CREDITS:
				TransitionMainMenuOut("Credits");
				break;
			case EXIT:
				Application.Quit();
				break;
			case CONTROLS_LIST:
				TransitionOptionsMenuOut("Controls");
				break;
			case PRETTY_EFFECTS_ON:
				// Each case is named for the button that was pressed, so it stores the opposite
				// value: pressing the "on" button turns the preference off.
				PrefManager.EffectsOn = 0;
				_prettyEffectsOn.hidden = true;
				_prettyEffectsOff.hidden = false;
				_optionsMenuBtns[2] = _prettyEffectsOff;
				// Code listening for the effects change is told immediately, not on the next scene
				// load.
				EventManager.Instance.ImageEffectsChanged();
				break;
			case PRETTY_EFFECTS_OFF:
				PrefManager.EffectsOn = 1;
				_prettyEffectsOn.hidden = false;
				_prettyEffectsOff.hidden = true;
				_optionsMenuBtns[2]	= _prettyEffectsOn;
				EventManager.Instance.ImageEffectsChanged();
				break;
			case CPU_EASY:
				// Difficulty cycles easy → medium → hard → insane → easy, one step per press.
				PrefManager.Difficulty = Constants.DIFF_MEDIUM;
				_cpuDiffEasy.hidden = true;
				_cpuDiffMedium.hidden = false;
				_optionsMenuBtns[3] = _cpuDiffMedium;
				break;
			case CPU_MEDIUM:
				PrefManager.Difficulty = Constants.DIFF_HARD;
				_cpuDiffMedium.hidden = true;
				_cpuDiffHard.hidden = false;
				_optionsMenuBtns[3] = _cpuDiffHard;
				break;
			case CPU_HARD:
				PrefManager.Difficulty = Constants.DIFF_INSANE;
				_cpuDiffHard.hidden = true;
				_cpuDiffInsane.hidden = false;
				_optionsMenuBtns[3] = _cpuDiffInsane;
				break;
			case CPU_INSANE:
				PrefManager.Difficulty = Constants.DIFF_EASY;
				_cpuDiffInsane.hidden = true;
				_cpuDiffEasy.hidden = false;
				_optionsMenuBtns[3] = _cpuDiffEasy;
				break;
			case MATCH_LENGTH_5:
				// Match length cycles 5 → 10 → 15 → 20 → 5.
				PrefManager.MatchLength = 10;
				_matchLength5.hidden = true;
				_matchLength10.hidden = false;
				_optionsMenuBtns[4] = _matchLength10;
				break;
			case MATCH_LENGTH_10:
				PrefManager.MatchLength = 15;
				_matchLength10.hidden = true;
				_matchLength15.hidden = false;
				_optionsMenuBtns[4] = _matchLength15;
				break;
			case MATCH_LENGTH_15:
				PrefManager.MatchLength = 20;
				_matchLength15.hidden = true;
				_matchLength20.hidden = false;
				_optionsMenuBtns[4] = _matchLength20;
				break;
			case MATCH_LENGTH_20:
				PrefManager.MatchLength = 5;
				_matchLength20.hidden = true;
				_matchLength5.hidden = false;
				_optionsMenuBtns[4] = _matchLength5;
				break;
			case MODIFIERS_ON:
				PrefManager.ModifiersOn = 0;
				_modifiersOn.hidden = true;
				_modifiersOff.hidden = false;
				_optionsMenuBtns[5] = _modifiersOff;
				break;
			case MODIFIERS_OFF:
				PrefManager.ModifiersOn = 1;
				_modifiersOn.hidden = false;
				_modifiersOff.hidden = true;
				_optionsMenuBtns[5] = _modifiersOn;
				break;
			case CONTROLS_MOUSE:
				PrefManager.ControlsAreMouse = 0;
				_controlsMouse.hidden = true;
				_controlsKeyboard.hidden = false;
				_optionsMenuBtns[6] = _controlsKeyboard;
				break;
			case CONTROLS_KEYBOARD:
				PrefManager.ControlsAreMouse = 1;
				_controlsMouse.hidden = false;
				_controlsKeyboard.hidden = true;
				_optionsMenuBtns[6] = _controlsMouse;
				break;
			case SOUND_ON:
				PrefManager.SoundOn = 0;
				_soundOn.hidden = true;
				_soundOff.hidden = false;
				// Sound changes take effect at once through the global listener volume.
				AudioListener.volume = 0;
				_optionsMenuBtns[7] = _soundOff;
				break;
			case SOUND_OFF:
				PrefManager.SoundOn = 1;
				_soundOn.hidden = false;
				_soundOff.hidden = true;
				AudioListener.volume = 1;
				_optionsMenuBtns[7] = _soundOn;
				break;
			case BACK:
				TransitionOptionsMenuOut("Back");
				break;
		}
	}

	/////////////////////////////////////////////////////////////////////OPTIONS HANDLING - END///////////////////////////////////////////////////////////////////////////

	private void LoadLevel() {
		// Invoked by name after a page finishes hiding. It notifies listeners, then fades the
		// camera to full cover over LEVEL_FADE_TIME; when the fade ends, iTween calls
		// OnFadeOutComplete on this object by name.
		EventManager.Instance.LevelFadingOut();
		iTween.CameraFadeAdd();
		Hashtable args = new Hashtable();
		args.Add("amount", 1.0f);
		args.Add("time", Constants.LEVEL_FADE_TIME);
		args.Add("oncomplete", "OnFadeOutComplete");
		args.Add("oncompletetarget", gameObject);
		iTween.CameraFadeTo(args);

		// fade out audio (if audio is on)

		if (PrefManager.SoundOn == 1)
		{
			// The audio ramps from 1 to 0 over the same time, so it ends together with the visual
			// fade. This is skipped when sound is off, leaving the listener at 0.
			args = new Hashtable();
			args.Add("from", 1.0f);
			args.Add("to", 0.0f);
			args.Add("time", Constants.LEVEL_FADE_TIME);
			args.Add("onupdate", "SetVolume");
			args.Add("onupdatetarget", gameObject);
			iTween.ValueTo(gameObject, args);
		}
	}

	/// <summary>
	/// Receives each interpolated value from iTween's onupdate. It writes only while sound is on,
	/// so the fade never lifts the volume from 0 when sound is off.
	/// </summary>
	private void SetVolume(float value)
	{
		if (PrefManager.SoundOn == 1)
		{
			AudioListener.volume = value;
		}
	}

	/// <summary>
	/// Runs once the camera fade completes. It detaches every handler from both pages, passes
	/// _pendingLevel (for example "OnePlayer" or "Controls") to GameManager.PendingLevel, and loads
	/// the scene named Loader rather than the destination itself.
	/// </summary>
	private void OnFadeOutComplete() {
		AddMainMenuListeners(false);
		AddOptionsMenuListeners(false);
		GameManager.PendingLevel = _pendingLevel;
		Application.LoadLevel("Loader");
	}
}
