/*
 * Runs a title screen with two pages, a main menu and an options menu, which can be driven by
 * keyboard and by touch. Both pages are built once in Start as hidden sprites and then shown by
 * revealing one entry every 0.1 s through Invoke. Each page is an array whose slot 0 is a
 * non-selectable logo or header, and the inherited _currentBtns and _currentBtn point at whichever
 * page is live. Touch listeners, the CheckForInput coroutine and GoBack all end in
 * HandleButtonClick, which either changes a preference in place or starts a hide animation.
 * _inputEnabled makes sure that only a fully shown page accepts commands. Leaving for a scene
 * stores the chosen name in _pendingLevel, fades the camera and the volume out, and then hands the
 * name to GameManager before loading the Loader scene.
 */
using System.Collections;
using UnityEngine;

public class MainMenuWeb : Menu {
	/// <summary>
	/// Ids are set on the buttons and matched in HandleButtonClick; a button's id alone decides
	/// what a click on it does.
	/// </summary>
	private const string SINGLE_PLAYER = "singlePlayer";
	private const string SPLIT_SCREEN = "splitScreen";
	private const string PRACTICE_MODE = "practiceMode";
	private const string STATS = "stats";
	private const string OPTIONS = "options";
	private const string CREDITS = "credits";
	private const string EXIT = "exit";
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
	private const string SOUND_ON = "soundOn";
	private const string SOUND_OFF = "soundOff";
	private const string BACK = "back";
	
	/// <summary>
	/// Entries are in top-to-bottom screen order; index 0 is the logo, so navigation and the
	/// indicator start at index 1.
	/// </summary>
	private UISprite[] _mainMenuBtns;
	/// <summary>
	/// Rebuilt by SetCurrentOptionButtons each time the options page opens; slots 1 to 5 hold the
	/// visible variant of each setting row and are swapped by HandleButtonClick.
	/// </summary>
	private UISprite[] _optionsMenuBtns;
	/// <summary>
	/// Cursor of the staggered show and hide animations. It walks up from 0 on the way in and down
	/// from the last index on the way out; both pages share it, so only one animation can run at a
	/// time.
	/// </summary>
	private int _btnIndex;
	/// <summary>
	/// Scene name, or the page keywords "Options" and "Back", chosen when a page starts hiding; it
	/// is read when the hide animation ends and is finally passed to GameManager.
	/// </summary>
	private string _pendingLevel;
	private UISprite _indicator;
	/// <summary>
	/// True only while a page is fully shown; it keeps CheckForInput looping and makes both hide
	/// transitions ignore clicks during animations.
	/// </summary>
	private bool _inputEnabled;
	/// <summary>
	/// Sprites of the win/loss line, in a 20-slot array whose unused slots stay null; the field is
	/// null while the line is not shown.
	/// </summary>
	private UISprite[] _statsItems;
	private bool _statsShowing;
	private UISprite _logo;
	private UIButton _singlePlayer, _splitScreen, _practiceMode, _stats, _options, _credits;
	private UISprite _optionsHeader;
	/// <summary>
	/// Each options row has one button per possible value, all at the same spot; only the variant
	/// that matches the current setting is unhidden.
	/// </summary>
	private UIButton _prettyEffectsOn, _prettyEffectsOff;
	private UIButton _cpuDiffEasy, _cpuDiffMedium, _cpuDiffHard, _cpuDiffInsane;
	private UIButton _matchLength5, _matchLength10, _matchLength15, _matchLength20;
	private UIButton _modifiersOn, _modifiersOff;
	private UIButton _soundOn, _soundOff;
	private UIButton _back;
	
	void Awake() {
		// The legacy audio shortcut below reads this component, so one is added when the object
		// lacks it; playOnAwake is switched off so it stays silent until played.
		if (GetComponent<AudioSource>() == null) {
			gameObject.AddComponent<AudioSource>();
			audio.playOnAwake = false;
		}
	}
	
	protected override void Start() {
		base.Start();
		UI.instance.GetComponent<AudioSource>().volume = 0.35f;
		
		// Both pages must exist before either transition runs, because TransitionOptionsMenuIn
		// reads the option buttons, and CheckForInput and GoBack read _back.
		CreateMainMenu();
		CreateOptionsMenu();
		
		// The flag is a one-shot request: clearing it makes the next start of this scene show the
		// main menu again.
		if (GameManager.ShowOptionsFirst) {
			GameManager.ShowOptionsFirst = false;
			TransitionOptionsMenuIn();
		}
		else {
			TransitionMainMenuIn();
		}
	}
	
