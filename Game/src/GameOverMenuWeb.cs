/*
 * Runs the same end-of-match flow with only a header, a play-again button and a main-menu button,
 * and no quit button. Start creates all three items hidden, and TransitionInMenu reveals them one
 * at a time through Invoke, then freezes time and polls up, down and select in CheckForInput.
 * HandleButtonClick picks the target scene, TransitionOutMenu unfreezes time and hides the items
 * in reverse, and LoadLevel fades the camera and, if sound is on, the volume. When the camera fade
 * completes, OnFadeOutComplete passes the target through GameManager.PendingLevel and loads the
 * Loader scene.
 */
using UnityEngine;
using System.Collections;

public class GameOverMenuWeb : Menu
{
    /// <summary>
    /// Set from outside; the header id here chooses the header image and the scene play-again leads
    /// to.
    /// </summary>
    public string headerLabel;

	private const string YOU_WIN = "youWin";
    private const string YOU_LOSE = "youLose";
    private const string P1_WINS = "p1Wins";
    private const string P2_WINS = "p2Wins";
    private const string PLAY_AGAIN = "playAgain";
    private const string MAIN_MENU = "mainMenu";
    private const string EXIT = "exit";

    /// <summary>
    /// Index into _btns of the next item to reveal or hide.
    /// </summary>
    private int _btnIndex = 0;
    private string _pendingLevel;
    /// <summary>
    /// Stays false until the reveal finishes; it keeps CheckForInput's loop running only while
    /// true.
    /// </summary>
    private bool _inputEnabled = false;

    /////////////////////////////////////////////////////////////////
   
    private UISprite _header;
    private UIButton _playAgain;
    private UIButton _mainMenu;
    private UISprite _indicator;

    /////////////////////////////////////////////////////////////////

    private void Awake()
	{
		if(GetComponent<AudioSource>() == null)
		{
	        gameObject.AddComponent<AudioSource>();
	        audio.playOnAwake = false;
		}
	}

    /////////////////////////////////////////////////////////////////
   	
    protected override void Start() 
    {
        base.Start();
        UI.instance.GetComponent<AudioSource>().volume = 0.35f;
        CreateMenu();
        TransitionInMenu();
    }
   	
    /////////////////////////////////////////////////////////////////

    private IEnumerator CheckForInput() 
    {
        while(_inputEnabled)
        {
            // Down stops at the last entry and up at index 1, so the header at index 0 is never
            // reached by navigation.
            if (Input.GetButtonDown(Constants.MENU_NAVIGATE_DOWN) && _currentBtn < _btns.Length-1)
		    {
                _currentBtn++;
                SetIndicatorPosition(_btns[_currentBtn].position);
                PlayButtonAppearSound();
            }
            else if (Input.GetButtonDown(Constants.MENU_NAVIGATE_UP) && _currentBtn > 1)
		    {
                _currentBtn--;
                SetIndicatorPosition(_btns[_currentBtn].position);
                PlayButtonAppearSound();
            }
            else if (Input.GetButtonUp(Constants.MENU_SELECT))
		    {
                // The cast is needed because _btns holds UISprite references.
                HandleButtonClick(_btns[_currentBtn] as UIButton);
                PlayButtonSelectSound();
            }
            yield return null;
        }
    }

    protected override void SetIndicatorPosition(Vector3 pos) 
    {
        // Keeps the indicator 19 units to the left of the selected button.
        pos.x -= 19;
        _indicator.position = pos;
    }

    /////////////////////////////////////////////////////////////////
   	
    private void CreateMenu()
    {
        string hdrImgSrc = string.Empty;
		// Any unrecognised label leaves the image name empty.
		if(headerLabel == YOU_WIN)
			hdrImgSrc = "gui_youWin.png";
        else if(headerLabel == YOU_LOSE)
            hdrImgSrc = "gui_youLose.png";
        else if(headerLabel == P1_WINS)
            hdrImgSrc = "gui_player1WinsHeader.png";
        else if(headerLabel == P2_WINS)
            hdrImgSrc = "gui_player2WinsHeader.png";

		_header = UI.firstToolkit.addSprite(hdrImgSrc, 0,0);
		// With one button fewer, the stack starts lower: header at 130, then 90 and 50 pixels from
		// the bottom, 50 from the left.
		_header.pixelsFromBottomLeft(130, 50);
		// All items start hidden and are shown only by AnimateBtnIn.
		_header.hidden = true;
		
        _playAgain = UIButton.create("gui_playAgain.png", "gui_playAgain_down.png", 0,0);
		_playAgain.pixelsFromBottomLeft(90, 50);
		_playAgain.touchDownSound = this.buttonSound;
		_playAgain.id = PLAY_AGAIN;
		_playAgain.hidden = true;
		
        _mainMenu = UIButton.create("gui_mainMenu.png", "gui_mainMenu_down.png", 0,0);
		_mainMenu.pixelsFromBottomLeft(50, 50);
		_mainMenu.touchDownSound = this.buttonSound;
		_mainMenu.id = MAIN_MENU;
		_mainMenu.hidden = true;
		
		_indicator = UI.firstToolkit.addSprite("gui_indicator.png", 0,0);
		_indicator.hidden = true;
		
        AddButtonListeners(true);
    }

