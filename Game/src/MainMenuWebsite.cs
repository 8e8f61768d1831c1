/*
 * Runs the title screen's two menus, a main menu and an options menu, built from UISprite and
 * UIButton objects that are all created hidden and then shown or hidden one at a time by chains of
 * delayed Invoke calls. Keyboard or pad input is polled by the CheckForInput coroutine only while
 * _inputEnabled is true. Each reveal chain sets it at its end, and each exit clears it before
 * hiding. Touch presses arrive through onTouchUpInside and reach the same HandleButtonClick.
 * Leaving the main menu either opens the options menu or fades picture and sound out, then loads
 * the Loader scene with the chosen name in GameManager.PendingLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObtaNo;
using ObtaNo.Util;
using UnityEngine;

/// <summary>
/// Uses the base class's _currentBtns and _currentBtn as the live menu and the selected row. In
/// both menus slot 0 is a non-button sprite (logo or header), so selection starts at 1 and never
/// goes below it.
/// </summary>
public class MainMenuWebsite : Menu
{
    /// <summary>
    /// Ids assigned to UIButton.id and matched in HandleButtonClick; a button reaches a case only
    /// if its id equals one of these strings.
    /// </summary>
    private const string SINGLE_PLAYER = "singlePlayer";
    private const string SPLIT_SCREEN = "splitScreen";
    private const string PRACTICE_MODE = "practiceMode";
    private const string STATS = "stats";
    private const string OPTIONS = "options";
    private const string CREDITS = "credits";
    private const string EXIT = "exit";

    /// <summary>
    /// Each options button carries the id of the state it shows, and pressing it moves to the next
    /// state, so PRETTY_EFFECTS_ON handles a press made while effects are on and turns them off.
    /// </summary>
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


    // Main Menu
    private UISprite[] _mainMenuBtns;

    // Options Menu
    private UISprite[] _optionsMenuBtns;

    // Other
    private int _btnIndex;
    /// <summary>
    /// Scene name recorded when an exit starts. It is read when the hide chain ends, where
    /// "Options" and "Controls" are handled specially, and handed to GameManager in
    /// OnFadeOutComplete.
    /// </summary>
    private string _pendingLevel;
    /// <summary>
    /// One indicator sprite shared by both menus, moved beside the selected row by
    /// SetIndicatorPosition.
    /// </summary>
    private UISprite _indicator;
    /// <summary>
    /// True only from the end of a reveal chain to the start of an exit; it keeps CheckForInput
    /// looping and lets a Transition...Out call proceed.
    /// </summary>
    private bool _inputEnabled;

    private UISprite[] _statsItems;

    // Main Menu
    private UISprite _logo;
    private UIButton _singlePlayer;
    private UIButton _credits;

    // Options Menu
    private UISprite _optionsHeader;

    /// <summary>
    /// Each pair shares one pixel position, and the handlers keep at most one of them visible, so a
    /// press looks like the button changing in place.
    /// </summary>
    private UIButton _prettyEffectsOn;
    private UIButton _prettyEffectsOff;

    /// <summary>
    /// The four difficulty buttons share one row and form a cycle in HandleButtonClick.
    /// </summary>
    private UIButton _cpuDiffEasy;
    private UIButton _cpuDiffMedium;
    private UIButton _cpuDiffHard;
    private UIButton _cpuDiffInsane;

    /// <summary>
    /// The four match length buttons share one row and form a cycle in HandleButtonClick.
    /// </summary>
    private UIButton _matchLength5;
    private UIButton _matchLength10;
    private UIButton _matchLength15;
    private UIButton _matchLength20;

    private UIButton _modifiersOn;
    private UIButton _modifiersOff;

    private UIButton _soundOn;
    private UIButton _soundOff;

    /// <summary>
    /// Visible only in the options menu, so its hidden flag also decides whether the back input
    /// does anything.
    /// </summary>
    private UIButton _back;

    // ********** SETUP ********** //

    private void Awake()
    {
        // The base class plays its sounds through this object's AudioSource, so one is added if
        // the GameObject lacks it.
        if (gameObject.GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
            // audio resolves to the AudioSource just added; playOnAwake is off so nothing plays
            // until PlayOneShot is called.
            audio.playOnAwake = false;
        }
    }

    protected override void Start()
    {
        base.Start();
        UI.instance.GetComponent<AudioSource>().volume = 0.35F;
        // Both menus are built, hidden and wired before either transition starts, because the
        // transitions index their arrays and the options path needs every variant to exist.
        CreateMainMenu();
        CreateOptionsMenu();

        // The flag is cleared here, so only this Start opens on the options menu; otherwise the
        // main menu shows.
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

    #region COROUTINES

    /// <summary>
    /// Polls once per frame while _inputEnabled holds. The else-if chain handles at most one action
    /// per frame, checking down, up, select and back in that order. The exit methods stop it with
    /// StopCoroutine, and the loop also ends on its own once the flag is false.
    /// </summary>
    IEnumerator CheckForInput()
    {
        while (_inputEnabled)
        {
            // Down stops at the last index: with three main menu items the selection runs from 1
            // to 2, and with seven options items from 1 to 6.
            if (Input.GetButtonDown(Constants.MENU_NAVIGATE_DOWN) && _currentBtn < _currentBtns.Length - 1)
            {
                _currentBtn++;
                SetIndicatorPosition(_currentBtns[_currentBtn].position);
                PlayButtonAppearSound();
            }
            else if (Input.GetButtonDown(Constants.MENU_NAVIGATE_UP) && _currentBtn > 1)
            {
                // The guard above stops at 1 because slot 0 is the logo or header sprite, not a
                // button.
                _currentBtn--;
                SetIndicatorPosition(_currentBtns[_currentBtn].position);
                PlayButtonAppearSound();
            }
            else if (Input.GetButtonUp(Constants.MENU_SELECT))
            {
                // Select acts on release; the selected slot is cast to UIButton, which is why slot
                // 0 must never be selected.
                HandleButtonClick(_currentBtns[_currentBtn] as UIButton);
                PlayButtonSelectSound();
            }
            else if (Input.GetButtonUp(Constants.MENU_BACK) && !_back.hidden)
            {
                // Back maps to the back button only while it is shown.
                HandleButtonClick(_back);
                PlayButtonSelectSound();
            }
            // Resuming next frame means each GetButtonDown or GetButtonUp is seen once per press.
            yield return null;
        }
    }

    #endregion

    /// <summary>
    /// Hook for the base class's MenuNavigateBack, with the same visibility rule as the back input
    /// in CheckForInput.
    /// </summary>
    protected override void GoBack()
    {
        if (!_back.hidden)
        {
            HandleButtonClick(_back);
            PlayButtonSelectSound();
        }
    }

    /// <summary>
    /// Vector3 is passed by value, so the shift changes only this copy: a button whose position.x
    /// is 50 puts the indicator at 31.
    /// </summary>
    protected override void SetIndicatorPosition(Vector3 pos)
    {
        pos.x -= 19;
        _indicator.position = pos;
    }

    #region MAIN MENU

    /// <summary>
    /// Gives the three items first pixelsFromBottomLeft values of 130, 90 and 50 and the same
    /// second value 50. They stay hidden until TransitionMainMenuIn reveals them.
    /// </summary>
    private void CreateMainMenu()
    {
        // Logo
        _logo = UI.firstToolkit.addSprite("gui_logo.png");
        _logo.pixelsFromBottomLeft(130, 50);
        _logo.hidden = true;

        // Single Player Button
        _singlePlayer = UIButton.create("gui_singlePlayer.png", "gui_singlePlayer_down.png");
        _singlePlayer.pixelsFromBottomLeft(90, 50);
        _singlePlayer.touchDownSound = buttonSound;
        _singlePlayer.id = SINGLE_PLAYER;
        _singlePlayer.hidden = true;

        // Credits Button
        _credits = UIButton.create("gui_credits.png", "gui_credits_down.png");
        _credits.pixelsFromBottomLeft(50, 50);
        _credits.touchDownSound = buttonSound;
        _credits.id = CREDITS;
        _credits.hidden = true;

        // Array order is both reveal order and navigation order; the logo in slot 0 is why
        // selection starts at 1.
        _mainMenuBtns = new[] { _logo, _singlePlayer, _credits };

        // Indicator
        _indicator = UI.firstToolkit.addSprite("gui_indicator.png");
        // Created once here and reused by the options menu.
        _indicator.hidden = true;

        // Touch presses go to the same HandleButtonClick as the select input.
        AddMainMenuListeners(true);
    }

    /// <summary>
    /// Subscribes when doAdd is true and unsubscribes otherwise; OnFadeOutComplete unsubscribes
    /// before the scene changes.
    /// </summary>
    private void AddMainMenuListeners(bool doAdd)
    {
        if (doAdd)
        {
            _singlePlayer.onTouchUpInside += HandleButtonClick;
            _credits.onTouchUpInside += HandleButtonClick;
        }
        else
        {
            _singlePlayer.onTouchUpInside -= HandleButtonClick;
            _credits.onTouchUpInside -= HandleButtonClick;
        }
    }

    #endregion

    #region OPTIONS MENU

    /// <summary>
    /// Builds every options variant hidden. Variants of one setting share a first
    /// pixelsFromBottomLeft value, with settings at 250, 210, 170, 130 and 90, back at 50 and the
    /// header at 290.
    /// </summary>
    private void CreateOptionsMenu()
    {
        // Header
        _optionsHeader = UI.firstToolkit.addSprite("gui_optionsHeader.png");
        _optionsHeader.pixelsFromBottomLeft(290, 50);
        _optionsHeader.hidden = true;

        // Pretty Effects
        _prettyEffectsOn = UIButton.create("gui_effectsOn.png", "gui_effectsOn_down.png");
        _prettyEffectsOn.pixelsFromBottomLeft(250, 50);
        _prettyEffectsOn.touchDownSound = buttonSound;
        _prettyEffectsOn.id = PRETTY_EFFECTS_ON;
        _prettyEffectsOn.hidden = true;

        _prettyEffectsOff = UIButton.create("gui_effectsOff.png", "gui_effectsOff_down.png");
        _prettyEffectsOff.pixelsFromBottomLeft(250, 50);
        _prettyEffectsOff.touchDownSound = buttonSound;
        _prettyEffectsOff.id = PRETTY_EFFECTS_OFF;
        _prettyEffectsOff.hidden = true;

        // CPU Difficulty
        _cpuDiffEasy = UIButton.create("gui_cpuDifficultyEasy.png", "gui_cpuDifficultyEasy_down.png");
        _cpuDiffEasy.pixelsFromBottomLeft(210, 50);
        _cpuDiffEasy.touchDownSound = buttonSound;
        _cpuDiffEasy.id = CPU_EASY;
        _cpuDiffEasy.hidden = true;

        _cpuDiffMedium = UIButton.create("gui_cpuDifficultyMedium.png", "gui_cpuDifficultyMedium_down.png");
        _cpuDiffMedium.pixelsFromBottomLeft(210, 50);
        _cpuDiffMedium.touchDownSound = buttonSound;
        _cpuDiffMedium.id = CPU_MEDIUM;
        _cpuDiffMedium.hidden = true;

        _cpuDiffHard = UIButton.create("gui_cpuDifficultyHard.png", "gui_cpuDifficultyHard_down.png");
        _cpuDiffHard.pixelsFromBottomLeft(210, 50);
        _cpuDiffHard.touchDownSound = buttonSound;
        _cpuDiffHard.id = CPU_HARD;
        _cpuDiffHard.hidden = true;

        _cpuDiffInsane = UIButton.create("gui_cpuDifficultyInsane.png", "gui_cpuDifficultyInsane_down.png");
        _cpuDiffInsane.pixelsFromBottomLeft(210, 50);
        _cpuDiffInsane.touchDownSound = buttonSound;
        _cpuDiffInsane.id = CPU_INSANE;
        _cpuDiffInsane.hidden = true;

        // Match Length
        _matchLength5 = UIButton.create("gui_matchLength5.png", "gui_matchLength5_down.png");
        _matchLength5.pixelsFromBottomLeft(170, 50);
        _matchLength5.touchDownSound = buttonSound;
        _matchLength5.id = MATCH_LENGTH_5;
        _matchLength5.hidden = true;

        _matchLength10 = UIButton.create("gui_matchLength10.png", "gui_matchLength10_down.png");
        _matchLength10.pixelsFromBottomLeft(170, 50);
        _matchLength10.touchDownSound = buttonSound;
        _matchLength10.id = MATCH_LENGTH_10;
        _matchLength10.hidden = true;

        _matchLength15 = UIButton.create("gui_matchLength15.png", "gui_matchLength15_down.png");
        _matchLength15.pixelsFromBottomLeft(170, 50);
        _matchLength15.touchDownSound = buttonSound;
        _matchLength15.id = MATCH_LENGTH_15;
        _matchLength15.hidden = true;

        _matchLength20 = UIButton.create("gui_matchLength20.png", "gui_matchLength20_down.png");
        _matchLength20.pixelsFromBottomLeft(170, 50);
        _matchLength20.touchDownSound = buttonSound;
        _matchLength20.id = MATCH_LENGTH_20;
        _matchLength20.hidden = true;

        // Modifiers
        _modifiersOn = UIButton.create("gui_modifiersOn.png", "gui_modifiersOn_down.png");
        _modifiersOn.pixelsFromBottomLeft(130, 50);
        _modifiersOn.touchDownSound = buttonSound;
        _modifiersOn.id = MODIFIERS_ON;
        _modifiersOn.hidden = true;

        _modifiersOff = UIButton.create("gui_modifiersOff.png", "gui_modifiersOff_down.png");
        _modifiersOff.pixelsFromBottomLeft(130, 50);
        _modifiersOff.touchDownSound = buttonSound;
        _modifiersOff.id = MODIFIERS_OFF;
        _modifiersOff.hidden = true;

        // Sound
        _soundOn = UIButton.create("gui_soundOn.png", "gui_soundOn_down.png");
        _soundOn.pixelsFromBottomLeft(90, 50);
        _soundOn.touchDownSound = buttonSound;
        _soundOn.id = SOUND_ON;
        _soundOn.hidden = true;

        _soundOff = UIButton.create("gui_soundOff.png", "gui_soundOff_down.png");
        _soundOff.pixelsFromBottomLeft(90, 50);
        _soundOff.touchDownSound = buttonSound;
        _soundOff.id = SOUND_OFF;
        _soundOff.hidden = true;

        // Back
        _back = UIButton.create("gui_back.png", "gui_back_down.png");
        _back.pixelsFromBottomLeft(50, 50);
        _back.touchDownSound = buttonSound;
        _back.id = BACK;
        _back.hidden = true;

        AddOptionsMenuListeners(true);
    }

    /// <summary>
    /// Fills slots 1 to 5 of a new _optionsMenuBtns with the variant matching each stored
    /// preference, between the header in slot 0 and back in slot 6. A difficulty matching none of
    /// the four constants falls back to medium, and a match length other than 5, 10, 15 or 20 falls
    /// back to 5. Any EffectsOn, ModifiersOn or SoundOn value other than 1 picks the off variant.
    /// </summary>
    private void SetCurrentOptionButtons()
    {
        Debug.Log("PrefManager.EffectsOn: " + PrefManager.EffectsOn);
        UIButton effectsButton = PrefManager.EffectsOn == 1 ? _prettyEffectsOn : _prettyEffectsOff;

        UIButton cpuButton = _cpuDiffMedium;
        if (PrefManager.Difficulty == Constants.DIFF_EASY) cpuButton = _cpuDiffEasy;
        else if (PrefManager.Difficulty == Constants.DIFF_MEDIUM) cpuButton = _cpuDiffMedium;
        else if (PrefManager.Difficulty == Constants.DIFF_HARD) cpuButton = _cpuDiffHard;
        else if (PrefManager.Difficulty == Constants.DIFF_INSANE) cpuButton = _cpuDiffInsane;

        UIButton matchLengthButton = _matchLength5;
        if (PrefManager.MatchLength == 5) matchLengthButton = _matchLength5;
        else if (PrefManager.MatchLength == 10) matchLengthButton = _matchLength10;
        else if (PrefManager.MatchLength == 15) matchLengthButton = _matchLength15;
        else if (PrefManager.MatchLength == 20) matchLengthButton = _matchLength20;

        UIButton modifiersButton = PrefManager.ModifiersOn == 1 ? _modifiersOn : _modifiersOff;

        UIButton soundButton = PrefManager.SoundOn == 1 ? _soundOn : _soundOff;

        _optionsMenuBtns = new UISprite[] { _optionsHeader, effectsButton, cpuButton, matchLengthButton, modifiersButton, soundButton, _back };
    }

    /// <summary>
    /// Every variant is subscribed, not only the shown ones, so a variant swapped in later already
    /// responds to touch.
    /// </summary>
    private void AddOptionsMenuListeners(bool doAdd)
    {
        if (doAdd)
        {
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
        else
        {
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

    #endregion

    #region TRANSITION MAIN MENU

    /// <summary>
    /// Resets selection to slot 1 and the animation cursor to 0, hides everything and waits 0.5 s
    /// before the reveal chain. Invoke finds the method by name, so renaming AnimateMainMenuBtnIn
    /// breaks the chain without a compile error.
    /// </summary>
    public void TransitionMainMenuIn()
    {
        _currentBtns = _mainMenuBtns;
        _currentBtn = 1;
        _btnIndex = 0;

        foreach (UISprite sprite in _mainMenuBtns)
        {
            sprite.hidden = true;
        }

        _indicator.hidden = true;

        Invoke("AnimateMainMenuBtnIn", 0.5f);
    }

    /// <summary>
    /// Reveals one item per call and reschedules itself 0.1 s later until all are shown: logo at
    /// 0.5 s, single player and the indicator at 0.6 s, credits at 0.7 s, then input is enabled.
    /// </summary>
    void AnimateMainMenuBtnIn()
    {
        _mainMenuBtns[_btnIndex].hidden = false;
        PlayButtonAppearSound();

        // The indicator appears with slot 1, the first selectable item, beside the selection,
        // which is 1 at this point.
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
            // Input turns on only after the last item is visible, so navigation never lands on a
            // hidden sprite.
            _inputEnabled = true;
            StartCoroutine("CheckForInput");
        }
    }

    /// <summary>
    /// Records the scene name and starts the hide chain from the last item.
    /// </summary>
    private void TransitionMainMenuOut(string level)
    {
        // A touch while the buttons are still animating is ignored, so only one animation walks _btnIndex.
        if (!_inputEnabled) return;
        // Input stops before hiding, so no press is handled during the animation.
        StopCoroutine("CheckForInput");
        _inputEnabled = false;

        _pendingLevel = level;
        _btnIndex = _mainMenuBtns.Length - 1;
        AnimateMainMenuBtnOut();
    }

    /// <summary>
    /// Hides from the last item back to slot 0, 0.1 s apart, hiding the indicator together with the
    /// selected row. After slot 0, "Options" opens the options menu at once, and any other name
    /// loads a scene through LoadLevel 0.25 s later.
    /// </summary>
    void AnimateMainMenuBtnOut()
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
        else if (_pendingLevel != "Options")
        {
            Invoke("LoadLevel", 0.25f);
        }
        else
        {
            TransitionOptionsMenuIn();
        }
    }

    #endregion

    #region TRANSITION OPTIONS MENU

    /// <summary>
    /// Same steps as TransitionMainMenuIn, but first rebuilds _optionsMenuBtns from the preferences
    /// so the shown variants match them.
    /// </summary>
    public void TransitionOptionsMenuIn()
    {
        SetCurrentOptionButtons();

        _currentBtns = _optionsMenuBtns;
        _currentBtn = 1;
        _btnIndex = 0;

        foreach (UISprite sprite in _optionsMenuBtns)
        {
            sprite.hidden = true;
        }

        _indicator.hidden = true;

        Invoke("AnimateOptionsMenuBtnIn", 0.5f);
    }

    /// <summary>
    /// With seven items the header shows at 0.5 s and each row 0.1 s later, so input turns on with
    /// the back button at 1.1 s.
    /// </summary>
    void AnimateOptionsMenuBtnIn()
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
    /// Ignored while input is off, so only one chain moves _btnIndex at a time.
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

    /// <summary>
    /// Walks the slots as they hold now, so the variants swapped in by HandleButtonClick are the
    /// ones hidden. Only "Controls" leads to LoadLevel; any other name, including the "Back" sent
    /// by the back button, returns to the main menu.
    /// </summary>
    void AnimateOptionsMenuBtnOut()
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
        else if(_pendingLevel == "Controls")
        {
            Invoke("LoadLevel", 0.25f);
        }
        else
        {
            TransitionMainMenuIn();
        }
    }

    #endregion

    #region EVENT HANDLERS

    /// <summary>
    /// Main menu ids start an exit with a scene name. Options ids advance their setting one step,
    /// save it to PrefManager, swap the visible variant and put it in its slot of _optionsMenuBtns,
    /// so navigation and the hide chain see it. The selection index is unchanged because the new
    /// variant sits at the same position. An id matching no case does nothing.
    /// </summary>
    override protected void HandleButtonClick(UIButton sender)
    {
        switch(sender.id)
        {
            // ********** MAIN MENU ********** //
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

            // ********** OPTIONS MENU ********** //
            case PRETTY_EFFECTS_ON:
                // The variant shown while effects are on turns them off, and ImageEffectsChanged
                // lets listeners react to the new value.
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
                // Difficulty cycles easy, medium, hard, insane and back to easy; slot 2 holds the
                // current variant.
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
                // Match length cycles 5, 10, 15, 20 and back to 5 in slot 3, so a press at 20
                // gives 5.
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
                // Modifiers toggle between 1 and 0 in slot 4.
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
                PrefManager.SoundOn = 0;
                _soundOn.hidden = true;
                _soundOff.hidden = false;
                // Muting also sets the global listener volume at once. LoadLevel and SetVolume
                // check the stored SoundOn, so a muted game is not raised again during a fade.
                AudioListener.volume = 0F;
                _optionsMenuBtns[5] = _soundOff;
                break;
            case SOUND_OFF:
                PrefManager.SoundOn = 1;
                _soundOn.hidden = false;
                _soundOff.hidden = true;
                AudioListener.volume = 1F;
                _optionsMenuBtns[5] = _soundOn;
                break;

            case BACK:
                // Takes the options exit chain, which returns to the main menu for this name.
                TransitionOptionsMenuOut("Back");
                break;
        }
    }

    #endregion

    #region FADE OUT

    /// <summary>
    /// Runs once the hide chain finishes. It fires LevelFadingOut and fades the camera fully over
    /// LEVEL_FADE_TIME, calling OnFadeOutComplete on this object at the end. With sound on, it also
    /// tweens a value from 1 to 0 over the same time through SetVolume, so picture and sound reach
    /// zero together.
    /// </summary>
    private void LoadLevel()
    {
        EventManager.Instance.LevelFadingOut();
        iTween.CameraFadeAdd();

        // Fade out menu
        Hashtable ht = new Hashtable();
        ht.Add("amount", 1f);
        ht.Add("time", Constants.LEVEL_FADE_TIME);
        // iTween finds callbacks by name on the target object, so renaming OnFadeOutComplete or
        // SetVolume stops them being called.
        ht.Add("oncomplete", "OnFadeOutComplete");
        ht.Add("oncompletetarget", gameObject);
        iTween.CameraFadeTo(ht);

        // Fade out sound
        if (PrefManager.SoundOn == 1)
        {
            ht = new Hashtable();
            ht.Add("from", 1f);
            ht.Add("to", 0f);
            ht.Add("time", Constants.LEVEL_FADE_TIME);
            ht.Add("onupdate", "SetVolume");
            ht.Add("onupdatetarget", gameObject);
            iTween.ValueTo(gameObject, ht);
        }
    }

    /// <summary>
    /// Rechecks SoundOn on every step, so a fade stops writing the volume if sound is muted partway
    /// through.
    /// </summary>
    private void SetVolume(float value)
    {
        if (PrefManager.SoundOn == 1) AudioListener.volume = value;
    }

    /// <summary>
    /// Detaches every button before the scene change. It then passes the chosen name through
    /// GameManager.PendingLevel and loads the scene named Loader, not the target scene itself.
    /// </summary>
    private void OnFadeOutComplete()
    {
        AddMainMenuListeners(false);
        AddOptionsMenuListeners(false);

        GameManager.PendingLevel = _pendingLevel;
        Application.LoadLevel("Loader");
    }

    #endregion
}