	IEnumerator CheckForInput() {
		// Runs once per frame until _inputEnabled goes false; the else-if chain handles at most
		// one command per frame.
		while (_inputEnabled) {
			// Down moves to higher indices, which are lower on screen, and stops at the last
			// entry; up stops at index 1 because index 0 is the logo or header, not a button.
			if (Input.GetButtonDown(Constants.MENU_NAVIGATE_DOWN) && _currentBtn < _currentBtns.Length - 1) {
				_currentBtn++;
				SetIndicatorPosition(_currentBtns[_currentBtn].position);
				PlayButtonAppearSound();
			}
			else if (Input.GetButtonDown(Constants.MENU_NAVIGATE_UP) && _currentBtn > 1) {
				_currentBtn--;
				SetIndicatorPosition(_currentBtns[_currentBtn].position);
				PlayButtonAppearSound();
			}
			else if (Input.GetButtonUp(Constants.MENU_SELECT)) {
				// Select and back react on release, while navigation reacts on press. Slots 1 and
				// up of both pages hold UIButtons, so the cast yields the highlighted button.
				HandleButtonClick(_currentBtns[_currentBtn] as UIButton);
				PlayButtonSelectSound();
			}
			else if (Input.GetButtonUp(Constants.MENU_BACK) && _back.hidden == false) {
				HandleButtonClick(_back);
				PlayButtonSelectSound();
			}
			
			yield return null;
		}
	}
	
	protected override void GoBack() {
		// Acts like the back key in CheckForInput: it does something only while the options page's
		// back button is showing.
		if (_back.hidden == false) {
			HandleButtonClick(_back);
			PlayButtonSelectSound();
		}
	}
	
	protected override void SetIndicatorPosition(Vector3 pos) {
		// Places the indicator 19 units left of the button; for example, a button at x = 50 puts
		// the indicator at x = 31.
		pos.x -= 19;
		_indicator.position = pos;
	}
	
	private void CreateMainMenu() {
		// The logo and buttons form a column at left 50, stepping 40 px down from 290 to 50; the
		// array below follows that top-to-bottom order.
		_logo = UI.firstToolkit.addSprite("gui_logo.png", 0, 0);
		_logo.pixelsFromBottomLeft(290, 50);
		_logo.hidden = true;
		
		_singlePlayer = UIButton.create("gui_singlePlayer.png", "gui_singlePlayer_down.png", 0, 0);
		_singlePlayer.pixelsFromBottomLeft(250, 50);
		_singlePlayer.touchDownSound = buttonSound;
		_singlePlayer.id = SINGLE_PLAYER;
		_singlePlayer.hidden = true;
		
		_splitScreen = UIButton.create("gui_splitScreen.png", "gui_splitScreen_down.png", 0, 0);
		_splitScreen.pixelsFromBottomLeft(210, 50);
		_splitScreen.touchDownSound = buttonSound;
		_splitScreen.id = SPLIT_SCREEN;
		_splitScreen.hidden = true;
		
		_practiceMode = UIButton.create("gui_practiceMode.png", "gui_practiceMode_down.png", 0, 0);
		_practiceMode.pixelsFromBottomLeft(170, 50);
		_practiceMode.touchDownSound = buttonSound;
		_practiceMode.id = PRACTICE_MODE;
		_practiceMode.hidden = true;
		
		_stats = UIButton.create("gui_stats.png", "gui_stats_down.png", 0, 0);
		_stats.pixelsFromBottomLeft(130, 50);
		_stats.touchDownSound = buttonSound;
		_stats.id = STATS;
		_stats.hidden = true;
		
		_options = UIButton.create("gui_options.png", "gui_options_down.png", 0, 0);
		_options.pixelsFromBottomLeft(90, 50);
		_options.touchDownSound = buttonSound;
		_options.id = OPTIONS;
		_options.hidden = true;
		
		_credits = UIButton.create("gui_credits.png", "gui_credits_down.png", 0, 0);
		_credits.pixelsFromBottomLeft(50, 50);
		_credits.touchDownSound = buttonSound;
		_credits.id = CREDITS;
		_credits.hidden = true;
		
		// Index 0 is the logo, so _currentBtn = 1 selects Single Player first.
		_mainMenuBtns = new UISprite[]{_logo, _singlePlayer, _splitScreen, _practiceMode, _stats, _options, _credits};
		
		// One indicator sprite is shared by both pages and moved by SetIndicatorPosition.
		_indicator = UI.firstToolkit.addSprite("gui_indicator.png", 0, 0);
		_indicator.hidden = true;
		
		AddMainMenuListeners(true);
	}
	