    private void AddButtonListeners(bool doAdd)
    {
        if(doAdd)
        {
            _playAgain.onTouchUpInside += HandleButtonClick;
            _mainMenu.onTouchUpInside += HandleButtonClick;
        }
        else
        {
            _playAgain.onTouchUpInside -= HandleButtonClick;
            _mainMenu.onTouchUpInside -= HandleButtonClick;
        }
    }

    private void SetCurrentButtons() 
    {
        // Three entries: the header at index 0, shown but not reachable by navigation, then the
        // two buttons.
        _btns = new UISprite[] 
        {
            _header,_playAgain, _mainMenu
        };
    }
   	
    /////////////////////////////////////////////////////////////////

    public void TransitionInMenu() 
    {
        SetCurrentButtons();
        _btnIndex = 0;
        // The first item appears after 0.5 seconds and each following one 0.1 seconds later.
        Invoke("AnimateBtnIn", 0.5f);
    }

    private void AnimateBtnIn() 
    {
        // The indicator is placed on entry _currentBtn and shown together with the first button.
        if(_btnIndex == 1)
        {
            SetIndicatorPosition(_btns[_currentBtn].position);
            _indicator.hidden = false;
        }
        _btns[_btnIndex].hidden = false;
        PlayButtonAppearSound();
        _btnIndex++;

        if(_btnIndex < _btns.Length ) 
        {
            Invoke("AnimateBtnIn", 0.1f);
        }
        else 
        {
			// Freezing time waits until the Invoke chain ends, since Invoke uses scaled time; the
			// coroutine's per-frame yield keeps polling input at timeScale 0.
			Time.timeScale = 0;
            _inputEnabled = true;
            StartCoroutine("CheckForInput");
        }
    }

    /////////////////////////////////////////////////////////////////

    public void TransitionOutMenu(string level) 
    {
		// Unfreezes time before starting the Invoke chain, which would otherwise not fire.
		Time.timeScale = 1;
        StopCoroutine("CheckForInput");
        _inputEnabled = false;
        _pendingLevel = level;
        // Hides from the last entry down to 0; with three items that is 2, 1, 0, then LoadLevel
        // after 0.25 seconds.
        _btnIndex = _btns.Length-1;
        AnimateBtnOut();
    }

    private void AnimateBtnOut() 
    {
        // Hides the indicator along with the selected item.
        if(_btnIndex == _currentBtn)
        {
            _indicator.hidden = true;
        }
        _btns[_btnIndex].hidden = true;
        PlayButtonAppearSound();
        _btnIndex--;

        if(_btnIndex >= 0 ) 
        {
            Invoke("AnimateBtnOut", 0.1f);
        }
        else 
        {
            Invoke("LoadLevel", 0.25f);
        }
    }

    /////////////////////////////////////////////////////////////////

    protected override void HandleButtonClick(UIButton sender) 
    {
        switch (sender.id) 
		{
			case PLAY_AGAIN:// gui_playAgain.png
				// A win or lose header means a one-player match, so play-again reloads OnePlayer;
				// either player-wins header leads to TwoPlayerSplitScreen.
				if(headerLabel == YOU_WIN || headerLabel == YOU_LOSE)
				{
					TransitionOutMenu("OnePlayer");
				}
				else
				{
					TransitionOutMenu("TwoPlayerSplitScreen");
				}
				break;
			case MAIN_MENU:// gui_mainMenu.png
				TransitionOutMenu("MainMenu");
				break;
			case EXIT:
                Application.Quit();
				break;
        }
    }

    /////////////////////////////////////////////////////////////////

	private void LoadLevel()
	{
        // Notifies listeners and starts the camera fade to full opacity over LEVEL_FADE_TIME,
        // calling OnFadeOutComplete at the end.
        EventManager.Instance.LevelFadingOut();

		iTween.CameraFadeAdd();
		Hashtable fadeOut = new Hashtable();
		fadeOut.Add("amount", 1f);				
		fadeOut.Add("time", Constants.LEVEL_FADE_TIME);
		fadeOut.Add("oncomplete", "OnFadeOutComplete");
		fadeOut.Add("oncompletetarget", gameObject);
		iTween.CameraFadeTo(fadeOut);

		// The volume ramp from 1 to 0 through SetVolume runs only when sound is on.
		if(PrefManager.SoundOn == 1)
		{
			Hashtable fadeVol = new Hashtable();
			fadeVol.Add("from", 1f);				
			fadeVol.Add("to", 0f);
			fadeVol.Add("time", Constants.LEVEL_FADE_TIME);
			fadeVol.Add("onupdate", "SetVolume");
			fadeVol.Add("onupdatetarget", gameObject);		
			iTween.ValueTo(gameObject, fadeVol);
		}
	}

	void SetVolume(float value)
	{
		if(PrefManager.SoundOn == 1)
			AudioListener.volume = value;
	}
	
	void OnFadeOutComplete() 
	{   
        // Removes the tap handlers before the switch; polling already ended in TransitionOutMenu.
        AddButtonListeners(false);
		GameManager.PendingLevel = _pendingLevel;
		Application.LoadLevel("Loader");
	}

}
