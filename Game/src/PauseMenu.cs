using UnityEngine;
using System.Collections;

/// <summary>
/// Pause screen on the pause object's UIToolKit child: a header, resume, main menu and, where the
/// build has one, exit. It is shown each time GameManager activates the pause object, with the
/// reveal, freeze and navigation of GameOverMenu. Resume hides it and deactivates the pause object;
/// main menu fades out to the Loader.
/// </summary>
public class PauseMenu : Menu
{
	private const string RESUME = "resume";
	private const string MAIN_MENU = "mainMenu";
	private const string EXIT = "exit";

	private int _btnIndex = 0;
	private string _pendingLevel;
	private bool _inputEnabled = false;
	private bool _transitioning;

	/////////////////////////////////////////////////////////////////

	private UISprite _header;
	private UIButton _resume;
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

	/// <summary>
	/// Start shows the menu the first time; every later pause activates the object again and comes
	/// through here, once the sprites exist.
	/// </summary>
	private void OnEnable()
	{
		if(_btns != null) TransitionInMenu();
	}

	public bool transitioning
	{
		get { return _transitioning; }
	}

	protected virtual bool HasExit
	{
		get { return true; }
	}

	/////////////////////////////////////////////////////////////////

	private IEnumerator CheckForInput()
	{
		while(_inputEnabled)
		{
			// Index 0 is the header, so up stops at 1.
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
				HandleButtonClick(_btns[_currentBtn] as UIButton);
				PlayButtonSelectSound();
			}
			yield return null;
		}
	}

	protected override void SetIndicatorPosition(Vector3 pos)
	{
		pos.x -= 19;
		_indicator.position = pos;
	}

	/////////////////////////////////////////////////////////////////

	private void CreateMenu()
	{
		// Without an exit button the rows sit one lower.
		int top = HasExit ? 170 : 130;

		_header = UI.firstToolkit.addSprite("gui_pausedHeader.png", 0,0);
		_header.pixelsFromBottomLeft(top, 50);
		_header.hidden = true;

		_resume = UIButton.create("gui_resume.png", "gui_resume_down.png", 0,0);
		_resume.pixelsFromBottomLeft(top - 40, 50);
		_resume.touchDownSound = this.buttonSound;
		_resume.id = RESUME;
		_resume.hidden = true;

		_mainMenu = UIButton.create("gui_mainMenu.png", "gui_mainMenu_down.png", 0,0);
		_mainMenu.pixelsFromBottomLeft(top - 80, 50);
		_mainMenu.touchDownSound = this.buttonSound;
		_mainMenu.id = MAIN_MENU;
		_mainMenu.hidden = true;

		if(HasExit)
		{
			_exit = UIButton.create("gui_exit.png", "gui_exit_down.png", 0,0);
			_exit.pixelsFromBottomLeft(50, 50);
			_exit.touchDownSound = this.buttonSound;
			_exit.id = EXIT;
			_exit.hidden = true;
		}

		_indicator = UI.firstToolkit.addSprite("gui_indicator.png", 0,0);
		_indicator.hidden = true;

		AddButtonListeners(true);
	}

	private void AddButtonListeners(bool doAdd)
	{
		if(doAdd)
		{
			_resume.onTouchUpInside += HandleButtonClick;
			_mainMenu.onTouchUpInside += HandleButtonClick;
			if(_exit != null) _exit.onTouchUpInside += HandleButtonClick;
		}
		else
		{
			_resume.onTouchUpInside -= HandleButtonClick;
			_mainMenu.onTouchUpInside -= HandleButtonClick;
			if(_exit != null) _exit.onTouchUpInside -= HandleButtonClick;
		}
	}

	private void SetCurrentButtons()
	{
		_btns = HasExit ? new UISprite[] { _header, _resume, _mainMenu, _exit } : new UISprite[] { _header, _resume, _mainMenu };
	}

	/////////////////////////////////////////////////////////////////

	public void TransitionInMenu()
	{
		SetCurrentButtons();
		_currentBtn = 1;
		_btnIndex = 0;
		_pendingLevel = null;
		_transitioning = true;
		Invoke("AnimateBtnIn", 0.5f);
	}

	private void AnimateBtnIn()
	{
		if(_btnIndex == 1)
		{
			SetIndicatorPosition(_btns[_currentBtn].position);
			_indicator.hidden = false;
		}
		_btns[_btnIndex].hidden = false;
		PlayButtonAppearSound();
		_btnIndex++;

		if(_btnIndex < _btns.Length)
		{
			Invoke("AnimateBtnIn", 0.1f);
		}
		else
		{
			// Frozen only once everything shows, since Invoke runs on scaled time.
			Time.timeScale = 0;
			_transitioning = false;
			_inputEnabled = true;
			StartCoroutine("CheckForInput");
		}
	}

	/////////////////////////////////////////////////////////////////

	/// <summary>
	/// "Resume" hides the menu and unpauses the game; any other name is a level to fade out to.
	/// A call while the menu is already hiding is ignored; a reveal still running is cut short.
	/// </summary>
	public void TransitionOutMenu(string level)
	{
		if(_pendingLevel != null) return;
		CancelInvoke("AnimateBtnIn");
		_transitioning = true;
		// Time runs again first, so the hide sequence's Invoke calls can fire.
		Time.timeScale = 1;
		StopCoroutine("CheckForInput");
		_inputEnabled = false;
		_pendingLevel = level;
		_btnIndex = _btns.Length-1;
		AnimateBtnOut();
	}

	private void AnimateBtnOut()
	{
		if(_btnIndex == _currentBtn)
		{
			_indicator.hidden = true;
		}
		_btns[_btnIndex].hidden = true;
		PlayButtonAppearSound();
		_btnIndex--;

		if(_btnIndex >= 0)
		{
			Invoke("AnimateBtnOut", 0.1f);
		}
		else if(_pendingLevel == "Resume")
		{
			_transitioning = false;
			GameManager.Instance.Paused = false;
			GameManager.Instance.pauseMenu.gameObject.SetActiveRecursively(false);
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
			case RESUME:// gui_resume.png
				// GameManager turns the blur off and hides the cursor, then calls TransitionOutMenu.
				GameManager.Instance.Resume();
				break;
			case MAIN_MENU:// gui_mainMenu.png
				TransitionOutMenu("MainMenu");
				break;
			case EXIT:// gui_exit.png
				Application.Quit();
				break;
		}
	}

	/////////////////////////////////////////////////////////////////

	private void LoadLevel()
	{
		EventManager.Instance.LevelFadingOut();

		iTween.CameraFadeAdd();
		Hashtable fadeOut = new Hashtable();
		fadeOut.Add("amount", 1f);
		fadeOut.Add("time", Constants.LEVEL_FADE_TIME);
		fadeOut.Add("oncomplete", "OnFadeOutComplete");
		fadeOut.Add("oncompletetarget", gameObject);
		iTween.CameraFadeTo(fadeOut);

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

	/// <summary>
	/// The Loader scene reads GameManager.PendingLevel.
	/// </summary>
	void OnFadeOutComplete()
	{
		AddButtonListeners(false);
		GameManager.PendingLevel = _pendingLevel;
		Application.LoadLevel("Loader");
	}
}