	/// <summary>
	/// Adds or removes the same handler on all six main-menu buttons; OnFadeOutComplete calls this
	/// with false before the scene changes.
	/// </summary>
	private void AddMainMenuListeners(bool doAdd) {
		if (doAdd) {
			_singlePlayer.onTouchUpInside += HandleButtonClick;
			_splitScreen.onTouchUpInside += HandleButtonClick;
			_practiceMode.onTouchUpInside += HandleButtonClick;
			_stats.onTouchUpInside += HandleButtonClick;
			_options.onTouchUpInside += HandleButtonClick;
			_credits.onTouchUpInside += HandleButtonClick;
		}
		else {
			_singlePlayer.onTouchUpInside -= HandleButtonClick;
			_splitScreen.onTouchUpInside -= HandleButtonClick;
			_practiceMode.onTouchUpInside -= HandleButtonClick;
			_stats.onTouchUpInside -= HandleButtonClick;
			_options.onTouchUpInside -= HandleButtonClick;
			_credits.onTouchUpInside -= HandleButtonClick;
		}
	}
	
	private void CreateOptionsMenu() {
		// The options page reuses the main page's rows, 290 down to 50 in 40 px steps, and all
		// variants of one setting are stacked in the same row.
		_optionsHeader = UI.firstToolkit.addSprite("gui_optionsHeader.png", 0, 0);
		_optionsHeader.pixelsFromBottomLeft(290, 50);
		_optionsHeader.hidden = true;
		
		_prettyEffectsOn = UIButton.create("gui_effectsOn.png", "gui_effectsOn_down.png", 0, 0);
		_prettyEffectsOn.pixelsFromBottomLeft(250, 50);
		_prettyEffectsOn.touchDownSound = buttonSound;
		_prettyEffectsOn.id = PRETTY_EFFECTS_ON;
		_prettyEffectsOn.hidden = true;
		
		_prettyEffectsOff = UIButton.create("gui_effectsOff.png", "gui_effectsOff_down.png", 0, 0);
		_prettyEffectsOff.pixelsFromBottomLeft(250, 50);
		_prettyEffectsOff.touchDownSound = buttonSound;
		_prettyEffectsOff.id = PRETTY_EFFECTS_OFF;
		_prettyEffectsOff.hidden = true;
		
		_cpuDiffEasy = UIButton.create("gui_cpuDifficultyEasy.png", "gui_cpuDifficultyEasy_down.png", 0, 0);
		_cpuDiffEasy.pixelsFromBottomLeft(210, 50);
		_cpuDiffEasy.touchDownSound = buttonSound;
		_cpuDiffEasy.id = CPU_EASY;
		_cpuDiffEasy.hidden = true;
		
		_cpuDiffMedium = UIButton.create("gui_cpuDifficultyMedium.png", "gui_cpuDifficultyMedium_down.png", 0, 0);
		_cpuDiffMedium.pixelsFromBottomLeft(210, 50);
		_cpuDiffMedium.touchDownSound = buttonSound;
		_cpuDiffMedium.id = CPU_MEDIUM;
		_cpuDiffMedium.hidden = true;
		
		_cpuDiffHard = UIButton.create("gui_cpuDifficultyHard.png", "gui_cpuDifficultyHard_down.png", 0, 0);
		_cpuDiffHard.pixelsFromBottomLeft(210, 50);
		_cpuDiffHard.touchDownSound = buttonSound;
		_cpuDiffHard.id = CPU_HARD;
		_cpuDiffHard.hidden = true;
		
		_cpuDiffInsane = UIButton.create("gui_cpuDifficultyInsane.png", "gui_cpuDifficultyInsane_down.png", 0, 0);
		_cpuDiffInsane.pixelsFromBottomLeft(210, 50);
		_cpuDiffInsane.touchDownSound = buttonSound;
		_cpuDiffInsane.id = CPU_INSANE;
		_cpuDiffInsane.hidden = true;
		
		_matchLength5 = UIButton.create("gui_matchLength5.png", "gui_matchLength5_down.png", 0, 0);
		_matchLength5.pixelsFromBottomLeft(170, 50);
		_matchLength5.touchDownSound = buttonSound;
		_matchLength5.id = MATCH_LENGTH_5;
		_matchLength5.hidden = true;
		
		_matchLength10 = UIButton.create("gui_matchLength10.png", "gui_matchLength10_down.png", 0, 0);
		_matchLength10.pixelsFromBottomLeft(170, 50);
		_matchLength10.touchDownSound = buttonSound;
		_matchLength10.id = MATCH_LENGTH_10;
		_matchLength10.hidden = true;
		
		_matchLength15 = UIButton.create("gui_matchLength15.png", "gui_matchLength15_down.png", 0, 0);
		_matchLength15.pixelsFromBottomLeft(170, 50);
		_matchLength15.touchDownSound = buttonSound;
		_matchLength15.id = MATCH_LENGTH_15;
		_matchLength15.hidden = true;
		
		_matchLength20 = UIButton.create("gui_matchLength20.png", "gui_matchLength20_down.png", 0, 0);
		_matchLength20.pixelsFromBottomLeft(170, 50);
		_matchLength20.touchDownSound = buttonSound;
		_matchLength20.id = MATCH_LENGTH_20;
		_matchLength20.hidden = true;
		
		_modifiersOn = UIButton.create("gui_modifiersOn.png", "gui_modifiersOn_down.png", 0, 0);
		_modifiersOn.pixelsFromBottomLeft(130, 50);
		_modifiersOn.touchDownSound = buttonSound;
		_modifiersOn.id = MODIFIERS_ON;
		_modifiersOn.hidden = true;
		
		_modifiersOff = UIButton.create("gui_modifiersOff.png", "gui_modifiersOff_down.png", 0, 0);
		_modifiersOff.pixelsFromBottomLeft(130, 50);
		_modifiersOff.touchDownSound = buttonSound;
		_modifiersOff.id = MODIFIERS_OFF;
		_modifiersOff.hidden = true;
		
		_soundOn = UIButton.create("gui_soundOn.png", "gui_soundOn_down.png", 0, 0);
		_soundOn.pixelsFromBottomLeft(90, 50);
		_soundOn.touchDownSound = buttonSound;
		_soundOn.id = SOUND_ON;
		_soundOn.hidden = true;
		
		_soundOff = UIButton.create("gui_soundOff.png", "gui_soundOff_down.png", 0, 0);
		_soundOff.pixelsFromBottomLeft(90, 50);
		_soundOff.touchDownSound = buttonSound;
		_soundOff.id = SOUND_OFF;
		_soundOff.hidden = true;
		
		_back = UIButton.create("gui_back.png", "gui_back_down.png", 0, 0);
		_back.pixelsFromBottomLeft(50, 50);
		_back.touchDownSound = buttonSound;
		_back.id = BACK;
		_back.hidden = true;
		
		// Handlers go on every variant, because whichever variant is visible must respond to a
		// touch.
		AddOptionsMenuListeners(true);
	}
	
