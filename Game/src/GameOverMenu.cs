/*
 * Builds the end-of-match menu: a header chosen by headerLabel plus play-again, main-menu and exit
 * buttons, revealed one by one and then driven by taps or by up, down and select inputs. Start
 * runs CreateMenu, which creates everything hidden, then TransitionInMenu, which fills _btns and
 * chains AnimateBtnIn through Invoke until every item shows. At that point time is frozen and the
 * CheckForInput coroutine starts. A choice in HandleButtonClick leads to TransitionOutMenu, which
 * unfreezes time and hides the items in reverse before LoadLevel fades the camera and volume.
 * OnFadeOutComplete then passes the target through GameManager.PendingLevel and loads the Loader
 * scene.
 */
using UnityEngine;
using System.Collections;

public class GameOverMenu : Menu
{
    /// <summary>
    /// Set from outside; the header id here selects the header image and whether play-again goes to
    /// the one-player or split-screen scene.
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
    /// Position in _btns of the next item to show or hide during the in and out animations.
    /// </summary>
    private int _btnIndex = 0;
    private string _pendingLevel;
    /// <summary>
    /// False until every item is shown; CheckForInput's loop runs only while this is true.
    /// </summary>
    private bool _inputEnabled = false;

    /////////////////////////////////////////////////////////////////
   
    private UISprite _header;
    private UIButton _playAgain;
    private UIButton _mainMenu;
    private UIButton _exit;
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
            // Down stops at the last entry and up stops at index 1, so navigation never moves the
            // selection onto the header at index 0.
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
                // The selected entry is cast to UIButton because _btns is typed as UISprite.
                HandleButtonClick(_btns[_currentBtn] as UIButton);
                PlayButtonSelectSound();
            }
            yield return null;
        }
    }

    protected override void SetIndicatorPosition(Vector3 pos) 
    {
        // Places the indicator 19 units left of the given button position.
        pos.x -= 19;
        _indicator.position = pos;
    }

    /////////////////////////////////////////////////////////////////
   	
    private void CreateMenu()
    {
        string hdrImgSrc = string.Empty;
		// Any other label leaves the image name empty.
		if(headerLabel == YOU_WIN)
			hdrImgSrc = "gui_youWin.png";
        else if(headerLabel == YOU_LOSE)
            hdrImgSrc = "gui_youLose.png";
        else if(headerLabel == P1_WINS)
            hdrImgSrc = "gui_player1WinsHeader.png";
        else if(headerLabel == P2_WINS)
            hdrImgSrc = "gui_player2WinsHeader.png";

		_header = UI.firstToolkit.addSprite(hdrImgSrc, 0,0);
		// Items are stacked 40 pixels apart, from the header at 170 down to exit at 50, all 50
		// pixels from the left edge.
		_header.pixelsFromBottomLeft(170, 50);
		// Everything starts hidden and appears only through AnimateBtnIn.
		_header.hidden = true;
		
        _playAgain = UIButton.create("gui_playAgain.png", "gui_playAgain_down.png", 0,0);
		_playAgain.pixelsFromBottomLeft(130, 50);
		_playAgain.touchDownSound = this.buttonSound;
		_playAgain.id = PLAY_AGAIN;
		_playAgain.hidden = true;
		
        _mainMenu = UIButton.create("gui_mainMenu.png", "gui_mainMenu_down.png", 0,0);
		_mainMenu.pixelsFromBottomLeft(90, 50);
		_mainMenu.touchDownSound = this.buttonSound;
		_mainMenu.id = MAIN_MENU;
		_mainMenu.hidden = true;
        
		_exit = UIButton.create("gui_exit.png", "gui_exit_down.png", 0,0);
		_exit.pixelsFromBottomLeft(50, 50);
		_exit.touchDownSound = this.buttonSound;
		_exit.id = EXIT;
		_exit.hidden = true;
		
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
            _exit.onTouchUpInside += HandleButtonClick;
        }
        else
        {
            _playAgain.onTouchUpInside -= HandleButtonClick;
            _mainMenu.onTouchUpInside -= HandleButtonClick;
            _exit.onTouchUpInside -= HandleButtonClick;
        }
    }

    private void SetCurrentButtons() 
    {
        // This order is both the reveal order and the navigation order; index 0 is the header,
        // which is shown but not reachable by navigation.
        _btns = new UISprite[] 
        {
            _header,_playAgain, _mainMenu, _exit
        };
    }
   	
    /////////////////////////////////////////////////////////////////

    public void TransitionInMenu() 
    {
        SetCurrentButtons();
        _btnIndex = 0;
        // The first item appears 0.5 seconds after start, and each later one 0.1 seconds after the
        // one before.
        Invoke("AnimateBtnIn", 0.5f);
    }

    private void AnimateBtnIn() 
    {
        // The indicator appears together with the first button, at the position of entry
        // _currentBtn.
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
			// Time is frozen only after the last item shows, because Invoke runs on scaled time
			// and would not fire at timeScale 0; input is then polled by the coroutine, whose
			// yield return null still advances each frame.
			Time.timeScale = 0;
            _inputEnabled = true;
            StartCoroutine("CheckForInput");
        }
    }

    /////////////////////////////////////////////////////////////////

    public void TransitionOutMenu(string level) 
    {
		// Time is restored first so the Invoke chain below, and the next scene, can run.
		Time.timeScale = 1;
        StopCoroutine("CheckForInput");
        _inputEnabled = false;
        _pendingLevel = level;
        // Hides from the last item back to the header; with four items that is 3, 2, 1, 0, then
        // LoadLevel 0.25 seconds later.
        _btnIndex = _btns.Length-1;
        AnimateBtnOut();
    }

    private void AnimateBtnOut() 
    {
        // The indicator disappears together with the selected item.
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
				// Win and lose headers mark a one-player result, so play-again loads OnePlayer;
				// the two player-wins headers load TwoPlayerSplitScreen.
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
			case EXIT:// gui_exit.png
                // Quits at once, with no transition or fade.
                Application.Quit();
				break;
        }
    }

    /////////////////////////////////////////////////////////////////

	private void LoadLevel()
	{
        // Notifies listeners, then fades the camera to full opacity over LEVEL_FADE_TIME, with
        // OnFadeOutComplete as the completion callback.
        EventManager.Instance.LevelFadingOut();

		iTween.CameraFadeAdd();
		Hashtable fadeOut = new Hashtable();
		fadeOut.Add("amount", 1f);				
		fadeOut.Add("time", Constants.LEVEL_FADE_TIME);
		fadeOut.Add("oncomplete", "OnFadeOutComplete");
		fadeOut.Add("oncompletetarget", gameObject);
		iTween.CameraFadeTo(fadeOut);

		// Only when sound is on, the volume ramps from 1 to 0 over the same time through
		// SetVolume.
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
        // Tap handlers are removed before the scene switch; the input coroutine was already
        // stopped in TransitionOutMenu.
        AddButtonListeners(false);
		GameManager.PendingLevel = _pendingLevel;
		Application.LoadLevel("Loader");
	}

}