	/// <summary>
	/// For each setting row, picks the variant that matches the stored preference and builds a
	/// fresh page array from those variants.
	/// </summary>
	private void SetCurrentOptionButtons() {
		Debug.Log("PrefManager.EffectsOn: " + PrefManager.EffectsOn);
		// Any EffectsOn value other than 1 shows the off variant.
		UIButton effectButtonToUse = (PrefManager.EffectsOn == 1) ? _prettyEffectsOn : _prettyEffectsOff;
		// Starts from Medium, so a Difficulty value that matches none of the four DIFF_ constants
		// still shows the Medium button.
		UIButton cpuButtonToUse = _cpuDiffMedium;
		if (PrefManager.Difficulty == Constants.DIFF_EASY) {
			cpuButtonToUse = _cpuDiffEasy;
		}
		else if (PrefManager.Difficulty == Constants.DIFF_MEDIUM) {
			cpuButtonToUse = _cpuDiffMedium;
		}
		else if (PrefManager.Difficulty == Constants.DIFF_HARD) {
			cpuButtonToUse = _cpuDiffHard;
		}
		else if (PrefManager.Difficulty == Constants.DIFF_INSANE) {
			cpuButtonToUse = _cpuDiffInsane;
		}
		// Same fallback for match length: only 5, 10, 15 and 20 are recognised, and any other
		// value, such as 7, shows the 5 button without changing the stored value.
		UIButton matchLngthButtonToUse = _matchLength5;
		if (PrefManager.MatchLength == 5) {
			matchLngthButtonToUse = _matchLength5;
		}
		else if (PrefManager.MatchLength == 10) {
			matchLngthButtonToUse = _matchLength10;
		}
		else if (PrefManager.MatchLength == 15) {
			matchLngthButtonToUse = _matchLength15;
		}
		else if (PrefManager.MatchLength == 20) {
			matchLngthButtonToUse = _matchLength20;
		}
		UIButton modifiersButtonToUse = (PrefManager.ModifiersOn == 1) ? _modifiersOn : _modifiersOff;
		UIButton soundButtonToUse = (PrefManager.SoundOn == 1) ? _soundOn : _soundOff;
		
		// Slot order fixes the indices that HandleButtonClick writes to: 1 effects, 2 difficulty,
		// 3 match length, 4 modifiers, 5 sound, 6 back.
		_optionsMenuBtns = new UISprite[]{
			_optionsHeader,
			effectButtonToUse,
			cpuButtonToUse,
			matchLngthButtonToUse,
			modifiersButtonToUse,
			soundButtonToUse,
			_back
		};
	}
	
	/// <summary>
	/// Adds or removes the handler on all fifteen option buttons, including every hidden variant
	/// and _back.
	/// </summary>
	private void AddOptionsMenuListeners(bool doAdd) {
		if (doAdd) {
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
			_soundOn.onTouchUpInside += HandleButtonClick;
			_soundOff.onTouchUpInside += HandleButtonClick;
			_back.onTouchUpInside += HandleButtonClick;
		}
		else {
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
			_soundOn.onTouchUpInside -= HandleButtonClick;
			_soundOff.onTouchUpInside -= HandleButtonClick;
			_back.onTouchUpInside -= HandleButtonClick;
		}
	}
	
	/********************** MAIN MENU ***********************/
	
	public void TransitionMainMenuIn() {
		// Makes the main page the live one before anything shows; every entry is hidden first, so
		// the reveal starts from a blank column even when coming back from options.
		_currentBtns = _mainMenuBtns;
		_currentBtn = 1;
		_btnIndex = 0;
		for (int i=0; i<_mainMenuBtns.Length; i++) {
			_mainMenuBtns[i].hidden = true;
		}
		
		_indicator.hidden = true;
		// The first entry appears after 0.5 s and then one more every 0.1 s, so the seven entries
		// finish at about 1.1 s, which is when input is enabled.
		Invoke("AnimateMainMenuBtnIn", 0.5f);
	}
	
	private void AnimateMainMenuBtnIn() {
		_mainMenuBtns[_btnIndex].hidden = false;
		PlayButtonAppearSound();
		// The indicator appears together with index 1, the first real button, which is also
		// _currentBtn.
		if (_btnIndex == 1) {
			SetIndicatorPosition(_currentBtns[_currentBtn].position);
			_indicator.hidden = false;
		}
		
		_btnIndex++;
		// Once the last entry is shown the page accepts input; the coroutine is started by name so
		// that the hide transitions can stop it by name.
		if (_btnIndex < _mainMenuBtns.Length) {
			Invoke("AnimateMainMenuBtnIn", 0.1f);
		}
		else {
			_inputEnabled = true;
			StartCoroutine("CheckForInput");
		}
	}
	
	private void TransitionMainMenuOut(string level) {
		// A touch while the buttons are still animating is ignored, so only one animation walks _btnIndex.
		if (!_inputEnabled) return;
		// Clears the win/loss line so it does not stay on screen over the next page or scene.
		RemoveAllStats();
		StopCoroutine("CheckForInput");
		_inputEnabled = false;
		
		_pendingLevel = level;
		// Hides from the bottom entry up to the logo, the reverse of the reveal.
		_btnIndex = _mainMenuBtns.Length - 1;
		AnimateMainMenuBtnOut();
	}
	
	private void AnimateMainMenuBtnOut() {
		// The indicator disappears when the hide reaches the highlighted button.
		if (_btnIndex == _currentBtn) {
			_indicator.hidden = true;
		}
		_mainMenuBtns[_btnIndex].hidden = true;
		PlayButtonAppearSound();
		
		_btnIndex--;
		if (_btnIndex >= 0) {
			Invoke("AnimateMainMenuBtnOut", 0.1f);
		}
		else {
			// "Options" is a page change handled here; any other name is a scene, loaded after a
			// 0.25 s pause.
			if (_pendingLevel != "Options") {
				Invoke("LoadLevel", 0.25f);
			}
			else {
				TransitionOptionsMenuIn();
			}
		}
	}
	
	
	/********************** OPTIONS MENU ***********************/
	
	public void TransitionOptionsMenuIn() {
		// Recomputed on every entry, so the shown variants match the preferences as currently
		// stored.
		SetCurrentOptionButtons();
		_currentBtns = _optionsMenuBtns;
		// Slot 0 is the header, so the effects row is selected first.
		_currentBtn = 1;
		_btnIndex = 0;
		for (int i=0; i<_optionsMenuBtns.Length; i++) {
			_optionsMenuBtns[i].hidden = true;
		}
		
		_indicator.hidden = true;
		Invoke("AnimateOptionsMenuBtnIn", 0.5f);
	}
	
	/// <summary>
	/// Same staggered reveal as AnimateMainMenuBtnIn, over the seven options entries, ending with
	/// input enabled.
	/// </summary>
	private void AnimateOptionsMenuBtnIn() {
		_optionsMenuBtns[_btnIndex].hidden = false;
		PlayButtonAppearSound();
		if (_btnIndex == 1) {
			SetIndicatorPosition(_currentBtns[_currentBtn].position);
			_indicator.hidden = false;
		}
		
		_btnIndex++;
		if (_btnIndex < _optionsMenuBtns.Length) {
			Invoke("AnimateOptionsMenuBtnIn", 0.1f);
		}
		else {
			_inputEnabled = true;
			StartCoroutine("CheckForInput");
		}
	}
	
	private void TransitionOptionsMenuOut(string level) {
		// Ignored while a page is animating, as in TransitionMainMenuOut; there is no stats
		// cleanup here because the stats line is built only from the main page.
		if (!_inputEnabled) return;
		StopCoroutine("CheckForInput");
		_inputEnabled = false;
		
		_pendingLevel = level;
		_btnIndex = _optionsMenuBtns.Length - 1;
		AnimateOptionsMenuBtnOut();
	}
	
	private void AnimateOptionsMenuBtnOut() {
		if (_btnIndex == _currentBtn) {
			_indicator.hidden = true;
		}
		_optionsMenuBtns[_btnIndex].hidden = true;
		PlayButtonAppearSound();
		
		_btnIndex--;
		if (_btnIndex >= 0) {
			Invoke("AnimateOptionsMenuBtnOut", 0.1f);
		}
		else {
			// Only "Controls" leads to a scene load; the back button passes "Back", which returns
			// to the main menu.
			if (_pendingLevel == "Controls") {
				Invoke("LoadLevel", 0.25f);
			}
			else {
				TransitionMainMenuIn();
			}
		}
	}
	
	private void ToggleStats() {
		// Alternates between building and removing a line on the Stats button's row: wins label,
		// space, win digits, a 3 px gap, losses label, space, loss digits.
		if (_statsShowing == false) {
			_statsShowing = true;
			string wins = PrefManager.GetTotalCPUWins().ToString();
			char[] winDigits = wins.ToCharArray();
			string losses = PrefManager.GetTotalCPULosses().ToString();
			char[] lossDigits = losses.ToCharArray();
			string[] numbers = new string[10]{"gui_number_0.png", "gui_number_1.png", "gui_number_2.png", "gui_number_3.png", "gui_number_4.png", "gui_number_5.png", "gui_number_6.png", "gui_number_7.png", "gui_number_8.png", "gui_number_9.png"};
			// Starts 3 px right of the Stats button's right edge, which sits at 50 plus its width;
			// each sprite then moves xPos on by its own width.
			int xPos = 53 + (int)_stats.width;
			int yPos = 130;
			
			UISprite winsSprite = UI.firstToolkit.addSprite("gui_wins.png", 0, 0);
			winsSprite.pixelsFromBottomLeft(yPos, xPos);
			// The four fixed sprites leave 16 slots for the digits of both counts together; for
			// example, 12 wins and 3 losses fill 7 slots: wins, space, 1, 2, losses, space, 3.
			_statsItems = new UISprite[20];
			_statsItems[0] = winsSprite;
			xPos += (int)winsSprite.width;
			
			UISprite space = UI.firstToolkit.addSprite("gui_number_space.png", 0, 0);
			space.pixelsFromBottomLeft(yPos, xPos);
			_statsItems[1] = space;
			xPos += (int)space.width;
			
			int count = 2;
			foreach (char ch in winDigits) {
				// Each decimal character becomes its digit value and indexes numbers; for example,
				// '7' selects gui_number_7.png.
				int chInt = int.Parse(ch.ToString());
				UISprite number = UI.firstToolkit.addSprite(numbers[chInt], 0, 0);
				number.pixelsFromBottomLeft(yPos, xPos);
				xPos += (int)number.width;
				_statsItems[count] = number;
				count++;
			}
			
			xPos += 3;
			UISprite lossesSprite = UI.firstToolkit.addSprite("gui_losses.png", 0, 0);
			lossesSprite.pixelsFromBottomLeft(yPos, xPos);
			_statsItems[count] = lossesSprite;
			count++;
			
			xPos += (int)lossesSprite.width;
			space = UI.firstToolkit.addSprite("gui_number_space.png", 0, 0);
			space.pixelsFromBottomLeft(yPos, xPos);
			_statsItems[count] = space;
			xPos += (int)space.width;
			count++;
			
			foreach (char ch in lossDigits) {
				int chInt = int.Parse(ch.ToString());
				UISprite number = UI.firstToolkit.addSprite(numbers[chInt], 0, 0);
				number.pixelsFromBottomLeft(yPos, xPos);
				xPos += (int)number.width;
				_statsItems[count] = number;
				count++;
			}
		}
		else {
			RemoveAllStats();
		}
	}
	
	private void RemoveAllStats() {
		// Nothing to remove when the line was never built or has already been removed.
		if (_statsItems == null) {
			return;
		}
		foreach (UISprite sprite in _statsItems) {
			// Unused slots of the 20-entry array are null and are skipped.
			if (sprite != null) {
				sprite.destroy();
			}
		}
		// Resetting both fields lets the next Stats click build the line again.
		_statsItems = null;
		_statsShowing = false;
	}
	
	/**********************   HANDLERS   ***********************/
	
	protected override void HandleButtonClick(UIButton sender) {
		// Main-page ids start a hide with a scene or page name. Option ids move their setting to
		// the next value, store it, swap the visible variant and write that variant into its
		// _optionsMenuBtns slot.
		switch (sender.id) {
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
		case PRETTY_EFFECTS_ON:
			// A click switches to the opposite state, so the On button stores 0. Slot 1 is
			// replaced so keyboard selection targets the now-visible button; _currentBtns refers
			// to this same array, so CheckForInput sees the change at once.
			PrefManager.EffectsOn = 0;
			_prettyEffectsOn.hidden = true;
			_prettyEffectsOff.hidden = false;
			_optionsMenuBtns[1] = _prettyEffectsOff;
			EventManager.Instance.ImageEffectsChanged();
			break;
		case PRETTY_EFFECTS_OFF:
			PrefManager.EffectsOn = 1;
			_prettyEffectsOn.hidden = false;
			_prettyEffectsOff.hidden = true;
			_optionsMenuBtns[1] = _prettyEffectsOn;
			EventManager.Instance.ImageEffectsChanged();
			break;
		case CPU_EASY:
			// Difficulty cycles easy to medium to hard to insane and back to easy, one step per
			// click.
			PrefManager.Difficulty = Constants.DIFF_MEDIUM;
			_cpuDiffEasy.hidden = true;
			_cpuDiffMedium.hidden = false;
			_optionsMenuBtns[2] = _cpuDiffMedium;
			break;
		case CPU_MEDIUM:
			PrefManager.Difficulty = Constants.DIFF_HARD;
			_cpuDiffMedium.hidden = true;
			_cpuDiffHard.hidden = false;
			_optionsMenuBtns[2] = _cpuDiffHard;
			break;
		case CPU_HARD:
			PrefManager.Difficulty = Constants.DIFF_INSANE;
			_cpuDiffHard.hidden = true;
			_cpuDiffInsane.hidden = false;
			_optionsMenuBtns[2] = _cpuDiffInsane;
			break;
		case CPU_INSANE:
			PrefManager.Difficulty = Constants.DIFF_EASY;
			_cpuDiffInsane.hidden = true;
			_cpuDiffEasy.hidden = false;
			_optionsMenuBtns[2] = _cpuDiffEasy;
			break;
		case MATCH_LENGTH_5:
			// Match length cycles 5 to 10 to 15 to 20 and back to 5.
			PrefManager.MatchLength = 10;
			_matchLength5.hidden = true;
			_matchLength10.hidden = false;
			_optionsMenuBtns[3] = _matchLength10;
			break;
		case MATCH_LENGTH_10:
			PrefManager.MatchLength = 15;
			_matchLength10.hidden = true;
			_matchLength15.hidden = false;
			_optionsMenuBtns[3] = _matchLength15;
			break;
		case MATCH_LENGTH_15:
			PrefManager.MatchLength = 20;
			_matchLength15.hidden = true;
			_matchLength20.hidden = false;
			_optionsMenuBtns[3] = _matchLength20;
			break;
		case MATCH_LENGTH_20:
			PrefManager.MatchLength = 5;
			_matchLength20.hidden = true;
			_matchLength5.hidden = false;
			_optionsMenuBtns[3] = _matchLength5;
			break;
		case MODIFIERS_ON:
			PrefManager.ModifiersOn = 0;
			_modifiersOn.hidden = true;
			_modifiersOff.hidden = false;
			_optionsMenuBtns[4] = _modifiersOff;
			break;
		case MODIFIERS_OFF:
			PrefManager.ModifiersOn = 1;
			_modifiersOn.hidden = false;
			_modifiersOff.hidden = true;
			_optionsMenuBtns[4] = _modifiersOn;
			break;
		case SOUND_ON:
			// Sound also changes at once through the global AudioListener volume, 0 for muted or 1
			// for full.
			PrefManager.SoundOn = 0;
			_soundOn.hidden = true;
			_soundOff.hidden = false;
			AudioListener.volume = 0;
			_optionsMenuBtns[5] = _soundOff;
			break;
		case SOUND_OFF:
			PrefManager.SoundOn = 1;
			_soundOn.hidden = false;
			_soundOff.hidden = true;
			AudioListener.volume = 1;
			_optionsMenuBtns[5] = _soundOn;
			break;
		case BACK:
			TransitionOptionsMenuOut("Back");
			break;
		}
	}

	/********************** LOADING LEVEL ***********************/
	
	private void LoadLevel() {
		// Fades the camera to black over LEVEL_FADE_TIME, then calls OnFadeOutComplete on this
		// object.
		EventManager.Instance.LevelFadingOut();
		iTween.CameraFadeAdd();
		Hashtable args = new Hashtable();
		args.Add("amount", 1f);
		args.Add("time", Constants.LEVEL_FADE_TIME);
		args.Add("oncomplete", "OnFadeOutComplete");
		args.Add("oncompletetarget", gameObject);
		iTween.CameraFadeTo(args);
		
		// With sound on, the master volume is tweened from 1 to 0 over the same time through
		// SetVolume, so the audio fades with the picture.
		if (PrefManager.SoundOn == 1) {
			args = new Hashtable();
			args.Add("from", 1f);
			args.Add("to", 0f);
			args.Add("time", Constants.LEVEL_FADE_TIME);
			args.Add("onupdate", "SetVolume");
			args.Add("onupdatetarget", gameObject);
			iTween.ValueTo(gameObject, args);
		}
	}
	
	private void SetVolume(float value) {
		// Checked on every update, so with sound set to 0 the fade leaves the volume untouched.
		if (PrefManager.SoundOn == 1) {
			AudioListener.volume = value;
		}
	}
	
	private void OnFadeOutComplete() {
		// All handlers are detached before the scene change, then the chosen name goes to
		// GameManager and the Loader scene is loaded.
		AddMainMenuListeners(false);
		AddOptionsMenuListeners(false);
		GameManager.PendingLevel = _pendingLevel;
		Application.LoadLevel("Loader");
	}
	
}
